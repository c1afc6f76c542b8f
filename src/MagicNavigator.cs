/*
 * Turns a press on this UI element into a world point. It casts a ray from the actor camera
 * through the press position, up to 100 units and against the environment layer only. TargetFound
 * is raised with the hit point when the object hit has the configured tag. Init must set the
 * camera before any press arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class MagicNavigator : MonoBehaviour, IPointerDownHandler
{
    public event Action<Vector3> TargetFound = _ => { };

    [SerializeField]
    private string _targetTag;

    private Camera _actorCamera;
    private int _environmentLayerMask;

    public void Init(Camera camera)
    {
        _actorCamera = camera;
        _environmentLayerMask = LayerMask.GetMask(GameConstants.EnvironmentLayer);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        RaycastHit hit;

        Ray ray = _actorCamera.ScreenPointToRay(eventData.pressPosition);

        if (Physics.Raycast(ray, out hit, 100.0f, _environmentLayerMask))
        {
            if (hit.transform.CompareTag(_targetTag))
            {
                Vector3 targetPosition = hit.point;
                TargetFound(targetPosition);
            }
        }

    }
}
