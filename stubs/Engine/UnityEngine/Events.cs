// Stand-in for the Unity engine: UnityEvent, whose listeners Instantiate remaps to the copies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected List<Delegate> listeners = new List<Delegate>();
		/// <summary>
		/// Unity's Instantiate keeps only persistent listeners; here listeners added by AddListener
		/// are copied too.
		/// </summary>
		internal UnityEventBase CloneRemapped(Dictionary<object, object> map)
		{
			var c = (UnityEventBase)MemberwiseClone();
			c.listeners = listeners.ConvertAll(d => Object.RemapDelegate(d, map));
			return c;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction d in listeners.ToArray()) d(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in listeners.ToArray()) d(arg0); }
	}
}
