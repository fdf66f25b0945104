/*
 * Bootstraps the game's runtime as a persistent singleton. Start sets frame rate, input, rotation
 * and randomness, picks an asset bundle type and the list of supported texture formats, and builds
 * the Managers/Scene/Debug parent objects. It then instantiates the inspector-assigned prefabs
 * under those parents, caches the environment controller and the main and UI cameras, runs
 * application initialization and raises the setup flag. Static getters forward to Instance, so
 * other code reaches cameras, scene root and settings without holding a reference. Camera helpers,
 * SetupScene and SetSceneBase read fields filled in Start; only the two culling helpers check
 * HasSetup themselves.
 */
#pragma warning disable 618
using System.Collections.Generic;
using UnityEngine;


/// <summary>
///     ゲームエンジンクラス
/// </summary>
public class Engine : EngineSingleton<Engine>
{
    //-------------------------------------------------------------------------
    #region 静的変数
    public static int InitialScreenHeight;
    /// <summary>
    /// Both sizes are copied from Screen once in Start and stay zero before that; later resolution
    /// changes do not update them.
    /// </summary>
    public static int InitialScreenWidth;
    #endregion
    //-------------------------------------------------------------------------


    //-------------------------------------------------------------------------
    #region エディタ用
    /// <summary>Manager用</summary>
    public GameObject[] ManagerPrefabs;
    /// <summary>Engine用</summary>
    public GameObject[] EnginePrefabs;
    /// <summary>デバッグ用</summary>
    public GameObject[] DebugPrefabs;
    #endregion
    //-------------------------------------------------------------------------


    //-------------------------------------------------------------------------
    #region システム変数
    private AssetBundleType assetBundleType;
    /// <summary>
    /// Holds every non-negative TextureFormat member the device reports as supported, in enum
    /// order; null until Start runs.
    /// </summary>
    private TextureFormat[] supportedTextureFormats;
    private EnvironmentController envController; //!< 環境設定クラス
    private MainCamera mainCamera;
    private Camera uiCamera;
    /// <summary>
    /// Culling mask the UI camera had when Start found it; UiCameraOff compares against it and
    /// ResetUiCameraCulling restores it.
    /// </summary>
    private int defaultUiCameraMask;
    /// <summary>
    /// Set as the last step of Start, so true means every cached reference below has been assigned.
    /// </summary>
    private bool hasSetup;
    private GameObject managerParent;
    private GameObject sceneParent;
    private GameObject debugParent;
    //-------------------------------------------------------------------------
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    #region ゲッター
    /// <summary>アセットバンドルタイプを取得</summary>
    public static AssetBundleType AssetBundleType { get { return Instance.assetBundleType; } }
    /// <summary>サポートされているテクスチャーフォーマットを取得</summary>
    public static TextureFormat[] SupportedTextureFormats { get { return Instance.supportedTextureFormats; } }
    /// <summary>OS名を取得</summary>
    public static string OperatingSystem { get { return SystemInfo.operatingSystem; } }
    /// <summary>言語を取得</summary>
    public static string Lang { get { return Application.systemLanguage.ToString(); } }
    /// <summary>セットアップフラグ</summary>
    public static bool HasSetup { get { return Instance.hasSetup; } }
    /// <summary>スクリーンマネージャー</summary>
    public static ScreenManager ScreenManager { get { return ScreenManager.Instance; } }
    /// <summary>環境設定クラスを取得</summary>
    public static EnvironmentController EnvController { get { return Instance.envController; } }
    /// <summary>
    /// These three read fields that stay null or zero until Engine's Start has run.
    /// </summary>
    public static MainCamera MainCamera { get { return Instance.mainCamera; } }
    public static Camera UiCamera { get { return Instance.uiCamera; } }
    public static int DefaultUiCameraMask { get { return Instance.defaultUiCameraMask; } }
    public LogViewer LogViewer { get; set; }
    /// <summary>
    /// Cache for TransitionLayer, where -1 means not yet looked up; if no layer named TransitionUI
    /// exists, NameToLayer also gives -1, so the lookup repeats on each access.
    /// </summary>
    static int transitionLayer = -1;
    public static int TransitionLayer {
        get {
            if (transitionLayer < 0)
            {
                transitionLayer = LayerMask.NameToLayer("TransitionUI");
            }
            return transitionLayer;
        }
    }
    #endregion
    //-------------------------------------------------------------------------
    public static void UiCameraOff()
    {
        // Neither guard creates the engine: IsInstanced only checks the static field, and HasSetup
        // ensures the cameras are cached.
        if (!IsInstanced) { return; }
        if (!HasSetup) { return; }

        // Only narrows the mask while it still equals the default, so a repeated call or a mask
        // changed elsewhere is left alone; the result shows the transition layer alone, e.g. layer
        // 8 gives a mask of 256.
        if (UiCamera.cullingMask == DefaultUiCameraMask)
        {
            UiCamera.cullingMask = 0;
            UiCamera.cullingMask |= 1 << TransitionLayer;
        }
        // The main camera is switched off as well, so only UI on the transition layer is drawn.
        if (MainCamera.Camera.enabled == true)
        {
            MainCamera.Camera.enabled = false;
        }
    }

