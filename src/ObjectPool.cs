/*
 * Reuses GameObject instances per prefab. ObjectPool keeps one Pool per prefab, created on the
 * first Spawn or Preload. A Pool instantiates only when its stack of inactive instances is empty
 * and tags every new instance with a PoolMember pointing back to it. Instances go back through the
 * Recycle extension, which finds that PoolMember and has the owning Pool deactivate and push the
 * instance. Dispose destroys every instance each Pool ever created, active or not, and a later
 * Spawn starts over with fresh pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool for prefabs with monobehaviours. Can provide gameobjects with concrete components attached.
/// Instances can be restored to pool with ObjectPoolExtention recycle method.
/// Object order in pool is LIFO.
/// </summary>
public class ObjectPool : IDisposable
{
    /// <summary>
    /// Only the initial stack capacity of a pool first created by Spawn; no objects are
    /// pre-created.
    /// </summary>
    private const int _defaultPoolSize = 3;

    private Dictionary<GameObject, Pool> _pools;

    /// <summary>
    /// Creates the map lazily, so it also works again after Dispose; quantity matters only when the
    /// prefab's pool is new.
    /// </summary>
    private void Init(GameObject prefab = null, int quantity = _defaultPoolSize)
    {
        if (_pools == null)
        {
            _pools = new Dictionary<GameObject, Pool>();
        }

        if (prefab != null && _pools.ContainsKey(prefab) == false)
        {
            _pools.Add(prefab, new Pool(prefab, quantity));
        }
    }

    public void Preload(GameObject prefab, int quantity = 1)
    {
        Init(prefab, quantity);

        // All instances are spawned before any is recycled, because spawning and recycling one at
        // a time would keep reusing a single instance. Example: quantity 3 on an empty pool
        // creates "Name (0)" to "Name (2)" and leaves all three inactive.
        GameObject[] instances = new GameObject[quantity];
        for (int i = 0; i < quantity; i++)
        {
            instances[i] = Spawn(prefab);
        }
        for (int i = 0; i < quantity; i++)
        {
            instances[i].Recycle();
        }
    }

    public GameObject Spawn(GameObject prefab)
    {
        Init(prefab);

        // Spawned objects start at the world origin with identity rotation, and callers reposition
        // them.
        return _pools[prefab].Spawn(Vector3.zero, Quaternion.identity);
    }

    public void Dispose()
    {
        if (_pools != null)
        {
            foreach (var pool in _pools.Values)
            {
                pool.Dispose();
            }
        }
        _pools = null;
    }
}

public static class ObjectPoolExtention
{
    public static void Recycle(this GameObject instance)
    {
        var member = instance.GetComponent<PoolMember>();
        if (member == null)
        {
            // Objects not created by a Pool have no PoolMember and are rejected.
            throw new Exception("PoolMember not found.");
        }
        member.Recycle();
    }
}

internal class Pool : IDisposable
{
    private GameObject _prefab;

    private int _idCounter;
    private List<GameObject> _bornObjects;
    /// <summary>
    /// Inactive instances; it is a Stack, so the most recently recycled instance is spawned next.
    /// </summary>
    private Stack<GameObject> _inactive;   // Pool

#region Public methods
    public Pool(GameObject prefab, int initialQuantity)
    {
        _prefab = prefab;

        _inactive = new Stack<GameObject>(initialQuantity);

        _bornObjects = new List<GameObject>();
    }

    public GameObject Spawn(Vector3 position, Quaternion rotation)
    {
        GameObject obj;

        if (_inactive.Count == 0)
        {
            obj = GameObject.Instantiate(_prefab);
            // The counter makes names unique per pool, e.g. "Enemy (0)", "Enemy (1)".
            obj.name = String.Format("{0} ({1})", _prefab.name, _idCounter++);
            obj.AddComponent<PoolMember>().Init(this);
            _bornObjects.Add(obj);
        }
        else
        {
            obj = _inactive.Pop();

            // Unity's null comparison is also true for a destroyed object, so an instance
            // destroyed while it sat in the pool is caught here.
            if (obj == null)
            {
                throw new Exception("Object reference in pool is null.");
            }
        }
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);

        return obj;
    }

    public void Despawn(GameObject instance)
    {
        // Detached so it no longer follows, or gets destroyed with, its former parent while it
        // waits in the pool.
        instance.transform.SetParent(null);
        // Components can define this method to reset their state; it is sent before deactivation,
        // and a missing receiver is not an error.
        instance.SendMessage("UnityMessageHandler_PoolMemberReset", SendMessageOptions.DontRequireReceiver);
        instance.SetActive(false);

        // Nothing checks whether the instance is already in the stack, so a repeated Recycle
        // pushes it twice.
        _inactive.Push(instance);
    }

    public void Dispose()
    {
        foreach (var obj in _bornObjects)
        {
            // Destroys instances that are still active and in use by callers as well.
            GameObject.Destroy(obj.gameObject);
        }
        _bornObjects.Clear();
        _inactive.Clear();
    }
#endregion Public methods
}

internal class PoolMember : MonoBehaviour
{
    private Pool _poolOwner;

    public void Init(Pool poolOwner)
    {
        _poolOwner = poolOwner;
    }

    public void Recycle()
    {
        // Relies on Init having set the owner, which Pool.Spawn does right after creating each
        // instance.
        _poolOwner.Despawn(gameObject);
    }
}
