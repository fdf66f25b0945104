/// <summary>
/// Colour of a unit and of its pieces; Fire to Black is the range of the standard colours.
/// </summary>
public enum EPanelColor
{
	None,
	Red,
	Orange,
	Yellow,
	Green,
	Blue,
	Purple,
	Pink,
	White,
	Black,
	Fire = Red,
}
