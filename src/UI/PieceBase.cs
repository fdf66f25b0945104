/*
 * Drives one board piece: it adds a PieceType component in Awake and forwards most queries and
 * effects to it, while handling visibility scaling, canvas sorting, timers and the pop sequence
 * itself. A pop starts when a pulse countdown runs out in Update. If the piece has a fold target
 * other than its own space, it first plays a fold, and when that animation finishes it pops again
 * without a target. That final pass reports counts and skill gauge to the PuzzleStage, plays an
 * erase effect, and then becomes a reserved bomb, keeps its panel, or hides.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class PieceBase : EngineBehaviour
	{
		private enum EState
		{
			NotVisible,
			Visible
		}

		public GameObject PiecePrefab;
		public GameObject PieceRoot;
		public GameObject EffectRoot;

		public Canvas SelfCanvas;
		public CanvasGroup CanvasGroup;
		public int BaseCanvasPriority;

		public RectTransform Transform;

        public Sprite[] PanelBaseSprites;
		public Sprite[] PanelBaseSprites2;
		public Sprite[] PanelFollowUpSprites;
		public Sprite[] PanelFollowUpSprites2;

		private float targetImageScale = 1;
		private float baseSize;
		/// <summary>
		/// Game-time countdown to the next pop. While it is above 0, CanSelect is false.
		/// </summary>
		private float pulseHideDelay;

		[Header("全体が折り畳むまでの固定時間")]
		public float TotalFoldTime;
		[Header("一個が折り畳むまでの最小時間")]
		public float MinFoldTime;
		[Header("折り畳み最後の爆発が出るまでのディレイ")]
		public float FoldEffectDelayOffset;
		[Header("オーバー切るの折りたたみ時間倍率")]
		public float OverKillFoldTimeMult;
		[Header("追い討ち消去速度(個々）")]
		public float FollowUpPopTime;
		[Header("追い討ち消去間ディレイ")]
		public float FollowUpPopDelay;
		/// <summary>
		/// Set to FoldTime when a fold starts and zeroed when it ends. Update only checks that it
		/// is positive, so a fold lasts until the fold animation reports done.
		/// </summary>
		private float foldTimer;

		[Header("追い討ち時のスキルゲージ追加量")]
		public float FollowUpMatchSkillAdd;

		private EState state;

		private float imageScale;

		private PuzzleStage stage;

		public PieceType PieceType { get; private set; }

		public bool CanMatchWith(PieceBase piece)
		{
			return PieceType.CanMatchWith(piece.PieceType);
		}

		public bool IsVoid { get { return PieceType.IsVoid; } }

		public bool IsStandardType { get { return PieceType.IsStandardType; } }

		public bool CantMatch { get { return PieceType.CantMatch; } }

		public bool IsElementalType { get { return PieceType.IsElementalType; } }

		public bool IsEnemyType { get { return PieceType.IsEnemyType; } }

		public bool IsBuffType { get { return PieceType.IsBuffType; } }

		public bool IsDeBuffType { get { return PieceType.IsDeBuffType; } }

		public bool IsBombType { get { return PieceType.IsBombType; } }

		public bool IsBlankType { get { return PieceType.IsBlankType; } }

		public bool IsPlayingPieceEffect { get { return PieceType.IsPlayingEffect; } }

		public bool IsSkillPiece { get; private set; }
		public void SetSkillPiece(bool set) { IsSkillPiece = set; }

		public EPanelColor ColorType { get { return PieceType.Color; } }

		public PuzzleChara CharaInfo { get { return PieceType.Chara; } }

		public bool BombNullifier { get; private set; }
		public void SetToBombNullifier(bool set) { BombNullifier = set; }

		public float PanelDuration { get; private set; }

        public HexSpace AssignedSpace { get; private set; }
		public Vector2 PrevPos { get; private set; }
        /// <summary>
        /// PrevPos is recorded only when a space was already assigned, so it stays at the (-1, -1)
        /// set in Awake until the second assignment.
        /// </summary>
        public void SetAssignedSpace(HexSpace space)
        {
            if (AssignedSpace != null)
            {
                PrevPos = AssignedSpace.Position;
            }
            AssignedSpace = space;
        }

        public HexSpace StartingSpace { get; private set; }
		public void SetStartingSpace(HexSpace space) { StartingSpace = space; }

		public float BasePieceSize { get { return baseSize; } }

		public float CurrentSize { get; private set; }

		public bool CanSelect { get { return pulseHideDelay <= 0 && IsVisible; } }

		public bool ShowAttack { get; private set; }

		public bool PlaySound { get; private set; }

		public HexSpace StartingFoldPos { get; private set; }

		public HexSpace TargetFoldPos { get; private set; }

		public int DistanceToTarget { get; private set; }

		public float FoldTime { get; private set; }

		public bool IsFolding { get { return foldTimer > 0; } }

		public bool IsBombReserve { get; private set; }

        public GameObject SkillEraseEffectPrefab { get; private set; }
        public void SetSkillErasePrefab(GameObject obj) { SkillEraseEffectPrefab = obj; }

		public bool IsVisible { get { return state == EState.Visible; } }
		public bool IsHighlighted { get; private set; }

		public bool IsInFollowUpCombo { get; private set; }

		public int ShapeOrder { get; private set; }
		public void SetShapeOrder(int order) { ShapeOrder = order; }
		

		private void Awake()
		{
            // Assumes the active scene is a PuzzleScene. In any other scene the cast yields null
            // and the property access throws.
            stage = (Engine.SceneBase as PuzzleScene).PuzzleStage;

			PieceType = gameObject.AddComponent<PieceType>();
			PieceType.Setup(stage, this);

            Vector3 localPos = transform.localPosition;
            localPos.z = 0;
            transform.localPosition = localPos;
			baseSize = Transform.sizeDelta.x;
			StartHide();
			PrevPos = new Vector2(-1, -1);
		}

		private void Update()
		{
			// Clearing TargetFoldPos before popping makes PopPiece take its erase branch instead
			// of folding again.
			if (foldTimer > 0 && PieceType.PieceVisual.IsAnimDone)
			{
				TargetFoldPos = null;
				foldTimer = 0;
				PopPiece();
			}

			if (pulseHideDelay > 0)
			{
				// The pop fires only on the frame the countdown crosses 0 from above. Setting the
				// delay to 0 elsewhere skips the pop.
				pulseHideDelay -= Engine.GameDeltaTime;
				if (pulseHideDelay <= 0)
				{
					PopPiece();
				}
			}

			switch (state)
			{
				case EState.NotVisible:
					imageScale = Mathf.Lerp(imageScale, 0, Engine.GameDeltaTime * 20);
					if (imageScale <= 0.02f)
					{
						imageScale = 0;
					}
					break;
				case EState.Visible:
					// Mathf.Lerp clamps its factor to 1. At 60 fps (factor about 0.5) the scale
					// goes 0, 0.5, 0.75, 0.875 and so on; at 30 fps or slower it reaches the
					// target in one frame. Within 0.02 of the target it snaps.
					imageScale = Mathf.Lerp(imageScale, targetImageScale, Engine.GameDeltaTime * 30);
					if (imageScale >= targetImageScale - 0.02f)
					{
						imageScale = targetImageScale;
					}
					break;
			}

			if (imageScale != PieceRoot.transform.localScale.x)
			{
				PieceRoot.transform.localScale = new Vector3(imageScale, imageScale, imageScale);
			}

            // A zero timer is inactive. A positive one counts down and, on reaching 0, has the
            // stage reassign this piece with a null chara and type.
            if(PanelDuration > 0)
            {
                PanelDuration -= Engine.GameDeltaTime;
                if(PanelDuration <= 0)
                {
                    stage.ReAssignPieceChara(this, null, null, false);
                }
            }
		}

		private void PopPiece()
		{
			// Folds only when a target exists, differs from the current space, and the piece is
			// not in a follow-up combo. The offset passed to PlayFold is the target's position
			// minus the origin's.
			if (!IsInFollowUpCombo && TargetFoldPos != null && TargetFoldPos != AssignedSpace)
			{
				StartingFoldPos = AssignedSpace;

				PieceType.PlayFold(TargetFoldPos.Position - StartingFoldPos.Position, FoldTime);

				foldTimer = FoldTime;
			}
			else
			{
				PuzzleChara chara = CharaInfo;
				if (!PieceType.IsStandardType)
				{
					chara = null;
					ShowAttack = false;
				}
                // Consumption is the size squared, so size 2 gives 4. A follow-up piece passes 0
                // to the follow-up gauge and skips the skill gauge bonus of 1, but still adds the
                // full square to the pop count.
                int consumedCount = (int)(CurrentSize * CurrentSize);
                if (IsInFollowUpCombo)
                {
                    consumedCount = 0;
                }
                else
                {
					stage.AddAllSkillGauge(CharaInfo, 1);
                }

				// 追い討ちポップ
				stage.CountFollowUpGauge(consumedCount, chara, transform.position, CurrentSize, ShowAttack, PlaySound);

				// 通常のポップ
				stage.AddPopCount((int)(CurrentSize * CurrentSize), chara);

				// サイズに依存する処理
				stage.AddSizePopCount((int) CurrentSize);

                ShowAttack = false;

				if (PieceType.HasPieceEraseEffect)
				{
					PieceType.PlayPieceEraseEffect();
				}

                // Only a piece whose fold target is its own space plays an erase effect. After a
                // fold the target has been cleared, so nothing plays here. Precedence is the skill
                // erase prefab, then the standard erase, then the remove effect.
                if(!IsInFollowUpCombo && TargetFoldPos == AssignedSpace)
                {
                    if(SkillEraseEffectPrefab != null)
                    {
                        PlaySkillEraseEffect();
                    }
                    else if (IsStandardType)
                    {
                        PlayEraseEffect();
                    }
                    else
                    {
                        PlayRemoveEffect();
                    }
                }

                if (AssignedSpace != null)
                {
                    AssignedSpace.SetPieceToFollowUpCombo(false);
                }

                if (IsSkillPiece)
                {
                    PieceType.ProcOnSkillEffect();
                }

                // A skill piece with a transform keeps its panel and stays visible. A bomb reserve
                // is reset, given the global standard bomb piece with its old chara, and shown
                // again, since ResetForReuse hides it. Any other piece becomes void and hidden.
                if(IsSkillPiece && PieceType.HasTransfrom)
				{
					// トランスフォームする
				}
				else if (IsBombReserve)
				{
					ResetForReuse();
					// ボム予約を置き換え
					int pieceId = ResourceManager.GlobalDatabase.GetGlobalSettings().StandardBombPieceId;
					var type = ResourceManager.CharacterDatabase.GetPiece(pieceId);
					SetPanel(CharaInfo, type, true);
					IsBombReserve = false;
					StartShow();
				}
				else
				{
					SetToBombNullifier(false);
					SetPanel(null, null, true);
					StartHide();
				}

				// Clears pulse and hint. A hide delay of 0 schedules no new pop.
				ShowPulse(false, 0, false, false);
				ShowHint(false);
			}
		}

		public void SetFoldTime(float time)
		{
			FoldTime = time;
		}

        public bool IsSkillEffectPlaying { get { return PieceType.IsSkillEffectPlaying; } }
        public void PlaySkillEraseEffect()
        {
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0840_SkillErace, false);
            PieceType.PlaySkillEraseEffect(SkillEraseEffectPrefab);
            // The prefab is cleared after use, so each SetSkillErasePrefab yields one skill erase
            // effect.
            SkillEraseEffectPrefab = null;
        }

		public bool IsEraseEffectPlaying { get { return PieceType.IsEraseEffectPlaying; } }

		public void PlayEraseEffect()
		{
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0830_Erase, false);
            PieceType.PlayEraseEffect();
		}

		public bool IsChangeEffectPlaying { get { return PieceType.IsChangeEffectPlaying; } }

		public void PlayChangeEffect(float speed = 1)
		{
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0880_Change, false);
            PieceType.PlayChangeEffect(speed);
		}

        public bool IsRemoveEffectPlaying { get { return PieceType.IsRemoveEffectPlaying; } }

		public void PlayRemoveEffect()
		{
			PieceType.PlayRemoveEffect();
		}

		public void HideEffects()
		{
			PieceType.HideEffects();
		}

		public void SetDisabled(bool set)
		{
			PieceType.SetDisabled(set);
			
			// Override sorting is toggled only when the sorting order differs from
			// BaseCanvasPriority.
			if (SelfCanvas.sortingOrder != BaseCanvasPriority)
            {
                SelfCanvas.overrideSorting = set;
            }
		}

		public void SetTouchingPiece(bool set)
		{
			float width = Transform.sizeDelta.x;

			IsHighlighted = set;
			if (set)
			{
				// With a width of 100, the root sits at (-75, 75) while touched and at (-50, 50)
				// otherwise. The visual is scaled to 1.4 and lifted 650 above the base priority.
				float off = width * 0.75f;
				PieceRoot.transform.localPosition = new Vector3(-off, off, -SelfCanvas.sortingOrder);
				PieceType.SetPieceScale(1.4f);
			}
			else
			{
				float off = width * 0.5f;
				PieceRoot.transform.localPosition = new Vector3(-off, off, -SelfCanvas.sortingOrder);
				PieceType.SetPieceScale(1);
			}

			SetCanvasPriority(set ? BaseCanvasPriority + 650 : BaseCanvasPriority);
		}

		public void ShowFrame(bool set)
		{
			PieceType.ShowFrame(set);

			float width = Transform.sizeDelta.x;

			if (set)
			{
				// With a width of 100, the framed root sits at (-55, 55) and its sizeDelta grows
				// by 11 each way, 30 above the base priority.
				float off = width * 0.55f;
				PieceRoot.transform.localPosition = new Vector3(-off, off, -SelfCanvas.sortingOrder);

                RectTransform rect = PieceRoot.transform as RectTransform;
                rect.sizeDelta = new Vector2(off * 0.2f, off * 0.2f);
            }
			else
			{
				float off = width * 0.5f;
				PieceRoot.transform.localPosition = new Vector3(-off, off, -SelfCanvas.sortingOrder);

                RectTransform rect = PieceRoot.transform as RectTransform;
                rect.sizeDelta = new Vector2(0, 0);
            }

			SetCanvasPriority(set ? BaseCanvasPriority + 30 : BaseCanvasPriority);
		}

		public void SetCanvasPriority(int prio)
		{
            Vector3 pos = PieceRoot.transform.localPosition;
            // z is set to -prio so depth order follows sorting order. Override sorting is on for
            // any priority other than the base.
            pos.z = -prio;
            PieceRoot.transform.localPosition = pos;
            SelfCanvas.overrideSorting = !(prio == BaseCanvasPriority);
			SelfCanvas.sortingOrder = prio;
		}

		public void SetToFollowUpCombo(bool set)
		{
			float width = Transform.sizeDelta.x;

			IsInFollowUpCombo = set;
			if (set)
			{
				targetImageScale = 1;

				float off = width * targetImageScale * 0.5f;
				PieceRoot.transform.localPosition = new Vector3(-off, off, -SelfCanvas.sortingOrder);
				// The gauge bonus is added only when the visual is not yet in its stand state, so
				// marking the piece again does not add it twice.
				if(!PieceType.PieceVisual.IsStandState)
				{
					stage.AddAllSkillGauge(CharaInfo, FollowUpMatchSkillAdd);
				}
				PieceType.ShowStand(true);
			}
			else
			{
				targetImageScale = 1;

				float off = width * targetImageScale * 0.5f;
				PieceRoot.transform.localPosition = new Vector3(-off, off, -SelfCanvas.sortingOrder);
				PieceType.ShowStand(false);
			}
		}

		public void ShowPulsePrepare(float startDelay, bool set, float hideDelay, bool showAttack, bool playSound)
		{
			StartCoroutine(PulsePrepareRoutine(startDelay, set, hideDelay, showAttack, playSound));
		}

		private System.Collections.IEnumerator PulsePrepareRoutine(float startDelay, bool set, float hideDelay, bool showAttack, bool playSound)
		{
            // IsPulsing is set before the wait so callers see the pending pulse at once.
            // WaitForSeconds uses scaled time, so a paused game stretches the delay.
            IsPulsing = set;
			yield return new WaitForSeconds(startDelay);
			ShowPulse(set, hideDelay, showAttack, playSound);
            SetDisabled(false);
        }

        public void ShowPulse(bool set, float hideDelay = 0f, bool showAttack = false, bool playSound = true)
        {
            IsPulsing = set;
            PieceType.ShowPulse(set);
            if (IsPulsing)
            {
                ShowHint(false);
            }

            // Only the first delay counts. While a countdown runs, later calls cannot extend it or
            // change ShowAttack and PlaySound.
            if (hideDelay > 0 && pulseHideDelay <= 0)
            {
                ShowAttack = showAttack;
                PlaySound = playSound;
                pulseHideDelay = hideDelay;
            }
        }

        public bool IsPulsing { get; private set; }

        public void OverridePulseTime(float time)
        {
            // A time of 0 or less cancels the pending pop without popping.
            pulseHideDelay = time;
            if (pulseHideDelay <= 0)
            {
                IsPulsing = false;
            }
        }

        public void ShowHint(bool set)
		{
			PieceType.ShowHint(set);
		}

		public void SetFoldToPos(HexSpace space)
		{
			TargetFoldPos = space;
		}

		public void SetDistanceValue(int val)
		{
			DistanceToTarget = val;
			// Sorting order grows with distance. With the visual at z 0, a distance of 3 gives a
			// priority of -300 and a sorting order of 300.
			int priority = (int) PieceType.PieceVisual.transform.localPosition.z;
			priority -= val * 100;
			SetCanvasPriority(-priority);
		}

		public void ResetForReuse()
		{
			// IsBombReserve, IsInFollowUpCombo and the current panel type are not reset here.
			SetPanelTimer(0);

			SetCanvasPriority(BaseCanvasPriority);
			IsHighlighted = false;

			PieceType.ShowStand(false);

			SetSkillErasePrefab(null);
			StartHide();

			foldTimer = 0;
			ShapeOrder = 0;
			IsSkillPiece = false;
		}

		public void StartShow()
		{
			state = EState.Visible;
			SetSize(1);
		}

		public void StartHide()
		{
			// Hiding is immediate: the scale snaps to 0 and any pending pop is cancelled.
			imageScale = 0;
			pulseHideDelay = 0;
			PieceRoot.transform.localScale = new Vector3(imageScale, imageScale, imageScale);
			ShowPulse(false, 0, false, false);
			ShowHint(false);
			state = EState.NotVisible;
		}

		public float TouchDistance(Vector3 pos)
		{
			// The point is moved onto the piece's z so that only x and y distance counts.
			pos.z = transform.position.z;
			return (pos - transform.position).magnitude;
		}

		public void SetPosition(Vector3 pos)
		{
			transform.position = pos;
		}

		public void SetPanel(PuzzleChara chara, PieceTypeData type, bool resetSize = false)
		{
			// Any panel change stops the panel timer. A non-Normal type wins over chara; otherwise
			// a chara sets the chara, honouring resetSize; with neither, the piece becomes void.
			// Only the chara path can keep the current size.
			SetPanelTimer(0);

            if (type != null && type.PieceCategory != EPieceCategory.Normal)
            {
                SetPieceType(type, chara);
            }
            else if (chara != null)
			{
				SetChara(chara, resetSize);
			}
			else
			{
				SetVoid();
			}
		}

        public void SetPanelTimer(float duration)
        {
            PanelDuration = duration;
        }

        private void SetPieceType(PieceTypeData type, PuzzleChara chara)
		{
			PieceRoot.SetActive(true);
			PieceType.SetPieceType(type, chara);
			PieceType.ShowStand(false);
			SetSize(1);
		}

		private void SetChara(PuzzleChara info, bool resetSize)
		{
			PieceRoot.SetActive(true);
			PieceType.SetCharaType(info);
			PieceType.ShowStand(IsInFollowUpCombo);
			if (resetSize)
			{
				SetSize(1);
			}
		}

		private void SetVoid()
		{
			PieceRoot.SetActive(false);
			PieceType.SetVoid();
			PieceType.ShowStand(false);
			SetSize(1);
		}

		public void SetBombReserve(bool set)
		{
			IsBombReserve = set;
		}

		public void TickConstantEff()
		{
			PieceType.TickConstantEff();
		}

        /// <summary>
        /// 他のピース操作用
        /// </summary>
        public void ProcMatchEff(ComboData data)
        {
            PieceType.ProcMatchEff(data);
        }

        public void ProcTapEff()
        {
            PieceType.ProcTapEff();
        }

		public void SetSize(float size)
		{
			CurrentSize = size;

            Vector2 sizeDelta = new Vector2(size, size);
            var recTrans = PieceRoot.transform as RectTransform;
            // sizeDelta holds only the growth beyond the base. With a baseSize of 100, size 2
            // gives 100 and size 1 gives 0.
            float result = baseSize * (sizeDelta.x - 1);
            recTrans.sizeDelta = new Vector2(result, result);

            PieceType.SetPanelSize(size);
		}

		public void SetRotation(float deg)
		{
			transform.localRotation = Quaternion.Euler(0, 0, deg);
		}
	}
}
