using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// Tints every mesh of a character model, e.g. to fade it in or out. It works on a model that is
	/// not shown yet.
	/// </summary>
	public class UIColoredCharacter : MonoBehaviour
	{
		Renderer[] renderers;

		Renderer[] Renderers
		{
			get
			{
				if (renderers == null || renderers.Length == 0)
				{
					renderers = GetComponentsInChildren<Renderer>(true);
				}
				return renderers;
			}
		}

		/// <summary>True once the model's meshes are there.</summary>
		public bool IsReady { get { return Renderers.Length > 0; } }

		public void SetColor(Color color)
		{
			foreach (var r in Renderers)
			{
				r.material.color = color;
			}
		}
	}
}
