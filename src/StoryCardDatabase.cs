/*
 * Holds the story card and mission master tables and the progress attached to them in memory.
 * Missions must be loaded before story cards, because card setup looks up each card's missions to
 * convert their params and reward ids. SetupMissions then merges progress saved through AppClient
 * into each mission and derives each card's unlock, clear and current-mission state.
 * UpdateMissionWithResult adds battle results to a mission counter, CheckMission compares it with
 * the target, and UpdateMission saves the outcome; ResetMissionProgress clears progress in memory
 * and optionally the save files.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;


/**
 * StoryCardInfo / MissionInfo 配列
 */
public class StoryCardDatabase
{
	/**
	 * JSON StoryCardInfo情報
	 */
	[System.Serializable]
	public class storycard {
		public StoryCardInfo[] info;
	}

	/**
	 * JSON MissionInfo情報
	 */
	[System.Serializable]
	public class mission {
		public MissionInfo[] info;
	}



    /// <summary>
    /// Cards from the master data; setupStoryCard drops cards with no MissionIds.
    /// </summary>
    private storycard storycardTable;
    /// <summary>
    /// Mission master records, searched by mission id.
    /// </summary>
    private mission missionTable;




////////////////////////////
// ストーリーカード //
////////////////////////////

    /**
     * JSON text を storycardTable(StoryCardInfo配列) に変換
     */
    public void SetupStoryCard(string json) {
        // JsonUtility cannot parse a bare top-level array, so the text is wrapped as the info
        // field. Times from this path are not shifted to local time.
        storycardTable = JsonUtility.FromJson<storycard>("{ \"info\": " + json + "}");
        setupStoryCard();
    }


    /**
     * サーバーのマスタレスポンスから storycardTable を作成
     */
    public bool SetupStoryCard(WebApiManager.ApiMaster.Response response) {
        if (response.m_story_card != null && response.m_story_card.Length > 0) {
            storycardTable = new storycard();
            storycardTable.info = response.m_story_card;

            // The local standard offset in whole hours, converted to seconds; e.g. UTC+9 gives
            // 32400.
            long offset = TimeZoneInfo.Local.BaseUtcOffset.Hours * 3600;
            for (int i = 0; i < storycardTable.info.Length; i++) {
                StoryCardInfo card = storycardTable.info[i];
                // StoryCardInfo is a class, so the response's own card objects are shifted too;
                // calling this twice with the same response would add the offset twice.
                card.StartTime += offset;
                card.EndTime += offset;
            }

            setupStoryCard();
            return true;
        }
        return false;
    }


    private void setupStoryCard() {
        // Only cards with a MissionIds array are kept, so GetCardCount and indexes passed to
        // GetCard refer to this filtered array.
        var cards = new List<StoryCardInfo>();
        for (int i = 0; i < storycardTable.info.Length; i++) {
            StoryCardInfo card = storycardTable.info[i];
            card.ConvertRewardId();
            if (card.MissionIds != null) {
                for (int j = 0; j < card.MissionIds.Length; j++) {
                    // Every referenced mission must already be in missionTable. The conversions
                    // fill Param and RewardId only while they are null, so setting up again leaves
                    // them as they are.
                    MissionInfo missionInfo = GetMission(card.MissionIds[j].Id);
                    missionInfo.ConvertParam();
                    missionInfo.ConvertRewardId();
                }
                cards.Add(card);
            }
        }
        storycardTable.info = cards.ToArray();
    }


    public int GetCardCount() {
        return storycardTable.info.Length;
    }


    public StoryCardInfo[] GetCardAll() {
        return storycardTable.info;
    }


    /**
     * 指定グループのストーリーカードを返します (self は除く)
     */
    public StoryCardInfo[] GetCardAllByGroupId(int group_id, StoryCardInfo self = null) {
        // ReferenceEquals excludes only that exact object, not another card with the same id.
        return Array.FindAll<StoryCardInfo>(storycardTable.info, c => c.GroupId == group_id && !ReferenceEquals(c, self));
    }


