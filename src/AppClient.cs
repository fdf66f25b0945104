/**
 *	アプリケーションマネージャ
 */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UI;
using Mansion3d;
using UnityEngine.Networking;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Bootstraps app-wide services and keeps the client's session state, as a singleton component that
/// also exposes static shortcuts over one AppSettings instance for player, character, mission,
/// mansion and option data. Awake creates the settings, WebApiManager and PurchasingManager. Start
/// runs the text table, server start and master data setups in parallel and then sets IsDataReady.
/// Each frame, Update drives the fade, back, restart and quit flags, the server date refresh
/// (ReqWebApiDate) and the interval and banner poll (ReqWebApiInterval). Web API flow errors reach
/// onFlowError, which sets restart flags that Update turns into the reStart coroutine; separate
/// methods pause and resume mansion and menu components.
/// </summary>
public class AppClient : EngineSingleton<AppClient>
{
	// ホームバナー
	private Dictionary<int, Texture> bannerTextures;
	/// <summary>
	/// Counts banner textures that were downloaded successfully; only loadBanners changes it, and
	/// only by increasing it.
	/// </summary>
	public int HomeBannerCount { get; private set; }

	const float LONG_PRESS_TIME = 0.5f;
	float longPress = LONG_PRESS_TIME;

	// シーン移行
	private bool isQuit = false;
	private bool isBack = false;
	/// <summary>
	/// While true, Update only advances the fade, so the back, restart and quit branches wait until
	/// the screen is black.
	/// </summary>
	private bool isFade = false;
	/// <summary>
	/// Public mirror of isRestart. It stays true until reStart has reloaded the master data, while
	/// isRestart is cleared as soon as Update starts the coroutine.
	/// </summary>
	public static bool IsRestart { get; private set; }
	private bool isRestart = false;
	/// <summary>
	/// Set by SetRestart; reStart uses it to decide whether to reload the title scene and what to
	/// pass to CoSetupMasterData.
	/// </summary>
	private bool isVersionException1 = false;

	// ダイアログ
	AppDialog appDialog;
	/// <summary>
	/// Set once startApiStart leaves its retry loop; nothing in this class sets it back to false.
	/// </summary>
	public static bool IsApiStartDone { get; private set; }

	/// <summary>
	/// Holds the coroutines started in Start so that Start can yield on each one.
	/// </summary>
	List<Coroutine> coSetup = new List<Coroutine>();

	//-----------------------------------------------

	public void OpenDialog( DialogInfo dialogInfo, float oz = 0.0f, bool unscaled = false )
	{
		// Reactivates any dialog already held, then Open starts a coroutine that replaces the held
		// dialog with a new instance.
		appDialog.SetActive( true );
		appDialog.Open( dialogInfo, oz, unscaled );
	}
	/// <summary>
	/// True from instantiation until the dialog is closed here or destroyed elsewhere; Unity's null
	/// check treats a destroyed component as null.
	/// </summary>
	public bool IsDialogActive { get { return appDialog.IsActive; } }
	/// <summary>
	/// Read it after IsDialogActive turns false; it is -1 when the dialog object was destroyed
	/// instead of being closed.
	/// </summary>
	public int DialogResult { get { return appDialog.Result; } }

    // テキストデータ
    public static GameObject RubyTextPrefab { get { return EngineSingleton<UIManager>.Instance.rubyTextPrefab; } }

    /// <summary>
    /// Component on the "AppDialog" child created in Start; it tracks one CommonDialog at a time in
    /// its dialog field.
    /// </summary>
    private class AppDialog : MonoBehaviour
    {
		private CommonDialog dialog;
		public bool IsActive { get { return ( dialog != null ); } }
		public int Result { get; private set; }
        public void Open( DialogInfo dialogInfo, float oz = 0.0f, bool unscaled = false ) { StartCoroutine( open( dialogInfo, oz, unscaled ) ); }
		/// <summary>
		/// Instantiates the common dialog prefab, waits for SetInfo, optionally moves its root,
		/// then waits until the dialog is destroyed or reports inactive and stores the result.
		/// </summary>
		public IEnumerator open( DialogInfo dialogInfo, float oz, bool unscaled = false )
		{
			GameObject dest = Instantiate<GameObject>( EngineSingleton<UIManager>.Instance.commonDialogPrefab );
			dialog = dest.GetComponent<CommonDialog>();
			// Must run before SetInfo so the dialog animation uses unscaled time, e.g. while
			// Time.timeScale is 0.
			if ( unscaled ) { dialog.SetAnimationUnscaled(); }
			SetActive( true );
			yield return dialog.SetInfo( dialogInfo );
			// Moves the prefab's "Root" child along z by oz; for example, a root at z = 0 with oz
			// = -10 ends at z = -10. It needs a child named "Root".
			if ( oz != 0.0f )
			{
				Transform root = dest.transform.Find( "Root" );
				Vector3 pos = root.localPosition;
				pos.z += oz;
				root.localPosition = pos;
			}
			// The dialog ends either by being destroyed, which Unity's == null detects, or by its
			// own IsActive turning false.
			yield return new WaitUntil( ()=>
			{
				return ( dialog == null || dialog.IsActive == false );
			});
			// The dialog closed itself but still exists, so its result is read before the instance
			// is destroyed and the reference cleared.
			if ( dialog != null )
			{
				Result = dialog.result;
				Destroy( dest );
				close();
			}
			else
			{
				// The instance was destroyed elsewhere, so no result can be read and -1 marks the
				// case.
				Result = -1;
			}
		}
		void close()
		{
			SetActive( false );
			dialog = null;
		}
		/// <summary>
		/// No-op when no dialog is held, which is why Start can call it before any dialog exists.
		/// </summary>
		public void SetActive( bool active )
		{
			if ( dialog != null ) { dialog.SetActive( active ); }
		}
    }

	//-----------------------------------------------

	// 汎用時間系
	public static DateTime CurrentDateTime { get { return WebApiManager.LastServerTime; } }

