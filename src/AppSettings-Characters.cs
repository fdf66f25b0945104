/*
 * Holds per-character progress (max released level, experience, skill experience) keyed by
 * character id. The list comes from server unit records, from the master CharacterDatabase through
 * InitializeData, or from a local file. Setup leaves the list null, which IsInitialized reports.
 * SetData copies progress from the database and then appends any master units the list lacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class Characters : appSettingBase
	{
		[Serializable]
		public class Info
		{
			public ulong Id;		// キャラクターID

			public int MaxLevel;	// 開放されたレベルの最大値

			public ulong Exp;		// 経験値
			public int SkillExp;	// スキル経験値

			public Info()
			{
			}

			public Info( ulong id ){
				Id = id;
			}

			public Info( UnitInfo unit )
			{
				Id = unit.Id;
				MaxLevel = unit.variant.MaxLevel;
				Exp = unit.variant.Exp;
				SkillExp = unit.variant.SkillExp;
			}

			public Info( WebApiManager.U_Unit u_unit )
			{
				Id = u_unit.unit_id;
				MaxLevel = u_unit.max_release_level;
				Exp = u_unit.unit_exp;
				SkillExp = u_unit.skill_exp;
			}
		}

		private string file = "CharacterData.json";

		public Info[] list;		// キャラクターリスト

		public Characters()
		{
		}

		public void Save()
		{
		}

		public void Load()
		{
			Load( file );
		}

		public void Load( WebApiManager.U_Unit[] u_unit )
		{
			int num = u_unit.Length;
			list = new Info[ num ];
			for( int i=0; i < num; ++i ){
				list[i] = new Info( u_unit[i] );
			}
		}

		protected override void Setup()
		{
		}

		public bool IsInitialized
		{
			get {
				// Stays false until a Load or InitializeData assigns list, since Setup never
				// creates it.
				return list != null;
			}
		}

		public void InitializeData( CharacterDatabase data )
		{
			CharacterDatabase.units unit_list = data.GetUnitList();
			list = new Info[ unit_list.info.Length ];
			for( int i=0; i < list.Length; ++i ){
				list[i] = new Info( unit_list.info[i].Id );
			}
		}

		public void SetData( CharacterDatabase data )
		{
			for( int i=0; i < list.Length; ++i ){
				// Ids the database does not know are skipped and keep their stored values.
				UnitInfo unit = data.GetUnitData( list[i].Id );
				if( unit != null ){
					list[i].MaxLevel = unit.variant.MaxLevel;
					list[i].Exp = unit.variant.Exp;
					list[i].SkillExp = unit.variant.SkillExp;
				}
			}
			CheckMissing();
		}

		private void CheckMissing(){
			CharacterDatabase db = ResourceManager.CharacterDatabase;
			if( db == null || list == null ){
				return;
			}
			CharacterDatabase.units unit_list = db.GetUnitList();

			// 数が一致なら何もしない
			if( unit_list.info.Length == list.Length ){
				return;
			}

			//
			// addlist にマスターレベルにだけ存在しているデータを取り込む
			//
			List<Info> addlist = new List<Info>();
			// Only a count mismatch triggers this scan: 10 master units against 8 stored entries
			// appends the 2 missing ids, each built from its master UnitInfo, after the existing
			// ones.
			for( int i=0; i < unit_list.info.Length; ++i ){
				Info found = Array.Find( list, c => c.Id == unit_list.info[i].Id );
				if( found == null ){
					found = new Info( unit_list.info[i] );
					addlist.Add( found );
				}
			}

			//
			// 作り直し
			//
			Info[] save_work = new Info[ list.Length + addlist.Count ];
			list.CopyTo( save_work, 0 );
			addlist.CopyTo( save_work, list.Length );
			list = save_work;
		}
	}
}
