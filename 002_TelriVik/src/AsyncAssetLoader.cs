/*
 * Loads one Addressables asset of type T on demand and keeps the load handle, so every later
 * LoadAsync call shares that single load until Dispose releases it. After Dispose the loader
 * refuses to load again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class AsyncAssetLoader<T> : IDisposable where T : UnityEngine.Object
{
    protected AsyncOperationHandle<T> _handle;
    protected AssetReferenceT<T> _assetRef;
    
    private bool _disposed;

    public AsyncAssetLoader(AssetReferenceT<T> addressable)
    {
        _assetRef = addressable ?? throw new System.ArgumentNullException(nameof(addressable));
    }

    public virtual async Task<T> LoadAsync(CancellationToken cancellationToken = default)
    {
        if (_disposed)
        {
            throw new System.Exception("Tried to call LoadAsync, but " + GetType().Name + " has already been disposed.");
        }

        // A valid handle means a load has already started, so an unfinished one is awaited instead
        // of starting a second load.
        if (_handle.IsValid())
        {
            if (_handle.IsDone)
            {
                return _handle.Result;
            }
            else
            {
                return await _handle.Task;
            }
        }
        else if (_assetRef.RuntimeKeyIsValid())
        {
            _handle = Addressables.LoadAssetAsync<T>(_assetRef.RuntimeKey);
            return await _handle.Task;
        }
        else
        {
            // With no valid runtime key nothing is loaded and no handle is stored, so the next
            // call checks the key again.
            return null;
        }
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // The _disposed guard above means the handle is released at most once, even if Dispose is
        // called repeatedly.
        if (_handle.IsValid())
        {
            Addressables.Release(_handle);
        }

        _handle = default;
        _assetRef = null;
        _disposed = true;
        return;
    }
}
