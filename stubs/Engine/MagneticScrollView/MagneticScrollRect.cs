// Stand-in for the MagneticScrollView asset: a carousel over the active children of its content.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MagneticScrollView
{
	public class MagneticScrollRect : MonoBehaviour
	{
		/// <summary>Holds the elements; its own transform when unset.</summary>
		public Transform content;
		int index;

		// active children in order, without those destroyed at the end of this frame
		List<Transform> Elements => (content ? content : transform).Cast<Transform>()
			.Where(t => t.gameObject.activeSelf && !t.gameObject.destroyPending).ToList();

		public int CurrentSelectedIndex => System.Math.Clamp(index, 0, System.Math.Max(Elements.Count - 1, 0));

		/// <summary>Back to the first element.</summary>
		public void StartAutoArranging() => ScrollTo(0);
		public void ScrollTo(int i) => index = i;
		// past either end it comes round to the other
		public void ScrollForward() => Step(1);
		public void ScrollBack() => Step(-1);
		void Step(int d)
		{
			int n = Elements.Count;
			if (n > 0) index = (CurrentSelectedIndex + d + n) % n;
		}
	}
}
