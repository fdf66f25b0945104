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

public static partial class Utils
{
	public static void CheckCoroutineReturnTiming() { throw new System.NotImplementedException(); }
	public static void CheckCoroutineReturnTimingSetup() { throw new System.NotImplementedException(); }
	public static int EnumLength<T>() { throw new System.NotImplementedException(); }
	public static int SafeLength<T>(this T[] array) { throw new System.NotImplementedException(); }
}
