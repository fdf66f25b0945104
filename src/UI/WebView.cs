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

public partial class WebView : MonoBehaviour
{
	public void Close() { throw new System.NotImplementedException(); }
	public void Open(string url, Action closeAction) { throw new System.NotImplementedException(); }
	public void SetHeaderField(string arg0, string arg1) { throw new System.NotImplementedException(); }
}
