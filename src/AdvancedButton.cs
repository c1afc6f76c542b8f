/*
 * Exposes Unity pointer down, up and click callbacks as plain Press, Release and Click events.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class AdvancedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action Click = () => { };
    public event Action Press = () => { };
    public event Action Release = () => { };

    public void OnPointerClick(PointerEventData eventData)
    {
        this.Click();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.Press();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.Release();
    }
}
