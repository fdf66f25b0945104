using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// Gives a character model a flat drop shadow through its shader: an offset in screen units and a
	/// colour.
	/// </summary>
	public class UIShadowCharacter : MonoBehaviour
	{
		Renderer[] renderers;

		Renderer[] Renderers
		{
			get
			{
				if (renderers == null)
				{
					renderers = GetComponentsInChildren<Renderer>(true);
				}
				return renderers;
			}
		}

		public void SetOffset(float sx, int sy, int sz)
		{
			foreach (var r in Renderers)
			{
				r.material.SetFloat("_ShadowOffsetX", sx);
				r.material.SetFloat("_ShadowOffsetY", sy);
				r.material.SetFloat("_ShadowOffsetZ", sz);
			}
		}

		/// <param name="r">Red, 0 to 255.</param>
		/// <param name="g">Green, 0 to 255.</param>
		/// <param name="b">Blue, 0 to 255.</param>
		/// <param name="a">Alpha, 0 to 1.</param>
		public void SetColor(int r, int g, int b, float a)
		{
			var color = new Color(r / 255f, g / 255f, b / 255f, a);
			foreach (var renderer in Renderers)
			{
				renderer.material.SetColor("_ShadowColor", color);
			}
		}
	}
}
