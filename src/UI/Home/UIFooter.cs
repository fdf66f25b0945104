/*
 * Footer of the home screen that turns its buttons on and off for the scene. Most methods look up
 * a Button or Animator on an assigned GameObject and set its enabled flag. The "visible" and
 * Activate variants show or hide that object's children instead. Unassigned fields are skipped by
 * the back, battle and transaction methods, while the makeover, chara change, favorite, profile
 * and guest methods need their fields set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	public class UIFooter : MonoBehaviour
	{
		public UITeamButton			team;
		public UIGuestButton		guest;
		public UIButton				makeoverButton;
		public Animator				charaChangeButtonAnim;

		public GameObject backButton;
		public GameObject battleButton;
		public GameObject battleStartButton;
		public GameObject transactionButton;
		public GameObject charachangeButton;

		public GameObject favoriteButton;
		
		public GameObject profileButton;
		
		public GameObject beneObject;
		private UIBene bene;

		public TMPro.TextMeshProUGUI textFriendNum;	// フレンド数表示

		private void Start()
		{
			// UIBene is added at runtime, so ActivateBeneButton works only after this Start has
			// run.
			bene = beneObject.AddComponent<UIBene>();
		}

		public void SetTeamLeader(ulong unit_id)
		{
			if (team != null)
			{
				team.SetTeamLeader(unit_id);
			}
		}

		public void SetTeamSub(ulong unit_id)
		{
			if (team != null)
			{
				team.SetTeamSub(unit_id);
			}
		}

		public void EnableMakeoverButton(bool enable)
		{
			makeoverButton.SetEnabled(enable);
		}

		public void EnableBackButton(bool enable, bool visible = true)
		{
			if (backButton != null)
			{
				// With visible false, the Button's enabled flag is left unchanged and only the
				// children are hidden.
				if (visible)
				{
					Button bt = backButton.GetComponent<Button>();
					if (bt != null)
					{
						bt.enabled = enable;
					}
				}

				// スイッチの表示切り替えその１、バックボタンオフ時はブランチポイントの表示が消せないのでとりあえすわかりやすいほうで…
				var t = backButton.transform;

				// Children follow the visible flag in both directions, so a later call with
				// visible true shows them again.
				for (int i = 0; i < t.childCount; i++)
				{
					GameObject c = t.GetChild(i).gameObject;

					c.SetActive(visible);
				}
			}
		}

		public void EnableBattleButton(bool enable)
		{
			if (battleButton != null)
			{
				Button bt = battleButton.GetComponent<Button>();
				if (bt != null)
				{
					bt.enabled = enable;
				}
			}
		}

		public void EnableBattleStartButton(bool enable)
		{
			if (battleStartButton != null)
			{
				Button bt = battleStartButton.GetComponentInChildren<Button>();
				if (bt != null)
				{
					bt.enabled = enable;
				}

				Animator anim = battleStartButton.GetComponent<Animator>();
				if (anim != null)
				{
					anim.enabled = enable;
				}
			}
		}

		public void EnableTransactionButton(bool enable, bool visible = true)
		{
			if (transactionButton != null)
			{
				// Unlike EnableBackButton, visible true only sets the Button and does not re-show
				// children hidden by an earlier call with visible false.
				if (visible)
				{
					Button bt = transactionButton.GetComponent<Button>();
					if (bt != null)
					{
						bt.enabled = enable;
					}
				}
				else
				{
					// スイッチの表示切り替えその１
					var t = transactionButton.transform;

					for (int i = 0; i < t.childCount; i++)
					{
						GameObject c = t.GetChild(i).gameObject;

						c.SetActive(false);
					}
				}
			}
		}

		public void EnableCharaChangeButton(bool enable)
		{
			charachangeButton.SetActive(enable);
		}

		public void EnableFavoriteButton(bool enable)
		{
			favoriteButton.SetActive(enable);
		}

		public void ActivateProfileButton(bool active)
		{
			var t = profileButton.transform;

			for (int i = 0; i < t.childCount; i++)
			{
				GameObject c = t.GetChild(i).gameObject;

				c.SetActive(active);
			}
		}

		public void ActivateBeneButton(bool active)
		{
			bene.Activate(active);
		}

		public bool IsActivateGuestButton
		{
			get { return guest.IsActive; }
		}

		public void ActivateGuestButton(ulong unit_id = 0)
		{
			// guest.SetIcon starts a coroutine, so it is only called while the guest object itself
			// is active.
			if (guest.gameObject.activeSelf)
			{
				// 常に実行する必要あり
				guest.SetIcon(unit_id);
			}
		}
	}
}
