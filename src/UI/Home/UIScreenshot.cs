using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mansion3d;

namespace UI.Home
{
	/// <summary>
	/// The mansion's screenshot button: it captures the zoomed room and shares the picture.
	/// </summary>
	public class UIScreenshot : MonoBehaviour
	{
		const string FileName = "screenshot.png";

		Button button;
		MansionCamera cam3d;
		UI.Home.Mansion mansion;
		bool capturing;

		void Start()
		{
			button = GetComponentInChildren<Button>(true);
			button.onClick.AddListener(() => { StartCoroutine(capture()); });

			// The scene must not take a tap on the button for a tap on a room.
			var trigger = GetComponent<EventTrigger>();
			if (trigger == null)
			{
				trigger = gameObject.AddComponent<EventTrigger>();
			}
			var enter = new EventTrigger.Entry();
			enter.eventID = EventTriggerType.PointerEnter;
			enter.callback.AddListener((data) => { HomeScene.Instance.IsTouchedScreeshotButton = true; });
			trigger.triggers.Add(enter);
			var exit = new EventTrigger.Entry();
			exit.eventID = EventTriggerType.PointerExit;
			exit.callback.AddListener((data) => { HomeScene.Instance.IsTouchedScreeshotButton = false; });
			trigger.triggers.Add(exit);

			Activate(false, null);
		}

		public void Setup(MansionCamera cam3d)
		{
			this.cam3d = cam3d;
		}

		/// <summary>
		/// Shows or hides the button for the mansion page.
		/// </summary>
		public void Activate(bool active, UI.Home.Mansion mansion)
		{
			this.mansion = mansion;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(active);
			}
		}

		IEnumerator capture()
		{
			// Only a room shown full screen is captured.
			if (capturing || cam3d == null || !cam3d.IsZoomed || (mansion != null && mansion.IsBusy))
			{
				yield break;
			}
			capturing = true;
			HomeScene.PlaySound(SoundId.SE_0010_OK);

			var path = Path.Combine(Application.persistentDataPath, FileName);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			yield return null;
			ScreenCapture.CaptureScreenshot(FileName);
			yield return new WaitUntil(() => File.Exists(path));

			var textDb = ResourceManager.TextDatabase;
			SocialConnector.SocialConnector.Share(textDb.GetCommonText("FriendInvitationShareText"), textDb.GetCommonText("FriendInvitationShareUrl"), path);
			capturing = false;
		}
	}
}
