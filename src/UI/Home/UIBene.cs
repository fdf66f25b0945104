/*
 * Drives the home footer's bene button. Start wires a click handler and adds pointer enter and
 * exit entries to an EventTrigger, creating one if none exists. These entries set
 * HomeScene.Instance.IsTouchedBeneButton while the pointer is over the button. A click calls
 * HomeScene.Instance.Bene and then Enable(false), so the button stays off until Enable(true) plays
 * "ON" again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Home
{
	public class UIBene : MonoBehaviour
	{
		private Button			button;
		private Animator		anim;

		// Use this for initialization
		void Start ()
		{
			// Passing true also finds a Button on an inactive child.
			button = GetComponentInChildren<Button>(true);
			anim = GetComponent<Animator>();

			button.onClick.AddListener(() => { onClicked(); });

			var trigger = GetComponent<EventTrigger>();
			if (trigger == null)
			{
				trigger = gameObject.AddComponent<EventTrigger>();
			}

			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener(OnPointerEnter);
			trigger.triggers.Add(entry);

			EventTrigger.Entry entry2 = new EventTrigger.Entry();
			entry2.eventID = EventTriggerType.PointerExit;
			entry2.callback.AddListener(OnPointerExit);
			trigger.triggers.Add(entry2);
		}

		/// <summary>
		/// Shows or hides only the button's children; the Button component and the Animator state
		/// are left as they are.
		/// </summary>
		public void Activate(bool active)
		{
			var t = button.transform;

			for (int i = 0; i < t.childCount; i++)
			{
				GameObject c = t.GetChild(i).gameObject;

				c.SetActive(active);
			}
		}

		public void Enable(bool enable)
		{
			if (enable)
			{
				anim.Play("ON");
			}
			else
			{
				anim.Play("OFF");
			}

			button.enabled = enable;
		}

		private void OnPointerEnter(BaseEventData eventData)
		{
			if (HomeScene.Instance != null)
			{
				HomeScene.Instance.IsTouchedBeneButton = true;
			}
		}

		private void OnPointerExit(BaseEventData eventData)
		{
			if (HomeScene.Instance != null)
			{
				HomeScene.Instance.IsTouchedBeneButton = false;
			}
		}

		void onClicked()
		{
			if (HomeScene.Instance != null)
			{
				// 足跡選択シーンへ
				HomeScene.Instance.Bene();

				Enable(false);
			}
		}
	}
}
