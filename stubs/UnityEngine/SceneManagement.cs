// Stand-in for the Unity engine: scenes are names only; a load completes at the next frame, destroying the objects
// not kept by DontDestroyOnLoad.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public class SceneManager
	{
		internal static string activeScene = "";
		internal static string loadingScene;

		public static Scene GetActiveScene() => new Scene { name = activeScene };

		public static void LoadScene(string sceneName) => loadingScene = sceneName;

		// Called by the frame loop at the start of a frame.
		internal static void CompleteLoad()
		{
			if (loadingScene == null) return;
			foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
				Object.DestroyNow(go);
			activeScene = loadingScene;
			loadingScene = null;
		}
	}

	public class SceneUtility
	{
		// No scene files are built into this stand-in.
		public static int GetBuildIndexByScenePath(string scenePath) => -1;
	}
}
