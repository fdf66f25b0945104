using UnityEngine;

/// <summary>
/// Follows the first finger as a swipe: where it started, how far it went and whether it is still
/// down. The scene that reads swipes keeps one on its object.
/// </summary>
public class GestureManager : MonoBehaviour
{
	public static bool IsSwiping { get; private set; }
	public static Vector2 SwipeStartPos { get; private set; }
	// From the start of the swipe to the finger's last position, in screen pixels.
	public static Vector2 SwipeVector { get; private set; }

	public static float GetSwipeRange()
	{
		return SwipeVector.magnitude;
	}

	private void Update()
	{
		if(InputManager.IsInputNone(0))
		{
			// The finished swipe keeps its start and vector until the next one begins.
			IsSwiping = false;
			return;
		}
		Vector2 pos = InputManager.GetPosition(0);
		if(!IsSwiping)
		{
			IsSwiping = true;
			SwipeStartPos = pos;
		}
		SwipeVector = pos - SwipeStartPos;
	}
}
