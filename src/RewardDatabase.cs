/*
 * Keeps two reward tables, filled from JSON text or the server master response: rewardTable is
 * searched by reward id and rewardTable2 by management id. GetRewardName turns a reward type and
 * misc id into display text, using common text keys for currencies and tickets and unit, item or
 * ticket names for the id-based types. RewardInfo.Name calls back into GetRewardName through
 * ResourceManager. The single-entry lookups return null when no entry matches.
 */
using System;
using UnityEngine;
using static WebApiManager;

public class RewardDatabase
{
	[System.Serializable]
	public class reward
	{
		public RewardInfo[] info;
	}
	reward rewardTable;
	reward rewardTable2;

	public void SetupReward(string json)
	{
		rewardTable = JsonUtility.FromJson<reward>("{ \"info\": " + json + "}");
		// The JSON path parses the same text into both tables, so both hold the same entries; the
		// response path fills them from m_reward and m_reward_management separately.
		rewardTable2 = JsonUtility.FromJson<reward>("{ \"info\": " + json + "}");
		setupReward();
	}

	public bool SetupReward(ApiMaster.Response response) {
		// Success depends on m_reward alone; m_reward_management is stored as received.
		if (response.m_reward != null && response.m_reward.Length > 0) {
			rewardTable = new reward();
			rewardTable.info = response.m_reward;
			
			rewardTable2 = new reward();
			rewardTable2.info = response.m_reward_management;

			setupReward();
			return true;
		}
		return false;
	}

	void setupReward()
	{
	}

	// 報酬一覧を取得する
	public RewardInfo[] GetRewards() {
		return rewardTable.info;
	}
	// 指定報酬を取得する
	public RewardInfo GetReward(int reward_id )
	{
		return Array.Find( rewardTable.info, (c) => c.Id == reward_id );
	}

	// 名称を返す
	public string GetRewardName( RewardTypeId type, ulong misc_id )
	{
		TextDatabase textDatabase = ResourceManager.TextDatabase;
		switch( type ) {
		case RewardTypeId.Coin:   return textDatabase.GetCommonText( "RewardCoin" );
		case RewardTypeId.Dia:    return textDatabase.GetCommonText( "RewardDiamond" );
		case RewardTypeId.Stamina:return textDatabase.GetCommonText( "RewardStamina" );
		case RewardTypeId.Point:  return textDatabase.GetCommonText( "RewardPoint" );
		case RewardTypeId.GoldTicket:    return textDatabase.GetCommonText( "RewardGoldTicket" );
		case RewardTypeId.SilverTicket:    return textDatabase.GetCommonText( "RewardSilverTicket" );
		case RewardTypeId.SkillTicket:    return textDatabase.GetCommonText( "RewardSkillTicket" );
		case RewardTypeId.LevelTicket:    return textDatabase.GetCommonText( "RewardLevelTicket" );
		case RewardTypeId.BondsTicket:    return textDatabase.GetCommonText( "RewardBondsTicket" );
		case RewardTypeId.BoostTicket1:    return textDatabase.GetCommonText( "RewardBoostTicket1" );
		case RewardTypeId.BoostTicket2:    return textDatabase.GetCommonText( "RewardBoostTicket2" );
		case RewardTypeId.BoostTicket3:    return textDatabase.GetCommonText( "RewardBoostTicket3" );
		case RewardTypeId.BoostTicket4:    return textDatabase.GetCommonText( "RewardBoostTicket4" );
		case RewardTypeId.Unit:   
		{ 
			UnitInfo unit = ResourceManager.CharacterDatabase.GetUnitData( misc_id );
			// Unknown ids fall back to the raw id printed as a whole number, e.g. 10012 becomes
			// "10012".
			return unit != null ? unit.CharacterName : misc_id.ToString("0");
		}
		case RewardTypeId.Item:     
		{ 
			// The ulong misc id is cast to int for the item and ticket lookups.
			ItemInfo info = ResourceManager.ItemDatabase.GetInfo( (int)misc_id );
			return info != null ? info.Name : misc_id.ToString("0");
		}
		case RewardTypeId.GachaTicket: 
		{ 
			TicketInfo ticket = ResourceManager.ItemDatabase.GetTicket( (int)misc_id );
			return ticket != null ? ticket.Name : misc_id.ToString("0");
		}
		}
		// Types with no case above show their enum name.
		return type.ToString();
	}
	// 管理用報酬一覧を取得する
	public RewardInfo[] GetManagementRewards()
	{
		return rewardTable2.info;
	}
	// 指定の管理用報酬を取得する
	public RewardInfo GetManagementReward( int reward_management_id )
	{
		return Array.Find( rewardTable2.info, (c) => c.ManagementId == reward_management_id );
	}
}

[System.Serializable]
public class RewardInfo
{
	public int			RewardId;			// API Reward.reward_id		報酬を一意に決めるIDです。
	public int			RewardManagementId;	// API Reward.reward_management_id 報酬グループを1つにまとめるIDです。
	public RewardTypeId	RewardType;			// API Reward.reward_type	報酬種別を表すIDです。
	public int			Num;				// API Reward.num			報酬数です。
	public ulong		MiscId;				// API Reward.misc_id		報酬種別により特定されるIDに変換して使います。
	public RewardTo		SendTo;				// api Reward.addressed_to	報酬が誰向けであるかを表すIDです
	public string		Description;		// API Reward.description	運営向けの報酬の説明を記載します。

	/// <summary>
	/// Short names for the serialized fields; RewardDatabase's lookups use Id and ManagementId.
	/// </summary>
	public int Id { get { return RewardId; } }
	public int ManagementId { get { return RewardManagementId; } }
	public RewardTypeId Type { get { return RewardType; } }
	public string Desc { get { return Description; } }
	/// <summary>
	/// Recomputed on every read through RewardDatabase.GetRewardName, so it follows the current
	/// TextDatabase.
	/// </summary>
	public string Name { get { return ResourceManager.RewardDatabase.GetRewardName( Type, MiscId ); } }
}
