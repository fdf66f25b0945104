/*
 * Switches the Camera component on this object on or off, fetching it on first use and keeping it
 * for later calls.
 */
using UnityEngine;

/// <summary>
///     メインカメラ (the object tagged Tag.MainCamera)
/// </summary>
public class MainCamera : MonoBehaviour
{
    Camera cam;

    public Camera Camera
    {
        get
        {
            if (cam == null) { cam = GetComponent<Camera>(); }
            return cam;
        }
    }

    public void SetActiveCamera(bool enable)
    {
        Camera.enabled = enable;
    }
}
