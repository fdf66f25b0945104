// Stand-in for UniWebView's web view component: it shows nothing and keeps the address it was asked
// to load and whether it is shown.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate bool ShouldCloseDelegate(UniWebView webView);
	public event ShouldCloseDelegate OnShouldClose;

	public string Url { get; private set; }
	public bool IsShowing { get; private set; }

	public void SetHeaderField(string key, string value) { }
	public void Load(string url) { Url = url; }
	public bool Show() { IsShowing = true; return true; }
}
