using System;
using UnityEngine;

/// <summary>
/// A web page over the window, shown by UniWebView. The close action runs when the page asks to
/// close (e.g. the device back key inside it).
/// </summary>
public class WebView : MonoBehaviour
{
	UniWebView view;
	Action closeAction;

	UniWebView View
	{
		get {
			if( view == null ) {
				view = gameObject.AddComponent<UniWebView>();
				view.OnShouldClose += ( v ) => {
					if( closeAction != null ) { closeAction(); }
					return false;
				};
			}
			return view;
		}
	}

	public void SetHeaderField( string key, string value )
	{
		View.SetHeaderField( key, value );
	}

	public void Open( string url, Action closeAction )
	{
		this.closeAction = closeAction;
		View.Load( url );
		View.Show();
	}

	public void Close()
	{
		if( view != null ) {
			Destroy( view );
			view = null;
		}
	}
}
