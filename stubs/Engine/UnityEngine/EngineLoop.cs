// Stand-in for the Unity engine: the player loop (lifecycle calls, frames on a simulated clock).
// [RuntimeInitializeOnLoadMethod] statics run once in EngineLoop.Start(), which the first Frame calls
// when the host has not; a host that wants them before its scene wakes calls Start() first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		internal readonly RuntimeInitializeLoadType loadType;
		public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
	}
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

	public static class EngineLoop
	{
		static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly LoopContext context = new LoopContext();
		static int suspended;
		static bool started;
		internal static bool ioWaiting;

		/// <summary>Root GameObjects in creation order.</summary>
		public static List<GameObject> Roots { get; } = new List<GameObject>();
		/// <summary>Set when Application.Quit went through.</summary>
		public static bool QuitRequested { get; internal set; }

		internal static List<GameObject> AllObjects() => all.Where(g => !g.destroyed).ToList();
		internal static void Register(GameObject go) { all.Add(go); Roots.Add(go); }
		internal static IDisposable Suspend() { suspended++; return new Resume(); }
		sealed class Resume : IDisposable { public void Dispose() => suspended--; }

		/// <summary>Runs the [RuntimeInitializeOnLoadMethod] statics of the loaded assemblies, once (BeforeSceneLoad first).</summary>
		public static void Start()
		{
			if (started) return;
			started = true;
			if (SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(context);
			var found = new List<(RuntimeInitializeLoadType, MethodInfo)>();
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic || asm.GetName().Name.StartsWith("System") || asm.GetName().Name.StartsWith("Microsoft")) continue;
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
					foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a)
							found.Add((a.loadType, m));
			}
			foreach (var (_, m) in found.OrderBy(f => f.Item1 == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1))
				Call(null, m);
		}

		/// <summary>One frame: Start for new behaviours, Update, async continuations, coroutines, LateUpdate, deferred Destroy.</summary>
		public static void Frame(float dt = 1f / 30)
		{
			Start();
			var outer = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try { RunFrame(dt); }
			finally { SynchronizationContext.SetSynchronizationContext(outer); }
		}

		static void RunFrame(float dt)
		{
			Time.Advance(dt);
			ioWaiting = false;
			foreach (var b in behaviours.ToList())
				if (b.enableCalled && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (var b in behaviours.ToList())
				if (b.enableCalled && b.started) Call(b, "Update");
			context.RunPosted();
			foreach (var c in running.ToList())
			{
				if (c.finished) running.Remove(c);
				else c.Step();
			}
			foreach (var b in behaviours.ToList())
				if (b.enableCalled && b.started) Call(b, "LateUpdate");
			foreach (var o in doomed.ToList()) { doomed.Remove(o); DestroyNow(o); }
			Input.EndFrame();
		}

		/// <summary>Runs frames for that much simulated time, or until a quit.</summary>
		public static void Run(float seconds, float dt = 1f / 30)
		{
			float end = Time.time + seconds;
			while (Time.time < end - dt / 2 && !QuitRequested) { Frame(dt); Breathe(dt); }
		}

		/// <summary>Runs frames until cond holds, maxSeconds of simulated time passed or a quit; returns cond.</summary>
		public static bool RunUntil(Func<bool> cond, float maxSeconds, float dt = 1f / 30)
		{
			float end = Time.time + maxSeconds;
			while (!cond())
			{
				if (Time.time >= end || QuitRequested) return cond();
				Frame(dt);
				Breathe(dt);
			}
			return true;
		}

		// while a coroutine waits on I/O or a script polls a request in flight, an async method is open or a continuation is due, a frame takes
		// its real time, as in Unity, so real answers arrive at the simulated time they would
		static void Breathe(float dt) { if (ioWaiting || context.Busy) Thread.Sleep((int)(dt * 1000)); }

		/// <summary>Destroys every object and clears time, quit flag, PlayerPrefs cache and the pointer.</summary>
		public static void Reset()
		{
			foreach (var go in Roots.ToList()) DestroyNow(go);
			all.Clear(); Roots.Clear(); behaviours.Clear(); running.Clear(); doomed.Clear();
			context.Clear();
			QuitRequested = false;
			Time.Reset();
			PlayerPrefs.Reset();
			Input.Reset();
		}

		static void Call(Behaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = key.Item1; t != null && m == null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m != null && !b.destroyed) Call(b, m);
		}
		// an exception is logged and the frame goes on, as in Unity; an IEnumerator Start runs as a coroutine
		static void Call(object target, MethodInfo m)
		{
			try
			{
				if (m.Invoke(target, null) is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// Awake (once) and OnEnable for components that are now active in the hierarchy
		internal static void Activate(GameObject go)
		{
			if (suspended > 0 || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToList()) Activate(c);
			foreach (var ch in go.transform.children.ToList()) Activate(ch.gameObject);
		}
		internal static void Activate(Component c)
		{
			if (suspended > 0 || !(c is Behaviour b) || b.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; behaviours.Add(b); Call(b, "Awake"); }
			if (b.enabled && !b.enableCalled && c.gameObject.activeInHierarchy) { b.enableCalled = true; Call(b, "OnEnable"); }
		}
		// OnDisable, and coroutines end, for the active part of the tree
		internal static void Deactivate(GameObject go)
		{
			if (!go.activeSelf) return;
			foreach (var ch in go.transform.children.ToList()) Deactivate(ch.gameObject);
			foreach (var c in go.components.ToList())
				if (c is Behaviour b)
				{
					Disable(b);
					if (b is MonoBehaviour m) m.StopAllCoroutines();
				}
		}
		internal static void Disable(Behaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Call(b, "OnDisable");
		}

		internal static void StartRoutine(Coroutine c)
		{
			running.Add(c);
			c.Step(true);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				Kill(go);
				if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
				Roots.Remove(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is Behaviour b) { Disable(b); if (b.awoken) Call(b, "OnDestroy"); behaviours.Remove(b); }
				if (c is MonoBehaviour m) m.StopAllCoroutines();
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void Kill(GameObject go)
		{
			foreach (var c in go.components.ToList())
			{
				if (c is MonoBehaviour m) m.StopAllCoroutines();
				if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
			}
			foreach (var ch in go.transform.children.ToList()) Kill(ch.gameObject);
			foreach (var c in go.components) { c.destroyed = true; if (c is Behaviour b) behaviours.Remove(b); }
			go.destroyed = true;
			all.Remove(go);
		}

		// OnApplicationQuit on every behaviour, for Application.Quit
		internal static void QuitAll()
		{
			foreach (var b in behaviours.ToList()) Call(b, "OnApplicationQuit");
		}

		// async continuations come back to the loop's thread, as Unity's synchronization context does
		sealed class LoopContext : SynchronizationContext
		{
			readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
			int open;
			public bool Busy { get { lock (queue) return queue.Count > 0 || open > 0; } }
			public override void OperationStarted() => Interlocked.Increment(ref open);
			public override void OperationCompleted() => Interlocked.Decrement(ref open);
			public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
			public void Clear() { lock (queue) { queue.Clear(); open = 0; } }
			public void RunPosted()
			{
				while (true)
				{
					(SendOrPostCallback d, object s) item;
					lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
					try { item.d(item.s); } catch (Exception e) { Debug.LogException(e); }
				}
			}
		}
	}
}
