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

public partial class TitleScene : SceneBase
{
	public void CloseWebView() { throw new System.NotImplementedException(); }
	public bool IsWebViewVisible { get; set; }
	public void ShowCacheWindow() { throw new System.NotImplementedException(); }
	public void ShowContactWindow() { throw new System.NotImplementedException(); }
	public IEnumerator ShowPrivacy() { throw new System.NotImplementedException(); }
	public void ShowTakeOverWindow() { throw new System.NotImplementedException(); }
	public IEnumerator ShowTerms() { throw new System.NotImplementedException(); }
	public IEnumerator ShowTwitterTransfer() { throw new System.NotImplementedException(); }
}
