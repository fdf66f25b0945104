/*
 * Shows the measured frame rate against Application.targetFrameRate in the first child Text,
 * sampling every 0.1 seconds of real time. A second Text is hidden or shown through SetLeftText.
 * Start puts the canvas at sorting order 200 and detaches its world camera, and OnEnable restarts
 * the sample window.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsTicker : MonoBehaviour {
	private Text[] text;
	private int		frameCount;
	private float	prevTime;

	private void Start() {
		var canvas = GetComponent<Canvas>();
		canvas.sortingOrder = 200;
		if( canvas.worldCamera != null ) {
			canvas.worldCamera = null;
		}
		// Inactive children are included so that text[1] is found even while it is hidden; the
		// code needs at least two Text children.
		text = GetComponentsInChildren<Text>( true );
		resetFps();
	}

	private void OnEnable() {
		this.resetFps();
	}


	private void resetFps() {
		this.frameCount = 0;
		this.prevTime = Time.realtimeSinceStartup;
	}


	private void Update() {
		++this.frameCount;

		// realtimeSinceStartup ignores Time.timeScale, so the reading stays right when game time
		// is slowed or paused; 6 frames counted over 0.1 seconds shows 60.00.
		float time = Time.realtimeSinceStartup - this.prevTime;

		if( 0.1f <= time ) {
			this.text[0].text = string.Format( "{0:0.00} / {1} ", this.frameCount / time, Application.targetFrameRate );

			this.frameCount = 0;
			this.prevTime = Time.realtimeSinceStartup;
		}
	}

	public void SetActive( bool active ) {
		gameObject.SetActive( active );
	}

	public void SetLeftText( string str ) {
		if( string.IsNullOrEmpty( str ) ) {
			if( text[1].gameObject.activeSelf ) {
				text[ 1 ].gameObject.SetActive( false );
			}
		} else {
			if( !text[1].gameObject.activeSelf ) {
				text[ 1 ].gameObject.SetActive( true );
				text[ 1 ].text = str;
			}
		}
	}
}
