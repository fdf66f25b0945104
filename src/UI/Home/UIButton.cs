using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// A footer or window button: its Button's click event, and enabling without hiding it.
	/// </summary>
	public class UIButton : MonoBehaviour
	{
		public Button.ButtonClickedEvent onClick { get { return GetComponent<Button>().onClick; } }

		public void SetEnabled(bool enable)
		{
			GetComponent<Button>().interactable = enable;
		}
	}
}
