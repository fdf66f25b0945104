/*
 * Groups all saved app data into one object: options, player, characters, mission progress,
 * story-card enemies, character items and rooms, mansion state, present box and a static
 * pending-receipt store. Load either reads every section from its local file or applies a server
 * player response. appSettingBase supplies the shared file handling: JSON through JsonUtility
 * under persistentDataPath, optional encryption with the shared CryptManager, and Setup and Fixup
 * hooks for missing or loaded data.
 */
using System;
using System.IO;
using System.Linq.Expressions;

using UnityEngine;

public partial class AppSettings
{
	/// <summary>
	/// Encrypted files swap .json for .dat; the .jsen name is tried next when no .dat file exists.
	/// </summary>
	public static string encext = ".dat";
	public static string oldext = ".jsen";

	public static CryptManager crypt;

	public static DefaultUnitInfo DefaultUnit = new DefaultUnitInfo();

	public Option option { get; set; }
	public Player player { get; set; }
	public Characters characters { get; set; }
	public MissionProgressTable missionProgressTable { get; set; }
	public StoryCardEnemyTable storycardEnemyTable { get; set; }
	public CharaItemTable charaItemTable { get; set; }
	public CharaRoomTable charaRoomTable { get; set; }
	public MansionStatus mansionStatus { get; set; }
	public PresentBox presentBox { get; set; }
	public static TempReceipt tempReceipt { get; set; }

	public AppSettings()
	{
		if( crypt == null ){
			// Created once and shared by every instance; later constructors reuse it.
			crypt = new CryptManager( EngineSingleton<AppClient>.Instance.hoge, EngineSingleton<AppClient>.Instance.fuga );
		}
		option = new Option();
		player = new Player();
		characters = new Characters();
		missionProgressTable = new MissionProgressTable();
		storycardEnemyTable = new StoryCardEnemyTable();
		charaItemTable = new CharaItemTable();
		charaRoomTable = new CharaRoomTable();
		mansionStatus = new MansionStatus();
		presentBox = new PresentBox();
		// Static, so each new AppSettings replaces the receipt store for every user of the class.
		tempReceipt = new TempReceipt();
	}

	public void Save()
	{
		player.Save();
		characters.Save();
	}

	public void SaveCharaItems()
	{
		charaItemTable.Save();
	}

	public void SaveCharaRooms()
	{
		charaRoomTable.Save();
	}

	public void SaveMissionProgress()
	{
		missionProgressTable.Save();
	}

	public void LoadStoryCardEnemy()
	{
		storycardEnemyTable.Load();
	}

	public void SaveStoryCardEnemy()
	{
		storycardEnemyTable.Save();
	}

	public void SaveMansionStatus()
	{
		mansionStatus.Save();
	}

	public void LoadOptions(bool reset = false, string uuid = null)
	{
		option.Load( reset, uuid );
	}

	public void SaveOptions()
	{
		option.Save();
	}

	public void DeleteLocalSaveData()
	{
		// Only .json files are listed, so a .dat or .jsen file is removed only when a .json file
		// of the same name exists.
		string[] files = Directory.GetFiles( Application.persistentDataPath, "*.json" );
		for( int i=0; i < files.Length; i++ ){
			File.Delete( files[i] );
			string enc_file = files[i].Replace(".json", encext);
			if( File.Exists( enc_file )){
				File.Delete( enc_file );
			}
			string old_file = files[i].Replace(".json", oldext);
			if( File.Exists( old_file )){
				File.Delete( old_file );
			}
		}
	}

	public void Load(WebApiManager.ApiPlayer.Response response = null)
	{
		if( response == null ){
			option.Load( false, null );
			tempReceipt.Load();
			player.Load();
			characters.Load();
			missionProgressTable.Load();
			charaItemTable.Load();
			charaRoomTable.Load();
			mansionStatus.Load();
		} else {
			// The server path skips tempReceipt and expects sections to be loaded or set up
			// already, since room and mansion data are merged into existing arrays.
			option.Load( response );
			player.Load( response );
			characters.Load( response.u_unit );
			missionProgressTable.Load( response.u_story_card );
			charaItemTable.Load( response.u_chara_item );
			charaRoomTable.Load( response.u_room );
			mansionStatus.Load( response );
		}
	}

	public class appSettingBase
	{
		public appSettingBase()
		{
		}

		protected string getName<T>(Expression<Func<T>> e)
		{
			// The lambda body must be a member access such as ()=>ParallaxEffect; the cast fails
			// otherwise.
			var me = ((MemberExpression)e.Body);
			return me.Member.Name;
		}

		protected bool Exist(string filename, bool encrypt = false)
		{
			string file = Application.persistentDataPath + "/" + filename;
			if( encrypt ){
				file = file.Replace(".json", encext);
			}
			if( File.Exists( file )){
				return true;
			}

			//旧暗号
			file = file.Replace(encext, oldext);
			// For unencrypted names no .dat appears in the path, so this repeats the first check.
			return File.Exists( file );
		}

		protected void Save(string filename, bool encrypt = false)
		{
			string json_string = JsonUtility.ToJson( this, true );
			
			string file = Application.persistentDataPath + "/" + filename;
			if( encrypt ){
				file = file.Replace(".json", encext);
			}

			try {
				// FileMode.Create truncates an existing file; any exception while writing is
				// caught and ignored, so callers get no sign of failure.
				using(var fs = new FileStream(file, FileMode.Create, FileAccess.Write))
				using(var sw = new StreamWriter(fs)) {
					if( encrypt ){
						json_string = crypt.Encrypt(json_string, true);
					}
					sw.WriteLine(json_string);
				}
			} catch(Exception){

			}
		}


		protected void Load(string filename, bool decrypt = false)
		{
			string file = Application.persistentDataPath + "/" + filename;
			if( decrypt ){
				file = file.Replace(".json", encext);
				if( !File.Exists( file )){
					file = file.Replace(encext, oldext);
				}
			}

			// A missing file means defaults: Setup runs and neither Fixup does.
			if( !File.Exists( file )){
				Setup();
				return;
			}

			try {
				using(var fs = new FileStream(file, FileMode.Open, FileAccess.Read))
				using(var sr = new StreamReader(fs)){
					string json_string = sr.ReadToEnd();
					if( decrypt ){
						json_string = crypt.Decrypt(json_string, true);
					}
					// Fields absent from the JSON keep their current values, and Fixup(json) can
					// then inspect the raw text.
					JsonUtility.FromJsonOverwrite(json_string, this);
					Fixup( json_string );
				}
				Fixup();
			} catch(Exception){
        // Decrypt, parse and Fixup errors all end here, and Setup then runs on whatever the
        // partial overwrite left.
        Setup();
			}
		}

		protected virtual void Setup(){}
		protected virtual void Fixup(){}

		protected virtual void Fixup( string json ){}

	}
}
