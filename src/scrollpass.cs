/*
 * Forwards drag and scroll events to MainScroll. Implementing these handlers makes this object
 * receive the events, so without forwarding, the outer ScrollRect would stop scrolling over it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class scrollpass : MonoBehaviour, IBeginDragHandler, IEndDragHandler
                                        , IDragHandler
                                        , IScrollHandler
{
    public ScrollRect MainScroll;
    public void OnBeginDrag(PointerEventData eventData) => MainScroll.OnBeginDrag(eventData);
    public void OnDrag(PointerEventData eventData) => MainScroll.OnDrag(eventData);
    public void OnEndDrag(PointerEventData eventData) => MainScroll.OnEndDrag(eventData);
    public void OnScroll(PointerEventData data) => MainScroll.OnScroll(data);
}
