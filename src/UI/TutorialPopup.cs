using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// A help or tutorial message with an optional picture. It shows itself on ShowMenu and hides
	/// itself when closed, so callers wait for it to be inactive. It works while the game's time is
	/// stopped.
	/// </summary>
	public class TutorialPopup : MonoBehaviour
	{
		public TextMeshProUGUI text;
		public Image image;
		public Button closeButton;

		public bool IsShowing { get { return gameObject.activeSelf; } }

		void Awake()
		{
			closeButton.onClick.AddListener(() =>
			{
				HomeScene.PlaySound(SoundId.SE_0060_Close);
				gameObject.SetActive(false);
			});
		}

		public void ShowMenu(string text)
		{
			gameObject.SetActive(true);
			this.text.text = text;
			image.gameObject.SetActive(false);
			HomeScene.PlaySound(SoundId.SE_0050_Open);
		}

		public void SetImage(Sprite sprite)
		{
			image.sprite = sprite;
			image.gameObject.SetActive(sprite != null);
		}
	}
}
