// Stand-in for the Unity engine: UnityEngine.Object (null semantics, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed, destroyPending;
		string _name = "";

		public virtual string name { get => _name; set => _name = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// destroyed or unassigned objects count as null, as in Unity
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj && !obj.destroyPending) { obj.destroyPending = true; EngineLoop.doomed.Add(obj); }
		}

		// components of the scene's objects, inactive ones too when asked
		internal static T[] FindAll<T>(bool includeInactive) =>
			EngineLoop.AllObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		/// <summary>A deep copy of the object's tree; references into the tree point at the copies.</summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Only a GameObject or a Component is copied here, and anything else throws, while
			// Unity also clones other objects such as a ScriptableObject.
			if (!src) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			using (EngineLoop.Suspend())
			{
				root = CopyTree(src, map);
				foreach (var kv in map.ToList())
					if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
				root.name = src.name + "(Clone)";
				root.transform.SetParent(parent, false);
			}
			EngineLoop.Activate(root);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { activeSelf_ = src.activeSelf, tag = src.tag };
			map[src] = go;
			foreach (var c in src.components)
			{
				if (c is Transform t)
				{
					if (t is RectTransform) go.AddComponent<RectTransform>();
					go.transform.CopyTransform(t);
					map[c] = go.transform;
				}
				else
				{
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(n);
					map[c] = n;
				}
			}
			foreach (var ch in src.transform.children.ToList())
				CopyTree(ch.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// every instance field, except the engine's own bookkeeping
		static void CopyFields(Component src, object dst, Dictionary<object, object> map)
		{
			// Unity copies only serialized fields and leaves private fields without SerializeField
			// at their defaults; here every field outside the engine's NonSerialized bookkeeping
			// is copied.
			for (var t = src.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!(f.IsNotSerialized && t.Assembly == typeof(Object).Assembly))
						f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out var m)) return m;
			switch (v)
			{
				case Events.UnityEventBase ev: return ev.CloneRemapped(map);
				case Delegate d: return RemapDelegate(d, map);
				case Array a:
					var na = (Array)a.Clone();
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) nl.Add(Remap(e, map));
					return nl;
			}
			// Unity gives the copy its own instances of serializable plain classes; here such
			// objects are shared with the original.
			return v;
		}

		// listeners on components of the copied tree call the copies
		internal static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
		{
			var parts = d.GetInvocationList();
			if (parts.Length > 1) return Delegate.Combine(parts.Select(p => RemapDelegate(p, map)).ToArray());
			return d.Target != null && map.TryGetValue(d.Target, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d;
		}
	}
}
