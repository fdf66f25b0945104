using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
///     シーンの基底: Awake brings the engine up; Start waits until the engine has found its
///     cameras, sets this scene up in it and then runs PostInit.
/// </summary>
public class SceneBase : EngineBehaviour
{
    public StateMachine stateMachine;

    public string SceneName { get; private set; }

    protected virtual void Awake()
    {
        Engine.Setup();
        SceneName = SceneManager.GetActiveScene().name;
    }

    protected virtual IEnumerator Start()
    {
        yield return new WaitUntil(() => Engine.HasSetup);
        Engine.SetupScene();
        Engine.SetSceneBase(this);
        PostInit();
        ResourceManager.EndSceneTimer();
    }

    protected virtual void PostInit()
    {
    }

    public void LoadLevel(string sceneName)
    {
        ResourceManager.StartSceneTimer();
        SceneManager.LoadScene(sceneName);
    }
}
