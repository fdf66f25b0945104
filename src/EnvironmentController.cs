using UnityEngine;

/// <summary>
///     環境設定 (the scene's environment object, looked up by Engine)
/// </summary>
public class EnvironmentController : MonoBehaviour
{
}
