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

namespace UI.Home
{
	public partial class WebViewWindow : MonoBehaviour
	{
		public IEnumerator Close() { throw new System.NotImplementedException(); }
		public bool IsReady { get; set; }
		public IEnumerator Open(string url, string titleText, Action arg2) { throw new System.NotImplementedException(); }
		public IEnumerator OpenNews(string url, string titleText, Action arg2) { throw new System.NotImplementedException(); }
		public IEnumerator OpenTwitter(string url, int twl, string titleText, Action arg3) { throw new System.NotImplementedException(); }
	}
}
