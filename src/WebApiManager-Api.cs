/*
 * Declares each server request of WebApiManager as a serializable class derived from
 * ApiBase<TResponse>, next to a static method that fills it and hands it to start, often with a
 * callback that copies answer fields into the manager's static state. SetResponse parses the
 * answer into ResponseData, which the callbacks and callers read. Some state is shared:
 * PresentBoxCount is set by ApiDate and ApiBoxList and lowered by ApiBoxGet, ChallengeClearCount
 * is set by ApiDate and ApiChallengeList and lowered by ApiChallengeGet, and puzzleResultResponse
 * is cleared by ApiPuzzleStart.Post and filled by ApiPuzzleResult.
 */
using System;
using UnityEngine;

public partial class WebApiManager
{
	#region request base

	/// <summary>
	/// A request: its public fields are the body, its class name without "Api" the path.
	/// </summary>
	public class ApiBase
	{
		/// <summary>
		/// These are properties, and JsonUtility serializes only fields, so JsonUtility never
		/// writes or reads any of these three.
		/// </summary>
		public bool IsDone { get; set; }
		public WebApiStatus StatusCode { get; set; }
		public int ErrorCode { get; set; }

		/// <summary>
		/// The base ignores the answer; every request here derives from ApiBase&lt;TResponse&gt;,
		/// which overrides this to parse it.
		/// </summary>
		public virtual void SetResponse( string json ) { }
	}

	public class ApiBase<TResponse> : ApiBase
	{
		public TResponse ResponseData { get; private set; }

		/// <summary>
		/// FromJson builds a new TResponse and fills the public fields whose names match the JSON
		/// keys; a missing key leaves its field at the default, so an answer without u_box leaves
		/// u_box null, which is why several callbacks below guard arrays with ??.
		/// </summary>
		public override void SetResponse( string json ) { ResponseData = JsonUtility.FromJson<TResponse>( json ); }
	}

	/// <summary>
	/// Response type for requests whose answer is not read; FromJson still creates an instance of
	/// it.
	/// </summary>
	[Serializable] public class Empty { }

	#endregion

	#region start / login

	[Serializable]
	public class ApiStart : ApiBase<Empty>
	{
		/// <summary>
		/// Taken from Application.version when the request object is constructed.
		/// </summary>
		public string app_version = Application.version;
	}

	/// <summary>
	/// Returned as ApiBase, so callers can watch IsDone and StatusCode but get no typed answer.
	/// </summary>
	public static ApiBase StartApiStart()
	{
		return start( new ApiStart() );
	}

	[Serializable]
	public class ApiAuth : ApiBase<ApiAuth.Response>
	{
		public string uuid;

		[Serializable]
		public class Response
		{
			public long public_id;
		}
	}

	public static ApiBase StartApiAuth()
	{
		// Cleared first, so it stays false unless the callback runs.
		IsAuthorized = false;
		return start( new ApiAuth { uuid = AppClient.AppOptions.Uuid }, api =>
		{
			IsAuthorized = true;
			PublicId = api.ResponseData.public_id;
			// The public id from the answer is kept both on the manager and in AppOptions.
			AppClient.AppOptions.PublicId = PublicId;
		} );
	}

	[Serializable]
	public class ApiTransferConfirm : ApiBase<Empty>
	{
		public long public_id;
		public string transfer_code;
	}

	public static ApiBase StartApiTransferConfirm( long public_id, string transfer_code )
	{
		return start( new ApiTransferConfirm { public_id = public_id, transfer_code = transfer_code } );
	}

	// The account moves to this device under the uuid the server gives.
	[Serializable]
	public class ApiTransferExecute : ApiBase<ApiTransferExecute.Response>
	{
		public long public_id;
		public string transfer_code;

		[Serializable]
		public class Response
		{
			public string uuid;
		}
	}

	public static ApiBase StartApiTransferExecute( long public_id, string transfer_code )
	{
		return start( new ApiTransferExecute { public_id = public_id, transfer_code = transfer_code }, api =>
		{
			// The uuid from the answer replaces AppOptions.Uuid, the value StartApiAuth sends,
			// before Save is called.
			AppClient.AppOptions.Uuid = api.ResponseData.uuid;
			AppClient.AppOptions.Save();
		} );
	}

