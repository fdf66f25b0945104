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

public partial class GestureManager
{
	public static float GetSwipeRange() { throw new System.NotImplementedException(); }
	public static bool IsSwiping { get; set; }
	public static Vector2 SwipeStartPos { get; set; }
	public static Vector2 SwipeVector { get; set; }
}
