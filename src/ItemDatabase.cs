/*
 * Holds the item and gacha-ticket master tables. After items load, each item turns its binary Bits
 * string into the Place bit mask and copies its numbered prices and action parameters into arrays.
 * The item table is then split into wallpaper, furniture and special subsets, which the random
 * pickers draw from. Display texts come from ResourceManager.TextDatabase through label keys
 * chosen by category, Place bits or group id. Tickets are built from the API records, with their
 * end dates stored as Unix seconds.
 */
using System;
using UnityEngine;

[ Serializable ]
public class ItemBase
{
	public int ItemId;

	/// <summary>
	/// Lets derived classes such as ItemInfo be constructed without an id.
	/// </summary>
	protected ItemBase()
	{
	}

	public ItemBase( int id )
	{
		this.ItemId = id;
	}

	public int Id
	{
		get
		{
			return this.ItemId;
		}
	}
}

[ System.Serializable ]
public class TicketBase
{
	public int TicketId;

	protected TicketBase()
	{
	}

	public TicketBase( int id )
	{
		this.TicketId = id;
	}

	public int Id
	{
		get
		{
			return this.TicketId;
		}
	}
}

// アイテム管理ID

public class ItemId
{
	//------------------------------------------------------------

	// 最小値

	public const int MIN = 100000;

	//---------------------------------------------------------

	public const int BLANK_ROOM_WALLPAPER = 100000;
};

// アイテム情報

[ Serializable ]
public class ItemInfo : ItemBase
{
	public ItemCategory CategoryType;
	public int GroupId;
	public string File;
	public string Name;
	public string Description;
	/// <summary>
	/// A string of binary digits that ConvertPlace parses into Place.
	/// </summary>
	public string Bits;
	public int Price1;
	public int Price2;
	public int Price3;
	/// <summary>
	/// Filled by ConvertPrice from Price1 to Price3.
	/// </summary>
	public int[] Price;
	public int ActType;
	public int ActParam1;
	public int ActParam2;
	public int ActParam3;
	public int ActParam4;
	/// <summary>
	/// Filled by ConvertActParam from ActParam1 to ActParam4.
	/// </summary>
	public int[] ActParam;
	public int MansionExp;
	public long StartTime;

	//^^^^^^^^^^^^^^^^^^^^^^^^

	public ItemCategory Cate
	{
		get
		{
			return this.CategoryType;
			}
	}

	public string Desc
	{
		get
		{
			return this.Description;
		}
	}

	/// <summary>
	/// Only ConvertPlace sets this, so it stays 0 until that method runs.
	/// </summary>
	public uint Place
	{
		get;
		private set;
	}

	//-----------------------

	public void ConvertPlace()
	{
		// Parses Bits as base 2: "100010" gives 34, null or empty gives 0, and a character other
		// than 0 or 1 makes Convert.ToInt32 throw FormatException.
		this.Place = ( uint )( string.IsNullOrEmpty( this.Bits ) ? 0 : Convert.ToInt32( this.Bits, 2 ) );
	}

	// 金銀銅に対応した値配列変換

	public void ConvertPrice()
	{
		// The tier prices are copied only once; a non-empty array that is already set is kept.
		if( this.Price == null || this.Price.Length == 0 )
		{
			this.Price = new int[ 3 ];
			this.Price[ 0 ] = this.Price1;
			this.Price[ 1 ] = this.Price2;
			this.Price[ 2 ] = this.Price3;
		}
	}

	public void ConvertActParam()
	{
		// Only null triggers the copy, so an empty array that is already set is kept, unlike in
		// ConvertPrice.
		if( this.ActParam == null )
		{
			this.ActParam = new int[ 4 ];
			this.ActParam[ 0 ] = this.ActParam1;
			this.ActParam[ 1 ] = this.ActParam2;
			this.ActParam[ 2 ] = this.ActParam3;
			this.ActParam[ 3 ] = this.ActParam4;
		}
	}

	//-------------------------------------------

	public bool IsWallpaper
	{
		get
		{
			return this.Cate == ItemCategory.Wallpaper;
		}
	}

	public bool IsCeiling
	{
		get
		{
			return this.Cate == ItemCategory.Ceiling;
		}
	}

	public bool IsWall
	{
		get
		{
			return this.Cate == ItemCategory.Wall;
		}
	}

	public bool IsFloorL
	{
		get
		{
			return this.Cate == ItemCategory.FloorL;
		}
	}

	public bool IsFloorS
	{
		get
		{
			return this.Cate == ItemCategory.FloorS;
		}
	}

	public bool IsFloor
	{
		get
		{
			return this.IsFloorL || this.IsFloorS;
		}
	}

	public bool IsFurniture
	{
		get
		{
			// Wallpaper and special items are not counted as furniture.
			return this.IsCeiling || this.IsWall || this.IsFloorL || this.IsFloorS;
		}
	}

	public bool IsSpecial
	{
		get
		{
			return this.Cate == ItemCategory.Special;
		}
	}

	//---------------------

