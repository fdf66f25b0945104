/// <summary>
///     アプリケーション初期化: creates the managers the game runs on, once the engine has its
///     cameras.
/// </summary>
public static class AppInitializer
{
    public static void Initialize()
    {
        EngineSingleton<ScreenManager>.CreateInstance();
        EngineSingleton<UIManager>.CreateInstance();
        EngineSingleton<CriAudioManager>.CreateInstance();
        EngineSingleton<ResourceManager>.CreateInstance();
        EngineSingleton<AppClient>.CreateInstance();
    }
}
