/// <summary>
/// Category of a line in the enemy battle talk table: the index of the enemy skill that speaks it.
/// </summary>
public enum EEnemyBattleTalkType
{
	Skill1,
	Skill2,
	Skill3,
}
