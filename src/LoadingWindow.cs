using UnityEngine;

/// <summary>
///     ローディング表示: shown by the fade controller while the screen is black for loading.
/// </summary>
public class LoadingWindow : MonoBehaviour
{
    public bool IsActive { get { return gameObject.activeSelf; } }
}
