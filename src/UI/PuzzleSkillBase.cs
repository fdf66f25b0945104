using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public partial class PuzzleSkillBase : MonoBehaviour
{
	public bool PoolComboData { get; set; }
	public bool PoolMatchData { get; set; }
	public bool PoolSkillActivation { get; set; }
	public void ProcessComboData(ComboData data) { throw new System.NotImplementedException(); }
	public void ProcessMatchData(ComboData data) { throw new System.NotImplementedException(); }
	public void ProcessSkillData(PuzzleSkillBase skill) { throw new System.NotImplementedException(); }
	public void SetPuzzleStage(PuzzleStage stage, EnemyData bossData = null, EnemySkillData skillData = null) { throw new System.NotImplementedException(); }
	public float SkillActivateCount { get; set; }
	public void StartCutIn() { throw new System.NotImplementedException(); }
	public bool WasActive { get; set; }
	public ECharaRank CharaRank { get; set; }
	public float DisplayTime { get; set; }
	public float DisplayTimeMax { get; set; }
	public bool IsSkillInputing { get; set; }
	public void SetPuzzleStage(PuzzleStage stage, PuzzleChara chara) { throw new System.NotImplementedException(); }
	public bool AllowNormalInput { get; set; }
	public void CancelSkill() { throw new System.NotImplementedException(); }
	public bool IsCancelSkill { get; set; }
	public bool IsInactive { get; set; }
	public bool IsIntroPlaying { get; set; }
	public bool IsSkillDone { get; set; }
}
