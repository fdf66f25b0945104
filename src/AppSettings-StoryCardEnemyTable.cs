/*
 * Stores one enemy id per story card id in an encrypted local file, replacing the enemy of an
 * existing card or appending a new entry. Setup and ResetData leave an empty array.
 */
using System;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class StoryCardEnemyTable : appSettingBase
	{
		private string file = "StoryCardEnemy.json";

		public StoryCardEnemy[] enemy;

		public StoryCardEnemyTable()
		{
		}

		public void Save()
		{
		}

		public void Load()
		{
			Load( file,true );
		}

		protected override void Setup()
		{
			if( enemy == null )
			{
				enemy = new StoryCardEnemy[ 0 ];
			}
		}

		public StoryCardEnemy FindData( int card_id )
		{
			// Returns null when the card has no entry, which SetData uses to choose between
			// appending and updating.
			return Array.Find( enemy, c => c.card_id == card_id );
		}

		public void SetData( int card_id, ulong enemy_id )
		{
			StoryCardEnemy found = FindData( card_id );
			if( found == null )
			{
				int count = this.enemy.Length;
				Array.Resize( ref this.enemy, count + 1 );
				this.enemy[count] = new StoryCardEnemy( card_id, enemy_id );
			}
			else
			{
				found.enemy_id = enemy_id;
			}
		}

		public void ResetData()
		{
			Array.Resize( ref enemy, 0 );
		}
	}
}
