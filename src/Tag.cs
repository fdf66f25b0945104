/// <summary>
/// タグ名
/// </summary>
public static class Tag
{
    /// <summary>
    /// Compared as exact strings; spelling and case must match.
    /// </summary>
    public const string MainCamera = "MainCamera";
    public const string UiCamera = "UiCamera";
    public const string SceneRoot = "SceneRoot";
}
