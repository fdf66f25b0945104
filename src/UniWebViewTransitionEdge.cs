/// <summary>
/// Lists transition edges with implicit values, None 0, then Top, Left, Bottom and Right as 1 to 4.
/// </summary>
public enum UniWebViewTransitionEdge
{
	None,
	Top,
	Left,
	Bottom,
	Right
}
