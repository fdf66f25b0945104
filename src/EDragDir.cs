/// <summary>
/// Axis of a drag: Horizontal is 0 and Vertical is 1.
/// </summary>
public enum EDragDir
{
	Horizontal,
	Vertical,
}
