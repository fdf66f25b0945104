using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Access data kept apart from the settings. Load reads it from the persistent data path, and a
/// device without it gets a new UUID.
/// </summary>
public static class SaveData
{
	const string file = "SaveData.json";

	public static AccessData Access { get; private set; }

	static string FilePath { get { return Application.persistentDataPath + "/" + file; } }

	public static void Load()
	{
		Access = null;
		if( File.Exists( FilePath ) ){
			Access = JsonUtility.FromJson<AccessData>( File.ReadAllText( FilePath ) );
		}
		if( Access == null || string.IsNullOrEmpty( Access.UUID ) ){
			Access = new AccessData(){ UUID = Guid.NewGuid().ToString() };
		}
	}

	public static void Delete()
	{
		if( File.Exists( FilePath ) ){
			File.Delete( FilePath );
		}
		Access = null;
	}

	[Serializable]
	public class AccessData
	{
		public string UUID;
	}
}
