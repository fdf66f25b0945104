/// <summary>
/// What a leader skill gives (LeaderSkill acts on each); the master data stores the number.
/// </summary>
public enum ELeaderSkillType
{
	None,
	ScoreBonus,
	CoinBonus,
	ShopPointBonus,
	AddTime,
	SkillGauge,
	PieceChange,
}
