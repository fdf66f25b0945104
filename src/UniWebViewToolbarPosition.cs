/// <summary>
/// Lists toolbar placements with implicit values, Top 0 and Bottom 1.
/// </summary>
public enum UniWebViewToolbarPosition
{
	Top,
	Bottom
}
