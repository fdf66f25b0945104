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

public partial class ScreenManager : EngineSingleton<ScreenManager>
{
	public static bool IsOver_16_9() { throw new System.NotImplementedException(); }
	public float BaseGameHeight { get; set; }
	public float VirtualGameHeight { get; set; }
}
