/*
 * Shows the guest character's icon. SetIcon reacts only to a changed unit id: it tears down the
 * current or half-built icon and starts setIcon. setIcon instantiates the prefab, waits for
 * CharacterIcon.Setup, parents the icon under iconRoot and plays "ON"; an id of 0 plays "OFF"
 * instead. coSetIcon and pendingIconObj track the running load so it can be cancelled or resumed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI.Home
{
	public class UIGuestButton : MonoBehaviour
	{
		public GameObject iconPrefab;
		public Transform iconRoot;
		public Animator iconAnim;

		public bool IsActive
		{
			get { return iconRoot.gameObject.activeInHierarchy; }
		}

		private CharacterIcon	guestIcon	= null;
		ulong unitId;
		private System.Collections.IEnumerator	coSetIcon;
		private GameObject	pendingIconObj	= null;

		private void Start()
		{
			// コルーチン停止後の画像を消去する初期化を行う
			iconAnim.Play("OFF");
		}

		public void SetIcon(ulong unit_id)
		{
			if (unitId != unit_id)
			{
				unitId = unit_id;
				if (guestIcon != null)
				{
					UnityEngine.Object.Destroy(guestIcon.gameObject);
				}
				if (coSetIcon != null)
				{
					StopCoroutine(coSetIcon);
					if (pendingIconObj != null)
					{
						UnityEngine.Object.Destroy(pendingIconObj);
					}
					pendingIconObj = null;
				}
				coSetIcon = setIcon(unit_id);
				StartCoroutine(coSetIcon);
			}
			else if (unit_id == 0 && IsActive)
			{
				guestIcon				= null;

				iconAnim.Play("OFF");
			}
		}

		public System.Collections.IEnumerator setIcon(ulong unit_id)
		{
			// Bytes経由で画像取得。非同期で取得するため返答待ち
			if (unit_id > 0)
			{
				var iconObj		= GameObject.Instantiate(iconPrefab, null, false);
				var icon		= iconObj.GetComponent<CharacterIcon>();
				// Recorded so that a new SetIcon call arriving during the wait can destroy this
				// icon before it is parented.
				pendingIconObj	= iconObj;

				// SetupIcon完了まで待つ
				yield return icon.Setup(unit_id, false, 0, null);
				icon.ActivateLevelText(false);

				var img = iconObj.GetComponentInChildren<UnityEngine.UI.Image>();
				// Keeps the icon image from catching pointer raycasts.
				img.raycastTarget = false;

				guestIcon				= icon;
				guestIcon.transform.SetParent(iconRoot, false);
				pendingIconObj	= null;

				iconAnim.Play("ON");
			}
			else
			{
				guestIcon				= null;

				iconAnim.Play("OFF");
			}
			coSetIcon = null;
		}

		private void OnEnable()
		{
			if (coSetIcon != null)
			{
				// Unity stops coroutines when the object is deactivated; restarting the same
				// enumerator resumes the load where it paused.
				StartCoroutine(coSetIcon);
			}
		}

	}
}
