// Stand-in for the Unity engine: Behaviour and MonoBehaviour (enabled, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabled_ = true;
		[NonSerialized] internal bool awoken, enableCalled, started;

		public bool enabled
		{
			get => enabled_;
			set
			{
				if (enabled_ == value) return;
				enabled_ = value;
				if (go == null || !go.activeInHierarchy) return;
				if (value) EngineLoop.Activate(this); else EngineLoop.Disable(this);
			}
		}
		public bool isActiveAndEnabled => enableCalled;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal readonly List<Coroutine> routines = new List<Coroutine>();

		public static void print(object message) => Debug.Log(message);

		// runs to the first yield at once; refused on an inactive object, as in Unity
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			routines.Add(c);
			EngineLoop.StartRoutine(c);
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }
	}
}
