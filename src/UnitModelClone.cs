/*
 * Acts as a non-original copy of a unit: it ignores input calls and reports IsOriginal as false.
 * HandleLocation stores each reported position and rotation, and every frame, after the base
 * update, the unit eases toward them.
 */
using UnityEngine;

public class UnitModelClone : UnitModelBase
{
    private const float _cloneMoveSpeed = 7f;
    private const float _cloneTorqueSpeed = 500f;

    protected override void Update()
    {
        base.Update();
        UpdatePosition();
        UpdateRotation();
    }

    public override bool IsOriginal()
    {
        return false;
    }

    public override void Init(BattlePlayerData player, WeaponInfo weapon, Vector3 position, Quaternion rotation)
    {
        base.Init(player, weapon, position, rotation);
    }

    private void UpdatePosition()
    {
        if (!IsDead)
        {
            // At 7 units per second and 60 fps it covers about 0.117 units per frame, so a 1 unit
            // gap closes in about 9 frames; the position freezes while the unit is dead.
            transform.position = Vector3.MoveTowards(gameObject.transform.position, _position, Time.deltaTime * _cloneMoveSpeed);
        }
    }

    private void UpdateRotation()
    {
        // Rotation keeps turning toward the target at up to 500 degrees per second, even while the
        // unit is dead.
        transform.rotation = Quaternion.RotateTowards(gameObject.transform.rotation, _rotation, Time.deltaTime * _cloneTorqueSpeed);
    }

    public override void Emotion()
    {

    }

    public override void Attack()
    {

    }

    public override void Jump()
    {

    }

    public override void Throw()
    {

    }

    public override void MagicAttack(string magicId, Vector3 targetPosition)
    {
    }

    public override void Interact()
    {

    }

    public override void Move(Vector3 direction)
    {
    }

    public override void Rotate(Vector3 direction)
    {
    }

    public override void HandleSpawn()
    {
        base.HandleSpawn();
    }

    public override void HandleLocation(Battle_PlayerLocationChangedEvent eventData)
    {
        _position = eventData.Position;
        _rotation = eventData.Rotation;
    }
}
