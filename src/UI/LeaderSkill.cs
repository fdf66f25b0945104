using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The leader's skill. It fires on the event its set names and gives a score, coin or shop point
/// bonus, battle time, skill gauge or a changed piece.
/// </summary>
public class LeaderSkill : MonoBehaviour
{
	// Shown while a bonus is in force.
	public GameObject ActiveEffect;

	private PuzzleStage stage;
	private PuzzleChara chara;
	private UnitInfo unit;
	private LeaderSkillSet skillSet;
	private bool isActive;
	private float activeTimer;
	private List<PieceBase> workList = new List<PieceBase>();

	public void SetData(PuzzleStage stage, PuzzleChara chara)
	{
		this.stage = stage;
		this.chara = chara;
		unit = chara.Chara;
		unit.LoadLeaderSkillSet();
		skillSet = unit.LeaderSkill;
		CancelLeaderSkills();
	}

	public void CancelLeaderSkills()
	{
		isActive = false;
		ActiveEffect.SetActive(false);
	}

	public void TriggerBattleStart() { Trigger(ELeaderSkillTrigger.BattleStart, null); }
	public void TriggerOnMatch(ComboData data) { Trigger(ELeaderSkillTrigger.OnMatch, null); }
	public void TriggerOnAllMatch(ComboData data) { Trigger(ELeaderSkillTrigger.OnAllMatch, null); }
	public void TriggerOnAttackNormal() { Trigger(ELeaderSkillTrigger.OnAttackNormal, null); }
	public void TriggerOnEnemyAttack() { Trigger(ELeaderSkillTrigger.OnEnemyAttack, null); }
	public void TriggerOnEnemySkill() { Trigger(ELeaderSkillTrigger.OnEnemySkill, null); }
	public void TriggerOnPieceDrop(PieceBase newPiece) { Trigger(ELeaderSkillTrigger.OnPieceDrop, newPiece); }

	public void TriggerOnAttackSkill(ECharaRank type)
	{
		// Only the leader's own skill sets it off.
		if(type == ECharaRank.Main)
		{
			Trigger(ELeaderSkillTrigger.OnAttackSkill, null);
		}
	}

	public void TriggerEveryFrame()
	{
		// A bonus with a duration runs out in game time.
		if(isActive && unit.LeaderSkillParamC > 0)
		{
			activeTimer -= Engine.GameDeltaTime;
			if(activeTimer <= 0f)
			{
				CancelLeaderSkills();
			}
		}
		Trigger(ELeaderSkillTrigger.EveryFrame, null);
	}

	public float ProcScoreBonus()
	{
		return IsBonusActive(ELeaderSkillType.ScoreBonus) ? unit.LeaderSkillParamA / 100f : 0f;
	}

	public int CheckCoinBonus(int coin)
	{
		return IsBonusActive(ELeaderSkillType.CoinBonus) ? coin * (100 + unit.LeaderSkillParamA) / 100 : coin;
	}

	public int CheckShopPointBonus(int point)
	{
		return IsBonusActive(ELeaderSkillType.ShopPointBonus) ? point * (100 + unit.LeaderSkillParamA) / 100 : point;
	}

	private bool IsBonusActive(ELeaderSkillType type)
	{
		return isActive && skillSet != null && skillSet.LSkillType == type && !stage.BanLeaderSkill;
	}

	/// <summary>
	/// ParamA is the amount in hundredths, ParamB the chance in percent (0 always fires) and
	/// ParamC how long a bonus lasts in hundredths of a second (0 for the rest of the battle).
	/// </summary>
	private void Trigger(ELeaderSkillTrigger trigger, PieceBase piece)
	{
		if(skillSet == null || skillSet.LSkillTrigger != trigger || stage.BanLeaderSkill)
		{
			return;
		}
		if(unit.LeaderSkillParamB > 0 && Random.Range(0, 100) >= unit.LeaderSkillParamB)
		{
			return;
		}
		switch(skillSet.LSkillType)
		{
			case ELeaderSkillType.ScoreBonus:
			case ELeaderSkillType.CoinBonus:
			case ELeaderSkillType.ShopPointBonus:
				isActive = true;
				activeTimer = unit.LeaderSkillParamC / 100f;
				ActiveEffect.SetActive(true);
				break;
			case ELeaderSkillType.AddTime:
				stage.AddAttackTime(unit.LeaderSkillParamA / 100f);
				break;
			case ELeaderSkillType.SkillGauge:
				stage.AddAllSkillGauge(chara, unit.LeaderSkillParamA / 100f);
				break;
			case ELeaderSkillType.PieceChange:
				ChangePiece(piece);
				break;
		}
	}

	/// <summary>
	/// Turns the dropped piece, or else a random free standard piece, into the set's piece type
	/// for the leader.
	/// </summary>
	private void ChangePiece(PieceBase piece)
	{
		if(piece == null)
		{
			stage.GetPieceList(workList, false);
			workList.RemoveAll(p => !p.IsStandardType || p.AssignedSpace == null || stage.IsInComboList(p) || p == stage.TouchPiece);
			if(workList.Count == 0)
			{
				return;
			}
			piece = workList[Random.Range(0, workList.Count)];
		}
		PieceTypeData type = ResourceManager.CharacterDatabase.GetPiece(skillSet.PieceType);
		stage.ReAssignPieceChara(piece, chara, type, true);
	}
}
