/*
 * Makes a joystick appear where the player presses inside a larger area. PointerRegistrator events
 * arrive here, the joystick is moved to the press point and shown, and each event is passed on to
 * DirectionController. On release the joystick is parked off-screen and a static placeholder image
 * takes its place.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DirectionControllerArea : MonoBehaviour
{
    [SerializeField]
    private PointerRegistrator _pointerRegistrator;
    [SerializeField]
    private DirectionController _directionController;
    [SerializeField]
    private RectTransform _directionControllerTransform;
    [SerializeField]
    private RectTransform _illusionTransform;

    /// <summary>
    /// Vector2 values are stored as Vector3 with z set to zero, then converted back when assigned
    /// to anchoredPosition.
    /// </summary>
    private Vector3 _offVector = new Vector2(-10000, -10000);
    private Vector3 _onVector = new Vector2(0, 0);

    public void Init()
    {
        _pointerRegistrator.PointerDown += OnPointerDown;
        _pointerRegistrator.PointerUp += OnPointerUp;
        _pointerRegistrator.Drag += OnDrag;
        HideController();
    }

    private void HideController()
    {
        _illusionTransform.anchoredPosition = _onVector;
        _directionControllerTransform.anchoredPosition = _offVector;
    }

    private void ShowController(Vector2 screenPosition)
    {
        _illusionTransform.anchoredPosition = _offVector;
        // Assigns the screen point to the world position, which puts the joystick under the
        // pointer on a screen-space overlay canvas.
        _directionControllerTransform.position = screenPosition;
    }

    private void OnPointerDown(PointerEventData data)
    {
        ShowController(data.position);
        _directionController.OnPointerDown(data);
    }

    private void OnPointerUp(PointerEventData data)
    {
        HideController();
        _directionController.OnPointerUp(data);
    }

    private void OnDrag(PointerEventData data)
    {
        _directionController.OnDrag(data);
    }

    public void DeInit()
    {
        _pointerRegistrator.PointerDown -= OnPointerDown;
        _pointerRegistrator.PointerUp -= OnPointerUp;
        _pointerRegistrator.Drag -= OnDrag;
    }
}
