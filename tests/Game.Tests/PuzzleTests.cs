using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
	// Leader, sub and four others, all of different colours.
	static readonly ulong[] TeamIds = { 30010000, 30050000, 10010000, 10050000, 20010000, 20040000 };
	const ulong EnemyId = 1001;

	// The start up to the battle: text, master and player data, and the engine with its cameras.
	static void Boot()
	{
		TestServer.Start();
		TestServer.StartScene("PuzzleScene");
		var resourceManager = ResourceManager.Instance;
		resourceManager.StartCoroutine(resourceManager.CoSetupTextTable());
		resourceManager.StartCoroutine(resourceManager.CoSetupMasterData(true));
		Assert.True(Host.RunUntil(() => ResourceManager.IsPlayerDataReady));
	}

	static GameObject Child(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Child<T>(string name, GameObject parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	static RectTransform Rect(GameObject go, float size)
	{
		var rect = go.AddComponent<RectTransform>();
		rect.sizeDelta = new Vector2(size, size);
		return rect;
	}

	// What the game keeps as a prefab asset: built asleep, then copied awake by Instantiate.
	static GameObject Prefab(string name, Action<GameObject> build = null) => HomeTests.Template(name, build);

	static T Prefab<T>(string name, Action<T> build = null) where T : Component
	{
		T component = null;
		Prefab(name, go => { component = go.AddComponent<T>(); build?.Invoke(component); });
		return component;
	}

	static OneShotEffect Effect(string name, GameObject parent, float duration)
	{
		var effect = Child<OneShotEffect>(name, parent);
		effect.Anim = effect.gameObject.AddComponent<Animator>();
		effect.Duration = duration;
		return effect;
	}

	static CommonGauge Gauge(string name, GameObject parent)
	{
		var go = Child(name, parent);
		Rect(go, 100);
		return go.AddComponent<CommonGauge>();
	}

	static UICutIn CutIn(string name)
	{
		return Prefab<UICutIn>(name, cutIn =>
		{
			cutIn.anim = cutIn.gameObject.AddComponent<Animator>();
			cutIn.balloon = Child<Animator>("Balloon", cutIn.gameObject);
			cutIn.text = Child<TextMeshProUGUI>("Text", cutIn.gameObject);
			cutIn.nameText = Child<TextMeshProUGUI>("Name", cutIn.gameObject);
			cutIn.charaRoot = Child("Chara", cutIn.gameObject).transform;
			cutIn.canvas = cutIn.gameObject.AddComponent<Canvas>();
		});
	}

	static ModelControl Model(string name, GameObject parent)
	{
		return Child<ModelControl>(name, parent);
	}

	static PieceBase PiecePrefab()
	{
		var visual = Prefab<PieceVisual>("PieceVisual", v =>
		{
			var go = v.gameObject;
			v.VisualRoot = Child("Visual", go);
			v.BaseImage = Child<Image>("Base", v.VisualRoot);
			v.CharaImage = Child<Image>("Chara", v.VisualRoot);
			v.CoverImage = Child<Image>("Cover", v.VisualRoot);
			v.CharaIcons = Child("Icons", go);
			v.Frame = Child("Frame", go);
			v.Hint = Child("Hint", go);
			v.Pulse = Child("Pulse", go);
			v.Stand = Child("Stand", go);
			v.DisabledCover = Child("Disabled", go);
			v.ModelRoot = Child("Model", go);
			v.EraseEffect = Effect("Erase", go, 0.2f);
			v.ChangeEffect = Effect("Change", go, 0.2f);
			v.RemoveEffect = Effect("Remove", go, 0.2f);
			v.AuraColorList = new Color[11];
			v.AuraColorList2 = new Color[11];
		});
		return Prefab<PieceBase>("Piece", piece =>
		{
			var go = piece.gameObject;
			piece.Transform = Rect(go, 100);
			piece.PieceRoot = Child("Root", go);
			Rect(piece.PieceRoot, 0);
			piece.EffectRoot = Child("Effects", go);
			piece.SelfCanvas = go.AddComponent<Canvas>();
			piece.CanvasGroup = go.AddComponent<CanvasGroup>();
			piece.PiecePrefab = visual.gameObject;
			piece.PanelBaseSprites = new Sprite[11];
			piece.PanelBaseSprites2 = new Sprite[11];
			piece.PanelFollowUpSprites = new Sprite[11];
			piece.PanelFollowUpSprites2 = new Sprite[11];
			piece.TotalFoldTime = 0.4f;
			piece.MinFoldTime = 0.05f;
			piece.FoldEffectDelayOffset = 0.05f;
			piece.OverKillFoldTimeMult = 0.5f;
			piece.FollowUpPopTime = 0.05f;
			piece.FollowUpPopDelay = 0.05f;
			piece.FollowUpMatchSkillAdd = 1f;
		});
	}

	// A 6 x 6 board, one cell every 100 units from the bottom left.
	static GameObject HexListPrefab()
	{
		return Prefab("HexList", go =>
		{
			for (int i = 0; i < 36; i++)
			{
				var space = Child<HexSpace>("Hex" + i, go);
				space.transform.localPosition = new Vector3(i % 6 * 100f, i / 6 * 100f, 0f);
				space.FollowUpMark = Child("FollowUp", space.gameObject);
			}
		});
	}

	static EnemyAttackProjectile Projectile(string name)
	{
		return Prefab<EnemyAttackProjectile>(name, p =>
		{
			p.TravelTime = 0.2f;
			p.PostArriveTime = 0.1f;
			p.HitEffect = Child("Hit", p.gameObject);
		});
	}

	/// <summary>
	/// The battle scene with everything its stage uses; prefabs are built in code. The stage wakes
	/// once the scene is registered. With run false the scene's own start does not run, so a test
	/// drives the stage itself.
	/// </summary>
	internal static PuzzleScene BuildScene(bool run, Action<PuzzleStage> configure = null)
	{
		var skill = Prefab<PuzzleSkillBase>("Skill", s => s.EraseEffectPrefab = Prefab("SkillErase", go => go.AddComponent<OneShotEffect>().Anim = go.AddComponent<Animator>()));
		// The boss's skills and the special pieces' looks are loaded by name; the generic skills
		// stand for every enemy.
		for (int i = 0; i < 3; i++)
		{
			Resources.Register("General_en" + i + "_skill", Prefab<PuzzleSkillBase>("BossSkill" + i).gameObject);
		}
		foreach (var name in new[] { "piece_bomb", "piece_enemy", "piece_score", "piece_blank" })
		{
			Resources.Register(name, Prefab<PieceVisualData>(name).gameObject);
		}
		var root = new GameObject("PuzzleScene");
		root.SetActive(false);
		var scene = root.AddComponent<PuzzleScene>();
		scene.SkillPrefab = skill.gameObject;

		var pause = Child<PauseWindow>("Pause", root);
		pause.gameObject.SetActive(false);
		scene.PauseWindow = pause;
		scene.Intro = Child<BattleIntro>("Intro", root);
		scene.Intro.Anim = scene.Intro.gameObject.AddComponent<Animator>();
		scene.Intro.InfoRoot = Child("Info", scene.Intro.gameObject);
		scene.Intro.InfoAnim = scene.Intro.InfoRoot.AddComponent<Animator>();
		scene.Intro.InfoText = Child<TextMeshProUGUI>("Text", scene.Intro.InfoRoot);
		scene.Intro.ShowDuration = 1f;
		scene.Intro.gameObject.SetActive(false);
		scene.IntroInfo = Child<BattleIntroInfo>("IntroInfo", root);
		scene.IntroInfo.CutinRightPrefab = CutIn("CutInRight").gameObject;
		scene.IntroInfo.SingleRoot = Child("Single", scene.IntroInfo.gameObject);
		scene.IntroInfo.SingleCutinRoot = Child("SingleCutIn", scene.IntroInfo.gameObject);
		scene.IntroInfo.WarningAnim1 = Child<Animator>("Warning1", scene.IntroInfo.gameObject);
		scene.IntroInfo.DoubleRoot = Child("Double", scene.IntroInfo.gameObject);
		scene.IntroInfo.DoubleCutinRootL = Child("DoubleL", scene.IntroInfo.gameObject);
		scene.IntroInfo.DoubleCutinRootR = Child("DoubleR", scene.IntroInfo.gameObject);
		scene.IntroInfo.WarningAnim2 = Child<Animator>("Warning2", scene.IntroInfo.gameObject);
		scene.IntroInfo.WarningAnim3 = Child<Animator>("Warning3", scene.IntroInfo.gameObject);
		scene.IntroInfo.Duration = 1f;
		scene.EndWindow = Child<BattleEndWindow>("End", root);
		scene.EndWindow.WinRoot = Child("Win", scene.EndWindow.gameObject);
		scene.EndWindow.LoseRoot = Child("Lose", scene.EndWindow.gameObject);
		scene.EndWindow.ScoreText = Child<Text>("Score", scene.EndWindow.gameObject);
		scene.EndWindow.CharaModels = new[] { Child("Chara0", root), Child("Chara1", root), Child("Chara2", root) };
		scene.EndWindow.StandModels = new[] { Child("Stand0", root), Child("Stand1", root), Child("Stand2", root) };
		scene.EndWindow.CutinRootTop = Child("CutInTop", scene.EndWindow.gameObject);
		scene.EndWindow.CutinRootBottom = Child("CutInBottom", scene.EndWindow.gameObject);
		scene.EndWindow.gameObject.SetActive(false);

		var stageGo = Child("Stage", root);
		var stage = stageGo.AddComponent<PuzzleStage>();
		scene.PuzzleStage = stage;
		stage.PiecePrefab = PiecePrefab().gameObject;
		stage.BossPortraitPrefab = Prefab<PuzzleBoss>("Boss", boss =>
		{
			boss.ModelSingle = Model("Single", boss.gameObject);
			boss.ModelDouble1 = Model("Double1", boss.gameObject);
			boss.ModelDouble2 = Model("Double2", boss.gameObject);
			boss.Animator = Child<BossAnimation>("Anim", boss.gameObject);
			boss.Animator.Animator = boss.Animator.gameObject.AddComponent<Animator>();
			boss.DefeatEffectPrefab = Prefab("Defeat");
		}).gameObject;
		stage.BossPortraitRoot = Child("BossRoot", stageGo);
		stage.LeaderSkillPrefab = Prefab<LeaderSkill>("LeaderSkill", l => l.ActiveEffect = Child("Active", l.gameObject)).gameObject;
		stage.LeaderSkillRoot = Child("LeaderSkillRoot", stageGo);
		stage.AlertPrefab = Prefab("Alert", go => Child<Animator>("Anim", go));
		stage.TimeUpPrefab = Prefab("TimeUp", go =>
		{
			Effect("Display", go, 1f);
			Child<CanvasGroup>("Bg", go);
		});
		stage.CountDown = Child<Animator>("CountDown", stageGo);
		stage.SpawnArea = Child("SpawnArea", stageGo);
		stage.TouchArea = Rect(Child("TouchArea", stageGo), 2000);
		stage.CutInPlayerRoot = Child("CutInPlayer", stageGo);
		stage.CutInEnemyRoot = Child("CutInEnemy", stageGo);
		stage.CutInPlayerPrefab = CutIn("CutInPlayer").gameObject;
		stage.CutInEnemyPrefab = CutIn("CutInEnemy").gameObject;
		stage.DefeatBGPrefab = Prefab("DefeatBG");
		stage.DefeatBGRoot = Child("DefeatBGRoot", stageGo);
		stage.DefeatHPBreakPrefab = Prefab("DefeatHPBreak");
		stage.DefeatHPBreakRoot = Child("DefeatHPBreakRoot", stageGo);
		stage.BossHPRoot = Child("BossHP", stageGo);
		stage.BossHPGauge = Gauge("BossHPGauge", stageGo);
		stage.TotalScoreLabel = Child<Text>("Score", stageGo);
		stage.MissionText = Child<TextMeshProUGUI>("Mission", stageGo);
		stage.MissionProgress = Child<TextMeshProUGUI>("MissionProgress", stageGo);
		stage.CoinText = Child<Text>("Coins", stageGo);
		stage.TimeGauge = Gauge("TimeGauge", stageGo);
		stage.TimeHand = Child<Image>("TimeHand", stageGo);
		stage.HexListPrefab = HexListPrefab();
		stage.RootAnimator = Child<Animator>("Root", stageGo);
		stage.BottomAreaRoot = Child("Bottom", stageGo);
		stage.FeverGaugeUpPrefab = Prefab("FeverGaugeUp", go => Child<Animator>("Anim", go));
		stage.FeverStartPrefab = Prefab<OneShotEffect>("FeverStart", e => { e.Anim = e.gameObject.AddComponent<Animator>(); e.Duration = 0.5f; }).gameObject;
		stage.FeverGaugeDownPrefab = Prefab("FeverGaugeDown", go =>
		{
			var anim = Child<Animator>("Anim", go);
			anim.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "RushTimeGauge", length = 1f } } };
			Child<ParticleSystem>("Particles", go);
		});
		stage.AttackProjectilePrefab = Prefab<AttackProjectile>("Attack", a => { a.AureEffectPrefab = Prefab("Aura"); a.TravelTime = 0.2f; }).gameObject;
		stage.FollowUpFinishPrefab = Prefab("FollowUpFinish");
		stage.DamagePrefab = Prefab<DamagePopup>("Damage", d =>
		{
			d.BlueText = Child<Text>("Blue", d.gameObject);
			d.YellowText = Child<Text>("Yellow", d.gameObject);
			d.Duration = 0.5f;
			d.RiseHeight = 50f;
		}).gameObject;
		stage.PopUpRoot = Child("PopUp", stageGo);
		stage.ComboPrefab = Prefab<ComboPopup>("Combo", c =>
		{
			c.ComboText = Child<Text>("Text", c.gameObject);
			c.Anim = c.gameObject.AddComponent<Animator>();
			c.HideAnimDuration = 0.3f;
		}).gameObject;
		stage.BGFeverTime = Child("BGFever", stageGo);
		stage.BGRushTime = Child("BGRush", stageGo);
		stage.BGImage = Child<Image>("BG", stageGo);
		stage.SkillButton = new ButtonBase[] { Child<ButtonBase>("Skill", stageGo), Child<ButtonBase>("SkillSub", stageGo) };
		stage.SkillButton[0].ButtonID = EButtonID.Stage_Special;
		stage.SkillButton[1].ButtonID = EButtonID.Stage_Special_Sub;
		stage.SkillGauge = new[] { Gauge("SkillGauge", stageGo), Gauge("SkillGaugeSub", stageGo) };
		stage.SkillGaugeRoot = new[] { Child("SkillGaugeRoot", stageGo), Child("SkillGaugeRootSub", stageGo) };
		stage.SkillMaxEffectPrefab = Prefab("SkillMax");
		stage.SkillMaxLoopPrefab = Prefab("SkillLoop");
		stage.EnemyProjectilePrefab = Projectile("EnemyShot").gameObject;
		stage.RushProjectilePrefab = Projectile("RushShot").gameObject;
		stage.SkillRoot = Child("SkillRoot", stageGo);
		stage.Models = new[] { Model("Main", stageGo), Model("Sub", stageGo) };
		stage.IntroAnim = Child<Animator>("Intro", stageGo);
		stage.IntroRoot1 = Child("Intro1", stageGo);
		stage.IntroRoot2 = Child("Intro2", stageGo);
		stage.RushTime = Child<RushTime>("Rush", stageGo);
		stage.RushTime.IntroRoot = Child("RushIntro", stage.RushTime.gameObject);
		stage.RushTime.RushRoot = Child("RushRoot", stage.RushTime.gameObject);
		stage.RushTime.TimeText = Child<Text>("RushTimeText", stage.RushTime.gameObject);
		stage.RushTime.HitEffect = Effect("RushHit", stage.RushTime.gameObject, 0.2f);
		stage.RushTime.IntroDuration = 0.5f;
		stage.RushTime.EndDuration = 0.5f;
		stage.AlertThresh = 10f;
		stage.DragLockDistance = 40f;
		stage.FollowUpActiveCount = 100;
		stage.FollowUpCounterRotRate = 2f;
		stage.FollowUpActiveTime = 3f;
		stage.FollowUpBonusTime = 0.5f;
		stage.MaxElementals = 3;
		stage.SquareShapeList = new[] { new PuzzleStage.ComboShapes { ShapeID = 1 } };
		stage.BombShape = new PuzzleStage.ComboShapes { ShapeID = 3 };
		stage.BombCreationCount = 8;
		stage.HintTime = 100f;
		configure?.Invoke(stage);

		root.SetActive(true);
		scene.enabled = run;
		return scene;
	}

	static PuzzleChara[] Team(PuzzleScene scene)
	{
		return TeamIds.Select(id => new PuzzleChara(ResourceManager.CharacterDatabase.GetUnitData(id), false, scene.SkillPrefab)).ToArray();
	}

	// Sets the stage up with the team against a boss of the given life, as the scene does.
	static PuzzleStage StartStage(ulong bossHP, Action<PuzzleStage> configure = null)
	{
		Boot();
		var scene = BuildScene(false, configure);
		var stage = scene.PuzzleStage;
		var team = Team(scene);
		stage.Setup(team);
		stage.SetBossInfo(new StageInfo { EnemyData = ResourceManager.CharacterDatabase.GetEnemyData(EnemyId), BossHP = bossHP });
		Assert.True(Host.RunUntil(stage.IsGameReady));
		return stage;
	}

	// A spawn list by board cell (bottom left first) from the team index of each cell.
	static void FillBoard(PuzzleStage stage, int[] cells)
	{
		// The first queued piece goes to the last empty cell, so the cells are queued last first.
		stage.SetSpawnList(cells.Reverse().Select(i => stage.CharaList[i]).ToList());
		stage.StartFirstSpawn();
		Assert.True(Host.RunUntil(() => stage.SpawnState == PuzzleStage.ESpawnState.Wait));
	}

	// Rows from the bottom; no four of one character touch.
	static readonly int[] Board =
	{
		0, 1, 2, 3, 4, 5,
		1, 2, 3, 4, 5, 0,
		2, 3, 4, 5, 0, 1,
		3, 4, 5, 0, 1, 2,
		4, 5, 0, 1, 2, 3,
		5, 0, 1, 2, 3, 4,
	};

	// The same board with four of the leader's pieces in a row at the bottom left.
	static int[] BoardWithMatch()
	{
		var cells = (int[])Board.Clone();
		cells[1] = cells[2] = cells[3] = 0;
		cells[7] = 4;
		cells[13] = 1;
		return cells;
	}

	// After the match the four left columns drop a row; the top cells refill with these (the last
	// cell first), which make no new group.
	static void QueueRefill(PuzzleStage stage)
	{
		stage.SetSpawnList(new[] { 0, 0, 1, 0 }.Select(i => stage.CharaList[i]).ToList());
	}

	[Fact]
	public void BoardIsFilledFromTheSpawnList()
	{
		var stage = StartStage(10000);
		FillBoard(stage, Board);

		for (int i = 0; i < 36; i++)
		{
			var space = stage.HexList[i];
			Assert.Equal(new Vector2(i % 6, i / 6), space.Position);
			Assert.Same(stage.CharaList[Board[i]], space.AssignedPiece.CharaInfo);
			Assert.Same(space, space.AssignedPiece.AssignedSpace);
			// Each piece has slid onto its cell.
			Assert.True(space.IsPieceNearSpace());
		}
		Assert.False(stage.IsSettingUpGame);
	}

	[Fact]
	public void AMatchOfFourIsPoppedAsOneComboAndItsCellsRefill()
	{
		var stage = StartStage(1000000);
		FillBoard(stage, BoardWithMatch());
		QueueRefill(stage);
		stage.StartGame();

		// The combo deals its damage once its pieces have popped.
		Assert.True(Host.RunUntil(() => stage.BattleResult.TotalPopCount >= 4 && stage.BattleResult.Score > 0));
		Assert.Equal(1, stage.BattleResult.MaxCombo);
		Assert.Equal(4, stage.BattleResult.MainPopCount);
		Assert.Equal(4, stage.MainCharaInfo.PopCount);
		Assert.Equal(stage.BossPortrait.MaxLife - stage.BattleResult.Score, stage.BossPortrait.Life);
		// The combo counter and the damage popup show it.
		Assert.Equal("1", stage.PopUpRoot.GetComponentInChildren<ComboPopup>(true).ComboText.text);
		Assert.Equal(string.Format("{0:n0}", stage.BattleResult.Score), stage.PopUpRoot.GetComponentInChildren<DamagePopup>().BlueText.text);

		// The column is refilled, and every cell holds a piece again.
		Assert.True(Host.RunUntil(() => stage.HexList.All(s => s.AssignedPiece != null && s.IsPieceNearSpace() && s.AssignedPiece.IsVisible)));
		Assert.Equal(36, stage.HexList.Select(s => s.AssignedPiece).Distinct().Count());
	}

	[Fact]
	public void ComboScoreComesFromTheScoreTablesAndTheLeaderBonus()
	{
		var stage = StartStage(1000000);
		FillBoard(stage, Board);
		// The leader's set gives a score bonus from the battle start.
		stage.StartGame();
		var leader = stage.MainCharaInfo.Chara;
		Assert.Equal(leader.LeaderSkillParamA / 100f, stage.GetLeaderScoreBonus());

		var sc = ResourceManager.BattleDatabase.GetScoreConfig();
		var combo = stage.GetAvailableComboData();
		combo.Reset();
		combo.AddToBlockList(new[] { 0, 6, 12, 18, 24 }.Select(i => stage.HexList[i]).ToList());
		combo.CommitPieceList();
		// Five pieces use the fifth match multiplier; outside rush time a combo earns no coins.
		float party = 1f + leader.LeaderSkillParamA / 100f;
		ulong standard = (ulong)(stage.AttackDamage * sc.fMatchPieceNumMultiplier(5) * 1f * sc.fStandardMatchCoefficient * 1f * 1f * 1f);
		Assert.Equal((ulong)((float)standard * party), combo.CalculateScore());
		Assert.Equal(0, combo.CalculateCoins());
	}

	[Fact]
	public void AWinWithTimeLeftGoesIntoTheRushWhereCombosEarnChainCoins()
	{
		var stage = StartStage(100);
		FillBoard(stage, Board);
		stage.StartGame();
		stage.AddTotalDamage(100, false);

		Assert.True(Host.RunUntil(() => stage.IsRushTime && stage.ClearState == PuzzleStage.EClearState.Playing));
		Assert.True(stage.BattleResult.IsVictory);
		Assert.True(stage.BattleResult.EnteredRush);

		var sc = ResourceManager.BattleDatabase.GetScoreConfig();
		var combo = stage.GetAvailableComboData();
		combo.Reset();
		var spaces = stage.HexList.Where(s => s.AssignedPiece != null && !stage.IsInComboList(s)).Take(4).ToList();
		combo.AddToBlockList(spaces);
		combo.CommitPieceList();
		int coins = combo.CalculateCoins();
		// Four pieces earn the fourth chain entry, and the chain is counted for the result.
		Assert.Equal(stage.ProcessCoinBonus(sc.ChainCoin[4]), coins);
		Assert.Contains(stage.BattleResult.ChainInfo, c => c.num == 4 && c.count >= 1);
	}

	[Fact]
	public void PopsChargeTheFollowUpGaugeAndFeverTurnsNewGroupsIntoMarkedFollowUpCombos()
	{
		var stage = StartStage(1000000, s => s.FollowUpActiveCount = 4);
		FillBoard(stage, BoardWithMatch());
		QueueRefill(stage);
		stage.StartGame();

		// The four popped pieces empty the counter and the combo's damage starts the fever.
		Assert.True(Host.RunUntil(() => stage.IsFollowUpTime));
		Assert.Equal(1, stage.BattleResult.FeverCount);

		// A group made during the fever is held as a follow-up combo and marked on its cells.
		Assert.True(Host.RunUntil(() => stage.SpawnState == PuzzleStage.ESpawnState.Wait && stage.HexList.All(s => s.IsPieceNearSpace())));
		var cells = new[] { 30, 31, 32, 33 }.Select(i => stage.HexList[i]).ToList();
		foreach (var space in cells)
		{
			stage.ReAssignPieceChara(space.AssignedPiece, stage.SubCharaInfo, null, true);
		}
		Assert.True(Host.RunUntil(() => cells.All(s => s.AssignedPiece.IsInFollowUpCombo)));
		Assert.All(cells, s => Assert.True(s.FollowUpMark.activeSelf));
		Assert.NotNull(stage.GetAssignedFollowUpCombo(cells[0]));

		// When the fever ends, its damage is dealt at once and the marks go.
		ulong before = stage.BattleResult.Score;
		Assert.True(Host.RunUntil(() => !stage.IsFollowUpTime && !stage.IsWaitFollowUpEnd, 20f));
		Assert.True(stage.BattleResult.Score > before);
		Assert.All(stage.HexList, s => Assert.False(s.FollowUpMark.activeSelf));
	}

	[Fact]
	public void AFullGaugeLetsTheLeadersSkillEraseItsTargetsAsASkillCombo()
	{
		var stage = StartStage(1000000);
		FillBoard(stage, Board);
		stage.StartGame();
		Host.Step();
		stage.SetSkillGuage(ECharaRank.Main, stage.GetPlayerSkill(0).SkillActivateCount);
		Assert.True(stage.SkillButton[0].interactable);

		// The leader's set erases every piece after the cut-in.
		stage.ButtonClicked(stage.SkillButton[0]);
		Assert.True(stage.IsAnySkillActive());
		Assert.True(Host.RunUntil(() => stage.GetPlayerSkill(0).IsInactive, 20f));
		Assert.Equal(1, stage.BattleResult.SkillUseCount);
		Assert.Equal(36, stage.BattleResult.TotalPopCount);
		Assert.True(stage.BattleResult.Score > 0);
		Assert.True(Host.RunUntil(() => stage.HexList.All(s => s.AssignedPiece != null && s.IsPieceNearSpace()), 20f));
	}

	[Fact]
	public void TheBossShootsItsAttackPiecesOntoTheBoard()
	{
		var stage = StartStage(1000000);
		FillBoard(stage, Board);
		stage.StartGame();
		var enemy = ResourceManager.CharacterDatabase.GetEnemyData(EnemyId);

		// After the first pattern's delay, one shot per attack power turns a piece into the attack piece.
		Assert.True(Host.RunUntil(() => stage.HexList.Count(s => s.AssignedPiece.PieceType.PieceData?.PieceTypeId == enemy.AttackPieceType) == enemy.AttackPower, 20f));
	}

	// A pulsing combo over the given board cells, as the stage makes one for a match.
	static ComboData PulsingCombo(PuzzleStage stage, params int[] cells)
	{
		var combo = stage.GetAvailableComboData();
		combo.Reset();
		combo.AddToBlockList(cells.Select(i => stage.HexList[i]).ToList());
		combo.SetPulsing(true);
		return combo;
	}

	[Fact]
	public void ADurableTileCountsEachNeighbourOnceAComboAndTurnsIntoABombWithoutItsOldLook()
	{
		var stage = StartStage(1000000);
		FillBoard(stage, Board);
		// The boss's attack piece, with three hits to take.
		var durable = JsonUtility.FromJson<PieceTypeData>(JsonUtility.ToJson(ResourceManager.CharacterDatabase.GetPiece(2)));
		durable.ConstantParamA = 300;
		var tile = stage.HexList[14].AssignedPiece;
		tile.SetPanel(null, durable);
		Func<string, int> looks = name => tile.GetComponentsInChildren<Transform>(true).Count(t => t.name.StartsWith(name));
		Assert.Equal(1, looks("piece_enemy"));

		// One combo holds the left neighbour and another pulses far away: one hit, however long they pulse.
		var near = PulsingCombo(stage, 13);
		var far = PulsingCombo(stage, 35);
		Host.RunUntil(() => false, 2f);
		Assert.Equal(2, tile.PieceType.PieceData.PieceTypeId);
		near.Reset();
		far.Reset();

		// Once no combo holds the neighbour, each later combo on it is a hit of its own.
		for (int hit = 2; hit <= 3; hit++)
		{
			Host.Step();
			Assert.Equal(2, tile.PieceType.PieceData.PieceTypeId);
			near = PulsingCombo(stage, 13);
			Host.Step();
			near.Reset();
		}
		Assert.True(Host.RunUntil(() => tile.PieceType.PieceData.PieceTypeId == 1));
		Assert.Equal(0, looks("piece_enemy"));
		Assert.Equal(1, looks("piece_bomb"));
	}

	[Fact]
	public void BossLifeAtZeroGivesAWin()
	{
		var stage = StartStage(100);
		FillBoard(stage, BoardWithMatch());
		// Too little time is left for a rush.
		stage.StartGame();
		stage.SetBattleTime(2f);

		Assert.True(Host.RunUntil(() => stage.ClearState == PuzzleStage.EClearState.ClearWait));
		Assert.Equal(0uL, stage.BossPortrait.Life);
		Assert.True(stage.BattleResult.IsVictory);
		Assert.False(stage.BattleResult.EnteredRush);
	}

	[Fact]
	public void TimeUpGivesALoss()
	{
		var stage = StartStage(1000000);
		FillBoard(stage, Board);
		stage.StartGame();
		stage.SetBattleTime(0.5f);

		Assert.True(Host.RunUntil(() => stage.ClearState == PuzzleStage.EClearState.LostWait));
		Assert.False(stage.BattleResult.IsVictory);
		Assert.True(stage.BossPortrait.Life > 0uL);
	}

	[Fact]
	public void TheSceneRunsTheBattleAndItsResultReachesThePlayerAndTheMission()
	{
		Boot();
		var playerData = ResourceManager.PlayerData;
		// What the battle preparation stores before the server's puzzle start.
		playerData.SetEnemyID(EnemyId);
		playerData.SetEnemyLevel(1);
		playerData.PopulateOtherCharas();
		// The server's puzzle start, for the first mission, whose enemy this is.
		var start = WebApiManager.CreateApiPuzzleStart();
		start.story_card_id = 1;
		start.mission_id = 101;
		start.Post();
		Assert.Equal(WebApiStatus.OK, TestServer.Run(start).StatusCode);
		Resources.Register("CutIn_Left", CutIn("CutIn_Left").gameObject);
		var scene = BuildScene(true);
		var stage = scene.PuzzleStage;

		Assert.True(Host.RunUntil(() => stage.ClearState == PuzzleStage.EClearState.Playing, 60f));
		Assert.Equal(ResourceManager.CharacterDatabase.GetEnemyHP(1), stage.BossPortrait.MaxLife);
		Assert.Equal(playerData.UseCharaIDs, stage.CharaList.Select(c => c.Chara.Id));
		// Too little time is left for a rush, so the damage below is the whole score.
		stage.SetBattleTime(2f);
		stage.AddTotalDamage(stage.BossPortrait.MaxLife, false);

		Assert.True(Host.RunUntil(() => playerData.LastBattleResult != null, 60f));
		var result = playerData.LastBattleResult;
		Assert.Same(stage.BattleResult, result);
		Assert.True(result.IsVictory);
		// The boss's life and the enemy's bonus make the score; the server's answer gives the rewards.
		Assert.Equal(stage.BossPortrait.MaxLife + ResourceManager.CharacterDatabase.GetEnemyData(EnemyId).BonusScore, result.Score);
		// Mission 101's 50 coins, the 10 base points, and its 10 exp at the leader's 150%.
		Assert.Equal(50, result.CoinGain);
		Assert.Equal(10, result.PointGain);
		Assert.Equal(15uL, result.CharaExpGain[0]);

		// The result page counts the result into the current mission.
		var db = ResourceManager.StoryCardDatabase;
		var card = db.GetCurrentCard();
		long before = db.GetCurrentMission(card).progress.param[0];
		db.UpdateCurrentMission(card);
		Assert.Equal(before + (long)result.Score, db.GetCurrentMission(card).progress.param[0]);

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "HomeScene", 60f));
	}
}
