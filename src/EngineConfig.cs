/*
 * Holds fixed engine settings: names for the engine's parent objects, a UI camera depth, virtual
 * resolution limits, and per-orientation screen layouts. The ScreenInfo property picks one layout
 * from ScreenInfoList by TitleScreenMode, and the Is and Virtual properties read from that choice.
 * GetSingletonPrefab tells EngineSingleton which prefab, if any, backs a singleton type.
 */
using UnityEngine;

/// <summary>
///     エンジンの静的定義クラス
/// </summary>
public class EngineConfig
{
    // 親オブジェクトの名前
    public const string ManagerParentName = "Managers";
    public const string SceneParentName = "Scene";
    public const string DebugParentName = "Debug";

    public const float UiCameraZ = -2000f;

    /// <summary>
    /// Sizes are virtual pixels with the short side at 640: 854/640 is about 4:3, 1138/640 about
    /// 16:9 and 1280/640 exactly 2:1.
    /// </summary>
    public const float WIDTH = 640;
    public const float HEIGHT_4_3 = 854;
    public const float HEIGHT_16_9 = 1138;
    public const float HEIGHT_2_1 = 1280;

    public const ScreenMode TitleScreenMode = ScreenMode.Portrait;

    public static ScreenInfo ScreenInfo { get { return ScreenInfoList[(int)TitleScreenMode]; } }
    /// <summary>
    /// Indexed by (int)ScreenMode, so the entry order must follow that enum's numbering.
    /// </summary>
    static ScreenInfo[] ScreenInfoList = new ScreenInfo[]
    {
        new ScreenInfo // Portrait
        {
            // Width stays at 640 while height may range from 854 to 1280, defaulting to 1138.
            IsPortrait = true,
            IsFixedHeight = false,
            VirtualGameHeight = HEIGHT_16_9,
            VirtualGameMinHeight = HEIGHT_4_3,
            VirtualGameMaxHeight = HEIGHT_2_1,
            VirtualGameWidth = WIDTH,
            VirtualGameMinWidth = WIDTH,
            VirtualGameMaxWidth = WIDTH,
        },
        new ScreenInfo // Landscape
        {
            IsPortrait = false,
            IsFixedHeight = true,
            VirtualGameHeight = WIDTH,
            VirtualGameMinHeight = WIDTH,
            VirtualGameMaxHeight = WIDTH,
            VirtualGameWidth = HEIGHT_16_9,
            VirtualGameMinWidth = HEIGHT_4_3,
            VirtualGameMaxWidth = HEIGHT_16_9
        },
        new ScreenInfo // Landscape
        {
            IsPortrait = false,
            IsFixedHeight = false,
            VirtualGameHeight = WIDTH,
            VirtualGameMinHeight = WIDTH,
            VirtualGameMaxHeight = HEIGHT_16_9,
            VirtualGameWidth = HEIGHT_16_9,
            VirtualGameMinWidth = HEIGHT_16_9,
            VirtualGameMaxWidth = HEIGHT_16_9
        },
    };

    public static bool IsPortrait { get { return ScreenInfo.IsPortrait; } }
    public static bool IsFixedHeight { get { return ScreenInfo.IsFixedHeight; } }

    /// <summary>表示画面の縦方向</summary>
    public static float VirtualGameHeight { get { return ScreenInfo.VirtualGameHeight; } }
    public static float VirtualGameMinHeight { get { return ScreenInfo.VirtualGameMinHeight; } }
    public static float VirtualGameMaxHeight { get { return ScreenInfo.VirtualGameMaxHeight; } }

    /// <summary>表示画面の横方向</summary>
    public static float VirtualGameWidth { get { return ScreenInfo.VirtualGameWidth; } }
    public static float VirtualGameMinWidth { get { return ScreenInfo.VirtualGameMinWidth; } }
    public static float VirtualGameMaxWidth { get { return ScreenInfo.VirtualGameMaxWidth; } }

    /// <summary>
    /// Fixed at 1280, the 2:1 long side, whichever layout is chosen.
    /// </summary>
    public static float RenderingScreenMaxWidth { get { return HEIGHT_2_1; } }

    public const float ScreenAdjusterMinHeight = 960;
    public const float ScreenAdjusterMaxHeight = 1260;

    // シングルトンエンジンのプレハブを取得
    public static GameObject GetSingletonPrefab(System.Type type)
    {
        // Only Engine has a prefab; other types get null, and EngineSingleton.Instance then adds
        // them to a new empty GameObject.
        if (type == typeof(Engine))
        {
            return ResourceManager.LoadAsset<GameObject>("Engine");
        }
        return null;
    }
}
