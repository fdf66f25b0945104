using UnityEngine;

/// <summary>
///     UI管理: the UI roots and prefabs set in the inspector, and the fade and loading window
///     below this object (made here when the object has none).
/// </summary>
public class UIManager : EngineSingleton<UIManager>
{
    public GameObject commonDialogPrefab;
    public GameObject rubyTextPrefab;
    public GameObject SystemUIRoot;
    public GameObject SceneUI;
    public GameObject PersistantUI;

    UI.FadeController fadeController;
    LoadingWindow loadingWindow;

    public static UI.FadeController FadeController { get { return Instance.fadeController; } }
    public static LoadingWindow LoadingWindow { get { return Instance.loadingWindow; } }

    void Awake()
    {
        fadeController = GetComponentInChildren<UI.FadeController>(true);
        if (fadeController == null) { fadeController = createChild<UI.FadeController>("Fade"); }
        loadingWindow = GetComponentInChildren<LoadingWindow>(true);
        if (loadingWindow == null)
        {
            loadingWindow = createChild<LoadingWindow>("Loading");
            loadingWindow.gameObject.SetActive(false);
        }
    }

    T createChild<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        return go.AddComponent<T>();
    }
}
