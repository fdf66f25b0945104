using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the unit master tables (units, names, attributes, exp, skills, pieces, enemies) and the
/// talk tables, filled either from JSON or from the master response.
/// </summary>
public class CharacterDatabase
{
	#region sub-class

	[Serializable]
	public class units
	{
		public UnitInfo[] info;
	}

	[Serializable]
	public class names
	{
		public CharacterName[] info;
	}

	[Serializable]
	public class attrs
	{
		public CharacterAttr[] info;
	}

	[Serializable]
	public class exps
	{
		public CharacterExp[] info;
	}

	[Serializable]
	public class skills
	{
		public SkillSet[] info;
	}

	[Serializable]
	public class leaderSkills
	{
		public LeaderSkillSet[] info;
	}

	[Serializable]
	public class skillExps
	{
		public SkillExpTable[] info;
	}

	[Serializable]
	public class pieces
	{
		public PieceTypeData[] info;
	}

	[Serializable]
	public class enemies
	{
		public EnemyData[] info;
	}

	/// <summary>
	/// One row of the enemy level to HP table.
	/// </summary>
	[Serializable]
	public class EnemyHP
	{
		public int Level;
		public ulong HP;
	}

	[Serializable]
	public class enemyHPs
	{
		public EnemyHP[] info;
	}

	[Serializable]
	public class talkPatterns
	{
		public CharacterTalkPattern[] info;
	}

	[Serializable]
	public class bondsTalks
	{
		public CharacterBondsTalk[] info;
	}

	[Serializable]
	public class battleTalks
	{
		public CharacterBattleTalk[] info;
	}

	[Serializable]
	public class enemyBattleTalks
	{
		public EnemyBattleTalk[] info;
	}

	#endregion

	private units unitTable;
	private names nameTable;
	private attrs attrTable;
	private exps expTable;
	private skills skillTable;
	private leaderSkills leaderSkillTable;
	private skillExps skillExpTable;
	private pieces pieceTable;
	private enemies enemyTable;
	private enemyHPs enemyHPTable;
	private talkPatterns talkPatternTable;
	private bondsTalks bondsTalkTable;
	private battleTalks battleTalkTable;
	private enemyBattleTalks enemyBattleTalkTable;

	private static string wrap(string json) { return "{ \"info\": " + json + "}"; }

	#region setup

	public void SetupUnit(string json)
	{
		this.unitTable = JsonUtility.FromJson<units>(wrap(json));
		this.setupUnit();
	}

