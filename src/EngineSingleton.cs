/*
 * Gives each subclass T one lazily created, scene-persistent instance. The first read of Instance
 * reuses an existing T in the loaded scenes, or instantiates the prefab EngineConfig names for T,
 * or adds T to a new GameObject named after the type, and then marks it DontDestroyOnLoad.
 */
using UnityEngine;

/// <summary>
///     シングルトンエンジンクラス
/// </summary>
public class EngineSingleton<T> : EngineBehaviour where T : EngineBehaviour
{
    // タイプにアタッチ
    public static bool IsInstanced
    {
        // Only checks and never creates; Unity's null comparison also treats a destroyed object as
        // absent.
        get { return instance != null; }
    }

    // タイプにアタッチ
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // Assetから検索
                instance = FindObjectOfType(typeof(T)) as T;

                if (instance == null)
                {
                    // Assetから検索(プレハブ)
                    GameObject prefab = EngineConfig.GetSingletonPrefab(typeof(T));
                    if (prefab != null)
                    {
                        var instanceObj = InstantiatePrefab(prefab);
                        instance = instanceObj.GetComponent<T>();
                    }
                }
                //--------------------------------------------------------------
                if (instance == null)
                {
                    // ゲームオブジェクト作成
                    GameObject go = new GameObject();
                    instance = go.AddComponent<T>();
                    go.name = typeof(T).ToString();
                }

                if (instance != null)
                {
                    // SetDontDestroyOnLoad handles only root objects, so a found instance that has
                    // a parent is not marked.
                    SetDontDestroyOnLoad(instance.gameObject);
                }
            }
            return instance;
        }
    }

    public static T CreateInstance()
    {
        return Instance;
    }


    public static void DestroyInstance()
    {
        if (instance == null) { return; }
        GameObject.Destroy(instance.gameObject);
        // The field is cleared at once, while Destroy completes at the end of the frame.
        instance = null;
    }

    /// <summary>
    /// Static inside a generic class, so each closed type T has its own field.
    /// </summary>
    private static T instance;
}
