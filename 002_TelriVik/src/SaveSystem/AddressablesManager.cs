/*
 * Spawns Addressables assets and returns the created objects, singly with position, rotation and
 * parent, or in bulk into a caller-supplied list.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Templates;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SaveSystem
{
    public class AddressablesManager : PersistentLazySingleton<AddressablesManager>
    {
        /// <summary>
        /// The created object is the task's result; null if it is not a T.
        /// </summary>
        public async Task<T> IstantiateAsset<T>(AssetReference reference, Vector3 spawnPos, Quaternion rot, Transform parent) where T : UnityEngine.Object
        {
            GameObject obj = await Addressables.InstantiateAsync(reference,spawnPos, rot, parent).Task;
            // The spawned object is a GameObject, so a component type T gives null here.
            return obj as T;
        }

        public async Task CreateAssetsAddToList<T>(List<AssetReference> references, List<T> completedObjs) where T : UnityEngine.Object
        {
            foreach (AssetReference i in references)
            {
                // Each spawn is awaited before the next starts, so the list keeps the order of
                // references; a result that is not a T adds null.
                completedObjs.Add((await i.InstantiateAsync(null, false).Task) as T);

            }
        }
    }
}