	[Serializable]
	public class ApiDate : ApiBase<ApiDate.Response>
	{
		[Serializable]
		public class Response
		{
			public int present_box_count;
			public int challenge_clear_count;
			public int bene_count;
			public U_LoginBonus[] u_login_bonus;
			public M_LoginBonus[] m_login_bonus;
			public U_VisitPlayer u_visit_player;
			public bool shop_open_flag;
		}
	}

	public static ApiBase StartApiDate()
	{
		// All of the manager's home counters and login bonus data below are overwritten together
		// from this one answer.
		return start( new ApiDate(), api =>
		{
			var res = api.ResponseData;
			PresentBoxCount = res.present_box_count;
			ChallengeClearCount = res.challenge_clear_count;
			BeneCount = res.bene_count;
			// A missing array becomes an empty one, so LoginBonusCount is 0 then; with three
			// entries it is 3.
			LoginBonusState = res.u_login_bonus ?? new U_LoginBonus[ 0 ];
			LoginBonusCount = LoginBonusState.Length;
			loginBonusTable = res.m_login_bonus ?? new M_LoginBonus[ 0 ];
			// Kept as GuestPlayer, which StartApiVisitEvent reads for visit_public_id.
			GuestPlayer = res.u_visit_player;
			IsShopOpen = res.shop_open_flag;
		} );
	}

	[Serializable]
	public class ApiInterval : ApiBase<ApiInterval.Response>
	{
		[Serializable]
		public class Response
		{
			public M_Banner[] m_banner;
		}
	}

	/// <summary>
	/// Returns the typed request so callers can reach m_banner through its ResponseData.
	/// </summary>
	public static ApiInterval StartApiInterval()
	{
		return start( new ApiInterval() );
	}

	#endregion

	#region master / player

	[Serializable]
	public class ApiMaster : ApiBase<ApiMaster.Response>
	{
		[Serializable]
		public class Response
		{
			public string asset_bundle_version;
			public string base_url_assetbundle;

			// キャラ
			public UnitInfo[] m_unit;
			public CharacterName[] m_chara_name;
			public CharacterAttr[] m_chara_attr;
			public CharacterExp[] m_chara_exp;
			public SkillSet[] m_skill_set;
			public LeaderSkillSet[] m_leader_skill_set;
			public SkillExpTable[] m_skill_exp;
			public PieceTypeData[] m_piece_type;
			public EnemyData[] m_enemy;
			public CharacterDatabase.EnemyHP[] m_enemy_hp;

			// 形状・バトル
			public Shape[] m_shape;
			public ScoreConfig m_score_config;
			public M_ScoreMatchBonus m_score_match_bonus;
			public M_ScoreSameSizeBonus m_score_samesize_bonus;
			public M_ScoreSizeBonus m_score_size_bonus;
			public M_CoinChain m_coin_chain;
			public M_CoinShapeBonus m_coin_shape_bonus;
			public M_ComboBonus m_combo_bonus;
			public M_OverKillTime m_over_kill_time;

			// カード・ミッション
			public StoryCardInfo[] m_story_card;
			public MissionInfo[] m_mission;

			// アイテム・商品・報酬
			public ItemInfo[] m_item;
			public M_GashaTicket[] m_gasha_ticket;
			public M_Product[] m_product;
			public RewardInfo[] m_reward;
			public RewardInfo[] m_reward_management;

			// 屋敷・全体設定
			public MansionExp[] m_mansion_level;
			public GlobalSettings m_global_setting;
		}
	}

	/// <summary>
	/// Typed return, so callers read the master tables through ResponseData; no callback stores
	/// them here.
	/// </summary>
	public static ApiMaster StartApiMaster()
	{
		return start( new ApiMaster() );
	}

	[Serializable]
	public class ApiPlayer : ApiBase<ApiPlayer.Response>
	{
		[Serializable]
		public class Response
		{
			public U_Player u_player;
			public U_UnitSet u_unit_set;
			public U_UnitFavorite u_unit_favorite;
			public U_Unit[] u_unit;
			public U_Item[] u_item;
			public U_GashaTicket[] u_gasha_ticket;
			public U_Room[] u_room;
			public U_CharaItem[] u_chara_item;
			public U_StoryCard[] u_story_card;
			public U_StoryCardSet u_story_card_set;
		}
	}

