/*
 * [Serializable] plain-field classes that the server's JSON answers and requests are read into and
 * written from: `U_` rows are the player's own data and `M_` rows are master data. Each field name
 * is the JSON key. `Common` in `WebApiManager` reads `u_player`, `u_unit`, `u_item`,
 * `u_gasha_ticket` and `u_room` from any answer and passes them to `AppClient`; the other types
 * are read from the answers of the requests that carry them.
 */
using System;

/// <summary>
/// Server data: U_ rows are the player's, M_ rows are master data.
/// </summary>
public partial class WebApiManager
{
	#region player

	/// <summary>
	/// Any answer may carry this as `u_player`; `loadPlayerRows` hands it to `AppClient.LoadPlayer`
	/// and, together with the answer's rooms, to `LoadMansionStatus`.
	/// </summary>
	[Serializable]
	public class U_Player
	{
		public string player_name;
		public string greetings;
		public string birthday;
		public int coin;
		public int dia;
		public int free_dia;
		public int stamina;
		/// <summary>
		/// The data server's `PuzzleStart` takes its one stamina from this field while it is above
		/// zero, and only then from `stamina`.
		/// </summary>
		public int stamina_over;
		public int stamina_next_recovery_time;
		public int shopping_point;
		public int gold_ticket;
		public int silver_ticket;
		public int skill_ticket;
		public int level_ticket;
		public int bonds_ticket;
		public int boost_ticket_1;
		public int boost_ticket_2;
		public int boost_ticket_3;
		public int boost_ticket_4;
		public int bene;
		public int highest_score;
		public int tutorial_progress;
		public bool tutorial_gashadecide_flag;
		public ulong mansion_exp;
		/// <summary>
		/// The data server sets the level to 1 plus the number of `m_mansion_level` rows whose
		/// `Next` is at most the exp, capped at the row count: with `Next` values 100 and 300, an
		/// exp of 150 gives level 2.
		/// </summary>
		public int mansion_level;
	}

	[Serializable]
	public class U_UnitSet
	{
		public ulong leader_unit_id;
		public ulong sub_unit_id;
	}

	[Serializable]
	public class U_UnitFavorite
	{
		public ulong unit_id;
	}

	[Serializable]
	public class U_Unit
	{
		public ulong unit_id;
		public ulong unit_exp;
		/// <summary>
		/// Drawing or being given a unit that is already owned adds `duplicate_skill_exp` here
		/// instead of adding a second row.
		/// </summary>
		public int skill_exp;
		public int max_release_level;
	}

	[Serializable]
	public class U_Item
	{
		public int item_id;
	}

	[Serializable]
	public class U_GashaTicket
	{
		public int gasha_ticket_id;
		public int gasha_ticket_num;
	}

	[Serializable]
	public class U_Room
	{
		/// <summary>
		/// A nonzero `bonds_event_id` marks an event waiting in the room; `BondsEvent` is refused
		/// with 457 while it is 0, and clears it and `visit_unit_id` to 0.
		/// </summary>
		public int room_no;
		public bool is_release;
		public ulong unit_id;
		public ulong visit_unit_id;
		public int bonds_event_id;
	}

	[Serializable]
	public class U_CharaItem
	{
		/// <summary>
		/// The data server keeps a room's items by `owner_id / 10000`, so an `owner_id` of 1230005
		/// stores them under `chara_id` 123.
		/// </summary>
		public int chara_id;
		public int item_id;
	}

	[Serializable]
	public class U_Bonds
	{
		public ulong chara_id_1;
		public ulong chara_id_2;
		public ulong bonds_exp;
		public int bonds_level;
	}

	[Serializable]
	public class U_StoryCard
	{
		public int story_card_id;
		public int mission_id;
		public bool clear_flag;
		public bool mission_clear_flag;
		public long progress;
	}

	[Serializable]
	public class U_StoryCardSet
	{
		public int story_card_id;
		public int mission_id;
	}

