using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's client of its server. Each request is posted as JSON to BaseURL + "api/" + its name
/// and polled by the caller through IsDone; the answer's HTTP status is the WebApiStatus.
/// </summary>
public partial class WebApiManager : EngineSingleton<WebApiManager>
{
	// サーバーのアドレス(起動時に設定)
	public static string BaseURL { get; set; }

	// 共通状態(Logoutでクリア)
	public static DateTime LastServerTime { get; set; }
	public static bool IsDateChanged { get; set; }
	public static bool IsAuthorized { get; set; }
	public static long PublicId { get; set; }
	public static int PresentBoxCount { get; set; }
	public static int LoginBonusCount { get; set; }
	public static U_LoginBonus[] LoginBonusState { get; set; }
	public static int ChallengeClearCount { get; set; }
	public static int BeneCount { get; set; }
	public static U_VisitPlayer GuestPlayer { get; set; }
	public static bool IsShopOpen { get; set; }
	// The follower ids are asked again only once per day.
	public static bool EnableUpdateFriendFollowerIds { get; set; }

	// Called as a coroutine when the server tells the client to start over.
	public static Func<WebApiStatus, int, IEnumerator> OnFlowError { get; set; }

	static M_LoginBonus[] loginBonusTable;
	static ApiPuzzleResult.Response puzzleResultResponse;
	static ApiFriendFollowerIds friendFollowerIds;

	public static void Logout()
	{
		LastServerTime = default( DateTime );
		IsDateChanged = false;
		IsAuthorized = false;
		PublicId = 0L;
		PresentBoxCount = 0;
		LoginBonusCount = 0;
		LoginBonusState = null;
		ChallengeClearCount = 0;
		BeneCount = 0;
		GuestPlayer = null;
		IsShopOpen = false;
		EnableUpdateFriendFollowerIds = false;
		loginBonusTable = null;
		puzzleResultResponse = null;
		friendFollowerIds = null;
	}

	public static M_LoginBonus GetLoginBonusTable( int login_bonus_id )
	{
		return Array.Find( loginBonusTable, c => c.login_bonus_id == login_bonus_id );
	}

	public static ApiPuzzleResult.Response GetPuzzleResultResponse()
	{
		return puzzleResultResponse;
	}

	// 全てのレスポンスに付く値
	[Serializable]
	class Common
	{
		public string server_time;
		public int error_code;

		// The player's rows that the request changed.
		public U_Player u_player;
		public U_Unit[] u_unit;
		public U_Item[] u_item;
		public U_GashaTicket[] u_gasha_ticket;
		public U_Room[] u_room;
	}

	static T start<T>( T api, Action<T> onSuccess = null ) where T : ApiBase
	{
		Instance.StartCoroutine( Instance.send( api, onSuccess ) );
		return api;
	}

	IEnumerator send<T>( T api, Action<T> onSuccess ) where T : ApiBase
	{
		string name = api.GetType().Name;
		string url = BaseURL + "api/" + ( name.StartsWith( "Api" ) ? name.Substring( 3 ) : name );
		using ( var www = new UnityWebRequest( url, "POST" ) )
		{
			www.uploadHandler = new UploadHandlerRaw( Encoding.UTF8.GetBytes( JsonUtility.ToJson( api, false ) ) );
			www.downloadHandler = new DownloadHandlerBuffer();
			www.SetRequestHeader( "Content-Type", "application/json" );
			yield return www.SendWebRequest();

			// No answer at all leaves status 0.
			api.StatusCode = (WebApiStatus)www.responseCode;
			string json = www.downloadHandler.text;
			if ( !string.IsNullOrEmpty( json ) )
			{
				var common = JsonUtility.FromJson<Common>( json );
				api.ErrorCode = common.error_code;
				if ( !string.IsNullOrEmpty( common.server_time ) ) { setServerTime( DateTime.Parse( common.server_time ) ); }
				if ( api.StatusCode == WebApiStatus.OK )
				{
					api.SetResponse( json );
					// The whole player answer is loaded by its caller.
					if ( !( api is ApiPlayer ) ) { loadPlayerRows( common ); }
					if ( onSuccess != null ) { onSuccess( api ); }
				}
			}
		}

		// The caller sees the status first; a flow error then restarts the game.
		api.IsDone = true;
		if ( ( api.StatusCode == WebApiStatus.VersionException || api.StatusCode == WebApiStatus.MasterException ) && OnFlowError != null )
		{
			yield return OnFlowError( api.StatusCode, api.ErrorCode );
		}
	}

	static void loadPlayerRows( Common common )
	{
		if ( common.u_player == null && common.u_unit == null && common.u_item == null && common.u_gasha_ticket == null && common.u_room == null ) { return; }
		if ( common.u_player != null )
		{
			AppClient.LoadPlayer( common.u_player );
			AppClient.LoadMansionStatus( common.u_player, common.u_room );
		}
		if ( common.u_unit != null ) { AppClient.LoadPlayerUnits( common.u_unit, true ); }
		if ( common.u_item != null ) { AppClient.LoadPlayerItems( common.u_item, true ); }
		if ( common.u_gasha_ticket != null ) { AppClient.LoadPlayerTickets( common.u_gasha_ticket, true ); }
		if ( common.u_room != null ) { AppClient.LoadCharacterRoom( common.u_room ); }
		AppClient.LoadPlayerData( ResourceManager.PlayerData );
	}

	static void setServerTime( DateTime time )
	{
		if ( LastServerTime != default( DateTime ) && LastServerTime.Date != time.Date ) { IsDateChanged = true; }
		LastServerTime = time;
	}
}