	/// <summary>
	/// Typed return, so callers read the player's rows through ResponseData.
	/// </summary>
	public static ApiPlayer StartApiPlayer()
	{
		return start( new ApiPlayer() );
	}

	[Serializable]
	public class ApiPlayerBirthday : ApiBase<Empty>
	{
		public string birthday;
	}

	public static ApiBase StartApiPlayerBirthday( string birthday )
	{
		return start( new ApiPlayerBirthday { birthday = birthday } );
	}

	[Serializable]
	public class ApiTutorialGashaDecide : ApiBase<Empty> { }

	public static ApiBase StartApiTutorialGashaDecide()
	{
		return start( new ApiTutorialGashaDecide() );
	}

	[Serializable]
	public class ApiTutorialSpot : ApiBase<Empty>
	{
		public uint flags;
	}

	/// <summary>
	/// The request from start is dropped, so the caller cannot watch its result.
	/// </summary>
	public static void StartApiTutorialSpot( uint flags )
	{
		start( new ApiTutorialSpot { flags = flags } );
	}

	#endregion

	#region units / rooms

	[Serializable]
	public class ApiUnitSet : ApiBase<Empty>
	{
		public ulong leader_unit_id;
		public ulong sub_unit_id;
	}

	public static ApiBase StartApiUnitSet( ulong leader_id, ulong sub_id )
	{
		return start( new ApiUnitSet { leader_unit_id = leader_id, sub_unit_id = sub_id } );
	}

	[Serializable]
	public class ApiUnitFavorite : ApiBase<Empty>
	{
		public ulong unit_id;
	}

	public static ApiBase StartApiUnitFavorite( ulong unit_id )
	{
		return start( new ApiUnitFavorite { unit_id = unit_id } );
	}

	[Serializable]
	public class ApiUnitLevelTicket : ApiBase<ApiUnitLevelTicket.Response>
	{
		public ulong unit_id;
		public int num;

		[Serializable] public class Response { }
	}

	public static ApiUnitLevelTicket StartApiUnitLevelTicket( ulong unit_id, int num )
	{
		return start( new ApiUnitLevelTicket { unit_id = unit_id, num = num } );
	}

	[Serializable]
	public class ApiUnitSkillTicket : ApiBase<ApiUnitSkillTicket.Response>
	{
		public ulong unit_id;
		public int num;

		[Serializable] public class Response { }
	}

	public static ApiUnitSkillTicket StartApiUnitSkillTicket( ulong unit_id, int num )
	{
		return start( new ApiUnitSkillTicket { unit_id = unit_id, num = num } );
	}

	[Serializable]
	public class ApiRoomUnit : ApiBase<Empty>
	{
		public CharacterRoom[] rooms;
	}

	public static ApiBase StartApiRoomUnit( CharacterRoom[] rooms )
	{
		return start( new ApiRoomUnit { rooms = rooms } );
	}

	[Serializable]
	public class ApiRoomItem : ApiBase<Empty>
	{
		public ulong owner_id;
		public int[] items;
	}

	public static ApiBase StartApiRoomItem( ulong owner_id, int[] items )
	{
		return start( new ApiRoomItem { owner_id = owner_id, items = items } );
	}

	[Serializable]
	public class ApiRoomRelease : ApiBase<Empty>
	{
		public int room_id;
	}

	public static ApiBase StartApiRoomRelease( int room_id )
	{
		return start( new ApiRoomRelease { room_id = room_id } );
	}

	[Serializable]
	public class ApiBondsEvent : ApiBase<ApiBondsEvent.Response>
	{
		public int room_id;

		[Serializable]
		public class Response
		{
			public int mansion_exp;
			public int coin;
		}
	}

	/// <summary>
	/// Typed return, so callers can read mansion_exp and coin from the answer.
	/// </summary>
	public static ApiBondsEvent StartApiBondsEvent( int room_id )
	{
		return start( new ApiBondsEvent { room_id = room_id } );
	}

	[Serializable]
	public class ApiItemPurchase : ApiBase<ApiItemPurchase.Response>
	{
		public int[] items;

		[Serializable] public class Response { }
	}

	public static ApiItemPurchase StartApiItemPurchase( int[] items )
	{
		return start( new ApiItemPurchase { items = items } );
	}

	#endregion

	#region puzzle

