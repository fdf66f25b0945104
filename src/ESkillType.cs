/// <summary>
/// What a skill does to its pieces; the numbers match ESkillTypeIcon.
/// </summary>
public enum ESkillType
{
	None,
	Erase,
	Change,
	Buff,
	Other,
}
