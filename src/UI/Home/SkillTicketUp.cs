/*
 * Plays the animated skill level-up dialog after the player has confirmed spending skill tickets.
 * Open stores the UnitInfo and starts a coroutine. The coroutine waits for Start, fills the
 * labels, plays IN, then advances an experience counter frame by frame from the current exp toward
 * exp plus ticket exp times count. At each level crossed it updates the gauge, the level label and
 * unitInfo.variant.SkillLevel. It then sends the ticket-use request, restores the starting level
 * if the status is not OK, plays OUT and destroys its own GameObject, which is what
 * SkillTicketWindow waits on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Home {
	/// <summary>
	/// スキルチケットを使ったキャラクターのスキル強化ダイアログ.
	/// </summary>
	public class SkillTicketUp : MonoBehaviour {
		//================================================================================
		// 変数(SerializeField)
		//================================================================================
		public TextMeshProUGUI		levelNum			= null;					// Lvラベル
		/// <summary>
		/// Elements 0 and 1 are the first skill parameter's label and value, and 2 and 3 are the
		/// second parameter's; all four must be assigned.
		/// </summary>
		public TextMeshProUGUI[]	pieceNum			= null;					// 効果アイテム,欠片
		public CommonGauge			expGauge			= null;					// 経験値ゲージ

		public GameObject			maxupRoot			= null;					// 最大ルート
		public TextMeshProUGUI		maxupText			= null;					// 最大テキスト
		public Animator				anim				= null;					// アニメーター
		public Animator				levelupAnim			= null;					// レベルアップ

		//================================================================================
		// 変数
		//================================================================================
		bool	ready = false;

		/// <summary>キャラクター情報</summary>
		UnitInfo	unitInfo	= null;

		//================================================================================
		// MonoBehaviour
		//================================================================================
		/// <summary>
		/// 初期化.
		/// </summary>
		void Start() {
			// キレイに開くと不自然なのであえて遅く開閉.
			anim.speed	= 0;
			// The open coroutine waits on this flag, so Open may be called on the same frame the
			// prefab is instantiated, before Start has run.
			ready		= true;
		}

		//================================================================================
		// メソッド
		//================================================================================
		/// <summary>
		/// 開く.
		/// </summary>
		public void Open(UnitInfo unitInfo, int useNum) {
			this.unitInfo	= unitInfo;
			StartCoroutine(open(useNum));
		}

		/// <summary>
		/// レベルアップ.
		/// </summary>
		private IEnumerator open(int useNum) {

			// 初期化完了待ち.
			yield return new WaitUntil(() => ready);

			CharacterDatabase data		= ResourceManager.CharacterDatabase;

			// レベル.
			levelNum.text		= string.Format(
							ResourceManager.TextDatabase.GetCommonText("LevelTicketLevelFormat"),
							unitInfo.variant.SkillLevel, unitInfo.variant.SkillMaxLevel);

			// スキルパラメータ.
			pieceNum[0].text	= unitInfo.SkillParamText1;
			// This value is rewritten at each level crossed in the loop below.
			pieceNum[1].text	= unitInfo.GetSkillDisplayParam1().ToString();
			if( unitInfo.SkillParamType2 != ESkillParamType.None ) {
				pieceNum[2].text	= unitInfo.SkillParamText2;
				pieceNum[3].text	= unitInfo.GetSkillDisplayParam2().ToString();
			} else {
				// When there is no second parameter, both its label and its value are hidden
				// rather than left blank.
				pieceNum[2].gameObject.SetActive(false);
				pieceNum[3].gameObject.SetActive(false);
			}

			// 経験値.
			float	rate	= data.GetCharacterSkillExpRate(unitInfo.SkillLevelId, unitInfo.variant.SkillExp);
			expGauge.SetGaugeRate(rate);

			// 開く音.
			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.speed	= 1.0f;
			anim.Play("IN");
			// One frame passes before normalizedTime is polled, so the state info belongs to IN
			// and not to the previous state.
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
			
			// サーバに合わせて進ませる.
			ulong	expGain	= (ulong)ResourceManager.GlobalDatabase.GetGlobalSettings().SkillTicketExp;

			double	exp		= unitInfo.variant.SkillExp;
			// max is the target exp; e.g. exp 250, expGain 100 and useNum 3 give max = 250 + 300 =
			// 550.
			double	max		= exp + (ulong)((long)expGain * useNum);

			// レベルがSKILL_MAX_LEVELのときexp=29100
			// 	-> 30000はlv121に達した値
			// 終了条件に exp < max を入れているため、lv121に途中で達しても続行してしまう.
			// かつ、最大レベルに達しているため、最大経験値に貼り付いて止まらないので修正としてexpも上限もチェックする.

			int		level	= data.GetSkillLevel(unitInfo.SkillLevelId, (int)exp);
			// prev holds the last displayed level, so a change in GetSkillLevel's result marks a
			// level crossing.
			int		prev	= level;
			// Kept so the level written into unitInfo during the animation can be rolled back if
			// the server call fails.
			int		startSkillLevel	= unitInfo.variant.SkillLevel;
			// The gain sound loops, and sid is the handle used to stop it and restart it around
			// each level-up.
			int		sid		= HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
			// The step per frame is twice the current level's exp range times the frame time
			// sampled now, so one level takes about half a second. E.g. range 1000 and deltaTime
			// 0.016 give a step of 32 exp per frame.
			double	inc		= data.GetSkillExpRange(unitInfo.SkillLevelId, level) * (2.0f * Time.deltaTime);
			// The loop stops when exp reaches max or the level reaches SkillMaxLevel, whichever
			// comes first.
			while( exp < max && level < unitInfo.variant.SkillMaxLevel ) {
				exp	+= inc;
				if(exp >= max) {
					// The last step is clamped so the counter never passes the exp actually
					// bought.
					exp = max;
				}
				// GetSkillLevel takes an int, so the fractional part of exp is dropped for the
				// level lookup.
				level	= data.GetSkillLevel(unitInfo.SkillLevelId, (int)exp);

				// 経験値溢れたとき.
				if( level >= unitInfo.variant.SkillMaxLevel ) {

					// 最大レベルでおさめる.
					level = unitInfo.variant.SkillMaxLevel;

					// 最大経験値に貼り付かないように1レベル減で設定する.
					exp	= data.GetSkillExpForLevel(unitInfo.SkillLevelId, level - 1);
				}

				// 初期化.
				rate = data.GetCharacterSkillExpRate(unitInfo.SkillLevelId, (int)exp);
				expGauge.SetGaugeRate(rate);

				// Only a rise above prev enters this block, and a single frame can cross at most
				// into the level GetSkillLevel returns.
				if(level > prev) {

					// レベルアップ.
					HomeScene.StopLoopSound(sid);
					HomeScene.PlaySound(SoundId.SE_0140_LvUp);
					// The gauge is shown full for the crossing, then set back to the new level's
					// rate after the effect.
					expGauge.SetGaugeRate(1.0f);
		
					prev	= level;
					// The step is recomputed from the new level's range, so higher levels with
					// wider ranges still take about the same time.
					inc		= data.GetSkillExpRange(unitInfo.SkillLevelId, level) * (2.0f * Time.deltaTime);
					levelNum.text	= string.Format(
							ResourceManager.TextDatabase.GetCommonText("LevelTicketLevelFormat"),
							level, unitInfo.variant.SkillMaxLevel);
							
					// データ参照しているので、内部データを更新すること
					
					unitInfo.variant.SkillLevel = level;
					
					// レベルにより変更
					pieceNum[1].text	= unitInfo.GetSkillDisplayParam1().ToString();
					if( unitInfo.SkillParamType2 != ESkillParamType.None ) {
						pieceNum[3].text	= unitInfo.GetSkillDisplayParam2().ToString();
					}

					// レベルアップ演出.
					HomeScene.PlaySound(SoundId.SE_0140_LvUp);

					levelupAnim.gameObject.SetActive(true);
					// Passing time 0 restarts IN from the start, so a second level-up replays the
					// effect instead of staying at its end.
					levelupAnim.Play("IN", -1, 0);
					yield return null;
					// The exp loop is paused until the level-up effect has finished.
					yield return new WaitUntil(() => levelupAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
					levelupAnim.Play("OUT", -1, 0);

					expGauge.SetGaugeRate(rate);

					//レベルアップ時に音を一旦中断してから新たに鳴らす
					sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
		
				}

				// One loop step per frame is what makes the counter animate.
				yield return null;
			}
			// The loop sound is stopped here because the loop can end without a level-up having
			// stopped it.
			HomeScene.StopLoopSound(sid);

			// アクセス.
			var webApi = WebApiManager.StartApiUnitSkillTicket(unitInfo.Id, useNum);
			// The request runs asynchronously; the dialog stays open until it completes.
			yield return new WaitUntil(() => webApi.IsDone);

			if(webApi.StatusCode != WebApiStatus.OK) {
				// On failure the unit's skill level reverts to its value before the animation.
				unitInfo.variant.SkillLevel = startSkillLevel;
			} else {
				// 反映.
				WebApiManager.ApiUnitSkillTicket.Response	e	= webApi.ResponseData;
			}

			// 少し余韻.
			yield return new WaitForSeconds(0.5f);

			// 閉じる音.
			HomeScene.PlaySound(SoundId.SE_0060_Close);
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);

			// SkillTicketWindow.levelup is waiting for this object to become null.
			Destroy(gameObject);
		}
	}
}
