/// <summary>
/// Lists gacha types with implicit values, Debug 0 through Tutorial 4.
/// </summary>
public enum GachaType
{
	Debug,
	Normal,
	Premium,
	Box,
	Tutorial
}
