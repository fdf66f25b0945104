/*
 * Defines MissionInfo, the mission master record with its runtime progress, plus the small
 * serializable records used to save that progress. The server sends Param1–5 and RewardId1–3 as
 * separate fields, which ConvertParam and ConvertRewardId pack into arrays. Param[0] is the target
 * count, Param[1] the win requirement and Param[2] a character, attribute or size filter.
 * MissionProgress is the saved form, built either from a MissionInfo with zeroed counters or from
 * a server U_StoryCard row with a single counter.
 */
using System;
using UnityEngine;
using static WebApiManager;

// ミッション情報
[Serializable]
public class MissionInfo
{
	public class Progress {
		public bool		enemy_clear;		// クリア済み
		public bool		mission_clear;		// ミッションクリア済み
		public long[]	param;				// 挑戦回数
	}
	public int					MissionId;		// API ミッションを一意に決めるIDです。
	public int					PrevId;			// API 前提条件となるストーリーのIDです。0 の場合は前提ストーリーなし。
	public string				Description;	// API ストーリーミッションの説明です。
	public MissionRangeId		MissionRange;	// API ミッション種別です。
	public MissionTypeId		MissionType;	// API ミッション内容です。
	public long					Param1;			// API ミッションクリアに必要な値
	public long					Param2;			// API ミッションクリアに必要な値
	public long					Param3;			// API ミッションクリアに必要な値
	public long					Param4;			// API ミッションクリアに必要な値
	public long					Param5;			// API ミッションクリアに必要な値
	public long[]				Param;			// API ミッションクリアに必要な値（新）

	public int					RewardId1;		// API クリア報酬のID
	public int					RewardId2;		// API クリア報酬のID
	public int					RewardId3;		// API クリア報酬のID
	public int[]				RewardId;		// API クリア報酬のID(新)

	public Progress progress;					// 進捗状況
	/// <summary>
	/// Static, so the text is looked up once and shared by all missions.
	/// </summary>
	static string progressText;

	// あとで取得する
	[NonSerialized]
	public	StoryCardInfo storyCard;

	public int Id { get { return MissionId; } }
	public string Desc { get { return this.Description; } } 
	public MissionRangeId Range	{ get { return MissionRange; } }
	public MissionTypeId Type { get { return MissionType; } }

	// サーバからだと5つに別れているけどコード上はint型配列で扱いたい
	public void ConvertParam() {
		// Only fills Param while it is null, so an array already present is kept.
		if ( Param == null ) {
			Param = new long[5];
			Param[0] = Param1;
			Param[1] = Param2;
			Param[2] = Param3;
			Param[3] = Param4;
			Param[4] = Param5;
		}
	}

	// サーバからだと3つに別れているけどコード上はint型配列で扱いたい
	public void ConvertRewardId() {
		if ( RewardId == null ) {
			RewardId = new int[3];
			RewardId[0] = RewardId1;
			RewardId[1] = RewardId2;
			RewardId[2] = RewardId3;
		}
	}

	public void  ResetProgress() {
		progress.param[0] = 0;
	}

	/// <summary>
	/// Any positive Param[1] means only won battles count.
	/// </summary>
	public bool NeedVictory{ get{ return Param[1] > 0; } }
	/// <summary>
	/// Integer division drops the last four digits of the unit id; e.g. unit 1230005 gives 123,
	/// compared with Param[2].
	/// </summary>
	public bool IsEqualChara( ulong unit_id ) { return (long)( unit_id / 10000 ) == Param[2]; }
	public bool CheckAttr( ulong unit_id ) {
		var unit = ResourceManager.CharacterDatabase.GetUnitData( unit_id );
		if( unit != null ) {
			for( int i = 0; i < unit.AttrId.Length; ++i ) {
				// Zero entries are skipped, so a Param[2] of 0 never matches.
				if( unit.AttrId[i] > 0 && unit.AttrId[i] == Param[2] ) {
					return true;
				}
			}
		}
		return false;
	}

	public string ProgressText {
		get {
			if( progressText == null ) {
				progressText = ResourceManager.TextDatabase.GetCommonText( "MissionProgress" );
			}
			// The text receives the current counter as {0} and the target as {1}.
			return string.Format( progressText, progress.param[0], Param[0] );
		}
	}

	/// <summary>
	/// Param and the progress counters are copied into new arrays, so changes to the copy's
	/// progress leave this mission unchanged; storyCard and the reward fields stay at their
	/// defaults.
	/// </summary>
	public MissionInfo MakeCopy() {
		var ret = new MissionInfo();
		ret.MissionId = MissionId;
		ret.PrevId = PrevId;
		ret.Description = Description;
		ret.MissionRange = MissionRange;
		ret.MissionType = MissionType;
		ret.Param = new long[Param.Length];
		Param.CopyTo( ret.Param, 0 );
		ret.progress = new Progress();
		ret.progress.mission_clear = progress.mission_clear;
		ret.progress.enemy_clear = progress.enemy_clear;
		ret.progress.param = new long[progress.param.Length];
		progress.param.CopyTo( ret.progress.param, 0 );
		return ret;
	}
}
// カードのエネミーごとのステージ初期化
[Serializable]
public class StoryCardEnemy { 
	public int		card_id;
	public ulong	enemy_id;
	public StoryCardEnemy(int card_id, ulong enemy_id) {
		this.card_id = card_id;
		this.enemy_id = enemy_id;
	}
}

// ストーリーの進行状況
[Serializable]
public class MissionProgress { // API ストーリーミッションの進捗状況（ローカルセーブ用）receive参照
	public int				CardId;			// API ストーリーカードです。
	public int				MissionId;		// API ミッションです。
	public bool				MissionClear;	// API ミッションクリア済みかどうか
	public bool				EnemyClear;		// API ランクを付与したかどうか
	public long[]			Param;			// API exam_count_listから変更。ミッションごとに、挑戦した判定を行ったかどうかを判断できる変数がほしいのでプロパティにしておくので、プロパティに変更する。
	public MissionProgress(MissionInfo mission){
		// storyCard must be set, which SetupMissions does.
		CardId          = mission.storyCard.Id;
		MissionId       = mission.Id;
		MissionClear    = false;   // ミッションクリア済みかどうか
		EnemyClear      = false;   // ランクを付与したかどうか
		Param           = new long[mission.Param.Length];
		for(int i = 0;i < Param.Length; ++i)
		{
			Param[i] = 0;
		}
	}
	public MissionProgress(WebApiManager.U_StoryCard u_story_card ){// サーバーレスポンス用のメンバー変数をセットする処理
		CardId       = u_story_card.story_card_id; // ストーリーカードID
		MissionId    = u_story_card.mission_id;             //  API ミッションです。
		MissionClear = u_story_card.mission_clear_flag;     // API ミッションクリア済みかどうか
		EnemyClear   = u_story_card.clear_flag;             // API ランクを付与したかどうか

		// A server row carries one progress value, so only a single counter slot is created.
		Param = new long[1];
		for(int i = 0;i < Param.Length; ++i)
		{
			Param[i] = u_story_card.progress;
		}
	}
}
