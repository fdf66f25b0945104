using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// キャラクター詳細. Shows one unit of the character select page with the other units of the same
	/// character; a swipe or a tap on one of them shows it instead. From here the level cap is raised
	/// (UnlockWindow), and skill tickets (SkillTicketWindow) and level tickets (LevelTicketUp) are used.
	/// </summary>
	public class CharacterDetail : MonoBehaviour
	{
		public TextMeshProUGUI nameText;
		public TextMeshProUGUI levelText;
		public TextMeshProUGUI powerText;
		public TextMeshProUGUI skillNameText;
		public TextMeshProUGUI skillLevelText;
		public TextMeshProUGUI skillDescText;
		public TextMeshProUGUI leaderSkillText;
		/// <summary>Where the icons of the character's units go.</summary>
		public Transform iconRoot;
		public Button unlockButton;
		public Button skillTicketButton;
		public Button levelTicketButton;
		public Button helpButton;
		public GameObject skillTicketWindowPrefab;
		public GameObject levelTicketUpPrefab;

		const string IconName = "CharacterBondsIcon";
		/// <summary>A horizontal swipe longer than this, in viewport widths, turns to the next unit.</summary>
		const float SWIPE = 0.1f;

		CharacterSelect chrSelect;
		ulong[] unitIds;
		UnlockWindow unlockWindow;
		SkillTicketWindow skillTicketWindow;
		LevelTicketUp levelTicketUp;
		Vector3 downPos;
		bool pressed;

		public ulong Id { get; private set; }
		public bool IsUnlockWindow { get { return unlockWindow != null; } }
		public bool IsTicketWindow { get { return skillTicketWindow != null || levelTicketUp != null; } }

		void Start()
		{
			unlockButton.onClick.AddListener(() => { StartCoroutine(openUnlockWindow()); });
			skillTicketButton.onClick.AddListener(() => { openSkillTicketWindow(); });
			levelTicketButton.onClick.AddListener(() => { StartCoroutine(useLevelTicket()); });
			helpButton.onClick.AddListener(() => { onClickedHelp(true); });
		}

		public IEnumerator Setup(CharacterSelect chrSelect, ulong unit_id)
		{
			this.chrSelect = chrSelect;

			// The units of the same character, in the player's order.
			unitIds = System.Array.FindAll(AppClient.GetPlayerUnitAll(), c => c / 10000 == unit_id / 10000);
			var prefab = HomeScene.Instance.GetCharacterIconObj(IconName);
			var coLoad = new System.Collections.Generic.List<Coroutine>();
			for (int i = 0; i < unitIds.Length; i++)
			{
				var icon = Instantiate(prefab, iconRoot, false).GetComponent<CharacterIcon>();
				coLoad.Add(StartCoroutine(icon.Setup(chrSelect, this, unitIds[i])));
			}
			SetSelected(unit_id);
			for (int i = 0; i < coLoad.Count; i++)
			{
				yield return coLoad[i];
			}
		}

		/// <summary>
		/// Shows unit_id.
		/// </summary>
		public void SetSelected(ulong unit_id)
		{
			var unitInfo = ResourceManager.CharacterDatabase.GetUnitData(unit_id);
			Id = unit_id;
			nameText.text = unitInfo.CharacterName;
			levelText.text = string.Format("{0}/{1}", unitInfo.variant.Level, unitInfo.variant.MaxLevel);
			powerText.text = unitInfo.AttackPower.ToString("N0");
			skillNameText.text = unitInfo.SkillName;
			skillLevelText.text = string.Format("{0}/{1}", unitInfo.variant.SkillLevel, unitInfo.variant.SkillMaxLevel);
			skillDescText.text = unitInfo.SkillDesc;
			leaderSkillText.text = unitInfo.LeaderSkillDesc;
			unlockButton.gameObject.SetActive(unitInfo.variant.Level >= unitInfo.variant.MaxLevel);
		}

		public void OnPointerDown(BaseEventData eventData)
		{
			pressed = true;
			downPos = Engine.UiCamera.ScreenToViewportPoint(Input.mousePosition);
		}

		/// <summary>
		/// Ends a swipe: left shows the next unit, right the previous one.
		/// </summary>
		public void OnPointerUp(BaseEventData eventData)
		{
			if (!pressed || IsUnlockWindow || IsTicketWindow)
			{
				return;
			}
			pressed = false;
			var dx = Engine.UiCamera.ScreenToViewportPoint(Input.mousePosition).x - downPos.x;
			if (Mathf.Abs(dx) < SWIPE)
			{
				return;
			}
			var index = System.Array.IndexOf(unitIds, Id) + (dx < 0 ? 1 : -1);
			if (0 <= index && index < unitIds.Length)
			{
				HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
				SetSelected(unitIds[index]);
			}
		}

		public void OnEndDrag()
		{
			pressed = false;
		}

		/// <summary>
		/// Closes the open sub-window.
		/// </summary>
		public void OnClickedBack()
		{
			if (unlockWindow != null)
			{
				unlockWindow.OnClickedBack();
			}
			else if (skillTicketWindow != null)
			{
				skillTicketWindow.OnClickedBack();
			}
		}

		/// <param name="sound">False when opened by itself on the first visit.</param>
		public void onClickedHelp(bool sound)
		{
			if (sound)
			{
				HomeScene.PlaySound(SoundId.SE_0010_OK);
			}
			AppClient.SpotTutorial.OpenCharacterDetail(transform);
		}

		IEnumerator openUnlockWindow()
		{
			if (IsUnlockWindow || IsTicketWindow)
			{
				yield break;
			}
			HomeScene.PlaySound(SoundId.SE_0010_OK);
			var res = ResourceManager.LoadAssetAsync<GameObject>("UnitUnLockWindow");
			yield return new WaitUntil(() => res.IsDone);
			var obj = Instantiate(res.GetAsset<GameObject>(), transform);
			unlockWindow = obj.GetComponent<UnlockWindow>();
			unlockWindow.Setup(Id, transform);
			yield return new WaitUntil(() => unlockWindow.Result != UnlockWindow.WindowResult.PENDING);
			Destroy(obj);
			unlockWindow = null;
			SetSelected(Id);
			chrSelect.ResetTags();
		}

		void openSkillTicketWindow()
		{
			if (IsUnlockWindow || IsTicketWindow)
			{
				return;
			}
			HomeScene.PlaySound(SoundId.SE_0010_OK);
			var obj = Instantiate(skillTicketWindowPrefab, transform, false);
			skillTicketWindow = obj.GetComponent<SkillTicketWindow>();
			skillTicketWindow.Open(ResourceManager.CharacterDatabase.GetUnitData(Id), (num) =>
			{
				// The window destroys itself after the callback.
				skillTicketWindow = null;
				SetSelected(Id);
			});
		}

		/// <summary>
		/// Uses one level ticket on the shown unit, while the player holds one and the unit is under its level cap.
		/// </summary>
		IEnumerator useLevelTicket()
		{
			var unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Id);
			if (IsUnlockWindow || IsTicketWindow || ResourceManager.PlayerData.LevelTicket < 1 || unitInfo.variant.Level >= unitInfo.variant.MaxLevel)
			{
				yield break;
			}
			HomeScene.PlaySound(SoundId.SE_0010_OK);
			levelTicketUp = Instantiate(levelTicketUpPrefab, transform, false).GetComponent<LevelTicketUp>();
			levelTicketUp.Open(unitInfo, 1);
			// The screen destroys itself once the server has taken the ticket.
			yield return new WaitUntil(() => levelTicketUp == null);
			SetSelected(Id);
		}
	}
}
