/*
 * Extends the UI Button so that holding the pointer fires onLongPress again and again.
 * OnPointerDown fires it at once and arms a countdown of LONG_PRESS_INTERVAL seconds. Update
 * drains the countdown with Time.deltaTime and then fires every LONG_PRESS_REPEAT seconds. Pointer
 * up, pointer exit or disabling clears the state through abortLongPress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonEx : Button {
	public float LONG_PRESS_INTERVAL = 0.5f;// ボタンが押され続けた場合の、イベントが発生するまでの時間（秒を指定）.
	public float LONG_PRESS_REPEAT   = 0.2f;// ボタンが押され続けた時の、リピート間隔（秒を指定）.


	// ボタンが押され続けた場合に呼ばれるイベント.
	public UnityEvent onLongPress = new UnityEvent();

	private	float	longPressInterval = 0.0f;// 連続入力のインターバル.
	private float	longPressTimes = 0.0f;// 連続入力しているフレーム数.

	// ボタンが押され続けているかどうか.
	private bool	pressed=false;


	private void Update() {
		// ボタン押され続けているかどうか.
		if( this.pressed ) {
			// 押され続けている時間を加算.
			if( 0<this.longPressInterval ) {
				// With the defaults, a press at t=0 fires at 0, then 0.5, then every 0.2 seconds
				// after that (0.7, 0.9 and so on) until release.
				this.longPressInterval -= Time.deltaTime;
				// 押され続けている時間が、関数の呼び出し間隔に達したら.
				if( this.longPressInterval <= 0.0f ) {
					// インターバル時間を再設定.
					this.longPressInterval = LONG_PRESS_REPEAT;
					// 経過フレーム数に加算.
					this.longPressTimes += 1;
					// 関数呼び出し.
					this.onLongPress.Invoke();
				}
			}
		}
	}


	public override void OnPointerDown( PointerEventData eventData ) {
		base.OnPointerDown( eventData );
		this.pressed = true;
		this.longPressInterval  = LONG_PRESS_INTERVAL;
		this.longPressTimes = 0.0f;
		this.onLongPress.Invoke();
	}
	
	public override void OnPointerUp( PointerEventData eventData ) {
		base.OnPointerUp( eventData );
		abortLongPress();
	}
	
	public override void OnPointerExit( PointerEventData eventData ) {
		base.OnPointerExit( eventData );
		abortLongPress();
	}

	void OnDisable() {
		base.OnDisable();
		abortLongPress();
	}

	/// <summary>
	/// Update only counts down while longPressInterval is positive, so zeroing it stops the repeats
	/// even if pressed were set again without a fresh press.
	/// </summary>
	private	void	abortLongPress() {
		this.pressed = false;
		this.longPressInterval = 0.0f;// 連続入力の強制リセット時間だけ入れて連続入力を強制的に止める.
		this.longPressTimes = 0.0f;
	}
}
