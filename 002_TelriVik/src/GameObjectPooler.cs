/*
 * Lends out and takes back instances of one prefab through a Unity pool that is built lazily on
 * the first read of Pool. The four callbacks below are handed to that pool: new items are
 * instantiated under parent, taken items are activated and moved to the end of the sibling list,
 * returned ones are deactivated and moved to the front, and discarded ones are destroyed.
 */
using UnityEngine;
using UnityEngine.Pool;

public class GameObjectPooler : MonoBehaviour
{
    public GameObject prefab;
    public Transform parent;

    private IObjectPool<GameObject> m_Pool;

    public IObjectPool<GameObject> Pool
    {
        get
        {
            // poolType, collectionChecks and maxPoolSize are read only here, so changing them
            // after the first access has no effect on the pool already built.
            if (m_Pool == null)
                if (poolType == PoolType.Stack)
                    m_Pool = new ObjectPool<GameObject>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool, OnDestroyPoolObject, collectionChecks, 10, maxPoolSize);
                else
                    m_Pool = new LinkedPool<GameObject>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool, OnDestroyPoolObject, collectionChecks, maxPoolSize);

            return m_Pool;
        }
    }

    public PoolType poolType = PoolType.Stack;

    public bool collectionChecks = true;
    public int maxPoolSize = 19;

    public enum PoolType
    {
        Stack,
        LinkedList
    }


    GameObject CreatePooledItem()
    {
        GameObject go = Instantiate(prefab, parent);
        go.name = "new item";
        return go;
    }

    void OnReturnedToPool(GameObject system)
    {
        system.gameObject.SetActive(false);

        system.name = "pooled item";

        system.transform.SetAsFirstSibling();
    }

    void OnTakeFromPool(GameObject system)
    {
        system.SetActive(true);
        system.name = "item from pool";
        system.transform.SetAsLastSibling();
    }

    void OnDestroyPoolObject(GameObject system)
    {
        Destroy(system.gameObject);
    }

}
