/*
 * Relays Unity's pointer down, up and drag callbacks for this object as C# events, and the empty
 * default handlers let Invoke run with no subscriber. Handling pointer down is also what lets this
 * object receive pointer up.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerRegistrator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public event Action<PointerEventData> PointerDown = (a) => { };
    public event Action<PointerEventData> PointerUp = (a) => { };
    public event Action<PointerEventData> Drag = (a) => { };

    public void OnPointerDown(PointerEventData eventData)
    {
        PointerDown.Invoke(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PointerUp.Invoke(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Drag.Invoke(eventData);
    }
}
