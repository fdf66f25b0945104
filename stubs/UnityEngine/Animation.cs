// Stand-in for the Unity engine: Animator keeps the last played state and its parameters. A state counts as played
// through (normalizedTime 1) after one second of animator time; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		UnscaledTime = 2,
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			int dot = name.LastIndexOf('.');
			return Animator.StringToHash(name) == shortNameHash || dot >= 0 && Animator.StringToHash(name.Substring(dot + 1)) == shortNameHash;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		const float StateLength = 1f;

		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		int state;
		float played;
		float startedAt = Time.time;
		float m_speed = 1f;

		public float speed
		{
			get { return m_speed; }
			set
			{
				played = Normalized;
				startedAt = Now;
				m_speed = value;
			}
		}
		public AnimatorUpdateMode updateMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		float Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
		float Normalized => played + (Now - startedAt) * m_speed / StateLength;

		public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			state = stateNameHash;
			played = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
			startedAt = Now;
		}

		internal void Restart()
		{
			played = 0f;
			startedAt = Now;
		}

		/// <summary>
		/// The layerIndex argument is ignored, so every layer reports the one state last played,
		/// unlike Unity, which keeps a current state per layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { shortNameHash = state, normalizedTime = Normalized };

		public void SetBool(int id, bool value) { parameters[id] = value; }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		/// <summary>
		/// The weight is dropped in this stub, unlike Unity, which stores it per layer and blends
		/// by it.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight) { }

		// Unity's hash: CRC-32 of the name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}
	}
}
