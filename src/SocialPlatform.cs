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

public partial class SocialPlatform
{
	public static void AutoSignIn() { throw new System.NotImplementedException(); }
	public static bool IsAutoSignIn { get; set; }
	public static bool IsBusy { get; set; }
	public static bool IsEnable { get; set; }
	public static bool IsGameCenter { get; set; }
	public static bool IsGooglePlay { get; set; }
	public static bool IsSignedIn { get; set; }
	public static void SignIn() { throw new System.NotImplementedException(); }
	public static SocialPlatform.AchievementApi Achievement { get; set; }
	public partial class AchievementApi
	{
		public void ShowUI() { throw new System.NotImplementedException(); }
	}
}
