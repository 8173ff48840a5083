using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of several prefab kinds sharing a base component. Free objects are the inactive children
/// of this transform: users hand an object back by deactivating it and parenting it here again.
/// </summary>
public class GenericObjectPool<T> : MonoBehaviour where T : MonoBehaviour
{
    [SerializeField] private List<T> _prefabs = new List<T>();

    private Dictionary<Type, T> _prefabsByType;

    protected virtual void Awake()
    {
        _prefabsByType = new Dictionary<Type, T>();
        foreach (var prefab in _prefabs)
        {
            _prefabsByType[prefab.GetType()] = prefab;
        }
    }

    /// <summary>
    /// Returns a free object of prefabType, making a new one from its prefab when none is
    /// free. The object comes back inactive and still parented to the pool.
    /// </summary>
    public TOut GetFromPool<TOut>(Type prefabType) where TOut : T
    {
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf && child.GetComponent(prefabType) is TOut free)
            {
                return free;
            }
        }

        var pooled = (TOut)Instantiate(_prefabsByType[prefabType], transform);
        pooled.gameObject.SetActive(false);
        return pooled;
    }
}