    public StoryCardInfo GetCard(int n) {
        // n indexes the filtered table; no bounds check beyond the array's own.
        return storycardTable.info[n];
    }


    /**
     * @param card_id 取得するストーリーカードのid
     * @return        指定のストーリーカード
     */
    public StoryCardInfo GetCardById(int card_id) {
        // Returns null when no card has this id.
        return Array.Find<StoryCardInfo>(storycardTable.info, c => c.Id == card_id);
    }


    public StoryCardInfo GetCurrentCard() {
        // The current card id is kept in AppClient; null when that id is not in the table.
        return GetCardById(AppClient.GetCurrentStoryCardId());
    }


    public int GetMissionCount(StoryCardInfo card) {
        return card.GetMissionCount();
    }


    public MissionInfo GetMission(int card_id, int idx) {
        return GetMission(GetCardById(card_id), idx);
    }


    public MissionInfo GetMission(StoryCardInfo card, int idx) {
        // idx is a position within the card's MissionIds, not a mission id.
        return GetMission(card.MissionIds[idx].Id);
    }


    public MissionInfo GetMissionById(StoryCardInfo card, int mission_id) {
        return GetMission(mission_id);
    }


    public MissionIndex GetMissionIndexById(int card_id, int idx) {
        return GetMissionIndex(GetCardById(card_id), idx);
    }


    public MissionIndex GetMissionIndex(StoryCardInfo card, int idx) {
        return card.MissionIds[idx];
    }


    public MissionInfo GetCurrentMission(StoryCardInfo card) {
        // mission_idx is set by SetupMissions; before that card.progress is null.
        return GetMission(card.MissionIds[card.progress.mission_idx].Id);
    }


    public MissionInfo GetCurrentMission() {
        return GetCurrentMission(GetCurrentCard());
    }


    public MissionInfo GetLastMission(StoryCardInfo card) {
        return GetMission(card.LastMissionId);
    }


    public bool IsCurrentEnemyBoss() {
        StoryCardInfo card = GetCurrentCard();
        if (card != null) {
            // Passes progress.mission_idx as a mission index, so it must be within the card's MissionIds
            // range.
            MissionIndex missionIndex = GetMissionIndex(card, card.progress.mission_idx);
            if (missionIndex != null) {
                return IsEnemyBoss(card, missionIndex);
            }
        }
        return false;
    }


    public bool IsEnemyBoss(StoryCardInfo card, MissionIndex mission) {
        EnemyData enemy = ResourceManager.CharacterDatabase.GetEnemyData(mission.EnemyId);
        if (enemy != null) {
            // A mission counts as a boss when its enemy has Special difficulty or it is the card's
            // last mission; when the enemy is unknown only the last-mission rule applies.
            return enemy.EnemyDifficultyType == EEnemyDifficulty.Special || mission.Id == card.LastMissionId;
        }
        return mission.Id == card.LastMissionId;
    }


