/*
 * Plays a weapon spawn sound on a channel derived from the weapon's spawn point id, subscribing in
 * Init and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class WeaponViewSound : MonoBehaviour {
	public const string WeaponChannelName = "weapon";

	public const string SpawnClipName = "spawn";

	ISoundManager _soundManager;

	WeaponModelBase _weaponModel;

	public void Init(ISoundManager soundManager, WeaponModelBase weaponModel) {
		_soundManager = soundManager;
		_weaponModel = weaponModel;
		// SpawnClipName equals WeaponModelBase.EventSpawn ("spawn"), so HandleSpawn fires this
		// handler; sync is not subscribed, so a sync plays no sound.
		_weaponModel.SubscribeProperty.SubscribeToEvent<WeaponType>(SpawnClipName, OnWeaponSpawnPublished);
		_weaponModel.SubscribeProperty.SubscribeToEvent<WeaponType>(WeaponModelBase.EventDeath, OnWeaponDeathPublished);
	}

	void OnWeaponDeathPublished(WeaponType weaponType) {
	}

	void OnWeaponSpawnPublished(WeaponType weaponType) {
		string channelName = SoundModifier.GetModifiedChannelName(WeaponChannelName, _weaponModel.WeaponPointId);
		// The channel name is modified with the point id and the clip name with 1, and the result
		// is prefixed with "weapon_".
		string clipName = SoundModifier.GetModifiedClipName(SpawnClipName, 1);
		_soundManager.PlaySound(channelName, "weapon_" + clipName, false);
	}

	void OnDestroy() {
		_weaponModel.SubscribeProperty.UnsubscribeFromEvent<WeaponType>(SpawnClipName, OnWeaponSpawnPublished);
		_weaponModel.SubscribeProperty.UnsubscribeFromEvent<WeaponType>(WeaponModelBase.EventDeath, OnWeaponDeathPublished);
	}
}
