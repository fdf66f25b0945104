using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// A character's or a boss's skill on the board. After its cut-in it erases, changes or buffs
/// as its skill set says: an erase clears the target pieces as a skill combo, a change turns them
/// into the character's pieces (a boss's into its attack pieces), and a buff raises the score of
/// every combo for a while as play goes on.
/// </summary>
public class PuzzleSkillBase : MonoBehaviour
{
	// Played on every piece that the skill erases.
	public GameObject EraseEffectPrefab;

	private PuzzleStage stage;
	private PuzzleChara chara;
	private EnemyData bossData;
	private EnemySkillData enemySkill;
	private Coroutine routine;
	private float buffRate;
	private List<PieceBase> workList = new List<PieceBase>();

	public ECharaRank CharaRank { get; set; }
	public float SkillActivateCount { get; private set; }
	public bool WasActive { get; set; }
	public bool IsSkillDone { get; private set; }
	public bool IsIntroPlaying { get; private set; }
	public bool IsCancelSkill { get; private set; }
	public bool IsInactive { get { return IsSkillDone && !WasActive; } }
	public bool IsSkillInputing { get; private set; }
	public bool AllowNormalInput { get; private set; }
	public bool PoolComboData { get; private set; }
	public bool PoolMatchData { get; private set; }
	public bool PoolSkillActivation { get; private set; }
	public float DisplayTime { get; private set; }
	public float DisplayTimeMax { get; private set; }

	private void Awake()
	{
		IsSkillDone = true;
	}

	public void SetPuzzleStage(PuzzleStage stage, PuzzleChara chara)
	{
		this.stage = stage;
		this.chara = chara;
		chara.Chara.LoadSkillSet();
		// The gauge fills by popped pieces, so the count is a number of pieces.
		SkillActivateCount = chara.Chara.CurrentSkill.ActivateCount;
	}

	public void SetPuzzleStage(PuzzleStage stage, EnemyData bossData = null, EnemySkillData skillData = null)
	{
		this.stage = stage;
		this.bossData = bossData;
		enemySkill = skillData;
	}

	public void StartCutIn()
	{
		WasActive = true;
		IsSkillDone = false;
		IsCancelSkill = false;
		IsIntroPlaying = true;
		routine = StartCoroutine(PlaySkill());
	}

	public void CancelSkill()
	{
		IsCancelSkill = true;
		if(routine != null)
		{
			StopCoroutine(routine);
			routine = null;
		}
		EndSkill();
	}

	// While a buff runs, every combo that starts scoring gets its rate.
	public void ProcessComboData(ComboData data)
	{
		data.SetSkillMultiplier(data.SkillScoreMultiplier * buffRate);
	}

	public void ProcessMatchData(ComboData data)
	{
		ProcessComboData(data);
	}

	// A boss skill ends a running buff.
	public void ProcessSkillData(PuzzleSkillBase skill)
	{
		if(skill.chara == null)
		{
			DisplayTime = 0f;
		}
	}

	private IEnumerator PlaySkill()
	{
		CriAudioManager.Instance.PlaySound(SoundId.SE_0841_SkillStart, false);
		if(chara != null)
		{
			stage.ShowPlayerCutin(chara);
		}
		else
		{
			stage.ShowEnemyCutin(bossData, enemySkill);
		}
		yield return null;
		while(stage.IsCutinActive)
		{
			yield return null;
		}
		IsIntroPlaying = false;
		if(chara != null)
		{
			yield return PlayCharaSkill();
		}
		else
		{
			yield return PlayEnemySkill();
		}
		routine = null;
		EndSkill();
	}

	private IEnumerator PlayCharaSkill()
	{
		UnitInfo unit = chara.Chara;
		SkillData data = unit.CurrentSkill;
		Shape shapeA = ResourceManager.ShapeDatabase.GetShape(data.ShapeIdA);
		Shape shapeB = ResourceManager.ShapeDatabase.GetShape(data.ShapeIdB);
		// Params are in hundredths: ParamA is the rate and ParamB the time or number of pieces.
		float rate = data.ParamA / 100f;
		switch(unit.SkillSet.SkillTypeIconId)
		{
			case ESkillTypeIcon.Buff:
				yield return PlayBuff(rate, data.ParamB / 100f);
				break;
			case ESkillTypeIcon.Change:
				yield return GetCharaTargets(unit.SkillSet.SkillRangeIconId, shapeA, shapeB, data.ParamB / 100);
				stage.ReAssignPieceChara(new List<PieceBase>(workList), chara, null);
				yield return new WaitForSeconds(0.8f);
				break;
			default:
				yield return GetCharaTargets(unit.SkillSet.SkillRangeIconId, shapeA, shapeB, data.ParamB / 100);
				yield return PlayErase(rate);
				break;
		}
	}

