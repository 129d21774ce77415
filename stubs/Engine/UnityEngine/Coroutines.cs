// Stand-in for the Unity engine: yield instructions and the coroutine runner on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>Coroutines wait on it until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone => false;
		public virtual float progress => isDone ? 1f : 0f;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> pred;
		public WaitUntil(Func<bool> predicate) { pred = predicate; }
		public override bool keepWaiting => !pred();
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float waitUntil;
		int steppedFrame = -1;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

		internal void Stop() { finished = true; owner.routines.Remove(this); }

		// a wait that is not over yet marks the frame as waiting (EngineLoop then gives real I/O time)
		bool Ready()
		{
			bool ready;
			switch (wait)
			{
				case WaitForSeconds _: return Time.time >= waitUntil;
				case Coroutine c: return c.finished;
				case CustomYieldInstruction c: ready = !c.keepWaiting; break;
				case AsyncOperation a: ready = a.isDone; break;
				case System.Threading.Tasks.Task t: ready = t.IsCompleted; break;
				default: return true;
			}
			if (!ready) EngineLoop.ioWaiting = true;
			return ready;
		}

		// runs until the next yield that is not over; at most once a frame
		internal void Step(bool first = false)
		{
			if (finished || (!first && steppedFrame == Time.frameCount)) return;
			steppedFrame = Time.frameCount;
			while (!finished)
			{
				if (!Ready()) return;
				wait = null;
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator e2 && !(cur is CustomYieldInstruction)) { stack.Push(e2); continue; }
				wait = cur;
				if (cur is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				return;
			}
		}
	}
}
