using System.Linq;
using UI;
using UI.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static HomeTests;

public class BattleStartTests
{
	static void RegisterBattlePreparation()
	{
		Prefab("BattlePreparation", go =>
		{
			var page = go.AddComponent<BattlePrepare>();
			page.iconTicket = new Sprite[4];
			page.enemyName = Text("EnemyName", go.transform);
			page.stageDesc = Text("StageDesc", Obj("StageDescRoot", go.transform).transform);
			page.itemDesc = Text("ItemDesc", go.transform);
			page.textAtkPower = Text("AtkPower", go.transform);
			page.mansionBuff = Text("MansionBuff", go.transform);
			Transform[] Roots(string name) => new[] { Obj(name, go.transform).transform, Obj(name + "Stand", go.transform).transform };
			page.modelRootLeader = Roots("Leader");
			page.modelRootSub = Roots("Sub");
			var single = Obj("EnemySingle", go.transform);
			page.modelRootEnemy1_1 = new[] { Obj("Enemy", single.transform).transform, Obj("EnemyStand", single.transform).transform };
			var pair = Obj("EnemyDouble", go.transform);
			page.modelRootEnemy2_1 = new[] { Obj("Enemy1", pair.transform).transform, Obj("Enemy1Stand", pair.transform).transform };
			page.modelRootEnemy2 = new[] { Obj("Enemy2", pair.transform).transform, Obj("Enemy2Stand", pair.transform).transform };
			page.levelText = new[] { Add<Text>("LeaderLevel", go.transform), Add<Text>("SubLevel", go.transform), Add<Text>("EnemyLevel", go.transform) };
			page.bossTag = Obj("BossTag", go.transform);
			page.startAnim = go.AddComponent<Animator>();
			page.itemRoot = Obj("Items", go.transform).transform;
			for (int i = 0; i < 4; i++)
			{
				var item = Add<BattlePrepareItem>("Item" + i, page.itemRoot);
				item.text = Add<Text>("Text", item.transform);
				item.icon = Add<Image>("Icon", item.transform);
				item.anim = item.gameObject.AddComponent<Animator>();
				Btn("Button", item.transform);
			}
			page.helpButton = Btn("HelpButton", go.transform);
		});
		Prefab("DiaConsumptionWindow", go =>
		{
			var w = go.AddComponent<DiaConfirmWindow>();
			w.anim = go.AddComponent<Animator>();
			w.desc = Text("Desc", go.transform);
			w.priceText = new[] { Text("Now", go.transform), Text("After", go.transform) };
			w.okButton = Btn("OK", go.transform);
			w.cancelButton = Btn("Cancel", go.transform);
		});
		// The stands of the leader and the sub.
		foreach (var stand in new[] { "chara_3001_stand", "chara_3005_stand" })
		{
			Prefab(stand + "_model", go => go.AddComponent<CharaController>().motionData.Add(new CharaController.MotionData { Motion = ECharaMotion.BattleWait, ModelName = stand + "_BattleWait" }));
			Prefab(stand + "_BattleWait", go => Anim("Body", go.transform));
		}
	}

	[Fact]
	public void TheStartButtonSendsThePuzzleStartAndTheBattleSceneTakesTheChosenMissionAndTeam()
	{
		BootToMansion();
		RegisterBattlePreparation();
		// The cameras live on into the battle scene, as the player keeps them.
		Object.DontDestroyOnLoad(GameObject.FindGameObjectWithTag(Tag.MainCamera));
		Object.DontDestroyOnLoad(GameObject.FindGameObjectWithTag(Tag.UiCamera));
		var playerData = ResourceManager.PlayerData;
		var db = ResourceManager.StoryCardDatabase;

		// The story card list's choice takes home to the preparation, as its battle button does.
		var card = db.GetCardById(1);
		AppClient.SetCurrentStoryCard(card);
		scene.RegisterNextPage(PageId.BattlePrepare);
		Assert.True(Host.RunUntil(() => scene.CurrentId == PageId.BattlePrepare && IsIdle));
		var page = (BattlePrepare)scene.Current;
		// Its help comes up on the first visit.
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Click(Object.FindObjectOfType<TutorialPopup>().closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp));
		var mission = db.GetMissionIndex(card, card.progress.mission_idx);
		Assert.Equal(mission.EnemyLevel.ToString(), page.levelText[2].text);
		Assert.Equal(PageId.None, page.Selected);

		// A boost ticket switched on is spent only by a start that goes through: with no stamina
		// the refill is offered first, and declined, nothing is spent and no battle starts.
		var startButton = scene.footerRoot.Find("UIFooter/BattleStartButton").GetComponent<Button>();
		Click(page.itemRoot.GetChild(0).GetComponentInChildren<Button>());
		int stamina = playerData.Stamina, tickets = playerData.BoostTicket1;
		playerData.SetStamina(0);
		playerData.AddDiamonds(1);
		Click(startButton);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DiaConfirmWindow>() != null));
		Host.Step();
		Click(Object.FindObjectOfType<DiaConfirmWindow>().cancelButton);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DiaConfirmWindow>() == null));
		Host.Step();
		Assert.Equal(tickets, playerData.BoostTicket1);
		Assert.Equal(PageId.None, page.Selected);
		playerData.SetStamina(stamina);

		// Start: one stamina and the ticket, the server's puzzle start, then the page asks for the battle.
		Click(startButton);
		Assert.True(Host.RunUntil(() => page.Selected == PageId.Battle));
		Assert.Equal(stamina - 1, playerData.Stamina);
		Assert.Equal(tickets - 1, playerData.BoostTicket1);
		Assert.Equal(mission.EnemyId, playerData.EnemyID);
		Assert.Equal(mission.EnemyLevel, playerData.EnemyLevel);
		var team = playerData.UseCharaIDs.ToArray();
		Assert.DoesNotContain(0UL, team);

		// Home fades out and the battle scene is loaded.
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "PuzzleScene", 60f));
		var stage = PuzzleTests.BuildScene(true).PuzzleStage;

		// The battle is against the mission's enemy with the team the preparation stored.
		Assert.True(Host.RunUntil(() => stage.ClearState == PuzzleStage.EClearState.Playing, 60f));
		Assert.Equal(mission.EnemyId, stage.BossPortrait.BossData.EnemyId);
		Assert.Equal(ResourceManager.CharacterDatabase.GetEnemyHP(mission.EnemyLevel), stage.BossPortrait.MaxLife);
		Assert.Equal(team, stage.CharaList.Select(c => c.Chara.Id));
	}
}
