/*
 * Lets the local player pick up a monster key. When that player's unit enters the trigger, the
 * trigger becomes the unit's interaction target, and leaving clears it. Interact sends a take
 * command over the network. Init must run first so the user id and connection are set.
 */
using UnityEngine;

public class MonsterKeyTrigger : MonoBehaviour, IInteractable
{
    private NetworkFacade _connection;
    private UnitModelBase _unitModel;
    private int _userId;

    public void Init()
    {
        _userId = EntryPoint.Instance.UserModel.Id;
        _connection = EntryPoint.Instance.NetworkFacade;
    }

    public void Interact()
    {
        SendMonsterKeyTakeCommand();
    }

    private void OnTriggerEnter(Collider other)
    {
        UnitModelBase unitModel;
        if (IsOriginalPlayer(other, out unitModel))
        {
            _unitModel = unitModel;
            _unitModel.SetInteractionTarget(this);
        }
    }

    /// <summary>
    /// Only a unit whose UserId matches the local user's id counts; colliders without a
    /// UnitModelBase are ignored.
    /// </summary>
    private bool IsOriginalPlayer(Collider other, out UnitModelBase unitModel)
    {
        unitModel = other.GetComponent<UnitModelBase>();
        if (unitModel != null && unitModel.UserId == _userId)
        {
            return true;
        }

        return false;
    }

    private void OnTriggerExit(Collider other)
    {
        UnitModelBase unitModel;
        if (IsOriginalPlayer(other, out unitModel))
        {
            unitModel.DropInteractionTarger();
        }
    }

    private void SendMonsterKeyTakeCommand()
    {
        Battle_MonsterKeyTakeCommand command = new Battle_MonsterKeyTakeCommand(_userId);
        _connection.SendCommand(command);
    }
}
