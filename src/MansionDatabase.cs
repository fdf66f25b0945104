/*
 * Holds the room level table as MansionExp rows. Each row's Next is treated as a cumulative
 * experience threshold. An experience value maps to the first row whose Next exceeds it, and to
 * the last row when none does. Progress within a level is measured from the previous level's Next
 * to the current one's. Every lookup is a linear scan, so rows must be ordered by ascending level
 * and threshold.
 */
using System;
using UnityEngine;

[Serializable]
public class MansionExp
{
	public int Level
	{
		get
		{
			return this.MansionLevel;
		}
	}
	public int MansionLevel;
	public ulong Next;
	public int Coin;
	public int PowerBonus;
	public int RoomNo;
	public int Reward1;
	public int Reward2;
	public int Reward3;
	public int TalkCoin;
	public ulong TalkExp;
	public int EventCount;
	public int EventCountMax;
}

public class MansionDatabase
{
	#region sub-class

	/// <summary>
	/// 部屋レベルテーブルを保持します
	/// </summary>
	[Serializable]
	public class exp
	{
		public MansionExp[] info;
	}

	#endregion

	private exp expTable;	// 経験値テーブル

	#region api method

	public void SetupExp( string json )
	{
		json = "{ \"info\": " + json + "}";
		this.expTable = JsonUtility.FromJson<exp>( json );
		this.setupExp();
	}

	//	API結果から経験値テーブルを設定する
	public bool SetupExp( WebApiManager.ApiMaster.Response response )
	{
		if( response.m_mansion_level != null && response.m_mansion_level.Length > 0 )
		{
			this.expTable = new exp();
			// The response array is used directly as the table.
			this.expTable.info = response.m_mansion_level;

			this.setupExp();
			return true;
		}
		return false;
	}

	// 経験値テーブルセットアップ
	private void setupExp()
	{
	}

	//-------------------------------------------

	// 全データ取得
	public MansionExp[] GetMansionExpTable()
	{
		return this.expTable.info;
	}

	// 指定レベル経験値情報を取得
	public MansionExp GetMansionExpDataByLevel( int level )
	{
		return Array.Find( this.expTable.info, c => c.Level == level );
	}

	// 指定Indexの部屋IDの収容数情報を取得
	public MansionExp GetMansionExpDataByRoomId( int room_id )
	{
		return Array.Find( this.expTable.info, c => c.RoomNo == room_id );
	}

	// 指定経験値値の経験値情報を取得
	public MansionExp GetMansionExpDataByExp( ulong expval )
	{
		// Example: with Next values 100, 250 and 500, an experience of 120 maps to the row with
		// Next 250, and 600 maps to the last row.
		MansionExp data = Array.Find( this.expTable.info, c => c.Next > expval );
		return data != null ? data : this.expTable.info[ this.expTable.info.Length - 1 ];
	}

	//--------------------------

	// 最大レベルを取得する
	public int GetMansionFinalMaxLevel()
	{
		// Assumes the last row holds the highest level.
		return this.expTable.info[ this.expTable.info.Length - 1 ].Level;
	}

	// 現在経験値からMansionLvを取得する
	public int GetMansionLevelByExp( ulong expval )
	{
		MansionExp exptable = this.GetMansionExpDataByExp( expval ); 
		return exptable.Level;
	}

	// 現在経験値からNextを取得する
	public ulong GetMansionNextByExp( ulong expval )
	{
		MansionExp exptable = this.GetMansionExpDataByExp( expval );
		return exptable.Next;
	}

	// 現在のMAXレベルから次の最大レベルを取得する
	public int GetMansionNextMaxLevel( int currentMaxLevel )
	{
		// Scans upward from the next level until it finds a row with a non-zero Coin. Example:
		// from 5, with level 6 at Coin 0 and level 7 at Coin 300, the result is 7. If the levels
		// run out first, currentMaxLevel is returned.
		int level = currentMaxLevel + 1;

		while( true )
		{
			MansionExp info = this.GetMansionExpDataByLevel( level );
			if( info == null )
			{
				break;
			}

			if( info.Coin != 0 )
			{
				return info.Level;
			}

			level++;
		}
		return currentMaxLevel;
	}

	// 現在の経験値の位置
	public float GetMansionExpRate( ulong expval )
	{
		MansionExp curExp = this.GetMansionExpDataByExp( expval );

		ulong next = curExp.Next;
		ulong pre = 0;

		int level = curExp.Level;
		if( level > 1 )
		{
			MansionExp preExp = this.GetMansionExpDataByLevel( level - 1 );
			pre = preExp.Next;
		}
		// Example: experience 120 at level 2 (Next 250), with level 1's Next at 100, gives 20 /
		// 150, about 0.13.
		return ( float )( expval - pre ) / ( float )( next - pre );
	}

	public ulong GetMansionExpRange( int level )
	{
		MansionExp curExp = this.GetMansionExpDataByLevel( level );

		ulong next = curExp.Next;
		ulong pre = 0;

		if( level > 1 )
		{
			MansionExp preExp = this.GetMansionExpDataByLevel( level - 1 );
			pre = preExp.Next;
		}
		// Level 1 spans from 0 to its own Next. With the example thresholds, level 2 spans 250 -
		// 100 = 150.
		return next - pre;
	}

	#endregion
}
