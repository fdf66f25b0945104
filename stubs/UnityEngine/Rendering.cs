// Stand-in for the Unity engine: what draws, plays sound or ray-casts. Properties keep their values; nothing is drawn.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material material { get; set; } = new Material();
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
		public int sortingLayerID { get; set; }
	}

	public class SkinnedMeshRenderer : Renderer { }

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
	}

	public struct RaycastHit
	{
		public Transform transform { get; set; }
	}

	public class Physics
	{
		// There are no colliders here, so nothing is hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default;
			return false;
		}
	}

	public struct LayerMask
	{
		/// <summary>
		/// Only "Default" is known here; Unity also maps its other built-in layers, such as "UI",
		/// and the project's named layers.
		/// </summary>
		public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : -1;
	}

	// Screen and world space are taken as the same; the viewport is the screen scaled to 0..1.
	public class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public Ray ScreenPointToRay(Vector3 pos) => new Ray { origin = pos, direction = new Vector3(0f, 0f, 1f) };
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
	}

	public class Light : Behaviour { }
	public class FlareLayer : Behaviour { }
	public class GUILayer : Behaviour { }
	public class AudioSource : Behaviour { }
	public class AudioListener : Behaviour { }

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public bool overrideSorting { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
	}

	// Play, Pause and Stop set the state; with nothing simulated, a stopped system has no particles left.
	public class ParticleSystem : Component
	{
		public struct MinMaxGradient
		{
			public Color color;
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c };
		}

		public struct MainModule
		{
			public MinMaxGradient startColor { get; set; }
		}

		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool isStopped => !isPlaying && !isPaused;
		public MainModule main { get; set; }

		public void Play() => Play(true);
		public void Play(bool withChildren) => ForAll(withChildren, p => { p.isPlaying = true; p.isPaused = false; });
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => ForAll(withChildren, p => { p.isPlaying = false; p.isPaused = false; });
		/// <summary>
		/// The stop behavior is ignored; because a stop in this stub always leaves no particles
		/// alive, every call acts like StopEmittingAndClear.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop(withChildren);
		public void Pause(bool withChildren) => ForAll(withChildren, p => { if (p.isPlaying) { p.isPlaying = false; p.isPaused = true; } });
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren)
		{
			foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
				if (!p.isStopped) return true;
			return false;
		}

		void ForAll(bool withChildren, System.Action<ParticleSystem> act)
		{
			foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) act(p);
		}
	}
}
