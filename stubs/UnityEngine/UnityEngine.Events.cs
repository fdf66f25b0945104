using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public partial class UnityEventBase
	{
		public void RemoveAllListeners() { throw new System.NotImplementedException(); }
	}
	public partial class UnityEvent : UnityEngine.Events.UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { throw new System.NotImplementedException(); }
		public void Invoke() { throw new System.NotImplementedException(); }
	}
	public partial class UnityEvent<T0> : UnityEngine.Events.UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { throw new System.NotImplementedException(); }
	}
}
