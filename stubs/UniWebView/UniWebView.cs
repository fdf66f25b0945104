// Stand-in for UniWebView's web view component: it shows nothing and keeps the address it was asked
// to load, the header fields and whether it is shown.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate bool ShouldCloseDelegate(UniWebView webView);
	public event ShouldCloseDelegate OnShouldClose;

	public string Url { get; private set; }
	public bool IsShowing { get; private set; }
	public Dictionary<string, string> HeaderFields { get; } = new Dictionary<string, string>();

	public void SetHeaderField(string key, string value) { HeaderFields[key] = value; }
	public void Load(string url) { Url = url; }
	public bool Show() { IsShowing = true; return true; }
}
