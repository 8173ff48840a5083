/*
 * Releases its own GameObject into the assigned pool when Unity reports that its particle system
 * has stopped.
 */
using UnityEngine;
using UnityEngine.Pool;

public class ReturnGameObjectToPool : MonoBehaviour
{
    public GameObject system;
    public IObjectPool<GameObject> pool;
    private void Start()
    {
        system = this.gameObject;
    }

    private void OnParticleSystemStopped()
    {
       pool.Release(system);
    }

}
