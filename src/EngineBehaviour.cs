/*
 * Serves as the shared base for game MonoBehaviours. It provides helpers to instantiate prefabs
 * under the scene root or UI roots, find objects or components by enum member names, wrap angles,
 * wire button events to overridable handlers, keep root objects across scene loads, and name the
 * calling method. Every prefab helper routes through one InstantiatePrefab overload with a
 * different parent. RegisterButton binds each button event to a virtual handler on this behaviour,
 * which subclasses override to react. The enum finders map the enum member with value i to a
 * GameObject of the same name and store it at index i.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;

using UnityEngine;
using UnityEngine.UI;

public class EngineBehaviour : MonoBehaviour
{
    public AudioSource AudioSource { get; set; }

    public void PlaySound(SoundId se)
    {
        // Forwards to the audio manager with the second argument set to false.
        CriAudioManager.Instance.PlaySound(se, false);
    }

    public virtual void BatchUpdate()
    {

    }

    public I GetInterfaceComponent<I>() where I : class
    {
        // GetComponent(Type) accepts an interface type, and the as-cast gives null when no
        // component implements I.
        return GetComponent(typeof(I))as I;
    }

    public static List<I> FindObjectsOfInteface<I>() where I : class
    {
        MonoBehaviour[] monoBehaviours = FindObjectsOfType<MonoBehaviour>();
        List<I> list = new List<I>();

        foreach (MonoBehaviour behaviour in monoBehaviours)
        {
            I component = behaviour.GetComponent(typeof(I)) as I;

            if (component != null)
            {
                list.Add(component);
            }
        }

        return list;
    }

    //-------------------------------------------------------------------------
    #region プレハブ生成
    /// <summary>指定プレハブ生成</summary>
    public static GameObject InstantiatePrefab(GameObject prefab)
    {
        return InstantiatePrefab(prefab, null);
    }

    /// <summary>指定プレハブをシーンルートに生成</summary>
    public static GameObject InstantiateScenePrefab(GameObject prefab)
    {
        // Engine.SceneRoot is null until SetupScene has run, and a null parent leaves the copy at
        // the top of the scene.
        return InstantiatePrefab(prefab, Engine.SceneRoot);
    }

    public static GameObject InstantiateSystemUiPrefab(GameObject prefab)
    {
        return InstantiatePrefab(prefab, UIManager.Instance.SystemUIRoot);
    }

    public static GameObject InstantiateUiPrefab(GameObject prefab, bool sceneUI)
    {
        // True puts the object under the scene UI root, false under the persistent UI root.
        if (sceneUI)
        {
            return InstantiatePrefab(prefab, UIManager.Instance.SceneUI);
        }
        else
        {
            return InstantiatePrefab(prefab, UIManager.Instance.PersistantUI);
        }
    }
    //-------------------------------------------------------------------------
    #region プレハブ生成
    static Dictionary<string, PrefabLog> prefabTimes = new Dictionary<string, PrefabLog>();
    static float logCutoff = 0.05f;
    public static void ClearPrefabTimes()
    {
    }

    class PrefabLog
    {
        public string name;
        public int count;
        public double time;
        public Dictionary<string, ParentInfo> parentList;
        public class ParentInfo
        {
            public string name;
            public int count;
        }
    }
    #endregion


    /// <summary>指定プレハブ生成（親階層を指定）</summary>
    public static GameObject InstantiatePrefab(GameObject prefab, GameObject parent, bool worldPositionStays = true)
    {
        // A null prefab gives null and a null parent leaves the copy at the root; with
        // worldPositionStays true, reparenting keeps world position, rotation and scale, so local
        // values change instead.
        GameObject go = null;
        if (prefab != null)
        {
            go = GameObject.Instantiate(prefab);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, worldPositionStays);
            }
        }
        return go;
    }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    //! ゲームオブジェクトを名前検索して、配列で名前の順で取得
    public GameObject[] FindGameObjectsByEnum<Enum>()
    {
        // Element i is the GameObject named after the member with value i, e.g. enum { Title, Menu
        // } stores Find("Title") at 0 and Find("Menu") at 1; GameObject.Find sees only active
        // objects and gives null when none matches.
        int count = Utils.EnumLength<Enum>();
        GameObject[] gameObjects = new GameObject[count];
        for (int i = 0; i < count; ++i)
        {
            // The boxed int unboxes to Enum only when the enum's underlying type is int, and
            // undeclared values print as digits, so members should run from 0 to count-1.
            string name = ((Enum)(object)i).ToString();
            var obj = GameObject.Find(name);
            gameObjects[i] = obj;
        }

        return gameObjects;
    }

    //! ゲームオブジェクトを名前検索して、配列で名前の順で取得
    public T[] FindComponentsByEnum<Enum, T>() where T : Behaviour
    {
        int count = Utils.EnumLength<Enum>();
        T[] gameObjects = new T[count];
        for (int i = 0; i < count; ++i)
        {
            string name = ((Enum)(object)i).ToString();
            var obj = GameObject.Find(name);
            // Unlike the GameObject version, a missing object throws here because GetComponent is
            // called on the null result.
            gameObjects[i] = obj.GetComponent<T>();
        }

        return gameObjects;
    }

    //! 子供以下のゲームオブジェクトを名前検索して取得
    public static GameObject FindGameObjectInChildren(GameObject obj, string name)
    {
        // Transform.Find checks direct children (or a slash path) first; only when that fails does
        // the search recurse depth first through each child in order, so a direct child beats a
        // deeper match and obj itself is never compared.
        if (obj.transform.Find(name))
        {
            return obj.transform.Find(name).gameObject;
        }
        else
        {
            foreach (Transform child in obj.transform)
            {
                var result = FindGameObjectInChildren(child.gameObject, name);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }

    public GameObject FindGameObjectInChildren(string name)
    {
        return FindGameObjectInChildren(gameObject, name);
    }


    //! 子供以下からゲームオブジェクトを名前検索して列挙で指定順に取得
    public GameObject[] FindGameObjectsInChildrenByEnum<Enum>()
    {
        int count = Utils.EnumLength<Enum>();
        GameObject[] gameObjects = new GameObject[count];
        for (int i = 0; i < count; ++i)
        {
            string name = ((Enum)(object)i).ToString();
            // Searches only below this behaviour's GameObject, so names absent there leave null
            // entries.
            gameObjects[i] = FindGameObjectInChildren(gameObject, name);
        }
        return gameObjects;
    }

    //! 子供以下からゲームオブジェクトを名前検索して列挙で指定順に取得
    public T[] FindComponentsInChildrenByEnum<Enum, T>() where T : Behaviour
    {
        int count = Utils.EnumLength<Enum>();
        T[] gameObjects = new T[count];
        for (int i = 0; i < count; ++i)
        {
            string name = ((Enum)(object)i).ToString();
            GameObject obj = FindGameObjectInChildren(gameObject, name);
            // As in FindComponentsByEnum, a name missing below this object throws.
            gameObjects[i] = obj.GetComponent<T>();
        }
        return gameObjects;
    }
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    #region 回転
    public static float NormalizeUnsignedDegrees(float degrees)
    {
        // The angle becomes a fraction of a turn in 1/65536 steps, truncated toward zero, and the
        // mask wraps it into 0..65535; e.g. 450 gives 81920, masked 16384, returned 90, and -90
        // gives -16384, masked 49152, returned 270.
        int d = (int)(degrees / 360 * 65536) & 0xffff;
        return (float)d / 65536 * 360;
    }

    public static float NormalizeSignedDegrees(float degrees)
    {
        // This wraps the angle into [-180, 180) without changing its direction: 0 stays 0 and
        // 270 becomes -90.
        float d = NormalizeUnsignedDegrees(degrees);
        // E.g. 180 maps to -180, and -450 first becomes 270, then -90.
        return d >= 180 ? d - 360 : d;
    }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    #region ボタン登録
    public void RegisterButtons(GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        // The true argument includes buttons on inactive objects, so buttons shown later are
        // already wired.
        UI.ButtonBase[] buttons = parent.GetComponentsInChildren<UI.ButtonBase>(true);
        if(buttons != null)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                UI.ButtonBase b = buttons[i];
                RegisterButton(b);
            }
        }
    }

    public void RegisterButton(UI.ButtonBase button)
    {
        if (button == null)
        {
            return;
        }
        // Each event is cleared before adding, so registering a button twice does not stack
        // handlers; listeners other code added through AddListener on these events are dropped
        // too.
        button.onPressed.RemoveAllListeners();
        button.onPressed.AddListener(() => { ButtonPressed(button); });

        button.onEntered.RemoveAllListeners();
        button.onEntered.AddListener(() => { ButtonEntered(button); });

        button.onExit.RemoveAllListeners();
        button.onExit.AddListener(() => { ButtonExited(button); });

        button.onReleased.RemoveAllListeners();
        // Release is routed to ButtonClicked, and each lambda captures its own button so the
        // handler receives the right sender.
        button.onReleased.AddListener(() => { ButtonClicked(button); });

        button.onCanceled.RemoveAllListeners();
        button.onCanceled.AddListener(() => { ButtonCanceled(button); });

        button.onHeld.RemoveAllListeners();
        button.onHeld.AddListener(() => { ButtonHeld(button); });
    }

    /// <summary>
    /// Each base handler returns true when buttons are disabled and false otherwise; because
    /// IsEnableButton returns true, the base versions return false.
    /// </summary>
    public virtual bool ButtonClicked(UI.ButtonBase buttonPressed)
    {
        if(!IsEnableButton())
        {
            return true;
        }
        return false;
    }

    public virtual bool ButtonEntered(UI.ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }
        return false;
    }

    public virtual bool ButtonExited(UI.ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }
        return false;
    }

    public virtual bool ButtonPressed(UI.ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }
        return false;
    }

    public virtual bool ButtonCanceled(UI.ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }
        return false;
    }

    public virtual bool ButtonHeld(UI.ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Always returns true, so the guards in the handlers never trip.
    /// </summary>
    protected bool IsEnableButton()
    {
        return true;
    }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    #region シーンを跨いで保存する設定
    // ゲームを跨いで保存する（引数は親が無い状態のオブジェクト）
    public static void SetDontDestroyOnLoad(GameObject go)
    {
        // Unity keeps only root objects across scene loads, so a parented object is skipped
        // without notice.
        if (go.transform.parent == null)
        {
            DontDestroyOnLoad(go);
        }
    }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    #region 処理時間測定
    public static string GetMethodName()
    {
        // Skips two frames, this overload and the one it calls, so the result names whoever called
        // GetMethodName().
        return GetMethodName(2);
    }

    //! メソッド名を取得
    public static string GetMethodName(int skipFrames)
    {
        // スタックトレースを取得
        StackFrame frame = new StackFrame(skipFrames);

        // メソッド情報を取得
        string methodName = frame.GetMethod().Name;
        // Gives e.g. "Game.Player.Move", the full type name joined to the method name; called
        // directly with 1, it names the direct caller.
        string className = frame.GetMethod().ReflectedType.FullName;

        return className + "." + methodName;
    }

    // ログ
    public static void TraceLog()
    {
    }
    #endregion
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
}