	/// <summary>
	/// Elapsed time since the epoch at the last known server time. For example, a server time of
	/// 1970-01-02 00:00 gives 1 day, which is 86400 seconds.
	/// </summary>
	public static TimeSpan CurrentUnixTime { get { return CurrentDateTime - BaseUnixTime; } }
	/// <summary>
	/// The cast truncates fractional seconds toward zero.
	/// </summary>
	public static long CurrentUnixSeconds { get { return (long)CurrentUnixTime.TotalSeconds; } }

	public static TimeSpan GetUnixTime( DateTime time ) { return time - BaseUnixTime; }
	public static long GetUnixSeconds( DateTime time ) { return (long)GetUnixTime( time ).TotalSeconds; }

	/// <summary>
	/// Epoch for every Unix conversion here. DateTime subtraction ignores Kind, so results are only
	/// as consistent as the clocks of the times passed in.
	/// </summary>
	public static DateTime BaseUnixTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

	// getUnixSecondsが更新されるたびにWebApiのサーバー時刻を要求する
	public enum ReqWebApiDateState { None = 0, Start, Wait, Done }

	/// <summary>
	/// None and Done idle until the date changes or the retry timer expires; Start makes Update
	/// launch coWebApiDate; Wait lasts until that coroutine sets Done or None.
	/// </summary>
	public static ReqWebApiDateState ReqWebApiDate { get; set; }
	/// <summary>
	/// Delay in seconds before a failed date request is tried again.
	/// </summary>
	const float WEBAPI_DATE_RETRY_INTERVAL = 10.0f;
	/// <summary>
	/// Counts down in Update only while it is above zero; zero means no retry is pending.
	/// </summary>
	float WebApiDateRetryTimer = 0.0f;

	// WebApiのサーバー時刻が更新されるたびにWebApiのinterval情報を取得する
	public static int ReqWebApiInterval { get; set; }
	/// <summary>
	/// Seconds between interval polls (15 minutes), counted from the end of each poll whether it
	/// succeeded or not.
	/// </summary>
	const float WEBAPI_INTERVAL_INTERVAL = 900.0f;
	float WebApiIntervalTimer = 0.0f;

	private AppSettings appSettings;
	/// <summary>
	/// Every static shortcut below goes through the singleton instance. reStart replaces
	/// appSettings with a new object, so references taken from these properties earlier go stale.
	/// </summary>
	public static AppSettings AppSettings { get { return EngineSingleton<AppClient>.Instance.appSettings; } }

	// オプション
	public static AppSettings.Option AppOptions { get { return AppSettings.option; } }

	// プレイヤー作成情報
	private static AppSettings.Player PlayerSettings { get { return AppSettings.player; } }

	// キャラ情報
	private static AppSettings.Characters CharacterData { get { return AppSettings.characters; } }

	// ストーリーカード進行状況データ
	private static AppSettings.MissionProgressTable MissionProgressTable { get { return AppSettings.missionProgressTable; } }

	// クエスト敵テーブル
	private static AppSettings.StoryCardEnemyTable StoryCardEnemyTable { get { return AppSettings.storycardEnemyTable; } }

	// キャラアイテムテーブル
	private static AppSettings.CharaItemTable CharaItemTable { get { return AppSettings.charaItemTable; } }

	// キャラ建設場オブジェ情報テーブル
	private static AppSettings.CharaRoomTable CharaRoomTable { get { return AppSettings.charaRoomTable; } }

	// 屋敷ステータス
	public static AppSettings.MansionStatus MansionStatus { get { return AppSettings.mansionStatus; } }

	// プレゼントボックス
	public static AppSettings.PresentBox PresentBox { get { return AppSettings.presentBox; } }

	// スポットチュートリアル
	public static SpotTutorial SpotTutorial { get { return AppOptions.SpotTutorial; } }

	//---------------------------------

	// プレイヤー名を保存する
	public static void SavePlayerName( string name )
	{
		// Updates the in-memory player settings, then saves the whole settings object.
		PlayerSettings.SetName( name );
		AppSettings.Save();
	}

	// プレイヤーの挨拶を保存する
	public static void SavePlayerGreetings( string greetings )
	{
		PlayerSettings.SetGreetings( greetings );
		AppSettings.Save();
	}

	// プレイヤーの誕生日を保存する
	public static void SavePlayerBirthday( string birthday )
	{
		PlayerSettings.SetBirthday( birthday );
		AppSettings.Save();
	}

	// プレイヤーの設定を保存する
	public static void SaveSettings()
	{
		// Copies the live PlayerData and CharacterDatabase into the settings before saving;
		// TickStamina calls this whenever stamina rises.
		PlayerSettings.SetData( ResourceManager.PlayerData );
		CharacterData.SetData( ResourceManager.CharacterDatabase );
		AppSettings.Save();
	}

	// プレイヤーの設定を読み込む
	public static void LoadUserData( WebApiManager.ApiPlayer.Response response = null )
	{
		// Passing no response lets AppSettings.Load decide where the data comes from.
		AppSettings.Load( response ); 
	}

	// プレイヤーの設定をプレイヤーデータに保存する
	public static void LoadPlayerData( PlayerData data )
	{
		// Reverse of SaveSettings: copies the stored settings into the runtime PlayerData.
		data.SetPlayerData( PlayerSettings );
		data.SetBattleData( PlayerSettings );
	}

	// プレイヤーのキャラクター設定を保存する
	public static void LoadCharacterData( CharacterDatabase data )
	{
		// オフラインで初回
		if ( CharacterData.IsInitialized == false ) { CharacterData.InitializeData( data ); }

		// Runs after the one-time initialization so the database always receives initialized
		// character data.
		data.SetCharacterData( CharacterData );
	}

	// プレイヤーのキャラクターのアイテム構成を取得する
	public static CharacterItem GetCharacterItem( ulong id ) { return CharaItemTable.FindData( id ); }

