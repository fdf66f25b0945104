/// <summary>
/// Four directions, numbered 0 to 3: Right and Left, then Up and Down.
/// </summary>
public enum EDirection
{
	Right,
	Left,
	Up,
	Down,
}