    /**
     * 保存済みの進捗をミッション・ストーリーカードに反映します
     */
    public void SetupMissions() {
        // Must run after both tables are set up. For each card, walks its missions in order, loads
        // saved progress and computes how far the card is unlocked.
        for (int i = 0; i < storycardTable.info.Length; i++) {
            StoryCardInfo card = storycardTable.info[i];
            int missionCount = card.GetMissionCount();
            int unlockCount = 0;
            int enemyClearCount = 0;
            int missionClearCount = 0;

            for (int j = 0; j < missionCount; j++) {
                MissionInfo missionInfo = GetMission(card.MissionIds[j].Id);
                if (missionInfo.progress == null) {
                    missionInfo.progress = new MissionInfo.Progress();
                }

                // Saved progress is keyed by card id and mission id together.
                MissionProgress saved = AppClient.GetMissionProgress(card.Id, card.MissionIds[j].Id);
                if (saved != null) {
                    missionInfo.progress.enemy_clear = saved.EnemyClear;
                    missionInfo.progress.mission_clear = saved.MissionClear;
                    missionInfo.progress.param = saved.Param;
                    if (missionInfo.progress.enemy_clear) {
                        // unlockCount follows the position after the last mission whose enemy is
                        // cleared, not how many are cleared; clearing missions 0 and 2 gives 3.
                        unlockCount = j + 1;
                        enemyClearCount++;
                    }
                } else {
                    // With nothing saved, the counters start at 0 with one slot per Param entry;
                    // Param must already be converted by setupStoryCard.
                    missionInfo.progress.param = new long[missionInfo.Param.Length];
                    for (int k = 0; k < missionInfo.progress.param.Length; k++) {
                        missionInfo.progress.param[k] = 0L;
                    }
                }

                // Back-reference read by MissionProgress(MissionInfo) for the card id.
                missionInfo.storyCard = card;
                if (missionInfo.progress.mission_clear) {
                    missionClearCount++;
                }
            }

            // Unlocks one mission past the furthest cleared enemy, up to missionCount. Example:
            // four missions with enemies 0 and 1 cleared: unlockCount 2 becomes 3 and mission_idx
            // becomes 2.
            if (unlockCount < missionCount) {
                unlockCount++;
            }

            if (card.progress == null) {
                card.progress = new StoryCardInfo.Progress();
            }
            card.progress.mission_unlock_count = unlockCount;
            card.progress.mission_clear_count = missionClearCount;
            // Needs every mission's enemy cleared; a card whose MissionIds array is empty counts
            // as cleared because 0 >= 0.
            card.progress.card_clear = enemyClearCount >= missionCount;
            card.progress.mission_idx = unlockCount - 1;

            // For the card being played, the saved current mission is restored if it is still
            // within the unlocked range; otherwise the furthest unlocked mission stays selected.
            if (card.Id == AppClient.GetCurrentStoryCardId()) {
                for (int j = 0; j < missionCount; j++) {
                    if (card.MissionIds[j].Id == AppClient.GetCurrentStoryCardMissionId()) {
                        if (j < card.progress.mission_unlock_count) {
                            card.progress.mission_idx = j;
                        }
                        break;
                    }
                }
            }
        }
    }


    /**
     * ミッションの進捗をリセットします
     *
     * @param deleteFile 保存ファイルも削除する
     */
    public void ResetMissionProgress(bool deleteFile = false) {
        if (deleteFile) {
            // Save files under Application.persistentDataPath; each is deleted only if it exists.
            string[] files = new string[] { "/MissionProgressEx.json", "/MissionProgress.json", "/StoryCardProgress.json" };
            for (int i = 0; i < files.Length; i++) {
                if (File.Exists(Application.persistentDataPath + files[i])) {
                    File.Delete(Application.persistentDataPath + files[i]);
                }
            }
        }

        for (int i = 0; i < storycardTable.info.Length; i++) {
            StoryCardInfo card = storycardTable.info[i];
            // Only mission progress objects that already exist are reset; missing ones are left
            // null.
            for (int j = 0; j < GetMissionCount(card); j++) {
                MissionInfo missionInfo = GetMission(card.MissionIds[j].Id);
                if (missionInfo.progress != null) {
                    missionInfo.progress.enemy_clear = false;
                    missionInfo.progress.mission_clear = false;
                    missionInfo.progress.param = new long[missionInfo.Param.Length];
                    for (int k = 0; k < missionInfo.progress.param.Length; k++) {
                        missionInfo.progress.param[k] = 0L;
                    }
                }
            }
            if (card.progress != null) {
                // Same values as the Progress constructor: first mission unlocked and selected.
                card.progress.mission_idx = 0;
                card.progress.mission_unlock_count = 1;
                card.progress.mission_clear_count = 0;
                card.progress.card_clear = false;
            }
        }

        // Clears AppClient's stored progress as well, so a later SetupMissions does not bring the
        // old values back.
        AppClient.ResetMissionProgress();
    }


