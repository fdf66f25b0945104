/*
 * Drives the game's web API client against the local server that TestServer starts, so each test
 * begins with a fresh server, persistent folder and logged-out client. Two setups are used. Master
 * fetches only the master answer so one database can be set up from it alone. Boot runs the
 * resource manager's text, master and player coroutines until the player data is ready. Every
 * request goes through TestServer.Run, which steps frames until the request is done, so assertions
 * see finished answers. Several tests then ask for the player answer again to check what the
 * server kept after an accepted or refused request.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WebApiTests
{
	static WebApiManager.ApiMaster.Response Master()
	{
		// A fresh server per call, so the changes one test makes never reach another.
		TestServer.Start();
		// Asserting OK here makes a failed fetch fail at its source rather than as a null deeper
		// in the test.
		var api = TestServer.Run(WebApiManager.StartApiMaster());
		Assert.Equal(WebApiStatus.OK, api.StatusCode);
		return api.ResponseData;
	}

	// The start as the game runs it: text, master data, then the player (not on the title scene).
	static void Boot()
	{
		TestServer.Start();
		var resourceManager = ResourceManager.Instance;
		resourceManager.StartCoroutine(resourceManager.CoSetupTextTable());
		resourceManager.StartCoroutine(resourceManager.CoSetupMasterData(true));
		// RunUntil's result is asserted, so a false return fails the setup instead of running the
		// checks on partial data.
		Assert.True(Host.RunUntil(() => ResourceManager.IsPlayerDataReady));
	}

	[Fact]
	public void StoryCardsAndMissionsComeFromTheMasterAndMissionsProgressWithBattleResults()
	{
		Boot();
		var db = ResourceManager.StoryCardDatabase;

		// A card without missions is dropped; times move by the local offset.
		Assert.Equal(2, db.GetCardCount());
		var card = db.GetCardById(1);
		Assert.Equal(new[] { 101, 102, 103 }, card.MissionIds.Select(m => m.Id));
		// The expected value is the local base offset alone in seconds, e.g. 9 * 3600 = 32400 at
		// UTC+9, so the stored start time is zero before the shift.
		Assert.Equal(TimeZoneInfo.Local.BaseUtcOffset.Hours * 3600L, card.StartTime);
		// Of the five parameters only the first is set: mission 102 asks for a score of 10000.
		Assert.Equal(new long[] { 10000, 0, 0, 0, 0 }, db.GetMission(102).Param);

		// The player's answer has cleared the first mission and counted 4000 of the second.
		Assert.Equal(1, card.progress.mission_idx);
		// CheckMission gives -1 for a cleared mission, 0 for one not yet met and 1 for one met, as
		// the asserts below use it.
		Assert.Equal(-1, db.CheckMission(db.GetMission(101)));
		// With mission_idx at 1, the current mission is the second of 101, 102, 103.
		var score = db.GetCurrentMission(card);
		Assert.Equal(102, score.Id);
		// A lost battle still adds its score: 4000 + 5000 = 9000, still under 10000, so the check
		// stays 0.
		db.UpdateMissionWithResult(score, new BattleResultData { IsVictory = false, Score = 5000 });
		Assert.Equal(0, db.CheckMission(score));
		// The win's 1000 brings the total to 10000, which meets the goal.
		db.UpdateMissionWithResult(score, new BattleResultData { IsVictory = true, Score = 1000 });
		Assert.Equal(1, db.CheckMission(score));

		// A one-shot mission that needs a win counts a single won battle.
		var combo = db.GetMission(103);
		db.UpdateMissionWithResult(combo, new BattleResultData { IsVictory = true, MaxCombo = 15 });
		db.UpdateMissionWithResult(combo, new BattleResultData { IsVictory = true, MaxCombo = 12 });
		// The second win's 12 replaces the 15 rather than adding to it or keeping the larger
		// value.
		Assert.Equal(12L, combo.progress.param[0]);
		// A loss is not counted even with a higher combo, so 12 stays short of the goal.
		db.UpdateMissionWithResult(combo, new BattleResultData { IsVictory = false, MaxCombo = 30 });
		Assert.Equal(0, db.CheckMission(combo));
	}

	[Fact]
	public void ItemsAndTicketsComeFromTheMaster()
	{
		var master = Master();
		var db = new ItemDatabase();
		// The ticket setup reads the same master answer after the items; both return true on
		// success.
		Assert.True(db.SetupItems(master));
		Assert.True(db.SetupTicket(master));

		Assert.Equal(7, db.GetCount());
		Assert.Equal(34u, db.GetPlace(110001));
		Assert.Equal(new[] { 300, 30, 3 }, db.GetInfo(110001).Price);
		Assert.Equal(ItemCategory.FloorL, db.GetCategory(120001));
		// The file name carries a folder that differs by item: materials and furnishings sit in
		// separate folders.
		Assert.Equal("Room_Materials/wallpaper_001", db.GetFileName(100001));
		Assert.Equal("Room_Furnishings/wall_clock", db.GetFileName(110001));

		var ticket = db.GetTicket(1002);
		Assert.Equal("Premium ticket", ticket.Name);
		Assert.Equal(GachaType.Premium, ticket.GachaType);
		// The expected end is built with the client's own AppClient.GetUnixSeconds, so both sides
		// use the same conversion.
		Assert.Equal(AppClient.GetUnixSeconds(new DateTime(2099, 12, 31, 23, 59, 59)), ticket.EndTime);
	}

	[Fact]
	public void ProductsComeFromTheMasterSortedForTheShop()
	{
		var master = Master();
		var db = new ProductDatabase();
		Assert.True(db.SetupProduct(master));

		// The shop order follows the diamond amounts, 100, 500 then 1000.
		Assert.Equal(new[] { "dia_100", "dia_500", "dia_1000" }, db.GetProductAll().Select(p => p.product_key));
		Assert.Equal(8000, db.GetProduct(3).price);
		// An unknown product id gives null rather than throwing.
		Assert.Null(db.GetProduct(9));
	}

	[Fact]
	public void RewardsComeFromTheMaster()
	{
		var master = Master();
		var db = new RewardDatabase();
		Assert.True(db.SetupReward(master));

		var reward = db.GetReward(4);
		Assert.Equal(RewardTypeId.Item, reward.Type);
		Assert.Equal(110001UL, reward.MiscId);
		Assert.Equal(RewardTo.PresentBox, reward.SendTo);
		Assert.Equal(500, db.GetManagementReward(102).Num);
		// An unknown management reward id gives null.
		Assert.Null(db.GetManagementReward(999));
	}

	[Fact]
	public void ShapesComeFromTheMaster()
	{
		var master = Master();
		var db = new ShapeDatabase();
		Assert.True(db.SetupList(master));

		var cross = db.GetShape(3);
		// MaxProcessCount matches the number of cells: List[4] is the last of the cross's five.
		Assert.Equal(5, cross.MaxProcessCount);
		Assert.Equal(new Vector2(1, 2), cross.List[4]);
		Assert.True(db.GetShape(1).IsSquare);
		// An unknown shape id gives null.
		Assert.Null(db.GetShape(9));
	}

	[Fact]
	public void BattleScoreTablesComeFromTheMasterOnce()
	{
		var master = Master();
		var db = new BattleDatabase();
		Assert.True(db.SetupScore(master));

		var config = db.GetScoreConfig();
		Assert.Equal(1.2f, config.fFollowUpSizeCoefficient);
		// The f-prefixed members are read through an index, e.g. five matched pieces give a
		// multiplier of 2.
		Assert.Equal(2f, config.fMatchPieceNumMultiplier(5));
		Assert.Equal(1.25f, config.fSameSizeMultiplier(2));
		Assert.Equal(8f, config.fSizeScoreTable(4));
		Assert.Equal(8, config.ChainCoin[5]);
		Assert.Equal(10, config.ShapeCoinBonus.Single(b => b.ShapeId == 3).Bonus);
		Assert.Equal(150, config.ComboBonusTable[2].ComboEndTime);
		Assert.Equal(new[] { 300, 200, 100 }, config.OverKillTime);

		// A later answer leaves the first tables in place.
		var other = Master();
		other.m_score_config.StandardMatchCoefficient = 999;
		// SetupScore still reports success, yet the stored coefficient stays 1 from the first
		// call.
		Assert.True(db.SetupScore(other));
		Assert.Equal(1f, db.GetScoreConfig().fStandardMatchCoefficient);
	}

	[Fact]
	public void MansionLevelFollowsExpFromTheMaster()
	{
		var master = Master();
		var db = new MansionDatabase();
		Assert.True(db.SetupExp(master));

		Assert.Equal(1, db.GetMansionLevelByExp(0));
		// Level 2 starts at 100 exp, so 99 is still level 1.
		Assert.Equal(1, db.GetMansionLevelByExp(99));
		Assert.Equal(2, db.GetMansionLevelByExp(100));
		Assert.Equal(3, db.GetMansionLevelByExp(450));
		// Any exp beyond the last threshold stays at the final level, 5.
		Assert.Equal(5, db.GetMansionLevelByExp(99999));
		// The asserts fit level 2 spanning 100 to 300 exp: 200 exp is 100 into that 200-wide
		// range, a rate of 0.5.
		Assert.Equal(0.5f, db.GetMansionExpRate(200));
		Assert.Equal(200UL, db.GetMansionExpRange(2));
		Assert.Equal(3, db.GetMansionNextMaxLevel(1));
		Assert.Equal(5, db.GetMansionFinalMaxLevel());
	}

	[Fact]
	public void GlobalSettingsComeFromTheMasterWithDefaultsForUnsetRecovery()
	{
		var master = Master();
		var db = new GlobalDatabase();
		// Per the test's name, the recovery price and amount are unset in the master, so the last
		// two asserts check fallback values.
		Assert.True(db.SetupList(master));

		var settings = db.GetGlobalSettings();
		Assert.Equal(60f, settings.fBattleTime);
		Assert.Equal(300, settings.StaminaRecoveryTime);
		Assert.Equal(new[] { 100, 200, 300, 400 }, settings.Price);
		// Only listed enemy ids count as tutorial enemies.
		Assert.True(settings.IsTutorialEnemy(9002));
		Assert.False(settings.IsTutorialEnemy(1002));
		Assert.Equal(1, settings.StaminaRecoveryPrice);
		Assert.Equal(5, settings.StaminaRecoveryAmount);
	}

	[Fact]
	public void GachaListSetsUpGachaAndPrizesActiveByDateAndType()
	{
		Boot();
		var api = TestServer.Run(WebApiManager.StartApiGashaList());
		Assert.Equal(WebApiStatus.OK, api.StatusCode);
		// As the gacha page does with the list answer.
		var db = ResourceManager.GachaDatabase;
		Assert.True(db.SetupGacha(api.ResponseData));
		Assert.True(db.SetupPrize(api.ResponseData));

		Assert.Equal(new[] { 2 }, db.GetActiveGachaByType(GachaType.Premium).Select(g => g.Id));
		Assert.Equal(new[] { 1 }, db.GetActiveGachaByType(GachaType.Normal).Select(g => g.Id));
		// Three gacha are active: one premium, one normal and one further one, id 4, that both
		// type queries leave out.
		Assert.Equal(3, db.GetActiveGachaAll().Length);
		// Drawn counts come off the limit and off each box.
		Assert.Equal(7, db.GetGacha(4).RemainCount);
		Assert.Equal(3, db.GetPrizeAll(4).Single(p => p.BoxId == 42).Remain);
		var premium = db.GetPrizeAll(2);
		Assert.Equal(3, premium.Length);
		Assert.True(premium.Single(p => p.UnitId == 30050000).PickupFlag);
		// The group is compared through a cast from its number.
		Assert.Equal((PrizeGroup)1, premium.Single(p => p.UnitId == 30010000).Group);
	}

	[Fact]
	public void ChallengeListSetsUpChallengesByCategory()
	{
		Boot();
		var go = new GameObject("ChallengeWindow");
		// The window loads the challenges itself once it runs; its serialized fields must be
		// filled before the frames start, since no prefab supplies them.
		var window = go.AddComponent<UI.Home.ChallengeWindow>();
		window.buttons = new UnityEngine.UI.Button[0];
		window.badges = new GameObject[0];
		window.tabAnim = new Animator[0];
		// Two animators are given to the window's anim array.
		window.anim = new[] { go.AddComponent<Animator>(), go.AddComponent<Animator>() };
		window.emptyText = new GameObject("Empty").AddComponent<TMPro.TextMeshProUGUI>();
		Assert.True(Host.RunUntil(() => window.IsReady));

		var db = ResourceManager.ChallengeDatabase;
		Assert.Equal(new[] { 1 }, db.GetPermanentChallenges().Select(c => c.Id));
		Assert.Equal(new[] { 2, 3 }, db.GetDailyChallenges().Select(c => c.Id));
		Assert.Equal(new[] { 1001, 1002 }, db.GetEventChallenges().Select(c => c.Id));
		// Passing true narrows the event challenges to 1001.
		Assert.Equal(new[] { 1001 }, db.GetEventChallenges(true).Select(c => c.Id));
		Assert.True(db.GetPermanentChallenges()[0].progress.clear);
		// The count of cleared challenges is set alongside the database.
		Assert.Equal(1, WebApiManager.ChallengeClearCount);
	}

	[Fact]
	public void PlayerDataIsSetFromThePlayerAnswer()
	{
		Boot();

		// Boot alone signs the client in; no separate login request is made.
		Assert.True(WebApiManager.IsAuthorized);
		Assert.Equal(123456789012L, WebApiManager.PublicId);
		var player = ResourceManager.PlayerData;
		Assert.Equal("Player", player.Name);
		Assert.Equal(12000, player.Coins);
		Assert.Equal(150, player.Diamonds);
		Assert.Equal(30, player.PaidDiamonds);
		Assert.Equal(10, player.Stamina);
		Assert.Equal("20000401", player.Birthday);
		Assert.Equal(30050000UL, player.FavoriteCharaID);
		Assert.Equal(300, player.StaminaRecoveryTime);
	}

	[Fact]
	public void DateAnswerSetsTheHomeStateAndLogoutClearsIt()
	{
		TestServer.Start();
		// The interval answer sets LastServerTime, and with nothing earlier to compare against the
		// date counts as unchanged.
		TestServer.Run(WebApiManager.StartApiInterval());
		Assert.False(WebApiManager.IsDateChanged);
		// The last answer came yesterday: the day has changed.
		WebApiManager.LastServerTime = WebApiManager.LastServerTime.AddDays(-1);
		var api = TestServer.Run(WebApiManager.StartApiDate());
		Assert.Equal(WebApiStatus.OK, api.StatusCode);
		Assert.True(WebApiManager.IsDateChanged);

		// The date answer replaces LastServerTime with the server's current time, within a minute
		// of the local clock.
		Assert.True((DateTime.Now - WebApiManager.LastServerTime).Duration() < TimeSpan.FromMinutes(1));
		Assert.Equal(4, WebApiManager.PresentBoxCount);
		Assert.Equal(1, WebApiManager.ChallengeClearCount);
		Assert.Equal(3, WebApiManager.BeneCount);
		Assert.Equal(2, WebApiManager.LoginBonusCount);
		Assert.True(WebApiManager.LoginBonusState[0].pop_up_flag);
		// Login bonus table 1 is daily; table 2 is of another type.
		Assert.Equal(WebApiManager.LoginBonusType.Daily, WebApiManager.GetLoginBonusTable(1).login_bonus_type);
		Assert.NotEqual(WebApiManager.LoginBonusType.Daily, WebApiManager.GetLoginBonusTable(2).login_bonus_type);
		Assert.Equal(210987654321L, WebApiManager.GuestPlayer.visit_public_id);
		Assert.True(WebApiManager.IsShopOpen);

		// Logout resets every piece of home state back to its default.
		WebApiManager.Logout();
		Assert.Equal(default(DateTime), WebApiManager.LastServerTime);
		Assert.False(WebApiManager.IsDateChanged);
		Assert.Equal(0, WebApiManager.PresentBoxCount);
		Assert.Equal(0, WebApiManager.LoginBonusCount);
		Assert.Null(WebApiManager.GuestPlayer);
		Assert.False(WebApiManager.IsShopOpen);
	}

	[Fact]
	public void AnUnverifiedReceiptIsKeptWhileTheServerRefusesIt()
	{
		TestServer.Start();
		var receipt = new PurchasingManager.Receipt { product_key = "dia_100", transaction_id = "t-1", payload = "payload-0001", receipt = "{}" };
		// The receipt is stored as JSON, the form in which unverified receipts are kept.
		AppSettings.tempReceipt = new AppSettings.TempReceipt { receipt = new[] { JsonUtility.ToJson(receipt) } };

		var api = TestServer.Run(WebApiManager.StartApiShopVerify(receipt.product_key, receipt));
		// The server refuses the product, so the verify request ends with ProductException.
		Assert.Equal(WebApiStatus.ProductException, api.StatusCode);
		// The refused receipt is still listed as unverified, so it can be sent again later.
		Assert.Equal("t-1", PurchasingManager.CheckUnverifiedReceipt().Single().transaction_id);
	}

	static WebApiManager.ApiPuzzleStart StartBattle(int missionId)
	{
		// Unlike the StartApi calls, this request is created first and then posted, so its fields
		// must be set before Post.
		var start = WebApiManager.CreateApiPuzzleStart();
		start.story_card_id = 1;
		start.mission_id = missionId;
		start.Post();
		return TestServer.Run(start);
	}

	[Fact]
	public void ABattleTakesStaminaAndItsResultPaysTheStartedMissionOnAWin()
	{
		Boot();
		var player = ResourceManager.PlayerData;
		var units = ResourceManager.CharacterDatabase;
		var team = new ulong[] { 30010000, 30050000, 10010000 };

		// A loss pays nothing and stays on the mission.
		Assert.Equal(WebApiStatus.OK, StartBattle(102).StatusCode);
		// Stamina starts at 10 and one start takes 1.
		Assert.Equal(9, player.Stamina);
		var loss = TestServer.Run(WebApiManager.StartApiPuzzleResult(new BattleResultData { IsVictory = false, RushCoin = 40, CharaIds = team }));
		Assert.Equal(WebApiStatus.OK, loss.StatusCode);
		Assert.Equal(12000, player.Coins);
		// A loss adds no exp either: the leader stays at 2500.
		Assert.Equal(2500UL, units.GetUnitData(30010000).variant.Exp);
		// The next mission stays 102 after a loss.
		Assert.Equal(102, WebApiManager.GetPuzzleResultResponse().u_story_card_set.mission_id);

		// A win pays mission 102's coins with the rush coins, the base points, and its exp by the leader's, the sub's and the others' rates.
		StartBattle(102);
		// A new start clears the previous result answer.
		Assert.Null(WebApiManager.GetPuzzleResultResponse());
		TestServer.Run(WebApiManager.StartApiPuzzleResult(new BattleResultData { IsVictory = true, RushCoin = 40, CharaIds = team }));
		// The win pays 80 mission coins plus the 40 rush coins.
		Assert.Equal(12000 + 80 + 40, player.Coins);
		Assert.Equal(40 + 10, player.ShoppingPoint);
		// The leader, first in team, gains 30; the second gains 24 and the third 20.
		Assert.Equal(2500UL + 30, units.GetUnitData(30010000).variant.Exp);
		Assert.Equal(800UL + 24, units.GetUnitData(30050000).variant.Exp);
		Assert.Equal(0UL + 20, units.GetUnitData(10010000).variant.Exp);
		// The next mission moves on to 103 on the same card.
		Assert.Equal(103, WebApiManager.GetPuzzleResultResponse().u_story_card_set.mission_id);

		// After the card's last mission comes the first of the card that follows it.
		StartBattle(103);
		TestServer.Run(WebApiManager.StartApiPuzzleResult(new BattleResultData { IsVictory = true, CharaIds = team }));
		var set = WebApiManager.GetPuzzleResultResponse().u_story_card_set;
		// Mission 103 is card 1's last, so the next set is card 2's first mission, 201.
		Assert.Equal((2, 201), (set.story_card_id, set.mission_id));

		// With no stamina left the start is refused with the code the preparation checks.
		for (int i = 0; i < 7; i++) { Assert.Equal(WebApiStatus.OK, StartBattle(201).StatusCode); }
		var refused = StartBattle(201);
		Assert.Equal(WebApiStatus.PlayerException, refused.StatusCode);
		// The eighth start is refused with error code 6.
		Assert.Equal(6, refused.ErrorCode);
		var kept = TestServer.Run(WebApiManager.StartApiPlayer()).ResponseData;
		// Stamina and overflow stamina are both spent.
		Assert.Equal(0, kept.u_player.stamina + kept.u_player.stamina_over);
		// 12120 after the first win plus 120 for mission 103; the starts on 201 had no results and
		// paid nothing.
		Assert.Equal(12120 + 120, kept.u_player.coin);
	}

	[Fact]
	public void TicketsRaiseTheAskedUnitsExpAndAreTaken()
	{
		Boot();
		var player = ResourceManager.PlayerData;
		var units = ResourceManager.CharacterDatabase;

		// Each level ticket adds LevelTicketExp, each skill ticket SkillTicketExp, to the unit asked alone.
		Assert.Equal(WebApiStatus.OK, TestServer.Run(WebApiManager.StartApiUnitLevelTicket(30050000, 3)).StatusCode);
		// Three level tickets at 1000 each: 800 + 3000 = 3800, leaving 1 of the 4 tickets.
		Assert.Equal(800UL + 3 * 1000, units.GetUnitData(30050000).variant.Exp);
		// The other unit's exp is unchanged.
		Assert.Equal(2500UL, units.GetUnitData(30010000).variant.Exp);
		Assert.Equal(1, player.LevelTicket);
		Assert.Equal(WebApiStatus.OK, TestServer.Run(WebApiManager.StartApiUnitSkillTicket(10050000, 2)).StatusCode);
		// Two skill tickets at 100 each: 10 + 200 = 210, leaving 1 of 3.
		Assert.Equal(10 + 2 * 100, units.GetUnitData(10050000).variant.SkillExp);
		Assert.Equal(1, player.SkillTicket);

		// More tickets than are left, or a unit the player lacks, is refused and changes nothing.
		Assert.Equal(WebApiStatus.UnitException, TestServer.Run(WebApiManager.StartApiUnitLevelTicket(30050000, 2)).StatusCode);
		// Unit 20040000 is not owned, so its skill ticket request is refused.
		Assert.Equal(WebApiStatus.UnitException, TestServer.Run(WebApiManager.StartApiUnitSkillTicket(20040000, 1)).StatusCode);
		var kept = TestServer.Run(WebApiManager.StartApiPlayer()).ResponseData;
		Assert.Equal((1, 1), (kept.u_player.level_ticket, kept.u_player.skill_ticket));
		// The refused requests left the exp at 3800 and both ticket counts at 1.
		Assert.Equal(3800UL, kept.u_unit.Single(u => u.unit_id == 30050000).unit_exp);
	}

	[Fact]
	public void AGachaDrawIsRefusedWithoutTheTicketOrTheCoins()
	{
		Boot();
		var player = ResourceManager.PlayerData;

		// The one premium ticket draws once; a second ticket draw is refused.
		Assert.Equal(WebApiStatus.OK, TestServer.Run(WebApiManager.StartApiGasha(2, (int)GachaKind.Ticket, 1002)).StatusCode);
		var noTicket = TestServer.Run(WebApiManager.StartApiGasha(2, (int)GachaKind.Ticket, 1002));
		// The only premium ticket is gone, so the same draw is refused.
		Assert.Equal(WebApiStatus.GashaException, noTicket.StatusCode);
		// Ten coin draws cost 9000 of the 12000 coins; the next ten are refused and cost nothing.
		Assert.Equal(WebApiStatus.OK, TestServer.Run(WebApiManager.StartApiGasha(1, (int)GachaKind.Coin10, 0)).StatusCode);
		// 3000 coins are left, less than the 9000 a ten-draw costs.
		Assert.Equal(WebApiStatus.GashaException, TestServer.Run(WebApiManager.StartApiGasha(1, (int)GachaKind.Coin10, 0)).StatusCode);
		var kept = TestServer.Run(WebApiManager.StartApiPlayer()).ResponseData;
		Assert.Equal(3000, kept.u_player.coin);
		// The ticket row is kept with a count of 0.
		Assert.Equal(0, kept.u_gasha_ticket.Single(t => t.gasha_ticket_id == 1002).gasha_ticket_num);
	}

	[Fact]
	public void ChangesToThePlayerAreKeptForTheNextPlayerAnswer()
	{
		Boot();
		TestServer.Run(WebApiManager.StartApiUnitSet(10010000, 10050000));
		TestServer.Run(WebApiManager.StartApiUnitFavorite(10010000));
		// Unit 10050000 is placed in room 101.
		TestServer.Run(WebApiManager.StartApiRoomUnit(new[] { new CharacterRoom(101, 10050000) }));
		// The items are set for unit 30010000; the kept rows are found below by chara_id 3001.
		TestServer.Run(WebApiManager.StartApiRoomItem(30010000, new[] { 100001, 120001 }));
		TestServer.Run(WebApiManager.StartApiRoomRelease(103));
		TestServer.Run(WebApiManager.StartApiPlayerBirthday("19991231"));
		// A bad request is answered with an error status.
		Assert.Equal(WebApiStatus.BadRequest, TestServer.Run(WebApiManager.StartApiRoomRelease(999)).StatusCode);

		var kept = TestServer.Run(WebApiManager.StartApiPlayer()).ResponseData;
		Assert.Equal((10010000UL, 10050000UL), (kept.u_unit_set.leader_unit_id, kept.u_unit_set.sub_unit_id));
		Assert.Equal(10010000UL, kept.u_unit_favorite.unit_id);
		Assert.Equal(10050000UL, kept.u_room.Single(r => r.room_no == 101).unit_id);
		Assert.True(kept.u_room.Single(r => r.room_no == 103).is_release);
		Assert.Equal(new[] { 100001, 120001 }, kept.u_chara_item.Where(c => c.chara_id == 3001).Select(c => c.item_id));
		Assert.Equal("19991231", kept.u_player.birthday);
	}

	[Fact]
	public void FollowerIdsAreAskedAgainOnlyWhenADayAllowsIt()
	{
		TestServer.Start();
		var first = TestServer.Run(WebApiManager.StartApiFriendFollowerIds());
		Assert.Equal(new[] { 210987654321L }, first.ResponseData.follower_ids);
		// Without the update flag the call returns the finished request itself, not a new one.
		Assert.Same(first, WebApiManager.StartApiFriendFollowerIds());

		WebApiManager.EnableUpdateFriendFollowerIds = true;
		var next = WebApiManager.StartApiFriendFollowerIds();
		// With the flag set a new request is made, and making it clears the flag.
		Assert.NotSame(first, next);
		Assert.False(WebApiManager.EnableUpdateFriendFollowerIds);
	}

	[Fact]
	public void ServerErrorsReachTheCallerAsTheirStatusAndVersionErrorsRestart()
	{
		TestServer.Start();
		var flowErrors = new System.Collections.Generic.List<(WebApiStatus, int)>();
		// The handler records each flow error and returns an empty enumerator, so nothing runs
		// after it.
		WebApiManager.OnFlowError = (status, code) => { flowErrors.Add((status, code)); return Enumerable.Empty<object>().GetEnumerator(); };
		string version = Application.version;
		try
		{
			// An older client version than the server accepts.
			Application.version = "0.9.0";
			var start = TestServer.Run(WebApiManager.StartApiStart());
			Assert.Equal(WebApiStatus.VersionException, start.StatusCode);
			Assert.Equal(1, start.ErrorCode);
			// The flow handler is called a frame after the answer, so one step is needed before
			// checking it.
			Host.Step();
			Assert.Equal(new[] { (WebApiStatus.VersionException, 1) }, flowErrors);

			// A wrong transfer code is the caller's to handle.
			var transfer = TestServer.Run(WebApiManager.StartApiTransferConfirm(123456789012L, "wrong"));
			Assert.Equal(WebApiStatus.TransferCodeException, transfer.StatusCode);
			Host.Step();
			// The transfer code error is left to the caller: the handler still holds only the
			// version error.
			Assert.Single(flowErrors);

			Application.version = "1.0.0";
			// With a version the server accepts, start succeeds.
			Assert.Equal(WebApiStatus.OK, TestServer.Run(WebApiManager.StartApiStart()).StatusCode);
		}
		finally
		{
			// The version and the handler are restored even on a failed assert, so later tests see
			// neither.
			Application.version = version;
			WebApiManager.OnFlowError = null;
		}
	}
}
