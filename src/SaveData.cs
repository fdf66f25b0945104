using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public partial class SaveData
{
	public static void Delete() { throw new System.NotImplementedException(); }
	public static void Load() { throw new System.NotImplementedException(); }
	public static SaveData.AccessData Access { get; set; }
	public partial class AccessData
	{
		public string UUID { get; set; }
	}
}
