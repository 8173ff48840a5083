/*
 * Contract for pooled objects: expose the GameObject and reinitialize at a given position and
 * rotation.
 */
using UnityEngine;

public interface IPoolObject
{
    GameObject GetGameObject();
    void Initialize(Vector3 pos, Quaternion rotation);
}