    public static void ResetUiCameraCulling()
    {
        if (!IsInstanced) { return; }
        if (!HasSetup) { return; }

        // The main camera comes back only if DisableMainCamera is false, while the UI mask is
        // restored either way.
        if (!MainCamera.Camera.enabled && !DisableMainCamera)
        {
            MainCamera.Camera.enabled = true;
        }
        UiCamera.cullingMask = DefaultUiCameraMask;
    }
    //-------------------------------------------------------------------------
    public static void SetEnbaleMainCamera(bool enable)
    {
        MainCamera.SetActiveCamera(enable);
    }

    /// <summary>
    /// Only read by ResetUiCameraCulling; setting it does not itself change any camera.
    /// </summary>
    public static bool DisableMainCamera { get; set; }
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    #region モノビヘイビア
    public static GameObject GameObject { get { return Instance.gameObject; } }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    #region MonoSingleton
    public static void Setup()
    {
        // Reading Instance finds the engine, instantiates it from the Engine prefab, or creates
        // it; Start then runs on Unity's schedule, not inside this call.
        CreateInstance();
    }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    // シーンの設定
    public static void SetupScene()
    {
        // Must follow Engine's Start, because setupLevel dereferences the cached cameras.
        Instance.setupLevel();
    }
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    // シーンのルート用
    public static GameObject SceneRoot { get { return Instance.sceneRoot; } }
    /// <summary>
    /// Found by tag in setupLevel for each scene; a tagged object is created when the scene has
    /// none.
    /// </summary>
    GameObject sceneRoot;

    public static SceneBase SceneBase { get { return Instance.sceneBase; } }
    SceneBase sceneBase;

    public static string SceneName { get { return Instance.sceneName; } }
    /// <summary>
    /// Captured from the active scene when SetSceneBase is called, so it names the scene that was
    /// active at that moment.
    /// </summary>
    string sceneName;

    public static void SetSceneBase(SceneBase scene)
    {
        Instance.setSceneBase(scene);
    }

    //-------------------------------------------------------------------------
    #region 毎フレーム固定的に変化するデルタタイム
    /// <summary>リアルデルタタイム</summary>
    public static float RealDeltaTime { get { return Time.deltaTime; } }

    /// <summary>ゲームデルタタイム</summary>
    public static float GameDeltaTime { get { return Time.deltaTime; } }
    #endregion
    //-------------------------------------------------------------------------

