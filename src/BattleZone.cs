/*
 * Holds a battle scene's designer-assigned lists of monster key points, weapon points and spawn
 * points, and offers lookups over them. Spawn and monster lookups wrap an index with modulo. The
 * weapon lookup matches by Id and throws when nothing matches. GetWeaponsInPlace returns the
 * weapon points whose ids are absent from a given exclusion list. WeaponInfo is a serialized
 * record of type, damage, range and rate, exposed by each WeaponPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleZone : MonoBehaviour
{
    [SerializeField] private List<MonsterKeyPoint> _monsterPoints;
    [SerializeField] private List<WeaponPoint> _weaponPoints;
    [SerializeField] private List<Transform> _spawnPoints;

    public Transform GetSpawnPointByIndex(int index)
    {
        // Wraps the index so that counts above the list size cycle. For example, with 5 points an
        // index of 7 gives 7 % 5 = 2. An empty list makes the modulo throw DivideByZeroException.
        index = index % _spawnPoints.Count;
        return _spawnPoints[index];
    }

    public Transform GetRandomSpawnPoint()
    {
        // The integer overload of Random.Range excludes its upper bound, so the result lies in 0
        // to Count-1.
        int index = UnityEngine.Random.Range(0, _spawnPoints.Count);
        return _spawnPoints[index];
    }

    public MonsterKeyPoint GetMonsterKeyPointById(int index)
    {
        index = index % _monsterPoints.Count;
        return _monsterPoints[index];
    }

    public WeaponPoint GetWeaponPointById(int id)
    {
        // Linear search; if two points share an id, the first one in list order wins.
        foreach (var weaponPoint in _weaponPoints)
        {
            if (weaponPoint.Id == id)
            {
                return weaponPoint;
            }
        }
        throw new Exception(string.Format("No weapon point found for weapon {0}", id));
    }

    public List<WeaponPoint> GetAllWeaponPoints()
    {
        // Returns a new list, so callers can add or remove entries without altering the serialized
        // field.
        return new List<WeaponPoint>(_weaponPoints);
    }

    /// <summary>
    /// Keeps the serialized list order. Each Contains call scans the exclusion list, so the cost
    /// grows with both list sizes.
    /// </summary>
    public List<WeaponPoint> GetWeaponsInPlace(List<int> weaponsNotInPlace)
    {
        List<WeaponPoint> allWeapons = GetAllWeaponPoints();
        List<WeaponPoint> result = new List<WeaponPoint>();

        foreach (var weapon in allWeapons)
        {
            if (weaponsNotInPlace.Contains(weapon.Id))
            {
                continue;
            }
            result.Add(weapon);
        }

        return result;
    }
}

[Serializable]
public class MonsterKeyPoint : MonoBehaviour
{
    [SerializeField] private int _id;

    public int Id
    {
        get { return _id; }
    }
}

[Serializable]
public class WeaponInfo
{
    [SerializeField] private WeaponType _type;
    [SerializeField] private float _damage;
    [SerializeField] private float _range;
    [SerializeField] private float _rate;

    public WeaponType Type
    {
        get { return _type; }
    }

    public float Damage
    {
        get { return _damage; }
    }

    public float Range
    {
        get { return _range; }
    }

    public float Rate
    {
        get { return _rate; }
    }
}

[Serializable]
public class WeaponPoint : MonoBehaviour
{
    [SerializeField] private int _id;
    [SerializeField] private WeaponInfo _weaponInfo;

    public int Id
    {
        get { return _id; }
    }

    public WeaponInfo WeaponInfo
    {
        get { return _weaponInfo; }
    }
}
