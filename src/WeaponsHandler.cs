/*
 * Keeps one weapon object per weapon point of the battle zone, keyed by point id. Init subscribes
 * three handlers. A list update syncs weapons at every point the zone reports as in place, a
 * respawn spawns one at its point, and a delete kills that weapon and forgets it. AddWeapon builds
 * the object from the prefab and wires its view, sound and trigger components before the sync or
 * spawn call. OnDestroy destroys what remains and unsubscribes once Init has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponsHandler : MonoBehaviour
{
    // Fields
    [SerializeField] private WeaponModelBase _weaponPrefab;
    private readonly Dictionary<int, WeaponModelBase> _battleWeapons = new Dictionary<int, WeaponModelBase>();
    private BattleZone _battleZone;
    private bool _inited;

    // Methods
    public void Init(BattleZone battleZone)
    {
        _battleZone = battleZone;
        EventController.Instance.GetEvent<Battle_WeaponsListUpdatedEvent>().Subscribe(OnWeaponsListReceived);
        EventController.Instance.GetEvent<Battle_WeaponDeleteEvent>().Subscribe(OnWeaponDeleteReceived);
        EventController.Instance.GetEvent<Battle_WeaponRespawnEvent>().Subscribe(OnWeaponRespawnReceived);
        _inited = true;
    }

    private void OnWeaponRespawnReceived(Battle_WeaponRespawnEvent data)
    {
        var weaponPoint = _battleZone.GetWeaponPointById(data.WeaponPointId);
        AddWeapon(weaponPoint, false);
    }

    private void OnWeaponDeleteReceived(Battle_WeaponDeleteEvent data)
    {
        RemoveWeapon(data.WeaponPointId);
    }

    private void OnWeaponsListReceived(Battle_WeaponsListUpdatedEvent data)
    {
        // The zone turns the ids of weapons not in place into the points whose weapons are in
        // place. Those points get HandleSync rather than HandleSpawn.
        var battleWeaponPoints = _battleZone.GetWeaponsInPlace(data.WeaponsNotInPlace);
        foreach (var weaponPoint in battleWeaponPoints)
            AddWeapon(weaponPoint, true);
    }

    private void AddWeapon(WeaponPoint weaponPoint, bool isSync)
    {
        // A point whose weapon is still in place keeps it; no second one is created there.
        if (_battleWeapons.ContainsKey(weaponPoint.Id)) return;
        var modelInstance = Instantiate(_weaponPrefab);
        var viewInstance = modelInstance.GetComponent<WeaponViewBase>();
        var viewSoundInstance = modelInstance.GetComponent<WeaponViewSound>();
        var triggerInstance = modelInstance.GetComponent<WeaponTrigger>();
        // The weapon starts at its point's transform and keeps a reference to that point.
        modelInstance.Init(weaponPoint, weaponPoint.transform.position, weaponPoint.transform.rotation);
        viewInstance.Init(modelInstance);
        viewSoundInstance.Init(EntryPoint.Instance.SoundManager, modelInstance);
        triggerInstance.Init(modelInstance);
        // Keyed by point id, which is what delete events name, so a point holds at most one weapon
        // object here.
        _battleWeapons.Add(weaponPoint.Id, modelInstance);

        if (isSync)
            modelInstance.HandleSync();
        else
            modelInstance.HandleSpawn();
    }

    private void RemoveWeapon(int weaponPointId)
    {
        // Deleting at a point with no weapon does nothing.
        if (!GetWeapon(weaponPointId, out var weaponModel)) return;
        weaponModel.HandleDeath();
        _battleWeapons.Remove(weaponPointId);
    }

    private bool GetWeapon(int weaponPointId, out WeaponModelBase weaponModel)
    {
        return _battleWeapons.TryGetValue(weaponPointId, out weaponModel);
    }

    private void OnDestroy()
    {
        if (!_inited) return;
        foreach (var battleWeapon in _battleWeapons.Values)
            if (battleWeapon != null) Destroy(battleWeapon.gameObject);
        _battleWeapons.Clear();
        EventController.Instance.GetEvent<Battle_WeaponsListUpdatedEvent>().Unsubscribe(OnWeaponsListReceived);
        EventController.Instance.GetEvent<Battle_WeaponDeleteEvent>().Unsubscribe(OnWeaponDeleteReceived);
        EventController.Instance.GetEvent<Battle_WeaponRespawnEvent>().Unsubscribe(OnWeaponRespawnReceived);
    }
}
