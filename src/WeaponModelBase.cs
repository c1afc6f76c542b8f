/*
 * Holds a spawned weapon's point id and info, and publishes its weapon type on sync, spawn and
 * death through SubscribeProperty, which WeaponViewBase and WeaponViewSound subscribe to.
 */
using UnityEngine;

public class WeaponModelBase : MonoBehaviour {
	public int WeaponPointId { get; private set; }
	public WeaponInfo WeaponInfo { get; private set; }

	public SubscribeProperty SubscribeProperty = new SubscribeProperty();

	public const string EventSync = "sync";
	public const string EventSpawn = "spawn";
	public const string EventDeath = "death";

	/// <summary>
	/// Must run before any Handle method, since each of them reads WeaponInfo.Type.
	/// </summary>
	public virtual void Init(WeaponPoint weapon, Vector3 position, Quaternion rotation) {
		WeaponPointId = weapon.Id;
		WeaponInfo = weapon.WeaponInfo;
		transform.position = position;
		transform.rotation = rotation;
	}

	public virtual void HandleSync() {
		SubscribeProperty.PublishEvent<WeaponType>(EventSync, WeaponInfo.Type);
	}

	public virtual void HandleSpawn() {
		SubscribeProperty.PublishEvent<WeaponType>(EventSpawn, WeaponInfo.Type);
	}

	public virtual void HandleDeath() {
		SubscribeProperty.PublishEvent<WeaponType>(EventDeath, WeaponInfo.Type);
	}
}
