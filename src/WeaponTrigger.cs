/*
 * Lets the local player pick up a weapon. When the local user's unit enters the trigger, this
 * becomes that unit's interaction target, and leaving drops it. Interact sends a take command for
 * this weapon's point.
 */
using UnityEngine;

public class WeaponTrigger : MonoBehaviour, IInteractable {
	WeaponModelBase _weapon;

	NetworkFacade _connection;
	UnitModelBase _unitModel;
	int _userId;

	/// <summary>
	/// Must be called before any collision; until then _userId is 0 and _connection is unset.
	/// </summary>
	public void Init(WeaponModelBase weapon) {
		_weapon = weapon;
		_userId = EntryPoint.Instance.UserModel.Id;
		_connection = EntryPoint.Instance.NetworkFacade;
	}

	public void Interact() {
		SendWeaponTakeCommand();
	}


	void OnTriggerEnter(Collider other) {
		UnitModelBase unitModel;
		if (IsOriginalPlayer(other, out unitModel)) {
			_unitModel = unitModel;
			_unitModel.SetInteractionTarget(this);
		}
	}

	bool IsOriginalPlayer(Collider other, out UnitModelBase unitModel) {
		unitModel = other.GetComponent<UnitModelBase>();
		// Only the unit whose UserId equals the local user id counts; other players' units are
		// ignored.
		if (unitModel != null && unitModel.UserId == _userId) {
			return true;
		}
		return false;
	}

	void OnTriggerExit(Collider other) {
		UnitModelBase unitModel;
		if (IsOriginalPlayer(other, out unitModel)) {
			unitModel.DropInteractionTarger();
		}
	}

	void SendWeaponTakeCommand() {
		Battle_WeaponTakeCommand command = new Battle_WeaponTakeCommand(_userId, _weapon.WeaponPointId);
		_connection.SendCommand(command);
	}
}