    void Start()
    {
        // ターゲット設定
        Application.targetFrameRate = AppClient.AppOptions.FrameRate;

        // With multi-touch off, Input reports one touch at a time for the whole app.
        Input.multiTouchEnabled = false;

        // ランダムの初期化.
        Random.InitState((int)System.DateTime.Now.Ticks);

        // ポートレート単品.
        Screen.autorotateToPortrait = false;
        // Autorotation may pick only the two landscape orientations.
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        // AssetBundleタイプ判定.
        if (SystemInfo.SupportsTextureFormat(TextureFormat.ATC_RGBA8))
        {
            // ATC, DXT5 and PVRTC are tried in that order and the first one supported sets the
            // type; with none supported, ATC is kept as the default.
            assetBundleType = AssetBundleType.AndroidAtc;
        }
        else if (SystemInfo.SupportsTextureFormat(TextureFormat.DXT5))
        {
            assetBundleType = AssetBundleType.AndroidDxt;
        }
        else if (SystemInfo.SupportsTextureFormat(TextureFormat.PVRTC_RGBA4))
        {
            assetBundleType = AssetBundleType.AndroidPvr;
        }
        else
        {
            assetBundleType = AssetBundleType.AndroidAtc;
        }

        // サポートされているテクスチャーフォーマット取得.
        List<TextureFormat> tmpTextureFormats = new List<TextureFormat>();
        TextureFormat[] textureFormats = (TextureFormat[])System.Enum.GetValues(typeof(TextureFormat));
        for (int i = 0; i < textureFormats.SafeLength(); i++)
        {
            TextureFormat textureFormat = textureFormats[i];
            // Each remaining member is tested on the device, so the array keeps enum order, e.g. a
            // device supporting RGBA32 and ETC2 lists both in their declared order.
            if ((int)textureFormat >= 0)
            { // 非推奨(旧形式)フォーマットを省くためintに変換して比較.
                if (SystemInfo.SupportsTextureFormat(textureFormat))
                {
                    tmpTextureFormats.Add(textureFormat);
                }
            }
        }
        supportedTextureFormats = tmpTextureFormats.ToArray();

        // Keeps the player loop running while the app is in the background.
        Application.runInBackground = true;

        // 画面サイズを保存
        InitialScreenHeight = Screen.height;
        InitialScreenWidth = Screen.width;

        //----------------------------------------
        // 親オブジェクト作成.
        managerParent = new GameObject(EngineConfig.ManagerParentName);
        // All three parents become children of the engine object, so they persist across scene
        // loads along with it.
        sceneParent = new GameObject(EngineConfig.SceneParentName);
        debugParent = new GameObject(EngineConfig.DebugParentName);
        managerParent.transform.parent = transform;
        sceneParent.transform.parent = transform;
        debugParent.transform.parent = transform;
        //----------------------------------------

        // エディタプレハブからマネージャー系生成.
        if (ManagerPrefabs != null)
        {
            // InstantiatePrefab returns null for null entries, so gaps in the array are skipped.
            GameObject parent = managerParent;
            foreach (GameObject e in ManagerPrefabs)
            {
                InstantiatePrefab(e, parent);
            }
        }
        // エディタプレハブからエンジン系生成.
        if (EnginePrefabs != null)
        {
            // Engine prefabs go under the Scene parent; the lookups below run after both loops, so
            // objects from either prefab list can satisfy them.
            GameObject parent = sceneParent;
            foreach (GameObject e in EnginePrefabs)
            {
                InstantiatePrefab(e, parent);
            }
        }

        // 環境設定.
        envController = FindObjectOfType<EnvironmentController>();

        // カメラの設定.
        GameObject mainCameraObj = GameObject.FindGameObjectWithTag(Tag.MainCamera);
        // Requires an object tagged as the main camera with a MainCamera component; without one,
        // GetComponent is called on null and Start throws before hasSetup is set.
        mainCamera = mainCameraObj.GetComponent<MainCamera>();
        GameObject uiCameraObj = GameObject.FindGameObjectWithTag(Tag.UiCamera);
        uiCamera = uiCameraObj.GetComponent<Camera>();
        // Captured before any transition can narrow the mask, since this is the value restored
        // later.
        defaultUiCameraMask = uiCamera.cullingMask;

        // アプリケーション用初期化.
        AppInitializer.Initialize();


        // Kept last so the camera helpers stay no-ops if any earlier step throws.
        hasSetup = true;
    }

    void setupLevel()
    {

        // Re-enables the main camera that UiCameraOff may have disabled, regardless of
        // DisableMainCamera, but leaves the UI culling mask as it is.
        mainCamera.Camera.enabled = true;
        uiCamera.enabled = true;

        sceneRoot = GameObject.FindGameObjectWithTag(Tag.SceneRoot);
        if (sceneRoot == null)
        {
            // The new object's name is the tag text, and it carries the tag, so a later
            // FindGameObjectWithTag in the same scene returns it instead of creating another.
            sceneRoot = new GameObject(Tag.SceneRoot);
            sceneRoot.tag = Tag.SceneRoot;
        }
    }

    void setSceneBase(SceneBase scene)
    {
        sceneBase = scene;
        sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    int UpdateCount = 0;
    void Update()
    {
        // The post-increment leaves count at 0 only on the first Update, so TraceLog runs once per
        // engine lifetime.
        int count = UpdateCount++;
        if (count == 0) { EngineBehaviour.TraceLog(); }
    }

    static string GetGlExtensions()
    {
        return string.Empty;
    }

    static string persistentDataPath_ = null;

    public static string persistentDataPath
    {
        get
        {
            // Resolved once through JNI: UnityPlayer's current activity is asked for its external
            // files directory with a null type, and the canonical path is cached.
            if (persistentDataPath_ == null)
            {
                using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject path = activity.Call<AndroidJavaObject>("getExternalFilesDir", null))
                        {
                            // A null directory leaves the cache null, so the JNI lookup repeats on
                            // the next access and this call falls back below.
                            persistentDataPath_ = path != null ? path.Call<string>("getCanonicalPath") : null;
                        }
                    }
                }
            }

            if (persistentDataPath_ == null)
            {
                // Falls back to Unity's own persistent data path.
                return Application.persistentDataPath;
            }
            return persistentDataPath_;
        }
    }
}
#pragma warning restore 618
