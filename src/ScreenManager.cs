using UnityEngine;

/// <summary>
///     スクリーン管理: the virtual game size for the current screen, from EngineConfig.
/// </summary>
public class ScreenManager : EngineSingleton<ScreenManager>
{
    /// <summary>Screens taller than 16:9 (portrait), e.g. 19.5:9.</summary>
    public static bool IsOver_16_9()
    {
        return Screen.width > 0 && (float)Screen.height / Screen.width > 16f / 9f;
    }

    /// <summary>The design height the layouts are made for.</summary>
    public float BaseGameHeight { get { return EngineConfig.VirtualGameHeight; } }

    /// <summary>The design height stretched to the screen aspect, within EngineConfig's bounds.</summary>
    public float VirtualGameHeight
    {
        get
        {
            if (EngineConfig.IsFixedHeight || Screen.width <= 0) { return EngineConfig.VirtualGameHeight; }
            float height = EngineConfig.VirtualGameWidth * Screen.height / Screen.width;
            return Mathf.Clamp(height, EngineConfig.VirtualGameMinHeight, EngineConfig.VirtualGameMaxHeight);
        }
    }
}