	[Serializable]
	public class U_Box
	{
		public ulong box_no;
		public RewardTypeId reward_type;
		public int num;
		/// <summary>
		/// Names the unit, item or gasha ticket when the reward is one of those; currency rewards
		/// add `num` to a `u_player` field instead.
		/// </summary>
		public ulong misc_id;
		public string message;
	}

	[Serializable]
	public class UnitGetInfo
	{
		public ulong unit_id;
		/// <summary>
		/// True when the player had no row for the unit before this draw.
		/// </summary>
		public bool is_new;
		public int before_skill_level;
		public int before_skill_exp;
		/// <summary>
		/// For a tutorial draw these equal the before values, as the unit is not added until it is
		/// decided.
		/// </summary>
		public int after_skill_level;
		public int after_skill_exp;
	}

	#endregion

	#region login bonus / banner

	public enum LoginBonusType
	{
		/// <summary>
		/// JsonUtility writes enum fields as their integer, so this arrives in the JSON as 1.
		/// </summary>
		Daily = 1,
	}

	[Serializable]
	public class U_LoginBonus
	{
		public int login_bonus_id;
		public int login_count;
		public bool pop_up_flag;
	}

	[Serializable]
	public class M_LoginBonus
	{
		/// <summary>
		/// `GetLoginBonusTable` looks rows up by this id and gives null when none matches.
		/// </summary>
		public int login_bonus_id;
		public LoginBonusType login_bonus_type;
		public string login_bonus_name;
		public int[] reward_management_ids;
	}

	[Serializable]
	public class M_Banner
	{
		public int banner_id;
		/// <summary>
		/// The data server prefixes its own root to a URL that does not start with "http".
		/// </summary>
		public string banner_url;
	}

	#endregion

	#region friend

	[Serializable]
	public class VisitPlayer
	{
		public long public_id;
		public string player_name;
		public string greetings;
		public ulong unit_id;
		public int mansion_level;
		public int bene;
		public int highest_score;
		/// <summary>
		/// True when this player's public id is among the caller's follow ids.
		/// </summary>
		public bool is_follow;
	}

	[Serializable]
	public class VisitPlayerRoom
	{
		public ulong unit_id;
		public int[] item_id_list;
	}

	[Serializable]
	public class U_VisitPlayer
	{
		public long visit_public_id;
		public ulong unit_id;
	}

	#endregion

	#region battle result

	[Serializable]
	public class ChainInfo
	{
		public int num;
		public int count;
	}

	[Serializable]
	public class ShapeBonusInfo
	{
		public int shape_Id;
		public int count;
	}

	[Serializable]
	public class CreateBlockList
	{
		public int size;
		public int count;
	}

	#endregion

	#region master

	[Serializable]
	public class M_ScoreMatchBonus
	{
		public int[] MatchPieceNumMultiplier;
	}

	[Serializable]
	public class M_ScoreSameSizeBonus
	{
		public int[] SameSizeMultiplier;
	}

	[Serializable]
	public class M_ScoreSizeBonus
	{
		public int[] SizeScoreTable;
	}

	[Serializable]
	public class M_CoinChain
	{
		public int[] ChainCoin;
	}

	[Serializable]
	public class M_CoinShapeBonus
	{
		public ShapeBonus[] ShapeCoinBonus;
	}

	[Serializable]
	public class M_ComboBonus
	{
		public ComboBonusData[] ComboBonusTable;
	}

	[Serializable]
	public class M_OverKillTime
	{
		public int[] OverKillTime;
	}

	[Serializable]
	public class M_Product
	{
		public int product_id;
		public string product_key;
		public string product_name;
		public string product_description;
		public int price;
		public uint reward_management_id;
		public int sort_no;
	}

	[Serializable]
	public class M_GashaTicket
	{
		public int gasha_ticket_id;
		public string gasha_ticket_name;
		public int gasha_id;
		public GachaType gasha_type;
		public string ed_date;
	}

