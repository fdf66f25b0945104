using System;
using UnityEngine;
using static WebApiManager;

// ストーリーのタイトル名一覧
[Serializable]
public class MissionIndex { 
	public int MissionId; // API M_Mission.mission_id
	public ulong EnemyId; // API M_Mission.enemy_id
	public int EnemyLevel; // API mission_setting.enemy_level
	public int EnemyExp; // API mission_setting.enemy_exp
	public int EnemyCoin; // API mission_setting.enemy_coin

	public int Id { get { return MissionId; } }
}

// カードの詳細情報
[Serializable]
public class StoryCardInfo
{
	public class Progress {
		public Progress() {
			// A new card starts on its first mission with one mission unlocked and nothing
			// cleared.
			mission_idx = 0;					// ミッション番号
			mission_unlock_count = 1;			// 解放済みミッション数
			mission_clear_count = 0;			// 挑戦したミッション数
			card_clear = false;					// クリア済み
			mission_clear = false;				// ミッションクリア済み
		}

		public int mission_idx;					// ミッション番号
		public int mission_unlock_count;		// 解放済みミッション数
		public int mission_clear_count;			// 挑戦したミッション数
		public bool card_clear;					// クリア済み
		public bool mission_clear;				// ミッションクリア済み

		public int id { get { return mission_idx; } }
	}

	public int StoryCardId;         // API M_StoryCard.story_card_id	ストーリーカードのIDです。
	public int GroupId;             // API M_StoryCard.group_id		グループ番号です。
	public int PrevId;             // API M_StoryCard.prev_id		親ストーリー
	public string Text;             // API M_StoryCard.text			テキスト説明
	public StoryCardType CardType;           // API M_StoryCard.card_type		カードの種類
	public StoryCardMode CardMode;           // API M_StoryCard.card_mode		カードのモード
	public int CardLevel;            // API M_StoryCard.card_level		表示する難易度ランク
	public int BannerNameId;        // API M_StoryCard.banner_name_id	バナー画像のファイル名用のIDです
	public int BackgroundNameId;    // API M_StoryCard.background_name_id	背景画像のファイル名用のIDです。
	public long StartTime;			// API M_StoryCard.start_time		開始日時
	public long EndTime;			// API M_StoryCard.end_time			終了日時
	public MissionIndex[] MissionIds;       // API M_StoryCard.mission_ids		ミッションIDの配列です。
	public int RewardId1;           // API M_StoryCard.reward_id_1		クリア済み報酬のID
	public int RewardId2;           // API M_StoryCard.reward_id_2		クリア済み報酬のID
	public int RewardId3;           // API M_StoryCard.reward_id_3		クリア済み報酬のID
	public int[] RewardId;           // クリア済み報酬のIDの配列

	public Progress progress;

	public int Id { get { return StoryCardId; } }

	// サーバからだと3つに別れているけどコード上はint型配列で扱いたい
	public void ConvertRewardId() {
		// Builds the array only once; a RewardId already present is kept and the three fields are
		// ignored.
		if (RewardId == null) {
			RewardId = new int[3];
			RewardId[0] = RewardId1;
			RewardId[1] = RewardId2;
			RewardId[2] = RewardId3;
		}
	}
	public int GetMissionCount() { return MissionIds != null ? MissionIds.Length : 0; }
	public int CurrentMissionId { // 攻略中のミッション
		get { 
			if (MissionIds == null) return 0;
			// mission_idx must be a valid index into MissionIds; progress must be set before this
			// is read.
			return MissionIds[progress.mission_idx].Id;
		}
	}
	public int LastMissionId { // 最後のミッション
		get {
			if (MissionIds == null) return 0;
			// Throws if MissionIds is empty rather than null.
			return MissionIds[MissionIds.Length-1].Id;
		}
	}
	public int GetMissionMass( int mission_id )
	{
		// Returns the mission's position in the card, or -1 when the card has no such mission.
		return System.Array.FindIndex( MissionIds, (c) => c.Id == mission_id );
	}

	// バナーの画像ファイル名
	string bannerName
	{
		get
        {
            return
                "ui_story_card_banner_" + 
                ((int)CardType >= 100 ? "event_" : string.Empty) + 
                BannerNameId.ToString("000");
        }
}
	// 背景画像のファイル名
	string backgroundName
	{
		get { return "ui_story_card_illust_" + BackgroundNameId.ToString("000" ); }
	}

	// バナー画像をロードする
	public ResourceWrapper LoadBannerSprite() {
		return ResourceManager.LoadAssetAsync<Sprite>(bannerName, false );
	}

	// 背景画像をロードする
	public ResourceWrapper LoadBackgroundSprite() {
		return ResourceManager.LoadAssetAsync<Sprite>(backgroundName, false);
	}
}
