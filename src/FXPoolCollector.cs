/*
 * Hands out effect instances from the serialized pool whose SpawnName matches the requested name,
 * and sends returned instances back to a pool matched the same way; a lazily found scene object
 * gives static access.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXPoolCollector : MonoBehaviour
{
    [SerializeField]
    private List<FXPool> _fxPools;

    public FXPoolCollector()
    {
    }

    public static FXPoolCollector Instance
    {
        get
        {
            // Searches the scene only while the cached reference is null, and Unity reports a
            // destroyed object as null.
            if (_instance == null)
            {
                _instance = FindObjectOfType<FXPoolCollector>();
            }
            return _instance;

        }
    }

    public FXWrapper GetFXInstance(string spawnName)
    {
        // The first pool with a matching name wins, so pools sharing a name after it are never
        // used.
        foreach (FXPool pool in _fxPools)
        {
            if (pool.SpawnName == spawnName)
            {
                return pool.GetInstance();
            }
        }
        throw new System.Exception($"No pool found for {spawnName} name");
    }

    public void ReturnFXInstance(FXWrapper instance, string spawnName)
    {
        foreach (FXPool pool in _fxPools)
        {
            if (pool.SpawnName == spawnName)
            {
                pool.RecycleInstance(instance);
                return;
            }
        }
        throw new System.Exception($"No pool found for {spawnName} name");
    }

    private static FXPoolCollector _instance;
}
