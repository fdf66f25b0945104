// Stand-in for the Unity engine: only the members the game calls.
using System;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class CustomYieldInstruction : System.Collections.IEnumerator
	{
		public virtual bool keepWaiting => false;
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction { public bool isDone { get; set; } public float progress { get; set; } }
	public class PropertyAttribute : Attribute { }
	public enum SystemLanguage { Japanese, English, Unknown }
	public class Shader { }
	public class Texture2D : Texture { }
}
namespace UnityEngine.Rendering { }
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
namespace UnityEngine.EventSystems
{
	public class AbstractEventData { }
}
namespace UnityEngine.UI
{
	public class MaskableGraphic : Graphic { }
	public class BaseMeshEffect : EventSystems.UIBehaviour { }
}
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation { }
}
namespace UnityEngine
{
	public partial class ParticleSystem { public struct MinMaxGradient { public Color color; public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c }; } }
}
namespace UnityEngine.EventSystems
{
	public partial class EventTrigger { public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { } }
}
namespace UnityEngine.UI
{
	public partial class Button { public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { } }
	public partial class Slider { public class SliderEvent : UnityEngine.Events.UnityEvent<float> { } }
}
namespace TMPro
{
	public partial class TMP_InputField { public delegate char OnValidateInput(string text, int charIndex, char addedChar); }
}
