// Stand-in for Unity Addressables: UnityEngine.AddressableAssets.AssetReference, AssetReferenceT<T> and
// AssetReferenceSprite — a serialized key (Unity's asset GUID; here any key the Player registered).
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = "";
        private Func<object> _loaded;

        public AssetReference() { }

        /// <summary>Unity takes the asset's GUID; the stand-in takes the key the asset was registered under.</summary>
        public AssetReference(string guid) => m_AssetGUID = guid ?? "";

        public virtual object RuntimeKey => m_AssetGUID;

        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        /// <summary>The asset once LoadAssetAsync has finished, else null.</summary>
        public virtual Object Asset => _loaded?.Invoke() as Object;

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            AsyncOperationHandle<TObject> handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            _loaded = () => handle.IsValid() && handle.IsDone ? (object)handle.Result : null;
            return handle;
        }

        /// <summary>Loads the scene registered for the key (activateOnLoad is taken as true: scenes always activate).</summary>
        public virtual AsyncOperationHandle<SceneInstance> LoadSceneAsync(LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100) =>
            Addressables.LoadSceneAsync(RuntimeKey, loadMode);

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT() { }
        public AssetReferenceT(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite() { }
        public AssetReferenceSprite(string guid) : base(guid) { }
    }
}
