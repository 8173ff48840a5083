// Stand-in for Unity Addressables: UnityEngine.AddressableAssets.Addressables over a registry of keys the Player fills
// (key -> asset, key -> scene name). Every operation finishes on the next player-loop tick, as Unity's do.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private sealed class Entry
        {
            public object Asset;
            public string SceneName;
            public string InternalId;
        }

        private static readonly Dictionary<object, Entry> Registry = new Dictionary<object, Entry>();

        /// <summary>
        /// Stand-in API: makes <paramref name="key"/> load <paramref name="asset"/>. <paramref name="internalId"/> is the
        /// path its location reports (default: the asset's name, else the key).
        /// </summary>
        public static void Register(object key, object asset, string internalId = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            string fallback = asset is Object o && !string.IsNullOrEmpty(o.name) ? o.name : key.ToString();
            Registry[key] = new Entry { Asset = asset, InternalId = internalId ?? fallback };
        }

        /// <summary>Stand-in API: makes <paramref name="key"/> a scene key that loads the registered scene <paramref name="sceneName"/>.</summary>
        public static void RegisterScene(string key, string sceneName)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Registry[key] = new Entry { SceneName = sceneName, InternalId = sceneName };
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            key = Evaluate(key);
            var op = new ResourceOperation<TObject>();
            PlayerLoop.Post(() =>
            {
                if (key != null && Registry.TryGetValue(key, out Entry entry) && entry.Asset is TObject asset) op.Succeed(asset);
                else op.Fail(new InvalidKeyException(key, typeof(TObject)));
            });
            return op.Handle;
        }

        /// <summary>The locations of the key: one for a registered key, none (and no error) for an unknown one.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            key = Evaluate(key);
            var op = new ResourceOperation<IList<IResourceLocation>>();
            PlayerLoop.Post(() =>
            {
                var locations = new List<IResourceLocation>();
                if (key != null && Registry.TryGetValue(key, out Entry entry) && (type == null || type.IsInstanceOfType(entry.Asset)))
                {
                    locations.Add(new ResourceLocation(entry.InternalId, key.ToString()));
                }
                op.Succeed(locations);
            });
            return op.Handle;
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true) =>
            Instantiate(key, prefab => Object.Instantiate(prefab, position, rotation, parent));

        internal static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent, bool instantiateInWorldSpace) =>
            Instantiate(key, prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace));

        private static AsyncOperationHandle<GameObject> Instantiate(object key, Func<GameObject, GameObject> make)
        {
            key = Evaluate(key);
            var op = new ResourceOperation<GameObject>();
            PlayerLoop.Post(() =>
            {
                if (key != null && Registry.TryGetValue(key, out Entry entry) && entry.Asset is GameObject prefab && prefab) op.Succeed(make(prefab));
                else op.Fail(new InvalidKeyException(key, typeof(GameObject)));
            });
            return op.Handle;
        }

        /// <summary>Loads the scene registered for the key through SceneManager; done once the scene is loaded.</summary>
        internal static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode mode)
        {
            key = Evaluate(key);
            var op = new ResourceOperation<SceneInstance>();
            PlayerLoop.Post(() =>
            {
                if (key == null || !Registry.TryGetValue(key, out Entry entry) || entry.SceneName == null)
                {
                    op.Fail(new InvalidKeyException(key, typeof(SceneInstance)));
                    return;
                }
                AsyncOperation load;
                try
                {
                    load = SceneManager.LoadSceneAsync(entry.SceneName, mode);
                }
                catch (ArgumentException e)
                {
                    op.Fail(e);
                    return;
                }
                load.completed += _ => op.Succeed(new SceneInstance(NewestScene(entry.SceneName)));
            });
            return op.Handle;
        }

        private static Scene NewestScene(string name)
        {
            for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
            {
                Scene s = SceneManager.GetSceneAt(i);
                if (s.name == name) return s;
            }
            return default;
        }

        /// <summary>Marks the handle released: it is no longer valid.</summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (!handle.IsValid())
            {
                Debug.LogError("Addressables.Release was called on an invalid operation handle.");
                return;
            }
            handle.Operation.Released = true;
        }

        private static object Evaluate(object key) => key is AssetReference reference ? reference.RuntimeKey : key;
    }

    /// <summary>What Unity's Addressables raises for a key with no location of the asked type.</summary>
    internal sealed class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type)
            : base($"No Location found for Key={key}, Type={type}")
        {
        }
    }
}
