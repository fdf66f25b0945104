/*
 * Keeps, per character, a list of item ids, filled either from the server's character-item records
 * or from a local JSON file through the base Load. Setup makes sure items is a non-null array.
 * Fixup runs after a file load, strips item ids below 100000, and falls back to an empty table
 * when no ids are left. Lookups and updates key entries by the character id divided by 10000.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
 
public partial class AppSettings
{

    // キャラクター別アイテムテーブル: JSON
    [Serializable]
    public class CharaItemTable : appSettingBase
    {
        /// <summary>
        /// Private, so JsonUtility leaves it out of the saved JSON; Reset deletes this exact name
        /// under persistentDataPath.
        /// </summary>
        private string file = "CharacterItems.json";
 
        // 変数
        public CharacterItem[] items;
 
        // メソッド
        public CharaItemTable()
        {
        }

        public void Save()
        {
        }

		public void Load()
		{
			Load( file );
		}

		/// <summary>
		/// Replaces the table with one entry per id from AppClient.GetPlayerUnitAll, each built
		/// from the whole server array.
		/// </summary>
		public void Load( WebApiManager.U_CharaItem[] u_chara_item )
		{
			ulong[] idList = AppClient.GetPlayerUnitAll();
			int num = idList.Length;
			items = new CharacterItem[ num ];

			for( int i=0; i < num; ++i ){
				items[i] = new CharacterItem( idList[i], u_chara_item );
			}
		}

		protected override void Setup()
		{
			if( items == null )
			{
				items = new CharacterItem[ 0 ];
			}
		}

		protected override void Fixup()
		{
			if( items != null )
			{
				int count = 0;
				List<int> list = new List<int>();
				for( int i=0; i < items.Length; i++ )
				{
					list.Clear();
					if( items[i].Items != null )
					{
						for( int j=0; j < items[i].Items.Length; j++ )
						{
							// Only ids of 100000 or more survive, so {100100, 5} becomes {100100};
							// a null Items array ends up empty.
							if( items[i].Items[j] >= 100000 )
							{
								list.Add( items[i].Items[j] );
							}
						}
					}
					items[i].Items = list.ToArray();
					count += items[i].Items.Length;
				}

				if( count == 0 )
				{
					items = null;
					Setup();
				}
			}
		}

		public CharacterItem FindData( ulong id )
		{
			// Ids of 10000 or more are reduced by integer division, so 1230001 looks up Cid 123;
			// smaller ids are used as they are.
			if( id >= 10000 ) id /= 10000;
			return Array.Find( items, c => c.Cid == id );

		}
 
		public void SetData( ulong id, List<Mansion3d.MansionRoom.ObjInfo> list )
		{
			CharacterItem found = FindData( id );
			if( found == null )
			{
				int count = this.items.Length;
				Array.Resize( ref this.items, count + 1 );
				this.items[count] = new CharacterItem( id/10000, list );
			} else {
				found.Set( list );
			}
		}

		public void SetData( ulong id, List<int> list )
		{
			CharacterItem found = FindData( id );
			if( found == null )
			{
				int count = this.items.Length;
				Array.Resize( ref this.items, count + 1 );
				this.items[count] = new CharacterItem( id/10000, list );
			} else {
				found.Set( list );
			}
		}

		public void Reset()
		{
			string file = Application.persistentDataPath + "/" + this.file;
			if( File.Exists( file ) ){
				File.Delete( file );
			}
			items = null;
			Setup();
		}
    }
}
