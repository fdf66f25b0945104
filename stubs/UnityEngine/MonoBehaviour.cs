// Stand-in for the Unity engine: MonoBehaviour, coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal void Wake()
		{
			if (awoken) return;
			awoken = true;
			Host.Register(this);
			Host.Send(this, "Awake");
		}

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			awoken = started = false;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!Alive(this) || !gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in Host.coroutines)
				if (co.owner == this && co.root == routine) co.done = true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var co in Host.coroutines)
				if (co.owner == this) co.done = true;
		}
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int lastFrame = -1;
		object waitingOn;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		internal bool Ready()
		{
			switch (waitingOn)
			{
				case WaitForSeconds _: return Time.time >= resumeAt;
				case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= resumeAt;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}

		// Runs the routine to its next yield; a nested IEnumerator runs inside it until it ends.
		internal void Advance()
		{
			lastFrame = Time.frameCount;
			while (!done)
			{
				if (stack.Count == 0) { done = true; return; }
				var e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex)
				{
					Debug.LogException(ex);
					done = true;
					return;
				}
				if (!more) { stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingOn = y;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				else if (y is WaitForSecondsRealtime r) resumeAt = Time.realtimeSinceStartup + r.waitTime;
				return;
			}
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		/// <summary>
		/// keepWaiting is always false in this stub, unlike Unity, where WaitForSecondsRealtime
		/// keeps waiting until its time has passed; Coroutine.Ready checks resumeAt for it before
		/// it reaches the CustomYieldInstruction case.
		/// </summary>
		public override bool keepWaiting => false;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