    /**
     * 現在のミッションの達成判定を行い、進捗を保存します
     */
    public void UpdateMission(StoryCardInfo card, bool isVictory) {
        // Checks the card's current mission and saves its progress.
        MissionInfo current = GetCurrentMission(card);
        // Looked up with the same mission_idx that GetCurrentMission used, so saved and current
        // refer to the same mission.
        MissionProgress saved = AppClient.GetMissionProgress(card.Id, card.MissionIds[card.progress.mission_idx].Id);
        if (saved == null) {
            saved = new MissionProgress(current);
        }

        bool needSave = false;
        // With set true a reached target flags the mission clear before its state is copied into
        // the save.
        int result = CheckMission(current, true);
        // result is 0 or 1 when the mission was not already clear, so the save happens then; an
        // already cleared mission is saved again only after a win.
        if (result >= 0) {
            if (result > 0) {
                int missionCount = GetMissionCount(card);
                int clearedCount = 0;
                for (int i = 0; i < missionCount; i++) {
                    MissionInfo missionInfo = GetMission(card.MissionIds[i].Id);
                    if (CheckMission(missionInfo, false) < 0) {
                        if (++clearedCount >= missionCount) {
                            break;
                        }
                    }
                }
            }
            needSave = true;
        } else if (isVictory) {
            needSave = true;
        }

        if (needSave) {
            // Param is assigned by reference, so the saved record and the mission share one
            // counter array afterwards.
            saved.EnemyClear = current.progress.enemy_clear;
            saved.MissionClear = current.progress.mission_clear;
            saved.Param = current.progress.param;
            AppClient.SetMissionProgress(saved);
            AppClient.SaveMissionProgress();
        }
        // Options are saved whether or not mission progress was.
        AppClient.SaveOptions();
    }


    public void UpdateCurrentMission(StoryCardInfo card) {
        // The result stored by PlayerData.SetBattleResult; null before any battle.
        BattleResultData battleResult = ResourceManager.PlayerData.LastBattleResult;
        MissionInfo current = GetCurrentMission(card);
        // ingame false: when a win is required and not achieved, nothing is added.
        UpdateMissionWithResult(current, battleResult, false);
    }


    /**
     * バトル結果からミッションの進捗を加算します
     */
    public void UpdateMissionWithResult(MissionInfo mission, BattleResultData battleResult, bool ingame = false) {
        if (mission.Range == MissionRangeId.OneShot) {
            // OneShot missions count a single battle, so the counter restarts before this result
            // is added.
            mission.progress.param[0] = 0L;
        }

        if (mission.NeedVictory) {
            if (battleResult == null || !battleResult.IsVictory) {
                // Without a required win: outside a battle nothing is added; during a battle
                // play-count types still stop here, while score and block types keep counting.
                if (!ingame || mission.Type == MissionTypeId.PlayCount || mission.Type == MissionTypeId.PlayCountChar || mission.Type == MissionTypeId.PlayCountAttr) {
                    return;
                }
            }
        }

        // The leader is read from the saved settings, which PlayerData.SetBattleData also reads
        // for slot 0.
        AppSettings.Player player = AppClient.AppSettings.player;
        switch (mission.Type) {
        case MissionTypeId.PlayCount:
            mission.progress.param[0] += playCount(true);
            break;
        case MissionTypeId.PlayCountChar:
            mission.progress.param[0] += playCount(mission.IsEqualChara(player.LeaderCharaID));
            break;
        case MissionTypeId.PlayCountAttr:
            mission.progress.param[0] += playCount(mission.CheckAttr(player.LeaderCharaID));
            break;
        case MissionTypeId.Score:
            if (battleResult != null) {
                mission.progress.param[0] += acquiredScore(battleResult.Score, true);
            }
            break;
        case MissionTypeId.ScoreChar:
            if (battleResult != null) {
                mission.progress.param[0] += acquiredScore(battleResult.Score, mission.IsEqualChara(player.LeaderCharaID));
            }
            break;
        case MissionTypeId.ScoreAttr:
            if (battleResult != null) {
                mission.progress.param[0] += acquiredScore(battleResult.Score, mission.CheckAttr(player.LeaderCharaID));
            }
            break;
        case MissionTypeId.DeleteBlock:
            if (battleResult != null) {
                mission.progress.param[0] += popCount(battleResult.CharaPopCount, true);
            }
            break;
        case MissionTypeId.DeleteChar:
            if (battleResult != null) {
                mission.progress.param[0] += popCount(battleResult.CharaPopCount, mission.IsEqualChara(player.LeaderCharaID));
            }
            break;
        case MissionTypeId.DeleteAttr:
            if (battleResult != null) {
                mission.progress.param[0] += popCount(battleResult.CharaPopCount, mission.CheckAttr(player.LeaderCharaID));
            }
            break;
        case MissionTypeId.DeleteBomb:
            if (battleResult != null) {
                mission.progress.param[0] += battleResult.BombPopCount;
            }
            break;
        case MissionTypeId.UseSkillCount:
            if (battleResult != null) {
                mission.progress.param[0] += battleResult.SkillUseCount;
            }
            break;
        case MissionTypeId.FeverCount:
            if (battleResult != null) {
                mission.progress.param[0] += battleResult.FeverCount;
            }
            break;
        case MissionTypeId.CreateBlock:
            if (battleResult != null) {
                for (int i = 0; i < battleResult.SizePopCount.Count; i++) {
                    // Counts only pops at or above the size in Param[2]; e.g. with Param[2] 5 and
                    // pops of sizes 4, 5 and 7, the last two are added.
                    if ((int)mission.Param[2] <= battleResult.SizePopCount[i].size) {
                        mission.progress.param[0] += battleResult.SizePopCount[i].count;
                    }
                }
            }
            break;
        case MissionTypeId.RushTime:
            if (battleResult != null && battleResult.EnteredRush) {
                // One per battle that entered rush, however many rushes it had.
                mission.progress.param[0]++;
            }
            break;
        case MissionTypeId.Combo:
            if (battleResult != null) {
                // Each battle's best combo is summed into the counter, not compared with it.
                mission.progress.param[0] += battleResult.MaxCombo;
            }
            break;
        }
    }


