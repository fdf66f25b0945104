// Stand-in for the Unity engine: Input as state that the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
	}

	public enum TouchPhase
	{
		Began = 0,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount => touches.Length;

		public static bool GetKeyUp(KeyCode key) => released.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(Mouse(button));
		public static bool GetMouseButtonUp(int button) => released.Contains(Mouse(button));

		static KeyCode Mouse(int button) => (KeyCode)(323 + button);

		// For the host: a key goes down or up; GetKeyUp sees it during the next frame.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) held.Add(key);
			if (!down && held.Remove(key)) released.Add(key);
		}

		internal static void EndFrame()
		{
			released.Clear();
		}

		internal static void Clear()
		{
			held.Clear();
			EndFrame();
			mousePosition = default;
			touches = new Touch[0];
		}
	}
}
