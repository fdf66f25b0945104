/// <summary>
/// Motion of a character model; talk tables store the number, and 0 is the idle motion.
/// </summary>
public enum ECharaMotion
{
	Wait,
	BattleWait,
	Atk,
}
