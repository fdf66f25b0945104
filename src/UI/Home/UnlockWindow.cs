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

public partial class UnlockWindow : MonoBehaviour
{
	public void OnClickedBack() { throw new System.NotImplementedException(); }
	public void Setup(ulong arg0, Transform transform) { throw new System.NotImplementedException(); }
	public UnlockWindow.WindowResult Result { get; set; }
	public enum WindowResult
	{
		PENDING,
	}
}
