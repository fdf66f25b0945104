/*
 * Runs one puzzle battle on a grid of HexSpace cells: it pools PieceBase objects, refills empty
 * cells, turns touch drags into swaps, collects groups of orthogonally connected matchable pieces
 * into reusable ComboData records, and drives the battle timer, combo streak, follow-up period,
 * skill gauges and the win, rush or loss sequence. Awake builds every effect object once. Setup
 * must run before SetBossInfo, because SetBossInfo writes into the BattleResult that Setup
 * creates. StartFirstSpawn and StartGame then begin play. Update ticks spawning, skills, touch and
 * clear state in that order each frame. comboList, pieceList and HexList are shared by nearly
 * every method, and gameTick carries the frame's game-time step to coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

namespace UI
{
	/// <summary>
	/// パズルステージ
	/// </summary>
	public class PuzzleStage : EngineBehaviour
	{
		/// <summary>
		/// Spawn fills one empty cell per frame, Drop waits for pieces to land (only during the
		/// first fill), and Wait means the board is settled; touch input is only read in Wait.
		/// </summary>
		public enum ESpawnState
		{
			None,
			Spawn,
			Drop,
			Wait
		}
		/// <summary>
		/// Instantiated once per cell by SetupSpawnList, and again by SpawnPiece whenever reuseList
		/// is empty.
		/// </summary>
		public GameObject PiecePrefab;
		private PuzzleScene puzzleScene;

		//スワイプ関連
		public enum ETouchState
		{
			Wait,
			Drag
		}
		/// <summary>
		/// touchPiece is the piece under the finger, chosen by RefreshTouchStart; swapSpace is the
		/// cell picked by GetSwapSpace while dragging, and swapPiece is its occupant, which shows a
		/// frame; CancelDrag clears the last two.
		/// </summary>
		private PieceBase touchPiece;
		private PieceBase swapPiece;
		private HexSpace swapSpace;

		public GameObject BossPortraitPrefab;
		public GameObject BossPortraitRoot;
		public GameObject LeaderSkillPrefab;
		public GameObject LeaderSkillRoot;
		private LeaderSkill leaderSkill;

		public GameObject AlertPrefab;
		private GameObject alertObj;
		private Animator alertAnim;

		public GameObject TimeUpPrefab;
		private OneShotEffect timeUpDisplay;
		private GameObject timeUpBg;
		private bool showTimeUp;

		public Animator CountDown;

		public GameObject SpawnArea;
		public RectTransform TouchArea;
		private Vector3 spawnDirection;

		public GameObject CutInPlayerRoot;
		public GameObject CutInEnemyRoot;
		public GameObject CutInPlayerPrefab;
		public GameObject CutInEnemyPrefab;
		private UICutIn playerCutin;
		private UICutIn enemyCutin;

		public GameObject DefeatBGPrefab;
		public GameObject DefeatBGRoot;
		private GameObject defeatBG;
		public GameObject DefeatHPBreakPrefab;
		public GameObject DefeatHPBreakRoot;
		private GameObject defeatHPBreak;

		public GameObject BossHPRoot;
		public CommonGauge BossHPGauge;
		public Text TotalScoreLabel;
		/// <summary>
		/// Displayed score, eased toward BattleResult.Score by UpdateTotalDamage so the label
		/// counts up instead of jumping.
		/// </summary>
		private ulong showTotalScore;

		public TextMeshProUGUI MissionText;
		public TextMeshProUGUI MissionProgress;
		/// <summary>
		/// Private copy of the current mission that UpdateMissionText scores against the live
		/// result; progressCopy holds its progress values so they can be put back after each
		/// evaluation.
		/// </summary>
		private MissionInfo missionCopy;
		private MissionInfo.Progress progressCopy;

		/// <summary>
		/// Set whenever a counted value changes; Update then refreshes the mission text at most
		/// once per frame and clears it.
		/// </summary>
		private bool updateMission;

		/// <summary>
		/// Damage banked while the follow-up period runs (AddTotalDamage with addToFollowUp), dealt
		/// in one hit in the AttackEffect step of CheckFollowUpEnd.
		/// </summary>
		private ulong followUpDamage;

		public Text CoinText;
		private int showCoins;

		public CommonGauge TimeGauge;
		public Image TimeHand;
		public GameObject HexListPrefab;
		private GameObject HexRootObject;

		/// <summary>
		/// Filled in Awake from the children of the hex prefab, in the order
		/// GetComponentsInChildren returns them; TrySpawnPiece scans this array from its last entry
		/// backwards.
		/// </summary>
		public HexSpace[] HexList;
		/// <summary>
		/// Set when SetupSpawnList has finished; IsGameReady reports false until then.
		/// </summary>
		private bool spawnListReady;
		/// <summary>
		/// While true, spawned pieces are disabled and the Drop state waits until every cell
		/// reports HasPieceReached.
		/// </summary>
		private bool isFirstSpawn = true;
		/// <summary>
		/// Queue of characters for the next spawns, taken from the front by TrySpawnPiece; once it
		/// is empty a random entry of SpawnCharaList is used.
		/// </summary>
		private List<PuzzleChara> spawnList = new List<PuzzleChara>();

		public Animator RootAnimator;

		public GameObject BottomAreaRoot;

		public GameObject FeverGaugeUpPrefab;
		private Animator feverGaugeCharge;

		public GameObject FeverStartPrefab;
		private OneShotEffect feverStart;

		public GameObject FeverGaugeDownPrefab;
		private Animator feverGaugeEffect;
		/// <summary>
		/// Length of the "RushTimeGauge" clip, found in Awake and left at 0 if no clip has that
		/// name; used to set the animator speed so the clip spans the follow-up time.
		/// </summary>
		private float feverGaugeAnimDuration;
		private ParticleSystem[] feverParticles;

		public GameObject AttackProjectilePrefab;
		/// <summary>
		/// Pooled projectiles: an invisible entry is reused before a new one is instantiated.
		/// </summary>
		private List<AttackProjectile> attackList = new List<AttackProjectile>();

		public GameObject FollowUpFinishPrefab;
		private GameObject followUpFinishEff;
		private ParticleSystem[] followUpFinishParticles;

		public GameObject DamagePrefab;
		public GameObject PopUpRoot;
		private List<DamagePopup> damagePopupList = new List<DamagePopup>();

		/// <summary>
		/// The combo popup is placed at a position plus this offset, and ComboPos subtracts it
		/// again to give the unshifted position.
		/// </summary>
		private Vector3 comboOffset = new Vector3(0, 0, -1000);
		public GameObject ComboPrefab;
		private ComboPopup comboPopup;
		private List<ComboData> comboList = new List<ComboData>();

		public GameObject BGFeverTime;
		public GameObject BGRushTime;
		public Image BGImage;

		//スキル関連
		public ButtonBase[] SkillButton;
		public CommonGauge[] SkillGauge;
		public GameObject[] SkillGaugeRoot;
		public GameObject SkillMaxEffectPrefab;
		public GameObject SkillMaxLoopPrefab;
		private GameObject[] skillMaxEffect;
		private GameObject[] skillLoopEffect;
		public GameObject EnemyProjectilePrefab;
		public GameObject RushProjectilePrefab;
		public GameObject SkillRoot;
		private List<EnemyAttackProjectile> enemyProjectileList = new List<EnemyAttackProjectile>();
		private List<EnemyAttackProjectile> rushProjectileList = new List<EnemyAttackProjectile>();
		/// <summary>
		/// Characters that new pieces may take; starts as every entry of CharaList and is narrowed
		/// by BanCharaSpawn or BanAndClearChara.
		/// </summary>
		public List<PuzzleChara> SpawnCharaList = new List<PuzzleChara>();

		public ModelControl[] Models;

		public Animator IntroAnim;
		public GameObject IntroRoot1;
		public GameObject IntroRoot2;

		/// <summary>
		/// Upper bound for battleTimer, taken from global settings or the enemy's time limit in
		/// SetBossInfo.
		/// </summary>
		private float maxBattleTime;
		/// <summary>
		/// Seconds of battle time left; SetBattleTime and AddAttackTime clamp it to
		/// 0..maxBattleTime, while UpdateGameTime subtracts freely and may take it below zero.
		/// </summary>
		private float battleTimer;
		/// <summary>
		/// Countdown used by the clear states before the next step of the win or rush sequence.
		/// </summary>
		private float winTimer;

		public RushTime RushTime;

		/// <summary>
		/// While above zero, StartSpawnMode returns early; UpdateStopSpawnTimer counts it down and
		/// restarts spawning when it runs out.
		/// </summary>
		private float stopSpawnTimer;

		public PuzzleTutorial Tutorial;
		private TutorialPopup popup;

		/// <summary>
		/// Set during the time-up sequence; from then on SetSkillGuage ignores positive counts but
		/// still accepts zero.
		/// </summary>
		private bool BlockSkillCharge;
		/// <summary>
		/// Set while a tutorial popup coroutine runs so PauseGame is ignored.
		/// </summary>
		private bool BlockPause;

		//定数
		[Header("タッチ開始位置のYずれ")]
		public float TouchAdjust;
		[Header("アラート時間")]
		public float AlertThresh;
		[Header("ドラッグが有効になる距離")]
		public float DragLockDistance;

		//フォロー
		[Header("追い打ちピース発生までのカウント")]
		public int FollowUpActiveCount;
		/// <summary>
		/// Counts down from FollowUpActiveCount as pieces are cleared; at zero or below the
		/// follow-up is charged, and UpdateGameTime adds points back over time only while it is
		/// still positive.
		/// </summary>
		private float followUpCounter;
		[Header("追い打ちゲージ減衰タイム")]
		public float FollowUpCounterRotRate;
		/// <summary>
		/// Time left until UpdateGameTime adds the next point back to followUpCounter.
		/// </summary>
		private float folloUpRotTimer;
		[Header("追い討ち発生時間")]
		public float FollowUpActiveTime;
		[Header("追い討ち追加時間")]
		public float FollowUpBonusTime;
		/// <summary>
		/// Steps through EFollowUpEnd after a follow-up starts; followUpEndTimer is the short wait
		/// used by several of those steps.
		/// </summary>
		private EFollowUpEnd followUpState;
		private float followUpEndTimer;

		[Header("マッチ出来ない属性ピースの最大数")]
		public int MaxElementals;
		[Header("消える配置データ")]
		public ComboShapes[] SquareShapeList;
		[Header("ボム爆破の形")]
		public ComboShapes BombShape;
		[Header("ボム発生必要数")]
		public int BombCreationCount;
		[Header("消去スキル終了後のマス生成停止")]
		public float PostSkillSpawnPause;
		[Header("消去スキル中のマス生成間隔")]
		public float MidSkillDropDelay;
		[Header("スキル使用時のBGM音量率")]
		public float SkillBGMRate;
		[Header("ヒントが表示されるまでの時間")]
		public float HintTime;
		/// <summary>
		/// Accumulates while waiting for touch input; once it reaches HintTime, HighlightHint runs
		/// every frame until HideHint(true) resets it.
		/// </summary>
		private float HintTimer;

		private StageInfo stageInfo;

		public GameObject DebugRoot;

		/// <summary>
		/// Combo built by ProcFinalSkills; no other final-skill combo is built until this one
		/// reports IsDone.
		/// </summary>
		private ComboData finalSkillCombo;
		private Coroutine lastPlayedRoutine;
		/// <summary>
		/// Added to follow-up combo pulse timers so they last one second longer than FollowUpTimer.
		/// </summary>
		private float followUpBuffer = 1f;
		private List<PieceBase> colorList = new List<PieceBase>();

		/// <summary>
		/// Fills retList with every pooled piece; with rawList false, blank-type pieces are
		/// removed, walking backwards so RemoveAt does not skip entries.
		/// </summary>
		public void GetPieceList(List<PieceBase> retList, bool rawList)
		{
			retList.Clear();
			retList.AddRange(pieceList);
			if(rawList)
			{
				return;
			}
			for(int i = retList.Count - 1; i >= 0; i--)
			{
				if(retList[i].IsBlankType)
				{
					retList.RemoveAt(i);
				}
			}
		}

		public PieceBase TouchPiece
		{
			get { return touchPiece; }
		}

		/// <summary>
		/// Index 0 of CharaList is the main character and index 1 the sub; Setup expects at least
		/// two entries, and RushTimeStart reads index 3.
		/// </summary>
		public PuzzleChara MainCharaInfo
		{
			get { return CharaList[0]; }
		}
		public PuzzleChara SubCharaInfo
		{
			get { return CharaList[1]; }
		}
		/// <summary>
		/// Assigned once in Setup; every accessor below reads it without a null check.
		/// </summary>
		public PuzzleChara[] CharaList { get; private set; }

		public bool IsMainChara(PuzzleChara chara)
		{
			return CharaList[0] == chara;
		}

		public bool IsSubChara(PuzzleChara chara)
		{
			return CharaList[1] == chara;
		}

		public bool IsMainOrSubChara(PuzzleChara chara)
		{
			return IsMainChara(chara) || IsSubChara(chara);
		}

		public bool HasStandChara(PuzzleChara chara)
		{
			return chara != null;
		}
		public bool IsDraggingSpace
		{
			get { return TouchState == ETouchState.Drag; }
		}

		/// <summary>
		/// True once the intro animation on layer 0 has played to its end.
		/// </summary>
		public bool IsFlyinDone
		{
			get
			{
				return IntroAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
			}
		}
		public int GridWidth
		{
			get { return gridWidth; }
		}
		public int GridHeight
		{
			get { return gridHeight; }
		}
		/// <summary>
		/// Fixed 6x6 grid; used for bounds checks in FitsComboShape, the wrap-around in GetRowList
		/// and the neighbour offsets in SetupSpawnList.
		/// </summary>
		private int gridWidth = 6;
		private int gridHeight = 6;

		public PuzzleBoss BossPortrait { get; private set; }
		public BattleResultData BattleResult { get; private set; }

		public float[] SkillCount
		{
			get { return skillCounter; }
		}
		/// <summary>
		/// One charge value per skill user, indexed by the int value of ECharaRank (Main 0, Sub 1).
		/// </summary>
		private float[] skillCounter = new float[2];
		public float MaxBattleTime
		{
			get { return maxBattleTime; }
		}

		public bool IsSettingUpGame { get; private set; }
		public bool IsRushTime { get; private set; }
		public bool IsFeverStartShowing
		{
			get { return !feverStart.IsComplete; }
		}
		public bool BanLeaderSkill { get; private set; }

		public int ComboCount { get; private set; }
		public float ComboTimer { get; private set; }

		public Vector3 ComboPos
		{
			get { return comboPopup.transform.position - comboOffset; }
		}
		public ulong AttackDamage { get; private set; }
		public bool IsStoppingSpawn
		{
			get { return stopSpawnTimer > 0f; }
		}

		public void SetStopSpawnTimer(float time)
		{
			stopSpawnTimer = time;
		}
		public bool IsTutorial
		{
			get { return Tutorial != null; }
		}
		public float FollowUpCounter
		{
			get { return followUpCounter; }
		}

		public bool IsFollowUpCharged
		{
			get { return followUpCounter <= 0f; }
		}

		public float FollowUpTimer { get; private set; }

		/// <summary>
		/// Stays true after FollowUpTimer reaches zero for as long as any unfinished follow-up
		/// combo remains, so follow-up behaviour lasts until those combos pop.
		/// </summary>
		public bool IsFollowUpTime
		{
			get { return FollowUpTimer > 0 || DoesFollowUpComboExist(); }
		}

		/// <summary>
		/// True from TryStartFollowUp, which sets WaitLastProcess, until the End step of
		/// CheckFollowUpEnd sets the state back to None.
		/// </summary>
		public bool IsWaitFollowUpEnd
		{
			get { return followUpState > EFollowUpEnd.None; }
		}

		/// <summary>
		/// The closing steps of a follow-up: the timer has run out but the end sequence is still
		/// going; normal matching, spawning and skills are held off during it.
		/// </summary>
		public bool IsProcessingFollowUpEnd
		{
			get { return IsWaitFollowUpEnd && FollowUpTimer <= 0f; }
		}

		public float GameTick
		{
			get { return gameTick; }
		}
		/// <summary>
		/// Zeroed at the start of every Update and set to the frame delta only when the battle
		/// timer or follow-up timer advanced, so WaitForGameTime does not advance during pauses or
		/// time-freezing skills.
		/// </summary>
		private float gameTick = 0f;
		public ESpawnState SpawnState { get; private set; }

		public ETouchState TouchState
		{
			get { return touchState; }
		}
		private ETouchState touchState;

		/// <summary>
		/// Creates each UI and effect prefab once under its root and caches its components, sets
		/// every HexSpace up, loads the combo shapes, measures the fever clip and starts the
		/// coroutine that trims the tutorial popup queue.
		/// </summary>
		protected void Awake()
		{
			puzzleScene = Engine.SceneBase as PuzzleScene;
			var obj = InstantiatePrefab(BossPortraitPrefab, BossPortraitRoot);
			BossPortrait = obj.GetComponent<PuzzleBoss>();
			BossPortrait.SetVisible(false);

			obj = InstantiatePrefab(LeaderSkillPrefab, LeaderSkillRoot);
			leaderSkill = obj.GetComponent<LeaderSkill>();

			alertObj = InstantiatePrefab(AlertPrefab, gameObject);
			alertAnim = alertObj.GetComponentInChildren<Animator>();
			alertObj.SetActive(false);

			obj = InstantiatePrefab(TimeUpPrefab, gameObject);
			timeUpDisplay = obj.GetComponentInChildren<OneShotEffect>();
			timeUpBg = obj.GetComponentInChildren<CanvasGroup>().gameObject;
			timeUpDisplay.gameObject.SetActive(false);

			// Cells come from the hex prefab's children; each gets a back reference to this stage
			// before any piece is placed.
			HexRootObject = InstantiatePrefab(HexListPrefab, SpawnArea);
			HexList = HexRootObject.GetComponentsInChildren<HexSpace>();
			for(int i = 0; i < HexList.Length; i++)
			{
				HexList[i].Setup(this);
			}

			obj = InstantiatePrefab(CutInPlayerPrefab, CutInPlayerRoot);
			playerCutin = obj.GetComponent<UICutIn>();
			playerCutin.SetAllowSkip(false);
			playerCutin.gameObject.SetActive(false);
			obj = InstantiatePrefab(CutInEnemyPrefab, CutInEnemyRoot);
			enemyCutin = obj.GetComponent<UICutIn>();
			enemyCutin.SetAllowSkip(false);
			enemyCutin.gameObject.SetActive(false);

			followUpFinishEff = InstantiatePrefab(FollowUpFinishPrefab, SpawnArea);
			followUpFinishParticles = followUpFinishEff.GetComponentsInChildren<ParticleSystem>();
			followUpFinishEff.gameObject.SetActive(false);

			skillMaxEffect = new GameObject[SkillGaugeRoot.Length];
			skillLoopEffect = new GameObject[SkillGaugeRoot.Length];
			for(int i = 0; i < SkillGaugeRoot.Length; i++)
			{
				skillMaxEffect[i] = InstantiatePrefab(SkillMaxEffectPrefab, SkillGaugeRoot[i]);
				skillMaxEffect[i].SetActive(false);
				skillLoopEffect[i] = InstantiatePrefab(SkillMaxLoopPrefab, SkillGaugeRoot[i]);
				skillLoopEffect[i].SetActive(false);
			}
			for(int i = 0; i < SquareShapeList.Length; i++)
			{
				SquareShapeList[i].LoadShape();
			}
			BombShape.LoadShape();

			obj = InstantiatePrefab(FeverStartPrefab, BottomAreaRoot, true);
			feverStart = obj.GetComponent<OneShotEffect>();
			feverStart.gameObject.SetActive(false);
			feverStart.SetLockPos(true, new Vector3(0, 0, feverStart.transform.position.z));

			// The charge gauge animator is frozen at speed 0 and scrubbed by hand:
			// UpdateFollowUpGauge plays "FeverGauge" at a normalized time equal to the fill
			// fraction.
			obj = InstantiatePrefab(FeverGaugeUpPrefab, BottomAreaRoot);
			feverGaugeCharge = obj.GetComponentInChildren<Animator>();
			feverGaugeCharge.speed = 0f;
			feverGaugeCharge.Play("FeverGauge", 0, 0f);

			obj = InstantiatePrefab(FeverGaugeDownPrefab, BottomAreaRoot);
			feverGaugeEffect = obj.GetComponentInChildren<Animator>();
			feverParticles = obj.GetComponentsInChildren<ParticleSystem>();
			feverGaugeEffect.gameObject.SetActive(false);

			// The combo popup starts at the offset position and hidden; AddComboCount moves and
			// shows it.
			obj = InstantiatePrefab(ComboPrefab, PopUpRoot);
			comboPopup = obj.GetComponent<ComboPopup>();
			comboPopup.transform.position = new Vector3(0, 0, -1000);
			comboPopup.StartHide();

			// Searches the fever effect controller for the "RushTimeGauge" clip; the length stays
			// 0 if it is not found.
			feverGaugeAnimDuration = 0f;
			var clips = feverGaugeEffect.runtimeAnimatorController.animationClips;
			for(int i = 0; i < clips.Length; i++)
			{
				if(clips[i].name == "RushTimeGauge")
				{
					feverGaugeAnimDuration = clips[i].length;
					break;
				}
			}
			RegisterButtons(gameObject);

			BGFeverTime.SetActive(false);
			BGRushTime.SetActive(false);

			// Runs for the life of the object, trimming coList after each chained tutorial popup
			// finishes.
			StartCoroutine(ClearCoList());
		}

		/// <summary>
		/// Stores the party, computes the base attack and gives each of the first two characters a
		/// skill instance and a model, then creates BattleResult, copies the current mission and
		/// starts building the starting layout.
		/// </summary>
		public void Setup(PuzzleChara[] charaList)
		{
			CharaList = charaList;

			//基礎攻撃力の設定
			PlayerData pData = ResourceManager.PlayerData;
			// Base attack with both extra terms zero.
			AttackDamage = pData.CalculateCharaAtkPower(true, 0uL, 0uL);

			//スキルのインスタンス生成
			for(int i = 0; i < 2; i++)
			{
				// A character without a skill prefab keeps a null Skill but still gets its model.
				if(CharaList[i].SkillPrefab == null)
				{
					Models[i].SetChara(CharaList[i].Chara.Id);
					continue;
				}
				GameObject skill = InstantiatePrefab(CharaList[i].SkillPrefab, SkillRoot);
				CharaList[i].Skill = skill.GetComponent<PuzzleSkillBase>();
				CharaList[i].Skill.SetPuzzleStage(this, CharaList[i]);
				// The loop index becomes the rank, so index 0 is Main and index 1 is Sub, matching
				// how ActivateSkill turns a rank back into an index.
				CharaList[i].Skill.CharaRank = (ECharaRank)i;
				SetSkillGuage(CharaList[i].Skill.CharaRank, 0f);

				Models[i].SetChara(CharaList[i].Chara.Id);
			}

			// Every party member can appear on the board, not only the two with skills.
			SpawnCharaList.AddRange(CharaList);
			leaderSkill.SetData(this, CharaList[0]);

			BattleResult = new BattleResultData();
			// The progress buffer is sized to the mission's parameter count so UpdateMissionText
			// can copy values back and forth.
			var missionSet = ResourceManager.StoryCardDatabase.GetCurrentMission();
			if(missionSet != null)
			{
				missionCopy = missionSet.MakeCopy();
				progressCopy = new MissionInfo.Progress();
				progressCopy.param = new long[missionCopy.progress.param.Length];
			}
			UpdateMissionText();
			// The boost item starts the main skill gauge full; SetSkillGuage clamps the value at
			// the activation count.
			if(ResourceManager.PlayerData.BoostItem4)
			{
				SetSkillGuage(ECharaRank.Main, CharaList[0].Skill.SkillActivateCount);
			}
			// Runs over several frames; IsGameReady waits for spawnListReady.
			StartCoroutine(SetupSpawnList());
		}

		/// <summary>
		/// Group size that forms a combo; the starting layout is rerolled until no group of this
		/// size remains.
		/// </summary>
		private int minBlockCount = 4;

		/// <summary>
		/// Creates one hidden piece per cell and queues a random character for each, then rerolls
		/// the queue so that no four same-character neighbours exist. Neighbours are index offsets
		/// -1, -W, +1 and +W checked only against the list bounds, so the last cell of one row and
		/// the first cell of the next count as adjacent here.
		/// </summary>
		private IEnumerator SetupSpawnList()
		{
			for(int i = 0; i < HexList.Length; i++)
			{
				int index = UnityEngine.Random.Range(0, SpawnCharaList.Count);
				spawnList.Add(SpawnCharaList[index]);
				GameObject obj = InstantiatePrefab(PiecePrefab, HexRootObject);
				PieceBase newPiece = obj.GetComponent<PieceBase>();
				newPiece.name = "Piece(" + i + ")";
				newPiece.StartHide();
				pieceList.Add(newPiece);
				reuseList.Add(newPiece);
				// Yields once per row of pieces so instantiation is spread over frames.
				if((i + 1) % GridWidth == 0)
				{
					yield return null;
				}
			}

			List<int> workList = new List<int>();
			// Left, up one row, right and down one row in the flat index space of spawnList.
			int[] gridList = new int[] { -1, -GridWidth, 1, GridWidth };
			for(int i = 0; i < spawnList.Count; i++)
			{
				workList.Clear();
				workList.Add(i);
				// Breadth-first fill: workList grows while it is iterated, so every same-character
				// cell reachable from index i is collected.
				for(int j = 0; j < workList.Count; j++)
				{
					for(int k = 0; k < gridList.Length; k++)
					{
						int check = workList[j] + gridList[k];
						if(check < 0 || check >= spawnList.Count)
						{
							continue;
						}
						if(workList.Contains(check))
						{
							continue;
						}
						if(spawnList[check] == spawnList[workList[0]])
						{
							workList.Add(check);
						}
					}
				}
				// For a group of five, the fourth and fifth cells found get another character,
				// leaving three; restarting at i = -1 rescans the whole queue, since the new
				// characters may form groups elsewhere.
				if(workList.Count >= minBlockCount)
				{
					List<PuzzleChara> spawnTypes = new List<PuzzleChara>(SpawnCharaList);
					spawnTypes.Remove(spawnList[workList[0]]);
					// spawnTypes excludes the group's character, so rerolled cells always differ
					// from it.
					for(int j = minBlockCount - 1; j < workList.Count; j++)
					{
						int index = UnityEngine.Random.Range(0, spawnTypes.Count);
						spawnList[workList[j]] = spawnTypes[index];
					}
					// The for loop's increment turns -1 into 0, so the scan restarts from the
					// first cell on the next frame.
					i = -1;
					yield return null;
				}
			}
			spawnListReady = true;
			// A tutorial layout replaces the random one, added in reverse so that the last entry
			// is taken first by TrySpawnPiece.
			if(IsTutorial && Tutorial.SpawnList != null)
			{
				spawnList.Clear();
				for(int i = Tutorial.SpawnList.Length - 1; i >= 0; i--)
				{
					spawnList.Add(SpawnCharaList[Tutorial.SpawnList[i]]);
				}
			}
		}

		/// <summary>
		/// Queues the given layout, cancels every combo, detaches every piece and empties every
		/// cell, then restarts spawning so the board is refilled from the queue.
		/// </summary>
		public void SetRespawnList(int[] list)
		{
			spawnList.Clear();
			//末尾から渡される為、末尾から
			for(int i = list.Length - 1; i >= 0; i--)
			{
				spawnList.Add(SpawnCharaList[list[i]]);
			}
			for(int i = 0; i < comboList.Count; i++)
			{
				comboList[i].CancelCombo();
			}
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].SetPanel(null, null);
			}
			for(int i = 0; i < HexList.Length; i++)
			{
				HexList[i].SetPiece(null);
			}
			StartSpawnMode();
		}

		/// <summary>
		/// Unlike SetRespawnList this keeps the list's order and leaves the board untouched.
		/// </summary>
		public void SetSpawnList(List<PuzzleChara> list)
		{
			spawnList.Clear();
			spawnList.AddRange(list);
		}

		/// <summary>
		/// Loads the enemy stage: marks the game as setting up, may attach the tutorial, works out
		/// the battle time, shows the boss and resets score, coins and gauges. Needs BattleResult
		/// from Setup.
		/// </summary>
		public void SetBossInfo(StageInfo info)
		{
			//準備中状態にする
			IsSettingUpGame = true;
			stageInfo = info;

			var global = ResourceManager.GlobalDatabase.GetGlobalSettings();
			// A stage counts as a tutorial when its enemy id is one of the three tutorial ids in
			// global settings.
			bool isTutorial = info.EnemyData.EnemyId == global.TutorialEnemy1Id ||
				info.EnemyData.EnemyId == global.TutorialEnemy2Id ||
				info.EnemyData.EnemyId == global.TutorialEnemy3Id;

			if(isTutorial)
			{
				var prefab = ResourceManager.LoadAsset<GameObject>("PuzzleTutorial", false);
				if(prefab != null)
				{
					var obj = InstantiatePrefab(prefab, gameObject, true);
					Tutorial = obj.GetComponent<PuzzleTutorial>();
					Tutorial.Setup(this, stageInfo);
				}
			}
			maxBattleTime = global.fBattleTime;
			// TimeLimit is in hundredths of a second: 6000 gives 60 s; zero keeps the global
			// default.
			if(stageInfo.EnemyData.TimeLimit != 0)
			{
				maxBattleTime = stageInfo.EnemyData.TimeLimit / 100f;
			}
			// maxBattleTime is final before SetBattleTime below, which clamps against it.
			if(ResourceManager.PlayerData.BoostItem3)
			{
				maxBattleTime += global.fBattleBoostTime;
			}
			BossPortrait.SetVisible(true);
			BossPortrait.SetupBoss(this, stageInfo);
			touchState = ETouchState.Wait;

			SetAllDisabled(false);

			showTotalScore = BattleResult.Score = 0uL;
			UpdateTotalDamage();
			showCoins = BattleResult.RushCoin =BattleResult.CoinGain = 0;
			UpdateCoins();
			UpdateAttackGauge(0f, 0f);
			SetBattleTime(maxBattleTime);

			// Only one or two enemies have an intro root; any other count shows neither.
			IntroRoot1.SetActive(BossPortrait.EnemyCount == 1);
			IntroRoot2.SetActive(BossPortrait.EnemyCount == 2);
			//イントロ再生はリズム関連の為バトル初期化側へ移行
			//イントロ再生が終わった時点でStartGameを呼ぶ(カウントダウン開始)

			UpdateMissionText();
			var sprite = ResourceManager.LoadAsset<Sprite>(stageInfo.EnemyData.BGTextureName);
			if(sprite != null)
			{
				BGImage.sprite = sprite;
			}
		}

		/// <summary>
		/// Polled until every player model, both boss models when a second exists, the spawn layout
		/// and the audio cue sheets have loaded.
		/// </summary>
		public bool IsGameReady()
		{
			for(int i = 0; i < Models.Length; i++)
			{
				if(!Models[i].IsLoadComplete)
				{
					return false;
				}
			}
			if(!BossPortrait.Model1.IsLoadComplete)
			{
				return false;
			}
			if(BossPortrait.Model2 != null)
			{
				if(!BossPortrait.Model2.IsLoadComplete)
				{
					return false;
				}
			}
			if(!spawnListReady)
			{
				return false;
			}
			if(CriAudioManager.Instance.IsLoadingCueSheets)
			{
				return false;
			}
			return true;
		}

		public void PlayCharaFlyin()
		{
			IntroAnim.Play("Start");
			CriAudioManager.Instance.PlaySound(SoundId.SE_0510_CharaLanding);
		}

		/// <summary>
		/// Resets the follow-up counter to full, empties every cell, resets and discards all combo
		/// records, then starts spawning with isFirstSpawn set so the new pieces stay disabled
		/// until all have landed.
		/// </summary>
		public void StartFirstSpawn()
		{
			isFirstSpawn = true;
			followUpCounter = FollowUpActiveCount;
			folloUpRotTimer = FollowUpCounterRotRate;
			CountFollowUpGauge(0f, null, Vector3.zero, 1f, false, false);
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].ResetForReuse();
			}
			for(int i = 0; i < HexList.Length; i++)
			{
				HexList[i].SetPiece(null);
			}

			touchPiece = null;

			for(int i = 0; i < comboList.Count; i++)
			{
				comboList[i].Reset();
			}

			touchState = ETouchState.Wait;
			comboList.Clear();
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].SetTouchingPiece(false);
			}
			//ゲーム開始
			BossPortrait.ShowBossAura();
			StartSpawnMode();
		}

		/// <summary>
		/// Enters Playing; the first Drop-to-Wait transition in TickSpawnState also clears
		/// IsSettingUpGame, whichever comes first.
		/// </summary>
		public void StartGame()
		{
			ClearState = EClearState.Playing;
			IsSettingUpGame = false;
			SetBattleTime(maxBattleTime);
			leaderSkill.TriggerBattleStart();
		}

		/// <summary>
		/// Ignored in tutorials, while a tutorial popup blocks pause or while a quit is pending;
		/// outside Playing it only plays a buzzer.
		/// </summary>
		public void PauseGame(bool immediate)
		{
			if(IsTutorial || BlockPause || puzzleScene.PauseWindow.RequestQuit)
			{
				return;
			}
			if(ClearState != EClearState.Playing)
			{
				CriAudioManager.Instance.PlaySound(SoundId.SE_0040_Buzzer);
				return;
			}
			CriAudioManager.Instance.PlaySound(SoundId.SE_0010_OK);
			puzzleScene.PauseWindow.ShowMenu(immediate);
		}

		public bool IsPaused()
		{
			return puzzleScene.PauseWindow.IsShowing || puzzleScene.PauseWindow.RequestQuit;
		}

		/// <summary>
		/// Per-frame driver. The back button opens the pause menu, then the sub-ticks run in a
		/// fixed order: spawn state, skill state, touch state, then clear state.
		/// </summary>
		protected void Update()
		{
			if(!IsPaused() && AppClient.IsBackButton())
			{
				PauseGame(false);
			}
			// Zeroed before the pause check so coroutines using WaitForGameTime see no time pass
			// while paused.
			gameTick = 0f;
			if(IsPaused())
			{
				return;
			}
			if(HexSpace.SoundBuffer > 0f)
			{
				HexSpace.SoundBuffer -= Engine.GameDeltaTime;
			}

			UpdateFeverParticles();

			if(IsTutorial && Tutorial.PauseGame)
			{
				CountDown.speed = 0f;
				EndDrag();
				return;
			}

			if(!IsSettingUpGame)
			{
				if(!IsGameTimeOver())
				{
					leaderSkill.TriggerEveryFrame();
				}
			}
			UpdateStopSpawnTimer();
			UpdateTotalDamage();
			UpdateCoins();
			UpdateCombo();
			// Cleared before the ticks and read after them: the countdown animator only runs on
			// frames where UpdateGameTime ran.
			gameTimeUpdated = false;
			TickSpawnState();
			TickSkillState();
			TickTouchState();
			TickClearState();
			if(gameTimeUpdated)
			{
				CountDown.speed = 1f;
			}
			else
			{
				CountDown.speed = 0.0f;
			}

			// The boss only acts while playing, outside the follow-up end, outside rush, after
			// setup, before time runs out, with no blocking skill and with game time not paused.
			if(ClearState == EClearState.Playing)
			{
				if(!IsWaitFollowUpEnd)
				{
					if(!IsRushTime)
					{
						if(!IsSettingUpGame)
						{
							if(IsGameTimeOver() == false)
							{
								if(!IsAnySkillActive())
								{
									if(!PauseGameTime)
									{
										BossPortrait.TickBossAction();
									}
								}
							}
						}
					}
				}
			}
			if(updateMission)
			{
				UpdateMissionText();
				updateMission = false;
			}
		}

		/// <summary>
		/// During the follow-up, freezes the gauge and clears its particles while a skill intro or
		/// tutorial pause holds time; otherwise it resumes them.
		/// </summary>
		private void UpdateFeverParticles()
		{
			if(!IsFollowUpTime)
			{
				return;
			}
			bool tutorialPause = IsTutorial && Tutorial.PauseGame;
			bool skillIntro = IsPlayingSkillIntro();
			if(skillIntro || tutorialPause)
			{
				feverGaugeEffect.speed = 0f;
				if(!feverParticles[0].isStopped)
				{
					for(int i = 0; i < feverParticles.Length; i++)
					{
						feverParticles[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
					}
				}
			}
			else if(!skillIntro && !tutorialPause)
			{
				// Speed is set so the rest of the clip ends when FollowUpTimer does: a 2 s clip at
				// normalized time 0.5 with 4 s left plays at 0.25, stretching the remaining 1 s of
				// clip over 4 s.
				var normTime = feverGaugeEffect.GetCurrentAnimatorStateInfo(0).normalizedTime;
				feverGaugeEffect.speed = (feverGaugeAnimDuration * (1f - normTime)) / FollowUpTimer;
				if(feverParticles[0].isStopped)
				{
					for(int i = 0; i < feverParticles.Length; i++)
					{
						feverParticles[i].Play(true);
					}
				}
			}
		}

		/// <summary>
		/// Counts the spawn stop down and, on the frame it runs out with no blocking skill active,
		/// restarts spawning; if a skill is still running, TickSkillState restarts it when the
		/// skill ends.
		/// </summary>
		private void UpdateStopSpawnTimer()
		{
			if(!IsStoppingSpawn)
			{
				return;
			}
			stopSpawnTimer -= Engine.GameDeltaTime;
			if(!IsStoppingSpawn && !IsAnySkillActive())
			{
				//スキル演出終了済み
				//自然消去でマスが消えてるので再度生成モードへ
				//ここでは削除しない
				//なぜなら、次の消去アニメーションで再生成モードに入る事になるので
				StartSpawnMode();
			}
		}

		//マス生成系処理
		private void TickSpawnState()
		{
			// Spawn places at most one piece per frame; TrySpawnPiece switches to Drop when no
			// cell can be filled. Drop waits for all pieces to land only on the first fill; after
			// that it moves straight to Wait.
			switch(SpawnState)
			{
				case ESpawnState.None:
					break;
				case ESpawnState.Spawn:
					//生成中、1個ずつ生成
					for(int i = 0; i < 1; i++)
					{
						if(SpawnState != ESpawnState.Spawn)
						{
							break;
						}
						TrySpawnPiece();
					}
					break;
				case ESpawnState.Drop:
					//生成完了、落下中
					if(isFirstSpawn)
					{
						bool hasMoving = false;
						for(int i = 0; i < HexList.Length; i++)
						{
							if(!HexList[i].HasPieceReached)
							{
								hasMoving = true;
								break;
							}
						}
						if(hasMoving)
						{
							break;
						}
					}
					//全ピース所定位置に辿り着いた
					SpawnState = ESpawnState.Wait;
					IsSettingUpGame = false;
					isFirstSpawn = false;
					break;
				case ESpawnState.Wait:
					//生成、落下完了済みで何も無い状態
					break;
			}
		}

		/// <summary>
		/// combo情報からピースの繋がりを解析して処理
		/// </summary>
		public void RegisterCombos()
		{
			// Uses follow-up grouping while the follow-up timer runs or in its last-process step,
			// normal grouping otherwise, and always restarts spawning to refill cleared cells.
			if(FollowUpTimer > 0f || followUpState == EFollowUpEnd.WaitLastProcess)
			{
				RegisterFollowUpPieces();
			}
			else
			{
				RegisterComboPieces();
			}
			StartSpawnMode();
		}

		/// <summary>
		/// Starts pulsing any pending normal combo, then finishes every unfinished normal combo at
		/// once; follow-up combos are left to their own timers.
		/// </summary>
		public void FinishCurrentCombos()
		{
			CheckPulseStart();
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				comboList[i].FinishComboImmediate();
			}
		}

		/// <summary>
		/// Hint search. Cells are filtered as in match registration and cells held by active normal
		/// combos are removed. A group of exactly three is then sought for which some other cell
		/// holds a matchable piece (from) and the group has an occupied orthogonal neighbour
		/// outside it (to). Returns the group, or an empty list with both outputs null.
		/// </summary>
		public List<HexSpace> GetAutoMatchSuggestion(out HexSpace from, out HexSpace to)
		{
			int startIndex = 0;
			List<HexSpace> workList = new List<HexSpace>();
			List<HexSpace> wholeList = new List<HexSpace>();
			List<HexSpace> secondList = new List<HexSpace>();
			List<HexSpace> retList = new List<HexSpace>();
			wholeList.AddRange(HexList);

			// During a drag, the dragged piece's cell is left out, but it is exempt from the
			// settled-piece check below.
			HexSpace dragFrom = touchPiece == null ? null : touchPiece.AssignedSpace;
			if(dragFrom != null && IsDraggingSpace)
			{
				wholeList.Remove(dragFrom);
			}

			for(int i = wholeList.Count - 1; i >= 0; i--)
			{
				if(wholeList[i].AssignedPiece == null)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.IsVoid || wholeList[i].AssignedPiece.IsBlankType)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.IsPlayingPieceEffect)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(!wholeList[i].IsPieceNearSpace() && wholeList[i] != dragFrom)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.CantMatch)
				{
					wholeList.RemoveAt(i);
					continue;
				}
			}
			// For a pulsing combo, only cells whose current piece still belongs to it are removed,
			// so a piece that has moved into such a cell can still be suggested.
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsSpecialUse)
				{
					continue;
				}
				if(comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				for(int j = 0; j < comboList[i].BlockList.Count; j++)
				{
					HexSpace hex = comboList[i].BlockList[j];
					if(comboList[i].IsPulsing)
					{
						if(comboList[i].ContainsPiece(hex.AssignedPiece))
						{
							wholeList.Remove(hex);
						}
					}
					else
					{
						wholeList.Remove(hex);
					}
				}
			}
			// secondList keeps all candidates so the search for a fourth matching cell is not
			// narrowed as groups are removed from wholeList.
			secondList.AddRange(wholeList);
			for(; startIndex < wholeList.Count; startIndex++)
			{
				if(wholeList[startIndex].AssignedPiece == null)
				{
					continue;
				}
				workList.Clear();
				workList.Add(wholeList[startIndex]);
				for(int i = 0; i < workList.Count; i++)
				{
					GetAdjacentMatchHexList(wholeList, workList, workList[i]);
				}
				// Only groups exactly one short of a combo are used for hints.
				if(workList.Count == minBlockCount - 1)
				{
					for(int i = secondList.Count - 1; i >= 0; i--)
					{
						if(workList.Contains(secondList[i]))
						{
							continue;
						}
						if(workList[0].AssignedPiece.CanMatchWith(secondList[i].AssignedPiece))
						{
							from = secondList[i];
							Vector2[] tmp = new Vector2[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1) };
							for(int j = 0; j < workList.Count; j++)
							{
								for(int k = 0; k < tmp.Length; k++)
								{
									var _space = GetSpaceAt(workList[j].Position + tmp[k]);
									if(_space == null || _space.AssignedPiece == null || workList.Contains(_space))
									{
										continue;
									}
									to = _space;
									retList.AddRange(workList);
									return retList;
								}
							}
						}
					}
				}
				// The group, including the start cell, leaves wholeList, so decrementing
				// startIndex makes the loop visit the entry that moved into its place.
				for(int i = 0; i < workList.Count; i++)
				{
					wholeList.Remove(workList[i]);
				}
				startIndex--;
			}
			
			from = null;
			to = null;
			return retList;
		}

		/// <summary>
		/// Appends to retList every candidate cell orthogonally adjacent to space whose piece
		/// CanMatchWith space's piece. Callers loop over retList while it grows, giving a
		/// breadth-first flood fill.
		/// </summary>
		private void GetAdjacentMatchHexList(List<HexSpace> workList, List<HexSpace> retList, HexSpace space)
		{
			for(int i = 0; i < workList.Count; i++)
			{
				if(workList[i] == space)
				{
					continue;
				}
				if(workList[i].AssignedPiece == null)
				{
					continue;
				}
				Vector2 vec = space.Position - workList[i].Position;
				float x = Mathf.Abs(vec.x);
				float y = Mathf.Abs(vec.y);
				// Adjacent means exactly one step on one axis; a diagonal (1,1) is rejected.
				if((x == 1f && y == 0f) || (x == 0f && y == 1f))
				{
					if(!workList[i].AssignedPiece.CanMatchWith(space.AssignedPiece))
					{
						continue;
					}
					if(retList.Contains(workList[i]))
					{
						continue;
					}
					retList.Add(workList[i]);
				}
			}
		}

		/// <summary>
		/// Flood fill like the one above, but pieces must share the same character and the same
		/// piece data, not just CanMatchWith; baseSpace is always the first entry, even if empty.
		/// </summary>
		public List<HexSpace> GetConnectedSameHexList(HexSpace baseSpace)
		{
			List<HexSpace> retList = new List<HexSpace>();

			List<HexSpace> workList = new List<HexSpace>();
			List<PieceBase> workPiece = new List<PieceBase>();
			GetPieceList(workPiece, false);
			PieceToHexList(workList, workPiece);

			retList.Add(baseSpace);

			for(int i = 0; i < retList.Count; i++)
			{
				GetAdjacentSameHexList(workList, retList, retList[i]);
			}

			return retList;
		}

		private void GetAdjacentSameHexList(List<HexSpace> workList, List<HexSpace> retList, HexSpace space)
		{
			PieceBase current = space.AssignedPiece;
			if(current == null)
			{
				return;
			}

			for(int i = 0; i < workList.Count; i++)
			{
				if(workList[i] == space)
				{
					continue;
				}
				if(workList[i].AssignedPiece == null)
				{
					continue;
				}
				PieceBase target = workList[i].AssignedPiece;
				if(target.CharaInfo != current.CharaInfo)
				{
					continue;
				}
				if(target.PieceType.PieceData != current.PieceType.PieceData)
				{
					continue;
				}
				if(retList.Contains(workList[i]))
				{
					continue;
				}
				Vector2 vec = space.Position - workList[i].Position;
				float x = Mathf.Abs(vec.x);
				float y = Mathf.Abs(vec.y);
				if((x == 1f && y == 0f) || (x == 0f && y == 1f))
				{
					retList.Add(workList[i]);
				}
			}
		}

		/// <summary>
		/// Staggers every unfinished follow-up combo's pop: the first fires after 0.01 s, and each
		/// next one waits for the previous combo's pop time plus the piece pop delay. Pop times 0.5
		/// and 0.3 with delay 0.1 give 0.01, 0.61 and 1.01.
		/// </summary>
		public void AttackAllFollowUp()
		{
			float popCount = 0f;
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || !comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				// The pop delay is read from the first pooled piece, so at least one piece must
				// exist.
				comboList[i].SetPulseTimer(0.01f + popCount);
				popCount += comboList[i].GetFollowUpPopTime() + pieceList[0].FollowUpPopDelay;
			}
		}

		/// <summary>
		/// Cancels the combo only if it is an unfinished follow-up combo; anything else is ignored.
		/// </summary>
		public void ResetFollowUpCombo(ComboData combo)
		{
			if(combo == null || combo.IsDone || !combo.IsFollowUpCombo)
			{
				return;
			}
			combo.CancelCombo();
		}

		public void ResetFollowUpCombos(List<ComboData> list)
		{
			for(int i = 0; i < list.Count; i++)
			{
				ResetFollowUpCombo(list[i]);
			}
		}

		public void ResetAllFollowUpCombos()
		{
			ResetFollowUpCombos(comboList);
		}

		/// <summary>
		/// Groups matchable pieces during the follow-up period. Each group is merged into an
		/// existing follow-up combo that shares a cell with it, or becomes a new follow-up combo if
		/// it has at least four cells.
		/// </summary>
		private void RegisterFollowUpPieces()
		{
			// During the end sequence, only the last-process step may still register.
			if(BlockMatching || (IsProcessingFollowUpEnd && followUpState != EFollowUpEnd.WaitLastProcess))
			{
				return;
			}
			int startIndex = 0;
			List<HexSpace> workList = new List<HexSpace>();
			List<HexSpace> wholeList = new List<HexSpace>();
			wholeList.AddRange(HexList);

			HexSpace dragFrom = touchPiece == null ? null : touchPiece.AssignedSpace;
			if(dragFrom != null && IsDraggingSpace)
			{
				wholeList.Remove(dragFrom);
			}

			for(int i = wholeList.Count - 1; i >= 0; i--)
			{
				if(wholeList[i].AssignedPiece == null)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.IsVoid || wholeList[i].AssignedPiece.IsBlankType)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.IsPlayingPieceEffect)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(!wholeList[i].IsPieceNearSpace() && wholeList[i] != dragFrom)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.CantMatch)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				// Unlike normal registration, pieces with no character are left out here.
				if(!HasStandChara(wholeList[i].AssignedPiece.CharaInfo))
				{
					wholeList.RemoveAt(i);
					continue;
				}
			}
			//使用中のコンボは予め削除しておく
			List<int> followUpIndexList = new List<int>();
			// Cells of normal combos are removed up front; follow-up combos are only noted by
			// index, so new groups can merge into them.
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsSpecialUse)
				{
					continue;
				}
				if(comboList[i].IsFollowUpCombo)
				{
					followUpIndexList.Add(i);
				}
				else
				{
					for(int j = 0; j < comboList[i].BlockList.Count; j++)
					{
						wholeList.Remove(comboList[i].BlockList[j]);
					}
				}
			}
			for(; startIndex < wholeList.Count; startIndex++)
			{
				if(wholeList[startIndex].AssignedPiece == null)
				{
					continue;
				}
				workList.Clear();
				workList.Add(wholeList[startIndex]);
				for(int i = 0; i < workList.Count; i++)
				{
					GetAdjacentMatchHexList(wholeList, workList, workList[i]);
				}
				// A Partial merge counts as another combo and extends the follow-up time by
				// FollowUpBonusTime per added cell: growing from 4 to 6 cells with a 0.5 s bonus
				// adds 1 s, capped by SetFollowUpTime at FollowUpActiveTime.
				bool merged = false;
				for(int i = 0; i < followUpIndexList.Count; i++)
				{
					int targetIndex = followUpIndexList[i];
					int prevCount = comboList[targetIndex].BlockList.Count;
					EMatchState check = CheckMergeCombos(comboList[targetIndex], workList);
					merged = check != EMatchState.None;
					if(merged)
					{
						// A Full merge means the group is exactly the combo's cells, so nothing is
						// added, but the skill and boss match handlers still run.
						if(check == EMatchState.Partial)
						{
							AddComboCount(1, comboList[targetIndex].GetCenterPos());
							int diff = comboList[targetIndex].BlockList.Count - prevCount;
							if(diff > 0)
							{
								SetFollowUpTime(FollowUpTimer + FollowUpBonusTime * diff);
							}
							comboList[targetIndex].MergeVisualPieces();
						}
						CheckMatchPoolData(comboList[targetIndex]);
						break;
					}
				}
				// A group that touched no follow-up combo and is big enough becomes a new
				// follow-up combo.
				if(!merged)
				{
					if(workList.Count >= minBlockCount)
					{
						ComboData data = GetAvailableComboData();
						data.Reset();
						data.AddToBlockList(workList);
						RegisterFollowUpCombo(data);
					}
				}
				for(int i = 0; i < workList.Count; i++)
				{
					wholeList.Remove(workList[i]);
				}
				startIndex--;
			}
		}

		/// <summary>
		/// Groups matchable pieces outside the follow-up period. A group that touches a
		/// still-running follow-up combo merges into it without extending time; otherwise a group
		/// of four or more becomes a normal combo.
		/// </summary>
		private void RegisterComboPieces()
		{
			if(BlockMatching || IsProcessingFollowUpEnd)
			{
				return;
			}
			int startIndex = 0;
			List<HexSpace> workList = new List<HexSpace>();
			List<HexSpace> wholeList = new List<HexSpace>();
			wholeList.AddRange(HexList);

			HexSpace dragFrom = touchPiece == null ? null : touchPiece.AssignedSpace;
			if(dragFrom != null && IsDraggingSpace)
			{
				wholeList.Remove(dragFrom);
			}

			for(int i = wholeList.Count - 1; i >= 0; i--)
			{
				if(wholeList[i].AssignedPiece == null)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.IsVoid || wholeList[i].AssignedPiece.IsBlankType)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.IsPlayingPieceEffect)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(!wholeList[i].IsPieceNearSpace() && wholeList[i] != dragFrom)
				{
					wholeList.RemoveAt(i);
					continue;
				}
				if(wholeList[i].AssignedPiece.CantMatch)
				{
					wholeList.RemoveAt(i);
					continue;
				}
			}
			//使用中のコンボは予め削除しておく
			List<int> followUpIndexList = new List<int>();
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsSpecialUse)
				{
					continue;
				}
				if(comboList[i].IsFollowUpCombo)
				{
					followUpIndexList.Add(i);
				}
				else
				{
					for(int j = 0; j < comboList[i].BlockList.Count; j++)
					{
						HexSpace hex = comboList[i].BlockList[j];
						// Pulsing combos only hold cells whose current piece still belongs to
						// them, so a piece that has dropped into such a cell can join a new group.
						if(comboList[i].IsPulsing)
						{
							if(comboList[i].ContainsPiece(hex.AssignedPiece))
							{
								wholeList.Remove(hex);
							}
						}
						else
						{
							wholeList.Remove(hex);
						}
					}
				}
			}
			for(; startIndex < wholeList.Count; startIndex++)
			{
				if(wholeList[startIndex].AssignedPiece == null)
				{
					continue;
				}
				workList.Clear();
				workList.Add(wholeList[startIndex]);
				for(int i = 0; i < workList.Count; i++)
				{
					GetAdjacentMatchHexList(wholeList, workList, workList[i]);
				}
				// Merging only looks at follow-up combos noted above.
				bool merged = false;
				for(int i = 0; i < followUpIndexList.Count; i++)
				{
					int targetIndex = followUpIndexList[i];
					EMatchState check = CheckMergeCombos(comboList[targetIndex], workList);
					merged = check != EMatchState.None;
					if(merged)
					{
						if(check == EMatchState.Partial)
						{
							AddComboCount(1, comboList[targetIndex].GetCenterPos());
							comboList[targetIndex].MergeVisualPieces();
						}
						break;
					}
				}
				if(!merged)
				{
					if(workList.Count >= minBlockCount)
					{
						ComboData data = GetAvailableComboData();
						data.Reset();
						data.AddToBlockList(workList);
						RegisterCombo(data);
					}
				}
				for(int i = 0; i < workList.Count; i++)
				{
					wholeList.Remove(workList[i]);
				}
				startIndex--;
			}
		}

		/// <summary>
		/// Adds to the combo streak, records a new maximum, shows the counter at pos and restarts
		/// the streak window from the bonus table, in hundredths of a second: a streak of 3 with an
		/// end time of 250 gives a 2.5 s window.
		/// </summary>
		public void AddComboCount(int count, Vector3 pos)
		{
			var config = ResourceManager.BattleDatabase.GetScoreConfig();
			ComboCount += count;
			if(ComboCount > BattleResult.MaxCombo)
			{
				BattleResult.MaxCombo = ComboCount;
				updateMission = true;
			}
			comboPopup.ShowCombo(ComboCount, pos + comboOffset);
			// Streaks past the end of the table keep using its last entry.
			if(ComboCount >= config.ComboBonusTable.Length)
			{
				ComboTimer = config.ComboBonusTable[config.ComboBonusTable.Length - 1].ComboEndTime / 100f;
			}
			else
			{
				ComboTimer = config.ComboBonusTable[ComboCount].ComboEndTime / 100f;
			}
		}

		/// <summary>
		/// Returns the score multiplier for the current streak, 1 once the window has expired
		/// (which also resets the streak); a table value of 120 gives 1.2.
		/// </summary>
		public float GetCurrentComboBonus()
		{
			if(ComboTimer <= 0f)
			{
				ComboCount = 0;
				return 1f;
			}
			var config = ResourceManager.BattleDatabase.GetScoreConfig();
			if(ComboCount >= config.ComboBonusTable.Length)
			{
				return config.ComboBonusTable[config.ComboBonusTable.Length - 1].ComboScoreBonus / 100f;
			}
			return config.ComboBonusTable[ComboCount].ComboScoreBonus / 100f;
		}

		/// <summary>
		/// The streak window is frozen during follow-up, skills, rush and paused game time, and the
		/// counter is kept on screen.
		/// </summary>
		private void UpdateCombo()
		{
			if(IsFollowUpTime || IsProcessingFollowUpEnd || IsAnySkillActive() || IsRushTime || PauseGameTime)
			{
				if(comboPopup.IsPlayingHide && ComboCount > 0)
				{
					comboPopup.ShowCombo(ComboCount, comboPopup.transform.position);
				}
				return;
			}
			if(ComboTimer <= 0f)
			{
				ComboCount = 0;
				if(!comboPopup.IsPlayingHide)
				{
					comboPopup.StartHide();
				}
			}
			else
			{
				ComboTimer -= Engine.GameDeltaTime;
				// The hide animation starts so that it ends as the window closes: with 0.3 s left
				// and a 0.5 s animation it is started with 0.3 s.
				if(ComboTimer < comboPopup.HideAnimDuration && !comboPopup.IsPlayingHide)
				{
					comboPopup.StartHide(ComboTimer);
				}
			}
		}

		/// <summary>
		/// At time-up, turns the first full skill gauge into one last combo made of all that
		/// character's pieces not already in a combo, launched from its model. Builds at most one
		/// per call and waits for it to finish before building the next.
		/// </summary>
		private void ProcFinalSkills()
		{
			if(finalSkillCombo != null)
			{
				if(!finalSkillCombo.IsDone)
				{
					return;
				}
			}
			// Main is checked before sub, and the loop stops after building one.
			for(int i = 0; i < 2; i++)
			{
				var skill = GetPlayerSkill(i);
				if(SkillCount[i] < skill.SkillActivateCount)
				{
					continue;
				}
				finalSkillCombo = GetAvailableComboData();
				finalSkillCombo.Reset();

				for(int j = 0; j < pieceList.Count; j++)
				{
					if(IsInComboList(pieceList[j]))
					{
						continue;
					}
					if(pieceList[j].CharaInfo == CharaList[i])
					{
						finalSkillCombo.AddToBlockList(pieceList[j].AssignedSpace);
					}
				}
				RegisterCombo(finalSkillCombo);
				finalSkillCombo.StartStandardPulse();
				finalSkillCombo.SetProjectileCombo(Models[i].transform.position);
				SetSkillGuage((ECharaRank)i, 0f);
				CriAudioManager.Instance.PlaySound(SoundId.SE_1070_LastBonus);
				break;
			}
		}

		/// <summary>
		/// Triggers the tap effect of every bomb piece on the board.
		/// </summary>
		public void ProcAllBombs()
		{
			int bombId = ResourceManager.GlobalDatabase.GetGlobalSettings().StandardBombPieceId;
			for(int i = 0; i < pieceList.Count; i++)
			{
				if(pieceList[i].PieceType.PieceData == null)
				{
					continue;
				}
				if(pieceList[i].PieceType.PieceData.PieceTypeId == bombId)
				{
					ProcTapEffect(pieceList[i]);
					CriAudioManager.Instance.PlaySound(SoundId.SE_1070_LastBonus);
				}
			}
		}

		/// <summary>
		/// Tap effects are refused after the follow-up timer has run out while follow-up combos
		/// remain, and for pieces without a tap effect or with one already playing.
		/// </summary>
		public void ProcTapEffect(PieceBase procPiece)
		{
			if(FollowUpTimer <= 0f && DoesFollowUpComboExist())
			{
				return;
			}
			if(!procPiece.PieceType.HasTapEffect() || procPiece.PieceType.IsPlayingEffect)
			{
				return;
			}
			procPiece.PieceType.ProcTapEff();
		}

		/// <summary>
		/// Full means the group is exactly the combo's cells, Partial that they share some cells,
		/// None that they share none.
		/// </summary>
		private enum EMatchState
		{
			Full,
			Partial,
			None,
		}
		/// <summary>
		/// On a Partial match, adds each new cell of blockList to the combo and pushes its pop back
		/// to the follow-up end. If a new cell belongs to another follow-up combo, that combo is
		/// cancelled and all its cells are taken over, so touching follow-up combos fuse into one.
		/// </summary>
		EMatchState CheckMergeCombos(ComboData combo, List<HexSpace> blockList)
		{
			EMatchState returnState = CheckFullMatch(combo.BlockList, blockList);
			if(returnState == EMatchState.Full || returnState == EMatchState.None)
			{
				return returnState;
			}
			bool foundNew = false;
			for(int i = 0; i < blockList.Count; i++)
			{
				if(!combo.BlockList.Contains(blockList[i]))
				{
					// Checks the piece, not the cell, against the other follow-up combos.
					if(IsInFollowUpCombo(blockList[i].AssignedPiece))
					{
						ComboData otherCombo = GetAssignedFollowUpCombo(blockList[i].AssignedPiece);
						List<HexSpace> visualList = new List<HexSpace>(otherCombo.BlockList);
						otherCombo.CancelCombo();
						otherCombo.Reset();
						combo.SetPulseTimer(FollowUpTimer + followUpBuffer);
						if(blockList[i] != null && blockList[i].AssignedPiece != null)
						{
							combo.AddToBlockList(visualList);
						}
					}
					else
					{
						combo.SetPulseTimer(FollowUpTimer + followUpBuffer);
						combo.AddToBlockList(blockList[i]);
					}
					foundNew = true;
				}
			}
			return returnState;
		}

		/// <summary>
		/// Starts pulsing every unfinished normal combo not yet pulsing; returns whether any
		/// started, which ProcessAutoAttack uses to skip registration on that frame.
		/// </summary>
		public bool CheckPulseStart()
		{
			bool retVal = false;
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsPulsing || comboList[i].IsFollowUpCombo || comboList[i].IsSpecialUse)
				{
					continue;
				}
				StartComboPulse(comboList[i]);
				retVal = true;
			}
			return retVal;
		}

		/// <summary>
		/// Pulses the combo and, outside rush and bomb-free tutorials, reserves one piece of a
		/// bomb-capable normal combo to become the bomb: the merge target's piece first, then the
		/// dragged piece if its cell is in the combo, then the first occupied cell.
		/// </summary>
		public void StartComboPulse(ComboData data)
		{
			data.StartStandardPulse();
			if(IsTutorial && Tutorial.NoBombs)
			{
				return;
			}
			if(!IsRushTime)
			{
				// CanCreateBomb is not checked for follow-up combos; they never reserve a bomb
				// here.
				if(!data.IsFollowUpCombo && data.CanCreateBomb())
				{
					if(data.MergeToSpace != null && data.MergeToSpace.AssignedPiece != null)
					{
						data.MergeToSpace.AssignedPiece.SetBombReserve(true);
					}
					else if(touchPiece != null && data.ContainsBlock(touchPiece.AssignedSpace))
					{
						touchPiece.SetBombReserve(true);
					}
					else
					{
						for(int i = 0; i < data.BlockList.Count; i++)
						{
							if(data.BlockList[i].AssignedPiece != null)
							{
								data.BlockList[i].AssignedPiece.SetBombReserve(true);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Commits the combo's pieces, makes the dragged piece's cell the merge target when it is
		/// part of the combo, and lets the skill and boss handlers see it; the streak and tutorial
		/// counts only rise if the combo is still unfinished after those handlers.
		/// </summary>
		public void RegisterCombo(ComboData data)
		{
			data.CommitPieceList();
			if(TouchPiece != null)
			{
				if(data.ContainsBlock(TouchPiece.AssignedSpace))
				{
					data.SetMergeToSpace(TouchPiece.AssignedSpace);
				}
			}
			// Must follow CommitPieceList and SetMergeToSpace so the handlers see the final pieces
			// and target.
			CheckMatchPoolData(data);
			if(!data.IsDone)
			{
				AddComboCount(1, data.GetCenterPos());
				if(IsTutorial && 
					TouchPiece != null &&
					data.ContainsBlock(TouchPiece.AssignedSpace))
				{
					Tutorial.AddMatchCount(1);
				}
			}
		}

		/// <summary>
		/// Marks the combo as follow-up, lets the handlers see it, then schedules its pop one
		/// buffer second after the follow-up timer ends.
		/// </summary>
		public void RegisterFollowUpCombo(ComboData data)
		{
			data.SetFollowUpCombo(true);
			CheckMatchPoolData(data);
			if(!data.IsDone)
			{
				data.SetPulseTimer(FollowUpTimer + followUpBuffer);
				data.StartFollowUpPulse();
				AddComboCount(1, data.GetCenterPos());
				if(IsTutorial &&
					TouchPiece != null &&
					data.ContainsBlock(TouchPiece.AssignedSpace))
				{
					Tutorial.AddMatchCount(1);
				}
			}
		}

		/// <summary>
		/// Reuses the first finished record or adds a new one; callers must call Reset before
		/// filling it. The list only shrinks in StartFirstSpawn.
		/// </summary>
		public ComboData GetAvailableComboData()
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone)
				{
					return comboList[i];
				}
			}
			ComboData newData = new ComboData(this);
			comboList.Add(newData);
			return newData;
		}

		public List<ComboData> GetAllActiveCombos()
		{
			List<ComboData> list = new List<ComboData>();
			for(int i = 0; i < comboList.Count; i++)
			{
				if(!comboList[i].IsDone)
				{
					list.Add(comboList[i]);
				}
			}
			return list;
		}

		public void GetAllActiveCombos(List<ComboData> list)
		{
			list.Clear();
			for(int i = 0; i < comboList.Count; i++)
			{
				if(!comboList[i].IsDone)
				{
					list.Add(comboList[i]);
				}
			}
		}

		/// <summary>
		/// Returns unfinished combos that are pulsing; whether they are follow-up combos is not
		/// checked.
		/// </summary>
		public List<ComboData> GetActiveNormalCombos()
		{
			List<ComboData> list = new List<ComboData>();
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone)
				{
					continue;
				}
				if(!comboList[i].IsPulsing)
				{
					continue;
				}
				list.Add(comboList[i]);
			}
			return list;
		}

		/// <summary>
		/// Compares cell lists: {A,B,C,D} against {C,D,E,F} is Partial, against {D,C,B,A} is Full,
		/// against {E,F} is None; a smaller subset such as {A,B} is Partial with nothing new.
		/// </summary>
		private EMatchState CheckFullMatch(List<HexSpace> list1, List<HexSpace> list2)
		{
			EMatchState retState = EMatchState.None;
			bool foundNew = false;
			for(int i = 0; i < list2.Count; i++)
			{
				bool found = false;
				for(int j = 0; j < list1.Count; j++)
				{
					if(list1[j] == list2[i])
					{
						found = true;
						retState = EMatchState.Partial;
						break;
					}
				}
				if(!found)
				{
					foundNew = true;
				}
			}
			// Full needs every cell of list2 in list1 and equal counts.
			if(retState == EMatchState.Partial)
			{
				if(!foundNew && list1.Count == list2.Count)
				{
					retState = EMatchState.Full;
				}
			}
			return retState;
		}

		/// <summary>
		/// Tries each square shape that the group is big enough for; on a fit the list is cut down
		/// to the fitting cells and put in OrderList order.
		/// </summary>
		public bool CheckSquareShape(List<HexSpace> list, out ComboShapes shape)
		{
			shape = null;
			for(int i = 0; i < SquareShapeList.Length; i++)
			{
				if(list.Count < SquareShapeList[i].List.Length)
				{
					continue;
				}
				if(!SquareShapeList[i].IsSquare)
				{
					continue;
				}
				if(FitsComboShape(SquareShapeList[i].Shape, list, false, true))
				{
					shape = SquareShapeList[i];
					OrderList(list);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each start cell, walks the shape's step from each offset to the next, applied to the
		/// last matched cell, and takes the cell found there. A step that misses leaves the walk at
		/// the same cell, and the shape fits when the matched count equals its size; fixShape
		/// replaces the list with the fitting cells.
		/// </summary>
		public bool FitsComboShape(Shape shape, List<HexSpace> list, bool swapXY, bool fixShape)
		{
			if(list.Count < shape.List.Length)
			{
				return false;
			}
			List<HexSpace> check = new List<HexSpace>();
			List<HexSpace> rest = new List<HexSpace>();
			for(int startIndex = 0; startIndex < list.Count; startIndex++)
			{
				check.Add(list[startIndex]);
				rest.AddRange(list);
				rest.Remove(list[startIndex]);
				for(int i = 0; i < shape.List.Length - 1; i++)
				{
					// The step is the current offset minus the next one: offsets (0,0) then (1,0)
					// give (-1,0), so from cell (3,2) the walk looks for (2,2); swapXY transposes
					// the step.
					Vector2 val = shape.List[i] - shape.List[i + 1];
					if(swapXY)
					{
						val = new Vector2(val.y, val.x);
					}
					val = check[check.Count - 1].Position + val;
					// Steps that leave the grid are skipped.
					if(val.x < 0 || val.y < 0 || val.x >= gridWidth || val.y >= gridHeight)
					{
						continue;
					}
					for(int j = 0; j < rest.Count; j++)
					{
						if(val.Equals(rest[j].Position))
						{
							check.Add(rest[j]);
							rest.RemoveAt(j);
							break;
						}
					}
				}
				// check and rest are cleared after a failed start so the next start cell begins
				// fresh.
				if(check.Count == shape.List.Length)
				{
					if(fixShape)
					{
						list.Clear();
						list.AddRange(check);
					}
					return true;
				}
				check.Clear();
				rest.Clear();
			}
			return false;
		}

		/// <summary>
		/// Places the shape's offsets relative to baseSpace and collects the cells found there,
		/// skipping cells holding blank-type pieces. Shape order is set on each occupant (the
		/// shape's own order with assignOrder, otherwise 0); offsets with no cell make the list
		/// shorter.
		/// </summary>
		public List<HexSpace> GetBestShapeList(HexSpace baseSpace, Shape shape, bool assignOrder = false)
		{
			List<HexSpace> retList = new List<HexSpace>();
			if(baseSpace == null)
			{
				return retList;
			}
			for(int i = 0; i < shape.List.Length; i++)
			{
				Vector2 baseVal = shape.List[i];
				for(int j = 0; j < HexList.Length; j++)
				{
					if(retList.Contains(HexList[j]))
					{
						continue;
					}
					if(HexList[j].AssignedPiece != null && HexList[j].AssignedPiece.IsBlankType)
					{
						continue;
					}
					Vector2 val = HexList[j].Position - baseSpace.Position;
					if(val == baseVal)
					{
						if(HexList[j].AssignedPiece != null)
						{
							if(assignOrder)
							{
								HexList[j].AssignedPiece.SetShapeOrder(shape.OrderNo[i]);
							}
							else
							{
								HexList[j].AssignedPiece.SetShapeOrder(0);
							}
						}
						retList.Add(HexList[j]);
						break;
					}
				}
				if(retList.Count == shape.List.Length)
				{
					return retList;
				}
			}
			return retList;
		}

		/// <summary>
		/// Selection sort by the key x + y * (x + 1), lowest first: (0,0) gives 0, (1,0) and (0,1)
		/// both give 1, (2,0) gives 2 and (1,1) gives 3. On equal keys the entry later in the input
		/// comes first, because the scan runs backwards and only a strictly lower key replaces the
		/// best.
		/// </summary>
		public void OrderList(List<HexSpace> list)
		{
			int bestIndex = -1;
			float bestKey = -1;
			List<HexSpace> tmpList = new List<HexSpace>(list);
			list.Clear();
			while(tmpList.Count > 0)
			{
				bestIndex = -1;
				bestKey = -1;
				for(int i = tmpList.Count - 1; i >= 0; i--)
				{
					float key = tmpList[i].Position.x + (tmpList[i].Position.y * (tmpList[i].Position.x + 1));
					if(bestIndex == -1 || bestKey > key)
					{
						bestIndex = i;
						bestKey = key;
					}
				}
				list.Add(tmpList[bestIndex]);
				tmpList.RemoveAt(bestIndex);
			}
		}

		/// <summary>
		/// Only affects future spawns; pieces already on the board keep their character.
		/// </summary>
		public void BanCharaSpawn(PuzzleChara chara)
		{
			SpawnCharaList.Remove(chara);
		}

		public void UnBanCharaSpawn(PuzzleChara chara)
		{
			if(chara == null || SpawnCharaList.Contains(chara))
			{
				return;
			}
			SpawnCharaList.Add(chara);
		}

		/// <summary>
		/// Restores the spawn pool to the whole party.
		/// </summary>
		public void ClearBanList()
		{
			SpawnCharaList.Clear();
			SpawnCharaList.AddRange(CharaList);
		}

		public void SetLeaderSkillBan(bool set)
		{
			BanLeaderSkill = set;
			if(set)
			{
				leaderSkill.CancelLeaderSkills();
			}
		}

		/// <summary>
		/// Enters Spawn mode: collects every piece not in a combo that is unplaced, invisible or
		/// void into reuseList, freeing their cells, then packs pieces down each column. Does
		/// nothing while spawning is stopped or once the follow-up timer has run out during the end
		/// sequence.
		/// </summary>
		public void StartSpawnMode()
		{
			if(IsStoppingSpawn)
			{
				//スキル演出の間はブロック生成停止
				return;
			}
			// While the follow-up timer is still running, the end wait does not block spawning.
			if(IsWaitFollowUpEnd)
			{
				//フォロー終了処理中はブロック生成停止
				if(FollowUpTimer <= 0f)
				{
					return;
				}
			}
			SpawnState = ESpawnState.Spawn;
			spawnDirection = Vector3.up;
			reuseList.Clear();
			//使用可能ピースをリストに取り込む
			for(int i = 0; i < pieceList.Count; i++)
			{
				// Pieces held by any combo record are never recycled here.
				if(IsInComboList(pieceList[i]))
				{
					continue;
				}
				if(pieceList[i].AssignedSpace == null)
				{
					//配置場所なしのピース
					pieceList[i].StartHide();
					reuseList.Add(pieceList[i]);
				}
				else
				{
					if(!pieceList[i].IsVisible || pieceList[i].IsVoid)
					{
						if(pieceList[i].AssignedSpace != null)
						{
							pieceList[i].AssignedSpace.SetPiece(null);
						}
						reuseList.Add(pieceList[i]);
					}
				}
			}
			//ピースの再配置
			ReOrderPieces();
		}

		/// <summary>
		/// Commits every unfinished combo's pieces, then packs each column whose cells hold no
		/// unfinished normal combo.
		/// </summary>
		void ReOrderPieces()
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone)
				{
					continue;
				}
				comboList[i].CommitPieceList();
			}
			List<ComboData> processList = new List<ComboData>();
			// Each column is reached through its cell at Y = GridHeight - 1 and listed from there
			// toward Y = 0.
			for(int i = 0; i < HexList.Length; i++)
			{
				if(HexList[i].Position.y != GridHeight - 1)
				{
					continue;
				}
				if(IsNormalComboInRow(HexList[i].Position.x))
				{
					//通常コンボが存在する列はスキップ
					continue;
				}
				var workList = GetRowList(HexList[i], new Vector3(0, -1));
				StackRow(workList);
			}
		}

		/// <summary>
		/// Packs the occupied pieces of one column toward its first entry. Follow-up and special
		/// combo cells, gravity-free pieces and pieces playing effects are left out, so they
		/// neither move nor receive a piece.
		/// </summary>
		private void StackRow(List<HexSpace> workList)
		{
			List<int> blockList = new List<int>();
			for(int i = workList.Count - 1; i >= 0; i--)
			{
				if(workList[i].AssignedPiece == null)
				{
					continue;
				}
				ComboData combo = GetAssignedCombo(workList[i]);
				if(combo != null)
				{
					if(combo.IsFollowUpCombo || combo.IsSpecialUse)
					{
						workList.RemoveAt(i);
						continue;
					}
				}
				// A gravity-free piece that blocks gravity splits the column into separate stacks.
				if(!workList[i].AssignedPiece.PieceType.HasGravity)
				{
					if(workList[i].AssignedPiece.PieceType.BlocksGravity)
					{
						blockList.Add(workList[i].Y);
					}
					workList.RemoveAt(i);
				}
				else
				{
					if(workList[i].AssignedPiece.IsPlayingPieceEffect)
					{
						workList.RemoveAt(i);
					}
				}
			}
			// Blockers are collected in ascending Y, and the segments run from the highest down:
			// with blockers at Y 2 and 4 and a height of 6, the stacks are Y 4..5, 2..3 and 0..1,
			// so no piece passes a blocker.
			if(blockList.Count > 0)
			{
				List<HexSpace> list = new List<HexSpace>();
				int highY = GridHeight;
				int lowY = 0;
				for(int i = blockList.Count - 1; i >= -1; i--)
				{
					if(i == -1)
					{
						lowY = 0;
					}
					else
					{
						lowY = blockList[i];
					}
					list.Clear();
					for(int j = 0; j < workList.Count; j++)
					{
						if(workList[j].Y >= lowY && workList[j].Y < highY)
						{
							list.Add(workList[j]);
						}
					}
					StackRowPieces(list);
					if(i >= 0)
					{
						highY = blockList[i];
					}
				}
			}
			else
			{
				StackRowPieces(workList);
			}
		}

		/// <summary>
		/// For each empty cell in order, pulls in the piece of the nearest later occupied cell:
		/// [empty, A, empty, B] becomes [A, B, empty, empty]. Returns whether anything moved.
		/// </summary>
		private bool StackRowPieces(List<HexSpace> list)
		{
			bool hasMoved = false;
			for(int i = 0; i < list.Count - 1; i++)
			{
				if(list[i].AssignedPiece != null)
				{
					continue;
				}
				HexSpace from = null;
				for(int j = i + 1; j < list.Count; j++)
				{
					if(list[j].AssignedPiece != null)
					{
						from = list[j];
						break;
					}
				}
				if(from == null)
				{
					return hasMoved;
				}
				hasMoved = true;
				PieceBase prev = from.AssignedPiece;
				// The dragged piece keeps its raised canvas priority; every other moved piece is
				// put back to its base.
				if(prev != touchPiece)
				{
					prev.SetCanvasPriority(prev.BaseCanvasPriority);
				}
				from.SetPiece(null);
				list[i].SetPiece(prev);
			}
			return hasMoved;
		}

		public int GetElementalCount(PieceTypeData type)
		{
			int count = 0;
			for(int i = 0; i < pieceList.Count; i++)
			{
				if(pieceList[i].PieceType.PieceData == null)
				{
					continue;
				}
				if(pieceList[i].PieceType.PieceData.PieceTypeId == type.PieceTypeId)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Restarts spawning and refreshes the gauge, then holds automatic match registration off
		/// for 0.25 s.
		/// </summary>
		public void RePopulateBlocks()
		{
			StartSpawnMode();
			UpdateFollowUpGauge();
			if(TouchState == ETouchState.Wait)
			{
				touchPiece = null;
			}
			// ProcessAutoAttack counts this down before it may register new matches.
			autoAttackDelay = 0.25f;
		}

		public void ReAssignPieceChara(List<PieceBase> list, PuzzleChara chara, PieceTypeData type)
		{
			if(list == null || list.Count <= 0)
			{
				return;
			}
			for(int i = 0; i < list.Count; i++)
			{
				ReAssignPiece(list[i], chara, type);
			}
			UpdateFollowUpGauge();
		}

		public void ReAssignPieceChara(PieceBase piece, PuzzleChara chara, PieceTypeData type, bool noEffect = false)
		{
			if(piece == null)
			{
				return;
			}
			ReAssignPiece(piece, chara, type, noEffect);
			UpdateFollowUpGauge();
		}

		/// <summary>
		/// Resets the piece and gives it a new character and type. If neither is given, or the
		/// elemental limit is reached, a random character from the spawn pool is used. A change or
		/// erase effect is shown when an explicit assignment is accepted or the piece carried an
		/// erase prefab, unless noEffect is set.
		/// </summary>
		private void ReAssignPiece(PieceBase piece, PuzzleChara chara, PieceTypeData type, bool noEffect = false)
		{
			var erasePrefab = piece.SkillEraseEffectPrefab;
			piece.ResetForReuse();

			bool showChangeEffect = erasePrefab != null;
			// The erase prefab is read before ResetForReuse so it survives the reset.
			if((chara == null && type == null) || !CheckElementalCount(type))
			{
				int index = UnityEngine.Random.Range(0, SpawnCharaList.Count);
				chara = SpawnCharaList[index];
			}
			else
			{
				showChangeEffect = true;
			}
			// Skill results pass noEffect to hide the change effect.
			if(noEffect)
			{
				//スキルによるリザルトはエフェクトOFF
				showChangeEffect = false;
			}
			if(showChangeEffect)
			{
				if(erasePrefab != null)
				{
					piece.SetSkillErasePrefab(erasePrefab);
					piece.PlaySkillEraseEffect();
				}
				else
				{
					piece.PlayChangeEffect(1f);
				}
			}
			piece.SetPanel(chara, type);
			piece.StartShow();

			if(TouchState == ETouchState.Wait)
			{
				touchPiece = null;
			}
			autoAttackDelay = 0.1f;
		}

		/// <summary>
		/// Null or non-elemental types always pass; an elemental type passes while fewer than
		/// MaxElementals pieces on the board carry its id.
		/// </summary>
		private bool CheckElementalCount(PieceTypeData type)
		{
			if(type == null || !PieceType.IsElemental(type))
			{
				return true;
			}
			return GetElementalCount(type) < MaxElementals;
		}

		/// <summary>
		/// x is a column index; true when an unfinished normal combo holds a cell in that column.
		/// </summary>
		private bool IsNormalComboInRow(float x)
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsFollowUpCombo || comboList[i].IsSpecialUse)
				{
					continue;
				}
				if(comboList[i].ContainsSpaceAt(x))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when a gravity-blocking, gravity-free piece sits in the same column at a lower Y
		/// than the given cell.
		/// </summary>
		private bool HasBlockSpaceInRow(HexSpace space)
		{
			var list = GetRowList(space, new Vector3(0, -1));
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].Y >= space.Y)
				{
					continue;
				}
				if(list[i].AssignedPiece == null)
				{
					continue;
				}
				if(!list[i].AssignedPiece.PieceType.HasGravity)
				{
					if(list[i].AssignedPiece.PieceType.BlocksGravity)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the first suitable empty cell, scanning HexList from the end, skipping columns
		/// with an unfinished normal combo or a blocker at lower Y. When no cell qualifies, the
		/// spawn phase ends and Drop begins.
		/// </summary>
		private bool TrySpawnPiece()
		{
			HexSpace valid = null;
			for(int i = HexList.Length - 1; i >= 0; i--)
			{
				if(HexList[i].AssignedPiece == null)
				{
					//通常コンボ処理中の列はスキップ
					if(IsNormalComboInRow(HexList[i].Position.x))
					{
						continue;
					}
					//下方に落下を止めるブロックが存在するならスキップ
					if(HasBlockSpaceInRow(HexList[i]))
					{
						continue;
					}
					valid = HexList[i];
					break;
				}
			}
			if(valid == null)
			{
				EndSpawnMode();
				return false;
			}
			// The queued layout is used first, then random characters.
			PuzzleChara select = null;
			if(spawnList.Count > 0)
			{
				select = spawnList[0];
				spawnList.RemoveAt(0);
			}
			else
			{
				int index = UnityEngine.Random.Range(0, SpawnCharaList.Count);
				select = SpawnCharaList[index];
			}
			SpawnPiece(valid, select);
			return true;
		}

		/// <summary>
		/// Every piece ever created; pieces are never destroyed, only hidden and reused.
		/// </summary>
		private List<PieceBase> pieceList = new List<PieceBase>();
		/// <summary>
		/// Pieces free for spawning, rebuilt by StartSpawnMode and cleared by EndSpawnMode.
		/// </summary>
		private List<PieceBase> reuseList = new List<PieceBase>();

		/// <summary>
		/// Takes and removes the first reusable piece; otherwise returns the first piece without a
		/// cell, which stays in no list, or null.
		/// </summary>
		public PieceBase GetFreePiece()
		{
			PieceBase free = null;
			if(reuseList.Count > 0)
			{
				free = reuseList[0];
				reuseList.RemoveAt(0);
			}
			else
			{
				for(int i = 0; i < pieceList.Count; i++)
				{
					if(pieceList[i].AssignedSpace == null)
					{
						return pieceList[i];
					}
				}
			}
			return free;
		}

		/// <summary>
		/// Places a reused or newly created piece into the cell, starting it offset along
		/// spawnDirection and telling the cell which axes the direction leaves at zero; pieces of
		/// the first fill stay disabled.
		/// </summary>
		private void SpawnPiece(HexSpace space, PuzzleChara charaType)
		{
			float prevPosOffset = pieceList.Count - reuseList.Count;
			PieceBase newPiece = null;
			if(reuseList.Count > 0)
			{
				newPiece = reuseList[0];
				reuseList.RemoveAt(0);
			}
			else
			{
				GameObject objPiece = InstantiatePrefab(PiecePrefab, HexRootObject);
				newPiece = objPiece.GetComponent<PieceBase>();
				newPiece.name = "Piece(" + pieceList.Count + ")";
				pieceList.Add(newPiece);
			}
			newPiece.ResetForReuse();
			// With spawnDirection up, the piece starts at (0, 500), keeping its own z.
			Vector3 fromPos = spawnDirection * 500f;
			bool unlockX = spawnDirection.x == 0;
			bool unlockY = spawnDirection.y == 0;
			fromPos.z = newPiece.transform.position.z;
			newPiece.SetPosition(fromPos);
			space.SetPiece(newPiece, unlockX, unlockY);
			newPiece.SetPanel(charaType, null);
			newPiece.StartShow();

			if(isFirstSpawn)
			{
				newPiece.SetDisabled(true);
			}
			leaderSkill.TriggerOnPieceDrop(newPiece);
		}

		/// <summary>
		/// Shows a blue damage number from a reused hidden popup or a new one, drawn above other
		/// popups.
		/// </summary>
		public void ShowScorePopup(ulong damage, Vector3 position, float scaleMult)
		{
			DamagePopup popup = null;
			for(int i = 0; i < damagePopupList.Count; i++)
			{
				if(!damagePopupList[i].IsVisible)
				{
					popup = damagePopupList[i];
					break;
				}
			}
			if(popup == null)
			{
				GameObject obj = InstantiatePrefab(DamagePrefab, PopUpRoot);
				popup = obj.GetComponent<DamagePopup>();
				damagePopupList.Add(popup);
			}
			// The scale is the inverse of the stage's x scale times scaleMult: a stage scale of
			// 0.5 and a multiplier of 2 give 4.
			float scale = 1f / transform.localScale.x;
			scale *= scaleMult;
			popup.SetBasePos(position);
			popup.transform.localScale = new Vector3(scale, scale, scale);
			popup.transform.SetAsLastSibling();
			popup.ShowBlue(damage);
		}

		/// <summary>
		/// Same as ShowScorePopup but shows a yellow coin value.
		/// </summary>
		public void ShowCoinPopup(int coin, Vector3 position, float scaleMult)
		{
			DamagePopup popup = null;
			for(int i = 0; i < damagePopupList.Count; i++)
			{
				if(!damagePopupList[i].IsVisible)
				{
					popup = damagePopupList[i];
					break;
				}
			}
			if(popup == null)
			{
				GameObject obj = InstantiatePrefab(DamagePrefab, PopUpRoot);
				popup = obj.GetComponent<DamagePopup>();
				damagePopupList.Add(popup);
			}
			float scale = 1f / transform.localScale.x;
			scale *= scaleMult;
			popup.SetBasePos(position);
			popup.transform.localScale = new Vector3(scale, scale, scale);
			popup.transform.SetAsLastSibling();
			popup.ShowYellow(coin);
		}

		public void HidePopups()
		{
			for(int i = 0; i < damagePopupList.Count; i++)
			{
				damagePopupList[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Ends the spawn phase; TickSpawnState moves from Drop to Wait.
		/// </summary>
		public void EndSpawnMode()
		{
			SpawnState = ESpawnState.Drop;
			reuseList.Clear();
		}

		public PuzzleSkillBase GetPlayerSkill(int index)
		{
			return CharaList[index].Skill;
		}

		/// <summary>
		/// A skill counts as active from activation until it reports done.
		/// </summary>
		public bool IsSkillActive(int index)
		{
			return !CharaList[index].Skill.IsSkillDone;
		}

		public bool IsSkillWaitingInput(int index)
		{
			if(!IsSkillActive(index))
			{
				return false;
			}
			return CharaList[index].Skill.IsSkillInputing;
		}

		public bool SkillAllowsNormalInput(int index)
		{
			if(!IsSkillActive(index))
			{
				return false;
			}
			return CharaList[index].Skill.AllowNormalInput;
		}

		public bool SkillPoolsMatchData(int index)
		{
			return CharaList[index].Skill.PoolMatchData;
		}

		public bool SkillPoolsComboData(int index)
		{
			return CharaList[index].Skill.PoolComboData;
		}

		public bool SkillPoolsSkillData(int index)
		{
			return CharaList[index].Skill.PoolSkillActivation;
		}

		/// <summary>
		/// Skills that allow normal input do not count as blocking; an enemy skill in progress
		/// does.
		/// </summary>
		public bool IsAnySkillActive()
		{
			for(int i = 0; i < 2; i++)
			{
				if(!IsSkillActive(i))
				{
					continue;
				}
				if(SkillAllowsNormalInput(i))
				{
					continue;
				}
				return true;
			}
			return BossPortrait.IsPlayingSkill();
		}

		public bool IsAnySkillWaitingInput()
		{
			for(int i = 0; i < 2; i++)
			{
				if(IsSkillWaitingInput(i))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsPlayingSkillIntro()
		{
			for(int i = 0; i < 2; i++)
			{
				if(!IsSkillActive(i))
				{
					continue;
				}
				if(!GetPlayerSkill(i).IsIntroPlaying)
				{
					continue;
				}
				return true;
			}
			return BossPortrait.IsSkillIntroPLaying();
		}

		/// <summary>
		/// While set, combo timers, follow-up and battle time stop advancing and the boss does not
		/// act.
		/// </summary>
		public bool PauseGameTime { get; private set; }

		public void SetGameTimePause(bool set)
		{
			PauseGameTime = set;
		}

		/// <summary>
		/// While set, both match registration methods return without grouping.
		/// </summary>
		public bool BlockMatching { get; private set; }
		public void SetBlockMatching(bool set)
		{
			BlockMatching = set;
		}

		/// <summary>
		/// While set, ActivateSkill refuses to start either skill.
		/// </summary>
		public bool BlockOtherSkills { get; private set; }
		public void SetBlockOtherSkills(bool set)
		{
			BlockOtherSkills = set;
		}

		/// <summary>
		/// Set up in the inspector by ShapeID; Shape stays null until LoadShape, which Awake calls.
		/// </summary>
		[System.Serializable]
		public class ComboShapes
		{
			public Shape Shape { get; private set; }

			public ulong ChainScore;
			public int ShapeID;

			public void LoadShape()
			{
				Shape = ResourceManager.ShapeDatabase.GetShape(ShapeID);
			}

			public bool IsSquare
			{
				get
				{
					return Shape.IsSquare;
				}
			}

			public Vector2[] List
			{
				get
				{
					return Shape.List;
				}
			}
		}

		/// <summary>
		/// On the first frame after a skill ends, redraws its gauge from the stored charge
		/// (SetSkillTimer showed skill time meanwhile), returns the model to its idle or charge
		/// motion unless rushing or no longer playing, and restarts spawning.
		/// </summary>
		private void TickSkillState()
		{
			for(int i = 0; i < 2; i++)
			{
				var skill = CharaList[i].Skill;
				if(skill.IsSkillDone && skill.WasActive)
				{
					SetSkillGuage((ECharaRank)i, SkillCount[i]);
					skill.WasActive = false;
					if(!IsRushTime && ClearState == EClearState.Playing)
					{
						if(IsFollowUpTime && i == 0)
						{
							Models[i].SetCurrentAction(ModelControl.EMotion.Charge);
						}
						else
						{
							Models[i].SetCurrentAction(ModelControl.EMotion.Base);
						}
					}
					StartSpawnMode();
				}
			}
		}

		public bool IsCutinActive
		{
			get
			{
				return IsPlayerCutinActive || IsEnemyCutinActive;
			}
		}
		public bool IsPlayerCutinActive
		{
			get
			{
				return playerCutin.IsPlaying;
			}
		}
		public bool IsEnemyCutinActive
		{
			get
			{
				return enemyCutin.IsPlaying;
			}
		}
		/// <summary>
		/// The main character's cut-in uses model 0, anyone else model 1.
		/// </summary>
		public void ShowPlayerCutin(PuzzleChara chara)
		{
			var charaDb = ResourceManager.CharacterDatabase;
			var talk = charaDb.GetCharacterBattleTalk(chara.Chara.Id, EBattleTalkType.Skill);
			if(IsMainChara(chara))
			{
				playerCutin.Activate(Models[0].BaseModel, talk, 0f, 1.2f);
			}
			else
			{
				playerCutin.Activate(Models[1].BaseModel, talk, 0f, 1.2f);
			}
		}
		/// <summary>
		/// The line spoken is chosen by the skill's position in the enemy's skill list, 0 if it is
		/// not there; VisualUser 2 uses the second boss model.
		/// </summary>
		public void ShowEnemyCutin(EnemyData chara, EnemySkillData skill)
		{
			var charaDb = ResourceManager.CharacterDatabase;
			int index = 0;
			for(int i = 0; i < chara.SkillData.Length; i++)
			{
				if(chara.SkillData[i] == skill)
				{
					index = i;
					break;
				}
			}
			// The position in SkillData is cast directly to the talk type.
			var talk = charaDb.GetEnemyBattleTalk(chara.EnemyId, (EEnemyBattleTalkType)index);
			if(skill.VisualUser != 2)
			{
				enemyCutin.Activate(BossPortrait.Model1.BaseModel, talk, 0f, 1.2f);
			}
			else
			{
				enemyCutin.Activate(BossPortrait.Model2.BaseModel, talk, 0f, 1.2f);
			}
		}

		/// <summary>
		/// Per-frame touch, timer and combo work while Playing.
		/// </summary>
		private void TickTouchState()
		{
			if(ClearState != EClearState.Playing)
			{
				return;
			}
			TickPieceEffets();
			// While a blocking skill runs, only normal combos tick, battle time only runs while a
			// skill waits for input (running out cancels both skills), and the method returns
			// before any input is read.
			if(IsAnySkillActive() && !PauseGameTime)
			{
				for(int i = 0; i < comboList.Count; i++)
				{
					if(!comboList[i].IsFollowUpCombo)
					{
						comboList[i].TickData();
					}
				}
				// Skills that wait for player input still cost battle time.
				if(IsAnySkillWaitingInput())
				{
					UpdateGameTime();
					if(battleTimer <= 0f)
					{
						for(int i = 0; i < 2; i++)
						{
							CharaList[i].Skill.CancelSkill();
						}
					}
				}
				UpdateAttackTime();
				feverGaugeEffect.speed = 0f;
				return;
			}
			// Outside skills, every combo ticks and either the follow-up timer or the battle timer
			// advances, never both.
			bool isFeverGauge = false;
			if(!PauseGameTime)
			{
				for(int i = 0; i < comboList.Count; i++)
				{
					comboList[i].TickData();
				}

				if(!IsSettingUpGame)
				{
					// The follow-up timer is held at full while the fever start effect plays.
					if(FollowUpTimer > 0f)
					{
						if(!feverStart.IsComplete)
						{
							SetFollowUpTime(FollowUpActiveTime);
						}
						else
						{
							FollowUpTimer -= Engine.GameDeltaTime;
							gameTick = Engine.GameDeltaTime;
						}
						UpdateFollowUpGauge();
						// When the timer runs out, a drag in progress is released with the timer
						// briefly at 1, so RegisterCombos uses follow-up grouping and
						// StartSpawnMode is not refused.
						if(FollowUpTimer <= 0f)
						{
							FollowUpTimer = 1f;
							EndDrag();
							FollowUpTimer = 0f;
						}
						isFeverGauge = true;
					}
					else
					{
						// Battle time is frozen for the whole follow-up end sequence.
						CheckFollowUpEnd();
						if(!IsWaitFollowUpEnd)
						{
							if(!IsGameTimeOver())
							{
								UpdateGameTime();
							}
						}
					}
				}
				UpdateAttackTime();
			}
			if(IsFollowUpTime && !isFeverGauge)
			{
				feverGaugeEffect.speed = 0f;
			}

			// During the follow-up end or while the start effect plays, pieces are disabled and no
			// input is read; automatic matching continues only in the last-process step.
			if(IsProcessingFollowUpEnd || !feverStart.IsComplete)
			{
				SetAllDisabled(true);
				if(followUpState == EFollowUpEnd.WaitLastProcess && feverStart.IsComplete)
				{
					ProcessAutoAttack();
				}
				return;
			}
			ProcessAutoAttack();
			switch(TouchState)
			{
				// No touch input until spawning and dropping have finished.
				case ETouchState.Wait:
					//生成、落下完了まで待機
					if(SpawnState < ESpawnState.Wait)
					{
						return;
					}
					if(IsGameTimeOver())
					{
						TickGameTimeOver();
					}
					else
					{
						// Resetting the end state here means the time-up sequence always starts at
						// its first step.
						EndCheckState = EEndCheckState.TimeUp;
						SetAllDisabled(false);
						HintTimer += Engine.GameDeltaTime;
						if(HintTimer >= HintTime)
						{
							HighlightHint();
						}
						CheckPieceTouch(0);
					}
					break;
				case ETouchState.Drag:
					SetAllDisabled(false);
					TickDrag();
					break;
			}
		}

		//ゲーム時間がらみを待つときはこちら
		//フォロー時間物を待つときは以下コルーチンにしないと止まる
		public IEnumerator WaitForGameTime(float time, PuzzleSkillBase skill = null)
		{
			// Waits a span of game time: each frame subtracts gameTick, which is zero on frames
			// where neither timer advanced, so paused or frozen frames do not count; a cancelled
			// skill ends the wait at once.
			while(time > 0f)
			{
				yield return null;
				if(skill != null && skill.IsCancelSkill)
				{
					time = 0f;
				}
				else
				{
					time -= gameTick;
				}
			}
		}

		/// <summary>
		/// Highlights a possible move, or clears highlights when none is found. Tutorials never get
		/// hints, and an unfinished follow-up combo hides them and resets the hint timer.
		/// </summary>
		private void HighlightHint()
		{
			if(IsTutorial)
			{
				//チュートリアルではヒント禁止
				return;
			}
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone)
				{
					continue;
				}
				if(comboList[i].IsFollowUpCombo)
				{
					//フォロー中はヒント禁止
					HideHint(true);
					return;
				}
			}
			HexSpace from = null;
			HexSpace to = null;
			var list = GetAutoMatchSuggestion(out from, out to);
			if(from == null || list.Count == 0)
			{
				//候補なしならヒントを消す
				HideHint(false);
				return;
			}
			from.AssignedPiece.ShowHint(true);
			for(int i = 0; i < list.Count; i++)
			{
				list[i].AssignedPiece.ShowHint(true);
			}
			// Every other occupied cell shows its non-hint look.
			for(int i = 0; i < HexList.Length; i++)
			{
				if(HexList[i] == from || HexList[i].AssignedPiece == null)
				{
					continue;
				}
				if(list.Contains(HexList[i]))
				{
					continue;
				}
				HexList[i].AssignedPiece.ShowHint(false);
			}
		}

		/// <summary>
		/// Clears the hint look on all pieces; resetTimer restarts the wait before hints return.
		/// </summary>
		public void HideHint(bool resetTimer)
		{
			if(resetTimer)
			{
				HintTimer = 0f;
			}
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].ShowHint(false);
			}
		}

		void TickPieceEffets()
		{
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].TickConstantEff();
			}
		}

		/// <summary>
		/// Runs every frame after time is over, stepping through the end sequence: time-up display,
		/// final skills, bombs, then win or loss.
		/// </summary>
		private void TickGameTimeOver()
		{
			//残り攻撃を出すために終了猶予処理を行うとそれが終わるまで演出が始まらない
			SetStopSpawnTimer(1f);
			// The spawn stop is renewed to 1 s every frame, so no refill runs during the end
			// sequence except where StartSpawnMode is called after bombs.
			SetAllDisabled(true);
			// Any running follow-up is cut to at most 0.5 s.
			if(IsFollowUpTime)
			{
				if(FollowUpTimer > 0.5f)
				{
					SetFollowUpTime(0.5f);
				}
			}
			switch(EndCheckState)
			{
				case EEndCheckState.TimeUp:
					// showTimeUp is only set by UpdateGameTime on the frame the battle timer
					// crosses zero; combos are finished at once unless a rush is possible.
					if(showTimeUp)
					{
						if(!CanEnterRush())
						{
							FinishCurrentCombos();
						}
						CriAudioManager.Instance.PlaySound(SoundId.SE_0560_Timeup);
						timeUpDisplay.PlayEffect(1f);
						showTimeUp = false;
					}
					else if(timeUpDisplay.IsComplete)
					{
						// Inside a rush the sequence skips straight to End.
						if(IsRushTime)
						{
							BlockSkillCharge = true;
							EndCheckState = EEndCheckState.End;
						}
						else
						{
							// Waits for any follow-up and piece effects before firing final
							// skills.
							if(IsWaitFollowUpEnd || FollowUpTimer > 0f)
							{
								return;
							}
							if(IsProcessingPieceEffects())
							{
								return;
							}
							BlockSkillCharge = true;

							// Pulses pending combos until every combo is done, then moves on.
							ProcFinalSkills();
							if(IsProcessingAttacks())
							{
								CheckPulseStart();
							}
							else
							{
								EndCheckState = EEndCheckState.ProcSkills;
							}
						}
					}
					break;
				// After attacks, all bombs are triggered; if a rush will follow, special pieces
				// become standard ones first.
				case EEndCheckState.ProcSkills:
					BlockSkillCharge = true;
					if(IsProcessingAttacks())
					{
						CheckPulseStart();
					}
					else
					{
						// The bombs clear cells, so StartSpawnMode is expected to be needed once
						// they finish.
						ProcAllBombs();
						if(CanEnterRush())
						{
							AssignAllStandardPieces();
						}
						EndCheckState = EEndCheckState.ProcBombs;
					}
					break;
				// Waits for the bombs, then refills the board before deciding the result.
				case EEndCheckState.ProcBombs:
					if(IsProcessingAttacks())
					{
						CheckPulseStart();
					}
					else
					{
						//ボム爆発後にマス生成モードに入ってる筈
						StartSpawnMode();
						EndCheckState = EEndCheckState.End;
					}
					break;
				// The boss's life decides the outcome; StartLost may defer itself and runs again
				// on later frames.
				case EEndCheckState.End:
					if(BossPortrait.Life <= 0uL)
					{
						StartWin();
					}
					else
					{
						StartLost();
					}
					break;
			}
		}

		public bool IsProcessingPieceEffects()
		{
			for(int i = 0; i < pieceList.Count; i++)
			{
				if(pieceList[i].PieceType.IsPlayingEffect)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gives every non-void piece that is neither standard nor a bomb a random character.
		/// </summary>
		private void AssignAllStandardPieces()
		{
			for(int i = 0; i < pieceList.Count; i++)
			{
				if(pieceList[i].IsVoid)
				{
					continue;
				}
				if(!pieceList[i].IsStandardType && !pieceList[i].IsBombType)
				{
					ReAssignPiece(pieceList[i], null, null);
				}
			}
		}

		/// <summary>
		/// ProcessAutoAttack registers no matches until this reaches zero.
		/// </summary>
		private float autoAttackDelay;

		/// <summary>
		/// Registers matches automatically every frame, not only when a drag ends: it starts
		/// pending combo pulses or, if none started, groups pieces in follow-up or normal mode.
		/// </summary>
		public void ProcessAutoAttack()
		{
			// The delay keeps counting down even after time is over.
			autoAttackDelay -= Engine.GameDeltaTime;
			if(IsGameTimeOver())
			{
				return;
			}

			if(autoAttackDelay > 0f)
			{
				return;
			}

			bool attack = CheckPulseStart();
			if(!attack)
			{
				if(IsFollowUpTime)
				{
					RegisterFollowUpPieces();
				}
				else
				{
					RegisterComboPieces();
				}
			}
		}

		public void WaitAutoAttack(float duration)
		{
			autoAttackDelay = duration;
		}

		/// <summary>
		/// Never over during setup or while a blocking skill runs; a dead boss ends the battle
		/// outside rush, while in rush only the timer ends it.
		/// </summary>
		private bool IsGameTimeOver()
		{
			if(IsSettingUpGame)
			{
				return false;
			}
			if(IsAnySkillActive())
			{
				return false;
			}
			//RushTimeに入ってなければHP0も終了扱い
			//入ってればタイムが0になるまで攻撃可能
			if(BossPortrait.Life <= 0uL && !IsRushTime)
			{
				return true;
			}
			if(battleTimer <= 0f)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clamped to 0..maxBattleTime, and the clock display is updated.
		/// </summary>
		public void SetBattleTime(float time)
		{
			battleTimer = time;
			battleTimer = Mathf.Clamp(battleTimer, 0f, maxBattleTime);
			UpdateAttackGauge(battleTimer, maxBattleTime);
		}

		/// <summary>
		/// Adds or removes time with the same clamp as SetBattleTime.
		/// </summary>
		public void AddAttackTime(float time)
		{
			battleTimer += time;
			battleTimer = Mathf.Clamp(battleTimer, 0f, maxBattleTime);
			UpdateAttackGauge(battleTimer, maxBattleTime);
		}

		public void PlayShake()
		{
			RootAnimator.Play("Shake");
		}

		public void PlayShakeWeak()
		{
			RootAnimator.Play("ShakeWeak");
		}

		public void PlayShakeStrong()
		{
			RootAnimator.Play("ShakeStrong");
		}

		public bool IsShakeComplete()
		{
			return RootAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
		}

		/// <summary>
		/// Set by UpdateGameTime; Update uses it to run or stop the countdown animator.
		/// </summary>
		private bool gameTimeUpdated;

		/// <summary>
		/// Advances the battle timer and gameTick, and refills the follow-up counter by one point
		/// per FollowUpCounterRotRate seconds, carrying the overshoot: with a 2 s rate and the
		/// timer at -0.5, the next interval is 1.5 s.
		/// </summary>
		private void UpdateGameTime()
		{
			gameTimeUpdated = true;
			battleTimer -= Engine.GameDeltaTime;
			gameTick = Engine.GameDeltaTime;
			// True only on the frame the timer crosses zero: 0.01 s left minus 0.016 gives -0.006,
			// and before the subtraction it was still above zero.
			if(battleTimer <= 0f && (battleTimer + Engine.GameDeltaTime) > 0f)
			{
				showTimeUp = true;
			}
			// A long frame can cross several intervals; the loop counts each one.
			folloUpRotTimer -= Engine.GameDeltaTime;
			int followUpCount = 0;
			while(folloUpRotTimer <= 0f)
			{
				float setRate = FollowUpCounterRotRate + folloUpRotTimer;
				if(IsTutorial && Tutorial.FollowUpMult > 0f)
				{
					setRate *= Tutorial.FollowUpMult;
				}
				folloUpRotTimer = setRate;
				followUpCount++;
			}
			// Tutorials can turn the refill off entirely.
			if(IsTutorial && !Tutorial.AllowRot)
			{
				//チュートリアルで止める設定の場合は0
				followUpCount = 0;
			}
			// A charged counter (zero or below) is not refilled, so a charge is never lost to
			// time; the refill is capped at FollowUpActiveCount.
			if(followUpCounter > 0f)
			{
				followUpCounter = Mathf.Min(followUpCounter + followUpCount, FollowUpActiveCount);
			}
			UpdateFollowUpGauge();
		}

		/// <summary>
		/// Starts a drag if finger input exists and the tutorial allows control.
		/// </summary>
		private bool CheckPieceTouch(int finger)
		{
			if(InputManager.IsInputNone(finger))
			{
				return false;
			}
			if(IsTutorial && Tutorial.BlockControl)
			{
				return false;
			}
			return RefreshTouchStart(finger);
		}

		/// <summary>
		/// Picks the touched piece. A piece that cannot be moved fires its tap effect when the
		/// touch ends instead of starting a drag; a movable one records its start cell and becomes
		/// touchPiece in Drag state.
		/// </summary>
		private bool RefreshTouchStart(int finger, PieceBase startPos = null)
		{
			if(startPos == null)
			{
				List<PieceBase> pieceList = new List<PieceBase>();
				GetPieceList(pieceList, false);
				startPos = FindTouchPiece(pieceList, finger);
				if(startPos != null)
				{
					// CanMoveSpace with isDrag also requires the piece type to allow dragging.
					if(!CanMoveSpace(startPos.AssignedSpace, true))
					{
						if(InputManager.IsInputEnded(finger))
						{
							ProcTapEffect(startPos);
						}
						startPos = null;
					}
					else
					{
						startPos.SetStartingSpace(startPos.AssignedSpace);
					}
				}
			}
			if(startPos == null)
			{
				//開始場所なし、初期値に戻す
				return false;
			}
			touchPiece = startPos;
			touchPiece.SetTouchingPiece(true);
			swapPiece = null;
			swapSpace = null;
			touchState = ETouchState.Drag;
			return true;
		}

		/// <summary>
		/// Returns the selectable piece nearest the touch within 65 units, or null when the touch
		/// lies outside TouchArea's rect placed at the area's position; the touch is shifted down
		/// by TouchAdjust first.
		/// </summary>
		public PieceBase FindTouchPiece(List<PieceBase> baseList, int finger = 0)
		{
			PieceBase retPiece = null;
			Vector2 touchStart = InputManager.GetGamePosition(InputManager.GetPosition(finger));
			touchStart.y -= TouchAdjust;
			Rect area = TouchArea.rect;
			area.position = TouchArea.position;
			if(!area.Contains(touchStart))
			{
				return retPiece;
			}
			// A piece is taken only if it is within range and no farther than the nearest so far.
			float touchRange = 65f;
			float minDistance = 10000f;
			for(int i = 0; i < baseList.Count; i++)
			{
				if(!baseList[i].CanSelect)
				{
					continue;
				}
				float distance = baseList[i].TouchDistance(touchStart);
				if(distance > touchRange || distance > minDistance)
				{
					continue;
				}
				minDistance = distance;
				retPiece = baseList[i];
			}
			return retPiece;
		}

		/// <summary>
		/// Nearest cell within 65 units of the shifted touch; unlike FindTouchPiece there is no
		/// area check and every cell is considered.
		/// </summary>
		public HexSpace FindTouchSpace(int finger = 0)
		{
			HexSpace retSpace = null;
			Vector2 touchStart = InputManager.GetGamePosition(InputManager.GetPosition(finger));
			touchStart.y -= TouchAdjust;
			float touchRange = 65f;
			float minDistance = 10000f;
			for(int i = 0; i < HexList.Length; i++)
			{
				float distance = HexList[i].TouchDistance(touchStart);
				if(distance > touchRange || distance > minDistance)
				{
					continue;
				}
				minDistance = distance;
				retSpace = HexList[i];
			}
			return retSpace;
		}

		/// <summary>
		/// Turns a finished swipe of at least 80 units into a direction and the pieces along that
		/// row or column from the swiped piece, wrapping at the grid edge. limitDir can zero one
		/// axis first.
		/// </summary>
		public FlickData FindFlickList(List<PieceBase> baseList, EDragDir limitDir)
		{
			// Returns nothing while the swipe is still in progress.
			if(GestureManager.IsSwiping || GestureManager.GetSwipeRange() < 80f)
			{
				return null;
			}
			Vector3 touchStart = InputManager.GetGamePosition(GestureManager.SwipeStartPos);
			touchStart.y -= TouchAdjust;
			Vector3 swipeDir = GestureManager.SwipeVector.normalized;

			switch(limitDir)
			{
				case EDragDir.Horizontal:
					swipeDir.y = 0;
					break;
				case EDragDir.Vertical:
					swipeDir.x = 0;
					break;
			}

			PieceBase found = FindTouchPiece(baseList);
			if(found == null || found.AssignedSpace == null)
			{
				return null;
			}
			FlickData flickData = new FlickData();

			Vector3 rowDir = found.transform.position;
			float absX = Mathf.Abs(swipeDir.x);
			float absY = Mathf.Abs(swipeDir.y);
			// The larger axis is snapped to +1 or -1 and sets the direction.
			if(absX > absY)
			{
				swipeDir.y = 0;
				rowDir.x = 0;
				swipeDir.x = swipeDir.x > 0 ? 1 : -1;
				flickData.Direciton = (swipeDir.x > 0) ? EDirection.Right : EDirection.Left;
			}
			if(absY > absX)
			{
				swipeDir.x = 0;
				rowDir.y = 0;
				swipeDir.y = swipeDir.y > 0 ? 1 : -1;
				flickData.Direciton = (swipeDir.y > 0) ? EDirection.Up : EDirection.Down;
			}
			HexToPieceList(flickData.List, GetRowList(found.AssignedSpace, swipeDir));

			return flickData;
		}

		/// <summary>
		/// A piece can be picked up if it exists and is not void, blank, in a follow-up combo or
		/// playing an effect, and its cell is in no combo record; dragging also needs the piece
		/// type's CanDrag.
		/// </summary>
		public bool CanMoveSpace(HexSpace space, bool isDrag)
		{
			if(space == null || space.AssignedPiece == null)
			{
				return false;
			}
			PieceBase target = space.AssignedPiece;
			if(target.IsVoid || target.IsBlankType || target.IsInFollowUpCombo || target.IsPlayingPieceEffect)
			{
				return false;
			}
			// && binds tighter than ||, so combo membership blocks regardless of isDrag.
			if(isDrag && !target.PieceType.CanDrag || IsInComboList(space))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A drop target accepts an empty or void cell, or a piece type that can be overridden
		/// outside any combo; a tutorial can fix the only allowed target.
		/// </summary>
		public bool CanMoveToSpace(HexSpace space)
		{
			if(space == null)
			{
				return false;
			}
			if(IsTutorial && Tutorial.FixedSwapSpace != null &&
				space != Tutorial.FixedSwapSpace)
			{
				return false;
			}

			// Empty or void cells accept the dragged piece without further checks.
			if(space.AssignedPiece == null || space.AssignedPiece.IsVoid)
			{
				return true;
			}
			PieceBase target = space.AssignedPiece;
			if(!target.PieceType.CanOverride || IsInComboList(space))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ends the drag if the piece lost its cell or the tutorial blocks control; otherwise moves
		/// the piece with the finger.
		/// </summary>
		void TickDrag()
		{
			if(touchPiece.AssignedSpace == null)
			{
				EndDrag();
				return;
			}
			if(IsTutorial && Tutorial.BlockControl)
			{
				EndDrag();
				return;
			}
			// On release or time-over, the position is updated once more before the drag ends.
			if(InputManager.IsInputNone(0) || IsGameTimeOver())
			{
				//範囲内でも一定以下ならタップ処理をする
				UpdateDragLocation(DragLockDistance * 0.8f);
				EndDrag();
				return;
			}
			UpdateDragLocation(DragLockDistance);
		}

		/// <summary>
		/// Finishes a drag. If a target cell was chosen, the piece is moved (a same-column move
		/// shifts the column, a cross-column move replaces the target's piece) and matches are
		/// registered. Otherwise the piece is sent back, and a short drop counts as a tap.
		/// </summary>
		void EndDrag()
		{
			if(touchPiece != null)
			{
				touchPiece.SetTouchingPiece(false);
			}
			// Only a real drag (not Wait) with a placed piece is resolved.
			if(touchPiece != null &&
				touchPiece.AssignedSpace != null &&
				(touchState != ETouchState.Wait))
			{
				//スワップ挙動に移る
				Vector3 distance = touchPiece.transform.position - touchPiece.AssignedSpace.transform.position;
				distance.z = 0;
				float dropDistance = distance.magnitude;
				//スワップ処理
				if(swapSpace != null)
				{
					// Same-column moves shift the column; moves to another column are handled
					// below.
					if(swapSpace.X == touchPiece.AssignedSpace.X)
					{
						DragOnSameLane();
					}
					else
					{
						//違うレーンへのスワップは処理が変わる
						//単純なスワップ
						if(swapPiece != null)
						{
							swapPiece.ShowFrame(false);
							swapPiece.SetPanel(null, null);
							swapPiece.StartHide();
						}
						// The dragged piece leaves its old cell empty; RegisterCombos then
						// restarts spawning to refill it.
						touchPiece.AssignedSpace.SetPiece(null);
						swapSpace.SetPiece(null);
						swapSpace.SetPiece(touchPiece);
					}
					touchState = ETouchState.Wait;
					RegisterCombos();
					HideHint(true);
				}
				else
				{
					// Released within 60 units of its own cell counts as a tap on the piece.
					if (dropDistance < 60){ ProcTapEffect(touchPiece); }
					// The return speed grows with the distance: 45 units away gives three times
					// MoveSpeedAcceleration, scaled by the frame delta.
					float acceleration = HexSpace.MoveSpeedAcceleration * (dropDistance / 15);
					touchPiece.AssignedSpace.SetMoveSpeed(acceleration * Engine.GameDeltaTime);
				}
			}
			CancelDrag();
		}

		/// <summary>
		/// Leaves the piece where it is and resets touch state.
		/// </summary>
		public void CancelDrag()
		{
			//ドラッグをキャンセルしたので、位置はそのままでよし
			if(touchPiece != null)
			{
				touchPiece.SetTouchingPiece(false);
			}
			//挙動終了、ドロップフラグリセット
			for(int i = 0; i < HexList.Length; i++)
			{
				// Every cell's landed flag is cleared, so AllPiecesStable stays false until the
				// cells report landing again.
				HexList[i].HasPieceReached = false;
			}
			touchState = ETouchState.Wait;
			swapPiece = null;
			swapSpace = null;
		}

		/// <summary>
		/// True only when every cell reports its piece has landed.
		/// </summary>
		public bool AllPiecesStable()
		{
			for(int i = 0; i < HexList.Length; i++)
			{
				if(!HexList[i].HasPieceReached)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Moves the dragged piece within its own column. Moving to a higher Y packs the column
		/// from the top down to the target before placing the piece. Moving to a lower Y places the
		/// piece, recycles the displaced one and spawns a new piece into the old cell.
		/// </summary>
		void DragOnSameLane()
		{
			if(swapPiece != null)
			{
				swapPiece.ShowFrame(false);
			}
			// Kept because the piece is detached from this cell on the next line.
			HexSpace oldSpot = touchPiece.AssignedSpace;
			touchPiece.AssignedSpace.SetPiece(null);
			//1マスずらし、他の同レーンピースは後方へずらす
			if(oldSpot.Y < swapSpace.Y)
			{
				for(int i = 0; i < comboList.Count; i++)
				{
					if(comboList[i].IsDone)
					{
						continue;
					}
					comboList[i].CommitPieceList();
				}
				// raw = true so the top cell is found even if it holds a blank-type piece.
				HexSpace topSpace = GetSpaceAt(new Vector2(swapSpace.X, GridHeight - 1), true);
				var workList = GetRowList(topSpace, new Vector3(0, -1));
				// Only cells from the target's Y up to the top of the list are packed.
				for(int i = workList.Count - 1; i >= 0; i--)
				{
					ComboData combo = GetAssignedCombo(workList[i]);
					if(workList[i].Y < swapSpace.Y)
					{
						workList.RemoveAt(i);
					}
				}
				// The dragged piece goes into the target after the column has been packed.
				StackRow(workList);
				//【前方へ挿入】列にピースを押し込む、下限列はブレーキ
				swapSpace.SetPiece(touchPiece);
			}
			else
			{
				//【後方へ押し出し】列にピースを押し込む、上限列がブレーキ
				//前からめくれる動きにする為
				PieceBase swapTarget = swapPiece;
				// The displaced piece is queued for reuse so the spawn below can use it.
				swapSpace.SetPiece(touchPiece);
				if(swapTarget != null)
				{
					reuseList.Add(swapTarget);
				}
				//補充があり得る
				if(reuseList.Count > 0)
				{
					// The refill uses a random character from the spawn pool, not the queued
					// layout.
					PuzzleChara type = null;
					int index = UnityEngine.Random.Range(0, SpawnCharaList.Count);
					type = SpawnCharaList[index];
					SpawnPiece(oldSpot, type);
				}
				// Half the maximum speed for the refill of the vacated cell.
				oldSpot.SetMoveSpeed(HexSpace.MaxMoveSpeed * 0.5f);
			}
		}

		/// <summary>
		/// Returns the cell under the finger if the piece has been dragged at least 40 units from
		/// its cell. An occupied cell qualifies only if its piece is a non-blank piece, other than
		/// the dragged one, whose cell accepts a move.
		/// </summary>
		HexSpace GetSwapSpace()
		{
			Vector3 distance = touchPiece.transform.position - touchPiece.AssignedSpace.transform.position;
			distance.z = 0;
			float dropDistance = distance.magnitude;
			// Short drags choose no target, which lets EndDrag treat them as taps.
			if(dropDistance < 40f)
			{
				return null;
			}
			// The target is the nearest cell to the finger, not to the piece.
			HexSpace newSpace = FindTouchSpace();
			if(newSpace == null)
			{
				return null;
			}
			//ブロック間対策判定
			if(newSpace.AssignedPiece != null)
			{
				// Builds the pieces whose cells accept a move, then checks the target's occupant
				// is among them.
				List<PieceBase> list = new List<PieceBase>();
				GetPieceList(list, false);
				list.Remove(touchPiece);
				for(int i = list.Count - 1; i >= 0; i--)
				{
					if(!CanMoveToSpace(list[i].AssignedSpace))
					{
						list.RemoveAt(i);
					}
				}
				if(!list.Contains(newSpace.AssignedPiece))
				{
					return null;
				}
			}
			return newSpace;
		}

		/// <summary>
		/// Makes the dragged piece follow the finger and updates the swap target and its highlight
		/// frame.
		/// </summary>
		private void UpdateDragLocation(float checkDistance)
		{
			Vector2 inputXY = InputManager.GetGamePosition(InputManager.GetPosition(0));
			HexSpace oldSwap = touchPiece.AssignedSpace;
			// The piece sits 20 units right of and 25 units below the finger; a lerp factor of 1
			// places it exactly there.
			Vector3 newPos = new Vector3(inputXY.x + 20f, inputXY.y - 25f, touchPiece.transform.position.z);
			touchPiece.SetPosition(Vector3.Lerp(touchPiece.transform.position, newPos, 1f));
			//とりあえずおいてみて開始マスからピースが離れた状態にする
			//キャンセルされたらこの処理は無視される
			//ドラッグアップで開始マスに戻される
			touchPiece.AssignedSpace.HasPieceReached = true;

			// Chosen every frame, so the highlight follows the finger.
			swapSpace = GetSwapSpace();
			if(swapSpace == null)
			{
				//入れ替え対象無し、表示を消す
				if(swapPiece != null)
				{
					swapPiece.ShowFrame(false);
					swapPiece = null;
				}
			}
			else
			{
				if(swapSpace.AssignedPiece != swapPiece)
				{
					//枠対象を入れ替える
					if(swapPiece != null)
					{
						swapPiece.ShowFrame(false);
					}
					swapPiece = swapSpace.AssignedPiece;
					if(swapPiece != null)
					{
						swapPiece.ShowFrame(true);
						// The highlighted piece is drawn 3 above its base priority so its frame
						// stays visible.
						swapPiece.SetCanvasPriority(swapPiece.BaseCanvasPriority + 3);
					}
				}
			}
		}

		/// <summary>
		/// Active skills show their remaining display time on the skill gauge instead of the
		/// charge; the battle clock is redrawn as well.
		/// </summary>
		private void UpdateAttackTime()
		{
			for(int i = 0; i < 2; i++)
			{
				if(IsSkillActive(i))
				{
					SetSkillTimer(
						i,
						CharaList[i].Skill.DisplayTime,
						CharaList[i].Skill.DisplayTimeMax);
				}
			}
			UpdateAttackGauge(battleTimer, maxBattleTime);
		}

		/// <summary>
		/// Reads the piece's own follow-up flag.
		/// </summary>
		public bool IsInFollowUpCombo(HexSpace space)
		{
			if(space != null && space.AssignedPiece != null)
			{
				if(space.AssignedPiece.IsInFollowUpCombo)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans the unfinished follow-up combos instead of trusting the piece's flag.
		/// </summary>
		public bool IsInFollowUpCombo(PieceBase piece)
		{
			if(piece == null)
			{
				return false;
			}
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || !comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				if(comboList[i].ContainsPiece(piece))
				{
					return true;
				}
			}
			return false;
		}

		public ComboData GetAssignedFollowUpCombo(PieceBase piece)
		{
			if(piece == null)
			{
				return null;
			}
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || !comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				if(comboList[i].ContainsPiece(piece))
				{
					return comboList[i];
				}
			}
			return null;
		}

		public ComboData GetAssignedFollowUpCombo(HexSpace space)
		{
			if(space == null)
			{
				return null;
			}
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || !comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				if(comboList[i].ContainsBlock(space))
				{
					return comboList[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Any unfinished combo, normal or follow-up, holding the cell.
		/// </summary>
		public ComboData GetAssignedCombo(HexSpace space)
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone)
				{
					continue;
				}
				if(comboList[i].ContainsBlock(space))
				{
					return comboList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Counts cleared pieces toward the follow-up charge and can launch a projectile at the
		/// boss. In rush the counter stays full; otherwise it only drops outside the follow-up and
		/// while still positive, so it may go below zero on the last hit.
		/// </summary>
		public void CountFollowUpGauge(float count, PuzzleChara chara, Vector3 position, float size, bool showAttack, bool playSound)
		{
			// A full counter in rush keeps TryStartFollowUp from starting a follow-up.
			if(IsRushTime)
			{
				followUpCounter = FollowUpActiveCount;
			}
			else if(!IsFollowUpTime && followUpCounter > 0f)
			{
				//チュートリアルでの倍率調整
				if(IsTutorial)
				{
					count *= Tutorial.FollowUpMult;
				}
				followUpCounter -= count;
			}
			UpdateFollowUpGauge();
			if(showAttack && chara != null)
			{
				PlayStandAttackProjectile(chara, position, size, playSound);
			}
		}

		public void AddBombPopCount()
		{
			BattleResult.BombPopCount++;
		}

		/// <summary>
		/// Keeps a histogram of cleared group sizes: groups of 4, 4 and 5 give {4: 2, 5: 1}.
		/// </summary>
		public void AddSizePopCount(int size)
		{
			bool found = false;
			var list = BattleResult.SizePopCount;
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].size == size)
				{
					list[i].count++;
					found = true;
					break;
				}
			}
			if(!found)
			{
				var data = new WebApiManager.CreateBlockList();
				data.size = size;
				data.count = 1;
				list.Add(data);
			}
		}

		/// <summary>
		/// Characters other than main and sub still count in the character total.
		/// </summary>
		public void AddPopCount(int count, PuzzleChara chara)
		{
			BattleResult.TotalPopCount += count;
			if(chara != null)
			{
				chara.PopCount += count;
				if(IsMainChara(chara))
				{
					BattleResult.MainPopCount += count;
				}
				else if(IsSubChara(chara))
				{
					BattleResult.SubPopCount += count;
				}
				BattleResult.CharaPopCount += count;
			}
			updateMission = true;
		}

		/// <summary>
		/// Reuses an invisible projectile or creates one, sized and launched from position toward
		/// 70 units above the main model, whichever character it is for.
		/// </summary>
		void PlayStandAttackProjectile(PuzzleChara chara, Vector3 position, float size, bool playSound)
		{
			AttackProjectile projectile = null;
			for(int i = 0; i < attackList.Count; i++)
			{
				if(!attackList[i].IsVisible)
				{
					projectile = attackList[i];
					break;
				}
			}
			if(projectile == null)
			{
				GameObject obj = InstantiatePrefab(AttackProjectilePrefab, SpawnArea);
				projectile = obj.GetComponent<AttackProjectile>();
				attackList.Add(projectile);
			}
			projectile.SetChara(chara, pieceList[0], Models[0]);
			projectile.SetSize(size);
			projectile.StartEffect(position, Models[0].transform.position + new Vector3(0, 70, 0), BossPortrait, playSound);
		}

		/// <summary>
		/// Redraws the charge gauge and resets the fever effect speed to span the full follow-up
		/// time.
		/// </summary>
		void UpdateFollowUpGauge()
		{
			float value = 0f;
			if(IsFollowUpTime)
			{
				value = 0f;
			}
			else
			{
				// Fill is the spent share of the counter: with 20 needed and 15 left, the gauge
				// shows 0.25; during the follow-up it shows empty.
				float clampCount = Mathf.Clamp(followUpCounter, 0f, FollowUpActiveCount);
				value = 1f - (clampCount / FollowUpActiveCount);
			}
			feverGaugeCharge.Play("FeverGauge", 0, value);
			feverGaugeEffect.speed = feverGaugeAnimDuration / FollowUpActiveTime;
		}

		/// <summary>
		/// True while any unfinished follow-up combo exists.
		/// </summary>
		private bool DoesFollowUpComboExist()
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || !comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts the follow-up period once the counter is charged, outside rush and before time
		/// runs out. It resets the counter and banked damage, sets the timer to full, enters
		/// WaitLastProcess and switches the background to fever.
		/// </summary>
		public void TryStartFollowUp()
		{
			if(followUpCounter > 0f || IsRushTime || IsGameTimeOver())
			{
				return;
			}
			StartSpawnMode();
			CriAudioManager.Instance.PlaySound(SoundId.SE_0940_StandUpTimeStart);
			CriAudioManager.Instance.PlaySound(SoundId.SE_0990_StandAppear);

			ModelControl model = Models[0];
			model.SetCurrentAction(ModelControl.EMotion.Charge);
			model.SetAuraSize(model.BaseAuraSize);
			model.SetStandScale(1f);
			followUpCounter = FollowUpActiveCount;
			// The timer is set before the gauge speed, which divides by it.
			FollowUpTimer = FollowUpActiveTime;
			followUpDamage = 0uL;
			followUpState = EFollowUpEnd.WaitLastProcess;
			feverStart.PlayEffect(1f);
			feverGaugeEffect.gameObject.SetActive(true);
			feverGaugeEffect.speed = feverGaugeAnimDuration / FollowUpTimer;

			BGRushTime.SetActive(false);
			BGImage.gameObject.SetActive(false);
			BGFeverTime.SetActive(true);

			BattleResult.FeverCount++;
		}

		/// <summary>
		/// Clamps to 0..FollowUpActiveTime, jumps the gauge clip to the share already used and
		/// delays every follow-up combo's pop to one buffer second after the new end: with 10 s
		/// total and 7.5 s set, the clip jumps to 0.25.
		/// </summary>
		public void SetFollowUpTime(float time)
		{
			FollowUpTimer = Mathf.Clamp(time, 0f, FollowUpActiveTime);
			feverGaugeEffect.Play("RushTimeGauge", 0, 1f - FollowUpTimer / FollowUpActiveTime);
			feverGaugeEffect.speed = feverGaugeAnimDuration / FollowUpTimer;
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone)
				{
					continue;
				}
				if(!comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				comboList[i].SetPulseTimer(FollowUpTimer + followUpBuffer);
			}
		}

		/// <summary>
		/// Runs the follow-up end after the timer hits zero. It waits for piece effects to settle,
		/// registers the last groups and pops all combos, then waits briefly before dealing the
		/// banked damage in one hit with an effect. Last, it restores pieces and backgrounds and
		/// restarts spawning.
		/// </summary>
		private void CheckFollowUpEnd()
		{
			if(FollowUpTimer > 0f)
			{
				return;
			}
			ModelControl model = Models[0];
			switch(followUpState)
			{
				// Any piece effect still playing renews a 0.1 s grace; only after 0.1 s with no
				// effects are the last groups registered and popped.
				case EFollowUpEnd.WaitLastProcess:
					if(IsProcessingPieceEffects())
					{
						//効果処理が残っている場合はコンビネーション情報の登録処理をブロック
						//一定時間この状態が続いたら効果が止まってると判断し、終了処理に移行する
						followUpEndTimer = 0.1f;
					}
					else
					{
						// The grace only starts counting once no effects are playing.
						if(followUpEndTimer > 0f)
						{
							followUpEndTimer -= Engine.GameDeltaTime;
							return;
						}
						RegisterCombos();
						AttackAllFollowUp();
						FinishCurrentCombos();
						followUpState = EFollowUpEnd.WaitCharge;
					}
					break;
				// Waits for every combo to finish, resets piece priorities and follow-up flags,
				// then pauses 0.2 s if no damage was banked or 1 s otherwise.
				case EFollowUpEnd.WaitCharge:
					for(int i = 0; i < comboList.Count; i++)
					{
						if(!comboList[i].IsDone)
						{
							return;
						}
					}
					for(int i = 0; i < pieceList.Count; i++)
					{
						pieceList[i].SetCanvasPriority(pieceList[i].BaseCanvasPriority);
						if(pieceList[i].AssignedSpace != null)
						{
							pieceList[i].AssignedSpace.SetPieceToFollowUpCombo(false);
						}
					}
					//コンビネーション処理終了、ダメージ発生まで少し待機
					followUpEndTimer = followUpDamage == 0uL ? 0.2f : 1f;
					followUpState = EFollowUpEnd.Attack;
					break;
				// Starts the model's attack and places the finishing effect offset from the stand
				// root.
				case EFollowUpEnd.Attack:
					if(followUpEndTimer > 0f)
					{
						followUpEndTimer -= Engine.GameDeltaTime;
						return;
					}
					model.SetCurrentAction(ModelControl.EMotion.Action);
					model.MoveStandUp();
					CriAudioManager.Instance.PlaySound(SoundId.SE_1015_StandUpFinishMotion);
					//追撃の気攻撃エフェクト
					model.HideAura();
					followUpFinishEff.SetActive(false);
					followUpFinishEff.transform.position = model.StandAttackRoot.transform.position + new Vector3(170f, 50f, 100f);
					// The effect grows with the aura: aura 3 over a base of 1 gives a scale of
					// 1.8.
					float scale = (model.AuraSize - model.BaseAuraSize) * 0.9f;
					followUpFinishEff.transform.localScale = new Vector3(scale, scale, scale);
					followUpState = EFollowUpEnd.AttackEffect;
					break;
				// Once the model's action is done, tints the particles with the main character's
				// aura color (the second list if it uses a secondary color), then shows and deals
				// the banked damage.
				case EFollowUpEnd.AttackEffect:
					if(!model.StandPrioActionDone)
					{
						return;
					}
					followUpFinishEff.SetActive(true);
					for(int i = 0; i < followUpFinishParticles.Length; i++)
					{
						var main = followUpFinishParticles[i].main;
						if(!MainCharaInfo.UseSecondaryColor)
						{
							main.startColor = pieceList[0].PieceType.PieceVisual.AuraColorList[(int)MainCharaInfo.ColorType];
						}
						else
						{
							main.startColor = pieceList[0].PieceType.PieceVisual.AuraColorList2[(int)MainCharaInfo.ColorType];
						}
					}
					ShowScorePopup(followUpDamage, BossPortraitRoot.transform.position, 2f);
					AddTotalDamage(followUpDamage, false, true);
					followUpEndTimer = 1f;
					followUpState = EFollowUpEnd.EndWait;
					break;
				// Holds for one second while the effect plays, then returns the model to base.
				case EFollowUpEnd.EndWait:
					//追撃の気攻撃エフェクト終了
					if(followUpEndTimer > 0f)
					{
						followUpEndTimer -= Engine.GameDeltaTime;
						return;
					}
					model.SetNextAction(ModelControl.EMotion.Base);
					followUpState = EFollowUpEnd.End;
					break;
				// Resets every piece's size, priority and pulse, restores the normal background,
				// delays the boss attack and refills the board.
				case EFollowUpEnd.End:
					for(int i = 0; i < pieceList.Count; i++)
					{
						pieceList[i].SetSize(1f);
						pieceList[i].SetCanvasPriority(pieceList[i].BaseCanvasPriority);
						pieceList[i].ShowPulse(false);
					}
					feverGaugeEffect.gameObject.SetActive(false);

					BGRushTime.SetActive(false);
					BGImage.gameObject.SetActive(true);
					BGFeverTime.SetActive(false);
					BossPortrait.DelayAttack(0.1f);
					followUpState = EFollowUpEnd.None;
					StartSpawnMode();
					break;
			}
		}

		/// <summary>
		/// Lists cells from baseSpace one step at a time in inputDir, wrapping at the grid edges,
		/// until a full row or column is collected: from (4,2) moving (1,0) on a width of 6 gives x
		/// = 4, 5, 0, 1, 2, 3.
		/// </summary>
		public List<HexSpace> GetRowList(HexSpace baseSpace, Vector3 inputDir)
		{
			List<HexSpace> retList = new List<HexSpace>();
			retList.Add(baseSpace);
			Vector2 pos = new Vector2(inputDir.x, inputDir.y);
			Vector2 pannelPos = baseSpace.Position + pos;
			for(int i = 0; i < HexList.Length; i++)
			{
				if(retList.Contains(HexList[i]))
				{
					continue;
				}
				// The wrap is applied before each comparison, so the next position is always on
				// the grid.
				if(pannelPos.x >= gridWidth)
				{
					pannelPos.x -= gridWidth;
				}
				else if(pannelPos.x < 0)
				{
					pannelPos.x += gridWidth;
				}

				if(pannelPos.y >= gridHeight)
				{
					pannelPos.y -= gridHeight;
				}
				else if(pannelPos.y < 0)
				{
					pannelPos.y += gridHeight;
				}
				// Positions are compared as Vector2, so cells are expected at whole-number
				// coordinates.
				if(HexList[i].Position == pannelPos)
				{
					retList.Add(HexList[i]);
					pannelPos += pos;
					if(inputDir.x != 0 && retList.Count == gridWidth)
					{
						return retList;
					}
					if(inputDir.y != 0 && retList.Count == gridHeight)
					{
						return retList;
					}
					// After each hit the scan restarts from the first cell, since the next cell
					// may be anywhere in HexList.
					i = -1;
				}
			}
			return retList;
		}

		/// <summary>
		/// Returns null for a missing cell, and for a blank-type occupant unless raw is set.
		/// </summary>
		public HexSpace GetSpaceAt(Vector2 pos, bool raw = false)
		{
			for(int i = 0; i < HexList.Length; i++)
			{
				if(HexList[i].Position == pos)
				{
					if(!raw && HexList[i].AssignedPiece != null)
					{
						if(HexList[i].AssignedPiece.IsBlankType)
						{
							return null;
						}
					}
					return HexList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Puts every piece of the character that is not already in a combo into one combo, pops it
		/// at once and removes the character from future spawns.
		/// </summary>
		public void BanAndClearChara(PuzzleChara chara)
		{
			ComboData combo = GetAvailableComboData();
			combo.Reset();

			for(int i = 0; i < pieceList.Count; i++)
			{
				if(IsInComboList(pieceList[i].AssignedSpace))
				{
					continue;
				}
				if(pieceList[i].CharaInfo == chara)
				{
					combo.AddToBlockList(pieceList[i].AssignedSpace);
				}
			}
			RegisterCombo(combo);
			combo.StartStandardPulse();
			FinishCurrentCombos();
			BanCharaSpawn(chara);
		}

		/// <summary>
		/// Order matters: StartLost compares states numerically against ClearPrepare.
		/// </summary>
		public enum EClearState
		{
			Prepare,
			Playing,

			RushTimeWait,
			RushTimeStart,
			RushTimeEnd,
			RushTimeEndWait,
			ClearPrepare,
			Clear,
			ClearWait,
			Lost,
			LostShow,
			LostWait,
		}

		public EClearState ClearState { get; private set; }

		public EEndCheckState EndCheckState { get; private set; }

		/// <summary>
		/// Steps of TickGameTimeOver, reset to TimeUp every frame while time is not over.
		/// </summary>
		public enum EEndCheckState
		{
			TimeUp,
			ProcSkills,
			ProcBombs,
			End,
		}

		/// <summary>
		/// Order matters: IsWaitFollowUpEnd treats anything after None as in progress.
		/// </summary>
		private enum EFollowUpEnd
		{
			None,
			WaitLastProcess,
			WaitCharge,
			Attack,
			AttackEffect,
			EndWait,
			End,
		}

		/// <summary>
		/// Advances the win, rush and loss sequences; Playing and the two wait states do nothing
		/// here.
		/// </summary>
		private void TickClearState()
		{
			switch(ClearState)
			{
				case EClearState.Prepare:
					break;
				case EClearState.Playing:
					break;
				// After the delay set by StartWin, hides the boss HP bar and starts the rush intro
				// with a duration taken from the overkill table.
				case EClearState.RushTimeWait:
					SetAllDisabled(true);
					alertObj.SetActive(false);
					if(winTimer > 0f)
					{
						winTimer -= Engine.GameDeltaTime;
						if(winTimer <= 0f)
						{
							BossHPRoot.SetActive(false);
							var config = ResourceManager.BattleDatabase.GetScoreConfig();
							// The table is indexed by remaining seconds rounded up and holds
							// hundredths: 12.3 s left reads entry 13, and a value of 800 gives an
							// 8 s rush.
							int timeId = Mathf.CeilToInt(battleTimer);
							if(timeId >= config.OverKillTime.Length)
							{
								battleTimer = config.OverKillTime[config.OverKillTime.Length - 1] / 100f;
							}
							else
							{
								battleTimer = config.OverKillTime[timeId] / 100f;
							}
							if(IsTutorial)
							{
								battleTimer = Tutorial.OverrideRushTime;
							}

							IsRushTime = true;
							RushTime.StartRushTimeIntro(Models[0], Models[1], BossPortrait, battleTimer);
							ClearState = EClearState.RushTimeStart;
						}
					}
					break;
				// During rush the state returns to Playing with IsRushTime set; the character at
				// index 3 is cleared from the board and banned from spawning first.
				case EClearState.RushTimeStart:
					SetAllDisabled(true);
					if(!RushTime.IsIntroDone)
					{
						break;
					}
					BanAndClearChara(CharaList[3]);
					RushTime.StartRushTime();
					SetStopSpawnTimer(0f);
					ClearState = EClearState.Playing;
					break;
				// Waits for the time-up display, then waits the duration EndRushTime returns
				// before clearing.
				case EClearState.RushTimeEnd:
					SetAllDisabled(true);
					if(timeUpDisplay.IsComplete)
					{
						winTimer = RushTime.EndRushTime();
						ClearState = EClearState.RushTimeEndWait;
					}
					break;
				case EClearState.RushTimeEndWait:
					SetAllDisabled(true);
					if(winTimer > 0f)
					{
						winTimer -= Engine.GameDeltaTime;
					}
					else
					{
						ClearState = EClearState.Clear;
					}
					break;
				// Hides the HP bar after the delay, then waits for the boss defeat animation.
				case EClearState.ClearPrepare:
					SetAllDisabled(true);
					alertObj.SetActive(false);
					if(winTimer > 0f)
					{
						winTimer -= Engine.GameDeltaTime;
						if(winTimer <= 0f)
						{
							BossHPRoot.SetActive(false);
						}
					}
					else if(BossPortrait.IsDefeatAnimDone)
					{
						BossPortrait.SetVisible(false);
						ClearState = EClearState.Clear;
					}
					break;
				// One frame of cleanup before the terminal ClearWait.
				case EClearState.Clear:
					SetAllDisabled(true);
					alertObj.SetActive(false);
					
					ClearState = EClearState.ClearWait;
					break;
				case EClearState.ClearWait:
					break;
				// Lost and LostShow disable pieces until the time-up display finishes, ending in
				// LostWait.
				case EClearState.Lost:
					SetAllDisabled(true);
					alertObj.SetActive(false);
					ClearState = EClearState.LostShow;
					break;
				case EClearState.LostShow:
					//拘束中スキル演出中は下記に入らない為寄せて設定
					SetAllDisabled(true);
					if(timeUpDisplay.IsComplete)
					{
						ClearState = EClearState.LostWait;
					}
					break;
				case EClearState.LostWait:
					break;
			}
		}

		/// <summary>
		/// Refills time and boss life and returns to Playing, hiding the time-up display.
		/// </summary>
		public void RevertBatttle()
		{
			SetBattleTime(MaxBattleTime);
			BossPortrait.SetLife(BossPortrait.MaxLife);
			timeUpDisplay.gameObject.SetActive(false);
			ClearState = EClearState.Playing;
		}

		/// <summary>
		/// Applies to every pooled piece, placed or not.
		/// </summary>
		public void SetAllDisabled(bool set)
		{
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].SetDisabled(set);
			}
		}

		/// <summary>
		/// Redraws the battle clock and drives the countdown, hurry music and alert from the
		/// remaining time; a zero maximum shows a full gauge.
		/// </summary>
		void UpdateAttackGauge(float time, float maxTime)
		{
			if(maxTime == 0f)
			{
				TimeGauge.SetGaugeRate(1f);
				TimeHand.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
				return;
			}
			if(time <= 0f)
			{
				time = 0f;
			}
			// The countdown object and its sound start once at 5 s or less.
			if(time <= 5f && !CountDown.gameObject.activeSelf)
			{
				CountDown.gameObject.SetActive(true);
				CriAudioManager.Instance.PlaySound(SoundId.SE_0540_CountDown);
			}
			else if(time > 5f && CountDown.gameObject.activeSelf)
			{
				CountDown.gameObject.SetActive(false);
			}
			// The hand turns with the remaining share: 30 s of 60 gives 180 degrees.
			float rate = time / maxTime;
			TimeGauge.SetGaugeRate(rate);
			TimeHand.transform.localEulerAngles = new Vector3(0f, 0f, 360f * rate);
			// The hurry track starts once, at the alert threshold, outside rush.
			if(time <= AlertThresh && CriAudioManager.Instance.LastPlayedBGM != SoundId.BGM_06_BattleHurry && !IsRushTime)
			{
				CriAudioManager.Instance.StopBGM();
				CriAudioManager.Instance.PlayBGM(SoundId.BGM_06_BattleHurry);
			}
			// The alert shows only while time is left, below the threshold, with no blocking skill
			// and after setup.
			alertObj.SetActive(time > 0f && time <= AlertThresh && !IsAnySkillActive() && !IsSettingUpGame);
			if(alertAnim.gameObject.activeInHierarchy)
			{
				// Alert speed rises from 1 to 3 as time runs out: with a 10 s threshold and 5 s
				// left it is 2.
				alertAnim.SetFloat("Speed", 1f + (1f - (time / AlertThresh)) * 2);
			}
		}

		/// <summary>
		/// Either banks damage for the follow-up finish or adds it to the score and deals it to the
		/// boss.
		/// </summary>
		public void AddTotalDamage(ulong dmg, bool addToFollowUp, bool isFollowUp = false)
		{
			// Banked damage touches neither score nor boss until CheckFollowUpEnd releases it.
			if(addToFollowUp)
			{
				followUpDamage += dmg;
				return;
			}
			if(isFollowUp)
			{
				CriAudioManager.Instance.PlaySound(SoundId.SE_1020_StandUpFinish);
			}
			else
			{
				CriAudioManager.Instance.PlaySound(SoundId.SE_0835_Damage);
			}
			BattleResult.Score += dmg;
			// The score is already raised by the full amount; only the damage dealt is capped so
			// the tutorial boss keeps 1 life.
			if(IsTutorial && Tutorial.BossImmunity)
			{
				if(dmg >= BossPortrait.Life)
				{
					dmg = BossPortrait.Life - 1uL;
				}
			}
			BossPortrait.AddDamage(dmg, isFollowUp);
			if(IsRushTime)
			{
				RushTime.PlayHitEffect();
			}
			updateMission = true;
		}

		/// <summary>
		/// A boss with no life left is not healed.
		/// </summary>
		public void HealBoss(ulong heal)
		{
			if(BossPortrait.Life <= 0uL)
			{
				//Deadは復活しない
				return;
			}
			BossPortrait.SetLife(BossPortrait.Life + heal);
		}

		/// <summary>
		/// These forward battle events to the leader skill.
		/// </summary>
		public void TriggerNormalAttack()
		{
			leaderSkill.TriggerOnAttackNormal();
		}

		public void TriggerBossSkill()
		{
			leaderSkill.TriggerOnEnemySkill();
		}

		public void TriggerBossNormalAttack()
		{
			leaderSkill.TriggerOnEnemyAttack();
		}

		public void TriggerOnMatch(ComboData data)
		{
			leaderSkill.TriggerOnMatch(data);
		}

		public void TriggerOnAllMatch(ComboData data)
		{
			leaderSkill.TriggerOnAllMatch(data);
		}

		public float GetLeaderScoreBonus()
		{
			return leaderSkill.ProcScoreBonus();
		}

		public int ProcessCoinBonus(int coin)
		{
			return leaderSkill.CheckCoinBonus(coin);
		}

		public int ProcessShopPointBonus(int point)
		{
			return leaderSkill.CheckShopPointBonus(point);
		}

		/// <summary>
		/// Eases the displayed score and boss HP bar toward their real values each frame; stops
		/// once the battle is cleared or lost.
		/// </summary>
		private void UpdateTotalDamage()
		{
			if(ClearState == EClearState.ClearWait || ClearState == EClearState.LostWait)
			{
				return;
			}
			// Moves 15% of the gap plus one, never past the real score: 0 toward 1000 shows 150,
			// then 151.
			showTotalScore = (ulong)Mathf.Lerp(showTotalScore, BattleResult.Score, 0.15f);
			showTotalScore = (ulong)Mathf.Clamp(showTotalScore + 1uL, 0f, BattleResult.Score);
			TotalScoreLabel.text = string.Format("{0:n0}", (int)showTotalScore);
			if(BossPortrait.MaxLife == 0uL)
			{
				BossHPGauge.SetGaugeRate(0f);
				return;
			}
			// The HP bar snaps when within 0.01 of its target, otherwise eases by 15% per frame.
			float value = (float)BossPortrait.Life / (float)BossPortrait.MaxLife;
			if(Mathf.Abs(BossHPGauge.CurrentRate - value) < 0.01f)
			{
				BossHPGauge.SetGaugeRate(value);
			}
			else
			{
				BossHPGauge.SetGaugeRate(Mathf.Lerp(BossHPGauge.CurrentRate, value, 0.15f));
			}
		}

		/// <summary>
		/// Coins go to the rush total shown by UpdateCoins.
		/// </summary>
		public void AddCoins(int coin)
		{
			BattleResult.RushCoin += coin;
			updateMission = true;
		}

		/// <summary>
		/// Eases the coin label 5% of the gap plus one per frame, never past the total.
		/// </summary>
		void UpdateCoins()
		{
			showCoins = (int)Mathf.Lerp(showCoins, BattleResult.RushCoin, 0.05f);
			showCoins = Mathf.Clamp(showCoins + 1, 0, BattleResult.RushCoin);
			CoinText.text = string.Format("{0}", showCoins);
		}

		void HideAllPieces()
		{
			for(int i = 0; i < pieceList.Count; i++)
			{
				pieceList[i].StartHide();
			}
		}

		/// <summary>
		/// Checks the piece's cell against every combo record.
		/// </summary>
		public bool IsInComboList(PieceBase piece)
		{
			if(piece == null)
			{
				return false;
			}
			return IsInComboList(piece.AssignedSpace);
		}

		/// <summary>
		/// Does not filter on IsDone, unlike IsInNormalComboList; the answer relies on what
		/// ContainsBlock reports for finished records.
		/// </summary>
		public bool IsInComboList(HexSpace space)
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].ContainsBlock(space))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsInNormalComboList(PieceBase piece)
		{
			if(piece == null)
			{
				return false;
			}
			return IsInNormalComboList(piece.AssignedSpace);
		}

		/// <summary>
		/// Only unfinished normal combos count.
		/// </summary>
		public bool IsInNormalComboList(HexSpace space)
		{
			for(int i = 0; i < comboList.Count; i++)
			{
				if(comboList[i].IsDone || comboList[i].IsFollowUpCombo)
				{
					continue;
				}
				if(comboList[i].ContainsBlock(space))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends each distinct occupant, skipping empty cells; ret is appended to, not cleared.
		/// </summary>
		public void HexToPieceList(List<PieceBase> ret, List<HexSpace> list)
		{
			if(list == null)
			{
				return;
			}
			if(ret == null)
			{
				ret = new List<PieceBase>();
			}
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].AssignedPiece == null)
				{
					continue;
				}
				if(!ret.Contains(list[i].AssignedPiece))
				{
					ret.Add(list[i].AssignedPiece);
				}
			}
		}

		/// <summary>
		/// Appends each distinct cell of the pieces, skipping unplaced ones.
		/// </summary>
		public void PieceToHexList(List<HexSpace> ret, List<PieceBase> list)
		{
			if(list == null)
			{
				return;
			}
			if(ret == null)
			{
				ret = new List<HexSpace>();
			}
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].AssignedSpace == null)
				{
					continue;
				}
				if(!ret.Contains(list[i].AssignedSpace))
				{
					ret.Add(list[i].AssignedSpace);
				}
			}
		}

		/// <summary>
		/// Records the win and cancels running skills, then picks the next clear state. If enough
		/// time is left it drops the follow-up and enters the rush; if a rush was already running
		/// it ends it; otherwise it plays the boss death.
		/// </summary>
		void StartWin()
		{
			BattleResult.IsVictory = true;
			updateMission = true;
			alertAnim.Play("Pause");
			for(int i = 0; i < 2; i++)
			{
				var skill = GetPlayerSkill(i);
				if(skill != null)
				{
					if(!skill.IsInactive)
					{
						skill.CancelSkill();
					}
				}
			}
			// Defeat visuals are created once and kept.
			if(defeatBG == null)
			{
				defeatBG = InstantiatePrefab(DefeatBGPrefab, DefeatBGRoot);
			}
			if(defeatHPBreak == null)
			{
				defeatHPBreak = InstantiatePrefab(DefeatHPBreakPrefab, DefeatHPBreakRoot);
			}

			winTimer = 0.3f;
			// Entering the rush cancels any follow-up and keeps 1 s for the transition.
			if(CanEnterRush())
			{
				ResetAllFollowUpCombos();
				FollowUpTimer = 0f;
				feverGaugeEffect.gameObject.SetActive(false);
				followUpState = EFollowUpEnd.None;
				//演出時間確保
				winTimer = 1f;
				BossPortrait.ChangeModelAction(ModelControl.EMotion.Base);
				BossHPRoot.SetActive(false);
				ClearState = EClearState.RushTimeWait;
				BattleResult.EnteredRush = true;
				updateMission = true;
			}
			else if(IsRushTime)
			{
				// A win during rush ends the rush effects and hides the time-up background.
				winTimer = 0.3f;
				timeUpBg.SetActive(false);
				RushTime.EndRushEffects();
				ClearState = EClearState.RushTimeEnd;
			}
			else
			{
				// A plain win plays the boss death and clears after it.
				BossPortrait.PlayDead();
				winTimer = 0.3f;
				ClearState = EClearState.ClearPrepare;
			}
		}

		/// <summary>
		/// A rush is possible only with at least the cut-off time remaining, outside a rush, and
		/// not in a tutorial that forbids it.
		/// </summary>
		bool CanEnterRush()
		{
			if(IsTutorial && !Tutorial.AllowRush)
			{
				return false;
			}
			GlobalSettings globalSettings = ResourceManager.GlobalDatabase.GetGlobalSettings();
			//battleTimeで計算
			if(battleTimer >= globalSettings.fBattleOverKillCutOffTime && !IsRushTime)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Refills boss life and battle time and returns to Playing.
		/// </summary>
		public void RestartBattle()
		{
			ClearState = EClearState.Playing;
			BossPortrait.SetLife(BossPortrait.MaxLife);
			SetBattleTime(MaxBattleTime);
		}

		/// <summary>
		/// Marks the loss and starts the loss sequence, unless the clear sequence has begun, a
		/// blocking skill runs or attacks are still pending; TickGameTimeOver calls it again on
		/// later frames.
		/// </summary>
		void StartLost()
		{
			if((int)ClearState >= (int)EClearState.ClearPrepare ||
				IsAnySkillActive())
			{
				return;
			}
			if(IsProcessingAttacks())
			{
				return;
			}
			BattleResult.IsVictory = false;
			alertAnim.Play("Pause");
			ClearState = EClearState.Lost;
		}

		/// <summary>
		/// True while any piece effect plays or any combo is unfinished.
		/// </summary>
		private bool IsProcessingAttacks()
		{
			if(IsProcessingPieceEffects())
			{
				return true;
			}
			for(int i = 0; i < comboList.Count; i++)
			{
				if(!comboList[i].IsDone)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Both skill buttons share the same gate: no blocking skill, Playing, time left and boss
		/// alive.
		/// </summary>
		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
			switch(buttonPressed.ButtonID)
			{
				case EButtonID.Stage_Pause:
					PauseGame(false);
					break;
				case EButtonID.Stage_Special:
					// Buttons do not check the gauge themselves; SetSkillGuage turns a button on
					// only at full charge.
					if(IsAnySkillActive())
					{
						break;
					}
					if(ClearState != EClearState.Playing)
					{
						break;
					}
					if(battleTimer <= 0f || BossPortrait.Life <= 0uL)
					{
						break;
					}
					ActivateSkill(ECharaRank.Main);
					break;
				case EButtonID.Stage_Special_Sub:
					if(IsAnySkillActive())
					{
						break;
					}
					if(ClearState != EClearState.Playing)
					{
						break;
					}
					if(battleTimer <= 0f || BossPortrait.Life <= 0uL)
					{
						break;
					}
					ActivateSkill(ECharaRank.Sub);
					break;
			}
			return false;
		}

		/// <summary>
		/// Pausing the application opens the pause menu immediately.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				PauseGame(true);
			}
		}

		/// <summary>
		/// Starts a skill if allowed: no blocking tutorial or other-skill lock, no drag, no
		/// follow-up end, no rush, and the skill present and idle. It finishes pending combos,
		/// schedules a refill, empties the gauge, records the use and disables pieces.
		/// </summary>
		void ActivateSkill(ECharaRank type)
		{
			if(IsTutorial && Tutorial.BlockSkills)
			{
				return;
			}
			if(touchState != ETouchState.Wait)
			{
				return;
			}
			if(IsProcessingFollowUpEnd)
			{
				return;
			}
			if(IsRushTime)
			{
				return;
			}
			int index = (int)type;
			if(CharaList[index].Skill == null)
			{
				return;
			}
			if(BlockOtherSkills)
			{
				return;
			}
			var skill = GetPlayerSkill(index);
			if(!skill.IsInactive)
			{
				return;
			}
			// Pending combos are finished first so the skill starts on a settled board.
			FinishCurrentCombos();
			// The refill runs after 0.5 s of scaled time via SpawnDelay.
			SetSpawnDelay(0.5f);
			leaderSkill.TriggerOnAttackSkill(type);
			skill.StartCutIn();
			Models[(int)type].SetCurrentAction(ModelControl.EMotion.Charge);
			SetSkillGuage(type, 0f);
			//Skillのみ下層に記録
			CheckSkillPoolData(skill);
			// Counts every use, and per rank below.
			BattleResult.SkillUseCount++;
			if(type == ECharaRank.Main)
			{
				BattleResult.MainSkillCount++;
			}
			else if(type == ECharaRank.Sub)
			{
				BattleResult.SubSkillCount++;
			}
			HideHint(true);
			SetAllDisabled(true);
		}

		#region SpawnDelay
		/// <summary>
		/// Counts SpawnDelay coroutines still waiting.
		/// </summary>
		public bool IsQueuedSpawnDelay
		{
			get { return spawnDelayCounter > 0; }
		}

		private int spawnDelayCounter;

		/// <summary>
		/// Each call queues its own delayed refill.
		/// </summary>
		public void SetSpawnDelay(float time)
		{
			StartCoroutine(SpawnDelay(time));
		}

		/// <summary>
		/// The counter rises before the wait and falls after the refill.
		/// </summary>
		IEnumerator SpawnDelay(float time)
		{
			spawnDelayCounter++;
			yield return new WaitForSeconds(time);
			StartSpawnMode();
			spawnDelayCounter--;
		}
		#endregion
		/// <summary>
		/// スキルデータの流し込み
		/// </summary>
		public void CheckSkillPoolData(PuzzleSkillBase skill)
		{
			// Each of the two skills that pools skill data is handed the activated skill,
			// including that skill itself; the boss always sees it.
			if(SkillPoolsSkillData(0))
			{
				GetPlayerSkill(0).ProcessSkillData(skill);
			}
			if(SkillPoolsSkillData(1))
			{
				GetPlayerSkill(1).ProcessSkillData(skill);
			}
			BossPortrait.CheckSkillPoolData(skill);
		}
		/// <summary>
		/// 従来のコンビ(同じブロック4つ以上)を作った場合の処理
		/// </summary>
		public void CheckMatchPoolData(ComboData data)
		{
			// Each skill that pools match data sees the combo, then the boss.
			if(SkillPoolsMatchData(0))
			{
				GetPlayerSkill(0).ProcessMatchData(data);
			}
			if(SkillPoolsMatchData(1))
			{
				GetPlayerSkill(1).ProcessMatchData(data);
			}
			BossPortrait.CheckMatchPoolData(data);
		}
		/// <summary>
		/// チェイン・フォローアップ含めたコンビ情報を使う場合の処理
		/// </summary>
		public void CheckComboPoolData(ComboData data)
		{
			// Same for combo data, which includes chain and follow-up combos.
			if(SkillPoolsComboData(0))
			{
				GetPlayerSkill(0).ProcessComboData(data);
			}
			if(SkillPoolsComboData(1))
			{
				GetPlayerSkill(1).ProcessComboData(data);
			}
			BossPortrait.CheckComboPoolData(data);
		}

		/// <summary>
		/// Charges every idle skill: the character that scored gets count times the main rate, the
		/// others count times the other rate. Zero settings fall back to 3 and 1, so a count of 2
		/// gives 6 and 2.
		/// </summary>
		public void AddAllSkillGauge(PuzzleChara chara, float count)
		{
			if(IsTutorial && Tutorial.NoSkills)
			{
				return;
			}

			GlobalSettings globalSettings = ResourceManager.GlobalDatabase.GetGlobalSettings();
			float main_bonus = globalSettings.fSkillChargeMain == 0f ? 3f : globalSettings.fSkillChargeMain;
			float sub_bonus = globalSettings.fSkillChargeOther == 0f ? 1f : globalSettings.fSkillChargeOther;

			// Characters without a skill, or with one still running, are skipped.
			for(int i = 0; i < CharaList.Length; i++)
			{
				if(CharaList[i].Skill == null)
				{
					continue;
				}
				if(CharaList[i].Skill.IsSkillDone == false)
				{
					continue;
				}
				if(CharaList[i] == chara)
				{
					SetSkillGuage((ECharaRank)i, SkillCount[i] + (count * main_bonus));
				}
				else
				{
					SetSkillGuage((ECharaRank)i, SkillCount[i] + (count * sub_bonus));
				}
			}
		}

		public void AddSkillGauge(ECharaRank type, float count)
		{
			if(IsTutorial && Tutorial.NoSkills)
			{
				return;
			}

			if(CharaList[(int)type].Skill.IsSkillDone == false)
			{
				//スキル発動中はゲージ加算しない
				return;
			}
			SetSkillGuage(type, SkillCount[(int)type] + count);
		}

		/// <summary>
		/// Stores a skill's charge, clamped to its activation count, and redraws its gauge and
		/// button. Crossing the threshold plays a sound and shows the full-gauge effects; falling
		/// below hides them. A skill with no instance is reset to empty and disabled.
		/// </summary>
		public void SetSkillGuage(ECharaRank type, float count)
		{
			// Charge is frozen during rush.
			if(IsRushTime)
			{
				return;
			}
			// After the end sequence blocks charging, only zero (emptying) is still accepted.
			if(BlockSkillCharge && count > 0f)
			{
				return;
			}

			int index = (int)type;
			PuzzleSkillBase skill = CharaList[index].Skill;
			if(skill == null)
			{
				SkillCount[index] = 0;
				SkillGauge[index].SetGaugeRate(0f);
				SkillButton[index].interactable = false;
				return;
			}
			// The effects start only on the rise past the threshold, not on every call at full.
			if(SkillCount[index] < skill.SkillActivateCount && count >= skill.SkillActivateCount)
			{
				CriAudioManager.Instance.PlaySound(SoundId.SE_0930_SkillOK);
				skillMaxEffect[index].SetActive(true);
				skillLoopEffect[index].SetActive(true);
			}
			else if(count < skill.SkillActivateCount)
			{
				skillMaxEffect[index].SetActive(false);
				skillLoopEffect[index].SetActive(false);
			}
			// A count of 130 against a threshold of 100 stores 100, so the rate is 1.
			SkillCount[index] = Mathf.Clamp(count, 0f, skill.SkillActivateCount);
			if(skill.SkillActivateCount == 0)
			{
				SkillGauge[index].SetGaugeRate(0f);
			}
			else
			{
				SkillGauge[index].SetGaugeRate(SkillCount[index] / skill.SkillActivateCount);
			}
			// The button is only usable at full charge.
			SkillButton[index].interactable = SkillGauge[index].CurrentRate >= 1f;
		}

		/// <summary>
		/// Shows a running skill's time on its gauge; a zero maximum becomes 0.01 to avoid dividing
		/// by zero, and the button stays off.
		/// </summary>
		public void SetSkillTimer(int index, float current, float max)
		{
			if(max == 0f)
			{
				max = 0.01f;
			}
			SkillGauge[index].SetGaugeRate(current / max);
			SkillButton[index].interactable = false;
		}

		/// <summary>
		/// Reuses a finished enemy projectile or creates and registers a new one.
		/// </summary>
		public EnemyAttackProjectile GetEnemyAttackProjectile()
		{
			EnemyAttackProjectile newProj = null;
			for(int i = 0; i < enemyProjectileList.Count; i++)
			{
				if(enemyProjectileList[i].IsDone)
				{
					newProj = enemyProjectileList[i];
					break;
				}
			}
			if(newProj == null)
			{
				GameObject obj = InstantiatePrefab(EnemyProjectilePrefab, HexRootObject);
				newProj = obj.GetComponent<EnemyAttackProjectile>();
				newProj.SetStage(this);
				enemyProjectileList.Add(newProj);
			}
			return newProj;
		}

		/// <summary>
		/// Same pooling for rush projectiles, kept in a separate list.
		/// </summary>
		public EnemyAttackProjectile GetRushAttackProjectile()
		{
			EnemyAttackProjectile newProj = null;
			for(int i = 0; i < rushProjectileList.Count; i++)
			{
				if(rushProjectileList[i].IsDone)
				{
					newProj = rushProjectileList[i];
					break;
				}
			}
			if(newProj == null)
			{
				GameObject obj = InstantiatePrefab(RushProjectilePrefab, HexRootObject);
				newProj = obj.GetComponent<EnemyAttackProjectile>();
				newProj.SetStage(this);
				rushProjectileList.Add(newProj);
			}
			return newProj;
		}

		/// <summary>
		/// Scores the mission copy against the current result and shows its text and progress,
		/// clearing both in tutorials or when no mission exists.
		/// </summary>
		public void UpdateMissionText()
		{
			if(IsTutorial)
			{
				MissionText.text = string.Empty;
				MissionProgress.text = string.Empty;
				return;
			}
			if(missionCopy == null)
			{
				MissionText.text = string.Empty;
				MissionProgress.text = string.Empty;
				return;
			}
			// Progress values are saved before scoring and restored after it, so repeated updates
			// each frame do not add up.
			missionCopy.progress.param.CopyTo(progressCopy.param, 0);
			bool isVictory = BattleResult.IsVictory;
			// The last argument is true when the battle is not won.
			ResourceManager.StoryCardDatabase.UpdateMissionWithResult(missionCopy, BattleResult, !BattleResult.IsVictory);
			if(missionCopy.progress.mission_clear)
			{
				MissionText.text = missionCopy.Desc;
				MissionProgress.text = ResourceManager.TextDatabase.GetCommonText("MissionProgressCleared");
			}
			else
			{
				MissionText.text = missionCopy.Desc;
				MissionProgress.text = string.Empty + missionCopy.progress.param[0] + "/" + missionCopy.Param[0];
			}
			// Restores the saved values into the mission copy.
			progressCopy.param.CopyTo(missionCopy.progress.param, 0);
		}

		/// <summary>
		/// Chains popups: each new one waits for the coroutine started last, so they appear one at
		/// a time.
		/// </summary>
		public void ShowPopupTutorial(PieceTypeData pieceData)
		{
			var waitFor = coList.Count > 0 ? coList[coList.Count - 1] : null;
			coList.Add(StartCoroutine(PopupTutorialCoroutine(pieceData, waitFor)));
		}
		/// <summary>
		/// Popup coroutines in start order; ClearCoList removes those already finished.
		/// </summary>
		List<Coroutine> coList = new List<Coroutine>();

		/// <summary>
		/// Waits for the newest popup coroutine, then drops it and all before it; entries added
		/// while waiting stay for the next round.
		/// </summary>
		IEnumerator ClearCoList()
		{
			while(true)
			{
				yield return null;
				if(coList.Count > 0)
				{
					int last = coList.Count - 1;
					var wait = coList[last];
					yield return wait;
					coList.RemoveRange(0, last + 1);
				}
			}
		}
		/// <summary>
		/// Shows a piece-type help popup: marks it seen, blocks pause, waits out any pause, loads
		/// the popup and image, waits for the previous popup, then freezes time until it closes.
		/// </summary>
		IEnumerator PopupTutorialCoroutine(PieceTypeData pieceData, Coroutine waitFor)
		{
			// The seen key is written first and deleted again if the popup prefab fails to load.
			PlayerPrefs.SetInt(pieceData.HelpSaveKey, 1);
			BlockPause = true;
			while(IsPaused())
			{
				yield return null;
			}
			// Both loads start together; the image loader may be null.
			var loader = ResourceManager.LoadAssetAsync<GameObject>("TutorialPopup", false);
			var imgLoader = ResourceManager.LoadAssetAsync<Sprite>(pieceData.HelpImageName, false);
			yield return new WaitUntil(() => loader.IsDone);
			if(imgLoader != null)
			{
				yield return new WaitUntil(() => imgLoader.IsDone);
			}
			// Waits for the previous popup only after its own assets are ready.
			if(waitFor != null)
			{
				yield return waitFor;
			}
			float savedTimeScale = 1f;
			var popupPrefab = loader.GetAsset<GameObject>();
			if(popupPrefab != null)
			{
				var popupObj = InstantiateUiPrefab(popupPrefab, true);
				popup = popupObj.GetComponent<TutorialPopup>();

				//Time.timeScaleが0の状態で復帰するとFPSが下がる為、0以外の値を保存しておく
				if(Time.timeScale != 0f)
				{
					// A zero time scale is not saved, so time resumes at 1 if it was already
					// frozen.
					savedTimeScale = Time.timeScale;
				}
				// WaitUntil is checked every frame regardless of time scale, so the wait below
				// still ends.
				Time.timeScale = 0f;

				var text = ResourceManager.TextDatabase.GetCommonText(pieceData.HelpTextKey);
				if(imgLoader != null)
				{
					var tex = imgLoader.GetAsset<Sprite>();
					popup.ShowMenu(text);
					if(tex != null)
					{
						popup.SetImage(tex);
					}
				}

				// Waits for the popup to close, then restores time and destroys the popup.
				yield return new WaitUntil(() => popup.IsShowing == false);

				Time.timeScale = savedTimeScale;

				Destroy(popupObj);
			}
			else
			{
				// If the prefab did not load, the seen mark is removed.
				PlayerPrefs.DeleteKey(pieceData.HelpSaveKey);
			}
			BlockPause = false;
		}

		/// <summary>
		/// These values are compared with PieceTypeId of normal-category piece types.
		/// </summary>
		enum ETypeSelection
		{
			Me = 1,
			Him = 2,
			ExcludingMe = 3,
			ExcludingHim = 4,
			Leader = 5,
			Sub = 6,
			Them = 7,
			Us = 8,
		}

		/// <summary>
		/// Resolves a relative character selector to a party member: baseChara, the partner, random
		/// others, main, sub, or a random member. Returns null for non-normal types or ids outside
		/// the selectors.
		/// </summary>
		public PuzzleChara GetCharaPieceType(PuzzleChara baseChara, PieceTypeData type)
		{
			if(type == null)
			{
				return null;
			}
			if(type.PieceCategory != EPieceCategory.Normal)
			{
				return null;
			}
			switch((ETypeSelection)type.PieceTypeId)
			{
				case ETypeSelection.Me:
					return baseChara;
				case ETypeSelection.Him:
					if(IsMainChara(baseChara))
					{
						return SubCharaInfo;
					}
					return MainCharaInfo;
				// Removing baseChara leaves the rest of the party for a random pick.
				case ETypeSelection.ExcludingMe:
					List<PuzzleChara> exceptMeList = new List<PuzzleChara>(CharaList);
					exceptMeList.Remove(baseChara);
					int meIndex = UnityEngine.Random.Range(0, exceptMeList.Count);
					return exceptMeList[meIndex];
				case ETypeSelection.ExcludingHim:
					PuzzleChara char2 = SubCharaInfo;
					if(IsSubChara(baseChara))
					{
						char2 = MainCharaInfo;
					}
					List<PuzzleChara> exceptList = new List<PuzzleChara>(CharaList);
					exceptList.Remove(char2);
					int index = UnityEngine.Random.Range(0, exceptList.Count);
					return exceptList[index];
				case ETypeSelection.Leader:
					return MainCharaInfo;
				case ETypeSelection.Sub:
					return SubCharaInfo;
				// Removes main and sub, so the pick is among party members past the first two.
				case ETypeSelection.Them:
					List<PuzzleChara> themList = new List<PuzzleChara>(CharaList);
					themList.Remove(MainCharaInfo);
					themList.Remove(SubCharaInfo);
					int themIndex = UnityEngine.Random.Range(0, themList.Count);
					return themList[themIndex];
				case ETypeSelection.Us:
					List<PuzzleChara> usList = new List<PuzzleChara>(CharaList);
					int usIndex = UnityEngine.Random.Range(0, usList.Count);
					return usList[usIndex];
			}
			return null;
		}
	}
}
