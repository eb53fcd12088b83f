/*
 * Get returns an object's existing listener or adds one. Pointer click, down and up events from
 * the EventSystem go to the matching delegate with the object and the event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 事件监听: click, press and release of a UI object handed to delegates.
/// </summary>
public class UIEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public delegate void VoidHandle(GameObject go, PointerEventData data);

    /// <summary>
    /// These are public fields, so = replaces an earlier handler while += chains another. An unset
    /// one turns its event into a no-op.
    /// </summary>
    public VoidHandle onClick;
    public VoidHandle onDown;
    public VoidHandle onUp;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject, eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject, eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject, eventData);
        }
    }
}
