using UnityEngine;

namespace Mansion3d
{
	/// <summary>
	/// The mansion camera. Zoom moves it in front of a room and, called again for the same room,
	/// back to where it started.
	/// </summary>
	public class MansionCamera : MonoBehaviour
	{
		public Camera camera;
		/// <summary>Camera position relative to a zoomed room.</summary>
		public Vector3 zoomOffset = new Vector3(0f, 0.5f, -6f);
		public float zoomTime = 0.5f;

		/// <summary>The zoomed room, or null.</summary>
		public MansionRoom Target { get; private set; }
		/// <summary>True while zoomed in or moving.</summary>
		public bool IsZoom { get { return Target != null || t < 1f; } }
		/// <summary>True once the camera has arrived at the zoomed room.</summary>
		public bool IsZoomed { get { return Target != null && t >= 1f; } }

		Vector3 home;
		Vector3 from;
		Vector3 to;
		float t = 1f;

		void Awake()
		{
			home = to = transform.position;
		}

		/// <summary>
		/// Returns true when zooming in to room, false when zooming out of it.
		/// </summary>
		public bool Zoom(MansionRoom room)
		{
			from = transform.position;
			t = 0f;
			if (Target == room)
			{
				Target = null;
				to = home;
				return false;
			}
			Target = room;
			to = room.transform.position + zoomOffset;
			return true;
		}

		/// <summary>
		/// Ends the current move at once.
		/// </summary>
		public void ConvergeZoom()
		{
			t = 1f;
			transform.position = to;
		}

		void Update()
		{
			if (t < 1f)
			{
				t = Mathf.Min(1f, t + Time.deltaTime / zoomTime);
				// Eases out: fast at first, slow on arrival.
				transform.position = Vector3.Lerp(from, to, Mathf.Sin(t * Mathf.PI / 2));
			}
		}
	}
}
