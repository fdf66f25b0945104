using UnityEngine;

/// <summary>
///     キャンバスリサイザー (marks a canvas that follows the screen size)
/// </summary>
public class CanvasResizer : MonoBehaviour
{
}
