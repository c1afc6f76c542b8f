/*
 * Pooled effect contract: FXPool calls Activate on take, Deactivate on return.
 */
using UnityEngine;

public abstract class FXWrapper : MonoBehaviour
{
    public abstract void Activate();

    public abstract void Deactivate();
    
}
