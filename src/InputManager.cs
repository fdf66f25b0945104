using UnityEngine;

/// <summary>
///     入力管理: touches, with the mouse standing in for finger 0.
/// </summary>
public static class InputManager
{
    public static bool GetKeyUp(KeyCode key)
    {
        return Input.GetKeyUp(key);
    }

    /// <summary>No touch (or held mouse button for finger 0) on that finger.</summary>
    public static bool IsInputNone(int finger)
    {
        if (finger < Input.touchCount) { return false; }
        return finger != 0 || !Input.GetMouseButton(0);
    }

    /// <summary>With anyFinger set, true only when no finger at all touches.</summary>
    public static bool IsInputNone(int finger, bool anyFinger)
    {
        if (anyFinger) { return Input.touchCount == 0 && !Input.GetMouseButton(0); }
        return IsInputNone(finger);
    }

    public static bool IsInputEnded(int finger)
    {
        if (finger < Input.touchCount)
        {
            TouchPhase phase = Input.touches[finger].phase;
            return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
        }
        return finger == 0 && Input.GetMouseButtonUp(0);
    }

    /// <summary>Screen position in pixels.</summary>
    public static Vector2 GetPosition(int finger)
    {
        if (finger < Input.touchCount) { return Input.touches[finger].position; }
        return Input.mousePosition;
    }

    /// <summary>Screen pixels to game units: the virtual screen with its centre at the origin.</summary>
    public static Vector2 GetGamePosition(Vector2 screenPos)
    {
        if (Screen.width <= 0 || Screen.height <= 0) { return screenPos; }
        float width = EngineConfig.VirtualGameWidth;
        float height = Engine.ScreenManager.VirtualGameHeight;
        return new Vector2((screenPos.x / Screen.width - 0.5f) * width, (screenPos.y / Screen.height - 0.5f) * height);
    }
}