	#endregion

	#region challenge

	[Serializable]
	public class M_Challenge
	{
		public int challenge_id;
		public int prev_challenge_id;
		public string description;
		public ChallengePeriod challenge_period;
		public ChallengeWeekId day_of_week;
		public ChallengeTypeId challenge_type;
		public ChallengeRangeId challenge_range;
		public string op_date;
		public string ed_date;
		public long param1;
		public long param2;
		public long param3;
		public long param4;
		public long param5;
		public int reward_management_id1;
		public int reward_management_id2;
		public int reward_management_id3;
		/// <summary>
		/// A row counts toward `challenge_clear_count` while it is cleared and not yet got;
		/// `ChallengeGet` refuses it (458) unless it is cleared and not yet got, then sets
		/// `get_flag` and gives all three reward ids.
		/// </summary>
		public bool clear_flag;
		public bool get_flag;
		public long progress;
	}

	[Serializable]
	public class M_ChallengeEvent
	{
		public int challenge_event_id;
		public int challenge_event_type_id;
		public int prev_challenge_event_id;
		public string description;
		public ChallengeTypeId challenge_type;
		public ChallengeRangeId challenge_range;
		public string op_date;
		public string ed_date;
		public long param1;
		public long param2;
		public long param3;
		public long param4;
		public long param5;
		public int reward_management_id1;
		public int reward_management_id2;
		public int reward_management_id3;
		public bool clear_flag;
		public bool get_flag;
		public long progress;
	}

	#endregion

	#region gacha

	[Serializable]
	public class M_Gasha
	{
		public int gasha_id;
		public string gasha_name;
		public GachaType gasha_type;
		/// <summary>
		/// `gasha_kind` 0 to 5 selects these six cost fields in order; kinds 1, 3 and 5 draw 10
		/// units and the others draw 1.
		/// </summary>
		public int consume_coin;
		public int consume_coin_multi;
		/// <summary>
		/// Free diamonds are spent first: a cost of 300 with 100 `free_dia` leaves `free_dia` at 0
		/// and takes 200 from `dia`.
		/// </summary>
		public int consume_dia;
		public int consume_dia_multi;
		public int consume_purchase_dia;
		public int consume_purchase_dia_multi;
		public int gasha_ticket_id;
		public int consume_ticket;
		public int consume_ticket_multi;
		/// <summary>
		/// A ticket draw checks this specific id before `gasha_ticket_id`.
		/// </summary>
		public int gasha_ticket_id_specific;
		public int consume_ticket_specific;
		public int consume_ticket_multi_specific;
		public int reward_management_id_box;
		public int reward_management_id_multi;
		/// <summary>
		/// When above 0, this caps the total draws: with 8 drawn of 10, a 10-draw is refused.
		/// </summary>
		public int limit_count;
		public string op_date;
		public string ed_date;
		public string news_url;
		public string banner_url;
	}

	[Serializable]
	public class M_GashaCategory
	{
		public int gasha_category_id;
		public float weight;
		public ulong sort_no;
		public bool pickup_flag;
	}

	[Serializable]
	public class M_GashaLottery
	{
		public int gasha_id;
		public int gasha_category_id;
		public ulong unit_id;
	}

	[Serializable]
	public class M_GashaBox
	{
		public int gasha_box_id;
		public int gasha_id;
		public ulong unit_id;
		/// <summary>
		/// The units left in a box are this count minus the player's drawn `unit_count` for the
		/// same box.
		/// </summary>
		public int unit_count;
	}

	[Serializable]
	public class U_Gasha
	{
		public int gasha_id;
		public int count;
	}

	[Serializable]
	public class U_GashaBox
	{
		public int gasha_box_id;
		/// <summary>
		/// Units drawn from the box so far; the `Gasha` answer instead lists one row with a count
		/// of 1 for each draw.
		/// </summary>
		public int unit_count;
	}

	#endregion
}
