/*
 * Holds shared state and behaviour for a battle unit. Init copies the player's data, and the
 * Handle methods apply reported changes. Property setters and PublishEvent report through
 * SubscribeProperty under the name constants below, while interaction target and weapon changes
 * also go out as global events that ActionControllerArea reads. Update enables the unit's collider
 * once no other unit overlaps it, and samples horizontal speed to publish move start and stop.
 */
using UnityEngine;

public abstract class UnitModelBase : MonoBehaviour
{
    [SerializeField]
    private CapsuleCollider _collider;

    /// <summary>
    /// Radius searched for other units before this unit's collider is enabled.
    /// </summary>
    private float _activateColliderDistance = 1.6f;

    public const string PropertyHealth = "health";
    public const string PropertyWeapon = "weapon";
    public const string EventEffectAttack = "effectAttack";
    public const string EventEffectEmotion = "effectEmotion";
    public const string EventEffectJump = "effectJump";
    public const string EventMonsterKey = "monsterKey";
    public const string EventWeaponThrow = "weaponThrow";
    public const string EventSpawn = "spawn";
    public const string EventDeath = "death";
    public const string EventMoveBegin = "move";
    public const string EventMoveEnd = "stop";

    public int UserId { get; private set; }
    public string Nick { get; private set; }
    public string ModelId { get; private set; }
    public float ModelColor { get; private set; }
    public CreatureType CreatureType
    {
        get
        {
            // Looked up again from the item info on every read.
            ItemInfo info = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(ModelId);
            return info.creatureType;
        }
    }

    public WeaponInfo Weapon
    {
        get
        {
            return _weapon;
        }
        private set
        {
            // Set through SubscribeProperty under the PropertyWeapon name; Health below works the
            // same way with PropertyHealth.
            SubscribeProperty.SetProperty(ref _weapon, value, PropertyWeapon);
        }
    }

    public float Health
    {
        get
        {
            return _health;
        }
        private set
        {
            SubscribeProperty.SetProperty(ref _health, value, PropertyHealth);
        }
    }

    public bool IsDead { get; private set; }

    private float _health;
    private WeaponInfo _weapon;

    public SubscribeProperty SubscribeProperty = new SubscribeProperty();
    protected Vector3 _position;
    protected Quaternion _rotation;
    protected IInteractable _interactionTarget;
    private Vector3 _oldPosition;
    private bool _isRunning;
    private float _speedThreshold = 1f;

    public abstract bool IsOriginal();
    public abstract void Move(Vector3 direction);
    public abstract void Rotate(Vector3 direction);
    public abstract void Attack();
    public abstract void Jump();
    public abstract void Throw();
    public abstract void Emotion();
    public abstract void MagicAttack(string itemId, Vector3 targetPosition);
    public abstract void Interact();
    public abstract void HandleLocation(Battle_PlayerLocationChangedEvent eventData);

    public virtual void Init(BattlePlayerData player, WeaponInfo weapon, Vector3 position, Quaternion rotation)
    {
        UserId = player.ActorId;
        Nick = player.Nick;
        Health = player.Health;
        ModelId = player.ModelId;
        ModelColor = player.ModelColor;
        Weapon = weapon;

        // The collider starts off, and TurnOnCollider turns it on later once no other unit is
        // within range.
        _collider.enabled = false;
        transform.position = _position = position;
        transform.rotation = _rotation = rotation;
    }

    public void SetInteractionTarget(IInteractable interactable)
    {
        _interactionTarget = interactable;
        InteractionTargetSetEvent e = new InteractionTargetSetEvent(UserId, _interactionTarget);
        EventController.Instance.GetEvent<InteractionTargetSetEvent>().Publish(e);
    }

    public void DropInteractionTarger()
    {
        _interactionTarget = null;
        InteractionTargetSetEvent e = new InteractionTargetSetEvent(UserId, _interactionTarget);
        EventController.Instance.GetEvent<InteractionTargetSetEvent>().Publish(e);
    }
    
