// Stand-in for the Unity engine: scenes are names only; loading one destroys the objects not kept by DontDestroyOnLoad.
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

		public static Scene GetActiveScene() => new Scene { name = activeScene };

		public static void LoadScene(string sceneName)
		{
			foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
				Object.DestroyNow(go);
			activeScene = sceneName;
		}
	}

	public class SceneUtility
	{
		// No scene files are built into this stand-in.
		public static int GetBuildIndexByScenePath(string scenePath) => -1;
	}
}
