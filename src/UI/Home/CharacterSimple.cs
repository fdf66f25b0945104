/*
 * Drives one team slot on the character select page. It shows the unit's icon, level, power, skill
 * level, skill text and skill icon, and offers detail and level-cap unlock buttons. Setup builds
 * the icon from a preloaded prefab and wires the buttons, while SetIcon and Swap change the unit
 * without rebuilding it. Drops are detected by polling in Update: while the page's dragIcon is
 * inside this slot's world rectangle the slot remembers it, and when the page's dragIcon clears,
 * the remembered icon is handled as a drop. Changes go back to CharacterSelect for the frame,
 * selection and tag refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;
using TMPro;

namespace UI.Home
{
	///
	/// サムネイル＋レベル＋戦力＋スキルアイコン＋スキルレベル＋スキルを表示するプレファブに入ってるコードクラス
	///
	public class CharacterSimple : MonoBehaviour
		, EventSystems.IBeginDragHandler
		, EventSystems.IDragHandler
		, EventSystems.IEndDragHandler
	{
		/// <summary>
		/// Owning page. It is set once by the first Setup and is needed by IsLeader, IsSub and all
		/// drop handling.
		/// </summary>
		private CharacterSelect chrSelect;
		public Transform iconRoot;
		public TextMeshProUGUI levelText;
		public TextMeshProUGUI powerText;
		public TextMeshProUGUI skillLevel;
		public TextMeshProUGUI skillDesc;
		public GameObject frame;
		public GameObject xmark;
		public Button detailButton;
		public Button unlockButton;
		public CharacterSkillIcon skillIcon;
		private CharacterIcon chrIcon;
		private UnlockWindow unlockWindow;
		/// <summary>
		/// World-space top-left and bottom-right corners of this slot, computed once in Start and
		/// used as the drop target rectangle.
		/// </summary>
		private Vector2 tl;
		private Vector2 br;
		private Rect worldRect;
		/// <summary>
		/// Icon last seen over this slot during a drag. It survives the end of the drag so that
		/// Update can handle the drop on a later frame.
		/// </summary>
		private CharacterIcon dragIcon;
		private const float DIALOG_OZ = -20.0f;

		public ulong Id { get; private set; }

		public bool IsLeader { get { return chrSelect.IsLeader(this); } }
		public bool IsSub { get { return chrSelect.IsSub(this); } }
		/// <summary>
		/// Relies on Unity's bool conversion of objects, which is false once the window is
		/// destroyed, so this turns false after unlockMaxLevel destroys it.
		/// </summary>
		public bool IsUnlockWindow { get { return unlockWindow; } }

		private void Start()
		{
			// Corners are taken from the screen position plus or minus half the rect size. Since
			// they are computed once, moving the slot afterwards does not move the drop area.
			var rt = (RectTransform)transform;
			Vector3 pos = rt.position;
			pos.x -= rt.rect.width / 2;                                 //iconプレハブを貫く四角の左辺
			pos.y += rt.rect.height / 2;                                //以下打ち消す四角
			tl = Engine.UiCamera.ScreenToWorldPoint(pos);
			pos.x += rt.rect.width;
			pos.y -= rt.rect.height;
			br = Engine.UiCamera.ScreenToWorldPoint(pos);
		}

		public IEnumerator Setup(CharacterSelect _chrSelect, ulong unitId, bool frame = false)
		{
			if (chrSelect == null)
			{
				// Only the first caller is kept; later Setup calls reuse the stored page.
				chrSelect = _chrSelect;
			}
			// The old icon is destroyed on every Setup, as a new one is always created below.
			if (Id != unitId)                                   //設定データと違う
			{
				Id = unitId;
			}
			if (chrIcon != null)
			{
				Destroy(chrIcon.gameObject);                    //iconプレハブを消す
				chrIcon = null;
			}
			// Waits for iconRoot to be assigned before parenting the new icon under it.
			yield return new WaitUntil(() => iconRoot != null);
			SetSkillIcon();

			var iconObj = HomeScene.Instance.GetCharacterIconObj("CharacterIconM");     //ロードしてあるiconプレハブ(及びクリックイベントとかの追加されたプレハブ)
			var obj = Instantiate(iconObj, iconRoot);                                   //iconのプレハブをiconRootに作成
			chrIcon = obj.GetComponent<CharacterIcon>();                                //下のsetup関数の中で各父子関係整える
			yield return chrIcon.Setup(chrSelect, this, unitId);
			chrIcon.ActivateLevelText(false);                                           //不要にしていたレベル数値を非表示にしているらしい
			SetFrame(frame);

			// Listeners are cleared first because Setup runs again from OnEnable, and each run
			// would otherwise add another handler.
			detailButton.onClick.RemoveAllListeners();
			detailButton.onClick.AddListener(delegate ()
			{
				openDetailWindow();
			});

			UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Id);

			//	レベル上限到達
			unlockButton.gameObject.SetActive(unitInfo.variant.Level >= unitInfo.variant.MaxLevel);
			unlockButton.onClick.RemoveAllListeners();
			unlockButton.onClick.AddListener(delegate ()
			{
				onClickedUnlock();
			});
		}
		
		//引数のアイコンの画像情報を取得、差し替えるっぽい
		public void SetIcon(CharacterIcon icon)
		{
			// Copies the unit id and picture from another icon while keeping this slot's own icon
			// object. Text is not updated here; ResetTags refreshes it.
			Id = icon.Id;
			chrIcon.SetIcon(icon);                  //下のchracterIconのスクリプトのsetIcon関数
			SetSkillIcon();
		}

		//ロードしたプレハブキャラの情報をスキルアイコンに設定
		public void SetSkillIcon()
		{
			StartCoroutine(skillIcon.Setup(Id));
		}

		//以下キャラクター詳細から遷移したときにLevelや戦力、アビリティ(skillLevel)、アビリティの説明を見る関数
		public void SetText(UnitInfo unitInfo)
		{
			// N0 formats with group separators and no decimals, e.g. 12345 shows as 12,345 in a
			// culture that uses commas.
			this.levelText.text = unitInfo.variant.Level.ToString("N0");
			this.powerText.text = unitInfo.AttackPower.ToString("N0");
			this.skillLevel.text = unitInfo.variant.SkillLevel.ToString("N0");
			this.skillDesc.text = unitInfo.SkillDesc;
		}

		public void ActivateXMark(bool active)
		{
			if (xmark != null)
			{
				xmark.SetActive(active);
			}
		}

		public void ResetTags()
		{
			UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Id);
			SetText(unitInfo);
			// Unlike Setup, the button also needs MaxLevel below the final cap, so a unit already
			// at the final cap shows no unlock button.
			unlockButton.gameObject.SetActive(unitInfo.variant.Level >= unitInfo.variant.MaxLevel && unitInfo.variant.MaxLevel < ResourceManager.CharacterDatabase.GetCharacterFinalMaxLevel());     //キャラレベルが最大までいってないと開放ボタンは非アクティブ
		}

		private void Update()
		{
			if (EngineSingleton<AppClient>.Instance.IsDialogActive)
				return;

			if (chrSelect != null && chrSelect.dragIcon != null)
			{
				// The drag icon's position is converted the same way as the corners in Start, so
				// both are in the same world space.
				Vector3 pos = Engine.UiCamera.ScreenToWorldPoint(chrSelect.dragIcon.transform.position);        //ドラッグしている感じのアイコンの座標
				bool overlaps = (pos.x >= tl.x && pos.x <= br.x && pos.y >= br.y && pos.y <= tl.y);             //上の矩形に収まってるかな
				if (overlaps)
				{
					if (dragIcon != chrSelect.dragIcon)
					{
						dragIcon = chrSelect.dragIcon;
					}
				}
				else if (dragIcon != null)
				{
					dragIcon = null;
				}
			}
			else if (dragIcon != null)													//drag and dropして離したあとdragIcon==null
			{
				// The drop is handled on the first frame after the page's dragIcon clears. A unit
				// from the other slot is swapped in, a unit that passes the pairing check replaces
				// this one, and otherwise TrySwap is tried; any other drop is ignored.
				if (IsLeader && dragIcon.IsSub)
				{
					Swap(chrSelect.Sub);
				}
				else if (IsSub && dragIcon.IsLeader)
				{
					Swap(chrSelect.Leader);
				}
				else if (chrSelect.CheckPairingOk(dragIcon.Id, this))
				{
					SetIcon(dragIcon);
					chrSelect.SetCurrent(this);
					chrSelect.SetSelected(dragIcon.Id);
				}
				else if (chrSelect.TrySwap(dragIcon.Id, this))
				{
					SetIcon(dragIcon);
					chrSelect.SetCurrent(this);
					chrSelect.SetSelected(dragIcon.Id);
				}
				// Cleared in every case so each drop is handled only once.
				dragIcon = null;
			}
		}

		public void Swap(CharacterSimple chrSwap)
		{
			HomeScene.PlaySound(SoundId.SE_0080_Swap, false);
			// A copy of the other slot's icon holds its data while that slot is overwritten with
			// this one. The copy then gives that data to this slot and is destroyed.
			var dragObj = Instantiate(chrSwap.chrIcon);
			chrSwap.SetIcon(chrIcon);
			SetIcon(dragObj);
			Destroy(dragObj.gameObject);
			chrSelect.SetCurrent(this);
			chrSelect.ResetTags();
			swapmove();
		}

		private void swapmove()
		{
			// Both icons' coroutines get the two positions in opposite order, so they animate as a
			// pair.
			var leaderIcon = chrSelect.Leader.chrIcon;
			var subIcon = chrSelect.Sub.chrIcon;
			var leaderPos = leaderIcon.transform.position;
			var subPos = subIcon.transform.position;
			StartCoroutine(leaderIcon.swapmove(subPos, leaderPos));
			StartCoroutine(subIcon.swapmove(leaderPos, subPos));
		}

		private void openDetailWindow()
		{
			if (EngineSingleton<AppClient>.Instance.IsDialogActive)
				return;

			HomeScene.PlaySound(SoundId.SE_0010_OK, false);
			chrSelect.OpenDetailWindow(chrIcon.Id);
		}

		private void onClickedUnlock()
		{
			HomeScene.PlaySound(SoundId.SE_0010_OK, false);
			StartCoroutine(unlockMaxLevel());	
		}

		private IEnumerator unlockMaxLevel()
		{
			UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Id);
			CharacterExp exp = ResourceManager.CharacterDatabase.GetCharacterExpDataByLevel(unitInfo.variant.MaxLevel);
			int coin = (int)exp.Coin;					//上限解除に支払う固定金額

			ResourceWrapper res = ResourceManager.LoadAssetAsync<GameObject>("UnitUnLockWindow");    //上限開放ウインドウ
			yield return new WaitUntil(() => res.IsDone);
			GameObject obj = Instantiate(res.GetAsset<GameObject>(), chrSelect.transform);
			unlockWindow = obj.GetComponent<UnlockWindow>();
			unlockWindow.Setup(Id, chrSelect.transform);                                    //UnlockWindow.csのsetup関数へ
			// Waits until the window reports a result other than PENDING, then destroys it and
			// refreshes all tags so that a raised cap shows.
			yield return new WaitUntil(() => unlockWindow.Result != UnlockWindow.WindowResult.PENDING);
			Destroy(obj);

			//UI更新?
			chrSelect.ResetTags();
		}

		public void OnClickedBack()
		{
			if (unlockWindow != null)
			{
				unlockWindow.OnClickedBack();
			}
		}

		public void OnBeginDrag(EventSystems.PointerEventData pointerEventData)
		{
		}

		public void OnDrag(EventSystems.PointerEventData pointerEventData)
		{
		}

		public void OnEndDrag(EventSystems.PointerEventData pointerEventData)
		{
		}

		public void OnPointerClick(EventSystems.BaseEventData eventData)
		{
			//なにか選択
			if (EngineSingleton<AppClient>.Instance.IsDialogActive)
				return;

			// Taps are ignored during a drag so that a drop does not also change the current slot.
			if (chrSelect.dragIcon == null)
			{
				HomeScene.PlaySound(SoundId.SE_0010_OK, false);
				chrSelect.SetCurrent(this);
			}
		}

		public void SetFrame(bool activate)
		{
			if (frame != null)
			{
				frame.SetActive(activate);
			}
		}
	}
}
