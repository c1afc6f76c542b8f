using UnityEngine;

/// <summary>
/// A unit's avatar: holds the weapon it carries and the animation state it is in.
/// </summary>
public class UnitModelController : MonoBehaviour
{
    private GameObject _weaponInstance;

    /// <summary>
    /// The state last entered: "move", "idle", "attack", "death" or an emotion trigger name.
    /// </summary>
    public string AnimationState { get; private set; }

    /// <summary>
    /// Takes a fresh weapon instance, places it on the avatar and destroys the one held before.
    /// </summary>
    public void SetWeapon(GameObject weaponInstance)
    {
        if (_weaponInstance != null)
        {
            Destroy(_weaponInstance);
        }
        _weaponInstance = weaponInstance;
        _weaponInstance.transform.SetParent(transform);
        _weaponInstance.transform.localPosition = Vector3.zero;
        _weaponInstance.transform.localRotation = Quaternion.identity;
    }

    public void Move()
    {
        AnimationState = "move";
    }

    public void Stop()
    {
        AnimationState = "idle";
    }

    public void Attack()
    {
        AnimationState = "attack";
    }

    public void Death()
    {
        AnimationState = "death";
    }

    public void Emotion(string triggerName)
    {
        AnimationState = triggerName;
    }
}
