// Stand-in for the Unity engine: Transform and RectTransform (hierarchy and plain placement values).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parent_;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		internal virtual void CopyTransform(Transform t) { localPosition = t.localPosition; localScale = t.localScale; }

		public Transform parent => parent_;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>
		/// Unity's one-argument form keeps the world position; here the flag is ignored, so the
		/// local position is kept.
		/// </summary>
		public void SetParent(Transform p) => SetParent(p, true);
		// (activation follows the new parent; positions stay local)
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parent_) return;
			bool was = gameObject.activeInHierarchy;
			if (was && p != null && !p.gameObject.activeInHierarchy) EngineLoop.Deactivate(gameObject);
			if (parent_ != null) parent_.children.Remove(this);
			else EngineLoop.Roots.Remove(gameObject);
			parent_ = p;
			if (p != null) p.children.Add(this);
			else EngineLoop.Roots.Add(gameObject);
			if (!was && gameObject.activeInHierarchy) EngineLoop.Activate(gameObject);
		}

		// path with '/' below this transform
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		// world position: the parents' offsets and scales, no rotation
		public Vector3 position
		{
			get => parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.lossyScale, localPosition);
			set
			{
				if (parent_ == null) { localPosition = value; return; }
				Vector3 p = parent_.position, s = parent_.lossyScale;
				localPosition = new Vector3(D(value.x - p.x, s.x), D(value.y - p.y, s.y), D(value.z - p.z, s.z));
			}
		}
		static float D(float a, float b) => b == 0 ? 0 : a / b;
		Vector3 lossyScale => parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

		// anchors and pivot in the middle, as nothing sets them: sizeDelta around the position
		Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
		/// <summary>
		/// Unity logs an error and returns for a null array or one with fewer than four elements;
		/// here it throws.
		/// </summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			var r = rect; var p = position;
			corners[0] = p + new Vector3(r.xMin, r.yMin, 0); corners[1] = p + new Vector3(r.xMin, r.yMax, 0);
			corners[2] = p + new Vector3(r.xMax, r.yMax, 0); corners[3] = p + new Vector3(r.xMax, r.yMin, 0);
		}

		internal override void CopyTransform(Transform t)
		{
			base.CopyTransform(t);
			if (t is RectTransform r) sizeDelta = r.sizeDelta;
		}
	}
}
