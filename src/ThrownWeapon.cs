/*
 * Drives a thrown weapon. Init places the object ahead of the thrower, attaches the model and
 * applies one velocity kick. Update spins the model, and a trigger hit may report damage before
 * the object is destroyed.
 */
using UnityEngine;

public class ThrownWeapon : MonoBehaviour {
	[SerializeField] Rigidbody _rigidBody;
	[SerializeField] Transform _modelAnchor;

	ThrownWeaponData _data;
	bool _isOriginal;

	float _forcePower = 10f;
	float _forceUp = 0.9f;
	float _torqueSpeed = 720f;

	float _forwardFromPlayer = 0.8f;
	float _upFromGround = 0.8f;

	public void Init(ThrownWeaponData data, GameObject weaponModel, bool isOriginal) {
		_isOriginal = isOriginal;
		_data = data;

		// With position (0,0,0) and direction (0,0,1), the start is (0, 0.8, 0.8); a longer
		// direction pushes the start further forward.
		transform.position = _data.Position + Vector3.up * _upFromGround + _data.Direction * _forwardFromPlayer;

		weaponModel.transform.SetParent(_modelAnchor);
		weaponModel.transform.localPosition = new Vector3(0f, -0.6f, 0f);
		weaponModel.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
		weaponModel.transform.localScale = Vector3.one * 0.8f;

		transform.rotation = Quaternion.LookRotation(_data.Direction, Vector3.up);
		// The direction's y is replaced by 0.9 before normalising: (0,0,1) becomes (0,0.9,1),
		// about (0,0.67,0.74) once normalised, and about (0,6.7,7.4) after multiplying by 10.
		// VelocityChange ignores mass.
		Vector3 impulse = new Vector3(_data.Direction.x, _forceUp, _data.Direction.z).normalized * _forcePower;
		_rigidBody.AddForce(impulse, ForceMode.VelocityChange);
	}

	void Update() {
		UpdateRotation();
	}

	void UpdateRotation() {
		// 720 degrees per second about the anchor's local x axis, which is two turns a second.
		_modelAnchor.Rotate(Vector3.right * Time.deltaTime * _torqueSpeed);
	}

	void OnTriggerEnter(Collider other) {
		UnitModelBase enemy = other.gameObject.GetComponent<UnitModelBase>();
		bool touchedWeapon = other.gameObject.GetComponent<WeaponModelBase>() != null;

		// Weapon models are passed through; any other collider, unit or not, ends the flight
		// below.
		if (touchedWeapon) {
			return;
		}

		if (enemy != null) {
			bool isSelfPlayer = enemy.UserId == _data.ActorId;
			if (isSelfPlayer) {
				return;
			}
			// Non-original copies never send damage, but they are destroyed on a hit just like the
			// original.
			if (_isOriginal) {
				ApplyDamage(enemy);
			}
		}

		Destroy(gameObject);
	}

	void ApplyDamage(UnitModelBase enemy) {
		Battle_ChangePlayerHPCommand command = new Battle_ChangePlayerHPCommand(_data.ActorId, enemy.UserId, _data.WeaponInfo.Damage);
		EntryPoint.Instance.NetworkFacade.SendCommand(command);
	}
}

public class ThrownWeaponData {
	public int ActorId { get; private set; }
	public WeaponInfo WeaponInfo { get; private set; }
	public Vector3 Direction { get; private set; }
	public Vector3 Position { get; private set; }

	public ThrownWeaponData(Vector3 position, Vector3 direction, WeaponInfo weaponInfo, int actorId) {
		Position = position;
		Direction = direction;
		WeaponInfo = weaponInfo;
		ActorId = actorId;
	}
}
