/*
 * A title-screen window that shows a WebView under a heading. It starts hidden: ShowWindow
 * activates it, and HideWindow closes the web view, plays OUT and deactivates the object once the
 * animation ends. The Back button and the device back key both reach ButtonClicked, which asks the
 * current TitleScene to close the web view.
 */
using TMPro;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
	public class TitleWebViewWindow : EngineBehaviour
	{
		public TextMeshProUGUI Title;
		public Animator Anim;
		public WebView WebView;
		public ButtonBase BackButton;

		public bool IsVisible { get { return gameObject.activeSelf; } }

		private void Awake()
		{
			RegisterButtons( gameObject );
		}

		private void Start()
		{
			gameObject.SetActive( false );
		}

		private void Update()
		{
			// Update runs only while the object is active, so the back key is handled only while
			// the window is shown.
			if( AppClient.IsBackButton() ) {
				ButtonClicked( BackButton );
			}
		}

		public void ShowWindow()
		{
			EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0050_Open, false );
			gameObject.SetActive( true );
		}

		public void HideWindow()
		{
			EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0060_Close, false );
			StartCoroutine( Hide() );
		}

		private IEnumerator Hide()
		{
			WebView.Close();

			Anim.Play( "OUT" );
			// One frame passes so that the state info reflects OUT before normalizedTime is
			// checked.
			yield return null;
			yield return new WaitUntil( () => Anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f );

			gameObject.SetActive( false );
		}

		public void SetData( string url, string title, Action closeAction )
		{
			Title.text = title;
			WebView.Open( url, closeAction );
		}

		public override bool ButtonClicked( ButtonBase buttonPressed )
		{
			EButtonID buttonId = buttonPressed.ButtonID;
			switch( buttonId ) {
				case EButtonID.Common_Back: {
						EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0030_Cancel, false );
						TitleScene scene = Engine.SceneBase as TitleScene;
						scene.CloseWebView();
						break;
					}
			}
			return false;
		}

		/// <summary>
		/// Must run as a coroutine. It waits for the Twitter transfer request, and on OK copies its
		/// header fields, laid out as name, value, name, value, onto the WebView. It then opens the
		/// url with an empty close action, but only if the WebView is active in the hierarchy.
		/// </summary>
		public IEnumerator SetTwitterTransfer( string url, string title )
		{
			Title.text = title;
			WebApiManager.WebViewTwitter webViewTwitter = WebApiManager.StartWebViewTwitter( WebApiManager.TwitterLink.Transfer );
			yield return new WaitUntil( () => webViewTwitter.IsDone );
			if( webViewTwitter.StatusCode == WebApiStatus.OK ) {
				string[] strArray = webViewTwitter.GetHeaderFields();
				for( int i = 0; i < strArray.Length; i += 2 ) {
					WebView.SetHeaderField( strArray[ i ], strArray[ i + 1 ] );
				}
			}
			if( WebView.gameObject.activeInHierarchy ) {
				WebView.Open( url, () => { } );
			}
		}
	}
}
