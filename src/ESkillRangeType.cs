/// <summary>
/// Where a skill acts on the board; the numbers match ESkillRangeIcon up to All.
/// </summary>
public enum ESkillRangeType
{
	None,
	Shape,
	Self,
	Random,
	All,
}
