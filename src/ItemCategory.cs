/// <summary>
/// Lists item categories with implicit values, Wallpaper 0 through All 6.
/// </summary>
public enum ItemCategory
{
	Wallpaper,
	Ceiling,
	Wall,
	FloorL,
	FloorS,
	Special,
	All
}
