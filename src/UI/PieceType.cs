/*
 * Holds the gameplay identity of one puzzle piece: a character with its color, a special piece
 * described by PieceTypeData, both at once, or nothing at all (void). Setup must run first because
 * it creates the PieceVisual that every other method drives. SetVoid, SetCharaType and
 * SetPieceType replace that identity, and each stops running coroutines and clears old visual data
 * before the visual is refreshed. Most flags fall back to defaults when PieceData is null, so a
 * plain character piece behaves as an ordinary colored, matchable piece. Special behaviour runs as
 * coroutines picked by the data's constant, match and tap effect ids, and most of them end by
 * calling ParentPiece.SetPanel to turn the piece into something else; while they play,
 * IsPlayingEffect blocks matching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
	public class PieceType : EngineBehaviour
	{
		/// <summary>
		/// Counter for the Durable effect. SetPieceType resets it to 0, TickDurableEff raises it,
		/// and ProcOnSkillEffect jumps it straight to the goal.
		/// </summary>
		int workParamA = 0;
		int workParamB = 0;

		/// <summary>
		/// All three are looked up by id in SetPieceType; TapShape gives the area that
		/// ProcShapeBomb converts.
		/// </summary>
		Shape ConstantShape;
		Shape MatchShape;
		Shape TapShape;
		/// <summary>
		/// Set when the visual prefab instance carries a PieceVisualModel; while it exists, the
		/// flat PieceVisual is hidden in its favour.
		/// </summary>
		PieceVisualModel VisualModel;

		public PieceBase ParentPiece
		{
			get; private set;
		}

		public PieceVisual PieceVisual
		{
			get; private set;
		}

		public PuzzleStage Stage
		{
			get; private set;
		}

		public PieceTypeData PieceData
		{
			get; private set;
		}

		public PuzzleChara Chara
		{
			get; private set;
		}

		public EPanelColor Color
		{
			get; private set;
		}

		/// <summary>
		/// The last non-null character given by SetCharaType or SetPieceType. SetVoid and colorless
		/// data leave it untouched, so effects can later restore the piece to this character.
		/// </summary>
		public PuzzleChara LastValidChara
		{
			get; private set;
		}

		/// <summary>
		/// Example: a colored special piece whose Chara is null still matches as LastValidChara; a
		/// piece whose data has HasColor false and no Chara returns null.
		/// </summary>
		public PuzzleChara MatchChara
		{
			get
			{
				if (Chara != null)
					return Chara;

				// no character on the tile, but is still holding a color
				if (HasColor == true)
					return LastValidChara;

				// void
				return null;
			}
		}

		/// <summary>
		/// Chara is compared by reference, so IsSameAs(null, null) is true for a void piece.
		/// </summary>
		public bool IsSameAs( PuzzleChara chara, PieceTypeData data )
		{
			// Both the character and the data must be the same.
			if (Chara != chara) return false;
			if (PieceData == data) return true;

			return false;
		}

		/// <summary>
		/// Checks run in order: playing effects or pieces that cannot match at all refuse first,
		/// then the shared-character rule, then the data-driven rules, which need PieceData on both
		/// sides.
		/// </summary>
		public bool CanMatchWith( PieceType piece )
		{
			if (IsPlayingEffect == true || piece.IsPlayingEffect == true)
				return false;

			if (CantMatch == true || piece.CantMatch == true)
				return false;

			// same character
			if (CanMatchNormal && piece.CanMatchNormal &&
			    MatchChara != null && MatchChara == piece.MatchChara)
				return true;
			
			// one piece wants to match with the other
			if (PieceData == null || piece.PieceData == null)
				return false;

			// Only this piece's MatchesWithSelf flag is read here, so the self-match rule can give
			// different answers depending on which piece calls it.
			if (MatchesWithSelf == true &&
			    PieceData.PieceTypeId == piece.PieceData.PieceTypeId)
				return true;

			// One-way links are enough: if either piece names the other's PieceTypeId as
			// matchable, the pair matches.
			if (PieceData.MatchablePieceId == piece.PieceData.PieceTypeId ||
			    piece.PieceData.MatchablePieceId == PieceData.PieceTypeId)
				return true;

			return false;
		}

		public PieceVisualData VisualData
		{
			get; private set;
		}

		/// <summary>
		/// Effects started by PlayPieceEraseEffect; ClearVisualData destroys only those reporting
		/// IsComplete and keeps the rest.
		/// </summary>
		List<OneShotEffect> eraseEffects = new List<OneShotEffect>();

		/// <summary>
		/// LastValidChara is not considered, so a void piece may still remember a character.
		/// </summary>
		public bool IsVoid
		{
			get
			{
				return (Chara == null && Color == EPanelColor.None && PieceData == null);
			}
		}

		public bool IsStandardType
		{
			get
			{
				// Relies on Fire through Black being a contiguous range in EPanelColor; None and
				// any value outside that range are not standard.
				return (Color >= EPanelColor.Fire && Color <= EPanelColor.Black &&
				        (PieceData == null || PieceData.PieceCategory == EPieceCategory.Normal));
			}
		}

		public bool CantMatch
		{
			get
			{
				// With null data, CanMatchNormal and MatchesWithSelf both default to true, so a
				// plain character piece is never CantMatch.
				return (CanMatchNormal == false && MatchesWithSelf == false && MatchablePieceId == 0);
			}
		}

		public bool IsElementalType
		{
			get
			{
				return IsElemental( PieceData );
			}
		}

		public bool IsEnemyType
		{
			get
			{
				return IsEnemy( PieceData );
			}
		}

		public bool IsBuffType
		{
			get
			{
				return IsBuff( PieceData );
			}
		}

		public bool IsDeBuffType
		{
			get
			{
				return IsDeBuff( PieceData );
			}
		}

		public bool IsBombType
		{
			get
			{
				return IsBomb( PieceData );
			}
		}

		public bool IsBlankType
		{
			get
			{
				return IsBlank( PieceData );
			}
		}

		/// <summary>
		/// These static helpers return false for null data, so they can be called on void or plain
		/// character pieces.
		/// </summary>
		public static bool IsElemental( PieceTypeData data )
		{
			return (data == null ? false : data.PieceCategory == EPieceCategory.Elemental);
		}

		public static bool IsEnemy( PieceTypeData data )
		{
			return (data == null ? false : data.PieceCategory == EPieceCategory.Enemy);
		}

		public static bool IsBuff( PieceTypeData data )
		{
			return (data == null ? false : data.PieceCategory == EPieceCategory.Buff);
		}

		public static bool IsDeBuff( PieceTypeData data )
		{
			return (data == null ? false : data.PieceCategory == EPieceCategory.DeBuff);
		}

		public static bool IsBomb( PieceTypeData data )
		{
			return (data == null ? false : data.PieceCategory == EPieceCategory.Bomb);
		}

		public static bool IsBlank( PieceTypeData data )
		{
			return (data == null ? false : data.PieceCategory == EPieceCategory.Blank);
		}

		public int MatchablePieceId
		{
			get
			{
				return (PieceData == null ? 0 : PieceData.MatchablePieceId);
			}
		}

		/// <summary>
		/// With null data, the flags describing normal behaviour default to true; BlocksGravity is
		/// the one that defaults to false.
		/// </summary>
		public bool CanMatchNormal
		{
			get
			{
				return (PieceData == null ? true : PieceData.CanMatchNormal);
			}
		}

		public bool HasColor
		{
			get
			{
				return (PieceData == null ? true : PieceData.HasColor);
			}
		}

		public bool CanDrag
		{
			get
			{
				return (PieceData == null ? true : PieceData.CanDrag);
			}
		}

		public bool HasGravity
		{
			get
			{
				return (PieceData == null ? true : PieceData.HasGravity);
			}
		}

		public bool BlocksGravity
		{
			get
			{
				return (PieceData == null ? false : PieceData.BlocksGravity);
			}
		}

		public bool MatchesWithSelf
		{
			get
			{
				return (PieceData == null ? true : PieceData.MatchesWithSelf);
			}
		}

		public bool CanOverride
		{
			get
			{
				return (PieceData == null ? true : PieceData.CanOverride);
			}
		}

		public bool DeletableByBomb
		{
			get
			{
				return (PieceData == null ? true : PieceData.DeletableByBomb);
			}
		}

		public bool ScoreOnNormalErase
		{
			get
			{
				return (PieceData == null ? true : PieceData.ScoreOnNormalErase);
			}
		}

		public bool ScoreOnSkillErase
		{
			get
			{
				return (PieceData == null ? true : PieceData.ScoreOnSkillErase);
			}
		}

		/// <summary>
		/// Data values are divided by 100, so a stored 250 becomes 2.5. The same value is read as
		/// seconds by the timer effects and as a count by the Durable and MatchNum effects.
		/// </summary>
		public float ConstantParamA
		{
			get
			{
				return (PieceData == null ? 0.0f : PieceData.ConstantParamA/100.0f);
			}
		}

		public float ConstantParamB
		{
			get
			{
				return (PieceData == null ? 0.0f : PieceData.ConstantParamB/100.0f);
			}
		}

		public float MatchParamA
		{
			get
			{
				return (PieceData == null ? 0.0f : PieceData.MatchParamA/100.0f);
			}
		}

		public float MatchParamB
		{
			get
			{
				return (PieceData == null ? 0.0f : PieceData.MatchParamB/100.0f);
			}
		}

		public float TapParamA
		{
			get
			{
				return (PieceData == null ? 0.0f : PieceData.TapParamA/100.0f);
			}
		}

		public float TapParamB
		{
			get
			{
				return (PieceData == null ? 0.0f : PieceData.TapParamB/100.0f);
			}
		}

		List<PieceBase> workList = new List<PieceBase>();
		/// <summary>
		/// Seconds between a bubble bomb's change effect and the panel reset; ProcBubbleBomb also
		/// adds it to the auto-attack wait.
		/// </summary>
		float bubbleChangeDelay = 0.30f;

		public bool IsPlayingEffect
		{
			get; private set;
		}

		/// <summary>
		/// Lets outside code block this piece from matching while it animates.
		/// </summary>
		public void SetPlayingEffect( bool set )
		{
			IsPlayingEffect = set;
		}

		public bool HasPieceEraseEffect
		{
			get
			{
				return (VisualData == null ? false : VisualData.EraseEffect != null);
			}
		}

		/// <summary>
		/// The effect is parented under EffectRoot, and its position is locked to this piece's
		/// current world x and y, keeping the effect's own z, so it stays put if the piece moves.
		/// It is kept in eraseEffects so ClearVisualData can destroy it once complete.
		/// </summary>
		public OneShotEffect PlayPieceEraseEffect()
		{
			if (HasPieceEraseEffect == false)
				return null;

			GameObject obj = InstantiatePrefab( VisualData.EraseEffect, ParentPiece.EffectRoot,
				false );
			OneShotEffect shotEffect = obj.GetComponent<OneShotEffect>();
			shotEffect.transform.localPosition = Vector3.zero;
			shotEffect.SetLockPos( true, new Vector3(this.transform.position.x,
				this.transform.position.y, shotEffect.transform.position.z) );
			shotEffect.PlayEffect();
			eraseEffects.Add( shotEffect );
			return shotEffect;
		}

		/// <summary>
		/// Must run before any other method, since all of them use PieceVisual. SetAsFirstSibling
		/// puts the visual first among PieceRoot's children.
		/// </summary>
		public void Setup( PuzzleStage stage, PieceBase parent )
		{
			Stage = stage;
			ParentPiece = parent;

			GameObject obj = InstantiatePrefab( ParentPiece.PiecePrefab,
			                                    ParentPiece.PieceRoot, false );
			PieceVisual = obj.GetComponent<PieceVisual>();
			PieceVisual.SetParent( ParentPiece );
			PieceVisual.transform.SetAsFirstSibling();
		}

		/// <summary>
		/// LastValidChara survives, so a later SetPieceType with a colored type can restore the
		/// character.
		/// </summary>
		public void SetVoid()
		{
			StopAllCoroutines();
			ClearVisualData();

			Chara = null;
			Color = EPanelColor.None;
			PieceData = null;
			IsPlayingEffect = false;

			PieceVisual.SetPieceType( this );
		}

		/// <summary>
		/// Records chara as LastValidChara as well, and turns off any cover texture left by a
		/// special piece.
		/// </summary>
		public void SetCharaType( PuzzleChara chara )
		{
			StopAllCoroutines();
			ClearVisualData();

			Chara = chara;
			Color = Chara.ColorType;
			LastValidChara = chara;

			PieceVisual.SetPieceType( this );
			PieceVisual.SetPieceVisible( true );
			PieceVisual.SetCoverTexture( null );

			IsPlayingEffect = false;
			PieceData = null;
		}

		public void SetModelVisible( bool set )
		{
			PieceVisual.SetModelVisible( set );
		}

		public void PlayFold( Vector3 diff, float foldTime )
		{
			PieceVisual.PlayFold( diff, foldTime );
		}

		public bool IsSkillEffectPlaying
		{
			get
			{
				return PieceVisual.IsSkillEffectPlaying;
			}
		}

		public void PlaySkillEraseEffect( GameObject prefab )
		{
			PieceVisual.PlaySkillEraseEffect( prefab );
		}

		public bool IsEraseEffectPlaying
		{
			get
			{
				return PieceVisual.IsEraseEffectPlaying;
			}
		}

		public void PlayEraseEffect()
		{
			PieceVisual.PlayEraseEffect();
		}

		public bool IsChangeEffectPlaying
		{
			get
			{
				return PieceVisual.IsChangeEffectPlaying;
			}
		}

		public void PlayChangeEffect( float speed = 1.0f )
		{
			PieceVisual.PlayChangeEffect( speed );
		}

		public bool IsRemoveEffectPlaying
		{
			get
			{
				return PieceVisual.IsRemoveEffectPlaying;
			}
		}

		public void PlayRemoveEffect()
		{
			PieceVisual.PlayRemoveEffect();
		}

		public void HideEffects()
		{
			PieceVisual.HideEffects();
		}

		public void SetDisabled( bool set )
		{
			PieceVisual.SetDisabled( set );
		}

		public void SetPieceScale( float scale )
		{
			PieceVisual.transform.localScale = Vector3.one * scale;
		}

		public void ShowFrame( bool set )
		{
			PieceVisual.ShowFrame( set );
		}

		/// <summary>
		/// With a model present, showing the stand brings back the flat visual and hides the model,
		/// and hiding it reverses both.
		/// </summary>
		public void ShowStand( bool set )
		{
			if (VisualModel != null)
			{
				PieceVisual.SetPieceVisible(set);

				VisualModel.gameObject.SetActive( set == false );
			}

			PieceVisual.ShowStand( set );
		}

		public void ShowPulse( bool set )
		{
			PieceVisual.ShowPulse( set );
		}

		public void ShowHint( bool set )
		{
			PieceVisual.ShowHint( set );
		}

		/// <summary>
		/// The visual is offset by half the scaled base size right and down. Example: BasePieceSize
		/// 100 and size 1.2 give half 50 and a position of (60, -60, -BaseCanvasPriority).
		/// </summary>
		public void SetPanelSize( float size )
		{
			Vector3 scale = new Vector3( size, size, size );
			float half = ParentPiece.BasePieceSize * 0.5f;

			Vector3 pos = new Vector3( half*size, -half*size,
				-ParentPiece.BaseCanvasPriority );
			PieceVisual.SetScaleAndPos( pos, scale );
		}

		/// <summary>
		/// data must be non-null, since its shape ids and other fields are read directly. Effect
		/// state and the Durable counters are reset before anything else.
		/// </summary>
		public void SetPieceType( PieceTypeData data, PuzzleChara chara )
		{
			StopAllCoroutines();
			workList.Clear();
			IsPlayingEffect = false;
			workParamA = 0;
			workParamB = 0;

			// if not a special tile, use last's color
			PieceData = data;
			// Colored types adopt a given chara. With no chara they keep the current Chara, or
			// fall back to LastValidChara when Chara is null. With neither, Chara and Color stay
			// as they were. Colorless types drop Chara but keep Color.
			if (HasColor == true)
			{
				if (chara != null)
				{
					Chara = chara;
					Color = chara.ColorType;

					LastValidChara = Chara;
				}
				else if (LastValidChara != null)
				{
					if (Chara == null)
						Chara = LastValidChara;

					// Color comes from Chara, which may be the existing character rather than
					// LastValidChara.
					Color = Chara.ColorType;
				}
			}
			else
			{
				Chara = null;
			}

			// setup the shape
			ShapeDatabase database = ResourceManager.ShapeDatabase;
			ConstantShape = database.GetShape( PieceData.ConstantShapeId );
			MatchShape = database.GetShape( PieceData.MatchShapeId );
			TapShape = database.GetShape( PieceData.TapShapeId );

			ClearVisualData();
			PieceVisual.SetPieceVisible( true );
			PieceVisual.SetPieceType( this );

			if (PieceData.MatchEffectId == EPieceEffectType.ScoreBoost)
				CriAudioManager.Instance.PlaySound( SoundId.SE_0920_PiecePowerUp );

			// check tutorial
			if (ResourceManager.TextDatabase.HasCommonText(PieceData.HelpTextKey) == true)
			{
				// The tutorial shows until the piece's help save key holds 1; this code only reads
				// that flag.
				if (PlayerPrefs.HasKey(PieceData.HelpSaveKey) == false ||
				    PlayerPrefs.GetInt(PieceData.HelpSaveKey) != 1)
				{
					Stage.ShowPopupTutorial( PieceData );
				}
			}

			// start visual data
			if (string.IsNullOrEmpty(PieceData.VisualPrefab) == true)
			{
				// Without a visual prefab, VisualData stays null after ClearVisualData, and only
				// the constant effect is started.
				StartConstantEffRoutine();
				return;
			}

			GameObject prefab = ResourceManager.LoadAsset<GameObject>(
				PieceData.VisualPrefab);
			GameObject instance = InstantiatePrefab( prefab, PieceVisual.gameObject );
			VisualData = instance.GetComponent<PieceVisualData>();

			// Boss flags replace the data's chara texture with the matching icon from the stage's
			// boss portrait.
			if (VisualData.UseBoss1Tex == true)
			{
				VisualData.CharaTexture = Stage.BossPortrait.BossIcon1;
			}
			else if (VisualData.UseBoss2Tex == true)
			{
				VisualData.CharaTexture = Stage.BossPortrait.BossIcon2;
			}

			if (VisualData.OverlayTexture != null)
			{
				PieceVisual.SetCoverTexture( VisualData.OverlayTexture );
			}

			if (VisualData.CharaTexture != null)
			{
				PieceVisual.SetCharaTexture( VisualData.CharaTexture );
				PieceVisual.SetCharaIconsVisible( true );
			}

			if (VisualData.BaseTexture != null)
			{
				PieceVisual.SetBGTexture( VisualData.BaseTexture );
			}

			// The model lives on the same prefab instance and shows LastValidChara, so it still
			// shows the character when Chara was cleared for a colorless type.
			VisualModel = instance.GetComponent<PieceVisualModel>();
			if (VisualModel != null)
			{
				VisualModel.SetParent( ParentPiece );
				VisualModel.SetCharaType( LastValidChara );
				PieceVisual.SetPieceVisible(false);
			}

			StartConstantEffRoutine();
		}

		void ClearVisualData()
		{
			PieceVisual.SetCoverTexture(null);

			// The loop walks backwards so RemoveAt does not skip the next entry.
			for (int i = eraseEffects.Count-1; i >= 0; --i)
			{
				if (eraseEffects[i].IsComplete == true)
				{
					GameObject.DestroyObject( eraseEffects[i].gameObject );
					eraseEffects.RemoveAt( i );
				}
			}

			// The visual prefab's instance goes with its components, the model's included.
			if (VisualData != null)
			{
				GameObject.DestroyImmediate( VisualData.gameObject );
				VisualData = null;
			}

			if (VisualModel != null)
			{
				VisualModel.gameObject.SetActive( false );
				GameObject.DestroyImmediate( VisualModel.gameObject );
				VisualModel = null;
			}
		}

		/// <summary>
		/// True only for pieces with the Durable constant effect.
		/// </summary>
		public bool HasTransfrom
		{
			get
			{
				if (PieceData == null)
					return false;

				switch (PieceData.ConstantEffectId)
				{
					case EPieceEffectType.Durable:
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Called when a skill catches this piece.
		/// </summary>
		public void ProcOnSkillEffect()
		{
			// do something if piece gets caught in skills

			if (PieceData == null)
				return;

			switch (PieceData.ConstantEffectId)
			{
				case EPieceEffectType.Durable:
					// Jumping the counter to the goal ends TickDurableEff's loop on its next
					// check. Example: ConstantParamA 3.0 gives workParamA 3, and the piece
					// transforms.
					workParamA = (int)ConstantParamA;
					break;
			}

			switch (PieceData.MatchEffectId)
			{
				case EPieceEffectType.ScoreBoost:
					{
						// Looks up the combo assigned to this piece's current space, so the boost
						// applies as if the piece had been matched.
						ComboData combo = Stage.GetAssignedCombo( ParentPiece.AssignedSpace );
						ProcScoreBoost( combo );
					}
					break;
			}
		}

		/// <summary>
		/// Starts at most one coroutine, chosen by ConstantEffectId. SetPieceType calls it last,
		/// after StopAllCoroutines has cleared the old one.
		/// </summary>
		public void StartConstantEffRoutine()
		{
			if (PieceData == null)
				return;

			switch (PieceData.ConstantEffectId)
			{
				case EPieceEffectType.Durable:
					StartCoroutine( TickDurableEff() );
					break;

				case EPieceEffectType.DeleteTimer:
					StartCoroutine( TickDeleteTimerEff() );
					break;

				case EPieceEffectType.ChangeTimer:
					StartCoroutine( TickChangeTimerEff() );
					break;

				case EPieceEffectType.MatchNum:
					StartCoroutine( TickMatchNumEff() );
					break;
			}
		}

		public void TickConstantEff()
		{
			if (PieceData == null)
				return;

			switch (PieceData.ConstantEffectId)
			{
				case EPieceEffectType.Durable:
					break;

				case EPieceEffectType.DeleteTimer:
					break;

				case EPieceEffectType.ChangeTimer:
					break;

				case EPieceEffectType.MatchNum:
					break;
			}
		}

		/// <summary>
		/// Each frame the piece counts pulsing combos beside it until the count reaches
		/// ConstantParamA, then turns into the standard bomb piece. Example: with 3.0, three
		/// neighbour spaces caught in pulsing combos that do not contain this piece trigger the
		/// change. One combo touching two neighbours adds 2.
		/// </summary>
		IEnumerator TickDurableEff()
		{
			List<HexSpace> adjacentSpaces = new List<HexSpace>();
			HexSpace currentSpace = null;
			List<HexSpace> checkedSpaces = new List<HexSpace>();
			List<ComboData> combos = new List<ComboData>();

			while (workParamA < ConstantParamA)
			{
				yield return null;

				// A moving piece is not near its space, so counting waits until it settles.
				if (ParentPiece.AssignedSpace != null &&
				    ParentPiece.AssignedSpace.IsPieceNearSpace() == false)
				{
					// if in motion, don't do anything
					continue;
				}

				// The four neighbours, at offsets of one step along x and y, are rebuilt only when
				// the assigned space changes. Off-board neighbours come back null and are dropped.
				if (currentSpace != ParentPiece.AssignedSpace)
				{
					if (ParentPiece.AssignedSpace != null)
					{
						adjacentSpaces.Clear();
						adjacentSpaces.Add( Stage.GetSpaceAt(ParentPiece.AssignedSpace.Position + new Vector2(-1.0f, 0.0f)) );
						adjacentSpaces.Add( Stage.GetSpaceAt(ParentPiece.AssignedSpace.Position + new Vector2( 1.0f, 0.0f)) );
						adjacentSpaces.Add( Stage.GetSpaceAt(ParentPiece.AssignedSpace.Position + new Vector2( 0.0f,-1.0f)) );
						adjacentSpaces.Add( Stage.GetSpaceAt(ParentPiece.AssignedSpace.Position + new Vector2( 0.0f, 1.0f)) );

						for (int i = adjacentSpaces.Count-1; i >= 0; --i)
						{
							if (adjacentSpaces[i] == null)
								adjacentSpaces.RemoveAt( i );
						}
					}

					currentSpace = ParentPiece.AssignedSpace;
				}

				if (currentSpace == null)
					continue;

				Stage.GetAllActiveCombos( combos );
				for (int i = 0; i < combos.Count; ++i)
				{
					// dont count if in same combo
					if (combos[i].IsPulsing == false ||
					    combos[i].ContainsBlock(ParentPiece.AssignedSpace) == true)
						continue;

					for (int j = 0; j < adjacentSpaces.Count; ++j)
					{
						if (combos[i].ContainsBlock(adjacentSpaces[j]) == true)
						{
							// checkedSpaces keeps one neighbour from scoring again on every frame
							// while it stays in a combo. It is removed once no pulsing combo holds
							// it, so a later combo on the same space counts again.
							if (checkedSpaces.Contains(adjacentSpaces[j]) == false)
							{
								checkedSpaces.Add( adjacentSpaces[j] );
								++workParamA;
							}
						}
					}
				}
				checkedSpaces.RemoveAll( space => combos.Exists( combo => combo.IsPulsing && combo.ContainsBlock(space) ) == false );
			}

			// IsPlayingEffect stays true during the 0.8 s change animation, so the piece cannot
			// match before it becomes a bomb.
			IsPlayingEffect = true;
			PlayChangeEffect();

			if (HasPieceEraseEffect == true)
				PlayPieceEraseEffect();

			yield return new WaitForSeconds( 0.8f );

			// The replacement is the bomb piece named in global settings, keeping LastValidChara
			// as its character.
			int bombId = ResourceManager.GlobalDatabase.GetGlobalSettings().StandardBombPieceId;
			PieceTypeData data = ResourceManager.CharacterDatabase.GetPiece( bombId );
			IsPlayingEffect = false;
			CriAudioManager.Instance.PlaySound( SoundId.SE_0870_Recovery );
			ParentPiece.SetPanel( LastValidChara, data );
		}

		/// <summary>
		/// Waits ConstantParamA seconds through Stage.WaitForGameTime, plays the remove effect,
		/// then empties the panel. Example: a stored 500 gives a 5 s wait.
		/// </summary>
		IEnumerator TickDeleteTimerEff()
		{
			float timer = ConstantParamA;
			yield return StartCoroutine( Stage.WaitForGameTime(timer) );

			IsPlayingEffect = true;
			PlayRemoveEffect();
			yield return new WaitForSeconds( 0.2f );
			IsPlayingEffect = false;
			ParentPiece.SetPanel( null, null );

			// A 0.1 s spawn delay is requested only when none is already queued.
			if (Stage.IsQueuedSpawnDelay == false)
				Stage.SetSpawnDelay( 0.1f );
		}

		/// <summary>
		/// After the wait, the piece reverts to a plain LastValidChara piece.
		/// </summary>
		IEnumerator TickChangeTimerEff()
		{
			float timer = ConstantParamA;
			yield return StartCoroutine( Stage.WaitForGameTime(timer) );

			IsPlayingEffect = true;
			PlayChangeEffect();
			yield return new WaitForSeconds( 0.8f );
			IsPlayingEffect = false;
			ParentPiece.SetPanel( LastValidChara, null );
		}

		/// <summary>
		/// Polls each frame until the connected same group containing this piece has at least
		/// ConstantParamA members, all settled on their spaces. Then every piece in the group is
		/// removed and the routine ends. Example: with 4.0, a group of three keeps waiting and a
		/// group of four clears.
		/// </summary>
		IEnumerator TickMatchNumEff()
		{
			while (true)
			{
				yield return null;

				List<HexSpace> matchList = Stage.GetConnectedSameHexList(
				                                 ParentPiece.AssignedSpace );
				if (matchList.Count < ConstantParamA)
					continue;

				bool abort = false;
				for (int i = 0; i < matchList.Count; ++i)
				{
					if (matchList[i].IsPieceNearSpace() == false)
					{
						abort = true;
						break;
					}
				}
				if (abort == true)
					continue;

				List<PieceBase> pieces = new List<PieceBase>();
				Stage.HexToPieceList( pieces, matchList );
				for (int i = 0; i < pieces.Count; ++i)
				{
					pieces[i].PieceType.PlayMatchNumEff();
				}

				break;
			}

			yield return null;
		}

		public void PlayMatchNumEff()
		{
			StartCoroutine( PlayMatchNum() );
		}

		/// <summary>
		/// Matches TickDeleteTimerEff's removal but adds the recovery sound.
		/// </summary>
		IEnumerator PlayMatchNum()
		{
			IsPlayingEffect = true;
			PlayRemoveEffect();
			yield return new WaitForSeconds( 0.2f );
			IsPlayingEffect = false;

			CriAudioManager.Instance.PlaySound( SoundId.SE_0870_Recovery );
			ParentPiece.SetPanel( null, null );

			if (Stage.IsQueuedSpawnDelay == false)
				Stage.SetSpawnDelay( 0.1f );
		}

		public void ProcMatchEff( ComboData data )
		{
			if (PieceData == null)
				return;

			switch (PieceData.MatchEffectId)
			{
				case EPieceEffectType.ScoreBoost:
					ProcScoreBoost( data );
					break;
			}
		}

		/// <summary>
		/// MatchParamB is used twice, truncated as the bonus score count and whole as the gauge
		/// amount. Example: a stored 300 gives 3 bonus counts and 3.0 gauge. The piece then reverts
		/// to a plain character piece.
		/// </summary>
		void ProcScoreBoost( ComboData data )
		{
			data.AddBonusScoreCount( (int)MatchParamB );
			Stage.AddAllSkillGauge( LastValidChara, MatchParamB );

			ParentPiece.SetPanel( LastValidChara, null );
		}

		/// <summary>
		/// Each handled tap effect also hides the stage hint; the coroutines ignore a tap while an
		/// effect is already playing.
		/// </summary>
		public void ProcTapEff()
		{
			if (PieceData == null)
				return;

			switch (PieceData.TapEffectId)
			{
				case EPieceEffectType.ShapeBomb:
					StartCoroutine( ProcShapeBomb() );
					Stage.HideHint( true );
					break;

				case EPieceEffectType.PieceReturn:
					StartCoroutine( ProcPieceReturn() );
					Stage.HideHint( true );
					break;

				case EPieceEffectType.BubbleBomb:
					StartCoroutine( ProcBubbleBomb() );
					Stage.HideHint( true );
					break;
			}
		}

		/// <summary>
		/// Lists the same ids ProcTapEff handles, so the two switches have to change together.
		/// </summary>
		public bool HasTapEffect()
		{
			if (PieceData == null)
				return false;

			switch (PieceData.TapEffectId)
			{
				case EPieceEffectType.ShapeBomb:
				case EPieceEffectType.PieceReturn:
				case EPieceEffectType.BubbleBomb:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Opens the bomb, waits 0.7 s, then turns every usable space in TapShape around this piece
		/// into a plain LastValidChara piece marked as a bomb nullifier, and asks the stage to
		/// register combos.
		/// </summary>
		IEnumerator ProcShapeBomb()
		{
			if (IsPlayingEffect == true)
				yield break;

			PieceBase centerPiece = PieceVisual.ParentPiece;
			HexSpace centerSpace = centerPiece.AssignedSpace;

			CriAudioManager.Instance.PlaySound( SoundId.SE_0860_Bomb );
			IsPlayingEffect = true;
			if (VisualModel != null)
				VisualModel.PlayOpen();
			Stage.AddBombPopCount();

			yield return null;
			// The canvas priority is raised by 100 after one frame, before the open wait.
			centerPiece.SetCanvasPriority( centerPiece.BaseCanvasPriority + 100 );
			yield return new WaitForSeconds( 0.7f );

			CriAudioManager.Instance.PlaySound( SoundId.SE_0890_PieceAppear );

			List<HexSpace> bombList = Stage.GetBestShapeList( centerSpace, TapShape );
			// The loop runs backwards for safe removal. Pieces that bombs cannot delete are
			// dropped, but never the center. Outside follow-up time, pieces already in a combo are
			// dropped too. Empty spaces stay and are filled in the next loop.
			for (int i = bombList.Count-1; i >= 0; --i)
			{
				if (bombList[i].AssignedPiece == null)
					continue;

				PieceBase piece = bombList[i].AssignedPiece;
				if (piece.PieceType.DeletableByBomb == false && piece != centerPiece)
				{
					bombList.RemoveAt( i );
				}
				else if (Stage.IsFollowUpTime == false &&
				         Stage.IsInComboList(bombList[i].AssignedPiece) == true)
				{
					bombList.RemoveAt( i );
				}
			}

			for (int i = 0; i < bombList.Count; ++i)
			{
				PieceBase piece = bombList[i].AssignedPiece;
				// An empty space in the shape is filled from the free-piece pool. If the pool
				// returns null, the space stays empty.
				if (piece == null)
				{
					piece = Stage.GetFreePiece();
					if (piece != null)
					{
						bombList[i].SetPiece( piece, true, true );
						piece.StartShow();
					}
					else
						continue;
				}

				// An unfinished follow-up combo on the space is cancelled before its piece is
				// converted.
				if (Stage.IsInFollowUpCombo(bombList[i]) == true)
				{
					ComboData combo = Stage.GetAssignedCombo( bombList[i] );
					if (combo != null && combo.IsDone == false)
						combo.CancelCombo();
				}

				piece.SetPanel( LastValidChara, null );
				piece.SetToBombNullifier( true );
			}

			IsPlayingEffect = false;
			Stage.RegisterCombos();
		}

		/// <summary>
		/// Plays the change effect for 0.8 s, then reverts to a plain LastValidChara piece.
		/// </summary>
		IEnumerator ProcPieceReturn()
		{
			if (IsPlayingEffect == true)
				yield break;

			IsPlayingEffect = true;
			PlayChangeEffect();
			yield return new WaitForSeconds( 0.8f );
			IsPlayingEffect = false;
			ParentPiece.SetPanel( LastValidChara, null );
		}

		/// <summary>
		/// Expects a piece on every connected space. Each piece's change is staggered by 0.075 s
		/// per index. Example: four spaces start at 0, 0.075, 0.15 and 0.225 s, and the auto-attack
		/// wait is 4 × 0.075 + 0.3 = 0.6 s.
		/// </summary>
		IEnumerator ProcBubbleBomb()
		{
			if (IsPlayingEffect == true)
				yield break;

			CriAudioManager.Instance.PlaySound( SoundId.SE_0860_Bomb );
			IsPlayingEffect = true;

			List<HexSpace> connectedSpaces = Stage.GetConnectedSameHexList(
			                                         ParentPiece.AssignedSpace );
			for (int i = 0; i < connectedSpaces.Count; ++i)
			{
				connectedSpaces[i].AssignedPiece.PieceType.PlayBubbleBombEffect(i*0.075f);
			}

			// change
			float waitTimer = connectedSpaces.Count*0.075f + bubbleChangeDelay;
			Stage.WaitAutoAttack( waitTimer );

			IsPlayingEffect = false;
		}

		public void PlayBubbleBombEffect( float delay )
		{
			StartCoroutine( PlayBubbleBomb(delay) );
		}

		/// <summary>
		/// The piece is marked as playing for its whole delay and change, then reverts to a plain
		/// LastValidChara piece.
		/// </summary>
		IEnumerator PlayBubbleBomb( float delay )
		{
			IsPlayingEffect = true;
			yield return new WaitForSeconds( delay );
			PlayChangeEffect();
			yield return new WaitForSeconds( bubbleChangeDelay );
			IsPlayingEffect = false;
			ParentPiece.SetPanel( LastValidChara, null );
		}
	}
}
