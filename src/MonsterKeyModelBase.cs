/*
 * Holds a monster key's placement and announces its lifecycle: Init sets the transform, and
 * HandleSpawn and HandleDeath publish the "spawn" and "death" events that view components
 * subscribe to through SubscribeProperty.
 */
using UnityEngine;

public class MonsterKeyModelBase : MonoBehaviour
{
    public const string EventSpawn = "spawn";
    public const string EventDeath = "death";
    
    public SubscribeProperty SubscribeProperty = new SubscribeProperty();

    public virtual void Init(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    public virtual void HandleSpawn()
    {
        SubscribeProperty.PublishEvent(EventSpawn, true);
    }

    public virtual void HandleDeath()
    {
        SubscribeProperty.PublishEvent(EventDeath, false);
    }
}
