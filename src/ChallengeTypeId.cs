/// <summary>
/// Master challenge_type: the statistic a challenge counts, numbered as MissionTypeId.
/// </summary>
public enum ChallengeTypeId
{
	None,
	PlayCount,
	PlayCountChar,
	PlayCountAttr,
	Score,
	ScoreChar,
	ScoreAttr,
	DeleteBlock,
	DeleteChar,
	DeleteAttr,
	DeleteBomb,
	UseSkillCount,
	FeverCount,
	CreateBlock,
	RushTime,
	Combo,
}
