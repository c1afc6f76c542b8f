/*
 * Shows and hides the on-screen action buttons by moving their RectTransforms between the origin
 * and a far-off position, in response to battle events about the local user. Init subscribes four
 * handlers and sets the starting layout, and DeInit removes the same four. Each handler ignores
 * events for other actors by comparing the event's id with the local user's id.
 */
using UnityEngine;

public class ActionControllerArea : MonoBehaviour
{
    [SerializeField]
    private RectTransform _interactionControllerTransform;
    [SerializeField]
    private RectTransform _throwControllerTransform;
    [SerializeField]
    private RectTransform _emotionControllerTransform;
    [SerializeField]
    private RectTransform _jumpControllerTransform;

    private Vector2 _zeroVector = new Vector2(0, 0);
    /// <summary>
    /// An anchored position far outside the screen; hiding a button this way leaves its GameObject
    /// active.
    /// </summary>
    private Vector2 _offVector = new Vector2(10000, 10000);

    public void Init()
    {
        EventController.Instance.GetEvent<InteractionTargetSetEvent>().Subscribe(OnInteractionTargetSet);
        EventController.Instance.GetEvent<WeaponEquippedEvent>().Subscribe(OnWeaponEquipped);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDead);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Subscribe(OnPlayerRespawn);

        // At start only emotion and jump are visible, while interaction and throw wait for their
        // own events.
        _emotionControllerTransform.anchoredPosition = _zeroVector;
        _jumpControllerTransform.anchoredPosition = _zeroVector;

        _interactionControllerTransform.anchoredPosition = _offVector;
        _throwControllerTransform.anchoredPosition = _offVector;
    }

    private void OnPlayerRespawn(Battle_PlayerRespawnEvent data)
    {
        if (data.Player.ActorId == EntryPoint.Instance.UserModel.Id)
        {
            // Respawn restores only emotion and jump; throw and interaction stay hidden until a
            // weapon or interaction target event shows them again.
            _emotionControllerTransform.anchoredPosition = _zeroVector;
            _jumpControllerTransform.anchoredPosition = _zeroVector;
        }
    }

    private void OnPlayerDead(Battle_PlayerDeadEvent data)
    {
        if (data.TargetId == EntryPoint.Instance.UserModel.Id)
        {
            _throwControllerTransform.anchoredPosition = _offVector;
            _emotionControllerTransform.anchoredPosition = _offVector;
            _jumpControllerTransform.anchoredPosition = _offVector;
            _interactionControllerTransform.anchoredPosition = _offVector;
        }
    }

    private void OnInteractionTargetSet(InteractionTargetSetEvent data)
    {
        if (data.ActorId == EntryPoint.Instance.UserModel.Id)
        {
            // A null interactable, as published when a unit drops its target or dies, hides the
            // button.
            _interactionControllerTransform.anchoredPosition = data.Interactable != null ? _zeroVector : _offVector;
        }
    }

    private void OnWeaponEquipped(WeaponEquippedEvent data)
    {
        if (data.ActorId == EntryPoint.Instance.UserModel.Id)
        {
            // Any weapon type other than NonCombat shows the throw button.
            _throwControllerTransform.anchoredPosition = data.Weapon.Type == WeaponType.NonCombat ? _offVector : _zeroVector;
        }
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<InteractionTargetSetEvent>().Unsubscribe(OnInteractionTargetSet);
        EventController.Instance.GetEvent<WeaponEquippedEvent>().Unsubscribe(OnWeaponEquipped);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDead);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Unsubscribe(OnPlayerRespawn);
    }
}
