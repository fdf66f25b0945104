/*
 * Keeps pending receipt strings in an encrypted file whose name has no .json, so no extension swap
 * applies and DeleteLocalSaveData skips it.
 */
using System;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class TempReceipt : appSettingBase
	{
		private string file = "$TEMPRC$";

		public string[] receipt;

		public TempReceipt()
		{
		}

		public void Save()
		{
			Save( file, true );
		}

		public void Load()
		{
			Load( file, true );
		}

		protected override void Setup()
		{
			if( receipt == null ){
				receipt = new string[0];
			}
		}
	}
}