	// プレイヤーのキャラクターのアイテム構成を保存する( List<int> で保存 )
	public static void SaveCharacterItem( ulong id, List<int> list )
	{
		// Both overloads store the item layout under the character id and then persist it through
		// SaveCharaItems.
		CharaItemTable.SetData( id, list );
		AppSettings.SaveCharaItems();
	}

	// プレイヤーのキャラクターのアイテム構成を保存する( List<Mansion3d.MansionRoom.ObjInfo> で保存 )
	public static void SaveCharacterItem( ulong id, List<Mansion3d.MansionRoom.ObjInfo> list )
	{
		CharaItemTable.SetData( id, list );
		AppSettings.SaveCharaItems();
	}

	// プレイヤーのキャラクターのルームオブジェクトの情報を取得する
	public static CharacterRoom[] GetCharacterRooms() { return CharaRoomTable.rooms; }

	/// <summary>
	/// GetCharacterRoom and SetCharacterRoom work only in memory; call SaveCharacterRooms
	/// afterwards to persist, or use SaveCharacterRoom to do both.
	/// </summary>
	public static CharacterRoom GetCharacterRoom( int room ) { return CharaRoomTable.FindData( room ); }
	public static void SetCharacterRoom( int room, ulong id ) { CharaRoomTable.SetData( room, id ); }
	public static void SaveCharacterRooms() { AppSettings.SaveCharaRooms(); }

	public static void SaveCharacterRoom( int room, ulong id )
	{
		CharaRoomTable.SetData( room, id );
		AppSettings.SaveCharaRooms();
	}

	public static void LoadCharacterRoom( WebApiManager.U_Room[] u_room )
	{
		// Reads the table through the settings field directly; it is the same object the
		// CharaRoomTable property returns.
		AppSettings.charaRoomTable.Load( u_room );
	}

	// 編成中クエストIDをロードする
	public static int GetCurrentStoryCardId() { return AppOptions.CurrentStorycard[0]; }

	// 編成中クエストの現在挑戦ミッションインデックスをロードする
	public static int GetCurrentStoryCardMissionId() { return AppOptions.CurrentStorycard[1]; }

	// 編成中クエストID、現在挑戦ミッションインデックスをセットする
	public static void SetCurrentStoryCard( StoryCardInfo card ) { SetCurrentStoryCard( card.Id, card.CurrentMissionId ); }
	/// <summary>
	/// Element 0 of CurrentStorycard holds the card id and element 1 the mission index. Nothing is
	/// saved here; SaveOptions persists it.
	/// </summary>
	public static void SetCurrentStoryCard( int card_id, int mission_id )
	{
		AppOptions.CurrentStorycard[0] = card_id;
		AppOptions.CurrentStorycard[1] = mission_id;
	}

	// クエストミッションの進行状況を取得する
	public static MissionProgress GetMissionProgress( MissionInfo mission )
	{
		return MissionProgressTable.FindData( mission.storyCard.Id, mission.Id );
	}
	public static MissionProgress GetMissionProgress( StoryCardInfo card )
	{
		// Looks up by the card's progress mission_idx, while SetCurrentStoryCard(StoryCardInfo)
		// stores CurrentMissionId.
		return MissionProgressTable.FindData( card.Id, card.progress.mission_idx );
	}
	public static MissionProgress GetMissionProgress( int card_id, int mission_id )
	{
		return MissionProgressTable.FindData( card_id, mission_id );
	}
	/// <summary>
	/// Stores the progress in memory only; SaveMissionProgress persists it.
	/// </summary>
	public static void SetMissionProgress( MissionProgress progress ) { MissionProgressTable.SetData( progress ); }

	// クエストミッションの進行状況テーブルをリセットする
	public static void ResetMissionProgress() { MissionProgressTable.ResetData(); }

	// クエストミッションの進行状況を保存する
	public static void SaveMissionProgress() { AppSettings.SaveMissionProgress(); }

	// クエストでプレイヤーが選択した敵を取得する
	public static StoryCardEnemy GetStoryCardEnemy( int card_id )
	{
		return StoryCardEnemyTable.FindData( card_id );
	}

	// クエストでプレイヤーが選択した敵をセットする
	public static void SetStoryCardEnemy( int card_id, ulong enemy_id )
	{
		// In-memory only; SaveStoryCardEnemy persists the table.
		StoryCardEnemyTable.SetData( card_id, enemy_id );
	}

	// クエストでプレイヤーが選択した敵のテーブルをリセットする
	public static void ResetStoryCardEnemy() { StoryCardEnemyTable.ResetData(); }
	
	// クエストでプレイヤーが選択した敵のテーブルを保存する
	public static void SaveStoryCardEnemy() { AppSettings.SaveStoryCardEnemy(); }
	
	// クエストでプレイヤーが選択した敵のテーブルをロードする
	public static void LoadStoryCardEnemy() { AppSettings.LoadStoryCardEnemy(); }

	// プレイヤーの情報をロードする
	public static void LoadPlayer( WebApiManager.U_Player u_player, bool isUpdateCoin = true )
	{
		// isUpdateCoin is passed through to PlayerSettings.LoadPlayer unchanged.
		PlayerSettings.LoadPlayer( u_player, isUpdateCoin );
	}

	// 屋敷ステータスをロードする
	public static void LoadMansionStatus( WebApiManager.U_Player u_player, WebApiManager.U_Room[] u_room )
	{
		MansionStatus.Load( u_player, u_room );
	}

	// プレイヤーのユニット編成をロードする
	public static void LoadPlayerUnitSet( WebApiManager.U_UnitSet u_unit_set )
	{
		PlayerSettings.LoadUnitSet( u_unit_set );
	}
	
	// プレイヤーのお気に入りユニットをセットする
	public static void LoadPlayerUnitFavorite( ulong unit_id )
	{
		// Wraps a bare unit id in a U_UnitFavorite that sets only unit_id, so both overloads share
		// one load path.
		PlayerSettings.LoadUnitFavorite( new WebApiManager.U_UnitFavorite(){ unit_id = unit_id } );
	}
	public static void LoadPlayerUnitFavorite( WebApiManager.U_UnitFavorite u_unit_favorite )
	{
		PlayerSettings.LoadUnitFavorite( u_unit_favorite );
	}

