/*
 * Keeps the monster key object of a battle in step with battle events. Init stores the zone and
 * subscribes three handlers. Mode start spawns a key above a zone key point, a key loss spawns one
 * above the reported position, and the count-down event kills the current one. CreateMonsterKey
 * builds the key from the prefab and wires its view, sound and trigger components to the model
 * before spawning it. OnDestroy removes a live key and unsubscribes, but only once Init has run.
 */
using UnityEngine;

public class MonsterHandler : MonoBehaviour
{
    // Fields
    [SerializeField] private MonsterKeyModelBase _monsterKeyPrefab;
    private MonsterKeyModelBase _monsterKeyModel;
    private BattleZone _battleZone;
    private bool _inited;

    public const float PlayersDroppingHeight = 3f;
    public const float KeyDroppingHeight = 1f;

    // Methods
    public void Init(BattleZone battleZone)
    {
        _battleZone = battleZone;
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Subscribe(OnMonsterModeStartReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyLoseEvent>().Subscribe(OnMonsterKeyLoseReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Subscribe(OnMonsterKeyCountDownReceived);
        _inited = true;
    }

    private void OnMonsterModeStartReceived(Battle_MonsterModeStartEvent data)
    {
        var keyPoint = _battleZone.GetMonsterKeyPointById(data.MonsterKeySpawnPointId);
        // The key appears KeyDroppingHeight above the point, so a point at y 0 gives a key at y 1.
        CreateMonsterKey(keyPoint.transform.position + Vector3.up * KeyDroppingHeight, Quaternion.identity);
    }

    private void OnMonsterKeyLoseReceived(Battle_MonsterKeyLoseEvent data)
    {
        CreateMonsterKey(data.Position + Vector3.up * KeyDroppingHeight, Quaternion.identity);
    }

    private void OnMonsterKeyCountDownReceived(Battle_MonsterKeyCountDownEvent data)
    {
        DestroyMonsterKey();
    }

    private void CreateMonsterKey(Vector3 position, Quaternion rotation)
    {
        var modelInstance = Instantiate(_monsterKeyPrefab);
        var viewInstance = modelInstance.GetComponent<MonsterKeyViewBase>();
        var viewSoundInstance = modelInstance.GetComponent<MonsterKeyViewSound>();
        var triggerInstance = modelInstance.GetComponent<MonsterKeyTrigger>();
        modelInstance.Init(position, rotation);
        viewInstance.Init(modelInstance);
        viewSoundInstance.Init(EntryPoint.Instance.SoundManager, modelInstance);
        triggerInstance.Init();
        // Only the newest key is tracked; another creation overwrites this reference and leaves
        // the earlier object alone.
        _monsterKeyModel = modelInstance;
        _monsterKeyModel.HandleSpawn();
    }

    private void DestroyMonsterKey()
    {
        // Assumes a key exists. If none was created since the last count-down, the field is null
        // here.
        _monsterKeyModel.HandleDeath();
        _monsterKeyModel = null;
    }

    private void OnDestroy()
    {
        // Without Init nothing was subscribed, so there is nothing to undo.
        if (!_inited) return;
        if (_monsterKeyModel != null) Destroy(_monsterKeyModel.gameObject);
        _monsterKeyModel = null;
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Unsubscribe(OnMonsterModeStartReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyLoseEvent>().Unsubscribe(OnMonsterKeyLoseReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Unsubscribe(OnMonsterKeyCountDownReceived);
    }
}
