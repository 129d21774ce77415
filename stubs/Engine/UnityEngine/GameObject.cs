// Stand-in for the Unity engine: GameObject and Component (hierarchy, activation, component lookup).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>AddComponent adds the named components first.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		/// <summary>
		/// Only the one-type form exists here; Unity also accepts two or three types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelf_ = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			EngineLoop.Register(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => activeSelf_;
		public bool activeInHierarchy => activeSelf_ && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		// Awake/OnEnable or OnDisable for the part of the tree that changes
		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			if (!value && activeInHierarchy) EngineLoop.Deactivate(this);
			activeSelf_ = value;
			if (value) EngineLoop.Activate(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rq in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rq.type) == null) AddComponent(rq.type);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
				return transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			EngineLoop.Activate(c);
			return c;
		}

		// a UI object's Transform becomes a RectTransform, as in Unity
		void ReplaceTransform(Transform n)
		{
			var old = transform;
			n.go = this;
			n.CopyTransform(old);
			n.parent_ = old.parent_;
			if (old.parent_ != null) old.parent_.children[old.parent_.children.IndexOf(old)] = n;
			n.children.AddRange(old.children);
			foreach (var ch in n.children) ch.parent_ = n;
			components[0] = n;
			old.destroyed = true;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var r = new List<Component>();
			Collect(this, type, includeInactive, r);
			return r.ToArray();
		}
		static void Collect(GameObject go, Type type, bool inactive, List<Component> r)
		{
			if (!inactive && !go.activeInHierarchy) return;
			r.AddRange(go.components.Where(type.IsInstanceOfType));
			foreach (var ch in go.transform.children) Collect(ch.gameObject, type, inactive, r);
		}

		// an active object by name, or by path with '/'
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var go in EngineLoop.AllObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				var t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && (t = t.parent) != null && t.name == parts[i]; i--) { }
				if (i < 0) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => go.GetComponentsInChildren(type, includeInactive);
	}
}
