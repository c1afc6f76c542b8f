/*
 * Builds and animates the visible body of one unit from its model. Init subscribes to the model's
 * weapon property and action events plus the global player-dead event, then spawns the avatar and
 * weapon objects under this transform. Each handler forwards to the character controller, places
 * effects or pointers, or spawns thrown weapons. On death the view waits for the animation and
 * then destroys itself, and OnDestroy removes every subscription and the avatar.
 */
using UnityEngine;

public class UnitViewBase : MonoBehaviour
{
    private const string FXNamePlayerSpawn = "fx_player_spawn";

    [SerializeField]
    private UnityEngine.GameObject _monsterKeyPointer;

    /// <summary>
    /// Indexed by the integer value of WeaponType, so the array order must match that enum.
    /// </summary>
    [SerializeField]
    private GameObject[] _weapons;

    [SerializeField]
    private ThrownWeapon _thrownWeaponPrefab;

    private UnitModelBase _unitModel;
    private UnitModelController _characterInstance;
    private GameObject _monsterKeyPointerInstance;

    private UnitFatnessController _fatnessController;

    private float _deathAnimationTime = 2f;
    private float _spawnEffectTime = 2f;

    public void Init(UnitModelBase unitModel)
    {
        _unitModel = unitModel;

        _unitModel.SubscribeProperty.SubscribeToProperty<WeaponInfo>("weapon", OnUnitWeaponChanged);
        _unitModel.SubscribeProperty.SubscribeToEvent<BattleEffectData>("effectAttack", OnUnitEffectAttackPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<BattleEffectData>("effectEmotion", OnUnitEffectEmotionPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("spawn", OnUnitSpawnPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("death", OnUnitDeathPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("move", OnUnitMoveBeginPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("stop", OnUnitMoveEndPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("monsterKey", OnMonsterKeyPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<ThrownWeaponData>("weaponThrow", OnWeaponThrowPublished);

        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe( OnPlayerDeadReceived );

        // Visuals are built right away from the model's current state; later changes arrive
        // through the subscriptions above.
        InitFromModel(_unitModel);
    }

    private void OnWeaponThrowPublished(ThrownWeaponData extraData)
    {
        // A fresh weapon object is made from the same table as the held weapon. ThrownWeapon
        // receives both objects and whether the thrower is the local unit.
        var weaponThrown = Instantiate(_thrownWeaponPrefab);
        var weaponInstance = Instantiate(_weapons[(int)extraData.WeaponInfo.Type]);

        var isOriginal = _unitModel.IsOriginal();

        weaponThrown.Init(extraData, weaponInstance, isOriginal);
    }

    private void OnPlayerDeadReceived(Battle_PlayerDeadEvent eventInfo)
    {
        // Fattens this unit only when its user id is the event's ActorId.
        if (_unitModel.UserId == eventInfo.ActorId)
        {
            _fatnessController.IncreaseFatness();
        }
    }

    private void OnMonsterKeyPublished(bool extraData)
    {
        // The pointer is attached at the unit's origin with its local transform reset, so it
        // follows the unit. The handle is kept so the death handler can remove it.
        _monsterKeyPointerInstance = Instantiate(_monsterKeyPointer);

        _monsterKeyPointerInstance.transform.SetParent(transform);
        _monsterKeyPointerInstance.transform.localPosition = Vector3.zero;
        _monsterKeyPointerInstance.transform.localRotation = Quaternion.identity;
        _monsterKeyPointerInstance.transform.localScale = Vector3.one;
    }

    private void OnUnitMoveEndPublished(bool extraData)
    {
        _characterInstance.Stop();
    }

    private void OnUnitMoveBeginPublished(bool extraData)
    {
        _characterInstance.Move();
    }

    private void OnUnitWeaponChanged(WeaponInfo oldWeapon, WeaponInfo newWeapon)
    {
        UpdateWeaponVisual(newWeapon.Type);
    }

    private void UpdateModelVisual(UnitModelBase model)
    {
        // The avatar prefab comes from the item info for the model's ModelId. Its
        // UnitFatnessController is required, because it is reset here and used on later dead
        // events.
        var itemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(model.ModelId);
        var characterReference = itemInfo.avatarModel;

        _characterInstance = Instantiate(characterReference);

        _characterInstance.transform.SetParent(transform);
        _characterInstance.transform.localPosition = Vector3.zero;
        _characterInstance.transform.localRotation = Quaternion.identity;
        _characterInstance.transform.localScale = Vector3.one;

        _fatnessController = _characterInstance.GetComponent<UnitFatnessController>();
        _fatnessController.ResetFatness();
    }

    private void UpdateWeaponVisual(WeaponType weapon)
    {
        // Each change creates a new weapon object and hands it to the character. The enum value is
        // the index, so a type with value 2 uses _weapons[2].
        GameObject weaponInstance = Instantiate(_weapons[(int)weapon]);
        _characterInstance.SetWeapon(weaponInstance);
    }

    private void InitFromModel(UnitModelBase unitModel)
    {
        UpdateModelVisual(unitModel);
        UpdateWeaponVisual(unitModel.Weapon.Type);
    }

    #region Subscription

    private void OnUnitSpawnPublished(bool extraData)
    {
        FXHelper.PlayFX(FXNamePlayerSpawn, transform.position, _spawnEffectTime);
    }

    private void OnUnitDeathPublished(bool extraData)
    {
        _characterInstance.Death();

        if (_monsterKeyPointerInstance != null)
        {
            Destroy(_monsterKeyPointerInstance.gameObject);
        }

        // The view stays alive for two seconds so the death animation can play; Invoke then calls
        // DestroyView by name.
        Invoke(nameof(DestroyView), _deathAnimationTime);
    }

    private void OnUnitEffectAttackPublished(BattleEffectData effect)
    {
        _characterInstance.Attack();
    }

    private void OnUnitEffectEmotionPublished(BattleEffectData effect)
    {
        _characterInstance.Emotion(effect.EffectCustomData);
    }

    #endregion

    private void DestroyView()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Each line mirrors one subscription in Init, with the same key and type.
        _unitModel.SubscribeProperty.UnsubscribeFromProperty<WeaponInfo>("weapon", OnUnitWeaponChanged);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<BattleEffectData>("effectAttack", OnUnitEffectAttackPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<BattleEffectData>("effectEmotion", OnUnitEffectEmotionPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("spawn", OnUnitSpawnPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("death", OnUnitDeathPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("move", OnUnitMoveBeginPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("stop", OnUnitMoveEndPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("monsterKey", OnMonsterKeyPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<ThrownWeaponData>("weaponThrow", OnWeaponThrowPublished);

        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDeadReceived);

        // The check covers a view destroyed before UpdateModelVisual created the avatar.
        if (_characterInstance != null)
        {
            Destroy(_characterInstance.gameObject);
            _fatnessController = null;
        }
    }
}
