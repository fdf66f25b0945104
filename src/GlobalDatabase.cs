/*
 * Holds the global master settings. GlobalSettings exposes integer fields and float properties
 * that divide some of those fields by 100. GlobalDatabase keeps the settings as an array built
 * from a JSON array or from the API's single settings object. setupList fills each entry's Price
 * array and replaces zero stamina-recovery values with defaults. Callers read only the first
 * entry, through GetGlobalSettings, after a successful setup.
 */
using System;
using UnityEngine;

[Serializable]
public class GlobalSettings
{
	public float fBattleTime
	{
		get
		{
			// Example: BattleTime 6000 gives 60f.
			return this.BattleTime / 100f;
		}
	}

	public float fBattleBoostTime
	{
		get
		{
			return this.BattleBoostTime / 100f;
		}
	}

	public float fBattleOverKillCutOffTime
	{
		get
		{
			return this.BattleOverKillCutOffTime / 100f;
		}
	}

	/// <summary>
	/// Builds the four boost prices into an array indexed 0 to 3; a non-empty Price array that is
	/// already present is never overwritten.
	/// </summary>
	public void ConvertPrice()
	{
		if (this.Price == null || this.Price.Length == 0)
		{
			this.Price = new int[ 4 ];
			this.Price[ 0 ] = this.Boost1Price;
			this.Price[ 1 ] = this.Boost2Price;
			this.Price[ 2 ] = this.Boost3Price;
			this.Price[ 3 ] = this.Boost4Price;
		}
	}

	public float fScoreBoost
	{
		get
		{
			// ScoreBoost is a percentage, so 150 gives a multiplier of 1.5f. fCoinBoost,
			// fPointBonus and the skill charge properties scale the same way.
			return this.ScoreBoost / 100f;
		}
	}

	public float fCoinBoost
	{
		get
		{
			return this.CoinBoost / 100f;
		}
	}

	public float fPointBonus
	{
		get
		{
			return this.PointBonus / 100f;
		}
	}

	public bool IsTutorialEnemy( ulong id )
	{
		// True only when the id equals one of the three configured tutorial enemy ids.
		return ( id == this.TutorialEnemy1Id ) || ( id == this.TutorialEnemy2Id ) || ( id == this.TutorialEnemy3Id );
	}

	public float fSkillChargeMain
	{
		get
		{
			return this.SkillChargeMain / 100f;
		}
	}

	public float fSkillChargeOther
	{
		get
		{
			return this.SkillChargeOther / 100f;
		}
	}

	// マスターデータ
	public uint MansionLvMax;  // 収容部屋レベルMAX
	public uint UnitLvMax;     // キャラレベルMAX

	public int StaminaRecoveryTime;     // スタミナ回復時間
	public int GuestResetTime;			// ゲストリセット時間

	public int Expand2FLevel;			// ２階を解放するレベル
	public int Expand3FLevel;			// ３階を解放するレベル

	public int BattleTime;				// ゲームプレイ時間
	public int BattleBoostTime;			// ライン消しブースト発動時間
	public int BattleOverKillCutOffTime;	// オーバーキル判定までの時間

	public int Boost1Price;
	public int Boost2Price;
	public int Boost3Price;
	public int Boost4Price;
	/// <summary>
	/// Filled by ConvertPrice from Boost1Price through Boost4Price, in that order.
	/// </summary>
	public int[] Price;

	public int ScoreBoost;				// スコアブースト値(%)
	public int CoinBoost;				// コインブースト値(%)
	public int BasePoints;				// 交換所交換時の基礎加算値
	public int PointBonus;				// プレイヤーレベルに対する加算割合

	public int LevelTicketExp;			// 強化チケットの経験値
	public int SkillExp;				// 強化素材の経験値
	public int SkillTicketExp;			// 強化チケットの経験値

	public int StaminaRecoveryPrice;	// スタミナ回復コスト
	public int StaminaRecoveryAmount;	// スタミナ回復値

	public int StandardBombPieceId;		// 標準の消し役ピース
	public ulong TutorialEnemy1Id;		// チュートリアルの倒す敵1
	public ulong TutorialEnemy2Id;		// チュートリアルの倒す敵2
	public ulong TutorialEnemy3Id;		// チュートリアルの倒す敵3

	public int SkillChargeMain;			// リーダースキルチャージ率
	public int SkillChargeOther;		// サポートスキルチャージ率

	public int FollowCountMax;			// フォロー最大登録数
	public int FollowerCountMax;		// フォロワー最大登録数

	public int GashaSkillMaxRewardId;	// クエスト報酬ガチャID

	public int LoseExpCoefficient;		// プレイオーバー時の報酬(経験値)係数

	public int LeaderCharaExpMultiplier;		// リーダーキャラクター経験値倍率
	public int SubCharaExpMultiplier;			// サブキャラクター経験値増減倍率
	public int OtherCharaExpMultiplier;			// その他キャラクター経験値増減倍率
}

public class GlobalDatabase
{
	#region sub-class

	/// <summary>
	/// 基本クラスを保持します
	/// </summary>
	[Serializable]
	public class settings
	{
		public GlobalSettings[] info;
	}

	#endregion

	private settings settingsData;	// 一般設定データ

	#region api method

	public void SetupList( string json )
	{
		// The JSON may hold several entries and each one is post-processed, but GetGlobalSettings
		// only ever returns the first.
		json = "{ \"info\": " + json + "}";
		this.settingsData = JsonUtility.FromJson<settings>( json );
		this.setupList();
	}

	//	API結果からリストを設定する
	public bool SetupList( WebApiManager.ApiMaster.Response response )
	{
		if( response.m_global_setting != null )
		{
			this.settingsData = new settings();
			this.settingsData.info = new GlobalSettings[ 1 ];
			// The API sends one settings object, so it becomes the only entry, at index 0.
			this.settingsData.info[ 0 ] = response.m_global_setting;

			this.setupList();
			return true;
		}
		return false;
	}

	//	API結果から経験値テーブルを設定する
	public bool SetupExp( WebApiManager.ApiMaster.Response response )
	{
		return false;
	}

	//	テーブルセットアップ
	private void setupList()
	{
		for( int i = 0 ; i < this.settingsData.info.Length ; i++ )
		{
			this.settingsData.info[ i ].ConvertPrice();

			// Zero is treated as unset here. A price of 0 becomes 1 and an amount of 0 becomes 5,
			// so an entry loaded with both at 0 ends up as 1 and 5.
			if( this.settingsData.info[ i ].StaminaRecoveryPrice == 0 )
			{
				this.settingsData.info[ i ].StaminaRecoveryPrice = 1;
			}
			if( this.settingsData.info[ i ].StaminaRecoveryAmount == 0 )
			{
				this.settingsData.info[ i ].StaminaRecoveryAmount = 5;
			}
		}
	}

	public GlobalSettings GetGlobalSettings()
	{
		// Needs a settings table that was set up beforehand.
		return this.settingsData.info[ 0 ];
	}

	#endregion
}
