/*
 * Hands the Unity EventSystem's pointer callbacks on its GameObject to public delegate fields, so
 * callers attach handlers without writing their own component. Get reuses an existing listener and
 * adds one only when none is found. Each callback does nothing while its delegate is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch events of a GameObject handed to delegates: EventListener.Get(go).onClick = ...
/// </summary>
public class EventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    /// <summary>
    /// These are plain delegate fields, so = replaces an earlier handler and += adds another.
    /// </summary>
    public VoidDelegate onClick;
    /// <summary>
    /// Gets true on pointer down and false on pointer up, so one handler can track the held state.
    /// </summary>
    public BoolDelegate onPress;
    public VoidDelegate onDragBegin;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    public static EventListener Get(GameObject gameObject)
    {
        EventListener listener = gameObject.GetComponent<EventListener>();
        if (listener == null)
        {
            listener = gameObject.AddComponent<EventListener>();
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

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (onDragBegin != null) onDragBegin(gameObject);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // eventData.delta is the pointer movement since the last update.
        if (onDrag != null) onDrag(gameObject, eventData.delta);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onDragEnd != null) onDragEnd(gameObject);
    }
}
