/*
 * Shows the result panel for one drawn unit. Start hides the tags and canvas groups and sets
 * isReady, and only then does open fill in the rarity art, names and skill parameters. A new unit
 * plays the get animation. A duplicate plays the skill-up animation, stepping skill experience
 * each frame from the before value to the after value and showing a level-up effect for each level
 * gained. IsDone is set at the end, and the cut scene waits on it. Fadeout plays the Out animation
 * and returns when it finishes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>ガチャ獲得演出</summary>
	public class GachaGet : MonoBehaviour
	{
		#region 変数:SerializeField

		public TextMeshProUGUI	unitName;

		/// <summary>キャラ名</summary>
		public TextMeshProUGUI	charName;

		/// <summary>スキル名</summary>
		public TextMeshProUGUI	skillName;

		/// <summary>スキルレベル</summary>
		public TextMeshProUGUI	skillLevel;

		/// <summary>スキル情報</summary>
		public TextMeshProUGUI[]	skillParam;

		/// <summary>経験値ゲージ</summary>
		public CommonGauge		expGauge;
		
		public GameObject tagGet;

		public GameObject tagNew;

		public GameObject tagSkill;

		public GameObject tagSkillUp;

		public GameObject tagSkillLevelUp;

		public GameObject efxSkillLevelUp;

		/// <summary>キャンバスグループ</summary>
		public CanvasGroup[]	canvasGroup;

		/// <summary>アニメーター</summary>
		public Animator			anim;
		/// <summary>レア度の切り替えるスプライトのイメージ</summary>
		public Image rarityImage;
		/// <summary>レア度毎で切り替えるスプライト一覧</summary>
		public Sprite[] raritySprite;

		public GameObject[] rarityEff;
		/// <summary>
		/// スキルレベルがMaxの時、表示対象となるオブジェクト
		/// </summary>
		public GameObject skillMaxTag;
		#endregion
		#region 変数:プライベート

		private CharacterGacha			characterGacha;
		/// <summary>
		/// Set at the end of Start. open waits on it so fields are filled only after Start's
		/// resets.
		/// </summary>
		private bool					isReady;

		// チュートリアルデータ
		private UITutorial			tutorial;

		#endregion

		#region プロパティ

		/// <summary>
		/// 終わってますか?
		/// </summary>
		public bool IsDone { get; private set; }

		#endregion


		#region 初期化

		//================================
		//初期化
		//================================
		private void Start()
		{
			//------------
			//チュートリアル用
			tutorial = HomeScene.Instance.Tutorial;
			//------------

			//-------
			tagGet.SetActive(false);
			tagNew.SetActive(false);
			tagSkill.SetActive(false);
			tagSkillUp.SetActive(false);
			tagSkillLevelUp.SetActive(false);
			efxSkillLevelUp.SetActive(false);

			// ここを初期化で設定して、Enable = false でも OnGUI 反応して一瞬映る問題を回避
			for(int i=0; i < canvasGroup.Length; i++)
			{
				canvasGroup[i].alpha	= 0.0f;
			}

			var canvas = GetComponent<Canvas>();
			// カメラが無設定なら無設定のままだと、オブジェクト上のコントローラがクリック出来なくなるので、
			// タウンシーンのカメラをセットしてあげる
			if (canvas.worldCamera == null)
				{
				canvas.worldCamera = Engine.UiCamera;  // 親の設定を使う
			}

			isReady = true;
		}


		//================================
		//セットアップ
		//================================
		public void Open(CharacterGacha characterGacha, CharacterGacha.GachaUnitInfo gachaUnitInfo)
		{
			this.characterGacha = characterGacha;
			StartCoroutine(open(gachaUnitInfo));
		}

		/// <summary>
		/// スキル獲得演出
		/// </summary>
		private IEnumerator open(CharacterGacha.GachaUnitInfo gachaUnitInfo)
		{
			// オブジェクトのアクティベートを待つ
			yield return new WaitUntil( () => isReady == true );

			//----------
			UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(gachaUnitInfo.id);

			if(rarityImage != null)
			{
				// Rarity cast to int indexes raritySprite and rarityEff, so both arrays need an
				// entry for each rarity used.
				rarityImage.sprite = raritySprite[(int)unitInfo.Rarity];
			}

			if (rarityEff[(int)unitInfo.Rarity] != null)
			{
				rarityEff[(int)unitInfo.Rarity].SetActive(true);
			}

			// ユニット名
			unitName.text								= unitInfo.Name;

			// キャラ名（ルビ対応）
			var rubyText								= charName.gameObject.AddComponent<RubyTextMeshProUGUI>();
			rubyText.SetText(unitInfo.CharacterRubyName);

			// スキル名（ルビ対応）
			rubyText									= skillName.gameObject.AddComponent<RubyTextMeshProUGUI>();
			rubyText.SetText(unitInfo.SkillRubyName);

			// スキルパラメータの説明を反映	
			// 2個目のスキル効果を持っていないタイプの場合非表示
			skillParam[0].text		= unitInfo.SkillParamText1;
			skillParam[1].text		= unitInfo.GetSkillDisplayParam1().ToString();
			// A second parameter type of 0 hides the row that holds the second parameter.
			if(unitInfo.SkillParamType2 != 0)
			{
				skillParam[2].text= unitInfo.SkillParamText2;
				skillParam[3].text= unitInfo.GetSkillDisplayParam2().ToString();
			}
			else
			{
				skillParam[2].transform.parent.gameObject.SetActive(false);
			}

			// 获得是否是新的角色
			if(gachaUnitInfo.isNew)
			{
				switch(unitInfo.Rarity)
				{
				case UnitRarityId.Bronze:	HomeScene.PlaySound(SoundId.SE_0260_CharaGet);		break;
				case UnitRarityId.Silver:	HomeScene.PlaySound(SoundId.SE_0261_CharaGetSilver);	break;
				case UnitRarityId.Gold:		HomeScene.PlaySound(SoundId.SE_0262_CharaGetGold);	break;
				}

				// ゲット演出
				tagGet.SetActive(true);
				tagNew.SetActive(true);

				// スキルレベルを設定（一旦リザルトで受け取ってから更新されるはず）
				skillLevel.text							= string.Format("{0}/{1}", unitInfo.variant.SkillLevel, unitInfo.variant.SkillMaxLevel);

				// 演出
				var anim = tagGet.GetComponent<Animator>();
				while( true )
				{
					var state = anim.GetCurrentAnimatorStateInfo(0);
					// The panel counts as shown once the get animation is three quarters through.
					if (state.normalizedTime >= 0.75f)
						break;
					yield return null;
				}
			}
			else
			{
				HomeScene.PlaySound(SoundId.SE_0250_GashaSkillLvUp);		// 音

				// スキル獲得演出
				tagSkill.SetActive(true);
				tagSkillUp.SetActive(true);

				var characterDatabase = ResourceManager.CharacterDatabase;
				// Example: before 40 and after 90 give a gain of 50, so exp animates from 40 up to
				// maxExp 90.
				var skillExpGain = gachaUnitInfo.unit_get_info.after_skill_exp - gachaUnitInfo.unit_get_info.before_skill_exp;
				var exp = (float)gachaUnitInfo.unit_get_info.before_skill_exp;
				var level = gachaUnitInfo.unit_get_info.before_skill_level;
				var prev = level;
				var maxExp = exp + skillExpGain;

				// スキルレベルがMaxなら強化スキルのゲージ部分にMAXタグを表示する
				// 該当オブジェクトの表示がtrueならば
				skillMaxTag.SetActive((level >= unitInfo.variant.SkillMaxLevel));

				// 一旦スキルレベルを戻す（演出のため）
				var orgLevel = unitInfo.variant.SkillLevel;
				// The shared unit data is set back to the before level so the displayed parameters
				// match it. orgLevel is restored after the animation.
				unitInfo.variant.SkillLevel = level;

				// スキルレベルを変更
				skillLevel.text = string.Format("{0}/{1}", level, unitInfo.variant.SkillMaxLevel);

				// スキルパラメータを変更
				skillParam[1].text		= unitInfo.GetSkillDisplayParam1().ToString();
				if(unitInfo.SkillParamType2 != 0)
				{
					skillParam[3].text	= unitInfo.GetSkillDisplayParam2().ToString();
				}

				// 経験値ゲージ
				var rate		= characterDatabase.GetCharacterSkillExpRate(unitInfo.SkillLevelId, (int)exp);
				expGauge.SetGaugeRate(rate);

				var anim = tagSkillUp.GetComponent<Animator>();
				yield return new WaitUntil( () => (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f) );

				{
					var sid		= HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);		// 音
					// The step per frame is the level's experience range times twice this frame's
					// delta time, so one level fills in about half a second at a steady frame
					// rate.
					var inc		= characterDatabase.GetSkillExpRange(unitInfo.SkillLevelId, level) * ( 2.0f * Time.deltaTime );
					// Stops at the after value or at the max skill level, whichever comes first.
					while( exp < maxExp && level < unitInfo.variant.SkillMaxLevel )
					{
						exp		+= inc;
						// Clamps the last step so exp never passes the after value.
						if(exp > maxExp)
						{
							exp	= maxExp;
						}

						// スキルレベルを取得
						level	= characterDatabase.GetSkillLevel(unitInfo.SkillLevelId, (int)exp);
						unitInfo.variant.SkillLevel = level;

						// 経験値ゲージ
						rate		= characterDatabase.GetCharacterSkillExpRate(unitInfo.SkillLevelId, (int)exp);
						expGauge.SetGaugeRate(rate);

						// レベルアップした
						if(level > prev)
						{
							// The looping experience sound stops during the level-up and restarts
							// afterwards under a new handle.
							HomeScene.StopLoopSound(sid);										// 既存のは止める
							HomeScene.PlaySound(SoundId.SE_0140_LvUp);								// 記念コイン狙いレベルアップSE

							expGauge.SetGaugeRate(1.0f);
							prev	= level;
							// The step is recomputed because the new level has its own experience
							// range.
							inc		= characterDatabase.GetSkillExpRange(unitInfo.SkillLevelId, level) * ( 2.0f * Time.deltaTime );

							// スキルレベルアップ演出
							HomeScene.PlaySound(SoundId.SE_0280_SkillLvUp);		// 音

							// スキル獲得演出
							tagSkillUp.SetActive(false);
							tagSkillLevelUp.SetActive(false);
							// Deactivating and then reactivating restarts the level-up tag's
							// animation.
							tagSkillLevelUp.SetActive(true);

							// SkillLevelUPEfxを生成（Efxを正常に表示するためには
							// gatcha_get_skill_level_up_gold画像を親オブジェクトに持たせなければならない。
							var efx = Instantiate(efxSkillLevelUp,efxSkillLevelUp.transform.parent,true);
							// A fresh copy of the effect is made for each level gained.
							efx.SetActive(true);

							// スキルレベルを変更
							skillLevel.text = string.Format("{0}/{1}", level, unitInfo.variant.SkillMaxLevel);

							// スキルパラメータを変更
							skillParam[1].text		= unitInfo.GetSkillDisplayParam1().ToString();
							if(unitInfo.SkillParamType2 != 0)
							{
								skillParam[3].text	= unitInfo.GetSkillDisplayParam2().ToString();
							}

							anim = tagSkillLevelUp.GetComponent<Animator>();
							// Experience filling resumes only after the level-up tag's animation
							// has played through.
							yield return new WaitUntil( () => (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) );

							// 経験値ゲージ
							expGauge.SetGaugeRate(rate);
							sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
						}

						yield return null;
					}
					HomeScene.StopLoopSound(sid);
				}
				// 本来の値を設定して、サーバからのパケットを待つ（サーバからの返却値が優先される）
				unitInfo.variant.SkillLevel = orgLevel;
			}

			// The cut scene's dispGetInfo waits on this flag.
			IsDone = true;
		}

		//================================
		// 除夜:フェードアウト
		//================================
		public IEnumerator Fadeout()
		{
			anim.Play("Out");
			// The extra frame lets the Out state begin before normalizedTime is read.
			yield return null;
			yield return new WaitUntil( () => (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) );
		}
		#endregion
	}
}
