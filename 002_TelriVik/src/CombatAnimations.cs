/*
 * Slices a downloaded horizontal sprite sheet into equal-width frames for a combat participant and
 * uses OnSpriteChange to announce which frame set is current. SetUp starts an asset download, and
 * its callback, ProcessIdleAnimation, slices the texture and points ReferencedSprites at the idle
 * frames. ChangeToTransformedSprites later switches ReferencedSprites to a transformation sheet,
 * or back to the idle frames. Slicing reads the URL and frame size from _characterData, so
 * subclasses fill it in SetUp before the download starts.
 */
using System;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;

public class CombatAnimations : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so Invoke in SpriteChange never meets a null delegate even
    /// when nothing has subscribed.
    /// </summary>
    public event Action OnSpriteChange = () => { };

    protected CharacterCombatData _characterData;

    protected Sprite[] _idleAnimationSprites;
    protected Sprite[] _transformedSprites;
    /// <summary>
    /// Holds whichever of the idle or transformed arrays is shown now; listeners read it after
    /// OnSpriteChange fires.
    /// </summary>
    protected Sprite[] _referencedSprites;
    
    /// <summary>
    /// Set once an idle download finishes, even one that returned no texture, so anything polling
    /// Processed stops waiting on failure too.
    /// </summary>
    protected bool _processed;

    public virtual bool Processed => _processed;
    public virtual Sprite[] IdleAnimationSprites => _idleAnimationSprites;
    public virtual Sprite[] TransformedSprites => _transformedSprites;
    public virtual Sprite[] ReferencedSprites => _referencedSprites;

    public virtual bool AllPartsProcessed()
    {
        return _processed;
    }

    /// <summary>
    /// Resets only the idle state; _transformedSprites and _referencedSprites keep their arrays
    /// until the next download or revert.
    /// </summary>
    public virtual void Clear()
    {
        _processed = false;
        _idleAnimationSprites = null;
    }

    public virtual void SetUp(ParticipantView participant, bool friendly)
    {
        // Both arguments are ignored here, and _characterData must already be set, because the
        // download URL comes from it.
        DownloadIdleAnimation(ProcessIdleAnimation);
    }

    public virtual void ChangeToTransformedSprites(string effectName, bool isFriendly, bool revertToOriginal = false)
    {
        if (revertToOriginal)
        {
            // The revert is synchronous: listeners are told at once and nothing is downloaded.
            _referencedSprites = _idleAnimationSprites;
            _transformedSprites = null;
            SpriteChange();
            return;
        }
        
        // Example: "Stone, Skin" loses its comma, spaces become underscores and the result is
        // upper-cased, giving STONE_SKIN and, for a friendly unit, TRANSFORM_STONE_SKIN_BACK.png.
        string parsedEffect = effectName.Replace(",", "").Replace(" ", "_").ToUpper();
        string finalLink = $"transformations/sprite_sheets/TRANSFORM_{parsedEffect}_{(isFriendly ? "BACK" : "FRONT")}.png";

        DownloadTransformedAnimation(ProcessTransformAnimation, finalLink);
    }

    protected virtual void DownloadIdleAnimation(Action<Texture2D> onDownloadComplete)
    {
        ServiceLocator.Get<AssetsLoader>().GetAssetTexture(_characterData.IdleAnimationURL, onDownloadComplete);
    }

    protected virtual void DownloadTransformedAnimation(Action<Texture2D> onDownloadComplete, string url)
    {
        ServiceLocator.Get<AssetsLoader>().GetAssetTexture(url, onDownloadComplete);
    }

    protected virtual void ProcessIdleAnimation(Texture2D tex)
    {
        if (tex == null)
        {
            _processed = true;
            return;
        }

        tex.filterMode = FilterMode.Point;
        // Integer frame count; a 256-pixel sheet with 64-pixel frames gives 4 frames at x 0, 64,
        // 128 and 192, taken from the bottom row at y 0, centred pivot, 50 pixels per unit.
        _idleAnimationSprites = new Sprite[(int)(tex.width / _characterData.FrameSize.x)];

        Rect tempRect = new Rect(Vector2.zero, _characterData.FrameSize);
        for (int i = 0; i < _idleAnimationSprites.Length; i++)
        {
            tempRect.x = _characterData.FrameSize.x * i;
            _idleAnimationSprites[i] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);
        }

        _processed = true;
        _referencedSprites = _idleAnimationSprites;
        SpriteChange();
    }

    protected virtual void ProcessTransformAnimation(Texture2D tex)
    {
        // A missing texture marks the component processed but keeps the current frames and raises
        // no change.
        if (tex == null)
        {
            _processed = true;
            return;
        }

        tex.filterMode = FilterMode.Point;
        _transformedSprites = new Sprite[(int)(tex.width / _characterData.FrameSize.x)];

        Rect tempRect = new Rect(Vector2.zero, _characterData.FrameSize);
        for (int i = 0; i < _transformedSprites.Length; i++)
        {
            tempRect.x = _characterData.FrameSize.x * i;
            _transformedSprites[i] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);
        }

        // Unlike the idle path, a successful transform leaves _processed as it was.
        _referencedSprites = _transformedSprites;
        SpriteChange();
    }

    protected void SpriteChange()
    {
        OnSpriteChange.Invoke();
    }
}
