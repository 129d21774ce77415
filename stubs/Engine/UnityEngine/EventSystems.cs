// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem, pointer data, handler interfaces, EventTrigger).
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler { void OnScroll(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// The eventSystem argument is dropped here, while Unity's BaseEventData keeps it.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
		public GameObject pointerPress { get; set; }
		public Vector2 scrollDelta { get; set; }
	}

	/// <summary>The enabled one is current; it keeps the selected object.</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; private set; }
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// Unity's current is the first enabled EventSystem, with a fallback to another one on
		/// disable; here the last one enabled wins, and disabling it leaves null.
		/// </summary>
		protected override void OnEnable() { current = this; }
		protected override void OnDisable() { if (current == this) current = null; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1 }

	/// <summary>Calls the entries of the pointer event that reached it.</summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> triggers = new List<Entry>();

		void Send(EventTriggerType id, BaseEventData e) { foreach (var t in triggers) if (t.eventID == id) t.callback.Invoke(e); }
		public void OnPointerEnter(PointerEventData eventData) => Send(EventTriggerType.PointerEnter, eventData);
		public void OnPointerExit(PointerEventData eventData) => Send(EventTriggerType.PointerExit, eventData);
	}
}
