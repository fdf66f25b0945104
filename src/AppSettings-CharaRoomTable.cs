/*
 * Records which character is placed in which room, keyed by room number. Server room records are
 * merged into the existing array, and single rooms can also be edited; Setup leaves an empty array
 * when no data exists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public partial class AppSettings
{
	// キャラクター位置情報テーブル: JSON
	[Serializable]
	public class CharaRoomTable : appSettingBase
	{
		private string file = "CharacterRooms.json";

		// 変数
		public CharacterRoom[] rooms;

		// メソッド
		public CharaRoomTable()
		{
		}

		public void Save()
		{
		}

		public void Load()
		{
			Load( file );
		}

		public void Load( WebApiManager.U_Room[] u_room )
		{
			// Starts from the current rooms, so rooms must already be non-null; rooms absent from
			// u_room stay as they were.
			List<CharacterRoom> rooms = new List<CharacterRoom>( this.rooms );
			int num = u_room.Length;
			for( int i=0; i < num; i++ )
			{
				// Only released rooms with a unit (unit_id above 0) are written: a matching room
				// number is updated, otherwise a new entry is appended.
				if( u_room[i].is_release && u_room[i].unit_id > 0 )
				{
					int found = rooms.FindIndex( c => c.Room == u_room[i].room_no );
					if( found >= 0 )
					{
						rooms[ found ].Set( u_room[i] );
					}
					else
					{
						rooms.Add( new CharacterRoom( u_room[i] ) );
					}
				}
			}
			this.rooms = rooms.ToArray();
		}

		protected override void Setup()
		{
			if( rooms == null )
			{
				rooms = new CharacterRoom[ 0 ];
			}
		}

		public CharacterRoom FindData( int room )
		{
			return Array.Find( rooms, c => c.Room == room );

		}

		public void SetData( int room, ulong id )
		{
			CharacterRoom found = FindData( room );
			if( found == null )
			{
				int count = rooms.Length;
				Array.Resize( ref rooms, count + 1 );
				rooms[count] = new CharacterRoom( room, id );
			} else {
				found.Set( id );
			}
		}
		public void Reset()
		{
			string file = Application.persistentDataPath + "/" + this.file;
			if( File.Exists( file ) ){
				File.Delete( file );
			}
			rooms = null;
			Setup();
		}
	}
}
