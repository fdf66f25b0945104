/*
 * Runs the character select page, where the player picks which units fill two CharacterSimple
 * slots (leader and sub) from a unit table or a folder list. Start sets up both slots and the
 * table in parallel and only then marks the page ready. The Current slot decides which slot
 * Change, the pairing checks and TrySwap act on. The chosen pair is written to PlayerData and
 * HomeScene in one of two ways: by the Setup button, which also sends it to the server, or on Back
 * through close, which first asks the player if the pair differs from the saved one. A
 * CharacterDetail window is loaded on demand into mainRoot and slid in and out by moving mainRoot
 * by PAGE_WIDTH.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EventSystems = UnityEngine.EventSystems;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.Home
{
	///
	/// キャラ選択画面.
	///
	public class CharacterSelect : PageBase
	{
		/// <summary>
		/// Distance in local units that mainRoot moves for the detail slide. The detail window is
		/// placed this far to the right, so a full slide to the left brings it into view.
		/// </summary>
		public static float PAGE_WIDTH { get { return 900; } }

		public Transform root;
		public Transform mainRoot;
		public Transform bondsRoot;
		/// <summary>
		/// Slot 0 is the leader and slot 1 the sub. Leader, Sub and every index below depend on
		/// this order, so the array needs at least two entries.
		/// </summary>
		public CharacterSimple[] chrSimple;
		public CharacterTable chrTable;
		public CharacterFolder chrFolder;
		public GameObject leaderSkillObj;
		public Animator leaderSkillFrame;
		public TextMeshProUGUI leaderSkillText;
		public TextMeshProUGUI bondsText;
		public Image bondsGauge;
		public ButtonEx[] arrowButton;
		public Sprite[] colorSprite;
		private CharacterDetail characterDetail;
		/// <summary>
		/// Non-null only while the detail prefab is loading and being set up; openCharacterDetail
		/// clears it once CharacterDetail.Setup returns.
		/// </summary>
		private ResourceWrapper loadingCharacterDetail;
		/// <summary>
		/// Slide progress gained per second. Progress runs from 0 to 1, so a slide lasts about 1/6
		/// s, e.g. about 10 frames at 60 fps.
		/// </summary>
		private const float DETAIL_IO_SPEED = 6f;

		/// <summary>
		/// Icon currently being dragged, if any. CharacterSimple.Update reads it for drop tests,
		/// and while it is set the detail window and slot taps are refused.
		/// </summary>
		public CharacterIcon dragIcon { get; set; }
		public CharacterSimple Leader { get { return chrSimple[0]; } }
		public CharacterSimple Sub { get { return chrSimple[1]; } }
		/// <summary>
		/// Slot that table and folder picks go into; it is set only through SetCurrent.
		/// </summary>
		public CharacterSimple Current { get; private set; }

		public bool IsLeader(CharacterSimple chr) { return (chr == Leader); }
		public bool IsSub(CharacterSimple chr) { return (chr == Sub); }

		private enum ButtonId
		{
			Back,
			Setup,
			CharDetail,
			Plus,
		}
		private string[] buttonNames = {
			"BackButton",
			"SetUPButton",
			"CharaDetailButton",
			"PlusButton"
		};

		//
		//キャラ性能をみるかどうか
		//デフォルトOFF
		//
		public bool IsOpenDetailWindow
		{
			get
			{
				// Counts the load phase too, so a second OpenDetailWindow call during the
				// asynchronous load does not start another window.
				return loadingCharacterDetail != null || characterDetail != null;
			}
		}
		//
		//ユニット解放するかどうか
		//デフォルトOFF
		//
		public bool IsOpenUnlockWindow
		{
			get
			{
				return characterDetail != null && characterDetail.IsUnlockWindow ||
					   chrSimple[0].IsUnlockWindow ||
					   chrSimple[1].IsUnlockWindow;
			}
		}
		//
		//プラスを観覧するかどうか
		//デフォルトOFF
		//
		public bool IsOpenTicketWindow
		{
			get
			{
				return characterDetail != null && characterDetail.IsTicketWindow;
			}
		}
		//
		//やりこみ要素があるかどうか
		//デフォルトOFF
		//
		public bool IsOpenSubWindow
		{
			get { return IsOpenUnlockWindow || IsOpenTicketWindow; }
		}

		/// <summary>
		/// Starts the three setups together so they load in parallel, then waits on each in turn;
		/// the loop ends only when all three coroutines have finished, whatever order they finish
		/// in.
		/// </summary>
		private IEnumerator Start()
		{
			List<Coroutine> coLoad = new List<Coroutine>();
			coLoad.Add(StartCoroutine(chrSimple[0].Setup(this, ResourceManager.PlayerData.LeaderCharaID)));					//リーダーユニットの設定状態のアイコンスキルレンジタイプなど取得
			coLoad.Add(StartCoroutine(chrSimple[1].Setup(this, ResourceManager.PlayerData.SubCharaID)));					//サブのユニットをセット
			coLoad.Add(StartCoroutine(chrTable.Setup(this, AppClient.GetPlayerUnitAll())));
			int len = coLoad.Count;                                                                //リーダーサブテーブルをセットアップコールバックしている間
			for (int i = 0; i < len; ++i)
			{
				yield return coLoad[i];
			}

			// Runs after all setups so the leader frame and leader skill text are drawn from
			// loaded data. IsReady is set last because OnEnable skips its refresh until then.
			SetCurrent(Leader);
			// Long presses on the arrow buttons are passed to the table with the arrow index, 0 or
			// 1.
			arrowButton[0].onLongPress.AddListener(() => { onClickedArrow(0); });
			arrowButton[1].onLongPress.AddListener(() => { onClickedArrow(1); });

			IsReady = true;
		}

		public override void SetActive(bool active)
		{
			base.SetActive(active);

			if (chrTable != null)
			{
				if (active)
				{
					chrTable.Open(AppClient.GetPlayerUnitAll());        //ユニットテーブルをすべて表示する
				}
				else
				{
					chrTable.Close();
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// The first OnEnable comes before Start has finished, so the refresh is skipped until
			// IsReady. Later enables rebuild any slot whose id no longer matches PlayerData.
			if (IsReady)
			{
				SetCurrent(Leader);
				if (Leader.Id != ResourceManager.PlayerData.LeaderCharaID)
				{
					// The leader is rebuilt with its frame shown, since SetCurrent above has
					// already made it Current.
					StartCoroutine(chrSimple[0].Setup(this, ResourceManager.PlayerData.LeaderCharaID, true));
					SetLeaderSkillInfo(Leader);
				}
				if (Sub.Id != ResourceManager.PlayerData.SubCharaID)
				{
					StartCoroutine(chrSimple[1].Setup(this, ResourceManager.PlayerData.SubCharaID));
				}
			}
		}

		private void onClickedArrow(int n)
		{
			if (chrTable != null)
			{
				chrTable.OnClickedArrow(n);
			}
		}

		public override void OnClicked(HomeScene.ButtonId id)
		{
			// While any dialog is open every button here is ignored, which also keeps Back from
			// stacking a second close dialog.
			if (EngineSingleton<AppClient>.Instance.IsDialogActive)
				return;

			switch (id)
			{
				// Back closes the innermost open layer first: a slot's unlock window, then the
				// detail window's own sub-window, then the detail window, then the folder, and
				// only then the page itself.
				case HomeScene.ButtonId.Back:
					if (chrSimple[0].IsUnlockWindow)
					{
						chrSimple[0].OnClickedBack();
					}
					else if (chrSimple[1].IsUnlockWindow)
					{
						chrSimple[1].OnClickedBack();
					}
					else if (characterDetail != null)
					{                                     //キャラクター詳細を開いている
						if (characterDetail.IsUnlockWindow || characterDetail.IsTicketWindow)
						{
							characterDetail.OnClickedBack();
						}
						else
						{
							StartCoroutine(closeCharacterDetail());
						}
					}
					else if (chrFolder.gameObject.activeSelf)                               //フォルダを開いている
					{
						chrFolder.Close();
						chrFolder.gameObject.SetActive(false);
					}
					else
					{
						StartCoroutine(close());
					}
					break;
				case HomeScene.ButtonId.Setup:                                              //セットアップボタン
					// The pair is applied three ways: it is handed to AppClient.LoadPlayerUnitSet,
					// written to PlayerData and HomeScene, and saved through the web API in
					// saveUnitSet. The page then returns to the previous page without the dialog
					// that close would show.
					WebApiManager.U_UnitSet unitSet = new WebApiManager.U_UnitSet();        //パケット作成用構造体
					unitSet.leader_unit_id = Leader.Id;
					unitSet.sub_unit_id = Sub.Id;
					AppClient.LoadPlayerUnitSet(unitSet);

					ResourceManager.PlayerData.SetLeaderCharaID(Leader.Id);
					ResourceManager.PlayerData.SetSubCharaID(Sub.Id);
					HomeScene.Instance.SetTeamLeader(Leader.Id);
					HomeScene.Instance.SetTeamSub(Sub.Id);
					StartCoroutine(saveUnitSet());							            //ユニット状態をセーブ
					Selected = Previous;		                                        //遷移
					break;
				case HomeScene.ButtonId.Plus:                                           //ステータス見るボタン
					break;
				default:
					break;
			}
		}

		public void SetCurrent(CharacterSimple chr)
		{
			// Changing slot moves the frame to the new slot and clears the selection in table and
			// folder (id 0). Picking the same slot again only redraws the leader skill info.
			if (Current != chr)
			{
				Current = chr;
				if (Current == Leader)
				{
					Sub.SetFrame(false);
				}
				else if (Current == Sub)
				{
					Leader.SetFrame(false);
				}
				Current.SetFrame(true);
				SetLeaderSkillInfo(chr);
				chrTable.SetSelected(0);
				chrFolder.SetSelected(0);
				ResetTags();
			}
			else
			{
				SetLeaderSkillInfo(chr);
			}
		}

		public void SetSelected(UInt64 unit_id)
		{
			chrTable.SetSelected(unit_id);
			chrFolder.SetSelected(unit_id);
		}

		/// <summary>
		/// The frame animation changes only when chr is Current, playing "select" for the leader
		/// and "normal" for the sub. The text always shows the description of the leader unit,
		/// whichever slot is passed.
		/// </summary>
		public void SetLeaderSkillInfo(CharacterSimple chr)
		{
			if (leaderSkillFrame != null && chr == Current)
			{
				leaderSkillFrame.Play(IsLeader(chr) ? "select" : "normal");
			}
			if (leaderSkillText != null)
			{
				UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Leader.Id);
				if (unitInfo != null)
				{
					leaderSkillText.text = unitInfo.LeaderSkillDesc;
				}
			}
		}

		public void OpenDetailWindow(ulong unit_id)
		{
			//キャラクター詳細を開く
			if (dragIcon == null && !IsOpenDetailWindow)
			{
				StartCoroutine(openCharacterDetail(unit_id));   //キャラクター詳細画面へ
				HomeScene.Instance.OpenCharacterDetail();
			}
		}

		private IEnumerator openCharacterDetail(UInt64 unit_id)     //キャラクター詳細へ
		{
			// The slide starts at once and runs alongside the asset load, so the page may finish
			// sliding before the window exists.
			StartCoroutine(slideIn());                              //キャラクター詳細ウインドウをスライドイン演出
			loadingCharacterDetail = ResourceManager.LoadAssetAsync<GameObject>("CharacterDetail");
			yield return new WaitUntil(() => loadingCharacterDetail.IsDone);

			var obj = Instantiate(loadingCharacterDetail.GetAsset<GameObject>(), mainRoot);
			// Placed PAGE_WIDTH to the right inside mainRoot, so when slideIn moves mainRoot to
			// -PAGE_WIDTH the window lands where the page was.
			obj.transform.localPosition = new Vector3(PAGE_WIDTH, 0, 0);
			characterDetail = obj.GetComponent<CharacterDetail>();
			yield return characterDetail.Setup(this, unit_id);
			loadingCharacterDetail = null;
		}

		private IEnumerator slideIn()
		{
			float intr = 0;
			Vector3 pos = mainRoot.localPosition;
			while (intr < 1)
			{
				intr += DETAIL_IO_SPEED * Time.deltaTime;
				if (intr > 1)
				{
					intr = 1;
				}
				// Eased by a quarter sine, so x goes from 0 to -900; e.g. progress 0.5 gives
				// sin(pi/4) * -900, about -636. The starting x is never read; only y and z are
				// kept from pos.
				pos.x = Mathf.Sin(intr * Mathf.PI / 2) * -PAGE_WIDTH;
				mainRoot.localPosition = pos;
				yield return null;
			}
			//初回のみヘルプウインドウを開く
			//SpotTutorialManagerのスポットチュートリアルから呼ばれているのでヘルプを表示
			if (AppClient.SpotTutorial.CheckCharacterDetail() == false)
			{
				//キャラ詳細が開かれるまで待ってからヘルプを表示する
				yield return new WaitUntil(() => characterDetail != null);
				// Help opens only after the window exists, because the slide can finish before the
				// load does.
				characterDetail.onClickedHelp(false);
			}
		}

		private IEnumerator closeCharacterDetail()          //キャラ詳細を閉じる
		{
			// Before the window closes, the slot that shows the viewed unit is refreshed from the
			// database, so it shows the unit's current level, power and skill.
			if (characterDetail.Id == Leader.Id)
			{
				chrSimple[0].SetText(ResourceManager.CharacterDatabase.GetUnitData(Leader.Id));      //リーダーのユニットデータを新しい情報に設定っぽい
				chrSimple[0].SetSkillIcon();                                                        //スキルアイコンの表示を新しい条件で更新
			}
			else if (characterDetail.Id == Sub.Id)
			{
				chrSimple[1].SetText(ResourceManager.CharacterDatabase.GetUnitData(Sub.Id));        // サブのユニットデータを新しい情報に設定っぽい
				chrSimple[1].SetSkillIcon();
			}
			ResetTags();
			// もう一度スライド & 退場演出
			yield return slideOut();                                                    //詳細ウインドウを閉じるジャンプ
			if (characterDetail != null)
			{
				Destroy(characterDetail.gameObject);
				characterDetail = null;
			}
		}

		private IEnumerator slideOut()
		{
			float intr = 0;
			Vector3 pos = mainRoot.localPosition;
			while (intr < 1)
			{
				intr += DETAIL_IO_SPEED * Time.deltaTime;
				if (intr > 1)
				{
					intr = 1;
				}
				// Mirror of slideIn: x goes from -900 back to 0, e.g. progress 0.5 gives -900 +
				// 636, about -264.
				pos.x = -PAGE_WIDTH + (Mathf.Sin(intr * Mathf.PI / 2) * PAGE_WIDTH);
				mainRoot.localPosition = pos;
				yield return null;
			}
		}

		public void Change()
		{
			// The folder, when active, takes priority over the table as the source of the picked
			// unit. An id of 0 means nothing is picked.
			UInt64 unitId = (chrFolder.gameObject.activeSelf ? chrFolder.CurrentId : chrTable.CurrentId);       //フォルダが開いているか？

			if (unitId != 0)
			{
				// A unit that passes the pairing check replaces Current's icon. Otherwise TrySwap
				// swaps only when the pick is the unit already in the other slot, and any other
				// pick does nothing.
				if (CheckPairingOk(unitId))
				{
					CharacterIcon chrIcon = (chrFolder.gameObject.activeSelf ? chrFolder.SelectedIcon : chrTable.SelectedIcon);     //フォルダが開いているか？
					if (chrIcon != null)
					{
						HomeScene.PlaySound(SoundId.SE_0080_Swap, false);
						Current.SetIcon(chrIcon);
					}
				}
				else
				{
					TrySwap(unitId);
				}
				ResetTags();
			}
			// Always redrawn with the leader, so the leader skill text follows a swap or a
			// replacement.
			SetLeaderSkillInfo(Leader);
		}

		public bool CheckPairingOk(UInt64 id, CharacterSimple chkSimple = null)
		{
			if (chkSimple == null)
			{
				chkSimple = Current;
			}
			// Units are compared by id / 10000: the pick is allowed only when its quotient differs
			// from that of the unit in the other slot. Example: picking 10203 for the leader while
			// the sub is 10501 gives 1 and 1, so false; with sub 20501 it is true. A chkSimple
			// that is neither slot gives false.
			UInt64 no = id / 10000;
			return (IsLeader(chkSimple) && ((Sub.Id / 10000) != no)) || (IsSub(chkSimple) && ((Leader.Id / 10000) != no));
		}

		public bool CheckPairingNg(UInt64 id, CharacterSimple chkSimple = null)
		{
			if (chkSimple == null)
			{
				chkSimple = Current;
			}
			// True when the pick shares the other slot's id / 10000 quotient but is not that exact
			// unit. Example for the leader slot with sub 10501: 10203 gives true, 10501 gives
			// false (that case is a swap), and 20501 gives false.
			UInt64 no = id / 10000;
			return !((IsLeader(chkSimple) && (((Sub.Id / 10000) != no) || (Sub.Id == id))) ||
					 (IsSub(chkSimple) && (((Leader.Id / 10000) != no) || (Leader.Id == id))));
		}

		public bool TrySwap(UInt64 id, CharacterSimple chkSimple = null)
		{
			if (chkSimple == null)
			{
				chkSimple = Current;
			}
			// Swaps only when the picked id is the unit in the other slot, and returns false
			// otherwise so callers can tell that nothing changed.
			if (chkSimple.IsLeader && Sub.Id == id)
			{
				chkSimple.Swap(Sub);
				return true;
			}
			else if (chkSimple.IsSub && Leader.Id == id)
			{
				chkSimple.Swap(Leader);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Redraws text and unlock buttons in all four views; it is called after changes to slot
		/// contents.
		/// </summary>
		public void ResetTags()
		{
			chrTable.ResetTags();
			chrFolder.ResetTags();
			chrSimple[0].ResetTags();
			chrSimple[1].ResetTags();
		}

		private IEnumerator close()
		{
			// -1 means the pair matches PlayerData and no dialog is shown; 1 means the dialog
			// returned 1; 0 means any other answer, which keeps the page open.
			int dialogResult = -1;						//ダイアログ返答の結果格納用
			if (Leader.Id != ResourceManager.PlayerData.LeaderCharaID || Sub.Id != ResourceManager.PlayerData.SubCharaID)
			{
				string dialogText = ResourceManager.TextDatabase.GetCommonText("CloseCharacterList");
				DialogInfo dialogInfo = new DialogInfo(dialogText);
				EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo);
				yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
				dialogResult = (EngineSingleton<AppClient>.Instance.DialogResult == 1) ? 1 : 0;	//はい:いいえ
			}

			if (dialogResult == 0)
			{
				yield break;
			}
			else if (dialogResult < 0)
			{
				// Reached only without a dialog, when the pair already matches PlayerData, so the
				// same ids are written again before the settings are saved.
				ResourceManager.PlayerData.SetLeaderCharaID(Leader.Id);					//プレイヤーデータにリーダーのidを登録
				ResourceManager.PlayerData.SetSubCharaID(Sub.Id);							//プレイヤーデータにサブのidを登録
				AppClient.SaveSettings();													//設定ファイルをセーブ
				HomeScene.Instance.SetTeamLeader(Leader.Id);								//ホームシーンのリーダーのidを更新
				HomeScene.Instance.SetTeamSub(Sub.Id);									//ホームシーンのサブのidを更新
			}
			else
			{
				// 破棄
			}

			// Both the no-dialog path and a dialog result of 1 leave the page; with result 1 the
			// slot choice is not written anywhere.
			Selected = Previous;
			yield break;
		}

		private IEnumerator saveUnitSet()
		{
			//APIを叩いてセーブ
			WebApiManager.ApiBase webApi = WebApiManager.StartApiUnitSet(Leader.Id, Sub.Id);    // 編成のみ保存
			// Polls the request each frame until it completes.
			yield return new WaitUntil(() => webApi.IsDone);
			if (webApi.StatusCode != WebApiStatus.OK)
			{
				yield break;
			}
		}
	}
}
