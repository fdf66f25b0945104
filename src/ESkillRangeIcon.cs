/// <summary>
/// The number also names the icon asset, e.g. Random gives "skill_range_icon_03".
/// </summary>
public enum ESkillRangeIcon
{
	None,
	ShapeA,
	Character_Self,
	Random,
	All,
	NullIcon,
	ShapeA_B,
}