	[Serializable]
	public class ApiPuzzleStart : ApiBase<ApiPuzzleStart.Response>
	{
		public ulong enemy_id;
		public int boost_type_1;
		public int boost_type_2;
		public int boost_type_3;
		public int boost_type_4;
		public int story_card_id;
		public int mission_id;
		public ulong[] unit_id_list;

		[Serializable] public class Response { }

		/// <summary>
		/// The caller gets this request from CreateApiPuzzleStart, sets enemy, boost, card, mission
		/// and unit fields, then calls Post to send it.
		/// </summary>
		public void Post()
		{
			// A new battle: the result of the last one no longer applies.
			puzzleResultResponse = null;
			// start's return value is not kept; the caller already holds this object.
			start( this );
		}
	}

	public static ApiPuzzleStart CreateApiPuzzleStart()
	{
		// Only builds the request; nothing is sent until Post.
		return new ApiPuzzleStart();
	}

	[Serializable]
	public class ApiPuzzleResult : ApiBase<ApiPuzzleResult.Response>
	{
		public ulong score;
		public bool victory_flag;
		public bool retire_flag;
		public int max_combo;
		public int skill_use_count;
		public int fever_count;
		public int rush_coin;
		public ulong[] unit_id_list;
		public int[] pop_count_list;

		[Serializable]
		public class Response
		{
			public U_StoryCardSet u_story_card_set;
		}
	}

	// The answer carries the rewards of the battle.
	public static ApiPuzzleResult StartApiPuzzleResult( BattleResultData result )
	{
		var api = new ApiPuzzleResult
		{
			score = result.Score,
			victory_flag = result.IsVictory,
			retire_flag = result.IsRetire,
			max_combo = result.MaxCombo,
			skill_use_count = result.SkillUseCount,
			fever_count = result.FeverCount,
			rush_coin = result.RushCoin,
			unit_id_list = result.CharaIds,
			pop_count_list = result.CharaPopList,
		};
		// The answer is kept in puzzleResultResponse until the next ApiPuzzleStart.Post clears it.
		return start( api, a => { puzzleResultResponse = a.ResponseData; } );
	}

	#endregion

	#region present box

	[Serializable]
	public class ApiBoxList : ApiBase<ApiBoxList.Response>
	{
		[Serializable]
		public class Response
		{
			public U_Box[] u_box;
		}
	}

	public static ApiBoxList StartApiBoxList()
	{
		// Replaces the count ApiDate set with the length of the full list; a missing u_box counts
		// as 0, and 4 boxes give 4.
		return start( new ApiBoxList(), api => { PresentBoxCount = api.ResponseData.u_box?.Length ?? 0; } );
	}

	[Serializable]
	public class ApiBoxHistory : ApiBase<ApiBoxHistory.Response>
	{
		[Serializable]
		public class Response
		{
			public U_Box[] u_box_history;
		}
	}

	public static ApiBoxHistory StartApiBoxHistory()
	{
		return start( new ApiBoxHistory() );
	}

	[Serializable]
	public class ApiBoxGet : ApiBase<ApiBoxGet.Response>
	{
		public ulong[] box_ids;

		[Serializable]
		public class Response
		{
			public ulong[] get_box_no_list;
		}
	}

	public static ApiBoxGet StartApiBoxGet( ulong[] box_ids )
	{
		return start( new ApiBoxGet { box_ids = box_ids }, api =>
		{
			// Lowers the count by the boxes the answer reports received, not below 0: 5 less 2
			// gives 3, and 1 less 3 gives 0.
			PresentBoxCount = Math.Max( 0, PresentBoxCount - ( api.ResponseData.get_box_no_list?.Length ?? 0 ) );
		} );
	}

	#endregion

	#region challenge / gacha

	[Serializable]
	public class ApiChallengeList : ApiBase<ApiChallengeList.Response>
	{
		[Serializable]
		public class Response
		{
			public M_Challenge[] m_challenge;
			public M_ChallengeEvent[] m_challenge_event;
		}
	}

