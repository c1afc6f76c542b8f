/*
 * Drives the locally controlled player unit. Input sets a direction and action flags, FixedUpdate
 * moves and turns the unit with a CharacterController, and Update sends its location about ten
 * times a second and ticks three timers. Combat never changes Health here; attacks, throws, magic
 * and emotions become network commands for HP changes and effects. The weapon cooldown, emotion
 * delay and post-hit slowdown run on SimpleTimer callbacks that Init hooks up and OnDestroy
 * removes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitModelOriginal : UnitModelBase
{
    private CharacterController _characterController;

    private Vector3 _direction;

    private float _maxHealthFullfilment = 20f;

    /// <summary>
    /// After any damage the speed drops to 30 percent for half a second: 7 units per second becomes
    /// 2.1.
    /// </summary>
    private const float _slowSpeedTime = 0.5f;
    private const float _slowSpeedCoeff = 0.3f;
    private const float _normalSpeedCoeff = 1f;

    private string _emotionTriggerName = "emotion_00";

    private float _moveSpeed = 7.0f;
    private float _jumpSpeed = 10.0f;
    private float _gravitySpeed = 2.0f;
    private Vector3 _movementVector = Vector3.zero;

    private bool _beginJump;

    private float _sendLocationTimer;
    /// <summary>
    /// Maximum angle in degrees between the facing and an enemy. Vector3.Angle runs from 0 to 180,
    /// so only enemies within 60 degrees of straight behind are missed.
    /// </summary>
    private float _attackAngle = 120f;

    /// <summary>
    /// Seconds between location commands, about ten per second.
    /// </summary>
    private float _sendLocationInterval = 0.1f;

    /// <summary>
    /// False while the weapon recovers after an attack or throw; both return early until the
    /// cooling timer fires.
    /// </summary>
    private bool _hasWeaponCooled;
    private SimpleTimer _coolingTimer = new SimpleTimer();

    private SimpleTimer _emotionTimer = new SimpleTimer();
    private SimpleTimer _damageTimer = new SimpleTimer();

    private Vector3 _vectorZero = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Scales horizontal speed; HandleHPChange and CoolDamage switch it between the slow and normal
    /// factors.
    /// </summary>
    private float _speedCoeff = _normalSpeedCoeff;

    private void Awake()
    {
        _characterController = GetComponent<CharacterController>();
    }

    protected override void Update()
    {
        base.Update();

        SendLocationCommand();
        _coolingTimer.Update();
        _emotionTimer.Update();
        _damageTimer.Update();
    }

    private void FixedUpdate()
    {
        UpdatePosition();
        UpdateRotation();
    }

    private void UpdateRotation()
    {
        if (_direction != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(_direction);
        }
    }

    /// <summary>
    /// Tilts the wanted direction onto the ground surface under the unit so it follows slopes; the
    /// sphere cast reaches half the controller height down and skips triggers. The result is
    /// normalized, so the input's length does not affect speed.
    /// </summary>
    private Vector3 ProjectMovementOnGround(Vector3 desiredMove)
    {
        RaycastHit hitInfo;
        Physics.SphereCast(
                transform.position
                , _characterController.radius
                , Vector3.down
                , out hitInfo
                , _characterController.height / 2f
                , Physics.AllLayers
                , QueryTriggerInteraction.Ignore);
        return Vector3.ProjectOnPlane(desiredMove, hitInfo.normal).normalized;
    }

    private void UpdatePosition()
    {
        Vector3 desiredMove = ProjectMovementOnGround(_direction);

        // The horizontal parts are replaced every step, while y carries over between steps to
        // build fall speed.
        _movementVector.x = desiredMove.x * _moveSpeed * _speedCoeff;
        _movementVector.z = desiredMove.z * _moveSpeed * _speedCoeff;

        // A jump request is used only on a grounded physics step. Gravity is added only while
        // airborne; on the ground the fall speed starts again from one step of it.
        if (_characterController.isGrounded)
        {
            if (_beginJump)
            {
                _movementVector.y = _jumpSpeed;
                _beginJump = false;
            }
            else
            {
                _movementVector.y = Physics.gravity.y * _gravitySpeed * Time.fixedDeltaTime;
            }
        }
        else
        {
            // With the default gravity of -9.81 and a factor of 2, each airborne second adds about
            // 19.62 units per second of downward speed.
            _movementVector += Physics.gravity * _gravitySpeed * Time.fixedDeltaTime;
        }

        _characterController.Move(_movementVector * Time.fixedDeltaTime);
    }

    public override bool IsOriginal () {
        return true;
    }

    public override void Init(BattlePlayerData player, WeaponInfo weapon, Vector3 position, Quaternion rotation)
    {
        base.Init(player, weapon, position, rotation);

        _coolingTimer.Fired += CoolWeapon;
        _emotionTimer.Fired += EmotionImpact;
        _damageTimer.Fired += CoolDamage;

        // Starts cooled so the first attack or throw is allowed without waiting.
        CoolWeapon();
    }

    /// <summary>
    /// Move and Rotate both only store the direction, so any nonzero direction both turns and moves
    /// the unit on the next physics step.
    /// </summary>
    public override void Move(Vector3 direction)
    {
        _direction = direction;
    }

    public override void Rotate(Vector3 direction)
    {
        _direction = direction;
    }

    public override void Attack()
    {
        if (!_hasWeaponCooled)
        {
            return;
        }

        // Searches a sphere of the weapon's range around this unit, leaves out the unit itself,
        // then keeps the units inside the attack arc.
        var units = GetEnemiesAroundPosition(transform.position, Weapon.Range, false);
        var enemies = FilterEnemiesByAttackRange(units);

        foreach (var enemy in enemies)
        {
            SendAttack(enemy.UserId, Weapon.Damage);
        }

        // Meat when at least one enemy was hit, Air otherwise. The enum name is sent as text, and
        // UnitViewSound parses it back to pick the attack sound.
        var attackType= enemies.Count > 0 ? Battle_AttackType.Meat : Battle_AttackType.Air;
        BattleEffectData battleEffectData = new BattleEffectData(Battle_EffectType.Attack, attackType.ToString(), _vectorZero);
        SendEffect(battleEffectData);

        HeatWeapon();
    }

    public override void Jump()
    {
        if (_characterController.isGrounded)
        {
            _beginJump = true;

            BattleEffectData battleEffectData = new BattleEffectData(Battle_EffectType.Jump, string.Empty, _vectorZero);
            SendEffect(battleEffectData);
        }
    }

    public override void Throw()
    {
        if (!_hasWeaponCooled)
        {
            return;
        }

        // Throwing needs a real weapon; an empty hand sends nothing and keeps the weapon cooled.
        if (Weapon.Type == WeaponType.Empty)
        {
            return;
        }

        SendThrow();

        BattleEffectData battleEffectData = new BattleEffectData(Battle_EffectType.Attack, Battle_AttackType.Throw.ToString(), _vectorZero);
        SendEffect(battleEffectData);

        HeatWeapon();
    }

    public override void MagicAttack(string magicId, Vector3 targetPosition)
    {
        // Range and amount come from the item's info. Unlike Attack, every unit in the sphere
        // around the target point is hit regardless of facing, except this unit.
        ItemInfo itemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(magicId);

        var enemies = GetEnemiesAroundPosition(targetPosition, itemInfo.magicRange, false);

        foreach (var enemy in enemies)
        {
            SendAttack(enemy.UserId, itemInfo.magicImpact);
        }

        BattleEffectData battleEffectData = new BattleEffectData(Battle_EffectType.Magic, itemInfo.itemId, targetPosition);
        SendEffect(battleEffectData);
    }

    public override void HandleHPChange(float delta)
    {
        base.HandleHPChange(delta);

        // Only damage slows the unit; healing or a zero change leaves the speed as it is.
        if (delta < 0)
        {
            _speedCoeff = _slowSpeedCoeff;
            _damageTimer.FireAfter(_slowSpeedTime);
        }
    }

    public override void Emotion()
    {
        // The health effect happens when the emotion timer fires after PlayersHandler.EmotionTime,
        // while the emotion effect is sent at once.
        _emotionTimer.FireAfter(PlayersHandler.EmotionTime);
        BattleEffectData battleEffectData = new BattleEffectData(Battle_EffectType.Emotion, _emotionTriggerName, _vectorZero);
        SendEffect(battleEffectData);
    }

    private void HeatWeapon()
    {
        _hasWeaponCooled = false;
        // The cooldown is the inverse of the fire rate: a rate of 2 gives 0.5 seconds between
        // attacks.
        _coolingTimer.FireAfter(1f / Weapon.Rate);
    }

    private void EmotionImpact()
    {
        // Example: if 35 health is missing it sends 20, if 8 is missing it sends 8, and at full
        // health or above it sends nothing. The command targets this unit's own id.
        var countOfMissingHealthToMax = PlayersHandler.DefaultHealth - Health;
        var countHpToRestore = countOfMissingHealthToMax > _maxHealthFullfilment ? _maxHealthFullfilment : countOfMissingHealthToMax;

        if (countOfMissingHealthToMax > 0)
        {
            SendAttack(UserId, countHpToRestore);
        }
    }

    private void CoolWeapon()
    {
        _hasWeaponCooled = true;
    }

    private void CoolDamage()
    {
        _speedCoeff = _normalSpeedCoeff;
    }

    public override void Interact()
    {
        // The target is dropped after one use, so another interaction needs a new trigger entry.
        if (_interactionTarget != null)
        {
            _interactionTarget.Interact();
            DropInteractionTarger();
        }
    }

    #region Battle logic commands

    private void SendAttack(int enemyId, float damage)
    {
        Battle_ChangePlayerHPCommand command = new Battle_ChangePlayerHPCommand(UserId, enemyId, damage);
        EntryPoint.Instance.NetworkFacade.SendCommand(command);
    }

    private void SendThrow()
    {
        Battle_PlayerThrowCommand command = new Battle_PlayerThrowCommand(UserId, transform.position, transform.forward);
        EntryPoint.Instance.NetworkFacade.SendCommand(command);
    }

    private void SendEffect(BattleEffectData battleEffectData)
    {
        Battle_PlayPlayerEffectCommand command = new Battle_PlayPlayerEffectCommand(UserId, battleEffectData);
        EntryPoint.Instance.NetworkFacade.SendCommand(command);
    }

    #endregion

    #region Support

    private List<UnitModelBase> GetEnemiesAroundPosition(Vector3 targetPosition, float range, bool includingMe)
    {
        var colliders = Physics.OverlapSphere(targetPosition, range);

        List<UnitModelBase> enemies = new List<UnitModelBase>();

        foreach (var collider in colliders)
        {
            var enemy = collider.GetComponent<UnitModelBase>();
            if (enemy != null)
            {
                enemies.Add(enemy);
            }
        }

        if (!includingMe)
        {
            enemies.RemoveAll(enemy => enemy.UserId == UserId);
        }

        return enemies;
    }

    private List<UnitModelBase> FilterEnemiesByAttackRange(List<UnitModelBase> enemies)
    {
        var enemiesFilter = new List<UnitModelBase>();

        foreach (var enemy in enemies)
        {
            var direction = enemy.transform.position - transform.position;
            var forward = transform.forward;

            if (Vector3.Angle(direction, forward) < _attackAngle)
            {
                enemiesFilter.Add(enemy);
            }
        }

        return enemiesFilter;
    }

    #endregion

    private void SendLocationCommand()
    {
        _sendLocationTimer -= Time.deltaTime;

        // The timer starts at zero, so the first Update sends at once. After that it sends one
        // command every 0.1 seconds, stamped with Time.time.
        if (_sendLocationTimer < 0)
        {
            Battle_ChangePlayerLocationCommand locationCommand = new Battle_ChangePlayerLocationCommand(UserId, transform.position, transform.rotation, Time.time);
            EntryPoint.Instance.NetworkFacade.SendCommand(locationCommand);
            _sendLocationTimer = _sendLocationInterval;
        }
    }

    public override void HandleDeath()
    {
        base.HandleDeath();

        // Clearing the direction stops horizontal motion and turning; gravity still applies in
        // UpdatePosition.
        _direction = Vector3.zero;
    }

    public override void HandleLocation(Battle_PlayerLocationChangedEvent eventData)
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Detaches the handlers added in Init so the timers stop calling into a destroyed unit.
        _coolingTimer.Fired -= CoolWeapon;
        _emotionTimer.Fired -= EmotionImpact;
        _damageTimer.Fired -= CoolDamage;
    }
}
