/*
 * Shows a monster key's spawn effect and removes the key's view object on death, driven by the
 * model's "spawn" and "death" events that Init subscribes to and OnDestroy unsubscribes from.
 */
using UnityEngine;

public class MonsterKeyViewBase : MonoBehaviour
{
    private const string FXNameMonsterKeySpawn = "fx_weapon_low_spawn";
    
    private MonsterKeyModelBase _monsterKeyModel;
    private GameObject _modelInstance;
    private FXWrapper _fxInstance;

    public void Init(MonsterKeyModelBase monsterModel)
    {
        _monsterKeyModel = monsterModel;

        _monsterKeyModel.SubscribeProperty.SubscribeToEvent<bool>(MonsterKeyModelBase.EventSpawn, OnMonsterKeySpawnPublished);
        _monsterKeyModel.SubscribeProperty.SubscribeToEvent<bool>(MonsterKeyModelBase.EventDeath, OnMonsterKeyDeathPublished);
    }

    private void OnMonsterKeySpawnPublished(bool extraData)
    {
        // The pooled effect handle is kept so the death handler can return it to the pool under
        // the same effect name.
        _fxInstance = FXHelper.PlaceFXUnder(transform.position, FXNameMonsterKeySpawn);
    }

    private void OnMonsterKeyDeathPublished(bool extraData)
    {
        FXPoolCollector.Instance.ReturnFXInstance(_fxInstance, FXNameMonsterKeySpawn);
        // Destroying the object triggers OnDestroy, which removes both subscriptions.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        _monsterKeyModel.SubscribeProperty.UnsubscribeFromEvent<bool>(MonsterKeyModelBase.EventSpawn, OnMonsterKeySpawnPublished);
        _monsterKeyModel.SubscribeProperty.UnsubscribeFromEvent<bool>(MonsterKeyModelBase.EventDeath, OnMonsterKeyDeathPublished);
    }
}
