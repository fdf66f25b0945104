using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		public virtual Color color { get; set; }
		public bool raycastTarget { get; set; }
	}
	public partial class Image : UnityEngine.UI.MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; }
	}
	public partial class RawImage : UnityEngine.UI.MaskableGraphic
	{
		public Texture texture { get; set; }
	}
	public partial class Text : UnityEngine.UI.MaskableGraphic
	{
		public virtual string text { get; set; }
	}
	public partial class Mask : UnityEngine.EventSystems.UIBehaviour
	{
	}
	public partial class Selectable : UnityEngine.EventSystems.UIBehaviour
	{
		public bool interactable { get; set; }
		public virtual bool IsInteractable() { throw new System.NotImplementedException(); }
		public virtual void DoStateTransition(Selectable.SelectionState state, bool instant) { throw new System.NotImplementedException(); }
		public virtual void OnPointerDown(PointerEventData eventData) { throw new System.NotImplementedException(); }
		public virtual void OnPointerUp(PointerEventData eventData) { throw new System.NotImplementedException(); }
		public virtual void OnPointerEnter(PointerEventData eventData) { throw new System.NotImplementedException(); }
		public virtual void OnPointerExit(PointerEventData eventData) { throw new System.NotImplementedException(); }
		public enum SelectionState
		{
			Normal,
		}
	}
	public partial class Button : UnityEngine.UI.Selectable
	{
		public Button.ButtonClickedEvent onClick { get; set; }
	}
	public partial class Slider : UnityEngine.UI.Selectable
	{
		public float value { get; set; }
		public Slider.SliderEvent onValueChanged { get; set; }
	}
	public partial class Scrollbar : UnityEngine.UI.Selectable
	{
		public float value { get; set; }
		public float size { get; set; }
	}
	public partial class ScrollRect : UnityEngine.EventSystems.UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}
	public partial class LayoutElement : UnityEngine.EventSystems.UIBehaviour
	{
		public virtual float preferredHeight { get; set; }
	}
	public partial class Shadow : UnityEngine.UI.BaseMeshEffect
	{
		public Vector2 effectDistance { get; set; }
	}
	public partial class CanvasScaler : UnityEngine.EventSystems.UIBehaviour
	{
	}
}
