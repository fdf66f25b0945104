/*
 * Tracks the mansion's experience, level, opened floor count and per-room state in a flat array of
 * 3 floors by 8 rooms. Room numbers are floor*100 + room, both counted from 1, and RoomIndex maps
 * them into the array. A change of experience recomputes the level and unlocks rooms from the
 * mansion exp table. Opening a room recomputes the floor count, which is copied into the app
 * options whenever it grows. State changes are mirrored to the 3D mansion scene when that scene is
 * loaded.
 */
using System;
using UnityEngine;
 
public partial class AppSettings
{
	// 檀の状態
	[Serializable]
	public class MansionStatus : appSettingBase
	{
		/// <summary>
		/// The zero value has no name and means locked; the checks below rely on the order locked
		/// &lt; Unlocked &lt; Opened.
		/// </summary>
		public enum RoomStatus {
		    Unlocked = 0x01,			// 準備中
		    Opened = 0x02				// 解放済み
		}
		private string file = "MansionRooms.json";
 
		public const int	MAX_EXP = 99999999;									// 経験値の最大値は99,999,999
		public const int	MAX_FLOORS = 3;										// 館の最大フロア数
		public const int	MAX_ROOMS_PER_FLOOR = 8;							// フロアごとの部屋の最大数

		public ulong		Exp;												// 経験値
		public int			Level;												// 館のレベル
		public int			Floor;												// 解放済みのフロア数

		public RoomStatus[]	Rooms;												// 所有している部屋と解放したかどうか

		public MansionStatus()
		{
		}

		public void Save()
		{
		}

		public void Load()
		{
			Load( file );
		}

		public void Load(WebApiManager.ApiPlayer.Response response)
		{
			// プレイヤー情報
			WebApiManager.U_Player u_player = response.u_player;
			// 館
			WebApiManager.U_Room[] u_room = response.u_room;

			Load( u_player, u_room );
		}

		/// <summary>
		/// Rooms must already be allocated by Setup or a file load; each listed room is set
		/// directly, with no scene update and no floor check.
		/// </summary>
		public void Load(WebApiManager.U_Player u_player, WebApiManager.U_Room[] u_room)
		{
			Exp = u_player.mansion_exp;
			Level = u_player.mansion_level;

			if( u_room != null ){
				for( int i=0; i < u_room.Length; i++ ){
					Rooms[ RoomIndex( u_room[i].room_no ) ] =  (u_room[i].is_release)? RoomStatus.Opened : RoomStatus.Unlocked;
				}
			}
		}

		protected override void Setup()
		{
			Fixup();
		}

		protected override void Fixup()
		{
			if( Level < 1 ) {
				Level = 1;
			}
			if( Rooms == null ) {
				Rooms = new RoomStatus[ MAX_FLOORS * MAX_ROOMS_PER_FLOOR ];
			}

			// Room 101 is opened whatever was loaded.
			Open( 101 );

			CheckUnlock();

			Save();
		}

		private int RoomIndex( int room_no )
		{
			// Room 203 gives floor 1 and room 2, so index 1*8+2 = 10.
			int floor = room_no / 100 - 1;
			int room = room_no % 100 - 1;
			return floor * MAX_ROOMS_PER_FLOOR + room;
		}

		public RoomStatus Room( int room_no ){
			return Rooms[ RoomIndex( room_no ) ];
		}
		public void Unlock( int room_no )
		{
			int index = RoomIndex( room_no );
			if( Rooms[ index ] < RoomStatus.Unlocked ) {
				Rooms[ index ] = RoomStatus.Unlocked;
				SetMansionState( room_no, Mansion3d.MansionRoom.RoomState.Unlock );
			}
		}

		public void Open( int room_no )
		{
			int index = RoomIndex( room_no );
			if( Rooms[ index ] < RoomStatus.Opened ) {
				Rooms[ index ] = RoomStatus.Opened;
				SetMansionState( room_no, Mansion3d.MansionRoom.RoomState.None );
				CheckFloor();
			}
		}

		public bool IsLocked( int room_no )
		{
			return Room( room_no ) < RoomStatus.Unlocked;
		}

		public bool IsUnlocked( int room_no )
		{
			return Room( room_no ) == RoomStatus.Unlocked;
		}

		public bool IsOpened( int room_no )
		{
			return Room( room_no ) >= RoomStatus.Opened;
		}

		public void AddExp( int exp )
		{
			SetExp( this.Exp + (ulong)exp );
		}

		public void SetExp( ulong exp )
		{
			this.Exp = exp;
			this.Exp = Math.Min(this.Exp, MansionStatus.MAX_EXP);
			Level = AppClient.GetMansionLevelByExp( this.Exp );
			CheckUnlock();
		}

		private void CheckUnlock()
		{
			foreach( MansionExp e in ResourceManager.MansionDatabase.GetMansionExpTable() )
			{
				if( e.RoomNo > 0 )
				{
					Unlock( e.RoomNo );
				}
				// The entry whose Next first exceeds Exp is still processed before the break, so
				// its room is unlocked too: with Exp 50 and Next values 30, 80 and 150, the first
				// two rooms are unlocked.
				if( Exp < e.Next ) break;
			}
			CheckFloor();
		}

		private void CheckFloor()
		{
			int[] rooms = new int[MAX_FLOORS-1]; // 最後のフロアはどんな状態であれ現状起動すれば領域は確保されるはずなので最大限まで調べない。
			for( int f=0; f<rooms.Length; ++f ){
				rooms[f] = 0;
				for (int r=0; r<MAX_ROOMS_PER_FLOOR; r++) {
					if (Rooms[f*MAX_ROOMS_PER_FLOOR+r] >= RoomStatus.Opened) {
						rooms[f]++;
					}
				}
			}
			// Floor 3 needs all 8 rooms of floor 2 opened, and floor 2 needs all 8 of floor 1;
			// FloorCount[0] in the options only ever grows here.
			if (rooms[1] >= MAX_ROOMS_PER_FLOOR) {
				Floor = 3;
			} else if (rooms[0] >= MAX_ROOMS_PER_FLOOR) {
				Floor = 2;
			} else {
				Floor = 1;
			}
			if (Floor > AppClient.AppOptions.FloorCount[0]) {
				AppClient.AppOptions.FloorCount[0] = Floor;	// 最も高いフロアの値を格納する。
				AppClient.AppOptions.Save();
			}
		}

		public void ToMax()
		{
			MansionExp[] ta = ResourceManager.MansionDatabase.GetMansionExpTable();
			MansionExp et = ta[ta.Length-1];
			Exp = et.Next;
			Level = AppClient.GetMansionLevelByExp( Exp );
			for (int i=0; i<Rooms.Length; i++) {
				Rooms[i] = RoomStatus.Opened;
				// Rebuilds the room number from the index, the inverse of RoomIndex: index 10
				// gives 203.
				int floor = 1 + (i/MAX_ROOMS_PER_FLOOR);
				int room = 1 + (i%MAX_ROOMS_PER_FLOOR);
				int roomNo = floor*100+room;
				SetMansionState( roomNo, Mansion3d.MansionRoom.RoomState.None );
			}
			CheckFloor();
			Save();
		}

		private void SetMansionState( int room_no, Mansion3d.MansionRoom.RoomState state )
		{
			MansionScene scene = HomeScene.Mansion3d;
			if( scene != null ){
				Mansion3d.MansionRoom room = scene.FindRoom( room_no );
				if (room != null) {
					room.SetState( state );
				}
			}
		}
	}
}
