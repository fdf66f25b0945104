/*
 * Holds the owned gacha tickets as id and count pairs, with one tutorial gacha ticket as the
 * default when nothing else is known. Setup replaces or merges server records, Fixup only makes
 * sure the array is non-null, and Set adds to counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class TicketList
	{
		private static int[] ids = new int[]
		{
			1009,	// チュートリアルガチャ
		};

		[Serializable]
		public class Ticket
		{
			public int id;		// チケットID
			public int num;		// チケット所持数

			public Ticket()
			{
			}

			/// <summary>
			/// A count of 1 is assumed unless one is given, as for the default ticket.
			/// </summary>
			public Ticket( int _id, int _num = 1 )
			{
				id = _id;
				num = _num;
			}

			public Ticket( WebApiManager.U_GashaTicket ticket )
			{
				id = ticket.gasha_ticket_id;
				num = ticket.gasha_ticket_num;
			}
		}

		public Ticket[] ticket;

		public TicketList()
		{
		}

		public void Setup( WebApiManager.U_GashaTicket[] u_gasha_ticket = null, bool _add = false )
		{
			// ガチャ所持
			if( u_gasha_ticket != null ){
				// Merge mode overwrites the count of a known ticket with the server value rather
				// than adding to it, and appends unknown tickets.
				if( _add ){
					if( u_gasha_ticket.Length > 0 ){
						// 追加モード
						List<Ticket> list = new List<Ticket>( ticket );
						for( int i=0; i < u_gasha_ticket.Length; i++ )
						{
							// チケット追加
							Ticket found = list.Find( delegate( Ticket c ) {
								return c.id == u_gasha_ticket[i].gasha_ticket_id;
							});
							// チケット所持数更新
							if( found == null )
							{
								list.Add( new Ticket( u_gasha_ticket[i] ) );
							}else{
								found.num = u_gasha_ticket[i].gasha_ticket_num;
							}
						}
						ticket = list.ToArray();
					}
				}else{
					ticket = new Ticket[ u_gasha_ticket.Length ];
					for( int i=0; i < ticket.Length; i++ ){
						ticket [i] = new Ticket( u_gasha_ticket [i] );
					}
				}
			}
			// なければデフォルト値を設定
			if( ticket == null ){
				ticket = new Ticket[ ids.Length ];
				for( int i=0; i < ticket.Length; i++ ){
					ticket [i] = new Ticket( ids[i] );
				}
			}
		}

		public void Fixup()
		{
			if( ticket == null )
			{
				ticket = new Ticket[ 0 ];
			}
		}

		public Ticket Find( int ticket_id )
		{
			// Returns null when no ticket has the id.
			return Array.Find( ticket, delegate(Ticket c) {
				return c.id == ticket_id;
			} );
		}

		public void Set( int ticket_id, int num )
		{
			Ticket found = Find( ticket_id );
			// 新規追加
			if( found == null )
			{
				int count = ticket.Length;
				// 配列拡張
				Array.Resize( ref ticket, count + 1 );
				// 追加新規
				ticket [count] = new Ticket();
				ticket [count].id = ticket_id;
				ticket [count].num = num;
			}
			else
			{
				// Unlike the merge in Setup, Set adds: with 2 held, Set(id, 3) gives 5.
				found.num += num;
			}
		}
	}
}