	// プレイヤーのユニットデータを読み込む
	public static void LoadPlayerUnits( WebApiManager.U_Unit[] u_unit, bool _add = false )
	{
		// _add is passed through. Afterwards the same units are loaded into CharacterData and
		// pushed into ResourceManager.CharacterDatabase so both stay in step.
		PlayerSettings.LoadUnits( u_unit, _add );

		// キャラクターデータもロード
		CharacterData.Load( u_unit );
		LoadCharacterData( ResourceManager.CharacterDatabase );
	}

	// プレイヤーのユニットの獲得状況を取得する
	public static ulong[] GetPlayerUnitAll() { return PlayerSettings.Units.Ids; }

	// プレイヤーのユニットの獲得状況を取得する
	public static ulong GetPlayerUnit( ulong unit_id ) { return PlayerSettings.FindUnit( unit_id ); }

	// プレイヤーのユニットの獲得を登録する
	public static void AddPlayerUnit( ulong unit_id ) { PlayerSettings.SetUnit( unit_id ); }

	// プレイヤーのユニットを売却する
	public static void RemovePlayerUnit( ulong unit_id ) { PlayerSettings.RemoveUnit( unit_id ); }

	// プレイヤーのユニットを初期所持数まで削る
	public static void ResetPlayerUnitToMinimum() { PlayerSettings.ResetToMinimumUnit(); }

	// プレイヤーのユニット獲得状況を保存する
	public static void SavePlayerUnit() { PlayerSettings.Save(); }
	
	// プレイヤーのアイテムデータを読み込む
	public static void LoadPlayerItems( WebApiManager.U_Item[] u_item, bool _add = false )
	{
		PlayerSettings.LoadItems( u_item, _add );
	}

	// プレイヤーのアイテムの獲得状況を取得する
	public static int[] GetPlayerItemAll() { return PlayerSettings.Items.Ids; }

	// プレイヤーのアイテムの獲得状況を取得する
	public static int GetPlayerItem( int item_id ) { return PlayerSettings.FindItem( item_id ); }

	// プレイヤーのアイテムの獲得を登録する
	public static void AddPlayerItem( int item_id ) { PlayerSettings.SetItem( item_id ); }

	// プレイヤーのアイテム獲得状況を保存する
	public static void SavePlayerItem() { PlayerSettings.Save(); }

	// プレイヤーの獲得済み壁紙をランダム取得する
	public static int GetPlayerRandomWallpaper() { return PlayerSettings.Items.GetRandomWallpaper(); }

	// プレイヤーの獲得済み家具をランダム取得する
	public static int GetPlayerRandomFurniture() { return PlayerSettings.Items.GetRandomFurniture(); }

	// プレイヤーのチケットデータを読み込む
	public static void LoadPlayerTickets( WebApiManager.U_GashaTicket[] u_gasha_ticket, bool _add = false )
	{
		PlayerSettings.LoadTickets( u_gasha_ticket, _add );
	}

	// プレイヤーのチケット獲得状況を取得する
	public static AppSettings.TicketList.Ticket[] GetPlayerTicketAll() { return PlayerSettings.Tickets.ticket; }

	// プレイヤーのチケット獲得状況を取得する
	public static AppSettings.TicketList.Ticket GetPlayerTicket( int ticket_id ) { return PlayerSettings.FindTicket( ticket_id ); }

	// プレイヤーのチケットの獲得を登録する
	public static void AddPlayerTicket( int ticket_id, int num ) { PlayerSettings.SetTicket( ticket_id, num ); }

	// プレイヤーのチケット獲得状況を保存する
	public static void SavePlayerTicket() { PlayerSettings.Save(); }

	//----

	public static void SavePlayerSettings()
	{
		// Unlike SaveSettings, this copies only PlayerData and persists through
		// PlayerSettings.Save instead of AppSettings.Save.
		PlayerSettings.SetData( ResourceManager.PlayerData );
		PlayerSettings.Save();
	}

	public static bool IsTutorialGashaDecided { get { return PlayerSettings.TutorialGashadecideFlag; } }

	// 屋敷の情報を取得する (レベル)
	public static int GetMansionLevel() { return AppSettings.mansionStatus.Level; }

	// 指定経験値ポイントから算出される屋敷レベルをロードする
	public static int GetMansionLevelByExp( ulong exp )
	{
		// Uses the mansion master data, not the saved status, so any exp value can be converted.
		return ResourceManager.MansionDatabase.GetMansionLevelByExp( exp );
	}

	// 屋敷の情報を取得する (経験値ポイント)
	public static ulong GetMansionExp() { return AppSettings.mansionStatus.Exp; }
	
	// 屋敷の情報を加算する (経験値ポイント)
	public static void AddMansionExp( int exp ) { AppSettings.mansionStatus.AddExp( exp ); }
	
	// 屋敷の情報をセットする (経験値ポイント)
	public static void SetMansionExp( ulong exp ) { AppSettings.mansionStatus.SetExp( exp ); }
	// 指定部屋を解放する
	public static void OpenMansionRoom( int room_id )
	{
		AppSettings.mansionStatus.Open( room_id );
	}

	// 屋敷の経験値を最大にする
	public static void SetMansionExpToMax() { AppSettings.mansionStatus.ToMax(); }

	// 屋敷ステータスを保存する
	public static void SaveMansionStatus() { AppSettings.SaveMansionStatus(); }

	// オプションを保存する
	public static void SaveOptions() { AppSettings.SaveOptions(); }

	// 管理類

	public static bool IsBackButton() { return InputManager.GetKeyUp( KeyCode.Escape ); }
	/// <summary>
	/// False while the master data is loading in Start and again during reStart; Update ticks
	/// stamina only while it is true.
	/// </summary>
	public static bool IsDataReady { get; private set; } = false;
	
