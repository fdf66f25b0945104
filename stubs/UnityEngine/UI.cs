// Stand-in for the Unity engine: uGUI components keep their values; Button and Slider raise real events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Mask : UIBehaviour { }

	public class Selectable : UIBehaviour
	{
		public enum SelectionState { Normal }

		public bool interactable { get; set; } = true;
		public virtual bool IsInteractable() => interactable;

		// Visual state only: nothing to draw here.
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// A click as the EventSystem delivers it: only an active, interactable button fires.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button fires the click here, while Unity's Button reacts only to the
			// left button.
			if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		float m_value;
		public float value
		{
			get { return m_value; }
			set
			{
				// The value is not clamped here; Unity clamps it between minValue and maxValue, 0
				// and 1 by default, before it compares and raises onValueChanged.
				if (m_value == value) return;
				m_value = value;
				onValueChanged.Invoke(value);
			}
		}
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
	}

	public class Scrollbar : Selectable
	{
		public float value { get; set; }
		public float size { get; set; } = 0.2f;
	}

	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}

	public class LayoutElement : UIBehaviour
	{
		public virtual float preferredHeight { get; set; } = -1f;
	}

	public class BaseMeshEffect : UIBehaviour { }

	public class Shadow : BaseMeshEffect
	{
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}

	public class CanvasScaler : UIBehaviour { }
}