	public bool SetupUnit(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_unit != null && response.m_unit.Length > 0)
		{
			this.unitTable = new units();
			this.unitTable.info = response.m_unit;
			this.setupUnit();
			return true;
		}
		return false;
	}

	// Runs after the exp and skill exp tables are set up: every unit starts at level 1 under its
	// first level cap until SetCharacterData applies the player's progress.
	private void setupUnit()
	{
		for (int i = 0; i < this.unitTable.info.Length; i++)
		{
			UnitInfo unit = this.unitTable.info[i];
			unit.variant.Level = 1;
			unit.variant.MaxLevel = this.getInitialMaxLevel();
			unit.variant.SkillLevel = 1;
			unit.variant.SkillMaxLevel = this.getSkillMaxLevel(unit.SkillLevelId);
		}
	}

	public void SetupName(string json)
	{
		this.nameTable = JsonUtility.FromJson<names>(wrap(json));
	}

	public bool SetupName(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_chara_name != null && response.m_chara_name.Length > 0)
		{
			this.nameTable = new names();
			this.nameTable.info = response.m_chara_name;
			return true;
		}
		return false;
	}

	public void SetupAttr(string json)
	{
		this.attrTable = JsonUtility.FromJson<attrs>(wrap(json));
	}

	public bool SetupAttr(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_chara_attr != null && response.m_chara_attr.Length > 0)
		{
			this.attrTable = new attrs();
			this.attrTable.info = response.m_chara_attr;
			return true;
		}
		return false;
	}

	public void SetupExp(string json)
	{
		this.expTable = JsonUtility.FromJson<exps>(wrap(json));
	}

	public bool SetupExp(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_chara_exp != null && response.m_chara_exp.Length > 0)
		{
			this.expTable = new exps();
			this.expTable.info = response.m_chara_exp;
			return true;
		}
		return false;
	}

	public void SetupSkills(string json)
	{
		this.skillTable = JsonUtility.FromJson<skills>(wrap(json));
	}

	public bool SetupSkills(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_skill_set != null && response.m_skill_set.Length > 0)
		{
			this.skillTable = new skills();
			this.skillTable.info = response.m_skill_set;
			return true;
		}
		return false;
	}

	public void SetupLeaderSkills(string json)
	{
		this.leaderSkillTable = JsonUtility.FromJson<leaderSkills>(wrap(json));
	}

	public bool SetupLeaderSkills(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_leader_skill_set != null && response.m_leader_skill_set.Length > 0)
		{
			this.leaderSkillTable = new leaderSkills();
			this.leaderSkillTable.info = response.m_leader_skill_set;
			return true;
		}
		return false;
	}

	public void SetupSkillExp(string json)
	{
		this.skillExpTable = JsonUtility.FromJson<skillExps>(wrap(json));
	}

	public bool SetupSkillExp(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_skill_exp != null && response.m_skill_exp.Length > 0)
		{
			this.skillExpTable = new skillExps();
			this.skillExpTable.info = response.m_skill_exp;
			return true;
		}
		return false;
	}

	public void SetupPieces(string json)
	{
		this.pieceTable = JsonUtility.FromJson<pieces>(wrap(json));
	}

	public bool SetupPieces(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_piece_type != null && response.m_piece_type.Length > 0)
		{
			this.pieceTable = new pieces();
			this.pieceTable.info = response.m_piece_type;
			return true;
		}
		return false;
	}

	public void SetupEnemy(string json)
	{
		this.enemyTable = JsonUtility.FromJson<enemies>(wrap(json));
	}

	public bool SetupEnemy(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_enemy != null && response.m_enemy.Length > 0)
		{
			this.enemyTable = new enemies();
			this.enemyTable.info = response.m_enemy;
			return true;
		}
		return false;
	}

	public void SetupEnemyHP(string json)
	{
		this.enemyHPTable = JsonUtility.FromJson<enemyHPs>(wrap(json));
	}

	public bool SetupEnemyHP(WebApiManager.ApiMaster.Response response)
	{
		if (response.m_enemy_hp != null && response.m_enemy_hp.Length > 0)
		{
			this.enemyHPTable = new enemyHPs();
			this.enemyHPTable.info = response.m_enemy_hp;
			return true;
		}
		return false;
	}

	public void SetupTalkPattern(string json)
	{
		this.talkPatternTable = JsonUtility.FromJson<talkPatterns>(wrap(json));
	}

	public void SetupBondsTalk(string json)
	{
		this.bondsTalkTable = JsonUtility.FromJson<bondsTalks>(wrap(json));
	}

	public void SetupBattleTalk(string json)
	{
		this.battleTalkTable = JsonUtility.FromJson<battleTalks>(wrap(json));
	}

	public void SetupEnemyBattleTalk(string json)
	{
		this.enemyBattleTalkTable = JsonUtility.FromJson<enemyBattleTalks>(wrap(json));
	}

	/// <summary>
	/// Gives every unit its skill set and leader skill set; needs ResourceManager.CharacterDatabase
	/// to be this database.
	/// </summary>
	public void AssignSkills()
	{
		for (int i = 0; i < this.unitTable.info.Length; i++)
		{
			this.unitTable.info[i].LoadSkillSet();
			this.unitTable.info[i].LoadLeaderSkillSet();
		}
	}

	/// <summary>
	/// Applies the player's saved progress to the units; a max level of 0 (never released) means
	/// the first level cap.
	/// </summary>
	public void SetCharacterData(AppSettings.Characters characterData)
	{
		for (int i = 0; i < characterData.list.Length; i++)
		{
			AppSettings.Characters.Info info = characterData.list[i];
			UnitInfo unit = this.GetUnitData(info.Id);
			if (unit == null)
			{
				continue;
			}
			UnitInfo.Variant variant = unit.variant;
			variant.MaxLevel = (info.MaxLevel > 0) ? info.MaxLevel : this.getInitialMaxLevel();
			variant.Exp = info.Exp;
			variant.SkillExp = info.SkillExp;
			variant.Level = Math.Min(this.GetCharacterLevelByExp(info.Exp), variant.MaxLevel);
			variant.SkillMaxLevel = this.getSkillMaxLevel(unit.SkillLevelId);
			variant.SkillLevel = Math.Min(this.GetSkillLevel(unit.SkillLevelId, info.SkillExp), variant.SkillMaxLevel);
		}
	}

	#endregion

	#region unit

	public units GetUnitList()
	{
		return this.unitTable;
	}

	public UnitInfo GetUnitData(ulong unitId)
	{
		return Array.Find(this.unitTable.info, c => c.Id == unitId);
	}

	/// <summary>
	/// Units that may fill the free battle slots.
	/// </summary>
	public List<UnitInfo> GetJoinableUnitList()
	{
		return new List<UnitInfo>(Array.FindAll(this.unitTable.info, c => c.CanJoinAsExtra));
	}

	/// <summary>
	/// Joinable units whose start time has come.
	/// </summary>
	public List<UnitInfo> GetBattleUnitList()
	{
		long now = AppClient.CurrentUnixSeconds;
		return new List<UnitInfo>(Array.FindAll(this.unitTable.info, c => c.CanJoinAsExtra && c.StartTime <= now));
	}

	#endregion

	#region name

	private CharacterName getName(ulong unitId)
	{
		return Array.Find(this.nameTable.info, c => c.Id == unitId);
	}

	public string GetCharacterName(ulong unitId)
	{
		CharacterName name = this.getName(unitId);
		return name != null ? name.Name : string.Empty;
	}

	public string GetCharacterRubyName(ulong unitId)
	{
		CharacterName name = this.getName(unitId);
		return name != null ? name.RubyName : string.Empty;
	}

	public string GetCharacterFullName(ulong unitId)
	{
		CharacterName name = this.getName(unitId);
		return name != null ? name.FullName : string.Empty;
	}

	public string GetCharacterDesc(ulong unitId)
	{
		CharacterName name = this.getName(unitId);
		return name != null ? name.Desc : string.Empty;
	}

	/// <summary>
	/// The asset names of a unit all start with its name row's File.
	/// </summary>
	public string GetFileNamePrefix(ulong unitId)
	{
		CharacterName name = this.getName(unitId);
		return name != null ? name.File : string.Empty;
	}

	/// <summary>
	/// An enemy's name id is the character part (id / 10000) of its first visual.
	/// </summary>
	public string GetNameId(ulong enemyId)
	{
		return (this.GetEnemyData(enemyId).VisualId1 / 10000).ToString();
	}

	public string GetCharaIconName(string filePrefix)
	{
		return string.IsNullOrEmpty(filePrefix) ? string.Empty : filePrefix + "_icon";
	}

	public string GetCharaIconName(ulong unitId, bool circle)
	{
		string name = this.GetCharaIconName(this.GetFileNamePrefix(unitId));
		return (circle && name.Length > 0) ? name + "_c" : name;
	}

	public string GetStandIconName(ulong unitId)
	{
		string prefix = this.GetFileNamePrefix(unitId);
		return string.IsNullOrEmpty(prefix) ? string.Empty : prefix + "_stand_icon";
	}

	public string GetCutInIconName(ulong unitId)
	{
		string prefix = this.GetFileNamePrefix(unitId);
		return string.IsNullOrEmpty(prefix) ? string.Empty : prefix + "_cutin";
	}

	public string GetCharaModelName(string filePrefix)
	{
		return string.IsNullOrEmpty(filePrefix) ? string.Empty : filePrefix + "_model";
	}

	public string GetCharaModelName(ulong unitId)
	{
		return this.GetCharaModelName(this.GetFileNamePrefix(unitId));
	}

	public string GetStandModelName(ulong unitId)
	{
		string prefix = this.GetFileNamePrefix(unitId);
		return string.IsNullOrEmpty(prefix) ? string.Empty : prefix + "_stand_model";
	}

	#endregion

	#region exp

	// The rows are in ascending level order and Next is the total exp at which the level ends.
	public CharacterExp GetCharacterExpDataByLevel(int level)
	{
		return Array.Find(this.expTable.info, c => c.Level == level);
	}

	private CharacterExp getCharacterExpDataByExp(ulong exp)
	{
		CharacterExp data = Array.Find(this.expTable.info, c => c.Next > exp);
		return data != null ? data : this.expTable.info[this.expTable.info.Length - 1];
	}

	public int GetCharacterFinalMaxLevel()
	{
		return this.expTable.info[this.expTable.info.Length - 1].Level;
	}

	// The first level cap is the lowest level whose row asks a fee to release it.
	private int getInitialMaxLevel()
	{
		CharacterExp data = Array.Find(this.expTable.info, c => c.Coin != 0);
		return data != null ? data.Level : this.GetCharacterFinalMaxLevel();
	}

	public int GetCharacterLevelByExp(ulong exp)
	{
		return this.getCharacterExpDataByExp(exp).Level;
	}

	/// <summary>
	/// Progress within the current level: previous Next 100, Next 250 and exp 175 give 0.5.
	/// </summary>
	public float GetCharacterExpRate(ulong exp)
	{
		CharacterExp cur = this.getCharacterExpDataByExp(exp);
		ulong pre = 0;
		if (cur.Level > 1)
		{
			pre = this.GetCharacterExpDataByLevel(cur.Level - 1).Next;
		}
		return (float)(exp - pre) / (float)(cur.Next - pre);
	}

	public float GetCharacterExpRange(int level)
	{
		ulong pre = 0;
		if (level > 1)
		{
			pre = this.GetCharacterExpDataByLevel(level - 1).Next;
		}
		return (float)(this.GetCharacterExpDataByLevel(level).Next - pre);
	}

	#endregion

	#region skill

	public SkillSet GetSkill(int skillSetId)
	{
		return Array.Find(this.skillTable.info, c => c.SkillSetId == skillSetId);
	}

	public LeaderSkillSet GetLeaderSkill(int leaderSkillSetId)
	{
		return Array.Find(this.leaderSkillTable.info, c => c.LeaderSkillSetId == leaderSkillSetId);
	}

	// ExpForNextLevel[i] is the skill exp needed from level i + 1 to level i + 2.
	private SkillExpTable getSkillExpTable(int skillLevelId)
	{
		return Array.Find(this.skillExpTable.info, c => c.SkillLevelId == skillLevelId);
	}

	private int getSkillMaxLevel(int skillLevelId)
	{
		SkillExpTable table = this.getSkillExpTable(skillLevelId);
		return table != null ? table.MaxLevel : 1;
	}

	/// <summary>
	/// Total skill exp at which the level ends; level 0 gives 0.
	/// </summary>
	public double GetSkillExpForLevel(int skillLevelId, int level)
	{
		SkillExpTable table = this.getSkillExpTable(skillLevelId);
		double total = 0;
		for (int i = 0; i < level && i < table.ExpForNextLevel.Length; i++)
		{
			total += table.ExpForNextLevel[i];
		}
		return total;
	}

	/// <summary>
	/// The level that the total skill exp reaches; it is not held at MaxLevel, so callers clamp.
	/// </summary>
	public int GetSkillLevel(int skillLevelId, int exp)
	{
		SkillExpTable table = this.getSkillExpTable(skillLevelId);
		int level = 1;
		int total = 0;
		for (int i = 0; i < table.ExpForNextLevel.Length; i++)
		{
			total += table.ExpForNextLevel[i];
			if (exp < total)
			{
				break;
			}
			level++;
		}
		return level;
	}

	public float GetSkillExpRange(int skillLevelId, int level)
	{
		SkillExpTable table = this.getSkillExpTable(skillLevelId);
		int index = Mathf.Clamp(level - 1, 0, table.ExpForNextLevel.Length - 1);
		return table.ExpForNextLevel[index];
	}

	/// <summary>
	/// Progress within the current skill level; past the last row of the table the gauge is full.
	/// </summary>
	public float GetCharacterSkillExpRate(int skillLevelId, int exp)
	{
		SkillExpTable table = this.getSkillExpTable(skillLevelId);
		int level = this.GetSkillLevel(skillLevelId, exp);
		if (level > table.ExpForNextLevel.Length)
		{
			return 1f;
		}
		double pre = this.GetSkillExpForLevel(skillLevelId, level - 1);
		return (float)((exp - pre) / table.ExpForNextLevel[level - 1]);
	}

	#endregion

	#region piece, enemy

	public PieceTypeData GetPiece(int pieceTypeId)
	{
		return Array.Find(this.pieceTable.info, c => c.PieceTypeId == pieceTypeId);
	}

	public EnemyData GetEnemyData(ulong enemyId)
	{
		return Array.Find(this.enemyTable.info, c => c.EnemyId == enemyId);
	}

	/// <summary>
	/// Enemies of the difficulty that matches a story card mode, whose start time has come.
	/// </summary>
	public EnemyData[] GetEnemyList(int difficulty)
	{
		long now = AppClient.CurrentUnixSeconds;
		return Array.FindAll(this.enemyTable.info, c => (int)c.EnemyDifficultyType == difficulty && c.StartTime <= now);
	}

	public EnemyData[] DebugGetEnemyList()
	{
		return this.enemyTable.info;
	}

	/// <summary>
	/// HP of an enemy at a level; a level past the table gets the last row's HP.
	/// </summary>
	public ulong GetEnemyHP(int level)
	{
		EnemyHP data = Array.Find(this.enemyHPTable.info, c => c.Level == level);
		return data != null ? data.HP : this.enemyHPTable.info[this.enemyHPTable.info.Length - 1].HP;
	}

	#endregion

	#region talk

	private static CharacterTalk pickTalk(CharacterTalk[] talks)
	{
		if (talks == null || talks.Length == 0)
		{
			return null;
		}
		return talks[UnityEngine.Random.Range(0, talks.Length)];
	}

	public CharacterTalkPattern[] GetTalkPattern(int patternId)
	{
		return Array.FindAll(this.talkPatternTable.info, c => c.Level == patternId);
	}

	public CharacterBondsTalk GetCharacterBondsTalkById(ulong unitId)
	{
		return Array.Find(this.bondsTalkTable.info, c => c.Id == unitId);
	}

	/// <summary>
	/// A random bonds line of the unit, or null when it has none.
	/// </summary>
	public CharacterTalk GetCharacterBondsTalk(ulong unitId)
	{
		CharacterBondsTalk data = this.GetCharacterBondsTalkById(unitId);
		return data != null ? pickTalk(data.Talk) : null;
	}

	private CharacterTalk[] getBattleTalks(ulong unitId, EBattleTalkType type)
	{
		CharacterBattleTalk data = Array.Find(this.battleTalkTable.info, c => c.Id == unitId);
		if (data == null)
		{
			return new CharacterTalk[0];
		}
		return Array.FindAll(data.Talk, c => c.Category == (int)type);
	}

	/// <summary>
	/// A random battle line of the unit for the type, or null when it has none.
	/// </summary>
	public CharacterTalk GetCharacterBattleTalk(ulong unitId, EBattleTalkType type)
	{
		return pickTalk(this.getBattleTalks(unitId, type));
	}

	public List<CharacterTalk> GetCharacterWinTalkList(ulong unitId)
	{
		return new List<CharacterTalk>(this.getBattleTalks(unitId, EBattleTalkType.Win));
	}

	/// <summary>
	/// A random line of the enemy for its skill, or null when it has none.
	/// </summary>
	public CharacterTalk GetEnemyBattleTalk(ulong enemyId, EEnemyBattleTalkType type)
	{
		EnemyBattleTalk data = Array.Find(this.enemyBattleTalkTable.info, c => c.EnemyId == enemyId);
		return data != null ? pickTalk(Array.FindAll(data.Talk, c => c.Category == (int)type)) : null;
	}

	#endregion
}
