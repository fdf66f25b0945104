using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public partial class CharacterDatabase
{
	public CharacterDatabase() { }
	public void AssignSkills() { throw new System.NotImplementedException(); }
	public EnemyData[] DebugGetEnemyList() { throw new System.NotImplementedException(); }
	public List<UnitInfo> GetBattleUnitList() { throw new System.NotImplementedException(); }
	public CharacterTalk GetCharacterBattleTalk(ulong visualId, EBattleTalkType type) { throw new System.NotImplementedException(); }
	public CharacterTalk GetCharacterBondsTalk(ulong unit_id) { throw new System.NotImplementedException(); }
	public string GetCharacterDesc(ulong arg0) { throw new System.NotImplementedException(); }
	public CharacterExp GetCharacterExpDataByLevel(int maxLevel) { throw new System.NotImplementedException(); }
	public float GetCharacterExpRange(int level) { throw new System.NotImplementedException(); }
	public float GetCharacterExpRate(ulong exp) { throw new System.NotImplementedException(); }
	public int GetCharacterFinalMaxLevel() { throw new System.NotImplementedException(); }
	public string GetCharacterFullName(ulong arg0) { throw new System.NotImplementedException(); }
	public int GetCharacterLevelByExp(ulong arg0) { throw new System.NotImplementedException(); }
	public string GetCharacterName(ulong ownerId) { throw new System.NotImplementedException(); }
	public string GetCharacterRubyName(ulong arg0) { throw new System.NotImplementedException(); }
	public float GetCharacterSkillExpRate(int skillLevelId, int nextExp) { throw new System.NotImplementedException(); }
	public List<CharacterTalk> GetCharacterWinTalkList(ulong charaId) { throw new System.NotImplementedException(); }
	public string GetCharaIconName(ulong arg0, bool arg1) { throw new System.NotImplementedException(); }
	public string GetCharaIconName(string filePrefix2) { throw new System.NotImplementedException(); }
	public string GetCharaModelName(ulong unit_id) { throw new System.NotImplementedException(); }
	public string GetCharaModelName(string filePrefix) { throw new System.NotImplementedException(); }
	public string GetCutInIconName(ulong arg0) { throw new System.NotImplementedException(); }
	public EnemyData GetEnemyData(ulong enemyId) { throw new System.NotImplementedException(); }
	public EnemyData[] GetEnemyList(int arg0) { throw new System.NotImplementedException(); }
	public string GetFileNamePrefix(ulong visualId2) { throw new System.NotImplementedException(); }
	public List<UnitInfo> GetJoinableUnitList() { throw new System.NotImplementedException(); }
	public LeaderSkillSet GetLeaderSkill(int leaderSkillSetId) { throw new System.NotImplementedException(); }
	public string GetNameId(ulong enemyId) { throw new System.NotImplementedException(); }
	public PieceTypeData GetPiece(int attackPieceType) { throw new System.NotImplementedException(); }
	public SkillSet GetSkill(int skillSetId) { throw new System.NotImplementedException(); }
	public double GetSkillExpForLevel(int skillLevelId, int arg1) { throw new System.NotImplementedException(); }
	public float GetSkillExpRange(int skillLevelId, int level) { throw new System.NotImplementedException(); }
	public int GetSkillLevel(int skillLevelId, int nextExp) { throw new System.NotImplementedException(); }
	public string GetStandIconName(ulong arg0) { throw new System.NotImplementedException(); }
	public string GetStandModelName(ulong unit_id) { throw new System.NotImplementedException(); }
	public CharacterTalkPattern[] GetTalkPattern(int patternId) { throw new System.NotImplementedException(); }
	public UnitInfo GetUnitData(ulong unitId) { throw new System.NotImplementedException(); }
	public CharacterDatabase.units GetUnitList() { throw new System.NotImplementedException(); }
	public void SetCharacterData(AppSettings.Characters characterData) { throw new System.NotImplementedException(); }
	public void SetupAttr(string json) { throw new System.NotImplementedException(); }
	public bool SetupAttr(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupBattleTalk(string arg0) { throw new System.NotImplementedException(); }
	public void SetupBondsTalk(string arg0) { throw new System.NotImplementedException(); }
	public void SetupEnemy(string json) { throw new System.NotImplementedException(); }
	public bool SetupEnemy(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupEnemyBattleTalk(string arg0) { throw new System.NotImplementedException(); }
	public void SetupEnemyHP(string json) { throw new System.NotImplementedException(); }
	public bool SetupEnemyHP(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupExp(string json) { throw new System.NotImplementedException(); }
	public bool SetupExp(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupLeaderSkills(string json) { throw new System.NotImplementedException(); }
	public bool SetupLeaderSkills(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupName(string json) { throw new System.NotImplementedException(); }
	public bool SetupName(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupPieces(string json) { throw new System.NotImplementedException(); }
	public bool SetupPieces(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupSkillExp(string json) { throw new System.NotImplementedException(); }
	public bool SetupSkillExp(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupSkills(string json) { throw new System.NotImplementedException(); }
	public bool SetupSkills(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public void SetupTalkPattern(string arg0) { throw new System.NotImplementedException(); }
	public void SetupUnit(string json) { throw new System.NotImplementedException(); }
	public bool SetupUnit(WebApiManager.ApiMaster.Response response) { throw new System.NotImplementedException(); }
	public CharacterBondsTalk GetCharacterBondsTalkById(ulong unit_id) { throw new System.NotImplementedException(); }
	public CharacterTalk GetEnemyBattleTalk(ulong enemyId, EEnemyBattleTalkType type) { throw new System.NotImplementedException(); }
	public partial class units
	{
		public UnitInfo[] info;
	}
}
