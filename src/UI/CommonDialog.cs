/*
 * DialogInfo carries the title, body text, per-button labels and highlight flags, and an optional
 * unit icon. CommonDialog lays these out on one of two prebuilt button rows. SetInfo must have set
 * info before the first Update, because Update reads it. The button listeners call onClicked,
 * which plays a sound, stores the button index in result and starts close, which deactivates the
 * object after the OUT animation. result stays -1 until a button is chosen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UI.Home;

namespace UI {
public class DialogInfo {
	private string titleText;
	private string descText;
	private string[] buttonText;
	private bool[] buttonHigh;	// ボタンの色指定

	/// <summary>
	/// Two slots, so ButtonCount is 2 and the dialog uses the two-button row.
	/// </summary>
	public DialogInfo( string descText ) {
		this.descText = descText;
		this.buttonText = new string[2];
		this.buttonHigh = new bool[2];
	}
	public enum DialogType { OneButton = 1, TwoButton = 2 }
	public enum ButtonPattern { OK = 1, OK_CANCEL = 2 }
	public enum Result { Cancel, OK }

	/// <summary>
	/// The pattern value is the button count: OK gives 1 slot and OK_CANCEL gives 2.
	/// </summary>
	public DialogInfo( string descText, ButtonPattern pattern ) : this( descText, (int)pattern ) { }
	public DialogInfo( string descText, int buttonNum ) {
		this.descText = descText;
		this.buttonText = new string[buttonNum];
		this.buttonHigh = new bool[buttonNum];
	}

	public DialogInfo( string titleText, string descText )
		: this( descText )
	{
		this.titleText = titleText;
	}
	public DialogInfo( string titleText, string descText, int buttonNum )
		: this( descText, buttonNum )
	{
		this.titleText = titleText;
	}

	public ulong UnitIconId { get; set; }

	public void SetButton( int n, string text ) {
		SetButtonText( n, text );
	}

	/// <summary>
	/// n must be below ButtonCount. A slot whose label stays null makes SetInfo show the plain
	/// button for it instead of the labelled one.
	/// </summary>
	public void SetButtonText( int n, string text ) {
		buttonText[n] = text;
		buttonHigh[n] = false;
	}

	public void SetButtonText( int n, string text, bool high ) {
		buttonText[n] = text;
		buttonHigh[n] = high;
	}

	public string GetTitleText() {
		return titleText;
	}

	public string GetDescText() {
		return descText;
	}

	public string GetButtonText( int n ) {
		return buttonText[n];
	}

	public bool IsButtonHilight( int n ) {
		return buttonHigh[n];
	}

	/// <summary>
	/// Returns the Animator state name played on the labelled button: "orange" when highlighted,
	/// otherwise "yellow".
	/// </summary>
	public string GetButtonAnim( int n ) {
		return buttonHigh[n] ? "orange" : "yellow";
	}

	public int ButtonCount { get { return buttonText.Length; } }
}

public class CommonDialog : MonoBehaviour {
	public Animator anim = null;

	public TextMeshProUGUI titleText = null;
	public TextMeshProUGUI descText = null;
	public Transform[] buttonRoot = null;
	public Button[] button = null;
	public TextMeshProUGUI[] buttonText = null;
	public Animator[] buttonAnim = null;

	public Transform iconRoot;

	private bool active = false;

	public int result { get; private set; }

	public bool IsActive { get { return gameObject.activeSelf; } }

	private void Awake() {
		result = -1;
	}

	void Start() {
		Canvas c = GetComponent<Canvas>();
		c.renderMode = RenderMode.ScreenSpaceOverlay;
		SetActive( this.active );
		if( this.active ) {
			PlaySound( SoundId.SE_0050_Open );
		}
	}

	private string[] animNames;
	private DialogInfo info;

	private void Update() {
		// The back key only acts in two-button dialogs and counts as index 0, the cancel side;
		// one-button dialogs ignore it.
		if( info.ButtonCount == 2 ) {
			if( AppClient.IsBackButton() ) {
				onClicked( 0 );
			}
		}
	}

	// アニメーションをUnscaledにする
	public void SetAnimationUnscaled() {
		Animator[] anims = GetComponentsInChildren<Animator>( true );
		if( anims == null ) {
			return;
		}
		for( int i = 0; i < anims.Length; ++i ) {
			anims[ i ].updateMode = AnimatorUpdateMode.UnscaledTime;
		}
	}

	/// <summary>
	/// When se is given, it is indexed by button id. Otherwise two-button dialogs play OK for id 1
	/// and cancel for id 0, and one-button dialogs always play OK.
	/// </summary>
	void onClicked( int id, SoundId[] se = null ) {
		if( se != null ) {
			PlaySound( se[ id ] );
		} else if( info.ButtonCount == 2 ) {
			PlaySound( (id == 1 ? SoundId.SE_0010_OK : SoundId.SE_0030_Cancel) );
		} else {
			PlaySound( SoundId.SE_0010_OK );
		}
		result = id;
		StartCoroutine( close() );
	}

	/// <summary>
	/// Without anim the object is deactivated at once. The extra frame lets Play take effect before
	/// the state info is read, so normalizedTime refers to OUT.
	/// </summary>
	IEnumerator close() {
		if( anim != null ) {
			PlaySound( SoundId.SE_0060_Close );

			anim.Play( "OUT" );
			yield return null;
			yield return new WaitUntil( () => anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f );
		}

		gameObject.SetActive( false );
	}

	public IEnumerator SetInfo( DialogInfo info ) {
		this.info = info;
		if( titleText != null ) {
			titleText.text = info.GetTitleText();
		}
		if( descText != null ) {
			descText.text = info.GetDescText();
		}

		// Clears the old listeners so that reusing the dialog does not stack callbacks from
		// earlier SetInfo calls.
		for( int i = 0; i < button.Length; i++ ) {
			button[ i ].onClick.RemoveAllListeners();
		}

		// Slots 0 and 1 hold the two-button row's colours and slot 2 the single button's;
		// SetActive replays them when the dialog is shown again.
		this.animNames = new string[3];
		// button[0] and button[1] are the plain two-row buttons, button[3] and button[4] the
		// labelled ones, and button[2] and button[5] the single-row pair. For example, labels null
		// and "OK" show plain button[0] for cancel and labelled button[4] reading "OK" in yellow,
		// both returning their slot index.
		if( info.ButtonCount == 2 ) {
			buttonRoot[ 0 ].gameObject.SetActive( true );
			buttonRoot[ 1 ].gameObject.SetActive( false );
			if( info.GetButtonText( 0 ) == null ) {
				button[ 0 ].transform.gameObject.SetActive( true );
				button[ 3 ].transform.parent.gameObject.SetActive( false );
				button[ 0 ].onClick.AddListener( () => onClicked( 0 ) );
			} else {
				button[ 0 ].transform.gameObject.SetActive( false );
				button[ 3 ].transform.parent.gameObject.SetActive( true );
				button[ 3 ].onClick.AddListener( () => onClicked( 0 ) );
				buttonText[ 0 ].text = info.GetButtonText( 0 );
				animNames[ 0 ] = info.GetButtonAnim( 0 );
				buttonAnim[ 0 ].Play( this.animNames[ 0 ] );
			}
			if( info.GetButtonText( 1 ) == null ) {
				button[ 1 ].transform.gameObject.SetActive( true );
				button[ 4 ].transform.parent.gameObject.SetActive( false );
				button[ 1 ].onClick.AddListener( () => onClicked( 1 ) );
			} else {
				button[ 1 ].transform.gameObject.SetActive( false );
				button[ 4 ].transform.parent.gameObject.SetActive( true );
				button[ 4 ].onClick.AddListener( () => onClicked( 1 ) );
				buttonText[ 1 ].text = info.GetButtonText( 1 );
				animNames[ 1 ] = info.GetButtonAnim( 1 );
				buttonAnim[ 1 ].Play( this.animNames[ 1 ] );
			}
		} else {
			buttonRoot[ 0 ].gameObject.SetActive( false );
			buttonRoot[ 1 ].gameObject.SetActive( true );
			if( info.GetButtonText( 0 ) == null ) {
				button[ 2 ].transform.gameObject.SetActive( true );
				button[ 5 ].transform.parent.gameObject.SetActive( false );
				button[ 2 ].onClick.AddListener( () => onClicked( 0 ) );
			} else {
				button[ 2 ].transform.gameObject.SetActive( false );
				button[ 5 ].transform.parent.gameObject.SetActive( true );
				button[ 5 ].onClick.AddListener( () => onClicked( 0 ) );
				buttonText[ 2 ].text = info.GetButtonText( 0 );
				animNames[ 2 ] = info.GetButtonAnim( 0 );
				buttonAnim[ 2 ].Play( this.animNames[ 2 ] );
			}
		}

		// A nonzero id instantiates a medium character icon under iconRoot, shows iconRoot's
		// parent and starts the icon's own setup with its level text hidden.
		if( info.UnitIconId > 0 ) {
			GameObject prefab = HomeScene.Instance.GetCharacterIconObj( "CharacterIconM" );
			GameObject icn = Instantiate( prefab, iconRoot, false );
			iconRoot.parent.gameObject.SetActive( true );
			UI.Home.CharacterIcon chara = icn.GetComponent<CharacterIcon>();
			StartCoroutine( chara.Setup( info.UnitIconId, false ) );
			chara.ActivateLevelText( false );
        }
		if( anim != null ) {
			anim.Play( "IN" );
		}

		// All the work runs on the first MoveNext, so nothing happens unless the caller iterates
		// this or starts it as a coroutine.
		yield break;
	}

	public void SetActive( bool activate ) {
		gameObject.SetActive( activate );
		this.active = activate;
		if( this.active) {
			if( this.animNames != null ) {
				for( int i = 0; i < 3; ++i ) {
					if( this.animNames[ i ] != null ) {
						this.buttonAnim[ i ].Play( this.animNames[ i ] );
					}
				}
			}
		}
	}

	/// <summary>
	/// Sounds are dropped silently while the audio manager is not ready.
	/// </summary>
	public void PlaySound( SoundId se ) {
		if( EngineSingleton<CriAudioManager>.Instance.IsReady ) {
			EngineSingleton<CriAudioManager>.Instance.PlaySound( se );
		}
	}
}
}
