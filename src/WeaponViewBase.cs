/*
 * Shows a weapon at a spawn point. Init subscribes to the model's spawn, sync and death events,
 * then instantiates the prefab for the weapon type under an animation anchor. Spawn and sync place
 * a tiered effect; death returns it to the pool and destroys this object, and OnDestroy then
 * unsubscribes.
 */
using UnityEngine;

public class WeaponViewBase : MonoBehaviour {
	/// <summary>
	/// Effect names for three tiers, chosen by GetEffectName and used both to place effects and to
	/// return them to the pool.
	/// </summary>
	const string FXWeaponLow = "fx_weapon_low_spawn";
	const string FXWeaponMedium = "fx_weapon_medium_spawn";
	const string FXWeaponHigh = "fx_weapon_high_spawn";

	[SerializeField] GameObject _weaponRawBarModel;
	[SerializeField] GameObject _weaponScoldedBarModel;
	[SerializeField] GameObject _weaponHomeAxeModel;
	[SerializeField] GameObject _weaponWarriorAxeModel;
	[SerializeField] GameObject _weaponMassiveAxeModel;
	[SerializeField] GameObject _weaponStoneHammerModel;
	[SerializeField] GameObject _weaponHandSwordModel;
	[SerializeField] GameObject _weaponCrushingSwordModel;
	[SerializeField] GameObject _weaponPainAxeModel;
	[SerializeField] GameObject _weaponDarkSwordModel;
	[SerializeField] GameObject _weaponGoldSwordModel;
	[SerializeField] GameObject _weaponHugeBobModel;
	[SerializeField] GameObject _weaponStoneSwordModel;

	[SerializeField] Transform _animationAnchor;

	/// <summary>
	/// Set once in Init; OnDestroy dereferences it to unsubscribe, so Init must have run first.
	/// </summary>
	WeaponModelBase _weaponModel;

	GameObject _modelInstance;
	FXWrapper _fxInstance;

	public void Init(WeaponModelBase weaponModel) {
		_weaponModel = weaponModel;
		_weaponModel.SubscribeProperty.SubscribeToEvent<WeaponType>(WeaponModelBase.EventSpawn, OnWeaponSpawnPublished);
		// Sync is routed to the same handler as spawn, so a sync also places a spawn effect.
		_weaponModel.SubscribeProperty.SubscribeToEvent<WeaponType>(WeaponModelBase.EventSync, OnWeaponSpawnPublished);
		_weaponModel.SubscribeProperty.SubscribeToEvent<WeaponType>(WeaponModelBase.EventDeath, OnWeaponDeathPublished);
		InitFromModel(_weaponModel);
	}

	void InitFromModel(WeaponModelBase weaponModel) {
		UpdateModelVisual(weaponModel);
	}

	/// <summary>
	/// Each weapon type maps to one serialized prefab field; the clone is then fitted to the
	/// anchor.
	/// </summary>
	void UpdateModelVisual(WeaponModelBase model) {
		switch (model.WeaponInfo.Type) {
			case WeaponType.RawBar:
				_modelInstance = Instantiate(_weaponRawBarModel);
				break;

			case WeaponType.ScoldedBar:
				_modelInstance = Instantiate(_weaponScoldedBarModel);
				break;

			case WeaponType.HomeAxe:
				_modelInstance = Instantiate(_weaponHomeAxeModel);
				break;

			case WeaponType.WarriorAxe:
				_modelInstance = Instantiate(_weaponWarriorAxeModel);
				break;

			case WeaponType.MassiveAxe:
				_modelInstance = Instantiate(_weaponMassiveAxeModel);
				break;

			case WeaponType.StoneHammer:
				_modelInstance = Instantiate(_weaponStoneHammerModel);
				break;

			case WeaponType.HandSword:
				_modelInstance = Instantiate(_weaponHandSwordModel);
				break;

			case WeaponType.CrushingSword:
				_modelInstance = Instantiate(_weaponCrushingSwordModel);
				break;

			case WeaponType.PainAxe:
				_modelInstance = Instantiate(_weaponPainAxeModel);
				break;

			case WeaponType.DarkSword:
				_modelInstance = Instantiate(_weaponDarkSwordModel);
				break;

			case WeaponType.GoldSword:
				_modelInstance = Instantiate(_weaponGoldSwordModel);
				break;

			case WeaponType.HugeBob:
				_modelInstance = Instantiate(_weaponHugeBobModel);
				break;

			case WeaponType.StoneSword:
				_modelInstance = Instantiate(_weaponStoneSwordModel);
				break;
		}

		// SetParent keeps the world position by default, so the local transform is reset
		// afterwards to put the clone exactly on the anchor with no rotation and unit scale.
		_modelInstance.transform.SetParent(_animationAnchor);
		_modelInstance.transform.localPosition = Vector3.zero;
		_modelInstance.transform.localRotation = Quaternion.identity;
		_modelInstance.transform.localScale = Vector3.one;
	}

	void OnWeaponSpawnPublished(WeaponType weaponType) {
		string effectName = GetEffectName(weaponType);
		// The returned instance is kept so the death handler can return it to the pool.
		_fxInstance = FXHelper.PlaceFXUnder(transform.position, effectName);
	}

	string GetEffectName(WeaponType weaponType) {
		// For example, StoneHammer gives the low tier, HugeBob medium and GoldSword high; any type
		// not listed falls back to low.
		switch (weaponType) {
			case WeaponType.RawBar:
			case WeaponType.ScoldedBar:
			case WeaponType.HomeAxe:
			case WeaponType.StoneHammer:
				return FXWeaponLow;

			case WeaponType.WarriorAxe:
			case WeaponType.HandSword:
			case WeaponType.PainAxe:
			case WeaponType.HugeBob:
				return FXWeaponMedium;

			case WeaponType.MassiveAxe:
			case WeaponType.CrushingSword:
			case WeaponType.DarkSword:
			case WeaponType.GoldSword:
			case WeaponType.StoneSword:
				return FXWeaponHigh;

			default:
				return FXWeaponLow;
		}
	}

	void OnWeaponDeathPublished(WeaponType weaponType) {
		string effectName = GetEffectName(weaponType);
		// The effect name is recomputed from the same weapon type, so it matches the name the
		// instance was placed with.
		FXPoolCollector.Instance.ReturnFXInstance(_fxInstance, effectName);
		// Destroying this object triggers OnDestroy, which removes the three subscriptions.
		Destroy(gameObject);
	}

	void OnDestroy() {
		_weaponModel.SubscribeProperty.UnsubscribeFromEvent<WeaponType>(WeaponModelBase.EventSpawn, OnWeaponSpawnPublished);
		_weaponModel.SubscribeProperty.UnsubscribeFromEvent<WeaponType>(WeaponModelBase.EventSync, OnWeaponSpawnPublished);
		_weaponModel.SubscribeProperty.UnsubscribeFromEvent<WeaponType>(WeaponModelBase.EventDeath, OnWeaponDeathPublished);
	}
}