	public static ApiChallengeList StartApiChallengeList()
	{
		// Recomputes ChallengeClearCount from scratch, replacing the value ApiDate or earlier
		// collects left.
		return start( new ApiChallengeList(), api =>
		{
			var res = api.ResponseData;
			// Counts entries cleared but not yet collected (clear_flag set, get_flag not) in both
			// lists, a missing list adding 0: two such regular challenges and one event give 3.
			ChallengeClearCount = ( res.m_challenge == null ? 0 : Array.FindAll( res.m_challenge, c => c.clear_flag && !c.get_flag ).Length )
				+ ( res.m_challenge_event == null ? 0 : Array.FindAll( res.m_challenge_event, c => c.clear_flag && !c.get_flag ).Length );
		} );
	}

	[Serializable]
	public class ApiChallengeGet : ApiBase<ApiChallengeGet.Response>
	{
		public int challenge_id;
		public bool event_flag;

		[Serializable] public class Response { }
	}

	public static ApiChallengeGet StartApiChallengeGet( ChallengeInfo info )
	{
		// event_flag is true only for the Event category.
		return start( new ApiChallengeGet { challenge_id = info.Id, event_flag = info.Category == ChallengeCategory.Event }, api =>
		{
			// Each collected challenge lowers the count by one, stopping at 0.
			ChallengeClearCount = Math.Max( 0, ChallengeClearCount - 1 );
		} );
	}

	[Serializable]
	public class ApiGashaList : ApiBase<ApiGashaList.Response>
	{
		[Serializable]
		public class Response
		{
			public M_Gasha[] m_gasha;
			public M_GashaCategory[] m_gasha_category;
			public M_GashaLottery[] m_gasha_lottery;
			public M_GashaBox[] m_gasha_box;
			public U_Gasha[] u_gasha;
			public U_GashaBox[] u_gasha_box;
		}
	}

	public static ApiGashaList StartApiGashaList()
	{
		return start( new ApiGashaList() );
	}

	[Serializable]
	public class ApiTutorialGashaList : ApiBase<ApiTutorialGashaList.Response>
	{
		[Serializable]
		public class Response
		{
			public M_Gasha[] m_gasha;
			public M_GashaBox[] m_gasha_box;
		}
	}

	public static ApiTutorialGashaList StartApiTutorialGashaList()
	{
		return start( new ApiTutorialGashaList() );
	}

	// gasha_kind is a GachaKind; the answer carries the player's rows after the draw.
	[Serializable]
	public class ApiGasha : ApiBase<ApiGasha.Response>
	{
		public int gasha_id;
		public int gasha_kind;
		public int ticket_id;

		[Serializable]
		public class Response
		{
			public UnitGetInfo[] unit_get_info;
			public U_Gasha[] u_gasha;
			public U_GashaBox[] u_gasha_box;
		}
	}

	public static ApiGasha StartApiGasha( int gasha_id, int gasha_kind, int ticket_id )
	{
		return start( new ApiGasha { gasha_id = gasha_id, gasha_kind = gasha_kind, ticket_id = ticket_id } );
	}

	#endregion

	#region shop

	[Serializable]
	public class ApiShopCheck : ApiBase<ApiShopCheck.Response>
	{
		public string product_key;

		[Serializable]
		public class Response
		{
			public string token;
		}
	}

	public static ApiShopCheck StartApiShopCheck( string product_key )
	{
		// Typed return, so the caller can read the token from the answer.
		return start( new ApiShopCheck { product_key = product_key } );
	}

	[Serializable]
	public class ApiShopVerify : ApiBase<Empty>
	{
		public string product_key;
		public PurchasingManager.Receipt receipt;
	}

	public static ApiBase StartApiShopVerify( string product_key, PurchasingManager.Receipt receipt )
	{
		return start( new ApiShopVerify { product_key = product_key, receipt = receipt }, api =>
		{
			// Verified is called only when a receipt was passed.
			if ( receipt != null ) { PurchasingManager.Verified( receipt ); }
		} );
	}

	#endregion

	#region friend

	[Serializable]
	public class ApiFriendFollowIds : ApiBase<ApiFriendFollowIds.Response>
	{
		[Serializable]
		public class Response
		{
			public int follow_count;
			public long[] follow_ids;
		}
	}

	public static ApiFriendFollowIds StartApiFriendFollowIds()
	{
		return start( new ApiFriendFollowIds() );
	}

	[Serializable]
	public class ApiFriendFollowList : ApiBase<ApiFriendFollowList.Response>
	{
		public long[] follow_ids;

		[Serializable]
		public class Response
		{
			public VisitPlayer[] u_follow;
		}
	}

