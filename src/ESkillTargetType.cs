/// <summary>
/// Which pieces a skill takes; Color and PieceType read SkillSet.SkillTargetPieceType.
/// </summary>
public enum ESkillTargetType
{
	None,
	Self,
	Color,
	PieceType,
}
