/*
 * Holds the owned unit ids in ascending OrderNo from the character database, with the default
 * leader and sub units when no list exists. Setup replaces or merges server ids, and Fixup drops
 * ids the database does not know and then sorts. Set and Remove edit the array and sort it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class UnitList
	{
		public ulong[] Ids;			// ユニット所持

		private static ulong[] ids = new ulong[]
		{
			AppSettings.DefaultUnit.Leader,
			AppSettings.DefaultUnit.Sub,
		};

		public UnitList()
		{
		}

		public void Setup( WebApiManager.U_Unit[] u_unit = null, bool _add = false )
		{
			// ユニット所持
			if( u_unit != null ){
				if( _add )
				{
					if( u_unit.Length > 0 )
					{
						// 追加モード
						List<ulong> list = new List<ulong>( Ids );
						for( int i=0; i < u_unit.Length; i++ )
						{
							// まだ登録されていない
							if( list.IndexOf( u_unit[i].unit_id ) < 0 )
							{
								list.Add( u_unit[i].unit_id );
							}
						}
						Ids = list.ToArray();
					}
				}
				else
				{
					Ids = new ulong[ u_unit.Length ];
					for( int i=0; i < Ids.Length; i++ ){
						Ids[i] = u_unit[i].unit_id;
					}
				}
			}
			if( Ids == null ){
				Ids = new ulong[ ids.Length ];
				for( int i=0; i < Ids.Length; i++ ){
					Ids[i] = ids[i];
				}
			}
		}

		public void Fixup()
		{
			int num = 0;
			for( int i=0; i < Ids.Length; i++ )
			{
				if( ResourceManager.CharacterDatabase.GetUnitData( Ids[i] ) != null )
				{
					// Compacts in place: [A, X, B] with X unknown becomes [A, B, B], and the
					// resize then cuts it to [A, B].
					Ids[ num++ ] = Ids[i];
				}
			}
			if( num != Ids.Length )
			{
				// 配列削除
				Array.Resize( ref Ids, num );
			}
			sort();
		}

		public ulong Find( ulong unit_id )
		{
			// Returns unit_id when present and 0 otherwise, which Set uses as not found.
			return Array.Find( Ids, delegate(ulong c){
				return c == unit_id;
			});
		}

		public void Set( ulong unit_id )
		{
			ulong found = Find( unit_id );
			if( found == 0 )
			{
				int count = Ids.Length;
				// 配列拡張
				Array.Resize( ref Ids, count + 1 );
				// 設定
				Ids[ count ] = unit_id;
				sort();
			}
		}

		public void Remove( ulong unit_id )
		{
			// 取得済みチェック
			if( Array.IndexOf( Ids, unit_id ) < 0 )
			{
				return;
			}

			// The id was found above, so the new array is one element shorter.
			ulong[] tmp = new ulong[ Ids.Length - 1 ];
			int   index = 0;
			for( int i=0; i < Ids.Length; i++ )
			{
				if( Ids[i] != unit_id )
				{
					tmp[ index ] = Ids[i];
					index++;
				}
			}
			Ids = tmp;

			sort();
		}

		/// <summary>
		/// Restores exactly the two default units, without sorting.
		/// </summary>
		public void ResetToMinimum()
		{
			Ids = new ulong[ 2 ];
			for( int i=0; i < Ids.Length; i++ ){
				Ids[i] = ids[i];
			}
		}

		private void sort()
		{
			// Compares by OrderNo from the character database, so every id must be known to it.
			Array.Sort( Ids, delegate(ulong a, ulong b) {
				UnitInfo ai = ResourceManager.CharacterDatabase.GetUnitData( a );
				UnitInfo bi = ResourceManager.CharacterDatabase.GetUnitData( b );
				ulong a_order = ai.OrderNo;
				ulong b_order = bi.OrderNo;
				if( a_order == b_order )	return 0;
				return a_order > b_order ? 1 : -1;
			});
		}
	}
}
