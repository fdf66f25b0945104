/*
 * Holds the player's wallet, ticket counts, stamina and party, copied in from AppSettings.Player
 * by SetPlayerData and SetBattleData. Counters change through the Add methods; diamonds are capped
 * inside their Add methods, and every other counter is capped only when its Clamp method is
 * called. Stamina regenerates from StaminaTimer: TickStaminaTimer turns elapsed seconds into
 * hearts and restarts the timer, and the time properties read the same timer. The six-slot
 * useCharaIds array holds leader and sub in slots 0 and 1, PopulateOtherCharas draws slots 2–5,
 * and CalculateCharaAtkPower scores slots 0 and 1 with boost and mansion multipliers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

 [System.Serializable]
public class PlayerData
{
	public PlayerData() {
	}
	public const int MaxExp				= 99999999;
	/// <summary>
	/// Caps read by the Clamp methods; the two diamond caps are also applied on every AddDiamonds
	/// and AddPaidDiamonds call.
	/// </summary>
	public const int MaxCoins 			= 99999999;
	public const int MaxDiamonds 		= 9999;
	public const int MaxPaidDiamonds 	= 9999;
	public const int MaxShoppingPoint	= 99999999;
	/// <summary>
	/// Regeneration by timer stops at this value, and SetStamina restarts the timer when stamina
	/// falls below it; MaxStamina (104) is a separate, higher cap used only by ClampStamina.
	/// </summary>
	public const int MaxHeart 			= 5;
	public const int MaxStamina 		= 104;
	public const int MaxGoldTicket 		= 999999; // ゴールドガシャ券
	public const int MaxSilverTicket 	= 999999; // シルバーガシャ券
	public const int MaxSkillTicket 	= 99999; // マスタースキルガシャ券
	public const int MaxLevelTicket 	= 99999; // マスターレベルガシャ券
	public const int MaxBondsTicket 	= 99999; // マスター絆ガシャ券
	public const int MaxBoostTicket 	= 99; // バフチケット
	
	/// <summary>
	/// プレイヤー情報をセット
	/// </summary>
	/// <param name="player">プレイヤー情報</param>
	public void SetPlayerData( AppSettings.Player player )
	{
		// プレイヤー情報
		Name		= player.Name;
		// Exp is not read from the player record; it is set to 0 on every load.
		Exp 		= 0;	// 使われていない
		Coins 		= player.Coins;
		Diamonds 	= player.Diamonds;
		PaidDiamonds= player.PaidDiamonds;
		Stamina		= player.Stamina;
		// The stored long is the binary form that DateTime.FromBinary reads, so ticks and
		// DateTimeKind are restored together.
		StaminaTimer= DateTime.FromBinary( player.StaminaTimer );
		ShoppingPoint = player.ShoppingPoint;
		GoldTicket 	= player.GoldTicket;
		SilverTicket = player.SilverTicket;
		SkillTicket = player.SkillTicket;
		LevelTicket = player.LevelTicket;
		BondsTicket = player.BondsTicket;
		BoostTicket1 = player.BoostTicket1;
		BoostTicket2 = player.BoostTicket2;
		BoostTicket3 = player.BoostTicket3;
		BoostTicket4 = player.BoostTicket4;
		Greetings 	= player.Greetings;
		Bene 		= player.Bene;
		HighestScore= player.HighestScore;
		TutorialProgress = player.TutorialProgress;
		TutorialGashadecideFlag = player.TutorialGashadecideFlag;
		Birthday 	= player.Birthday;
		FavoriteCharaID = player.FavoriteCharaID;

		// 一定時間ごとに回復するスタミナ値のテクスト
		// グローバル設定値から取得する
		if( ResourceManager.IsMasterDataReady ) {
			// Skipped when master data is not loaded, in which case StaminaRecoveryTime keeps its
			// previous value (0 on a fresh object).
			StaminaRecoveryTime = ResourceManager.GlobalDatabase.GetGlobalSettings().StaminaRecoveryTime;
			// A configured 0 is replaced by 300 seconds, so each heart then takes five minutes.
			if( StaminaRecoveryTime == 0 ) {
				// もし、未設定だったら初期値 300 [秒] を設定
				StaminaRecoveryTime = 300;
			}
		}
	}
	public string Name { get; private set; }
	public ulong Exp { get; private set; }
	public int Coins { get; private set; }
	public int Diamonds { get; private set; }
	public int PaidDiamonds { get; private set; }
	/// <summary>
	/// Free and paid diamonds are capped separately at 9999 each, so after clamping the total is at
	/// most 19998.
	/// </summary>
	public int TotalDiamonds { get { return Diamonds + PaidDiamonds; } }
	public int ShoppingPoint { get; private set;}
	public int GoldTicket { get; private set; }	// ゴールドガシャ券
	public int SilverTicket { get; private set; }	// シルバーガシャ券
	public int SkillTicket { get; private set; }	// マスタースキルガシャ券
	public int LevelTicket { get; private set; }	// マスターレベルガシャ券
	public int BondsTicket { get; private set; }	// マスター絆ガシャ券
	public int BoostTicket1 { get; private set; } // バフチケット 1
	public int BoostTicket2 { get; private set; } // バフチケット 2
	public int BoostTicket3 { get; private set; } // バフチケット 3
	public int BoostTicket4 { get; private set; } // バフチケット 4
	public string Greetings { get; private set; }
	public int Bene { get; private set; }//　ベーネが持つお礼の数
	public int HighestScore { get; private set; }
	public int TutorialProgress { get; private set; }
	public bool TutorialGashadecideFlag { get; private set; }
	public string Birthday { get; private set; }
	public ulong FavoriteCharaID { get; private set; }
	public int BeneGainCount { get { return Bene; } }// ベーネが持つお礼の数
	public int Stamina { get; private set; }
 	/// <summary>
 	/// Restarts the regen timer only on the change from full (at or above MaxHeart) to below full,
 	/// so spending while already below full keeps the progress accrued. Example: Stamina 5 set to 4
 	/// resets the timer; Stamina 4 set to 3 does not.
 	/// </summary>
 	public void SetStamina( int stamina )
	{
		if( stamina < MaxHeart && Stamina >= MaxHeart )
		{
			ResetStaminaTimer();
		}
		Stamina = stamina;
	}
	/// <summary>
	/// Converts whole recovery periods elapsed since StaminaTimer into hearts, stopping at
	/// MaxHeart; meant to be called repeatedly so hearts appear as time passes.
	/// </summary>
	public void TickStaminaTimer()
	{
		var remainingTime = RemainingTime;
		bool isAddStamina = false;
		// The comparison is strict, so exactly one period does not yet add a heart. Example: 300 s
		// recovery, 650 s elapsed, Stamina 2: the loop adds two hearts (650 → 350 → 50) and
		// Stamina becomes 4.
		while( remainingTime > StaminaRecoveryTime )
		{
			if( Stamina >= MaxHeart )
			{
				break;
			}
			Stamina++;
			remainingTime -= StaminaRecoveryTime;
			isAddStamina = true;
		}
		if( isAddStamina ) 
		{
			// Restarting from now drops the leftover seconds (50 in the example above); when no
			// heart was added the timer keeps running.
			ResetStaminaTimer();
		}
		return;
	}
	public void ResetStaminaTimer()
	{
		// Local time, matching the DateTime.Now that RemainingTime subtracts from.
		StaminaTimer = System.DateTime.Now;
	}
	// スタミナが自然回復してくる時間
	public float StaminaRecoveryTime { get; private set; }
	// スタミナタイマー
	public System.DateTime StaminaTimer { get; private set; }
	// サーバータイムの残り
	public float RemainingTime { get { return (float)( System.DateTime.Now - StaminaTimer ).TotalSeconds; } }
	// スタミナの次回の回復時間
	public float StaminaNextRecoveryTime { get { return StaminaRecoveryTime - RemainingTime; } }
	// スタミナが満タンになるのにかかる時間
	public float StaminaMaxRecoveryTime 
	{
		get 
		{
			float ret;
			var stam = PlayerData.MaxHeart - Stamina;
			if( stam > 0 ) {
				// All missing hearts but one need full periods; the next needs only what is left
				// of the current one. Example: Stamina 2, 300 s recovery, 100 s elapsed gives (3 -
				// 1) * 300 + (300 - 100) = 800 s. Stamina at or above MaxHeart gives 0.
				ret = ( stam - 1 ) * StaminaRecoveryTime + ( StaminaRecoveryTime - RemainingTime );
			} else {
				ret = 0;
			}
			return ret;
		}
	}

	public void AddCoins( int value )
	{
		// Not capped here; ClampCoins applies MaxCoins. A negative value spends coins.
		Coins += value;
	}
	public void AddDiamonds( int value )
	{
		// Capped at MaxDiamonds on every add, so a gift that would pass 9999 stops at 9999.
		Diamonds = Math.Min( Diamonds + value, MaxDiamonds );
	}
	public void AddPaidDiamonds(int value) 
	{
		PaidDiamonds = Math.Min( PaidDiamonds + value, MaxPaidDiamonds );
	}
	public void AddStamina( int value )
	{
		// Goes through SetStamina, so dropping from full to below MaxHeart starts the regen timer;
		// no upper cap is applied.
		SetStamina( Stamina + value );
	}
	public void AddShoppingPoint( int value )
	{
		ShoppingPoint += value;
	}
	public void AddGoldTicket( int value )
	{
		GoldTicket += value;
	}
	public void AddSilverTicket( int value )
	{
		SilverTicket += value;
	}
	public void AddSkillTicket( int value )
	{
		SkillTicket += value;
	}
	public void AddLevelTicket( int value )
	{
		LevelTicket += value;
	}
	public void AddBondsTicket( int value )
	{
		BondsTicket += value;
	}
	public void AddBoostTicket1( int value )
	{
		BoostTicket1 += value;
	}
	public void AddBoostTicket2( int value )
	{
		BoostTicket2 += value;
	}
	public void AddBoostTicket3( int value )
	{
		BoostTicket3 += value;
	}
	public void AddBoostTicket4( int value )
	{
		BoostTicket4 += value;
	}
	public void ClampCoins()
	{
		Coins = Math.Min( Coins, MaxCoins );
	}
	public void ClampDiamonds()
	{
		Diamonds = Math.Min( Diamonds, MaxDiamonds );
	}
	public void ClampPaidDiaminds()
	{
		PaidDiamonds = Math.Min( PaidDiamonds, MaxPaidDiamonds );
	}
	public void ClampStamina()
	{
		// Uses MaxStamina (104) rather than MaxHeart, so stamina from rewards can stay above the
		// regen limit of 5.
		Stamina = Math.Min( Stamina, MaxStamina );
	}
	public void ClampShoppingPoint()
	{
		ShoppingPoint = Math.Min( ShoppingPoint, MaxShoppingPoint );
	}
	public void ClampGoldTicket()
	{
		GoldTicket = Math.Min( GoldTicket, MaxGoldTicket );
	}
	public void ClampSilverTicket()
	{
		SilverTicket = Math.Min( SilverTicket, MaxSilverTicket );
	}
	public void ClampSkillTicket()
	{
		SkillTicket = Math.Min( SkillTicket, MaxSkillTicket );
	}
	public void ClampLevelTicket()
	{
		LevelTicket = Math.Min( LevelTicket, MaxLevelTicket );
	}
	public void ClampBondsTicket()
	{
		BondsTicket = Math.Min( BondsTicket, MaxBondsTicket );
	}
	public void ClampBoostTicket1() { BoostTicket1 = Math.Min( BoostTicket1, MaxBoostTicket ); }
	public void ClampBoostTicket2() { BoostTicket2 = Math.Min( BoostTicket2, MaxBoostTicket ); }
	public void ClampBoostTicket3() { BoostTicket3 = Math.Min( BoostTicket3, MaxBoostTicket ); }
	public void ClampBoostTicket4() { BoostTicket4 = Math.Min( BoostTicket4, MaxBoostTicket ); }

	public BattleResultData LastBattleResult { get; private set; }

	public void SetBattleResult( BattleResultData result )
	{
		// Read back by StoryCardDatabase.UpdateCurrentMission to add this battle to mission
		// progress.
		LastBattleResult = result;
	}

	/// <summary>
	/// プレイヤー情報をセット
	/// </summary>
	/// <param name="player">プレイヤー情報</param>
	public void SetBattleData( AppSettings.Player player )
	{
		// バトル情報
		SetLeaderCharaID( player.LeaderCharaID );
		// Only slots 0 and 1 come from the saved player; slots 2–5 are filled by
		// PopulateOtherCharas.
		SetSubCharaID( player.SubCharaID );
	}
	
	/// <summary>
	/// Slot 0 is the leader, slot 1 the sub, slots 2–5 the drawn members. UseCharaIDs returns this
	/// same array, so a caller writing into it changes the party.
	/// </summary>
	private ulong[] useCharaIds = new ulong[6];
	public ulong[] UseCharaIDs { get { return useCharaIds; } }
	public ulong LeaderCharaID { get { return useCharaIds[0]; } }
	public void SetLeaderCharaID(ulong id) { useCharaIds[0] = id; }
	public ulong SubCharaID { get { return useCharaIds[1]; } }
	public void SetSubCharaID(ulong id) { useCharaIds[1] = id; }
	
	/// <summary>
	/// Fills slots 2–5 with random units whose panel colour differs from every earlier slot. It
	/// reads the leader, the sub and EnemyID, so those must be set before it runs.
	/// </summary>
	public void PopulateOtherCharas() {
		// 隊長、副隊長以外はID=0になっている可能性があるので
		// まずそこから処理を始める
		CharacterDatabase chara_db = ResourceManager.CharacterDatabase;
		AppSettings.Option option = AppClient.AppOptions;
		int othersStartIndex = 2;
		for (int i = othersStartIndex; i < useCharaIds.Length; i++) {
			// Cleared first so a slot that finds no candidate is left at 0 instead of keeping an
			// earlier draw.
			useCharaIds[i] = 0;
		}

		// キャラクター配信ユニットの色は、構成を変更しなくても時間で切り替わる
		// チャレンジとは違い、決まったタイミングで切り替わるので毎回候補を洗い出してやる
		List<UnitInfo> uniqueList = chara_db.GetBattleUnitList();
		
		// Second pool, drawn from only when no unit from the battle unit list fits a slot.
		List<UnitInfo> fallbackList = chara_db.GetJoinableUnitList();

		ulong leader_id = LeaderCharaID;
		ulong sub_id = SubCharaID;
		UnitInfo leader_unit = chara_db.GetUnitData(leader_id);
		UnitInfo sub_unit = chara_db.GetUnitData(sub_id);

		// 敵と同じキャラも除外する CW-991
		// 遭遇確率の判定をしていないので本来は判定するべき CW-991
		EnemyData enemy_data = chara_db.GetEnemyData(EnemyID);

		UnitInfo enemyA = chara_db.GetUnitData(enemy_data.VisualId1);
		if (enemyA != null) {
			// The current enemy's two visual units are kept out of both pools.
			uniqueList.Remove(enemyA);
			fallbackList.Remove(enemyA);
		}
		UnitInfo enemyB = chara_db.GetUnitData(enemy_data.VisualId2);
		if (enemyB != null) {
			uniqueList.Remove(enemyB);
			fallbackList.Remove(enemyB);
		}
		
		// Leader and sub are removed so they are not drawn again; Remove does nothing when the
		// unit is not in the list.
		uniqueList.Remove(leader_unit);
		uniqueList.Remove(sub_unit);
		fallbackList.Remove(leader_unit);
		fallbackList.Remove(sub_unit);

		for( int useCharaIndex = othersStartIndex; useCharaIndex < useCharaIds.Length; useCharaIndex++ )
		{
			// まず色が被っているユニットを除外する
			for( int i = uniqueList.Count-1; i >= 0; i-- )
			{
				// uniqueリストから除外されていたらフォールバック候補からも除外される
				if( fallbackList.Contains( uniqueList[i] ) )
				{
					// Every unit still in uniqueList is taken out of fallbackList, so the two
					// pools never offer the same unit.
					fallbackList.Remove( uniqueList[i] );
				}
				for( int j = 0; j < useCharaIndex; j++ )
				{
					// Slots below useCharaIndex are already filled (leader, sub, then earlier
					// draws), so each candidate is checked against all of their colours.
					UnitInfo chara = chara_db.GetUnitData( useCharaIds[j] );
					if( uniqueList[i].UnitPanelColorType == chara.UnitPanelColorType ) {
						// Walking from the end lets RemoveAt shift only entries already visited;
						// the break leaves the inner loop so the removed index is not read again.
						uniqueList.RemoveAt( i );
						break;	// This loop.
					}
				}
			}
			
			// キャラクター配信とチャレンジは色の制限が厳しいので
			// 条件を満たさなくなるリストが出てしまうので
			// 配置可能なリストから生成する
			for( int i = fallbackList.Count-1; i >= 0; i-- )
			{
				for( int j = 0; j < useCharaIndex; j++ )
				{
					UnitInfo chara = chara_db.GetUnitData( useCharaIds[j] );
					if( fallbackList[i].UnitPanelColorType == chara.UnitPanelColorType ) {
						fallbackList.RemoveAt( i );
						break;	// This loop.
					}
				}
			}
			
			// 候補群からランダムで抽選
			if (uniqueList.Count > 0) {
				// With int arguments Random.Range excludes the upper bound, so roulette is
				// 0..Count-1; the drawn unit is removed so it cannot fill a later slot.
				int roulette = UnityEngine.Random.Range (0, uniqueList.Count);
				useCharaIds [useCharaIndex] = uniqueList [roulette].UnitId;
				uniqueList.RemoveAt (roulette);
			} else if (fallbackList.Count > 0) {
				int roulette = UnityEngine.Random.Range (0, fallbackList.Count);
				useCharaIds [useCharaIndex] = fallbackList [roulette].UnitId;
				fallbackList.RemoveAt (roulette);

			} else {
				// 配置可能なキャラを抽選結果を挿入できなかった時の保険
				if( enemyA != null && !fallbackList.Contains( enemyA ) ) 
				{
					// With both pools empty the enemy's own units are placed; enemyA takes this
					// slot.
					useCharaIds[useCharaIndex] = enemyA.UnitId;
				}
				if( enemyB != null && !fallbackList.Contains( enemyB ) && useCharaIndex < useCharaIds.Length-1 ) 
				{
					// enemyB takes the following slot, and the loop's own increment then moves
					// past it; the bound check keeps the index inside the six slots.
					useCharaIndex++;
					useCharaIds[useCharaIndex] = enemyB.UnitId;
				}
			}
		}
	}

	/// <summary>
	/// Read by PopulateOtherCharas to exclude the enemy's units.
	/// </summary>
	public ulong EnemyID { get; private set; }
	public void SetEnemyID( ulong id ) { EnemyID = id; }
	public int EnemyLevel { get; private set; }
	public void SetEnemyLevel( int level ) { EnemyLevel = level; }
	
	// トーナメント用にスコアを算出する
	// クライアントだと改ざんされた時にスコア送信してしまうのでサーバー側での実装を検討してほしい
	public ulong CalculateCharaAtkPower( bool withMansionBuff, ulong c1 = 0, ulong c2 = 0 )
	{
		// Example: leader ATK 1000 × 1.5 = 1500 and sub ATK 800 × 1.0 = 800 sum to 2300, halved to
		// 1150, plus BaseDamageAdd, then scaled by fScoreBoost when BoostItem1 is on and by the
		// mansion percentage. Each float-to-ulong cast truncates.
		ulong ret = 0;
		ScoreConfig scoreConfig = ResourceManager.BattleDatabase.GetScoreConfig();

		UnitInfo c1Unit;
		UnitInfo c2Unit;
		
		CharacterDatabase chara_db = ResourceManager.CharacterDatabase;
		// 0 means use the current slot, so a unit id of 0 cannot be passed explicitly.
		c1Unit = chara_db.GetUnitData( c1 == 0 ? useCharaIds [0] : c1 );
		c2Unit = chara_db.GetUnitData( c2 == 0 ? useCharaIds [1] : c2 );
		
		ret = ( ulong )((float)c1Unit.AttackPower * scoreConfig.fLeaderCharaMultiplier);
		ret += ( ulong )((float)c2Unit.AttackPower * scoreConfig.fSubCharaMultiplier);
		ret /= 2;	// 操作パーティーのATKを全部足して半分にするなんでだろと思ったけどバランス調整とのこと
		
		// ここからバフチケ
		ret += scoreConfig.BaseDamageAdd;
		GlobalSettings g_settings = ResourceManager.GlobalDatabase.GetGlobalSettings();
		// Boost state is read from ResourceManager.PlayerData rather than from this instance.
		PlayerData playerData = ResourceManager.PlayerData;
		if ( playerData.BoostItem1 )
		{
			// fScoreBoost scales the whole subtotal, BaseDamageAdd included.
			ret = ( ulong )( ret * g_settings.fScoreBoost );
		}
		//BoostItem2 は現状ダメージとは関係がないので計算上、無視
		//BoostItem3 も現状ダメージとは関係がないので計算上、無視
		//BoostItem4 も現状ダメージとは関係がないので計算上、無視

		// ここからマンションのバフ 判定はmain側で行う
		if (withMansionBuff) {
			int mansion_level = AppClient.GetMansionLevel();
			MansionExp exp = ResourceManager.MansionDatabase.GetMansionExpDataByLevel(mansion_level);
			if (exp != null) {
				float pc = 100.0f + exp.PowerBonus;
				// Example: PowerBonus 15 gives pc 115, so ret is multiplied by 1.15; a level with
				// no MansionExp entry leaves ret unchanged.
				ret = (ulong)((float)ret * (pc / 100.0f));
			}
		}

		return ret;
	}

	// マンションバフ何％だっけ？ 
	public int GetMansionBuffPercent() {
		int mansion_level = AppClient.GetMansionLevel();
		MansionExp mansion_exp = ResourceManager.MansionDatabase.GetMansionExpDataByLevel(mansion_level);
		if (mansion_exp != null) {
			// Same lookup as the mansion step of CalculateCharaAtkPower; 0 when the level has no
			// entry.
			return mansion_exp.PowerBonus;
		}
		return 0;
	}

	public int BoostStat1 { get; private set; } // BoostItem1 基礎ステ(稼働なし)
	public int BoostStat2 { get; private set; } // BoostItem2 ダメージ上昇
	public int BoostStat3 { get; private set; } // BoostItem3 BestFandX10%増
	public int BoostStat4 { get; private set; } // BoostItem4 パック購入ボタン枠拡張
	
	public void SetBoost( int[] boost )
	{
		// Expects at least four entries in item order 1–4; a shorter array throws
		// IndexOutOfRangeException.
		BoostStat1 = boost[0];
		BoostStat2 = boost[1];
		BoostStat3 = boost[2];
		BoostStat4 = boost[3];
	}
	
	/// <summary>
	/// An item is on when its stat is positive. Of the four, only BoostItem1 is read by
	/// CalculateCharaAtkPower.
	/// </summary>
	public bool BoostItem1 { get { return BoostStat1 > 0; } }
	public bool BoostItem2 { get { return BoostStat2 > 0; } }
	public bool BoostItem3 { get { return BoostStat3 > 0; } }
	public bool BoostItem4 { get { return BoostStat4 > 0; } }
	
	//
	// ベーネの持っているデータに対する関数
	//

	/// <summary>
	/// メインキャラのユニットデータを返します
	/// </summary>
	public UnitInfo GetMainCharaInfo()
	{
		// Returns null until master data is loaded; after that GetUnitData decides the result for
		// the leader id.
		if( !ResourceManager.IsMasterDataReady ) { return null; }
		return ResourceManager.CharacterDatabase.GetUnitData( LeaderCharaID );
	}

	/// <summary>
	/// サブキャラのユニットデータを返します
	/// </summary>
	public UnitInfo GetSubCharaInfo()
	{
		if( !ResourceManager.IsMasterDataReady ) { return null; }
		return ResourceManager.CharacterDatabase.GetUnitData( SubCharaID );
	}
}