    public virtual void HandleWeaponChange(WeaponInfo weapon)
    {
        Weapon = weapon;
        WeaponEquippedEvent e = new WeaponEquippedEvent(UserId, weapon);
        EventController.Instance.GetEvent<WeaponEquippedEvent>().Publish(e);
    }

    public virtual void HandleHPChange(float delta)
    {
        Health += delta;
    }

    public virtual void HandleThrow(Vector3 position, Vector3 direction, WeaponInfo changeWeapon)
    {
        // Publishes the weapon being thrown before HandleWeaponChange replaces it, so the thrown
        // data carries the old weapon and the unit then holds changeWeapon.
        SubscribeProperty.PublishEvent(UnitModelBase.EventWeaponThrow, new ThrownWeaponData(position, direction, Weapon, UserId));
        HandleWeaponChange(changeWeapon);
    }

    public virtual void HandlePlayerEffect(BattleEffectData effect)
    {
        // Effect types other than these three publish nothing.
        switch (effect.EffectType)
        {
            case Battle_EffectType.Attack:
                SubscribeProperty.PublishEvent(UnitModelBase.EventEffectAttack, effect);
                break;
            case Battle_EffectType.Emotion:
                SubscribeProperty.PublishEvent(UnitModelBase.EventEffectEmotion, effect);
                break;
            case Battle_EffectType.Jump:
                SubscribeProperty.PublishEvent(UnitModelBase.EventEffectJump, effect);
                break;
        }
    }

    public virtual void HandleMonsterKeyTake()
    {
        SubscribeProperty.PublishEvent(UnitModelBase.EventMonsterKey, true);
    }

    /// <summary>
    /// Has the same effect as HandleSpawn: the unit is marked alive and the spawn event is
    /// published.
    /// </summary>
    public virtual void HandleSync()
    {
        IsDead = false;
        SubscribeProperty.PublishEvent(UnitModelBase.EventSpawn, true);
    }

    public virtual void HandleSpawn()
    {
        IsDead = false;
        SubscribeProperty.PublishEvent(UnitModelBase.EventSpawn, true);
    }

    public virtual void HandleDeath()
    {
        IsDead = true;
        SubscribeProperty.PublishEvent(UnitModelBase.EventDeath, false);
        // Dropping the target publishes a null interaction target, which hides the local user's
        // interaction button.
        DropInteractionTarger();
    }

    protected virtual void Update()
    {
        TurnOnCollider();
        // Speed is sampled only on every fourth frame, while the collider check above still runs
        // each frame.
        if (Time.frameCount % 4 != 0)
        {
            return;
        }
        Vector3 speed = transform.position - _oldPosition;
        float speedXZ = Mathf.Sqrt(speed.x * speed.x + speed.z * speed.z);
        // The displacement spans the frames since the last sample but is divided by one frame's
        // time. For example, moving 1 unit per second at 60 fps gives about 0.067 / 0.0167 = 4,
        // which is above the threshold of 1.
        float speedForAnim = speedXZ / Time.deltaTime;
        if (speedForAnim > _speedThreshold && !_isRunning)
        {
            _isRunning = true;
            SubscribeProperty.PublishEvent(UnitModelBase.EventMoveBegin, true);
        }
        // A value exactly at the threshold changes neither state. Because _oldPosition starts at
        // the origin, the first sample measures from there.
        if(speedForAnim < _speedThreshold && _isRunning)
        {
            _isRunning = false;
            SubscribeProperty.PublishEvent(UnitModelBase.EventMoveEnd, true);
        }
        _oldPosition = transform.position;
    }

    private void TurnOnCollider()
    {
        if (_collider.enabled)
        {
            return;
        }

        Collider[] cols = Physics.OverlapSphere(transform.position, _activateColliderDistance);
        foreach (Collider col in cols)
        {
            // This unit's own collider is still disabled, so OverlapSphere does not return it. Any
            // collider whose object carries a UnitModelBase keeps this one off for another frame.
            UnitModelBase player = col.GetComponent<UnitModelBase>();
            if (player != null)
            {
                return;
            }
        }

        _collider.enabled = true;
    }

    protected virtual void OnDestroy()
    {
        
    }
}
