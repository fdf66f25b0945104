/*
 * Dialog where the player picks how many skill tickets to spend on one unit. Start sets up the
 * canvas, depth and button listeners and then sets ready. Open stores the unit and callback, and
 * the open coroutine waits on ready before filling the view and disabling input when the skill is
 * maxed or no tickets are owned. The arrows change useNum and preview the resulting level through
 * updateInfo. Confirm shows a confirmation dialog, then instantiates SkillTicketUp and waits for
 * it to destroy itself. The close coroutine plays OUT, passes the used count (0 on cancel) to the
 * callback and destroys the window.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home {
	/// <summary>
	/// スキルチケットを使ったキャラクターのスキル強化を開始するダイアログ.
	/// </summary>
	public class SkillTicketWindow : MonoBehaviour {
		// ダイアログ用のZ軸位置
		private const float	DIALOG_OZ	= -20.0f;

		/// <summary>Lvラベル(unit/total)</summary>
		public TextMeshProUGUI[]	levelNum	= null;

		/// <summary>アイテム所持数</summary>
		public TextMeshProUGUI	ticketNum	= null;

		/// <summary>アイテム使用数</summary>
		public TextMeshProUGUI	ticketUse	= null;

		/// <summary>説明欄</summary>
		public TextMeshProUGUI	descText	= null;

		/// <summary>経験値ゲージ</summary>
		public CommonGauge		expGauge		= null;

		/// <summary>増減矢印</summary>
		public ButtonEx[]			arrowButton		= null;
		/// <summary>増減矢印まとめたRoot</summary>
		public GameObject			arrowRoot		= null;
		/// <summary>最大ルート</summary>
		public GameObject			maxupRoot		= null;
		/// <summary>最大テキスト</summary>
		public TextMeshProUGUI	maxupText		= null;

		/// <summary>キャンセル、決定ボタン</summary>
		public Button[]			buttons			= null;
		public Animator anim = null;

		/// <summary>レベルアップウィンドウ</summary>
		public GameObject			levelUpPrefab	= null;
		private SkillTicketUp				levelUp			= null;

		// 内部変数

		/// <summary>キャラクター情報</summary>
		UnitInfo		unitInfo	= null;

		/// <summary>操作確定後に処理</summary>
		Action<int>		callback	= null;

		/// <summary>初期化待ち.</summary>		
		bool			ready		= false;

		/// <summary>使用量.</summary>
		int				useNum		= 0;

		//================================================================================
		// タイトル内動作
		//================================================================================
		/// <summary>
		/// 初期化.
		/// </summary>
		void Start() {

			// UIレンダリング順位を指定.
			// 内部のダイアログも同じ値にする必要がある.
			Canvas	canvas	= GetComponent<Canvas>();
			// With overrideSorting set, this canvas uses its own sort order rather than inheriting
			// its parent's.
			canvas.overrideSorting	= true;
			
			// ポジショニング
			var pos	= transform.position;
			// The same DIALOG_OZ offset is passed to the confirmation dialog in confirm, so both
			// sit at the same depth.
			pos.z += DIALOG_OZ;
			transform.position	= pos;

			// アイテム
			arrowButton[0].onLongPress.AddListener(() => onClickedArrow(0));
			// Index 0 lowers useNum and index 1 raises it; both react to ButtonEx's onLongPress
			// rather than onClick.
			arrowButton[1].onLongPress.AddListener(() => onClickedArrow(1));
			// With useNum at 0 this hides the minus arrow from the start.
			setArrowButton();
			
			// キャンセル、決定
			for(int i = 0; i < buttons.Length; i++) {
				// The loop variable is copied so each lambda captures its own index; capturing i
				// directly would give every button the value buttons.Length.
				int	id	= i;
				// buttons[0] is confirm and buttons[1] is cancel, matching the cases in onClicked.
				buttons[i].onClick.AddListener(() => onClicked(id));
			}

			// キレイに開くと不自然なのであえて遅く開閉.
			anim.speed	= 0;
			// The animator is held at speed 0 until open sets it to 1 and plays IN.
			ready		= true;
		}
		

		//================================================================================
		// 外部公開インターフェイス
		//================================================================================
		/// <summary>
		/// 開く.
		/// </summary>		
		public void Open(UnitInfo unitInfo, Action<int> callback) {
			this.unitInfo	= unitInfo;
			this.callback	= callback;
			// Open may be called before Start; the coroutine waits on ready.
			StartCoroutine(open());
		}

		//================================================================================
		// サブルーチン
		//================================================================================
		/// <summary>
		/// ウィンドウ開く.
		/// </summary>
		private IEnumerator open() {

			// 初期化完了待ち.
			yield return new WaitUntil(() => ready);

			// 表示設定.
			setInfo();
			
			// スキルレベルが最大の場合
			// もちろんチケットが0枚でも
			// スキルレベルアップさせれない.
			if( unitInfo.variant.SkillLevel >= unitInfo.variant.SkillMaxLevel ) {
				
				// At max level the arrows and the confirm button are hidden, and the max label and
				// description explain why. This check runs first, so a maxed unit with no tickets
				// shows the max message.
				arrowRoot.SetActive(false);
				maxupRoot.SetActive(true);
				maxupText.text	= ResourceManager.TextDatabase.GetCommonText("ExpLevelMac");
				buttons[0].gameObject.SetActive(false);
				descText.text	= ResourceManager.TextDatabase.GetCommonText("SkillTicketAlreadyMax");
				
			// チケットが0枚
			} else if( ResourceManager.PlayerData.SkillTicket == 0 ) {

				// With no tickets, only cancel stays usable.
				arrowRoot.SetActive(false);
				maxupRoot.SetActive(false);
				buttons[0].gameObject.SetActive(false);
				descText.text	= ResourceManager.TextDatabase.GetCommonText("SkillTicketNoTicket");
			}

			// 開く音.
			HomeScene.PlaySound(SoundId.SE_0050_Open);
			
			anim.speed	= 1.0f;
			
			anim.Play("IN");
			yield return null;
			// The coroutine ends once IN has finished; input is already wired and works during the
			// animation.
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);			
		}

		/// <summary>
		/// 表示設定.
		/// </summary>
		private void setInfo() {

			// アイテム.
			levelNum[0].text	= unitInfo.variant.SkillLevel.ToString();
			levelNum[1].text	= unitInfo.variant.SkillMaxLevel.ToString();

			// 経験値
			float	rate	= ResourceManager.CharacterDatabase.GetCharacterSkillExpRate(unitInfo.SkillLevelId, unitInfo.variant.SkillExp);
			expGauge.SetGaugeRate(rate);
			
			// This shows the owned count from player data, which this window never changes.
			ticketNum.text	= ResourceManager.PlayerData.SkillTicket.ToString();
			ticketUse.text	= useNum.ToString();
		}

		/// <summary>
		/// テキスト上げる.
		/// @ret	スキルレベル
		/// </summary>
		private int updateInfo() {
			// 経験値計算
			CharacterDatabase	characterDb	= ResourceManager.CharacterDatabase;
			// Previews exp after spending useNum tickets; e.g. SkillExp 250, SkillTicketExp 100
			// and useNum 3 give nextExp 550.
			int					nextExp		= unitInfo.variant.SkillExp + (ResourceManager.GlobalDatabase.GetGlobalSettings().SkillTicketExp * useNum);
			// The previewed level is not capped here; the plus arrow handler compares it to
			// SkillMaxLevel.
			int					nextSkillLv	= characterDb.GetSkillLevel(unitInfo.SkillLevelId, nextExp);

			// 反映
			levelNum[0].text	= nextSkillLv.ToString();

			// 経験値
			float	rateNext	= characterDb.GetCharacterSkillExpRate(unitInfo.SkillLevelId, nextExp);
			// The gauge shows the previewed exp, not the unit's current exp.
			expGauge.SetGaugeRate(rateNext);
			
			ticketUse.text	= useNum.ToString();

			// スキルレベル
			return nextSkillLv;
		}

		/// <summary>
		/// ボタンを有効・無効化を設定する.
		/// </summary>
		private void setArrowButton() {
			
			// Minus shows only when useNum > 0, and plus only while useNum is below the owned
			// ticket count.
			arrowButton[0].gameObject.SetActive(useNum > 0);
			arrowButton[1].gameObject.SetActive(useNum < ResourceManager.PlayerData.SkillTicket);
		}

		//================================================================================
		// ボタン応答
		//================================================================================
		/// <summary>
		/// 増減矢印クリック.
		/// </summary>
		private void onClickedArrow(int n) {
			switch(n) {
			case 0:	// アイテムマイナス
				// The guard repeats the arrow visibility rule, because a long press can fire again
				// after the button changes state.
				if( useNum > 0 ) {
					useNum--;

					// 表示更新.
					int	nextSkillLv	= updateInfo();

					// ボタン状態設定.
					setArrowButton();
					
					HomeScene.PlaySound(SoundId.SE_0010_OK);
				}
				break;
			case 1:	// アイテムプラス
				// Never lets useNum exceed the owned tickets.
				if( useNum < ResourceManager.PlayerData.SkillTicket ) {
					useNum++;

					// 最大レベルに達したら、ボタン非アクティブにする
					int	nextSkillLv	= updateInfo();
					
					// ボタン状態設定.
					setArrowButton();
					
					HomeScene.PlaySound(SoundId.SE_0010_OK);

					// 最大レベルに達したので、ボタンを非アクティブにする.
					if( nextSkillLv >= unitInfo.variant.SkillMaxLevel ) {
						// After setArrowButton, plus is hidden once the preview reaches max level,
						// so no tickets are added beyond what max level needs.
						arrowButton[1].gameObject.SetActive(false);
					}
				}
				break;
			}
		}

		/// <summary>
		/// コマンド.
		/// @param	id	0:決定 1:キャンセル
		/// </summary>
		private void onClicked(int id) {
			switch(id) {
			case 0:
				HomeScene.PlaySound(SoundId.SE_0010_OK);
				// The confirmation and level-up run as a coroutine on this window.
				StartCoroutine(confirm());
				break;
			case 1:
				HomeScene.PlaySound(SoundId.SE_0030_Cancel);
				// Cancel reports 0 tickets used to the callback.
				Close(0);
				break;
			}
		}
		
		public	void OnClickedBack() {
			
			// Back is ignored while the SkillTicketUp child exists; after it destroys itself,
			// Unity's equality treats the field as null again.
			if(this.levelUp != null)
				return;
				
			// Back behaves like the cancel button.
			this.onClicked(1);
		}

		//================================================================================
		// 経験値獲得
		//================================================================================
		/// <summary>
		/// 経験値獲得演出.
		/// </summary>
		private IEnumerator confirm() {
			// メッセージ表示
			var textDb	= ResourceManager.TextDatabase;
			
			{
				string	desc;
				DialogInfo	dialogInfo;
				// With no tickets chosen, the dialog only offers OK and shows an enter-a-number
				// message; otherwise it asks OK or cancel.
				if(useNum == 0) {
					desc		= textDb.GetCommonText("SkillTicketEnterNumber");
					dialogInfo	= new DialogInfo(desc, DialogInfo.ButtonPattern.OK);
				} else {
					desc		= textDb.GetCommonText("SkillTicketConfirm");
					dialogInfo	= new DialogInfo(desc, DialogInfo.ButtonPattern.OK_CANCEL);
				}

				AppClient.Instance.OpenDialog(dialogInfo, DIALOG_OZ);
				// Waits until the player closes the dialog; its choice is then read from
				// DialogResult.
				yield return new WaitUntil(() => !AppClient.Instance.IsDialogActive);
			}

			// OKでLvUP演出に移行.
			if( AppClient.Instance.DialogResult == (int)DialogInfo.Result.OK ) {
				// Close runs only after the level-up animation and server call have finished, and
				// it reports useNum to the callback.
				yield return levelup();
				Close(useNum);
			}
		}

		/// <summary>
		/// レベルアップ演出.
		/// </summary>
		private IEnumerator levelup() {

			// The level-up dialog is a child of this window and keeps its prefab-local layout.
			var	obj	= Instantiate(levelUpPrefab, transform, false);
			levelUp	= obj.GetComponent<SkillTicketUp>();
			levelUp.Open(unitInfo, useNum);
			// obj becomes null through Unity's destroyed-object equality when SkillTicketUp
			// destroys itself.
			yield return new WaitUntil(() => obj == null);
		}

		/// <summary>
		/// 閉じる.
		/// </summary>
		public void Close(int num) {
			StartCoroutine(close(num));
		}

		/// <summary>
		/// 閉じる.
		/// </summary>
		private IEnumerator close(int num) {

			HomeScene.PlaySound(SoundId.SE_0060_Close);
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);

			// The callback is invoked before the window is destroyed, so Open must have been given
			// a non-null callback.
			callback(num);
			Destroy(gameObject);
		}
	}
}
