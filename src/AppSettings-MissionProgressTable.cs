/*
 * Keeps mission progress records keyed by story card id and mission id, built from server
 * story-card records or from a local file. SetData inserts a new record or copies only Param onto
 * an existing one. Setup and ResetData leave an empty array.
 */
using System;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class MissionProgressTable : appSettingBase
	{
		private string file = "MissionProgress.json";

		public MissionProgress[] progress;

		public MissionProgressTable()
		{
		}

		public void Save()
		{
		}

		public void Load()
		{
			Load( file );
		}

		public void Load( WebApiManager.U_StoryCard[] u_story_card )
		{
			int num = u_story_card.Length;
			progress = new MissionProgress[ num ];
			for( int i=0; i < num; ++i ){
				progress [i] = new MissionProgress (u_story_card [i]);
			}
		}

		protected override void Setup()
		{
			if( progress == null )
			{
				progress = new MissionProgress[ 0 ];
			}
		}

		public MissionProgress FindData( int card_id, int mission_id )
		{
			return Array.Find( progress, c => c.CardId == card_id && c.MissionId == mission_id );
		}

		public MissionProgress FindData( MissionProgress progress )
		{
			return FindData( progress.CardId, progress.MissionId );
		}

		public void SetData( MissionProgress progress )
		{
			MissionProgress found = FindData( progress );
			if( found == null )
			{
				int count = this.progress.Length;
				Array.Resize( ref this.progress, count + 1 );
				// The passed object itself is stored, so later changes to it show up in the table.
				this.progress[count] = progress;
			}
			else
			{
				found.Param = progress.Param;
			}
		}

		public void ResetData()
		{
			Array.Resize( ref progress, 0 );
		}
	}
}