	public static ApiFriendFollowList StartApiFriendFollowList( long[] follow_ids )
	{
		return start( new ApiFriendFollowList { follow_ids = follow_ids } );
	}

	[Serializable]
	public class ApiFriendFollowerIds : ApiBase<ApiFriendFollowerIds.Response>
	{
		[Serializable]
		public class Response
		{
			public int follower_count;
			public long[] follower_ids;
		}
	}

	public static ApiFriendFollowerIds StartApiFriendFollowerIds()
	{
		// The last answer is kept until the next day allows a new one.
		if ( friendFollowerIds != null && friendFollowerIds.StatusCode == WebApiStatus.OK && !EnableUpdateFriendFollowerIds ) { return friendFollowerIds; }
		EnableUpdateFriendFollowerIds = false;
		// The new request replaces the cache as soon as it is started.
		friendFollowerIds = start( new ApiFriendFollowerIds() );
		return friendFollowerIds;
	}

	[Serializable]
	public class ApiFriendFollowerList : ApiBase<ApiFriendFollowerList.Response>
	{
		public long[] follower_ids;

		[Serializable]
		public class Response
		{
			public VisitPlayer[] u_follower;
		}
	}

	public static ApiFriendFollowerList StartApiFriendFollowerList( long[] follower_ids )
	{
		return start( new ApiFriendFollowerList { follower_ids = follower_ids } );
	}

	[Serializable]
	public class ApiFriendSearch : ApiBase<ApiFriendSearch.Response>
	{
		public long public_id;

		[Serializable]
		public class Response
		{
			public VisitPlayer search_player;
		}
	}

	public static ApiFriendSearch StartApiFriendSearch( long public_id )
	{
		return start( new ApiFriendSearch { public_id = public_id } );
	}

	[Serializable]
	public class ApiFriendRoom : ApiBase<ApiFriendRoom.Response>
	{
		public long public_id;

		[Serializable]
		public class Response
		{
			public VisitPlayerRoom player_room;
		}
	}

	public static ApiFriendRoom StartApiFriendRoom( long public_id )
	{
		return start( new ApiFriendRoom { public_id = public_id } );
	}

	[Serializable]
	public class ApiFriendFollow : ApiBase<Empty>
	{
		public long public_id;
	}

	public static ApiBase StartApiFriendFollow( long public_id )
	{
		return start( new ApiFriendFollow { public_id = public_id } );
	}

	[Serializable]
	public class ApiFriendUnfollow : ApiBase<Empty>
	{
		public long public_id;
	}

	public static ApiBase StartApiFriendUnfollow( long public_id )
	{
		return start( new ApiFriendUnfollow { public_id = public_id } );
	}

	[Serializable]
	public class ApiFriendBene : ApiBase<Empty>
	{
		public long public_id;
	}

	public static ApiBase StartApiFriendBene( long public_id )
	{
		return start( new ApiFriendBene { public_id = public_id } );
	}

	[Serializable]
	public class ApiVisitEvent : ApiBase<ApiVisitEvent.Response>
	{
		public long visit_public_id;

		[Serializable]
		public class Response
		{
			public VisitPlayer visit_player;
			public VisitPlayerRoom visit_player_room;
			public int reward_management_id;
		}
	}

	public static ApiVisitEvent StartApiVisitEvent()
	{
		// GuestPlayer is set from the ApiDate answer, so StartApiDate must have filled it before
		// this runs.
		return start( new ApiVisitEvent { visit_public_id = GuestPlayer.visit_public_id } );
	}

	#endregion

	#region web view

	public enum TwitterLink
	{
		Login,
		Del,
		Transfer,
	}

	// The header fields the web view sends to the server's page, as name/value pairs.
	[Serializable]
	public class WebViewTwitter : ApiBase<WebViewTwitter.Response>
	{
		public TwitterLink link;

		[Serializable]
		public class Response
		{
			public string[] header_fields;
		}

		/// <summary>
		/// Reads ResponseData, which stays null until SetResponse has parsed the answer.
		/// </summary>
		public string[] GetHeaderFields() { return ResponseData.header_fields; }
	}

	public static WebViewTwitter StartWebViewTwitter( TwitterLink link )
	{
		// Typed return, so the caller can read the header fields through GetHeaderFields.
		return start( new WebViewTwitter { link = link } );
	}

	#endregion
}