	/// <summary>
	/// A skill with a shape range waits for the player to touch the cell it centres on; battle
	/// time runs meanwhile.
	/// </summary>
	private IEnumerator GetCharaTargets(ESkillRangeIcon range, Shape shapeA, Shape shapeB, int count)
	{
		HexSpace center = null;
		if(range == ESkillRangeIcon.ShapeA || range == ESkillRangeIcon.ShapeA_B)
		{
			IsSkillInputing = true;
			while(center == null)
			{
				yield return null;
				if(InputManager.IsInputEnded(0))
				{
					center = stage.FindTouchSpace();
				}
			}
			IsSkillInputing = false;
		}
		GetTargets(range, shapeA, shapeB, count, center);
	}

	private IEnumerator PlayBuff(float rate, float time)
	{
		buffRate = rate;
		DisplayTimeMax = DisplayTime = time;
		AllowNormalInput = true;
		PoolComboData = true;
		PoolSkillActivation = true;
		// The buff lasts in battle time, which stands still while the game is held.
		while(DisplayTime > 0f)
		{
			yield return null;
			DisplayTime -= stage.GameTick;
		}
	}

	private IEnumerator PlayErase(float rate)
	{
		ComboData combo = stage.GetAvailableComboData();
		combo.Reset();
		combo.SetSkillCombo(true);
		combo.SetSkillChara(chara);
		combo.SetSkillMultiplier(rate);
		for(int i = 0; i < workList.Count; i++)
		{
			combo.AddToBlockList(workList[i].AssignedSpace);
		}
		combo.SetAllPieceDeleteEffect(EraseEffectPrefab);
		stage.RegisterCombo(combo);
		combo.StartStandardPulse();
		CriAudioManager.Instance.PlaySound(workList.Count > 1 ? SoundId.SE_0842_SkillHitMulti : SoundId.SE_0843_SkillHitSingle, false);
		while(!combo.IsDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// A boss skill turns pieces into the boss's attack pieces: those in shape A around a random
	/// piece, or ParamA random pieces when it has no shape.
	/// </summary>
	private IEnumerator PlayEnemySkill()
	{
		PieceTypeData type = ResourceManager.CharacterDatabase.GetPiece(bossData.AttackPieceType);
		Shape shapeA = ResourceManager.ShapeDatabase.GetShape(enemySkill.ShapeIdA);
		GetTargets(shapeA != null ? ESkillRangeIcon.ShapeA : ESkillRangeIcon.Random, shapeA, null, enemySkill.ParamA, null);
		stage.ReAssignPieceChara(new List<PieceBase>(workList), stage.GetCharaPieceType(null, type), type);
		yield return new WaitForSeconds(0.8f);
	}

	/// <summary>
	/// Fills workList with the free pieces in range: the character's own, all, a number of random
	/// ones, or those in the shapes around the centre (a random piece when none is given).
	/// </summary>
	private void GetTargets(ESkillRangeIcon range, Shape shapeA, Shape shapeB, int count, HexSpace center)
	{
		stage.GetPieceList(workList, false);
		workList.RemoveAll(p => p.AssignedSpace == null || !p.IsVisible || p.IsVoid || stage.IsInComboList(p));
		switch(range)
		{
			case ESkillRangeIcon.All:
				break;
			case ESkillRangeIcon.Random:
				while(workList.Count > count)
				{
					workList.RemoveAt(Random.Range(0, workList.Count));
				}
				break;
			case ESkillRangeIcon.ShapeA:
			case ESkillRangeIcon.ShapeA_B:
				if(center == null && workList.Count > 0)
				{
					center = workList[Random.Range(0, workList.Count)].AssignedSpace;
				}
				List<PieceBase> found = new List<PieceBase>();
				stage.HexToPieceList(found, stage.GetBestShapeList(center, shapeA));
				if(range == ESkillRangeIcon.ShapeA_B)
				{
					stage.HexToPieceList(found, stage.GetBestShapeList(center, shapeB));
				}
				workList.RemoveAll(p => !found.Contains(p));
				break;
			default:
				workList.RemoveAll(p => p.CharaInfo != chara);
				break;
		}
	}

	private void EndSkill()
	{
		IsSkillDone = true;
		IsIntroPlaying = false;
		IsSkillInputing = false;
		AllowNormalInput = false;
		PoolComboData = false;
		PoolMatchData = false;
		PoolSkillActivation = false;
		DisplayTime = 0f;
	}
}
