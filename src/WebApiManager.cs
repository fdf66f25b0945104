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

public partial class WebApiManager : EngineSingleton<WebApiManager>
{
	public static WebApiManager.ApiBase StartApiRoomItem(ulong owner_id, int[] items) { throw new System.NotImplementedException(); }
	public static string BaseURL { get; set; }
	public static int BeneCount { get; set; }
	public static int ChallengeClearCount { get; set; }
	public static bool EnableUpdateFriendFollowerIds { get; set; }
	public static WebApiManager.U_VisitPlayer GuestPlayer { get; set; }
	public static bool IsAuthorized { get; set; }
	public static bool IsDateChanged { get; set; }
	public static bool IsShopOpen { get; set; }
	public static DateTime LastServerTime { get; set; }
	public static int LoginBonusCount { get; set; }
	public static WebApiManager.U_LoginBonus[] LoginBonusState { get; set; }
	public static Func<WebApiStatus, int, IEnumerator> OnFlowError { get; set; }
	public static int PresentBoxCount { get; set; }
	public static long PublicId { get; set; }
	public static WebApiManager.M_LoginBonus GetLoginBonusTable(int login_bonus_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiPuzzleResult.Response GetPuzzleResultResponse() { throw new System.NotImplementedException(); }
	public static void Logout() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiPuzzleStart CreateApiPuzzleStart() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiAuth() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBondsEvent StartApiBondsEvent(int room_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBoxGet StartApiBoxGet(ulong[] box_ids) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBoxHistory StartApiBoxHistory() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBoxList StartApiBoxList() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiChallengeGet StartApiChallengeGet(ChallengeInfo info) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiChallengeList StartApiChallengeList() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiDate() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiFriendBene(long public_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiFriendFollow(long public_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiFriendFollowerIds StartApiFriendFollowerIds() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiFriendFollowerList StartApiFriendFollowerList(long[] follower_ids) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiFriendFollowIds StartApiFriendFollowIds() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiFriendFollowList StartApiFriendFollowList(long[] follow_ids) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiFriendRoom StartApiFriendRoom(long public_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiFriendSearch StartApiFriendSearch(long public_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiFriendUnfollow(long public_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiInterval StartApiInterval() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiItemPurchase StartApiItemPurchase(int[] items) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiMaster StartApiMaster() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiPlayer StartApiPlayer() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiPlayerBirthday(string birthday) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiRoomRelease(int room_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiRoomUnit(CharacterRoom[] rooms) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiShopCheck StartApiShopCheck(string product_key) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiShopVerify(string product_key, PurchasingManager.Receipt receipt) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiStart() { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiTransferConfirm(long public_id, string transfer_code) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiTransferExecute(long public_id, string transfer_code) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiTutorialGashaDecide() { throw new System.NotImplementedException(); }
	public static void StartApiTutorialSpot(uint flags) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiUnitFavorite(ulong unit_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiUnitLevelTicket StartApiUnitLevelTicket(ulong unit_id, int num) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiBase StartApiUnitSet(ulong leader_id, ulong sub_id) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiUnitSkillTicket StartApiUnitSkillTicket(ulong unit_id, int num) { throw new System.NotImplementedException(); }
	public static WebApiManager.ApiVisitEvent StartApiVisitEvent() { throw new System.NotImplementedException(); }
	public static WebApiManager.WebViewTwitter StartWebViewTwitter(WebApiManager.TwitterLink link) { throw new System.NotImplementedException(); }
	public partial class ApiPlayer : WebApiManager.ApiBase
	{
		public WebApiManager.ApiPlayer.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.U_GashaTicket[] u_gasha_ticket { get; set; }
			public WebApiManager.U_Item[] u_item { get; set; }
			public WebApiManager.U_Player u_player { get; set; }
			public WebApiManager.U_Room[] u_room { get; set; }
			public WebApiManager.U_StoryCardSet u_story_card_set { get; set; }
			public WebApiManager.U_Unit[] u_unit { get; set; }
			public WebApiManager.U_UnitFavorite u_unit_favorite { get; set; }
			public WebApiManager.U_UnitSet u_unit_set { get; set; }
			public WebApiManager.U_CharaItem[] u_chara_item { get; set; }
			public WebApiManager.U_StoryCard[] u_story_card { get; set; }
		}
	}
	public partial class ApiBondsEvent : WebApiManager.ApiBase
	{
		public WebApiManager.ApiBondsEvent.Response ResponseData { get; set; }
		public partial class Response
		{
			public int mansion_exp;
			public int coin;
		}
	}
	public partial class ApiBoxGet : WebApiManager.ApiBase
	{
		public WebApiManager.ApiBoxGet.Response ResponseData { get; set; }
		public partial class Response
		{
			public ulong[] get_box_no_list;
		}
	}
	public partial class ApiBoxHistory : WebApiManager.ApiBase
	{
		public WebApiManager.ApiBoxHistory.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.U_Box[] u_box_history;
		}
	}
	public partial class ApiBoxList : WebApiManager.ApiBase
	{
		public WebApiManager.ApiBoxList.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.U_Box[] u_box;
		}
	}
	public partial class ApiChallengeGet : WebApiManager.ApiBase
	{
		public WebApiManager.ApiChallengeGet.Response ResponseData { get; set; }
		public partial class Response
		{
		}
	}
	public partial class ApiChallengeList : WebApiManager.ApiBase
	{
		public WebApiManager.ApiChallengeList.Response ResponseData { get; set; }
		public partial class Response
		{
		}
	}
	public partial class ApiFriendFollowerIds : WebApiManager.ApiBase
	{
		public WebApiManager.ApiFriendFollowerIds.Response ResponseData { get; set; }
		public partial class Response
		{
			public int follower_count { get; set; }
			public long[] follower_ids { get; set; }
		}
	}
	public partial class ApiFriendFollowerList : WebApiManager.ApiBase
	{
		public WebApiManager.ApiFriendFollowerList.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.VisitPlayer[] u_follower { get; set; }
		}
	}
	public partial class ApiFriendFollowIds : WebApiManager.ApiBase
	{
		public WebApiManager.ApiFriendFollowIds.Response ResponseData { get; set; }
		public partial class Response
		{
			public int follow_count { get; set; }
			public long[] follow_ids { get; set; }
		}
	}
	public partial class ApiFriendFollowList : WebApiManager.ApiBase
	{
		public WebApiManager.ApiFriendFollowList.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.VisitPlayer[] u_follow { get; set; }
		}
	}
	public partial class ApiFriendRoom : WebApiManager.ApiBase
	{
		public WebApiManager.ApiFriendRoom.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.VisitPlayerRoom player_room;
		}
	}
	public partial class ApiFriendSearch : WebApiManager.ApiBase
	{
		public WebApiManager.ApiFriendSearch.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.VisitPlayer search_player;
		}
	}
	public partial class ApiGashaList : WebApiManager.ApiBase
	{
		public partial class Response
		{
			public WebApiManager.M_Gasha[] m_gasha { get; set; }
			public WebApiManager.M_GashaBox[] m_gasha_box { get; set; }
			public WebApiManager.M_GashaCategory[] m_gasha_category { get; set; }
			public WebApiManager.M_GashaLottery[] m_gasha_lottery { get; set; }
			public WebApiManager.U_Gasha[] u_gasha { get; set; }
			public WebApiManager.U_GashaBox[] u_gasha_box { get; set; }
		}
	}
	public partial class ApiInterval : WebApiManager.ApiBase
	{
		public WebApiManager.ApiInterval.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.M_Banner[] m_banner;
		}
	}
	public partial class ApiItemPurchase : WebApiManager.ApiBase
	{
		public WebApiManager.ApiItemPurchase.Response ResponseData { get; set; }
		public partial class Response
		{
		}
	}
	public partial class ApiPuzzleResult : WebApiManager.ApiBase
	{
		public partial class Response
		{
			public WebApiManager.U_StoryCardSet u_story_card_set { get; set; }
		}
	}
	public partial class ApiPuzzleStart : WebApiManager.ApiBase
	{
		public int boost_type_1 { get; set; }
		public int boost_type_2 { get; set; }
		public int boost_type_3 { get; set; }
		public int boost_type_4 { get; set; }
		public ulong enemy_id { get; set; }
		public int mission_id { get; set; }
		public void Post() { throw new System.NotImplementedException(); }
		public WebApiManager.ApiPuzzleStart.Response ResponseData { get; set; }
		public int story_card_id { get; set; }
		public ulong[] unit_id_list { get; set; }
		public partial class Response
		{
		}
	}
	public partial class ApiShopCheck : WebApiManager.ApiBase
	{
		public WebApiManager.ApiShopCheck.Response ResponseData { get; set; }
		public partial class Response
		{
			public string token;
		}
	}
	public partial class ApiTutorialGashaList : WebApiManager.ApiBase
	{
		public partial class Response
		{
			public WebApiManager.M_Gasha[] m_gasha { get; set; }
			public WebApiManager.M_GashaBox[] m_gasha_box { get; set; }
		}
	}
	public partial class ApiUnitLevelTicket : WebApiManager.ApiBase
	{
		public WebApiManager.ApiUnitLevelTicket.Response ResponseData { get; set; }
		public partial class Response
		{
		}
	}
	public partial class ApiUnitSkillTicket : WebApiManager.ApiBase
	{
		public WebApiManager.ApiUnitSkillTicket.Response ResponseData { get; set; }
		public partial class Response
		{
		}
	}
	public partial class ApiVisitEvent : WebApiManager.ApiBase
	{
		public WebApiManager.ApiVisitEvent.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.VisitPlayer visit_player;
			public WebApiManager.VisitPlayerRoom visit_player_room;
			public int reward_management_id;
		}
	}
	public partial class WebViewTwitter
	{
		public string[] GetHeaderFields() { throw new System.NotImplementedException(); }
		public bool IsDone { get; set; }
		public WebApiStatus StatusCode { get; set; }
	}
	public partial class ChainInfo
	{
		public ChainInfo() { }
		public int count { get; set; }
		public int num { get; set; }
	}
	public partial class CreateBlockList
	{
		public CreateBlockList() { }
		public int count { get; set; }
		public int size { get; set; }
	}
	public partial class ShapeBonusInfo
	{
		public ShapeBonusInfo() { }
		public int count { get; set; }
		public int shape_Id { get; set; }
	}
	public partial class UnitGetInfo
	{
		public UnitGetInfo() { }
		public int after_skill_exp { get; set; }
		public int after_skill_level { get; set; }
		public int before_skill_exp { get; set; }
		public int before_skill_level { get; set; }
	}
	public partial class VisitPlayer
	{
		public bool is_follow { get; set; }
		public string player_name { get; set; }
		public long public_id { get; set; }
		public string greetings { get; set; }
		public int bene { get; set; }
		public int highest_score { get; set; }
		public int mansion_level { get; set; }
		public ulong unit_id { get; set; }
	}
	public partial class VisitPlayerRoom
	{
		public int[] item_id_list { get; set; }
		public ulong unit_id { get; set; }
	}
	public partial class M_Banner
	{
		public int banner_id { get; set; }
		public string banner_url { get; set; }
	}
	public partial class M_Challenge
	{
		public int challenge_id { get; set; }
		public ChallengePeriod challenge_period { get; set; }
		public ChallengeRangeId challenge_range { get; set; }
		public ChallengeTypeId challenge_type { get; set; }
		public bool clear_flag { get; set; }
		public ChallengeWeekId day_of_week { get; set; }
		public string description { get; set; }
		public string ed_date { get; set; }
		public bool get_flag { get; set; }
		public string op_date { get; set; }
		public long param1 { get; set; }
		public long param2 { get; set; }
		public long param3 { get; set; }
		public long param4 { get; set; }
		public long param5 { get; set; }
		public int prev_challenge_id { get; set; }
		public long progress { get; set; }
		public int reward_management_id1 { get; set; }
		public int reward_management_id2 { get; set; }
		public int reward_management_id3 { get; set; }
	}
	public enum LoginBonusType
	{
		Daily,
	}
	public enum TwitterLink
	{
		Transfer,
	}
	public partial class M_ChallengeEvent
	{
		public int challenge_event_id { get; set; }
		public int challenge_event_type_id { get; set; }
		public ChallengeRangeId challenge_range { get; set; }
		public ChallengeTypeId challenge_type { get; set; }
		public bool clear_flag { get; set; }
		public string description { get; set; }
		public string ed_date { get; set; }
		public bool get_flag { get; set; }
		public string op_date { get; set; }
		public long param1 { get; set; }
		public long param2 { get; set; }
		public long param3 { get; set; }
		public long param4 { get; set; }
		public long param5 { get; set; }
		public int prev_challenge_event_id { get; set; }
		public long progress { get; set; }
		public int reward_management_id1 { get; set; }
		public int reward_management_id2 { get; set; }
		public int reward_management_id3 { get; set; }
	}
	public partial class M_Gasha
	{
		public string ed_date { get; set; }
		public GachaType gasha_type { get; set; }
		public string op_date { get; set; }
		public int consume_coin { get; set; }
		public int consume_coin_multi { get; set; }
		public int consume_dia { get; set; }
		public int consume_dia_multi { get; set; }
		public int consume_purchase_dia { get; set; }
		public int consume_purchase_dia_multi { get; set; }
		public int gasha_id { get; set; }
		public string gasha_name { get; set; }
		public int limit_count { get; set; }
		public string news_url { get; set; }
		public int reward_management_id_multi { get; set; }
		public int gasha_ticket_id { get; set; }
		public int gasha_ticket_id_specific { get; set; }
		public string banner_url { get; set; }
		public int consume_ticket { get; set; }
		public int consume_ticket_multi { get; set; }
		public int consume_ticket_multi_specific { get; set; }
		public int consume_ticket_specific { get; set; }
		public int reward_management_id_box { get; set; }
	}
	public partial class M_GashaBox
	{
		public int gasha_id { get; set; }
		public int unit_count { get; set; }
		public ulong unit_id { get; set; }
		public int gasha_box_id { get; set; }
	}
	public partial class M_GashaCategory
	{
		public int gasha_category_id { get; set; }
		public ulong sort_no { get; set; }
		public float weight { get; set; }
		public bool pickup_flag { get; set; }
	}
	public partial class M_GashaLottery
	{
		public int gasha_category_id { get; set; }
		public int gasha_id { get; set; }
		public ulong unit_id { get; set; }
	}
	public partial class M_LoginBonus
	{
		public WebApiManager.LoginBonusType login_bonus_type { get; set; }
	}
	public partial class M_Product
	{
		public int price { get; set; }
		public string product_description { get; set; }
		public int product_id { get; set; }
		public string product_key { get; set; }
		public string product_name { get; set; }
		public uint reward_management_id { get; set; }
		public int sort_no { get; set; }
	}
	public partial class U_Bonds
	{
		public ulong bonds_exp { get; set; }
		public int bonds_level { get; set; }
		public ulong chara_id_1 { get; set; }
		public ulong chara_id_2 { get; set; }
	}
	public partial class U_Box
	{
		public ulong box_no { get; set; }
		public RewardTypeId reward_type { get; set; }
	}
	public partial class U_CharaItem
	{
		public int chara_id { get; set; }
		public int item_id { get; set; }
	}
	public partial class U_Gasha
	{
		public int gasha_id { get; set; }
		public int count { get; set; }
	}
	public partial class U_GashaBox
	{
		public int unit_count { get; set; }
		public int gasha_box_id { get; set; }
	}
	public partial class U_GashaTicket
	{
		public int gasha_ticket_id { get; set; }
		public int gasha_ticket_num { get; set; }
	}
	public partial class U_Item
	{
		public int item_id { get; set; }
	}
	public partial class U_LoginBonus
	{
		public int login_bonus_id { get; set; }
		public bool pop_up_flag { get; set; }
	}
	public partial class U_Player
	{
		public int bene { get; set; }
		public string birthday { get; set; }
		public int bonds_ticket { get; set; }
		public int boost_ticket_1 { get; set; }
		public int boost_ticket_2 { get; set; }
		public int boost_ticket_3 { get; set; }
		public int boost_ticket_4 { get; set; }
		public int coin { get; set; }
		public int dia { get; set; }
		public int free_dia { get; set; }
		public int gold_ticket { get; set; }
		public string greetings { get; set; }
		public int highest_score { get; set; }
		public int level_ticket { get; set; }
		public ulong mansion_exp { get; set; }
		public int mansion_level { get; set; }
		public string player_name { get; set; }
		public int shopping_point { get; set; }
		public int silver_ticket { get; set; }
		public int skill_ticket { get; set; }
		public int stamina_next_recovery_time { get; set; }
		public bool tutorial_gashadecide_flag { get; set; }
		public int tutorial_progress { get; set; }
		public int stamina { get; set; }
		public int stamina_over { get; set; }
	}
	public partial class U_Room
	{
		public bool is_release { get; set; }
		public int room_no { get; set; }
		public ulong unit_id { get; set; }
		public ulong visit_unit_id { get; set; }
		public int bonds_event_id { get; set; }
	}
	public partial class U_StoryCard
	{
		public bool clear_flag { get; set; }
		public bool mission_clear_flag { get; set; }
		public int mission_id { get; set; }
		public long progress { get; set; }
		public int story_card_id { get; set; }
	}
	public partial class U_StoryCardSet
	{
		public int mission_id { get; set; }
		public int story_card_id { get; set; }
	}
	public partial class U_Unit
	{
		public int max_release_level { get; set; }
		public int skill_exp { get; set; }
		public ulong unit_exp { get; set; }
		public ulong unit_id { get; set; }
	}
	public partial class U_UnitFavorite
	{
		public U_UnitFavorite() { }
		public ulong unit_id { get; set; }
	}
	public partial class U_UnitSet
	{
		public U_UnitSet() { }
		public ulong leader_unit_id { get; set; }
		public ulong sub_unit_id { get; set; }
	}
	public partial class U_VisitPlayer
	{
		public ulong unit_id { get; set; }
		public long visit_public_id { get; set; }
	}
	public partial class M_CoinChain
	{
		public int[] ChainCoin { get; set; }
	}
	public partial class M_CoinShapeBonus
	{
		public ShapeBonus[] ShapeCoinBonus { get; set; }
	}
	public partial class M_ComboBonus
	{
		public ComboBonusData[] ComboBonusTable { get; set; }
	}
	public partial class M_GashaTicket
	{
		public string ed_date { get; set; }
		public int gasha_id { get; set; }
		public int gasha_ticket_id { get; set; }
		public string gasha_ticket_name { get; set; }
		public GachaType gasha_type { get; set; }
	}
	public partial class M_OverKillTime
	{
		public int[] OverKillTime { get; set; }
	}
	public partial class M_ScoreMatchBonus
	{
		public int[] MatchPieceNumMultiplier { get; set; }
	}
	public partial class M_ScoreSameSizeBonus
	{
		public int[] SameSizeMultiplier { get; set; }
	}
	public partial class M_ScoreSizeBonus
	{
		public int[] SizeScoreTable { get; set; }
	}
	public partial class ApiBase
	{
		public bool IsDone { get; set; }
		public WebApiStatus StatusCode { get; set; }
		public int ErrorCode { get; set; }
	}
	public partial class ApiMaster : WebApiManager.ApiBase
	{
		public WebApiManager.ApiMaster.Response ResponseData { get; set; }
		public partial class Response
		{
			public WebApiManager.M_Product[] m_product { get; set; }
			public RewardInfo[] m_reward { get; set; }
			public RewardInfo[] m_reward_management { get; set; }
			public ScoreConfig m_score_config { get; set; }
			public Shape[] m_shape { get; set; }
			public StoryCardInfo[] m_story_card { get; set; }
			public WebApiManager.M_CoinChain m_coin_chain { get; set; }
			public WebApiManager.M_CoinShapeBonus m_coin_shape_bonus { get; set; }
			public WebApiManager.M_ComboBonus m_combo_bonus { get; set; }
			public WebApiManager.M_GashaTicket[] m_gasha_ticket { get; set; }
			public WebApiManager.M_OverKillTime m_over_kill_time { get; set; }
			public WebApiManager.M_ScoreMatchBonus m_score_match_bonus { get; set; }
			public WebApiManager.M_ScoreSameSizeBonus m_score_samesize_bonus { get; set; }
			public WebApiManager.M_ScoreSizeBonus m_score_size_bonus { get; set; }
			public string asset_bundle_version { get; set; }
			public string base_url_assetbundle { get; set; }
			public GlobalSettings m_global_setting { get; set; }
			public ItemInfo[] m_item { get; set; }
			public MansionExp[] m_mansion_level { get; set; }
			public MissionInfo[] m_mission { get; set; }
		}
	}
}
