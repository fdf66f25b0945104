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

public partial class PresentBanner : MonoBehaviour
{
	public bool IsReady { get; set; }
	public int item_id { get; set; }
	public string ReceivedMessage { get; set; }
	public void Setup(PresentBoxWindow arg0, WebApiManager.U_Box arg1) { throw new System.NotImplementedException(); }
	public ulong unit_id { get; set; }
}
