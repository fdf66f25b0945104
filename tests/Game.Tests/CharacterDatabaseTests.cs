/*
 * Checks the character database that is built from the server's master answer: units, exp and
 * skill tables, enemies and their HP, battle talk, and the JSON fallback when a table is missing.
 * `LoadMaster` loads the title scene and runs the text table and master data coroutines on
 * `ResourceManager` until `IsMasterDataReady`, then returns the shared database. `Save` builds a
 * one-character record that `SetCharacterData` applies to the unit's `variant`. Each test starts
 * the test server before it loads anything.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CharacterDatabaseTests
{
	// Loads the text table and the master data the way the title scene does (no player data).
	static CharacterDatabase LoadMaster()
	{
		SceneManager.LoadScene("TitleScene");
		var resourceManager = ResourceManager.Instance;
		// The text table is set up alongside the master data, which provides the names and talk
		// lines that the tests check.
		resourceManager.StartCoroutine(resourceManager.CoSetupTextTable());
		resourceManager.StartCoroutine(resourceManager.CoSetupMasterData(true));
		Assert.True(Host.RunUntil(() => ResourceManager.IsMasterDataReady));
		return ResourceManager.CharacterDatabase;
	}

	static AppSettings.Characters Save(ulong id, ulong exp, int maxLevel, int skillExp)
	{
		var save = new AppSettings.Characters();
		// One entry is enough, because `SetCharacterData` looks up the unit by the id in `Info`.
		save.list = new[] { new AppSettings.Characters.Info(id) { Exp = exp, MaxLevel = maxLevel, SkillExp = skillExp } };
		return save;
	}

	[Fact]
	public void UnitIsSetUpFromTheMasterAnswerWithItsNameLevelAndSkills()
	{
		TestServer.Start();
		var answer = TestServer.Run(WebApiManager.StartApiMaster()).ResponseData;
		var fresh = new CharacterDatabase();
		// Each `Setup` call reads its own table from the same answer and returns false if it
		// cannot.
		Assert.True(fresh.SetupExp(answer));
		Assert.True(fresh.SetupSkillExp(answer));
		Assert.True(fresh.SetupUnit(answer));
		Assert.True(fresh.SetupName(answer));
		Assert.True(fresh.SetupAttr(answer));
		Assert.True(fresh.SetupSkills(answer));
		Assert.True(fresh.SetupLeaderSkills(answer));
		Assert.True(fresh.SetupPieces(answer));
		Assert.True(fresh.SetupEnemy(answer));
		Assert.True(fresh.SetupEnemyHP(answer));
		// The master answer holds seven units; the fallback test expects the same count from the
		// JSON file.
		Assert.Equal(7, fresh.GetUnitList().info.Length);

		var db = LoadMaster();

		UnitInfo unit = db.GetUnitData(30010000);
		Assert.Equal("Third Hero", unit.CharacterName);
		Assert.Equal("さーどひーろー", unit.CharacterRubyName);
		Assert.Equal(EPanelColor.Purple, unit.UnitPanelColorType);
		Assert.Equal(new[] { 1, 2 }, unit.AttrId);
		Assert.Equal("chara_3001_icon_c", unit.CharaIconNameC);
		// An id that is not in the table returns null instead of throwing.
		Assert.Null(db.GetUnitData(1));

		// Level 6 ends at 2100 exp and level 7 at 2800.
		Assert.Equal(7, db.GetCharacterLevelByExp(2500));
		Assert.Equal(400f / 700f, db.GetCharacterExpRate(2500), 4);
		Assert.Equal(700f, db.GetCharacterExpRange(7));
		Assert.Equal(50, db.GetCharacterFinalMaxLevel());

		// Skill levels end at 50, 150, 300, ... total skill exp.
		db.SetCharacterData(Save(30010000, 2500, 30, 120));
		Assert.Equal(7, unit.variant.Level);
		Assert.Equal(2, unit.variant.SkillLevel);
		Assert.Equal(5, unit.variant.SkillMaxLevel);
		Assert.Equal(unit.SkillLvData[1], unit.CurrentSkill);
		Assert.Equal(0.7f, db.GetCharacterSkillExpRate(unit.SkillLevelId, 120), 4);
		Assert.Equal(ESkillType.Erase, unit.SkillEffectType);
		Assert.Equal(ESkillRangeIcon.All, unit.SkillSet.SkillRangeIconId);
		Assert.Equal(1, unit.LeaderSkill.LeaderSkillSetId);
		Assert.Equal(ELeaderSkillType.ScoreBonus, unit.LeaderSkill.LSkillType);
	}

	[Fact]
	public void LevelsStopAtTheReleasedCapAndAnUnreleasedUnitGetsTheFirstCap()
	{
		TestServer.Start();
		var db = LoadMaster();
		UnitInfo unit = db.GetUnitData(10010000);

		// 1000000 exp stops at the save's max level of 20, and 100000 skill exp reaches table
		// level 6, but the unit's skill level stops at 5.
		db.SetCharacterData(Save(10010000, 1000000, 20, 100000));
		Assert.Equal(20, unit.variant.Level);
		Assert.Equal(5, unit.variant.SkillLevel);
		Assert.Equal(6, db.GetSkillLevel(unit.SkillLevelId, 100000));
		Assert.Equal(1f, db.GetCharacterSkillExpRate(unit.SkillLevelId, 100000));
		// Skill level 4 ends at 500, following 50, 150 and 300.
		Assert.Equal(500.0, db.GetSkillExpForLevel(unit.SkillLevelId, 4));

		// The exp table asks a release fee first at level 10.
		db.SetCharacterData(Save(10010000, 0, 0, 0));
		Assert.Equal(10, unit.variant.MaxLevel);
		Assert.Equal(1, unit.variant.Level);
		Assert.Equal(10000UL, db.GetCharacterExpDataByLevel(unit.variant.MaxLevel).Coin);
	}

	[Fact]
	public void EnemyIsLookedUpWithItsHpAtALevel()
	{
		TestServer.Start();
		var db = LoadMaster();

		EnemyData enemy = db.GetEnemyData(1003);
		Assert.Equal(EEnemyDifficulty.Special, enemy.EnemyDifficultyType);
		Assert.Equal(20040000UL, enemy.VisualId2);
		Assert.Equal("30350000_en1_skill", enemy.GetStandardSkillPrefabName(1));
		Assert.Equal("chara_3035", enemy.FilePrefix);
		Assert.Equal(EPieceCategory.Enemy, db.GetPiece(enemy.AttackPieceType).PieceCategory);
		Assert.Null(db.GetEnemyData(0));

		// HP is 10000 * level + 2000 * level^2; past the last row (10) the last HP holds.
		Assert.Equal(100000UL, db.GetEnemyHP(5));
		Assert.Equal(300000UL, db.GetEnemyHP(12));

		// The card mode is passed as an int, and only enemy 1001 belongs to normal mode.
		EnemyData[] normal = db.GetEnemyList((int)StoryCardMode.Normal);
		Assert.Equal(new ulong[] { 1001 }, Array.ConvertAll(normal, e => e.EnemyId));
	}

	[Fact]
	public void BattleTalkIsChosenForACharacterAndATalkType()
	{
		TestServer.Start();
		var db = LoadMaster();

		CharacterTalk start = db.GetCharacterBattleTalk(30010000, EBattleTalkType.EnemyStart);
		Assert.Equal("Third Hero: You will not pass.", start.Text);
		Assert.Equal(ECharaMotion.BattleWait, start.Anim);
		// Either of the character's two skill lines may be chosen, so the test accepts both.
		Assert.Contains(db.GetCharacterBattleTalk(30010000, EBattleTalkType.Skill).Text, new[] { "Third Hero: Here I go!", "Third Hero: Take this!" });
		var wins = db.GetCharacterWinTalkList(30010000);
		Assert.Equal(2, wins.Count);
		Assert.All(wins, t => Assert.Equal((int)EBattleTalkType.Win, t.Category));
		// An unknown character gives a null talk and an empty win list instead of throwing.
		Assert.Null(db.GetCharacterBattleTalk(1, EBattleTalkType.EnemyWin));
		Assert.Empty(db.GetCharacterWinTalkList(1));

		Assert.Equal("Blade Rain!", db.GetEnemyBattleTalk(1003, EEnemyBattleTalkType.Skill2).Text);
		Assert.Null(db.GetEnemyBattleTalk(1003, EEnemyBattleTalkType.Skill3));

		// Bonds talk and talk patterns come from the same text tables.
		Assert.Equal(2, db.GetTalkPattern(0).Length);
		Assert.Equal(2, db.GetCharacterBondsTalkById(30050000).Talk.Length);
		Assert.Null(db.GetCharacterBondsTalk(20040000));
	}

	[Fact]
	public void AMissingMasterTableFallsBackToItsJsonFile()
	{
		// A server whose master answer has no unit table.
		Host.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test-").FullName;
		string dataDir = Directory.CreateTempSubdirectory("game-data-").FullName;
		// The whole data tree is copied so that deleting the unit table leaves the server data
		// shared by the other tests untouched.
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameServer", "data"), "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(dataDir, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "GameServer", "data"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		File.Delete(Path.Combine(dataDir, "master", "m_unit.json"));
		var server = new GameServer.Server(dataDir);
		// `Start` returns the port the server listens on, which builds the base address for every
		// later API call.
		WebApiManager.BaseURL = "http://127.0.0.1:" + server.Start() + "/";
		try
		{
			var master = TestServer.Run(WebApiManager.StartApiMaster());
			// Without `m_unit` in the answer `SetupUnit` fails, while the other tables in the same
			// answer still set up.
			Assert.False(new CharacterDatabase().SetupUnit(master.ResponseData));
			Assert.True(new CharacterDatabase().SetupName(master.ResponseData));

			var db = LoadMaster();
			// `LoadMaster` still finds all seven units, read from the JSON file in place of the
			// missing table.
			Assert.Equal("Third Hero", db.GetUnitData(30010000).CharacterName);
			Assert.Equal(7, db.GetUnitList().info.Length);
		}
		finally
		{
			// The server is stopped even if an assertion fails, so its port does not stay in use.
			server.Stop();
		}
	}
}
