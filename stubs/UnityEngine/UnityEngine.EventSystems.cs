using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : UnityEngine.MonoBehaviour
	{
		protected virtual void OnDisable() { throw new System.NotImplementedException(); }
		protected virtual void Awake() { throw new System.NotImplementedException(); }
		protected virtual void Start() { throw new System.NotImplementedException(); }
	}
	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}
	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}
	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
	public partial class BaseEventData : UnityEngine.EventSystems.AbstractEventData
	{
	}
	public partial class PointerEventData : UnityEngine.EventSystems.BaseEventData
	{
		public Vector2 position { get; set; }
	}
	public partial class EventSystem : UnityEngine.EventSystems.UIBehaviour
	{
		public static EventSystem current { get; set; }
		public bool IsPointerOverGameObject(int pointerId) { throw new System.NotImplementedException(); }
	}
	public enum EventTriggerType
	{
		PointerClick,
		PointerDown,
		PointerUp,
		BeginDrag,
		PointerEnter,
		PointerExit,
	}
	public partial class EventTrigger : UnityEngine.MonoBehaviour
	{
		public List<EventTrigger.Entry> triggers { get; set; }
		public partial class Entry
		{
			public EventTriggerType eventID;
			public EventTrigger.TriggerEvent callback;
			public Entry() { }
		}
	}
}