	// 通知を登録する
	void Awake()
	{
		// 通知を登録する
		LocalNotification.Register();
		// Clears notifications scheduled at the last pause or quit, since the app is now running.
		cancelLocalNotification();

		appSettings = new AppSettings();
		// First load of the options; reStart later creates a new AppSettings and calls
		// LoadOptions(true, uuid).
		appSettings.LoadOptions( false );

		// WebApiマネージャーを生成する
		EngineSingleton<WebApiManager>.CreateInstance();
		// Connects web API flow errors to the restart path below.
		WebApiManager.OnFlowError = onFlowError;

		// 課金管理クラスを生成
		EngineSingleton<PurchasingManager>.CreateInstance();

		// ホームバナー
		bannerTextures = new Dictionary< int, Texture >();
	}

	// 管理類初期化処理
	IEnumerator Start()
	{
		// -------------------------- ↓ ここから起動時に１度しか呼ばれない

		coSetup = new List<Coroutine>();

		// テキストデータのセットアップ
		coSetup.Add( StartCoroutine( ResourceManager.Instance.CoSetupTextTable( false ) ) );

		// 初期化(自分で破棄しない)
		GameObject go = new GameObject( "AppDialog" );
		// The dialog host is parented here, so it lives exactly as long as the AppClient object.
		go.transform.SetParent( transform );
		appDialog = go.AddComponent<AppDialog>();
		// No dialog exists yet, so this only sets the host up with nothing shown.
		appDialog.SetActive( false );

		coSetup.Add( StartCoroutine( startApiStart() ) );
		// Kept in a field so that reStart can stop this setup if a restart happens before it
		// finishes.
		co_setup_masterData = ResourceManager.Instance.CoSetupMasterData( false );
		coSetup.Add( StartCoroutine( co_setup_masterData ) );
		int len = coSetup.Count;
		// All three coroutines are already running concurrently, so yielding on each in turn only
		// waits until every one has finished.
		for ( int i = 0; i < len; i++ ) { yield return coSetup[ i ]; }
		// Cleared so that a later reStart does not try to stop a finished setup.
		co_setup_masterData = null;

		// -------------------------- ↑ ここまで起動時に１度しか呼ばれない

		IsDataReady = true;
	}

    private static int[] egoh = new int[] { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };
    public string hoge {
        get {
            var len = egoh.Length;
            var chars = new char[ len ];
            for ( int i = 0; i < len; i++ ) {
                chars[ i ] = (char)( egoh[ i ] ^ ~-piyo[ i ] );
            }
            return new string( chars );
        }
    }
    private static int[] aguf = new int[] { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };
    public string fuga {
        get {
            var len = aguf.Length;
            var chars = new char[ len ];
            for ( int i = 0; i < len; i++ ) {
                chars[ i ] = (char)( aguf[ i ] ^ ~-piyo[ i ] );
            }
            return new string( chars );
        }
    }
    private static int[] piyo = new int[] { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };

	// Webサーバー初期化処理
	IEnumerator startApiStart()
	{
		// Retries with no delay other than the request itself, until the server answers OK or
		// VersionException with error code 1.
		while ( true )
		{
			// サーバー起動通信
			var webApiStart = WebApiManager.StartApiStart();
			yield return new WaitUntil(()=>
			{
				return webApiStart.IsDone;
			});
			if ( webApiStart.StatusCode == WebApiStatus.OK ) { break; }
			// VersionException code 1 also ends the loop, so start-up is not blocked; that case is
			// handled elsewhere through SetRestart.
			if ( webApiStart.StatusCode == WebApiStatus.VersionException && webApiStart.ErrorCode == 1 ) { break; }
		}
		IsApiStartDone = true;
	}

	// 再起動処理
	IEnumerator reStart()
	{
		// ユーザーデータのセットアップ中断
		if ( co_setup_masterData != null )
		{
			// Stopping by the stored enumerator stops whichever coroutine is running it.
			StopCoroutine( co_setup_masterData );
			co_setup_masterData = null;
		}

		// 未使用メモリの解放
		Resources.UnloadUnusedAssets();

		// セットアップし直す
		string sceneName = SceneManager.GetActiveScene().name;
		// Version exception 1 on the title scene keeps the scene; on any other scene it reloads
		// the title. Any other error always reloads the title and first stops the BGM if the title
		// is showing.
		bool loadScene = false;
		if ( isVersionException1 == true )
		{
			// タイトル以外ならシーン遷移させる
			if ( sceneName != "TitleScene" ) { loadScene = true; }
		}
		else
		{
			// タイトルならBGMを止める
			if ( sceneName == "TitleScene" ) { CriAudioManager.Instance.StopBGM(); }

			loadScene = true;
		}

		if ( loadScene == true )
		{
			// ユーザー設定をロードし直す( もう一度 StartApiStart() を呼ばせる )
			string uuid = appSettings.option.Uuid;
			appSettings = new AppSettings();
			appSettings.LoadOptions( true, uuid );

			// タイトルシーンへ遷移する
			SceneManager.LoadScene( "TitleScene" );
		}

		// Master data is reloaded whether or not the scene changed, with IsDataReady false in
		// between so that stamina ticking pauses.
		IsDataReady = false;
		ResourceManager.Instance.OnLogout();
		// The flag is true only for version exception 1 on the title scene, the one case where the
		// scene was not reloaded.
		co_setup_masterData = ResourceManager.Instance.CoSetupMasterData( isVersionException1 && sceneName == "TitleScene" );
		yield return co_setup_masterData;
		IsDataReady = true;
		// Cleared last, so IsRestart stays true for the whole reload.
		IsRestart = false;
	}
    IEnumerator co_setup_masterData;

	//