    /// <summary>
    /// These helpers return the amount only when cond holds, so the plain, character and attribute
    /// variants share one form.
    /// </summary>
    private long playCount(bool cond = true) {
        return cond ? 1 : 0;
    }


    private long acquiredScore(ulong score, bool cond = true) {
        // The ulong score is cast to long before it is added to the counter.
        return (long)(cond ? score : 0UL);
    }


    private long popCount(long blocks, bool cond = true) {
        return cond ? blocks : 0L;
    }


    public int CheckCurrentMission(StoryCardInfo card) {
        MissionInfo current = GetCurrentMission(card);
        return CheckMission(current, false);
    }


    /**
     * ミッションの達成判定
     *
     * @param set   達成時に mission_clear を立てる
     * @return      -1:達成済み 1:達成 0:未達成
     */
    public int CheckMission(MissionInfo mission, bool set = true) {
        // Example: target Param[0] 10 and counter 12 returns 1, and with set true flags the
        // mission clear; the next call returns -1.
        if (mission.progress.mission_clear) {
            return -1;
        }
        if (mission.progress.param[0] >= mission.Param[0]) {
            if (set) {
                mission.progress.mission_clear = true;
            }
            return 1;
        }
        return 0;
    }




////////////////////////////
// ミッション //
////////////////////////////

    /**
     * JSON text を missionTable(MissionInfo配列) に変換
     */
    public void SetupMission(string json) {
        // Same wrapping as for story cards, since JsonUtility cannot parse a bare array.
        missionTable = JsonUtility.FromJson<mission>("{ \"info\": " + json + "}");
        setupMission();
    }


    /**
     * サーバーのマスタレスポンスから missionTable を作成
     */
    public bool SetupMission(WebApiManager.ApiMaster.Response response) {
        if (response.m_mission != null && response.m_mission.Length > 0) {
            missionTable = new mission();
            missionTable.info = response.m_mission;
            setupMission();
            return true;
        }
        return false;
    }


    private void setupMission() {
    }


    public MissionInfo GetMission(int mission_id) {
        // Returns null when no mission has this id.
        return Array.Find<MissionInfo>(missionTable.info, c => c.Id == mission_id);
    }
}
