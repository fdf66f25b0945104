using UnityEngine;

/// <summary>
///     ログ表示 (debug log overlay component)
/// </summary>
public class LogViewer : MonoBehaviour
{
}