	void Update()
	{
		// プレイヤーデータが必要なのでマスターをロードしているか？で判断する
		if ( IsDataReady == true && ResourceManager.IsPlayerDataReady ) { TickStamina(); }

		// Branch order sets priority: fade first, then back, then restart, then quit; at most one
		// runs per frame.
		if ( isFade == true )
		{
			// A visible screen (None) or a FadeIn is turned into a FadeOut to black over 1 second.
			// Reaching Black ends the wait, and the pending restart or quit runs on a later frame.
			if ( UIManager.FadeController.CurrentState == FadeController.EState.FadeIn || UIManager.FadeController.CurrentState == FadeController.EState.None ) { UIManager.FadeController.StartState( FadeController.EState.FadeOut, true, 1.0f ); }
			else if ( UIManager.FadeController.CurrentState == FadeController.EState.Black ) { isFade = false; }
		}
		else if ( isBack == true )
		{
			// Cleared first so a back request is handled once; the action depends on the active
			// scene.
			isBack = false;

			var sceneBase = Engine.SceneBase;
			switch ( SceneManager.GetActiveScene().name )
			{
				case "TitleScene":

					// タイトルシーンでは終了する

					isQuit = true;
					break;
				case "HomeScene":

					// ホームシーンではタイトルシーンに遷移する

					if ( sceneBase != null ) { ((HomeScene)sceneBase).GotoTitle(); }
					break;
				default:
					// 他のシーンでは１つ前のシーンに戻る

					if ( sceneBase != null )
					{
						DestroyImmediate( sceneBase.gameObject );

						// ホームシーンがビルドに含まれているか？で判断する
						if ( SceneUtility.GetBuildIndexByScenePath( "Assets/Scenes/HomeScene.unity" ) >= 0 )
						{
							sceneBase.LoadLevel( "HomeScene" );
						}
						else
						{
							// アセットバンドルを使うシーンはAssets/Scenesにないので前のシーンに戻れない
							SetRestart();
						}
					}
					break;
			}
		}
		else if ( isRestart == true )
		{
			// Cleared before the coroutine starts so that Update launches reStart only once per
			// request.
			isRestart = false;
			StartCoroutine( reStart() );
		}
		else if ( ( isQuit == true ) && ( SocialPlatform.IsBusy == false ) )
		{
			// Deferred while SocialPlatform is busy and retried each frame until it is idle.
			Application.Quit();
			isQuit = false;
		}

		//

		if ( isQuit == false )
		{
			//----------------------------------
			// 日付要求の処理

			switch ( ReqWebApiDate )
			{
			// Covers None and Done: a changed date starts a new request at once; otherwise a
			// pending retry timer counts down.
			default:
				// 日付が変わったら
				if ( WebApiManager.IsDateChanged == true ) { ReqWebApiDate = ReqWebApiDateState.Start; }
				else
				{
					// After a failure the timer is set to 10; once about 10 seconds of frame time
					// has passed it drops below zero and the state becomes Start.
					if ( WebApiDateRetryTimer > 0.0f )
					{
						WebApiDateRetryTimer -= Time.deltaTime;
						if ( WebApiDateRetryTimer < 0.0f )
						{
							WebApiDateRetryTimer = 0.0f;
							ReqWebApiDate = ReqWebApiDateState.Start;
						}
					}
				}
				break;
			case ReqWebApiDateState.Start:
				StartCoroutine( coWebApiDate() );
				// Wait keeps Update from starting another request while this one is in flight.
				ReqWebApiDate = ReqWebApiDateState.Wait;
				break;

			case ReqWebApiDateState.Wait:
				break;
			}


			//----------------------------------
			// インターバル要求の処理

			// 再ログイン後
			if ( ReqWebApiInterval > 0 )
			{
				// A positive value means a poll is due, but it starts only in the home or puzzle
				// scene; in other scenes it stays due and is checked every frame.
				switch ( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name )
				{
				case "HomeScene":
				case "PuzzleScene":
					StartCoroutine( coWebApiInterval() );
					// -1 marks a poll in flight; coWebApiInterval sets the value back to 0 when
					// the request finishes.
					ReqWebApiInterval = -1;
					break;
				}
			}
			else if ( ReqWebApiInterval == 0 )
			{
				// At 0 the 900 second timer counts down and then marks the next poll as due by
				// setting 1.
				if ( WebApiIntervalTimer > 0.0f )
				{
					WebApiIntervalTimer -= Time.deltaTime;
					if ( WebApiIntervalTimer < 0.0f )
					{
						WebApiIntervalTimer = 0.0f;
						ReqWebApiInterval = 1;
					}
				}
			}
		}
	}

	// サーバー日付要求の処理
	IEnumerator coWebApiDate()
	{
		// 日付更新の要求を消す
		WebApiManager.IsDateChanged = false;
		// Clearing IsDateChanged first means a date change during the request triggers a new one.
		WebApiManager.EnableUpdateFriendFollowerIds = true;

		// 日付をサーバーから取得して保存しておく
		var webApiDate = WebApiManager.StartApiDate();
		yield return new WaitUntil(()=>
		{
			return webApiDate.IsDone;
		});
		if ( webApiDate.StatusCode == WebApiStatus.OK )
		{
			ReqWebApiDate = ReqWebApiDateState.Done;
			// The first successful date fetch starts interval polling if no poll is pending and
			// the timer is idle.
			if ( ( ReqWebApiInterval == 0 ) && ( WebApiIntervalTimer == 0.0f ) ) { ReqWebApiInterval = 1; }
		}
		else
		{
			ReqWebApiDate = ReqWebApiDateState.None;
			// Falls back to None with a 10 second retry, which the default branch of Update counts
			// down.
			WebApiDateRetryTimer = WEBAPI_DATE_RETRY_INTERVAL;
		}
	}

