using System.Collections;
using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// The game tutorial's overlay in the home scene. The step is kept in the saved options; the
	/// overlay shows the tutorial's messages and highlights what the player should tap.
	/// </summary>
	public class UITutorial : MonoBehaviour
	{
		/// <summary>
		/// Saved as AppOptions.TutorialStep; new options start at Start (1) and the tutorial runs
		/// until Completed (0).
		/// </summary>
		public enum StepId
		{
			Completed,
			Start,
			Battle1,
			Battle2,
			Gacha,
			Battle3,
			Mansion,
		}

		public TutorialPopup popup;
		/// <summary>Highlights of a room, the Back button and the Next button.</summary>
		public GameObject fxRoom;
		public GameObject fxBackButton;
		public GameObject fxNextButton;

		StepId Step { get { return (StepId)AppClient.AppOptions.TutorialStep; } }
		public bool IsStart { get { return Step == StepId.Start; } }
		public bool IsGacha { get { return Step == StepId.Gacha; } }
		public bool IsBattle3 { get { return Step == StepId.Battle3; } }
		public bool IsMansion { get { return Step == StepId.Mansion; } }
		/// <summary>True while a highlight is shown.</summary>
		public bool IsActiveFx { get { return fxRoom.activeSelf || fxBackButton.activeSelf || fxNextButton.activeSelf; } }

		/// <summary>
		/// Moves the tutorial to step and saves it.
		/// </summary>
		public void SetStep(StepId step)
		{
			AppClient.AppOptions.TutorialStep = (int)step;
			AppClient.SaveOptions();
		}

		/// <summary>
		/// SetStep for a coroutine: it returns once the step is saved and a frame has passed.
		/// </summary>
		public IEnumerator CoSetStep(StepId step)
		{
			SetStep(step);
			yield return null;
		}

		/// <summary>
		/// Shows tutorial message id (text "Tutorial" + id) and waits until the player closes it.
		/// </summary>
		public IEnumerator PopupAndWait(int id)
		{
			popup.ShowMenu(ResourceManager.TextDatabase.GetCommonText("Tutorial" + id));
			yield return new WaitUntil(() => !popup.IsShowing);
		}

		public void ActivateFxRoom(bool active)
		{
			fxRoom.SetActive(active);
		}

		public void ActivateFxBackButton(bool active)
		{
			fxBackButton.SetActive(active);
		}

		public void ActivateFxNextButton(bool active)
		{
			fxNextButton.SetActive(active);
		}
	}
}
