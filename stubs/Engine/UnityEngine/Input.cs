// Stand-in for the Unity engine: Input, Camera, Physics driven by the console's pointer.
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static GameObject target;
		/// <summary>GameObject the console's pointer is over, or null; moving it sends pointer exit and enter.</summary>
		public static GameObject pointerTarget
		{
			get => target;
			set
			{
				if (value == target) return;
				if (target) foreach (var h in target.GetComponents<EventSystems.IPointerExitHandler>()) h.OnPointerExit(null);
				target = value;
				if (value) foreach (var h in value.GetComponents<EventSystems.IPointerEnterHandler>()) h.OnPointerEnter(null);
			}
		}
		/// <summary>Pressed this frame; EngineLoop clears it after the frame.</summary>
		public static bool pointerDown { get; set; }
		/// <summary>The pressed button: 0 left, 1 right.</summary>
		public static int pointerButton { get; set; }
		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButton(int button) => button == pointerButton && pointerDown;
		public static bool GetMouseButtonDown(int button) => button == pointerButton && pointerDown;

		internal static void EndFrame() => pointerDown = false;
		internal static void Reset() { target = null; pointerDown = false; pointerButton = 0; mousePosition = Vector3.zero; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public class Collider : Component { }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics
	{
		// the ray hits the pointer's target when it is active and has a Collider
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = default;
			var go = Input.pointerTarget;
			var c = go && go.activeInHierarchy ? go.GetComponent<Collider>() : null;
			if (!c) return false;
			hit = new RaycastHit { collider = c };
			return true;
		}
	}

	public class Camera : Behaviour
	{
		// the first enabled camera tagged MainCamera
		public static Camera main => Object.FindAll<Camera>(false).FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
		public Ray ScreenPointToRay(Vector3 pos) => new Ray(pos, new Vector3(0, 0, 1));
		// the UI's world units are screen pixels here, so the view is the screen
		public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
	}
}
