/*
 * Lets an item in a scrolling list answer clicks and presses through delegates, while drags are
 * passed to the nearest ancestor that handles them, so dragging on an item still moves the list.
 * Get reuses or adds the component, like EventListener.Get.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// EventListener for items inside a scroll view: clicks and presses go to the delegates,
/// drags go on to the scroll view that holds the item.
/// </summary>
public class EventListenerScroll : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public EventListener.VoidDelegate onClick;
    public EventListener.BoolDelegate onPress;

    public static EventListenerScroll Get(GameObject gameObject)
    {
        EventListenerScroll listener = gameObject.GetComponent<EventListenerScroll>();
        if (listener == null)
        {
            listener = gameObject.AddComponent<EventListenerScroll>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onPress != null) onPress(gameObject, true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onPress != null) onPress(gameObject, false);
    }

    /// <summary>
    /// The EventSystem sends a drag to the first object in the hierarchy that implements the drag
    /// interfaces. Because this component implements them, drags stop here and have to be passed
    /// upward by hand.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        IBeginDragHandler handler = GetParentHandler<IBeginDragHandler>();
        if (handler != null) handler.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        IDragHandler handler = GetParentHandler<IDragHandler>();
        if (handler != null) handler.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IEndDragHandler handler = GetParentHandler<IEndDragHandler>();
        if (handler != null) handler.OnEndDrag(eventData);
    }

    private T GetParentHandler<T>() where T : class
    {
        // The search starts at the parent because GetComponentInParent also checks the object
        // itself, which would find this component and call it again. Returns null for a root
        // object or when no ancestor implements T.
        return transform.parent != null ? transform.parent.GetComponentInParent<T>() : null;
    }
}
