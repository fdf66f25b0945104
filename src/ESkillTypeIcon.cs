/// <summary>
/// The number also names the icon asset, e.g. Erase gives "skill_type_icon_01".
/// </summary>
public enum ESkillTypeIcon
{
	None,
	Erase,
	Change,
	Buff,
	Other,
}