	// サーバーインターバル情報取得処理
	IEnumerator coWebApiInterval()
	{
		var webApiInterval = WebApiManager.StartApiInterval();
		yield return new WaitUntil(()=>
		{
			return webApiInterval.IsDone;
		});
		// Reset whatever the status, and the timer below restarts too, so a failed poll also waits
		// 900 seconds.
		ReqWebApiInterval = 0;
		if ( webApiInterval.StatusCode == WebApiStatus.OK )
		{
			var response = webApiInterval.ResponseData;
			// Banners download in their own coroutine, so this poll does not wait for the images.
			StartCoroutine( loadBanners( response.m_banner ) );
		}
		WebApiIntervalTimer = WEBAPI_INTERVAL_INTERVAL;
	}

	// バナーをロードする
	IEnumerator loadBanners( WebApiManager.M_Banner[] m_banners )
	{
		int len = m_banners.Length;
		for ( int i = 0; i < len; i++ )
		{
			WebApiManager.M_Banner m_banner = m_banners[ i ];
			// Ids already cached are skipped. A failed download adds no entry, so that banner is
			// tried again on the next poll.
			if ( bannerTextures.ContainsKey( m_banner.banner_id ) == false )
			{
				using ( UnityWebRequest www = UnityWebRequestTexture.GetTexture( m_banner.banner_url ) )
				{
					yield return www.SendWebRequest();

					if ( www.isNetworkError || www.isHttpError )
					{
					}
					else
					{
						// Add cannot collide here, because only ids missing from the cache reach
						// this point.
						bannerTextures.Add( m_banner.banner_id, DownloadHandlerTexture.GetContent( www ) );
						HomeBannerCount ++;
					}
				}
			}
		}
	}

	public Texture GetHomeBanner( int banner_id )
	{
		Texture texture;
		// Returns null for ids that are not yet downloaded or whose download failed.
		if ( bannerTextures.TryGetValue( banner_id, out texture ) ) { return texture; }


		return null;
	}

	void TickStamina()
	{
		// May run before ResourceManager exists, so it stops early instead of touching PlayerData.
		if ( EngineSingleton<ResourceManager>.IsInstanced == false ) { return; }

		var pd = ResourceManager.PlayerData;
		// Nothing to recover at or above the maximum.
		if ( pd == null || pd.Stamina >= PlayerData.MaxHeart ) { return; }

		int oldStamina = pd.Stamina;
		pd.TickStaminaTimer();
		// Saves only when the tick actually raised stamina, e.g. from 4 to 5, not on every frame.
		if ( oldStamina < pd.Stamina ) { SaveSettings(); }
	}

	/// <summary>
	/// Fades to black before quitting; Update quits only after the fade reaches black and
	/// SocialPlatform is idle.
	/// </summary>
	public void Quit()
	{
		// 終了時にフェードあり
		isFade = true;
		isQuit = true;
	}

	void OnApplicationFocus( bool hasFocus )
	{
	}

	void OnApplicationPause( bool pauseStatus )
	{
		// Pausing schedules the stamina notification once the engine is set up; resuming cancels
		// the scheduled notifications.
		if ( pauseStatus )
		{
			// スタミナ回復通知を送る
			if ( Engine.HasSetup ) { sendLocalNotification(); }
		}
		else
		{
			// スタミナ回復通知を消す
			cancelLocalNotification();
		}
	}

	void OnApplicationQuit()
	{
		// スタミナ回復通知を送る
		sendLocalNotification();
	}

	// ローカル通知を送る
	void sendLocalNotification()
	{
		// スタミナ上限回復通知
		if ( AppOptions.StaminaMaxNotify == true )
		{
			// スタミナ回復時刻を取得する
			PlayerData playerData = ResourceManager.PlayerData;
			// Needs both the player data and the text database for the message; otherwise nothing
			// is scheduled.
			if ( playerData != null && ResourceManager.TextDatabase != null )
			{
				// The recovery time is truncated to int; zero or less means there is nothing to
				// notify.
				int staminaMaxRecoveryTime = (int)playerData.StaminaMaxRecoveryTime;

				if ( staminaMaxRecoveryTime > 0 )
				{
					int notifyId = (int)LocalNotifyId.StaminaMax;
					string message = ResourceManager.TextDatabase.GetBuiltInText( "LocalNotifyStaminaMax" );

					LocalNotification.Send( notifyId, staminaMaxRecoveryTime, message );
				}
			}
		}
	}
	
	void cancelLocalNotification()
	{
		// Passes the member count of LocalNotifyId, which is 2 here.
		LocalNotification.CancelAll( Utils.EnumLength<LocalNotifyId>() );
	}
	
	public enum LocalNotifyId { Test = 0, StaminaMax = 1, }

	/// <summary>
	/// Nesting count for PauseMansion and ResumeMansion; components are toggled only on the 0 to 1
	/// and 1 to 0 transitions.
	/// </summary>
	int pauseRef = 0;

