/*
 * Shows a unit's skill range and skill type icons. Start records the children of skillRangeRoot as
 * grid cells and hides everything, and Setup waits for that before drawing. Shape ranges light up
 * grid cells from one or two shapes, while other range kinds and the skill type load a sprite by
 * name asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	public class CharacterSkillIcon : MonoBehaviour
	{
		public Transform skillRangeRoot;        //以下はchrSimpleプレハブのスキルランゲルートの子供
		/// <summary>
		/// Cells of the range grid in child order; the shape math treats them as rows of 6.
		/// </summary>
		private GameObject[] skillRanges;
		public Image skillRangeIcon;
		public Image skillTypeIcon;
		/// <summary>
		/// Set at the end of Start. Setup can be started before Start runs, so it waits on this.
		/// </summary>
		private bool isReady;

		void Start()
		{
			skillRanges = new GameObject[skillRangeRoot.childCount];        //スキルレンジルートの子供数分gameobjectの配列作成
			resetRangeIcon();
			skillRangeRoot.gameObject.SetActive(false);
			skillRangeIcon.gameObject.SetActive(false);
			skillTypeIcon.gameObject.SetActive(false);

			isReady = true;
		}

		private void resetRangeIcon()           //スキルレンジルートの子供すべて非表示に
		{
			// Refills the array from the children each time and hides every cell, so cells left
			// from a previous unit are cleared.
			for (int i = 0; i < skillRanges.Length; ++i)
			{
				skillRanges[i] = skillRangeRoot.GetChild(i).gameObject;
				skillRanges[i].SetActive(false);
			}
		}

		public IEnumerator Setup(ulong unit_id)
		{
			yield return new WaitUntil(() => isReady == true);

			UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(unit_id);
			switch (unitInfo.SkillSet.SkillRangeIconId)
			{                                           //キャラステータスタグ(スキルレンジタイプ・フィールド)参照
				// None and unlisted values leave the range display as it already was.
				case ESkillRangeIcon.None:                                        //条件分岐
					break;
				case ESkillRangeIcon.ShapeA:									//図形型
					{
						resetRangeIcon();
						Shape shape = ResourceManager.ShapeDatabase.GetShape(unitInfo.CurrentSkill.ShapeIdA);		//種々のスキルの分類、
						for (int i = 0; i < shape.List.Length; ++i)
						{
							// Row-major index with 6 cells per row, e.g. point (x 2, y 1) gives
							// 1*6+2 = 8. The root needs enough children for every point of the
							// shape.
							int no = (int)shape.List[i].y * 6 + (int)shape.List[i].x;
							skillRanges[no].SetActive(true);			//スキルレンジルートの子供、スキルレンジがマッチしてそう	
						}
						skillRangeRoot.gameObject.SetActive(true);
						skillRangeIcon.gameObject.SetActive(false);
					}
					break;
				case ESkillRangeIcon.Character_Self:							//自キャラ型
					{
						string name = unitInfo.CharaIconNameC;
						ResourceWrapper res = ResourceManager.LoadAssetAsync<Sprite>(name);     //スキルレンジアイコンをロード
						// The sprite is named by the unit's CharaIconNameC, and this icon replaces
						// the grid.
						yield return new WaitUntil(() => res.IsDone == true);
						skillRangeIcon.sprite = res.GetAsset<Sprite>();
						skillRangeIcon.gameObject.SetActive(true);     //スキルレンジを表示
						skillRangeRoot.gameObject.SetActive(false);     //スキルレンジマスを非表示
					}
					break;
				case ESkillRangeIcon.Random:									//ランダム型
				case ESkillRangeIcon.All:										//全体型
				case ESkillRangeIcon.NullIcon:
					{
						// The enum value is written with two digits, e.g. a value of 3 gives
						// skill_range_icon_03.
						string name = String.Format("skill_range_icon_{0}", ((int)unitInfo.SkillSet.SkillRangeIconId).ToString("00"));     //スキルレンジのタイプ別にファイルから取得
						ResourceWrapper res = ResourceManager.LoadAssetAsync<Sprite>(name);
						yield return new WaitUntil(() => res.IsDone == true);
						skillRangeIcon.sprite = res.GetAsset<Sprite>();
						skillRangeIcon.gameObject.SetActive(true);
						skillRangeRoot.gameObject.SetActive(false);
					}
					break;
				case ESkillRangeIcon.ShapeA_B:									//図形型Bへの独自拡張用
					{
						resetRangeIcon();
						Shape shape = ResourceManager.ShapeDatabase.GetShape(unitInfo.CurrentSkill.ShapeIdA);
						for (int i = 0; i < shape.List.Length; ++i)
						{
							int no = (int)shape.List[i].y * 6 + (int)shape.List[i].x;
							skillRanges[no].SetActive(true);
						}
						// The second shape lights cells on the same grid without a reset in
						// between, so the result is the union of both shapes.
						shape = ResourceManager.ShapeDatabase.GetShape(unitInfo.CurrentSkill.ShapeIdB);
						for (int i = 0; i < shape.List.Length; ++i)
						{
							int no = (int)shape.List[i].y * 6 + (int)shape.List[i].x;
							skillRanges[no].SetActive(true);
						}
						skillRangeRoot.gameObject.SetActive(true);
						skillRangeIcon.gameObject.SetActive(false);
					}
					break;
				default:
					break;
			}
			// None and unlisted values leave skillTypeIcon as it already was.
			switch (unitInfo.SkillSet.SkillTypeIconId)
			{												//スキルタイプアイコンタグ(スキル分類)参照
				case ESkillTypeIcon.None:                           //条件分岐
					break;
				case ESkillTypeIcon.Erase:                          //消去スキルアイコン
				case ESkillTypeIcon.Change:
				case ESkillTypeIcon.Buff:
				case ESkillTypeIcon.Other:
					{
						string name = String.Format("skill_type_icon_{0}", ((int)unitInfo.SkillSet.SkillTypeIconId).ToString("00"));    //スキルタイプアイコンをロード
						ResourceWrapper res = ResourceManager.LoadAssetAsync<Sprite>(name);
						yield return new WaitUntil(() => res.IsDone == true);
						skillTypeIcon.sprite = res.GetAsset<Sprite>();
						skillTypeIcon.gameObject.SetActive(true);      //スキルタイプ表示
					}
					break;
				default:
					break;
			}
		}
	}
}
