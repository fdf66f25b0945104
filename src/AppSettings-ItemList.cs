/*
 * Holds the ids of owned items, with a built-in default set of furniture, wallpaper,
 * wallpaper-frame and floor items used whenever no list exists. Setup either replaces the ids from
 * server records or merges them in without duplicates. Fixup drops ids outside the valid range.
 * The random pickers choose among owned items by category, as reported by
 * ResourceManager.ItemDatabase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class ItemList
	{
		private static int[] ids = new int[]
		{
			100100,	// 家具：白テーブル
			100110,	// 家具：茶テーブル
			100120,	// 家具：緑ソファ
			100130,	// 家具：青ソファ
			100140,	// 家具：オレンジスタンド
			//
			100400,	// 壁紙：うぐいす
			100410,	// 壁紙：白
			100420,	// 壁紙：水色
			100430,	// 壁紙：ローズピンク
			100440,	// 壁紙：白耐火
			//
			100500,	// 壁紙枠：藍色水玉
			100510,	// 壁紙枠：青白桃三角
			100520,	// 壁紙枠：緋色花柄
			100530,	// 壁紙枠：茶花柄
			100540,	// 壁紙枠：紅花柄
			//
			100700,	// 床：白木
			100710,	// 床：土
			100720,	// 床：白板
			100730, // 床板：茶黄
			100740,	// 床耐火：白
		};

		public int[] Ids;

		public ItemList()
		{
		}

		public void Setup( WebApiManager.U_Item[] u_item = null, bool _add = false )
		{
			// アイテム所持
			if( u_item != null ){
				// Merge mode keeps the current ids and appends only unseen ones; an empty server
				// array changes nothing.
				if( _add ){
					if( u_item.Length > 0 ){
						// 追加モード
						List<int> list = new List<int>( Ids );
						for( int i=0; i < u_item.Length; i++ )
						{
							// まだ登録されていない
							if( list.IndexOf( u_item[i].item_id ) < 0 )
							{
								list.Add( u_item[i].item_id );
							}
						}
						Ids = list.ToArray();
					}
				}else{
					Ids = new int[ u_item.Length ];
					for( int i=0; i < Ids.Length; i++ ){
						Ids[i] = u_item[i].item_id;
					}
				}
			}
			// Also reached when u_item is null: an existing list is kept, and a missing one
			// becomes a copy of the defaults.
			if( Ids == null ){
				Ids = new int[ ids.Length ];
				for( int i=0; i < Ids.Length; i++ ){
					Ids[i] = ids[i];
				}
			}
		}

		public void Fixup()
		{
			if( Ids != null )
			{
				List<int> list = new List<int>();
				for( int i=0; i < Ids.Length; i++ )
				{
					if( Ids[i] >= ItemId.MIN && Ids[i] != ItemId.BLANK_ROOM_WALLPAPER )
					{
						list.Add( Ids[i] );
					}
				}

				Ids = list.ToArray();

				// If filtering removed everything, Ids is cleared so that Setup restores the
				// default set.
				if( Ids.Length == 0 )
				{
					Ids = null;
					Setup();
				}
			}
		}

		public int Find( int item_id )
		{
			// Returns item_id when it is owned and 0 otherwise, which is why Set treats 0 as not
			// found.
			return Array.Find( Ids, delegate(int c){
				return c == item_id;
			});
		}

		public void Set( int item_id )
		{
			int found = Find( item_id );
			if( found == 0 ){
				int count = Ids.Length;
				// 配列拡張
				Array.Resize( ref Ids, count + 1 );
				// 設定
				Ids[ count ] = item_id;
			}
		}

		public int GetRandomWallpaper()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < Ids.Length; ++i) {
				ItemInfo info = ResourceManager.ItemDatabase.GetInfo(Ids[i]);
				if (info != null) {
					if (info.IsWallpaper) {
						list.Add(Ids[i]);
					}
				}
			}
			int count = list.Count;
			if (count == 0) {
				return ItemId.BLANK_ROOM_WALLPAPER;
			}
			// Range with int bounds excludes the upper bound, so n is a valid index from 0 to
			// count-1.
			int n = UnityEngine.Random.Range(0, count);
			return list[n];
		}

		public int GetRandomFurniture()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < Ids.Length; ++i) {
				ItemInfo info = ResourceManager.ItemDatabase.GetInfo(Ids[i]);
				if (info != null) {
					if (info.IsFurniture) {
						list.Add(Ids[i]);
					}
				}
			}
			int count = list.Count;
			if (count == 0) {
				return 0;
			}
			int n = UnityEngine.Random.Range(0, count);
			return list[n];
		}
	}
}
