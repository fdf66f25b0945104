/*
 * Holds the player's profile, currencies, stamina, tickets, tutorial state and chosen characters,
 * plus the owned units, items and gacha tickets in UnitList, ItemList and TicketList. Data comes
 * from a local file or from the server player response, whose parts are applied one by one. After
 * a file load or a reset, empty character ids and lists get defaults, and units are filtered
 * against the character database and sorted. SetData copies gameplay values from a PlayerData
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0414

public partial class AppSettings
{
	[Serializable]
	public class Player : appSettingBase
	{
		private string file = "PlayerSettings.json";

		/// プレイヤー情報
		public string Name;							// プレイヤー名
		public ulong Exp;								// 経験値
		public int Coins;								// コイン

		public int Diamonds;							// ダイヤ(フリー)
		public int PaidDiamonds;						// ダイヤ(有料)
		// ダイヤ(総数) = Diamonds + PaidDiamonds

		// スタミナ
		public int Stamina;							// スタミナ（現在値）
		/// <summary>
		/// Holds a DateTime in ToBinary form, as written by LoadPlayer and SetData.
		/// </summary>
		public long StaminaTimer;						// スタミナタイマ（Stamina最大値以下で回復用クールタイム）

		public int ShoppingPoint;						// ショッピングポイント

		/// チケット
		public int GoldTicket;							// ゴールドチケット
		public int SilverTicket;						// シルバーチケット
		public int SkillTicket;						// スキルアップチケット
		public int LevelTicket;						// レベルアップチケット
		public int BondsTicket;						// 絆アップチケット
		public int BoostTicket1;						// 経験値１．５倍チケット
		public int BoostTicket2;						// 経験値２倍チケット
		public int BoostTicket3;						// 経験値２．５倍チケット
		public int BoostTicket4;						// 経験値３倍チケット

		public string Greetings;						// 挨拶文

		public int Bene;								// コインチケット（旧来の）

		public int HighestScore;

		public int TutorialProgress;					// チュートリアル進行度
		public bool TutorialGashadecideFlag;			// チュートリアルでガチャスタートを押したかどうか
		public string Birthday;							// 誕生日

		public ulong LeaderCharaID;						// リーダーにしているキャラID
		public ulong SubCharaID;						// サブリーダーにしているキャラID
		public ulong FavoriteCharaID;					// お気に入りのキャラID

		public UnitList Units;							// 所持しているユニットのID配列
		public ItemList Items;							// 所持しているアイテムのID配列
		public TicketList Tickets;						// 所持しているガチャチケット

		public bool IsExist
		{
			get {
				return Exist(file);
			}
		}

		public void Save()
		{
		}

		public void Load()
		{
			Load( file );
			// Runs after the file load, so zero character ids and missing lists get defaults even
			// when the file lacked them.
			setupCharaID();
			setupUnits();
			setupItems();
			setupTickets();
		}

		public void Load(WebApiManager.ApiPlayer.Response response)
		{
			// Each part of the response replaces its own fields; units, items and tickets are
			// replaced rather than merged, since _add stays false.
			LoadPlayer( response.u_player );
			LoadUnitSet( response.u_unit_set );
			LoadUnitFavorite( response.u_unit_favorite );
			LoadUnits( response.u_unit );
			LoadItems( response.u_item );
			LoadTickets( response.u_gasha_ticket );
		}

		/// <summary>
		/// With isUpdateCoin false, the local Coins value is kept while everything else comes from
		/// the server.
		/// </summary>
		public void LoadPlayer( WebApiManager.U_Player u_player, bool isUpdateCoin = true )
		{
			Name = u_player.player_name;
			if( isUpdateCoin )
			{
				Coins = u_player.coin;
			}
			Diamonds = u_player.free_dia;
			PaidDiamonds = u_player.dia;
			// The current value is the sum of stamina and stamina_over.
			Stamina = u_player.stamina + u_player.stamina_over;
			// The difference between the global recovery time and the server's time to the next
			// recovery; the timer is set that many seconds before now, so 180 gives now minus 180
			// seconds.
			long spent_seconds = ResourceManager.GlobalDatabase.GetGlobalSettings().StaminaRecoveryTime - u_player.stamina_next_recovery_time;
			// 回復間隔と消費時間が符号が逆（回復間隔はマイナス値）なので、AddSecondsのScalar値には逆数を渡す
			StaminaTimer = DateTime.Now.AddSeconds(-spent_seconds).ToBinary();
			ShoppingPoint = u_player.shopping_point;
			GoldTicket = u_player.gold_ticket;
			SilverTicket = u_player.silver_ticket;
			SkillTicket = u_player.skill_ticket;
			LevelTicket = u_player.level_ticket;
			BondsTicket = u_player.bonds_ticket;
			BoostTicket1 = u_player.boost_ticket_1;
			BoostTicket2 = u_player.boost_ticket_2;
			BoostTicket3 = u_player.boost_ticket_3;
			BoostTicket4 = u_player.boost_ticket_4;
			Greetings = u_player.greetings;
			Bene = u_player.bene;
			HighestScore = u_player.highest_score;
			TutorialProgress = u_player.tutorial_progress;
			TutorialGashadecideFlag = u_player.tutorial_gashadecide_flag;
			Birthday = u_player.birthday;
		}

		// ユニットセット編成
		public void LoadUnitSet( WebApiManager.U_UnitSet u_unit_set )
		{
			LeaderCharaID = u_unit_set.leader_unit_id;
			SubCharaID = u_unit_set.sub_unit_id;
		}

		// お気に入りキャラクター
		public void LoadUnitFavorite( WebApiManager.U_UnitFavorite u_unit_favorite )
		{
			FavoriteCharaID = u_unit_favorite.unit_id;
		}

		// キャラクター所持
		public void LoadUnits( WebApiManager.U_Unit[] u_unit, bool _add = false )
		{
			// ロード
			setupUnits( u_unit, _add );
		}

		// アイテム所持
		public void LoadItems( WebApiManager.U_Item[] u_item, bool _add = false )
		{
			// ロード
			setupItems( u_item, _add );
		}

		// ガチャチケット所持
		public void LoadTickets( WebApiManager.U_GashaTicket[] u_gasha_ticket, bool _add = false )
		{
			// ロード
			setupTickets( u_gasha_ticket, _add );
		}

		/// <summary>
		/// Resets the profile to empty values, then builds the default character ids and lists;
		/// runs when no file exists or a load fails.
		/// </summary>
		protected override void Setup()
		{
			Name = string.Empty;
			Exp = 0;
			Coins = 0;
			Diamonds = 0;
			PaidDiamonds = 0;
			Stamina = 5;
			StaminaTimer = 0;
			ShoppingPoint = 0;
			GoldTicket = 0;
			SilverTicket = 0;
			SkillTicket = 0;
			LevelTicket = 0;
			BondsTicket = 0;
			BoostTicket1 = 0;
			BoostTicket2 = 0;
			BoostTicket3 = 0;
			BoostTicket4 = 0;
			Greetings = string.Empty;
			Bene = 0;
			HighestScore = 0;
			TutorialProgress = 0;
			TutorialGashadecideFlag = false;
			Birthday = string.Empty;
			setupCharaID();
			setupUnits();
			setupItems();
			setupTickets();
		}

		protected override void Fixup()
		{
			if( Greetings == null ){
				Greetings = string.Empty;
			}
			// Drops item ids below ItemId.MIN and the blank wallpaper id, restoring the defaults
			// if none remain.
			Items.Fixup();
		}

		public void SetName( string name )
		{
			Name = name;
		}

		public void SetGreetings( string greetings )
		{
			Greetings = greetings;
		}

		public void SetBirthday( string birthday )
		{
			Birthday = birthday;
		}

		/// <summary>
		/// Name, greetings, birthday, the favourite character and the owned lists are left
		/// unchanged.
		/// </summary>
		public void SetData( PlayerData data )
		{
			Exp = data.Exp;
			Coins = data.Coins;
			Diamonds = data.Diamonds;
			PaidDiamonds = data.PaidDiamonds;
			Stamina = data.Stamina;
			StaminaTimer = data.StaminaTimer.ToBinary();
			ShoppingPoint = data.ShoppingPoint;
			GoldTicket = data.GoldTicket;
			SilverTicket = data.SilverTicket;
			SkillTicket = data.SkillTicket;
			LevelTicket = data.LevelTicket;
			BondsTicket = data.BondsTicket;
			BoostTicket1 = data.BoostTicket1;
			BoostTicket2 = data.BoostTicket2;
			BoostTicket3 = data.BoostTicket3;
			BoostTicket4 = data.BoostTicket4;
			Bene = data.Bene;
			HighestScore = data.HighestScore;
			TutorialProgress = data.TutorialProgress;
			TutorialGashadecideFlag = data.TutorialGashadecideFlag;
			LeaderCharaID = data.LeaderCharaID;
			SubCharaID = data.SubCharaID;
		}

		private void setupCharaID()
		{
			if( LeaderCharaID == 0 ){
				// Zero means unset; the favourite falls back to the leader, not the sub.
				LeaderCharaID = AppSettings.DefaultUnit.Leader;
			}
			if( SubCharaID == 0 ){
				SubCharaID = AppSettings.DefaultUnit.Sub;
			}
			if( FavoriteCharaID == 0 ){
				FavoriteCharaID = AppSettings.DefaultUnit.Leader;
			}
		}

		/// <summary>
		/// Creates the list if needed, applies server units (replace or merge) or fills defaults,
		/// then runs Fixup on every path, which removes ids unknown to the character database and
		/// sorts by OrderNo.
		/// </summary>
		private void setupUnits( WebApiManager.U_Unit[] u_unit = null, bool _add = false )
		{
			if( Units == null )
			{
				Units = new UnitList();
			}
			// setup
			if( u_unit != null )
			{
				Units.Setup( u_unit, _add );
			}
			else
			{
				Units.Setup();
			}
			// fixup
			Units.Fixup();
		}

		public ulong FindUnit( ulong unit_id )
		{
			// Returns unit_id when the unit is owned, else 0.
			return Units.Find( unit_id );
		}

		public void SetUnit( ulong unit_id )
		{
			Units.Set( unit_id );
		}

		public void RemoveUnit( ulong unit_id )
		{
			Units.Remove( unit_id );
		}

		public void ResetToMinimumUnit()
		{
			Units.ResetToMinimum();
		}

		/// <summary>
		/// Items.Setup() runs a second time only when Ids is still null, meaning there was no
		/// server data and no stored list, to copy in the defaults.
		/// </summary>
		private void setupItems( WebApiManager.U_Item[] u_item = null, bool _add = false )
		{
			if( Items == null )
			{
				Items = new ItemList();
			}
			// setup
			if( u_item != null )
			{
				Items.Setup( u_item, _add );
			}
			if( Items.Ids == null )
			{
				Items.Setup();
			}
		}

		public int FindItem( int item_id )
		{
			return Items.Find( item_id );
		}

		public void SetItem( int item_id )
		{
			Items.Set( item_id );
		}

		private void setupTickets( WebApiManager.U_GashaTicket[] u_gasha_ticket = null, bool _add = false )
		{
			if( Tickets == null )
			{
				Tickets = new TicketList();
			}
			// setup
			if( u_gasha_ticket != null )
			{
				Tickets.Setup( u_gasha_ticket, _add );
			}
			if( Tickets.ticket == null )
			{
				Tickets.Setup();
			}
		}

		public TicketList.Ticket FindTicket( int ticket_id )
		{
			return Tickets.Find( ticket_id );
		}

		public void SetTicket( int ticket_id, int num )
		{
			// Adds num to the count of a ticket already held, or appends a new ticket with num.
			Tickets.Set( ticket_id, num );
		}
	}
}