	public bool IsLeft
	{
		get
		{
			// The three side tests are independent, so an item can report more than one side.
			// Example: Place 3 matches both the left mask (3 & 34 = 2) and the right mask (3 & 9 =
			// 1).
			return ( this.Place & 34u ) != 0;
		}
	}

	public bool IsRight
	{
		get
		{
			return ( this.Place & 9u ) != 0;
		}
	}

	public bool IsCenter
	{
		get
		{
			return ( this.Place & 20u ) != 0;
		}
	}

	public string IconName
	{
		get
		{
			// Appends a fixed suffix to File. ThumbnailName does the same with "_thumbnail".
			return this.File + "_icon";
		}
	}

	public string ThumbnailName
	{
		get
		{
			return this.File + "_thumbnail";
		}
	}

	public string CategoryText
	{
		get
		{
			// The category's integer value is used as the index into ItemCategoryTextLabel.
			return GetCategoryText( ( int )this.Cate );
		}
	}

	public string PlaceSideText
	{
		get
		{
			return GetPlaceSideText( this.Place );
		}
	}

	public string SeriesText
	{
		get
		{
			return GetSeriesText( this.GroupId );
		}
	}

	/// <summary>
	/// Indexed by ItemCategory value, so this order must follow the enum. Seven entries cover
	/// indices 0 to 6, and any other index throws IndexOutOfRangeException.
	/// </summary>
	static string[] ItemCategoryTextLabel =
	{
		"DecoListWallpaper",
		"DecoListCeiling",
		"DecoListWall",
		"DecoListFloorL",
		"DecoListFloorS",
		"DecoListItem",
		"DecoListAll",
	};

	public static string GetCategoryText( int category )
	{
		return ResourceManager.TextDatabase.GetCommonText( ItemCategoryTextLabel[ category ] );
	}

	static string[] ItemPlaceSideTextLabel =
	{
		"DecoListLeft",
		"DecoListRight",
		"DecoListCenter",
		"DecoListBlank",
	};

	/// <summary>
	/// アイテムの配置区分(左、右、中央、未指定)を取得する
	/// </summary>
	public static string GetPlaceSideText( uint place )
	{
		int label;

		// The masks are tested in order left, right, center, so the first match decides. Example:
		// Place 3 matches left and right and gets the left label. Place 0 falls through to the
		// blank label.
		if( ( place & 34u ) != 0 )
		{
			label = 0;
		}
		else if( ( place & 9u ) != 0 )
		{
			label = 1;
		}
		else if( ( place & 20u ) != 0 )
		{
			label = 2;
		}
		else
		{
			label = 3;
		}
		return ResourceManager.TextDatabase.GetCommonText( ItemPlaceSideTextLabel[ label ] );
	}

	/// <summary>
	/// アイテムのシリーズ名(group_id)を取得する
	/// </summary>
	public static string GetSeriesText( int group_id )
	{
		// The group id is zero-padded to three digits. Example: group 7 gives the key
		// "FurnitureSeriesText007".
		return ResourceManager.TextDatabase.GetCommonText( "FurnitureSeriesText" + group_id.ToString( "000" ) );
	}
}

// チケット情報

[ System.Serializable ]
public class TicketInfo : TicketBase
{
	public string Name;
	public long EndTime;

	public GachaType GachaType;
	public int GachaId;
}

public class ItemDatabase
{
	#region sub-class

	/// <summary>
	/// アイテムテーブルを保持します
	/// </summary>
	[Serializable]
	public class item
	{
		public ItemInfo[] info;
	}

	/// <summary>
	/// ガシャ券テーブルを保持します
	/// </summary>
	[Serializable]
	public class ticket
	{
		public TicketInfo[] info;
	}

	#endregion

	private item itemTable;				// アイテムテーブル

	private ItemInfo[] wallpapers;		// 壁紙アイテムテーブル
	private ItemInfo[] furnitures;		// 調度品アイテムテーブル
	private ItemInfo[] specials;		// 特別アイテムテーブル

	private ticket ticketTable;			// チケットテーブル

	public bool IsItemReady
	{
		get
		{
			// Becomes true after the first successful item setup and stays true.
			return this.itemTable != null;
		}
	}

	#region api method

	/// <summary>
	/// アイテム情報を設定する
	/// </summary>
	/// <param name="json">josn文字列</param>
	public void SetupItems( string json )
	{
		// Wrapped so that JsonUtility fills item.info from a top-level array.
		json = "{ \"info\": " + json + "}";
		this.itemTable = JsonUtility.FromJson<item>( json );
		this.setupItems();
	}

	/// <summary>
	/// API結果からアイテム情報を設定する
	/// </summary>
	public bool SetupItems( WebApiManager.ApiMaster.Response response )
	{
		if( response.m_item != null && response.m_item.Length > 0 )
		{
			this.itemTable = new item();
			// The response array becomes the table itself, so the conversions below also change
			// the response's items.
			this.itemTable.info = response.m_item;
			this.setupItems();
			return true;
		}
		return false;
	}

