/*
 * Requests a monster's idle sprite sheet, slices it into equal frames when it arrives, and loops
 * those frames on a SpriteRenderer. PlayIdleAnimation needs the frames to exist, so callers wait
 * for AllPartsProcessed, and Clear discards the frames for reuse.
 */
using System.Collections;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;

public class DungeonMonsterAnimations : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _monsterSpriteRenderer;

    Sprite[] _idleAnimationSprites;

    bool _processed;

    public bool AllPartsProcessed() => _processed;

    public void Clear()
    {
        _processed = false;
        _idleAnimationSprites = null;
    }

    /// <summary>
    /// Asks for spritesheet texture to the server
    /// </summary>
    /// <param name="url">Downloadable URL</param>
    public void SetUp(string url, float xFrame, float yFrame)
    {      
        ServiceLocator.Get<AssetsLoader>().GetAssetTexture(url,
            (tex) => ProcessIdleAnimation(tex, xFrame, yFrame));
    }

    void ProcessIdleAnimation(Texture2D tex, float xFrame, float yFrame)
    {
        tex.filterMode = FilterMode.Point;
        // The frame count is the texture width divided by the frame width, truncated: a 300-pixel
        // sheet with 64-pixel frames gives 4 frames.
        _idleAnimationSprites = new Sprite[(int)(tex.width / xFrame)];

        Rect frame = new Rect(Vector2.zero, new Vector2(xFrame, yFrame));

        for (int i = 0; i < _idleAnimationSprites.Length; i++)
        {
            // Only x moves from frame to frame, so every frame comes from the bottom row of the
            // sheet.
            frame.x = xFrame * i;

            _idleAnimationSprites[i] = Sprite.Create
            (
                tex,
                frame,
                new Vector2(.5f, .5f),
                pixelsPerUnit: 50
            );
        }

        _processed = true;
    }

    public IEnumerator PlayIdleAnimation()
    {
        const float FramesPerSecond = 4;

        //Timing
        float time = 0;
        int currentId = 0;

        //Sprite
        _monsterSpriteRenderer.enabled = true;

        if (_idleAnimationSprites.Length == 0)
            yield break;

        _monsterSpriteRenderer.sprite = _idleAnimationSprites[currentId];

        //Play Animation
        while (_monsterSpriteRenderer.enabled)
        {
            // The loop runs only while the renderer stays enabled, so disabling the renderer ends
            // the animation; each frame lasts a quarter second.
            time += Time.deltaTime;
            if (time >= 1 / FramesPerSecond)
            {
                time = 0;
                currentId = (currentId + 1) % _idleAnimationSprites.Length;
                _monsterSpriteRenderer.sprite = _idleAnimationSprites[currentId];

            }
            yield return null;
        }
    }
}
