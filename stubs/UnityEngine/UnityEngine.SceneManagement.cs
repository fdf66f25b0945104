using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public partial class SceneManager
	{
		public static Scene GetActiveScene() { throw new System.NotImplementedException(); }
		public static void LoadScene(string sceneName) { throw new System.NotImplementedException(); }
	}
	public partial class SceneUtility
	{
		public static int GetBuildIndexByScenePath(string scenePath) { throw new System.NotImplementedException(); }
	}
	public struct Scene
	{
		public string name { get; set; }
	}
}
