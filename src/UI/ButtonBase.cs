/*
 * A Selectable that turns pointer events into its own UnityEvents. For select-type buttons it also
 * keeps a selected state shared with the nearest SelectButtonGroup among its parents. A press
 * reserves a click; releasing on the button turns the reservation into SetSelected(true) and
 * onReleased, while leaving first fires onCanceled and drops it. BatchUpdate is not a Unity
 * message, so the hold timer and the Escape check run only when outside code calls it. Selection
 * is mirrored on the Animator through the Selected and Normal bools and the weight of layer 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UI {

	public class ButtonBase : Selectable
	{
		/// <summary>
		/// ボタンのイベント
		/// </summary>
		public EButtonID ButtonID;
		public EButtonType ButtonType;

		[System.Serializable]
		public class ButtonPressedEvent : UnityEvent { }
		public ButtonPressedEvent onPressed = new ButtonPressedEvent();

		[System.Serializable]
		public class ButtonEnteredEvent : UnityEvent { }
		public ButtonEnteredEvent onEntered = new ButtonEnteredEvent();

		[System.Serializable]
		public class ButtonExitEvent : UnityEvent { }
		public ButtonExitEvent onExit = new ButtonExitEvent();
		
		[System.Serializable]
		public class ButtonReleasedEvent : UnityEvent { }
		public ButtonReleasedEvent onReleased = new ButtonReleasedEvent();

		[System.Serializable]
		public class ButtonCanceledEvent : UnityEvent { }
		public ButtonCanceledEvent onCanceled = new ButtonCanceledEvent();

		[System.Serializable]
		public class ButtonHoldEvent : UnityEvent { }
		public ButtonHoldEvent onHeld = new ButtonHoldEvent();
		/// <summary>
		/// onHeld fires once per hold: BatchUpdate clears isHolding when the timer reaches this
		/// value, so it does not repeat until the next press or enter.
		/// </summary>
		public static readonly float HOLD_THREASHOLD = 1.0f;

		private static readonly int AnimationStateNameHash_Selected = Animator.StringToHash("Selected");
		private static readonly int AnimationStateNameHash_Normal = Animator.StringToHash("Normal");

		protected Animator animatorController = null;

		SelectButtonGroup btnGroup = null;
		bool selected = false;
		bool doubleSelected = false;
		bool reSelect = false;

		public bool IsSelected { get { return selected; } }
		public bool IsDoubleSelected { get { return doubleSelected; } }

		public bool IsSpecialltyEnableOnBack;

		/// <summary>
		/// Set on press and cleared on both up and exit, so a release only counts as a click when
		/// the pointer never left the button in between.
		/// </summary>
		bool clickReserve = false;
		public void ClearClickReserve()
		{
			clickReserve = false;
		}

		/// <summary>
		/// When true, sliding a pointer onto the button restarts the hold timer, so onHeld can fire
		/// without a fresh press on this button.
		/// </summary>
		public bool AllowMoveOverHold { get; set; }

		bool fingerOn = false;

                float holdTimer;
                bool isHolding = false;

		protected override void Awake()
		{
			base.Awake();
			animatorController = GetComponent<Animator>();
			if( animatorController != null ) {
				animatorController.enabled = true;
			}
		}

		protected override void Start()
		{
			base.Start();

			animatorController = GetComponent<Animator>();
		}

		public void BatchUpdate()
		{
			if( reSelect ) {
				reSelect = false;
				SetSelected( selected, false, true );
			}

			if( isHolding ) {
				// The threshold is compared against the summed Engine.GameDeltaTime; deltas of
				// 0.25 reach 1.0 on the fourth call, and onHeld fires then.
				holdTimer += Engine.GameDeltaTime;
				if( holdTimer >= HOLD_THREASHOLD ) {
					isHolding = false;
					onHeld.Invoke();
				}
			}

			CheckBack();
		}

		public override void OnPointerDown( PointerEventData eventData )
		{
			base.OnPointerDown( eventData );
			if( IsInteractable() == false )
				return;
			fingerOn = true;

			isHolding = true;
			holdTimer = 0;

			onPressed.Invoke();
			clickReserve = true;
		}

		public override void OnPointerEnter( PointerEventData eventData )
		{
			base.OnPointerEnter( eventData );
			if( IsInteractable() == false )
				return;

			if( AllowMoveOverHold ) {
				isHolding = true;
				holdTimer = 0;
			}
			fingerOn = true;

			onEntered.Invoke();
		}

		public override void OnPointerExit( PointerEventData eventData )
		{
			// Hold is cancelled before the interactable check, so it stops even if the button
			// became non-interactable while held.
			isHolding = false;

			base.OnPointerExit( eventData );
			if( IsInteractable() == false )
				return;

			onExit.Invoke();

			if( clickReserve ) {
				// to cancel for specific situation
				onCanceled.Invoke();
			}

			// ボタン上にいないので、一回ExitしたらFalseに戻す
			DoStateTransition( SelectionState.Normal, false );
			fingerOn = false;

			clickReserve = false;
		}

		public override void OnPointerUp( PointerEventData eventData )
		{
			isHolding = false;

			base.OnPointerUp( eventData );
			if( IsInteractable() == false )
				return;

			// After an exit, clickReserve is already false, so releasing here neither selects nor
			// fires onReleased.
			if( clickReserve ) {
				SetSelected( true );
				onReleased.Invoke();
			}

			DoStateTransition( SelectionState.Normal, true );
			fingerOn = false;
			clickReserve = false;
		}

		/// <summary>
		/// Returns without change for non-select types, or when no parent group or Animator is
		/// found; the group and the Animator are cached once found. For Select_Toggle, selecting an
		/// already selected button without isRefresh is a double touch: doubleSelected becomes
		/// true, selected becomes false and the group gets null. For example, the first tap selects
		/// and calls UpdateSelected(this); the second tap deselects and sets the layer 1 weight to
		/// 0. A Select_Keep button stays selected on a second tap.
		/// </summary>
		public virtual void SetSelected( bool set, bool soundOn = false, bool isRefresh = false )
		{
			if( IsSelectButton() == false )
				return;

			if( btnGroup == null ) {
				// Searches this object and its parents, inactive ones included, and takes the
				// first match found.
				var btnGroups = GetComponentsInParent<SelectButtonGroup>( true );
				if( btnGroups != null && btnGroups.Length > 0 ) {
					btnGroup = btnGroups[ 0 ];
				} else {
					return;
				}
			}

			if( animatorController == null ) {
				animatorController = GetComponentInChildren<Animator>( true );
				if( animatorController == null ) {
					return;
				}
			}

			bool wasSelected = selected;

			selected = set;
			doubleSelected = false;

			if( set ) {
				if( wasSelected ) {
					// double-touch
					if( isRefresh == false && ButtonType == EButtonType.Button_Type_Select_Toggle ) {
						doubleSelected = true;
						selected = false;
						btnGroup.UpdateSelected( null );
					}
				} else {
					// 新たに選択された
					btnGroup.UpdateSelected( this, soundOn );
				}
			} else {
				// 別のボタンが選択された場合、待機に遷移
				// 別ボタンがなくなったなら、待機に遷移
				animatorController.SetBool( AnimationStateNameHash_Normal, true );
			}

			animatorController.SetBool( AnimationStateNameHash_Selected, selected );
			animatorController.SetLayerWeight( 1, selected ? 1.0f : 0.0f );
		}

		/// <summary>
		/// Uses the same lazy lookup as SetSelected but returns null when the button is not a
		/// select type or no group exists above it.
		/// </summary>
		public SelectButtonGroup GetSelectButtonGroup()
		{
			if( IsSelectButton() == false )
				return null;
			if( btnGroup == null ) {
				var btnGroups = GetComponentsInParent<SelectButtonGroup>( true );
				if( btnGroups != null && btnGroups.Length > 0 ) {
					btnGroup = btnGroups[ 0 ];
				}
			}
			return btnGroup;
		}

		/// <summary>
		/// Clears the selection by passing null to the group rather than calling SetSelected(false)
		/// here; without a group nothing happens.
		/// </summary>
		public void UnselectButton()
		{
			if( IsSelectButton() == false )
				return;

			if( btnGroup == null ) {
				var btnGroups = GetComponentsInParent<SelectButtonGroup>( true );
				if( btnGroups != null && btnGroups.Length > 0 ) {
					btnGroup = btnGroups[ 0 ];
				}
			}
			if( btnGroup != null ) {
				btnGroup.UpdateSelected( null );
			}
		}

		/// <summary>
		/// Only the back, window-no and window-cancel IDs, or buttons flagged
		/// IsSpecialltyEnableOnBack, react; for them an Escape key release fires onReleased as a
		/// click would.
		/// </summary>
		void CheckBack()
		{
			// 戻るボタン以外は処理しない
			if( ButtonID != EButtonID.Common_Back
				&& ButtonID != EButtonID.Common_Window_No 
				&& ButtonID != EButtonID.Common_Window_Cancel 
				&& IsSpecialltyEnableOnBack == false )
				return;

			if( animatorController == null ) {
				animatorController = GetComponentInChildren<Animator>( true );
			}
			if( IsBack() ) {
				onReleased.Invoke();
			}
		}

		public bool IsBack()
		{
			return InputManager.GetKeyUp( KeyCode.Escape );
		}

		public bool IsSelectButton()
		{
			return
				ButtonType == EButtonType.Button_Type_Select_Toggle ||
				ButtonType == EButtonType.Button_Type_Select_Keep;
		}
	}
}
