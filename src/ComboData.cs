/*
 * Tracks one match on the puzzle board, from gathering its board spaces to animating, scoring and
 * clearing them. Spaces go into blockList, and CommitPieceList later snapshots their pieces into
 * pieceList, which the animation, coin and score code all read. StartStandardPulse sets up the
 * fold or pulse animation, works out coins at once, stores the score, and starts PulseTimer.
 * TickData counts the timer down; when it expires, DealScore applies the stored score and the
 * combo either clears or, for a follow-up combo, runs its final pulse. In follow-up mode,
 * MergeVisualPieces also groups matching pieces into square shapes, and those shapes feed the
 * shape score and coin bonuses.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class ComboData
{
	private List<HexSpace> blockList = new List<HexSpace>();
	public bool IsFollowUpCombo { get; private set; }

	public bool IsPulsing { get; private set; }

	public float PulseTimer { get; private set; }

	public bool Activate { get { return PulseTimer <= 0; } }

	public List<HexSpace> BlockList { get { return blockList; } }

	private PuzzleStage puzzleStage;

	/// <summary>
	/// Computed by ProcessScoreAndCoins and held until DealScore applies it; zero means nothing is
	/// pending.
	/// </summary>
	private ulong calculatedScore;
	private Vector3 scorePos;
	private float scoreScale;

	/// <summary>
	/// Cached snapshot of the pieces on blockList's spaces; CommitPieceList fills it only while it
	/// is empty.
	/// </summary>
	private List<PieceBase> pieceList = new List<PieceBase>();
	private List<PieceBase> tempList = new List<PieceBase>();

	//Used to compare for new sqaures.
	private struct SShapeData
	{
		public int blockCount;
		public float totalSize;
		public List<PuzzleStage.ComboShapes> shapeList;
	}
	/// <summary>
	/// A struct, so assigning it copies the counts, but the copy shares the same shapeList
	/// reference.
	/// </summary>
	private SShapeData prevShapeData = new SShapeData();

	/// <summary>
	/// Counts spaces added with no scoring piece; score calculation subtracts it from the piece
	/// count.
	/// </summary>
	private int unScoreableCount;
	private int bonusScoreCount;

	public ComboData(PuzzleStage stage)
	{
		Reset();
		puzzleStage = stage;
	}

	/// <summary>
	/// Needs at least BombCreationCount spaces, and every assigned piece must be a standard type
	/// without BombNullifier; spaces with no piece are skipped. Example: with a bomb count of 5, a
	/// 4-space combo is rejected before any piece is checked.
	/// </summary>
	public bool CanCreateBomb()
	{
		if (blockList.Count <= 0)
			return false;

		int bombIdNum = puzzleStage.BombCreationCount;
		if (blockList.Count < bombIdNum)
			return false;

		for (int i = 0; i < blockList.Count; ++i)
		{
			if (blockList[i].AssignedPiece == null)
				continue;

			if (!blockList[i].AssignedPiece.IsStandardType)
				return false;

			if (blockList[i].AssignedPiece.BombNullifier)
				return false;
		}

		return true;
	}

	public bool IsSkillCombo { get; private set; }

	public PuzzleChara SkillChara { get; private set; }

	public bool IsEnemyCombo { get; private set; }

	public float MaxStandSize { get; private set; }

	/// <summary>
	/// A combo with no spaces still counts as not done while it is marked for special use.
	/// </summary>
	public bool IsDone { get { return blockList.Count <= 0 && !IsSpecialUse; } }

	public bool IsSpecialUse { get; private set; }
	public void SetSpecialUse(bool set) { IsSpecialUse = set; }

	public HexSpace MergeToSpace { get; private set; }

	public float SkillScoreMultiplier { get; private set; }
	public void SetSkillMultiplier(float mult) { SkillScoreMultiplier = mult; }

	public void AddBonusScoreCount(int count) { bonusScoreCount += count; }

	/// <summary>
	/// shapeList keeps its contents here; only the count and total size are zeroed, so the next
	/// MergeVisualPieces cannot return early.
	/// </summary>
	public void Reset()
	{
		IsFollowUpCombo = false;
		IsPulsing = false;
		SkillChara = null;
		IsSkillCombo = false;
		IsEnemyCombo = false;
		MaxStandSize = 0;
		PulseTimer = 0;
		unScoreableCount = 0;
		bonusScoreCount = 0;
		SkillScoreMultiplier = 1;
		blockList.Clear();
		SetSpecialUse(false);

		prevShapeData.blockCount = 0;
		prevShapeData.totalSize = 0;
		calculatedScore = 0;
	}

	/// <summary>
	/// Averages the spaces' world positions; an empty combo returns the origin instead of dividing
	/// by zero.
	/// </summary>
	public Vector3 GetCenterPos()
	{
		if (blockList.Count == 0)
			return Vector3.zero;

		Vector3 centerPos = Vector3.zero;
		for (int i = 0; i < blockList.Count; ++i)
			centerPos += blockList[i].transform.position;

		return centerPos / blockList.Count;
	}

	/// <summary>
	/// Pieces are marked only on the false-to-true transition, so setting true twice does not mark
	/// them again.
	/// </summary>
	public void SetFollowUpCombo(bool set)
	{
		if (set && !IsFollowUpCombo)
		{
			for (int i = 0; i < blockList.Count; ++i)
			{
				blockList[i].SetPieceToFollowUpCombo(blockList[i].AssignedPiece);
			}
		}
		IsFollowUpCombo = set;
	}

	/// <summary>
	/// Expects the space to hold a piece, because StartShow is called on it directly.
	/// </summary>
	public void RemoveFollowUpPiece(HexSpace space)
	{
		space.SetPieceToFollowUpCombo(false);
		space.AssignedPiece.StartShow();
		blockList.Remove(space);
	}

	/// <summary>
	/// Moves combo membership only when the source is in this follow-up combo and holds a piece,
	/// and the target is empty.
	/// </summary>
	public void MoveFollowUpPiece(HexSpace from, HexSpace to)
	{
		if (!IsFollowUpCombo) return;
		if (!ContainsBlock(from)) return;
		if (!from.AssignedPiece) return;
		if (to.AssignedPiece) return;

		var p = from.AssignedPiece;
		from.SetPieceToFollowUpCombo(false);
		to.SetPieceToFollowUpCombo(p);
		blockList.Remove(from);
		blockList.Add(to);
	}

	public void SetSkillChara(PuzzleChara chara) { SkillChara = chara; }
	public void SetEnemyCombo(bool set) { IsEnemyCombo = set; }
	public void SetSkillCombo(bool set) { IsSkillCombo = set; }
	public void SetPulsing(bool set) { IsPulsing = set; }
	public void SetPulseTimer(float time) { PulseTimer = time; }

	/// <summary>
	/// Pieces already pulsing only get a new time; the others start a pulse with that time.
	/// </summary>
	public void SetAllPiecePulseTime(float time)
	{
		CommitPieceList();
		for (int i = 0; i < pieceList.Count; ++i)
		{
			if (pieceList[i].IsPulsing)
				pieceList[i].OverridePulseTime(time);
			else
				pieceList[i].ShowPulse(true, time, false, false);
		}
	}
	
	/// <summary>
	/// Pulsing pieces that are not yet folding fold back onto their own space over .1 seconds; the
	/// .15 timer lets TickData resolve the combo just after.
	/// </summary>
	public void FinishComboImmediate()
	{
		CommitPieceList();
		for (int i = 0; i < pieceList.Count; ++i)
		{
			if (!pieceList[i].IsPulsing)
				continue;

			if (!pieceList[i].IsFolding)
			{
				pieceList[i].SetFoldToPos(pieceList[i].AssignedSpace);
				pieceList[i].OverridePulseTime(.1f);
			}
		}
		SetPulseTimer(.15f);
	}

	/// <summary>
	/// Launches one projectile per piece that has a space. The timer uses the last projectile's
	/// travel plus post-arrival time, plus .5 seconds.
	/// </summary>
	public void SetProjectileCombo(Vector3 startPos)
	{
		CommitPieceList();
		float totalTime = 0;
		for (int i = 0; i < pieceList.Count; ++i)
		{
			if (pieceList[i].AssignedSpace == null)
				continue;

			var proj = puzzleStage.GetRushAttackProjectile();
			totalTime = proj.TravelTime + proj.PostArriveTime;

			pieceList[i].SetFoldToPos(pieceList[i].AssignedSpace);
			pieceList[i].OverridePulseTime(proj.TravelTime);

			proj.StartFlyTo(startPos, pieceList[i].AssignedSpace);
		}
		EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_1000_StandShoot, false);
		SetPulseTimer(totalTime + .5f);
	}

	public void SetAllPieceDeleteEffect(GameObject effect)
	{
		CommitPieceList();
		for (int i = 0; i < pieceList.Count; ++i)
			pieceList[i].SetSkillErasePrefab(effect);
	}

	public void ClearBlockList()
	{
		tempList.Clear();
		blockList.Clear();
	}

	/// <summary>
	/// Spaces already in the combo are skipped here, but the single-space overload does not check
	/// for duplicates.
	/// </summary>
	public void AddToBlockList(List<HexSpace> list, PuzzleChara setChara = null)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (blockList.Contains(list[i]))
				continue;

			AddToBlockList(list[i], setChara);
		}
	}

	public void AddToBlockList(HexSpace space, PuzzleChara setChara = null)
	{
		if (space == null)
			return;

		// Follow-up conversion happens before the scoring check, so the piece is shown before its
		// visibility is read.
		if (IsFollowUpCombo)
			AddToFollowUpCombo(space, setChara);

		// A space is unscoreable if it has no visible, non-void piece, or if its piece type does
		// not score for this kind of erase: skill erase or normal erase.
		if (space.AssignedPiece == null || !space.AssignedPiece.IsVisible || space.AssignedPiece.IsVoid)
			unScoreableCount++;
		else if (IsSkillCombo && !space.AssignedPiece.PieceType.ScoreOnSkillErase)
			unScoreableCount++;
		else if (!IsSkillCombo && !space.AssignedPiece.PieceType.ScoreOnNormalErase)
			unScoreableCount++;

		if (space.AssignedPiece != null)
			space.AssignedPiece.SetSkillPiece(IsSkillCombo);

		blockList.Add(space);
	}

	private void AddToFollowUpCombo(HexSpace space, PuzzleChara setChara = null)
	{
		if (space == null)
			return;

		PieceBase piece = space.AssignedPiece;
		if (piece == null)
			return;

		if (setChara == null)
			setChara = piece.CharaInfo;

		piece.SetPanel(setChara, null, true);
		space.SetPieceToFollowUpCombo(piece);
		piece.StartShow();
	}

	public void SetMergeToSpace(HexSpace space)
	{
		MergeToSpace = space;
	}

	public bool ContainsBlock(HexSpace space)
	{
		if (space == null)
			return false;

		return blockList.Contains(space);
	}
	/// <summary>
	/// Counts the listed pieces whose space is in this combo.
	/// </summary>
	public int BlockMatchCount (List<PieceBase> list)
	{
		int returnValue = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			if (blockList.Contains(list[i].AssignedSpace))
				++returnValue;
		}
		return returnValue;
	}

	public bool ContainsPiece(PieceBase piece)
	{
		return pieceList.Contains(piece);
	}

	/// <summary>
	/// Uses exact float equality on the x coordinate.
	/// </summary>
	public bool ContainsSpaceAt(float x)
	{
		for (int i = 0; i < blockList.Count; ++i)
		{
			if (blockList[i].Position.x == x)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Nothing happens once the timer is at or below zero, so the resolution below runs once per
	/// timer set.
	/// </summary>
	public void TickData()
	{
		if (PulseTimer > 0)
		{
			// The combo resolves on the frame the timer reaches or crosses zero.
			PulseTimer -= Engine.GameDeltaTime;
			if (PulseTimer <= 0)
			{
				if (IsEnemyCombo)
				{
					puzzleStage.Models[0].PlayShake();
					puzzleStage.Models[1].PlayShake();
				}
				// StartStandardPulse runs while the follow-up flag is still set, so it uses
				// follow-up animation and scoring. DealScore then applies that score without a
				// popup, and only then is the flag cleared.
				if (IsFollowUpCombo)
				{
					StartStandardPulse();
					DealScore();
					IsFollowUpCombo = false;
				}
				else
				{
					ClearCombo();
					puzzleStage.HideHint(true);
				}
			}
		}
	}

	#region Utility
	/// <summary>
	/// Rebuilds pieceList from the current spaces, clears follow-up marks and pulses, and stops the
	/// timer. A normal combo's pending score is still dealt; a follow-up combo's pending score is
	/// discarded.
	/// </summary>
	public void CancelCombo()
	{
		pieceList.Clear();
		CommitPieceList();

		for (int i = 0; i < blockList.Count; ++i)
			blockList[i].SetPieceToFollowUpCombo(false);

		for (int i = 0; i < pieceList.Count; ++i)
		{
			if (pieceList[i] == null)
				continue;

			//We need to turn this off if this combo had been called off.
			pieceList[i].ShowPulse(false);
			pieceList[i].SetToFollowUpCombo(false);
			pieceList[i].StartShow();
		}

		pieceList.Clear();
		PulseTimer = 0;
		
		if (!IsFollowUpCombo)
			DealScore();
		else
			calculatedScore = 0;

		IsFollowUpCombo = false;
		ClearCombo();
	}

	/// <summary>
	/// Applies any pending score first, then empties the combo. The board is repopulated only when
	/// no skill is active.
	/// </summary>
	public void ClearCombo()
	{
		DealScore();

		blockList.Clear();
		pieceList.Clear();

		prevShapeData.blockCount = 0;
		prevShapeData.totalSize = 0;

		//If this combo had skill enable, we do not want to do repopulate.
		if (!puzzleStage.IsAnySkillActive())
			puzzleStage.RePopulateBlocks();
	}

	/// <summary>
	/// Lets the stage and each piece react to the match first, because that can empty the combo; in
	/// that case nothing is animated.
	/// </summary>
	public void StartStandardPulse()
	{
		puzzleStage.CheckComboPoolData(this);

		for (int i = 0; i < blockList.Count; ++i)
		{
			if (blockList[i].AssignedPiece != null)
				blockList[i].AssignedPiece.ProcMatchEff(this);
		}

		if (IsDone)
			return;
		
		// Clearing first forces CommitPieceList to take a fresh snapshot instead of reusing a
		// stale one.
		pieceList.Clear();
		CommitPieceList();

		// Falls back to the first piece's space when the merge target is unset or is no longer
		// part of the combo.
		if (!ContainsBlock(MergeToSpace))
			SetMergeToSpace(pieceList[0].AssignedSpace);

		float pulseTime = 0;

		if (IsSkillCombo)
			pulseTime = SetupSkillPieces();
		else if (IsFollowUpCombo)
			pulseTime = SetupFollowUpPieces();
		else
			pulseTime = SetupNormalPieces();
		
		MergeVisualPieces();

		// The extra .25 seconds keeps the combo alive briefly after the last piece's pulse.
		SetPulseTimer(pulseTime + .25f);
		SetPulsing(true);
		ProcessScoreAndCoins(1f);
	}

	/// <summary>
	/// Every piece folds onto its own space. The returned time is the value computed for the last
	/// piece.
	/// </summary>
	private float SetupSkillPieces()
	{
		int visibleCount = 0;
		float pulseTime = 0;
		float popBaseTime = 0;
		for (int i = 0; i < pieceList.Count; ++i)
		{
			PieceBase piece = pieceList[i];
			piece.SetFoldToPos(piece.AssignedSpace);
			piece.SetSkillPiece(true);
			pulseTime = .1f + visibleCount * popBaseTime;
			if(piece.IsVisible)
				++visibleCount;

			if (piece.IsPulsing)
				piece.OverridePulseTime(pulseTime);
			else
				piece.ShowPulse(true, pulseTime);
		}
		return pulseTime;
	}

	/// <summary>
	/// Pops start one FollowUpPopTime apart, counting only visible pieces. Only the first visible
	/// piece gets the swoosh. Example: with a pop time of .1, the third visible piece pulses at
	/// .201.
	/// </summary>
	private float SetupFollowUpPieces()
	{
		int visibleCount = 0;
		float pulseTime = 0;
		bool doSwoosh = true;
		for (int i = 0; i < pieceList.Count; ++i)
		{
			PieceBase piece = pieceList[i];
			piece.SetFoldToPos(null);
			pulseTime = 0.001f + visibleCount * piece.FollowUpPopTime;
			piece.ShowPulse(true, pulseTime, piece.IsVisible, piece.IsVisible && doSwoosh);
			if (piece.IsVisible)
			{
				doSwoosh = false;
				++visibleCount;
			}
		}

		EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_1000_StandShoot, false);

		return pulseTime;
	}

	/// <summary>
	/// Computes the same timing as SetupFollowUpPieces without starting pulses, but it still clears
	/// each piece's fold target.
	/// </summary>
	public float GetFollowUpPopTime()
	{
		int visibleCount = 0;
		float pulseTime = 0;
		for (int i = 0; i < pieceList.Count; ++i)
		{
			PieceBase piece = pieceList[i];
			piece.SetFoldToPos(null);
			pulseTime = 0.001f + visibleCount * piece.FollowUpPopTime;
			if (piece.IsVisible)
				++visibleCount;
		}
		return pulseTime;
	}

	/// <summary>
	/// Pieces within Manhattan distance 1 of the merge space fold straight into it. Farther pieces
	/// fold into an adjacent piece that is one step closer, forming chains toward the target.
	/// </summary>
	private float SetupNormalPieces()
	{
		int maxDist = 0;
		for (int i = 0; i < pieceList.Count; ++i)
		{
			Vector2 distVector = pieceList[i].AssignedSpace.Position - MergeToSpace.Position;

			int distance = (int)(Mathf.Abs(distVector.x) + Mathf.Abs(distVector.y));

			pieceList[i].SetDistanceValue(distance);

			if (distance <= 1)
				pieceList[i].SetFoldToPos(MergeToSpace);

			if (distance > maxDist)
				maxDist = distance;
		}
		for (int i = 0; i < pieceList.Count; ++i)
		{
			if (pieceList[i].DistanceToTarget > 1)
			{
				HexSpace toSpace = GetNextFoldSpace(pieceList[i]);

				//If we cannot find a matching piece, then we should just assign this piece back.
				if (toSpace == null)
					pieceList[i].SetFoldToPos(pieceList[i].AssignedSpace);
				else
					pieceList[i].SetFoldToPos(toSpace);
			}
		}
		//Farthest pieces are first.
		List<PieceBase> sortedList = new List<PieceBase>(pieceList);
		sortedList.Sort(delegate (PieceBase a, PieceBase b)
		{
			return b.DistanceToTarget - a.DistanceToTarget;
		});

		float pulseTime = 0;
		// Timing settings are read from the farthest piece.
		float totalPulseTime = sortedList[0].TotalFoldTime;
		if (puzzleStage.IsRushTime)
			totalPulseTime *= sortedList[0].OverKillFoldTimeMult;

		// Spreads the total fold time evenly over the pieces, but never below MinFoldTime.
		// Example: a total of 1.0 over 10 pieces with a minimum of .15 gives a foldTime of .15 and
		// a total of 1.5.
		float foldTime = totalPulseTime / sortedList.Count;
		if (foldTime < sortedList[0].MinFoldTime)
		{
			foldTime = sortedList[0].MinFoldTime;
			totalPulseTime = foldTime * sortedList.Count;
		}

		for (int i = 0; i < sortedList.Count; ++i)
		{
			PieceBase piece = sortedList[i];

			// Pieces start in farthest-first order, .05 seconds apart beyond their fold time.
			// Example: with a foldTime of .2, the fourth piece (i = 3) pulses at .1 + 3 × .25 =
			// .85.
			pulseTime = 0.1f + i * (foldTime + 0.05f);

			//On the final check we also add in the piece's delay time.
			if (i == sortedList.Count - 1)
			{
				float piecePopTime = foldTime - sortedList[0].FoldEffectDelayOffset;
				if (piecePopTime < 0)
					piecePopTime = 0;

				pulseTime += piecePopTime;
			}

			piece.SetFoldTime(foldTime);

			if (piece.IsPulsing)
				piece.OverridePulseTime(pulseTime);
			else
				piece.ShowPulse(true, pulseTime);
		}

		return pulseTime;
	}

	/// <summary>
	/// Returns the space of the first piece whose distance is exactly one less and which lies
	/// exactly one unit away; null if there is none.
	/// </summary>
	private HexSpace GetNextFoldSpace(PieceBase piece)
	{
		for (int groupIndex = 0; groupIndex < pieceList.Count; ++groupIndex)
		{
			if (pieceList[groupIndex].DistanceToTarget != piece.DistanceToTarget - 1)
				continue;

			if ((pieceList[groupIndex].AssignedSpace.Position - piece.AssignedSpace.Position).magnitude != 1f)
				continue;

			return pieceList[groupIndex].AssignedSpace;
		}
		return null;
	}

	/// <summary>
	/// Fires the match triggers and adds coins now, but only stores the score. DealScore later
	/// shows and applies it at the boss portrait position.
	/// </summary>
	public void ProcessScoreAndCoins(float scale)
	{
		if (!IsSkillCombo)
		{
			puzzleStage.TriggerNormalAttack();
			puzzleStage.TriggerOnMatch(this);
		}
		puzzleStage.TriggerOnAllMatch(this);

		CommitPieceList();
		int coins = CalculateCoins();
		puzzleStage.AddCoins(coins);

		calculatedScore = CalculateScore();
		scorePos = puzzleStage.BossPortrait.GetDisplayPos();
		scoreScale = scale;
	}
	/// <summary>
	/// Same as the other overload, but the score popup appears at the given position.
	/// </summary>
	public void ProcessScoreAndCoins(float scale, Vector3 pos)
	{
		if (!IsSkillCombo)
		{
			puzzleStage.TriggerNormalAttack();
			puzzleStage.TriggerOnMatch(this);
		}
		puzzleStage.TriggerOnAllMatch(this);

		CommitPieceList();
		int coins = CalculateCoins();
		puzzleStage.AddCoins(coins);

		calculatedScore = CalculateScore();
		scorePos = pos;
		scoreScale = scale;
	}

	/// <summary>
	/// Zeroing after use means repeated calls, such as CancelCombo followed by ClearCombo, apply a
	/// score only once.
	/// </summary>
	private void DealScore()
	{
		if (calculatedScore > 0)
		{
			if (!IsFollowUpCombo)
				ShowDamage(calculatedScore, scorePos, scoreScale);

			puzzleStage.AddTotalDamage(calculatedScore, IsFollowUpCombo, false);
			puzzleStage.TryStartFollowUp();
		}
		calculatedScore = 0;
	}

	public void StartFollowUpPulse()
	{
		for (int i = 0; i < blockList.Count; ++i)
		{
			PieceBase piece = blockList[i].AssignedPiece;
			if (piece == null)
				continue;

			piece.ShowPulse(true);
		}
		MergeVisualPieces();
	}

	/// <summary>
	/// Does nothing when pieceList already holds pieces; callers that need fresh contents must
	/// clear it first.
	/// </summary>
	public void CommitPieceList()
	{
		if (pieceList.Count > 0)
			return;

		for (int i = 0; i < blockList.Count; ++i)
		{
			if (blockList[i].AssignedPiece == null)
				continue;
			pieceList.Add(blockList[i].AssignedPiece);
		}
	}

	public ulong CalculateScore()
	{
		ulong damage = 0;

		if (SkillChara != null && IsSkillCombo)
			damage = CalculateSkillScore();
		else
			damage = CalculateStandardScore();
			
		return damage;
	}

	/// <summary>
	/// The piece count index is pieces minus unscoreable plus bonus, clamped to the table. Example:
	/// 7 pieces, 2 unscoreable and 1 bonus give index 6. If either the party or skill factor is
	/// negative, the total becomes 0; otherwise they multiply, e.g. 1.2 × 1.5 = 1.8.
	/// </summary>
	private ulong CalculateSkillScore()
	{
		ScoreConfig sc = ResourceManager.BattleDatabase.GetScoreConfig();
		ulong baseDamage = puzzleStage.AttackDamage;

		int c = pieceList.Count - unScoreableCount + bonusScoreCount;
		c = Mathf.Clamp(c, 0, sc.MatchPieceNumMultiplier.Length - 1);
		float comboDamageMult = sc.fMatchPieceNumMultiplier(c);
		float comboEventMult = puzzleStage.GetCurrentComboBonus();

		float rushDamageMult = puzzleStage.IsRushTime ? sc.fRushDamageMultiplier : 1f;

		float partyMult = 1 + puzzleStage.GetLeaderScoreBonus();
		float skillMult = 1 + (float)SkillChara.AttackMultiplier;
		if (partyMult < 0 || skillMult < 0)
			partyMult = 0;
		else
			partyMult *= skillMult;

		ulong thisDamage = 0;

		// Normal combos scale by piece count and fever; follow-up combos scale by the shape bonus
		// instead, with no fever factor.
		if (!IsFollowUpCombo)
		{
			float feverDamageMult = puzzleStage.IsFollowUpTime ? sc.fFeverDamageMultiplier : 1;
			ulong standardDamage = (ulong)(baseDamage * comboDamageMult * comboEventMult * sc.fStandardMatchCoefficient * SkillScoreMultiplier * feverDamageMult * rushDamageMult);
			thisDamage = (ulong)((float)standardDamage * partyMult);
		}
		else
		{
			float shapeBonus = GetShapeBonus();
			ulong shapeMatchDamage = (ulong)(baseDamage * shapeBonus * comboEventMult * sc.fFollowUpSizeCoefficient * SkillScoreMultiplier * rushDamageMult);
			thisDamage = (ulong)((float)shapeMatchDamage * partyMult);
		}

		return thisDamage;
	}

	/// <summary>
	/// Same formula as the skill score, but the attack multiplier comes from the first piece that
	/// has chara info, or 0 if none does.
	/// </summary>
	private ulong CalculateStandardScore()
	{
		ScoreConfig sc = ResourceManager.BattleDatabase.GetScoreConfig();
		float attackMultiplier = 0;
		for (int i = 0; i < pieceList.Count; ++i)
		{
			if (pieceList[i] != null && pieceList[i].CharaInfo != null)
			{
				attackMultiplier = pieceList[i].CharaInfo.AttackMultiplier;
				break;
			}
		}
		ulong baseDamage = puzzleStage.AttackDamage;

		int c = pieceList.Count - unScoreableCount + bonusScoreCount;
		c = Mathf.Clamp(c, 0, sc.MatchPieceNumMultiplier.Length - 1);
		float comboDamageMult = sc.fMatchPieceNumMultiplier(c);

		float comboEventMult = puzzleStage.GetCurrentComboBonus();

		float rushDamageMult = puzzleStage.IsRushTime ? sc.fRushDamageMultiplier : 1f;

		float partyMult = 1 + puzzleStage.GetLeaderScoreBonus();
		float skillMult = 1 + (float)attackMultiplier;
		if (partyMult < 0 || skillMult < 0)
			partyMult = 0;
		else
			partyMult *= skillMult;

		ulong thisDamage = 0;

		if (!IsFollowUpCombo)
		{
			float feverDamageMult = puzzleStage.IsFollowUpTime ? sc.fFeverDamageMultiplier : 1;
			ulong standardDamage = (ulong)(baseDamage * comboDamageMult * comboEventMult * sc.fStandardMatchCoefficient * SkillScoreMultiplier * feverDamageMult * rushDamageMult);
			thisDamage = (ulong)((float)standardDamage * partyMult);
		}
		else
		{
			float shapeBonus = GetShapeBonus();
			ulong shapeMatchDamage = (ulong)(baseDamage * shapeBonus * comboEventMult * sc.fFollowUpSizeCoefficient * SkillScoreMultiplier * rushDamageMult);
			thisDamage = (ulong)((float)shapeMatchDamage * partyMult);
		}

		return thisDamage;
	}

	/// <summary>
	/// Coins are earned only in rush time. The chain index is the piece count capped at the table's
	/// last entry; e.g. a table of 10 entries and 12 pieces gives index 9. Each index is also
	/// tallied in the battle result's chain info.
	/// </summary>
	public int CalculateCoins()
	{
		if(!puzzleStage.IsRushTime)
			return 0;
		int coins = 0;
		ScoreConfig sc = ResourceManager.BattleDatabase.GetScoreConfig();
		int len = pieceList.Count;
		if (pieceList.Count >= sc.ChainCoin.Length)
		{
			len = sc.ChainCoin.Length - 1;
		}

		coins += sc.ChainCoin[len];

		bool flg = false;
		List<WebApiManager.ChainInfo> cInfo = puzzleStage.BattleResult.ChainInfo;
		for (int i = 0; i < cInfo.Count; ++i)
		{
			if (cInfo[i].num == len)
			{
				cInfo[i].count++;
				flg = true;
				break;
			}
		}

		if(!flg)
		{
			WebApiManager.ChainInfo ci = new WebApiManager.ChainInfo();
			ci.num = len;
			ci.count = 1;
			cInfo.Add(ci);
		}
		// Follow-up combos add a coin bonus for each recorded shape whose ID matches a configured
		// shape, and tally each shape ID in the battle result.
		if (IsFollowUpCombo)
		{
			PuzzleStage.ComboShapes p;
			List<WebApiManager.ShapeBonusInfo> sInfo = puzzleStage.BattleResult.ShapeInfo;
			if (prevShapeData.shapeList != null)
			{
				for (int i = 0; i < prevShapeData.shapeList.Count; ++i)
				{
					p = prevShapeData.shapeList[i];
					for (int j = 0; j < sc.ShapeCoinBonus.Length; ++j)
					{
						if (p.ShapeID == sc.ShapeCoinBonus[j].ShapeId)
						{
							coins += sc.ShapeCoinBonus[j].Bonus;
						}
					}
					flg = false;
					for (int j = 0; j < sInfo.Count; ++j)
					{
						if (sInfo[j].shape_Id == p.ShapeID)
						{
							sInfo[j].count++;
							flg = true;
							break;
						}
					}
					if(!flg)
					{
						WebApiManager.ShapeBonusInfo t = new WebApiManager.ShapeBonusInfo();
						t.shape_Id = p.ShapeID;
						t.count = 1;
						sInfo.Add(t);
					}
				}
			}
		}

		coins = puzzleStage.ProcessCoinBonus(coins);
		return coins;
	}

	/// <summary>
	/// Takes the piece snapshot if needed, and shows nothing for an empty combo or a zero score.
	/// </summary>
	public void ShowDamage(ulong score, float scale)
	{
		CommitPieceList();
		if (pieceList.Count <= 0 || score <= 0)
			return;

		puzzleStage.ShowScorePopup(score, puzzleStage.BossPortrait.GetDisplayPos(), scale);
	}

	public void ShowDamage(ulong score, Vector3 position, float scale)
	{
		CommitPieceList();
		if (pieceList.Count <= 0 || score <= 0)
			return;

		puzzleStage.ShowScorePopup(score, position, scale);
	}

	public void ShowCoin(int coin, float scale)
	{
		CommitPieceList();
		if (pieceList.Count <= 0 || coin <= 0)
			return;

		// The popup appears at the merge space's piece when there is one, otherwise at the first
		// piece.
		PieceBase piece = pieceList[0];
		if (MergeToSpace != null && MergeToSpace.AssignedPiece != null)
			piece = MergeToSpace.AssignedPiece;

		puzzleStage.ShowCoinPopup(coin, piece.transform.position, scale);
	}

	public void ShowCoin(int coin, Vector3 position, float scale)
	{
		CommitPieceList();
		if (pieceList.Count <= 0 || coin <= 0)
			return;

		puzzleStage.ShowCoinPopup(coin, position, scale);
	}

	/// <summary>
	/// Each distinct shape scores its side length times a multiplier for how often it occurs.
	/// Pieces outside every square score as size 1, with their count as the multiplier index.
	/// Example: 9 pieces with one four-piece square give size-2 × same-size(1) plus size-1 ×
	/// same-size(5).
	/// </summary>
	private float GetShapeBonus()
	{
		ScoreConfig sc = ResourceManager.BattleDatabase.GetScoreConfig();
		float value = 0;

		int remaining = pieceList.Count;

		PuzzleStage.ComboShapes p;
		Dictionary<PuzzleStage.ComboShapes, int> match = new Dictionary<PuzzleStage.ComboShapes, int>();
		for (int i = 0; i < prevShapeData.shapeList.Count; ++i)
		{
			p = prevShapeData.shapeList[i];
			remaining -= p.List.Length;
			if (match.ContainsKey(p))
				match[p]++;
			else
				match.Add(p, 1);
		}

		foreach (PuzzleStage.ComboShapes key in match.Keys)
		{
			int size = (int)Mathf.Sqrt(key.List.Length);
			int count = match[key];
			if (count >= sc.SameSizeMultiplier.Length)
				count = sc.SameSizeMultiplier.Length - 1;

			value += sc.fSizeScoreTable(size) * sc.fSameSizeMultiplier(count);
		}

		if (remaining >= sc.SameSizeMultiplier.Length)
			remaining = sc.SameSizeMultiplier.Length - 1;
		else if (remaining < 0)
			remaining = 0;

		value += sc.fSizeScoreTable(1) * sc.fSameSizeMultiplier(remaining);

		return value;
	}

	/// <summary>
	/// Zeroing blockCount stops the next MergeVisualPieces from returning early on an unchanged
	/// shape signature.
	/// </summary>
	public void ClearMergeData()
	{
		prevShapeData.blockCount = 0;
		MaxStandSize = 1;
	}

	public void MergeVisualPieces()
	{
		if (prevShapeData.shapeList == null)
			prevShapeData.shapeList = new List<PuzzleStage.ComboShapes>();

		// Runs only for an active follow-up combo that still has spaces and whose timer has not
		// expired.
		if (!IsFollowUpCombo || Activate || IsDone)
			return;

		List<HexSpace> tempBlockList = new List<HexSpace>(blockList);
		puzzleStage.OrderList(tempBlockList);
		List<List<HexSpace>> seperatedBlockList = new List<List<HexSpace>>();

		//Split groups of blocks by type.
		for (int i = 0; i < tempBlockList.Count; ++i)
		{
			if (tempBlockList[i].AssignedPiece == null)
				continue;

			bool match = false;
			for (int j = 0; j < seperatedBlockList.Count; ++j)
			{
				// A piece joins the first group whose first piece it can match with; otherwise it
				// starts a new group.
				if (tempBlockList[i].AssignedPiece.CanMatchWith(seperatedBlockList[j][0].AssignedPiece))
				{
					seperatedBlockList[j].Add(tempBlockList[i]);
					match = true;
					break;
				}
			}
			if (!match)
			{
				seperatedBlockList.Add(new List<HexSpace>());
				seperatedBlockList[seperatedBlockList.Count - 1].Add(tempBlockList[i]);
			}
		}

		PuzzleStage.ComboShapes shape = null;

		SShapeData temp = new SShapeData();
		temp.blockCount = 0;
		temp.shapeList = new List<PuzzleStage.ComboShapes>();

		List<HexSpace> tempSubList = new List<HexSpace>();
		List<HexSpace> removeList = new List<HexSpace>();
		//Resolve sub-groups by checking if there are match squares in sub-group.
		for (int i = 0; i < seperatedBlockList.Count; ++i)
		{
			tempSubList = new List<HexSpace>(seperatedBlockList[i]);
			removeList = new List<HexSpace>(seperatedBlockList[i]);
			// Whatever CheckSquareShape leaves in tempSubList is treated as the found square.
			// Those spaces are removed and the search repeats on the rest of the group until no
			// square is found.
			while (puzzleStage.CheckSquareShape(tempSubList, out shape))
			{
				temp.blockCount++;
				temp.totalSize += (float)System.Math.Sqrt(shape.List.Length);
				temp.shapeList.Add(shape);

				for (int j = 0; j < tempSubList.Count; ++j)
				{
					removeList.Remove(tempSubList[j]);
				}

				tempSubList.Clear();
				tempSubList.AddRange(removeList);
			}
		}
		
		// If the square count and total side length match the previous pass, the layout is treated
		// as unchanged and the visuals are left alone.
		if (prevShapeData.blockCount > 0 && temp.blockCount == prevShapeData.blockCount && temp.totalSize == prevShapeData.totalSize)
			return;

		prevShapeData = temp;

		//Reset all sizes to '1'.
		for (int i = 0; i < seperatedBlockList.Count; ++i)
		{
			for (int j = 0; j < seperatedBlockList[i].Count; ++j)
			{
				if (seperatedBlockList[i][j].AssignedPiece == null)
					continue;

				seperatedBlockList[i][j].AssignedPiece.SetSize(1);

				if(!seperatedBlockList[i][j].AssignedPiece.IsVisible)
				{
					seperatedBlockList[i][j].AssignedPiece.StartShow();
				}
			}
		}

		//Resolve sub-groups by checking if there are match squares in sub-group and assign size.
		for (int i = 0; i < seperatedBlockList.Count; ++i)
		{
			tempSubList = new List<HexSpace>(seperatedBlockList[i]);
			removeList = new List<HexSpace>(seperatedBlockList[i]);
			while (puzzleStage.CheckSquareShape(tempSubList, out shape))
			{
				for (int j = 0; j < tempSubList.Count; ++j)
				{
					// The first space of each square shows one piece scaled to the square's side
					// length, e.g. 2 for four spaces; the other pieces in the square are hidden.
					// MaxStandSize keeps the largest side length seen.
					if (j == 0)
					{
						float size = (float)System.Math.Sqrt(shape.List.Length);
						tempSubList[j].AssignedPiece.SetSize(size);

						if (size > MaxStandSize)
							MaxStandSize = size;
					}
					else
						tempSubList[j].AssignedPiece.StartHide();

					removeList.Remove(tempSubList[j]);
				}

				tempSubList.Clear();
				tempSubList.AddRange(removeList);
			}
		}
	}

	#endregion
}
