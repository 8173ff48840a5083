/*
 * Maps sprite names to sprites from an inspector array and, for async lookups, to addressable
 * references loaded on demand, with missingSprite as the fallback. Init fills both name tables,
 * and OnDestroy disposes the addressable loaders.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class SpriteManager : Manager
{
    /// <summary>
    /// Looked up by asset name, so every name must be unique.
    /// </summary>
    public Sprite[] sprites;
    public AssetReferenceSprite[] addressableSprites;
    /// <summary>
    /// Returned for any non-null name that no table holds.
    /// </summary>
    public Sprite missingSprite;

    private readonly Dictionary<string, Sprite> _spriteLookupTable = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by a name taken from each reference's first resource location; each loader is disposed
    /// in OnDestroy.
    /// </summary>
    private readonly Dictionary<string, AsyncAssetLoader<Sprite>> _addressableSpriteLookupTable = new Dictionary<string, AsyncAssetLoader<Sprite>>();

    /// <summary>
    /// Init is async void and returns at its first await. This manager is marked initialized once
    /// Init has registered the addressable names.
    /// </summary>
    public override void InitializeManager()
    {
        ServiceLocator.Register(this);
        base.InitializeManager();
        Init();
    }

    private async void Init()
    {
        // Add throws on a duplicate sprite name, which ends Init before the addressables are
        // registered and the manager is marked initialized.
        foreach (Sprite sprite in sprites)
        {
            _spriteLookupTable.Add(sprite.name, sprite);
        }

        // References are processed one at a time, each awaiting its location lookup, so an
        // addressable name resolves only after Init reaches it; before that GetSpriteAsync returns
        // missingSprite.
        foreach (AssetReferenceSprite spriteRef in addressableSprites)
        {
            var locations = await Addressables.LoadResourceLocationsAsync(spriteRef).Task;
            if(locations != null && locations.Count > 0)
            {
                // A location string ending in sword.png gives the key sword; two references giving
                // the same key make Add throw, ending Init there.
                var spriteName = Path.GetFileNameWithoutExtension(locations.First().ToString());

                _addressableSpriteLookupTable.Add(spriteName, new AsyncAssetLoader<Sprite>(spriteRef));
            }
            else
            {
                Debug.LogWarning(string.Format("Empty list of paths in Addressable Sprite Reference: ''{0}", spriteRef));
            }
        }

        _managerInitialized = true;
    }

    /// <summary>
    /// Checks only the inspector sprites; addressable names get missingSprite and a warning here,
    /// so use GetSpriteAsync for them.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        if (spriteName == null)
        {
            return null;
        }

        if(_spriteLookupTable.TryGetValue(spriteName, out Sprite sprite))
        {
            return sprite;
        }

        Debug.LogWarning("SpriteManager is missing a sprite named " + spriteName);
        return missingSprite;
    }

    /// <summary>
    /// Order: inspector sprites, then the addressable loader with the caller's token, then
    /// missingSprite.
    /// </summary>
    public async Task<Sprite> GetSpriteAsync(string spriteName, CancellationToken cancellationToken = default)
    {
        if (spriteName == null)
        {
            return null;
        }

        if (_spriteLookupTable.TryGetValue(spriteName, out Sprite sprite))
        {
            return sprite;
        }

        if(_addressableSpriteLookupTable.TryGetValue(spriteName, out var spriteLoader))
        {
            return await spriteLoader.LoadAsync(cancellationToken);
        }

        Debug.LogWarning("SpriteManager is missing a sprite named " + spriteName);
        return missingSprite;
    }

    void OnDestroy()
    {
        _spriteLookupTable.Clear();

        foreach(var spriteLoader in _addressableSpriteLookupTable.Values)
        {
            spriteLoader.Dispose();
        }
        _addressableSpriteLookupTable.Clear();
    }
}