	private void setupItems()
	{
		for( int i = 0 ; i < this.itemTable.info.Length ; i++ )
		{
			this.itemTable.info[ i ].ConvertPlace();
			this.itemTable.info[ i ].ConvertPrice();
			this.itemTable.info[ i ].ConvertActParam();
		}

		// 各カテゴリテーブル設定
		this.wallpapers = Array.FindAll( this.itemTable.info, c => c.IsWallpaper );
		this.furnitures = Array.FindAll( this.itemTable.info, c => c.IsFurniture );
		this.specials = Array.FindAll( this.itemTable.info, c => c.IsSpecial );
	}

	// 総登録数を取得する
	public int GetCount()
	{
		return this.itemTable.info.Length;
	}

	// アイテム情報を取得する
	public ItemInfo GetInfo( int id )
	{
		// Returns the first item with the id, or null when there is none.
		return Array.Find( this.itemTable.info, c => c.Id == id );
	}

	// 登録されているアイテム情報 全てを取得する
	public ItemInfo[] GetAll()
	{
		return this.itemTable.info;
	}

	// ファイル名を取得する
	public string GetFileName( int id )
	{
		ItemInfo info = this.GetInfo( id );
		// Wallpapers load from Room_Materials/ and every other category from Room_Furnishings/.
		// The id must be in the table.
		string dir = info.IsWallpaper ? "Room_Materials/" : "Room_Furnishings/";
		return dir + info.File;
	}

	// アイテム名を取得する
	public string GetName( int id )
	{
		return this.GetInfo( id ).Name;
	}

	// アイテムのカテゴリを取得する
	public ItemCategory GetCategory( int id )
	{
		return this.GetInfo( id ).Cate;
	}

	// アイテムの配置区分を取得する
	public uint GetPlace( int id )
	{
		return this.GetInfo( id ).Place;
	}

	// アイコンの画像名を取得する
	public string GetIconName( int id )
	{
		ItemInfo info = this.GetInfo( id );
		return info.IconName;
	}

	// サムネイルの画像名を取得する
	public string GetThumbnailName( int id )
	{
		ItemInfo info = this.GetInfo( id );
		return info.ThumbnailName;
	}

	// 壁紙アイテムIdのランダム値を取得する
	public int GetRandomWallpaper()
	{
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
		// 1. At least one wallpaper must exist.
		int rnd = UnityEngine.Random.Range( 0, this.wallpapers.Length );
		return this.wallpapers[ rnd ].Id;
	}

	// 家具アイテムIdのランダム値を取得する
	public int GetRandomFurniture()
	{
		// At least one furniture item must exist for the index to be valid.
		int rnd = UnityEngine.Random.Range( 0, this.furnitures.Length );
		return this.furnitures[ rnd ].Id;
	}

	/// <summary>
	/// チケット情報を設定する
	/// </summary>
	/// <param name="json">josn文字列</param>
	public void SetupTicket( string json )
	{
		// Wrapped so that JsonUtility fills ticket.info from a top-level array.
		json = "{ \"info\": " + json + "}";
		this.ticketTable = JsonUtility.FromJson<ticket>( json );
		this.setupTicket();
	}

	//	API結果からチケット情報を設定する
	public bool SetupTicket( WebApiManager.ApiMaster.Response response )
	{
		// A null or empty list keeps any earlier ticket table and returns false.
		if( response.m_gasha_ticket != null && response.m_gasha_ticket.Length > 0 )
		{
			this.ticketTable = new ticket();
			int num = response.m_gasha_ticket.Length;
			this.ticketTable.info = new TicketInfo[ num ];

			for( int i = 0 ; i < num ; i++ )
			{				
				this.ticketTable.info[ i ] = new TicketInfo();
				this.ticketTable.info[ i ].TicketId = response.m_gasha_ticket[ i ].gasha_ticket_id;
				this.ticketTable.info[ i ].Name = response.m_gasha_ticket[ i ].gasha_ticket_name;
				this.ticketTable.info[ i ].GachaId = response.m_gasha_ticket[ i ].gasha_id;
				this.ticketTable.info[ i ].GachaType = response.m_gasha_ticket[ i ].gasha_type;
				// The end date is parsed with DateTime.Parse and stored in Unix seconds, the same
				// conversion the gacha table uses.
				this.ticketTable.info[ i ].EndTime = AppClient.GetUnixSeconds( DateTime.Parse( response.m_gasha_ticket[ i ].ed_date ) );
			}
			this.setupTicket();
			return true;
		}
		return false;
	}

	// テーブルセットアップ
	private void setupTicket()
	{
	}

	// チケット情報を取得する
	public TicketInfo GetTicket( int ticket_id )
	{
		// Returns the first ticket with the id, or null when there is none.
		return Array.Find( this.ticketTable.info, c => c.Id == ticket_id );
	}

	// 登録されているチケット情報  を全てを取得する
	public TicketInfo[] GetTicketAll()
	{
		return this.ticketTable.info;
	}

	#endregion
}
