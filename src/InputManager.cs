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

public partial class InputManager
{
	public static Vector2 GetGamePosition(Vector2 screenPos) { throw new System.NotImplementedException(); }
	public static bool GetKeyUp(KeyCode escape) { throw new System.NotImplementedException(); }
	public static bool IsInputEnded(int finger) { throw new System.NotImplementedException(); }
	public static bool IsInputNone(int arg0, bool arg1) { throw new System.NotImplementedException(); }
	public static bool IsInputNone(int finger) { throw new System.NotImplementedException(); }
	public static Vector2 GetPosition(int finger) { throw new System.NotImplementedException(); }
}
