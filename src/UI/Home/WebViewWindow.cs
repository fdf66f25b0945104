using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// ホームのWebView. The close button calls the action given at opening.
	/// </summary>
	public class WebViewWindow : MonoBehaviour
	{
		public TextMeshProUGUI title;
		public Animator anim;
		public WebView webView;
		public Button closeButton;

		public bool IsReady { get; private set; }

		Action closeAction;

		void Start()
		{
			closeButton.onClick.AddListener(() =>
			{
				if (IsReady && closeAction != null)
				{
					HomeScene.PlaySound(SoundId.SE_0030_Cancel);
					closeAction();
				}
			});
		}

		public IEnumerator Open(string url, string titleText, Action closeAction)
		{
			yield return open(titleText, closeAction);
			webView.Open(url, closeAction);
		}

		/// <summary>
		/// News pages come from the game server like any other page.
		/// </summary>
		public IEnumerator OpenNews(string url, string titleText, Action closeAction)
		{
			yield return Open(url, titleText, closeAction);
		}

		/// <summary>
		/// Account pages need the Twitter link headers; twl is the TwitterLink of the page.
		/// </summary>
		public IEnumerator OpenTwitter(string url, int twl, string titleText, Action closeAction)
		{
			yield return open(titleText, closeAction);
			var webViewTwitter = WebApiManager.StartWebViewTwitter((WebApiManager.TwitterLink)twl);
			yield return new WaitUntil(() => webViewTwitter.IsDone);
			if (webViewTwitter.StatusCode == WebApiStatus.OK)
			{
				string[] fields = webViewTwitter.GetHeaderFields();
				for (int i = 0; i + 1 < fields.Length; i += 2)
				{
					webView.SetHeaderField(fields[i], fields[i + 1]);
				}
			}
			webView.Open(url, closeAction);
		}

		IEnumerator open(string titleText, Action closeAction)
		{
			this.closeAction = closeAction;
			title.text = titleText;
			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.Play("IN");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			IsReady = true;
		}

		/// <summary>
		/// Closes the page, plays the closing clip and destroys the window.
		/// </summary>
		public IEnumerator Close()
		{
			IsReady = false;
			webView.Close();
			HomeScene.PlaySound(SoundId.SE_0060_Close);
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			Destroy(gameObject);
		}
	}
}
