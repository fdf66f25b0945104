// Stand-in for the Unity engine: the player's frame loop (Host) and Time. The host program and tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Host
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		// True once the game called Application.Quit.
		public static bool QuitRequested { get; internal set; }

		// Makes a GameObject built by the host or a test into a prefab (as if it were a project asset): it gets no
		// messages and is not found, and Instantiate gives active copies in the scene. Returns the object.
		public static GameObject MakePrefab(GameObject go)
		{
			go.MakeAsset();
			return go;
		}

		// Destroys every object and clears time, scene, PlayerPrefs cache and input.
		public static void Reset()
		{
			// An OnDestroy may make a singleton again; what it makes goes too.
			for (int pass = 0; pass < 10 && GameObject.all.Count > 0; pass++)
				foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToArray())
					Object.DestroyNow(go);
			GameObject.all.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			Time.deltaTime = Time.time = Time.unscaledDeltaTime = Time.unscaledTime = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			QuitRequested = false;
			SceneManagement.SceneManager.activeScene = "";
			SceneManagement.SceneManager.loadingScene = null;
			PlayerPrefs.ClearCache();
			Resources.ClearRegistered();
			Input.Clear();
			Debug.unityLogger.logEnabled = true;
		}

		// One frame: a scene load asked for in the last frame, Start, Update, coroutines, LateUpdate, then the destroys due this frame.
		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			SceneManagement.SceneManager.CompleteLoad();
			foreach (var b in behaviours.ToArray())
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					if (Send(b, "Start") is System.Collections.IEnumerator routine && b.isActiveAndEnabled) b.StartCoroutine(routine);
				}
			foreach (var b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Send(b, "Update");
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.lastFrame == Time.frameCount) continue;
				bool ready;
				try { ready = co.Ready(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; continue; }
				if (ready) co.Advance();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");

			foreach (var due in pendingDestroys.Where(p => p.Value <= Time.time).ToArray())
			{
				pendingDestroys.Remove(due);
				Object.DestroyNow(due.Key);
			}
			Input.EndFrame();
		}

		// Steps frames until done() holds (true) or maxSeconds of frame time pass (false).
		public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float deltaTime = 1f / 60f)
		{
			float end = Time.unscaledTime + maxSeconds;
			while (!done())
			{
				if (Time.unscaledTime >= end) return false;
				if (Networking.UnityWebRequest.inFlight > 0) Thread.Sleep(5);
				Step(deltaTime);
			}
			return true;
		}

		// The app closes: OnApplicationQuit on the live behaviours.
		public static void Quit()
		{
			foreach (var b in behaviours.ToArray())
				if (Object.Alive(b)) Send(b, "OnApplicationQuit");
		}

		internal static void Register(MonoBehaviour b) => behaviours.Add(b);
		internal static void Unregister(MonoBehaviour b) => behaviours.Remove(b);

		internal static void ScheduleDestroy(Object obj, float at) => pendingDestroys.Add(new KeyValuePair<Object, float>(obj, at));

		// Calls a message method (private or public, declared on the type or a base) if the behaviour has one.
		internal static object Send(MonoBehaviour b, string message, params object[] args)
		{
			var type = b.GetType();
			if (!messages.TryGetValue((type, message), out var method))
			{
				for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length && !m.IsGenericMethod);
				messages[(type, message)] = method;
			}
			if (method == null) return null;
			try { return method.Invoke(b, args.Length == 0 ? null : args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			catch (Exception ex) { Debug.LogException(ex); }
			return null;
		}
	}
}
