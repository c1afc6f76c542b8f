/*
 * Keeps reusable effect instances of one prefab, identified by SpawnName. Awake prebuilds
 * _quantity of them as idle children. GetInstance moves one from the idle list to the active list
 * and activates it, and RecycleInstance deactivates an instance and returns it to the idle list
 * under this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXPool : MonoBehaviour
{
    [SerializeField]
    private string _spawnName;
    [SerializeField]
    private FXWrapper _prefab;
    [SerializeField]
    private int _quantity;

    private List<FXWrapper> _activeWrappers = new List<FXWrapper>();
    private List<FXWrapper> _deactiveWrappers = new List<FXWrapper>();

    private void Awake()
    {
        for (int i = 0; i < _quantity; i++)
        {
            FXWrapper instance = Instantiate(_prefab);
            RecycleInstance(instance);
        }
    }

    public string SpawnName
    {
        get
        {
            return _spawnName;
        }
    }

    public FXWrapper GetInstance()
    {
        if (_deactiveWrappers.Count > 0)
        {
            FXWrapper instance = _deactiveWrappers[0];
            _deactiveWrappers.Remove(instance);
            _activeWrappers.Add(instance);

            instance.Activate();

            return instance;
        }
        else
        {
            // With nothing idle, the pool grows by one. The new instance is recycled into the idle
            // list, so the recursive call takes it on its first branch.
            FXWrapper instance = Instantiate(_prefab, transform);
            RecycleInstance(instance);
            return GetInstance();
        }
    }

    public void RecycleInstance(FXWrapper instance)
    {
        instance.Deactivate();
        _activeWrappers.Remove(instance);
        _deactiveWrappers.Add(instance);
        instance.transform.SetParent(transform);
    }
}
