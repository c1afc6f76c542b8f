/*
 * Turns pointer positions into a joystick handle offset and a unit direction, and reports the
 * direction through DirectionChanged. DirectionControllerArea calls its pointer methods, not the
 * event system, and a release puts the handle back at the centre and reports zero.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DirectionController : MonoBehaviour
{
    public event Action<Vector2> DirectionChanged = (a) => { };
    [SerializeField]
    private RectTransform _handle;

    private RectTransform _rectTransform;
    private float _rectRadius;
    private float _rectDeadZoneRadius;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        // With a width of 200, the handle can travel 100 units from the centre and the dead zone
        // is 25.
        _rectRadius = _rectTransform.rect.width / 2;
        _rectDeadZoneRadius = _rectTransform.rect.width / 8;
    }

    public void OnDrag(PointerEventData eventData)
    {
        UpdateHandlePosition(eventData);
        DirectionChanged.Invoke(GetDirectionVector(eventData));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        UpdateHandlePosition(eventData);
        DirectionChanged.Invoke(GetDirectionVector(eventData));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        UpdateHandlePosition(null);
        DirectionChanged.Invoke(Vector2.zero);
    }

    private void UpdateHandlePosition(PointerEventData eventData)
    {
        Vector2 localVector = Vector2.zero;
        if (eventData != null)
        {
            localVector = GetLocalPosition(eventData.position);
        }
        float ratio = localVector.magnitude / _rectRadius;

        // A point beyond the rim is scaled back onto it: (150, 0) gives a ratio of 1.5, so the
        // handle rests at (100, 0).
        if (ratio > 1.0f)
        {
            localVector /= ratio;
        }
        _handle.localPosition = localVector;
    }

    private Vector2 GetDirectionVector(PointerEventData eventData)
    {
        Vector2 localPosition = GetLocalPosition(eventData.position);
        Vector2 direction = localPosition - Vector2.zero;
        // Inside the dead zone no direction is reported. Outside it only the heading matters, so
        // (30, 40) becomes (0.6, 0.8).
        if (direction.magnitude > _rectDeadZoneRadius)
        {
            return direction.normalized;
        }

        return Vector2.zero;
    }

    private Vector2 GetLocalPosition(Vector2 screenPosition)
    {
        Vector2 localVector;
        // The null camera suits a screen-space overlay canvas, and the result is in this
        // rectangle's local space, measured from its pivot.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, screenPosition, null, out localVector);
        return localVector;
    }
}
