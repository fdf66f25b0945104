using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The battle scene. It sets the board up with the team and enemy that the battle preparation
/// chose, plays the intro, runs the battle, sends its result and goes back home.
/// </summary>
public class PuzzleScene : SceneBase
{
	public PuzzleStage PuzzleStage;
	public PauseWindow PauseWindow;
	public BattleIntroInfo IntroInfo;
	public BattleIntro Intro;
	public BattleEndWindow EndWindow;
	// The skill that every team member's skill set drives.
	public GameObject SkillPrefab;

	private PuzzleChara[] team;
	private StageInfo stageInfo;

	protected override void Awake()
	{
		base.Awake();
		// The stage and its pieces look the scene up while they wake, so it is registered first.
		Engine.SetSceneBase(this);
		gameObject.AddComponent<GestureManager>();
	}

	protected override IEnumerator Start()
	{
		// The board is set up before the stage's first update; the data is there since home.
		PlayerData playerData = ResourceManager.PlayerData;
		CharacterDatabase charaDb = ResourceManager.CharacterDatabase;
		stageInfo = new StageInfo();
		stageInfo.EnemyData = charaDb.GetEnemyData(playerData.EnemyID);
		stageInfo.BossHP = charaDb.GetEnemyHP(playerData.EnemyLevel);

		team = CreateTeam(playerData.UseCharaIDs);
		PuzzleStage.Setup(team);
		PuzzleStage.SetBossInfo(stageInfo);
		Intro.SetStageInfo(stageInfo);

		CriAudioManager.Instance.MatchCueSheets(new List<string> { "BuiltIn", "Common", "Battle" });
		yield return new WaitUntil(() => PuzzleStage.IsGameReady());

		yield return base.Start();
		StartCoroutine(PlayBattle());
	}

	protected override void PostInit()
	{
		// Home leaves the screen black when it starts the battle.
		if(UIManager.FadeController.CurrentState == FadeController.EState.Black)
		{
			UIManager.FadeController.StartState(FadeController.EState.FadeIn, true);
		}
	}

	/// <summary>
	/// The team is the leader, the sub and the four others in the order the preparation stored
	/// them. A character whose colour an earlier one already has uses the second colour set.
	/// </summary>
	private PuzzleChara[] CreateTeam(ulong[] unitIds)
	{
		var list = new PuzzleChara[unitIds.Length];
		for(int i = 0; i < unitIds.Length; i++)
		{
			UnitInfo unit = ResourceManager.CharacterDatabase.GetUnitData(unitIds[i]);
			bool secondary = false;
			for(int j = 0; j < i; j++)
			{
				secondary |= list[j].ColorType == unit.UnitPanelColorType;
			}
			list[i] = new PuzzleChara(unit, secondary, SkillPrefab);
		}
		return list;
	}

	private IEnumerator PlayBattle()
	{
		bool isBoss = ResourceManager.StoryCardDatabase.IsCurrentEnemyBoss();
		CriAudioManager.Instance.PlayBGM(isBoss ? SoundId.BGM_09_BattleBoss : SoundId.BGM_05_Battle);
		if(isBoss)
		{
			IntroInfo.ShowMenu();
			IntroInfo.SetStageInfo(stageInfo, PuzzleStage);
			yield return new WaitUntil(() => IntroInfo.IsDone);
			IntroInfo.HideMenu();
		}

		PuzzleStage.PlayCharaFlyin();
		yield return new WaitUntil(() => PuzzleStage.IsFlyinDone);
		PuzzleStage.StartFirstSpawn();
		Intro.ShowMenu();
		yield return new WaitUntil(() => Intro.IsDone);
		Intro.HideMenu();
		// The countdown starts once the intro has played.
		PuzzleStage.StartGame();

		// The battle ends in a win or a loss, or when the player retires from the pause menu.
		yield return new WaitUntil(() => PauseWindow.RequestQuit ||
			PuzzleStage.ClearState == PuzzleStage.EClearState.ClearWait ||
			PuzzleStage.ClearState == PuzzleStage.EClearState.LostWait);
		yield return FinishBattle();
	}

	private IEnumerator FinishBattle()
	{
		PlayerData playerData = ResourceManager.PlayerData;
		BattleResultData result = PuzzleStage.BattleResult;
		PuzzleBoss boss = PuzzleStage.BossPortrait;

		result.IsRetire = PauseWindow.RequestQuit;
		if(result.IsVictory)
		{
			result.Score += stageInfo.EnemyData.BonusScore;
		}
		result.RemainingEnemyHPRate = boss.MaxLife == 0uL ? 0f : (float)boss.Life / boss.MaxLife;
		result.CharaIds = new ulong[team.Length];
		result.CharaPopList = new int[team.Length];
		result.CharaExpPrev = new ulong[team.Length];
		result.CharaExpGain = new ulong[team.Length];
		for(int i = 0; i < team.Length; i++)
		{
			result.CharaIds[i] = team[i].Chara.Id;
			result.CharaPopList[i] = team[i].PopCount;
			result.CharaExpPrev[i] = team[i].Chara.variant.Exp;
		}
		result.CoinPrev = playerData.Coins;
		result.PointPrev = playerData.ShoppingPoint;

		// The server gives the rewards; what they add to the player is the gain.
		var webApi = WebApiManager.StartApiPuzzleResult(result);
		yield return new WaitUntil(() => webApi.IsDone);
		result.CoinGain = playerData.Coins - result.CoinPrev;
		result.PointGain = playerData.ShoppingPoint - result.PointPrev;
		for(int i = 0; i < team.Length; i++)
		{
			result.CharaExpGain[i] = team[i].Chara.variant.Exp - result.CharaExpPrev[i];
		}
		playerData.SetBattleResult(result);

		if(!result.IsRetire)
		{
			if(result.IsVictory)
			{
				EndWindow.ShowWinWindow(result.Score, PuzzleStage.Models[0], PuzzleStage.Models[1], PuzzleStage.IsRushTime);
			}
			else
			{
				EndWindow.ShowLossWindow(result.Score, PuzzleStage.Models[0], PuzzleStage.Models[1]);
			}
			yield return new WaitUntil(() => EndWindow.IsDone);
		}
		UIManager.FadeController.StartState(FadeController.EState.BlackAndLoading, false);
		yield return new WaitUntil(() => UIManager.FadeController.CurrentState == FadeController.EState.Black);
		LoadLevel("HomeScene");
	}
}