	// ポーズ
	MansionScene mansion3d;
	Behaviour[] components;
	public void PauseMansion()
	{
		// Only the first pause in a nested series disables components; later calls only raise the
		// count.
		if ( ++pauseRef == 1 )
		{
			var _mansion3d = HomeScene.MansionModel;
			if ( _mansion3d != null )
			{
				mansion3d = _mansion3d.GetComponent<MansionScene>();
				if ( mansion3d != null ) { mansion3d.enabled = false; }

				// Disables only behaviours that are enabled now, so resume re-enables only what
				// was turned off. Visual, camera, light, audio listener and UI types are kept on
				// so the scene still renders.
				components = Array.FindAll( _mansion3d.GetComponentsInChildren<Behaviour>(), com=>{ return (
					com.enabled == true &&
					( ! com.GetType().Equals( typeof( CanvasGroup ) ) ) && // 画面全体の状態
					( ! com.GetType().Equals( typeof( UnityEngine.Camera ) ) )&& // カメラ
					( ! com.GetType().Equals( typeof( Light ) ) ) && // ライト
					( ! com.GetType().Equals( typeof( UnityEngine.UI.Image ) ) ) && // 画像
					( ! com.GetType().Equals( typeof( UnityEngine.UI.RawImage ) ) ) && // 画像( 動画? )
					( ! com.GetType().Equals( typeof( UnityEngine.UI.Text ) ) ) && // テキスト
					( ! com.GetType().Equals( typeof( UnityEngine.UI.Mask ) ) ) && // マスク
					( ! com.GetType().Equals( typeof( TMPro.TextMeshProUGUI ) ) ) && // メッシュテキスト
					( ! com.GetType().Equals( typeof( GUILayer ) ) ) && // GUI
					( ! com.GetType().Equals( typeof( FlareLayer ) ) )&& // フレア
					( ! com.GetType().Equals( typeof( AudioListener ) ) ) // リスナー
				);} );
			}
			if ( components != null ) { for ( int i = 0, len = components.Length; i < len; i++ ) { Behaviour com = components[ i ]; com.enabled = false; } }

			// ヘッダー・フッター
			var headerFooter = GameObject.Find( "HomeSceneRoot/HeaderFooter" );
			if ( headerFooter != null )
			{
				// Header and footer behaviours are filtered the same way, with canvas types kept
				// on so the UI stays drawn.
				components2 = Array.FindAll( headerFooter.GetComponentsInChildren<Behaviour>(), com=>{ return (
					com.enabled == true &&
					( ! com.GetType().Equals( typeof( CanvasGroup ) ) ) && // 画面全体の状態
					( ! com.GetType().Equals( typeof( Canvas ) ) ) && // キャンバス
					( ! com.GetType().Equals( typeof( CanvasResizer ) ) ) && // キャンバスリサイザー
					( ! com.GetType().Equals( typeof( UnityEngine.UI.CanvasScaler ) ) ) && // キャンバススケーラー
					( ! com.GetType().Equals( typeof( UnityEngine.UI.Image ) ) ) && // 画像
					( ! com.GetType().Equals( typeof( UnityEngine.UI.RawImage ) ) ) && // 画像( 動画? )
					( ! com.GetType().Equals( typeof( UnityEngine.UI.Text ) ) ) && // テキスト
					( ! com.GetType().Equals( typeof( UnityEngine.UI.Mask ) ) ) && // マスク
					( ! com.GetType().Equals( typeof( TMPro.TextMeshProUGUI ) ) ) // メッシュテキスト
				);} );
			}
			if ( components2 != null ) { for ( int i = 0, len = components2.Length; i < len; i++ ) { Behaviour com = components2[ i ]; com.enabled = false; } }
		}
	}
	Behaviour[] components2;
	public void ResumeMansion()
	{
		// Restores everything once the count reaches zero; extra resume calls clamp the count at 0
		// and find nothing to restore.
		if ( --pauseRef <= 0 )
		{
			pauseRef = 0;
			if ( mansion3d != null )
			{
				mansion3d.enabled = true;
				mansion3d = null;
			}
			if ( components != null )
			{
				for ( int i = 0, len = components.Length; i < len; i++ ) { components[ i ].enabled = true; }
				components = null;
			}
			if ( components2 != null )
			{
				for ( int i = 0, len = components2.Length; i < len; i++ ) { components2[ i ].enabled = true; }
				components2 = null;
			}
		}
	}

	//

	public void PauseMenuWindow( GameObject menuWindow = null )
	{
		// Falls back to finding the spawned "MenuWindow(Clone)" by name when no window is passed
		// in.
		var _menuWindow = ( menuWindow != null ) ? menuWindow : GameObject.Find( "MenuWindow(Clone)" );
		if ( _menuWindow != null )
		{
			components3 = Array.FindAll( _menuWindow.GetComponentsInChildren<Behaviour>(), com=>{ return (
				com.enabled == true &&
				( ! com.GetType().Equals( typeof( CanvasGroup ) ) ) && // 画面全体の状態
				( ! com.GetType().Equals( typeof( Canvas ) ) ) && // キャンバス
				( ! com.GetType().Equals( typeof( CanvasResizer ) ) ) && // キャンバスリサイザー
				( ! com.GetType().Equals( typeof( UnityEngine.UI.CanvasScaler ) ) ) && // キャンバススケーラー
				( ! com.GetType().Equals( typeof( UnityEngine.UI.Image ) ) ) && // 画像
				( ! com.GetType().Equals( typeof( UnityEngine.UI.RawImage ) ) ) && // 画像( 動画? )
				( ! com.GetType().Equals( typeof( UnityEngine.UI.Text ) ) ) && // テキスト
				( ! com.GetType().Equals( typeof( UnityEngine.UI.Mask ) ) ) && // マスク
				( ! com.GetType().Equals( typeof( TMPro.TextMeshProUGUI ) ) ) // メッシュテキスト
			);} );
		}
		// Not reference counted: ResumeMenuWindow re-enables the list stored by the latest call.
		if ( components3 != null ) { for ( int i = 0, len = components3.Length; i < len; i++ ) { Behaviour com = components3[ i ]; com.enabled = false; } }
	}
	Behaviour[] components3;
	public void ResumeMenuWindow()
	{
		if ( components3 != null )
		{
			for ( int i = 0, len = components3.Length; i < len; i++ ) { components3[ i ].enabled = true; }
			components3 = null;
		}
	}

	//

	IEnumerator onFlowError( WebApiStatus statusCode, int errorCode )
	{
		// フェードあり
		isFade = SceneManager.GetActiveScene().name != "TitleScene";

		SetRestart( statusCode, errorCode );
		yield break;
	}

	public void SetRestart( WebApiStatus statusCode, int errorCode )
	{
		// Logs out first; Update then sees isRestart and runs reStart on a later frame, after any
		// fade has finished.
		WebApiManager.Logout();
		isRestart = true;
		IsRestart = true;
		// Records whether this was version exception code 1, which reStart treats differently.
		isVersionException1 = ( statusCode == WebApiStatus.VersionException && errorCode == 1 );
	}

	/// <summary>
	/// Restart for a non-error cause, such as a scene that cannot go back to home; OK and 0 make
	/// isVersionException1 false.
	/// </summary>
	public void SetRestart() { SetRestart( WebApiStatus.OK, 0 ); }
}
