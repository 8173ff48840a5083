/*
 * Cuts a horizontal sprite-sheet texture into animation frames and loops them on a SpriteRenderer.
 * SetBackgroundDetails must run first to record the frame size and count. ProcessAndShowBackground
 * then slices the texture and starts the looping coroutine, and Processed reports whether slicing
 * succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.U2D;

public class CombatBackground : MonoBehaviour
{
    [SerializeField] SpriteRenderer _backgroundRenderer;

    LoggerService _logger;

    Sprite[] _backgroundSprites;

    BackgroundDetails _backgroundDetails;

    const float FramesPerSecond = 4;

    bool _backgroundProcessed = false;

    private class BackgroundDetails
    {
        public Vector2 Dimensions { get; }

        public int Frames { get; }

        public BackgroundDetails (Vector2 dimensions, int frames)
        {
            this.Dimensions = dimensions;
            this.Frames = frames;
        }
    }

    public bool Processed() => _backgroundProcessed;

    void Start()
    {
        _logger = ServiceLocator.Get<LoggerService>();
        
    }

    /// <summary>
    /// Expects dimensions as [width, height, frames]; a null list falls back to 230 by 220 pixels
    /// with 8 frames. Clearing the flag here keeps Processed false until the next texture is
    /// sliced.
    /// </summary>
    public void SetBackgroundDetails (List<int> dimensions)
    {
        _backgroundProcessed = false;
              
        //temporal sizes
        int width = 230, height = 220, frames = 8;
        if (dimensions != null)
        {
            width = dimensions[0];
            height = dimensions[1];
            frames = dimensions[2];
        }

        _backgroundDetails = new BackgroundDetails(new Vector2(width,height), frames);
    }

    public void ProcessAndShowBackground(Texture2D backgroundTex)
    {
        ProcessBackground(backgroundTex);
        StartCoroutine(PlayAnimation());        
    }

    void ProcessBackground (Texture2D backgroundTex)
    {
        // _logger is assigned in Start, so this relies on Start having run before a background is
        // applied.
        _logger.LogInfo("Applying Background", this);

        if (backgroundTex != null)
        {
            backgroundTex.filterMode = FilterMode.Point;
            _backgroundRenderer.transform.localScale = new Vector3(4,4,4); //temporal scale

            // Frame i is the rectangle starting at x = width * i on the bottom row; with the
            // default 230-pixel width, frame 3 starts at x = 690. The pivot is the centre, and 50
            // pixels make one world unit.
            _backgroundSprites = new Sprite[_backgroundDetails.Frames];
            for (int i = 0; i < _backgroundSprites.Length; i++)
            {
                _backgroundSprites[i] = Sprite.Create
                (
                    backgroundTex,
                    new Rect(_backgroundDetails.Dimensions.x * i, 0, _backgroundDetails.Dimensions.x, _backgroundDetails.Dimensions.y),
                    new Vector2(.5f, .5f),
                    50f
                );
            }

            _backgroundProcessed = true;
        }
        else
        {
            ServiceLocator.Get<LoggerService>().LogError("Combat background is null", null);
        }
    }


    IEnumerator PlayAnimation()
    {
        _backgroundRenderer.sprite = _backgroundSprites[0];
        if (_backgroundDetails.Frames > 1)
        {
            // At 4 frames per second each frame stays 0.25 seconds; the timer resets to 0 on each
            // change rather than carrying over the excess.
            float timeToChange = 1 / FramesPerSecond;
            
            float currentTime = 0;
            int currentId = 0;

            // The loop never exits on its own, so the animation runs until the coroutine is
            // stopped or the GameObject is deactivated or destroyed.
            while (true)
            {
                yield return null;
                currentTime += Time.deltaTime;
                if (currentTime >= timeToChange) 
                {
                    currentTime = 0;
                    // With 8 frames the index runs 0 to 7 and then wraps to 0.
                    currentId = (currentId + 1) % _backgroundDetails.Frames;
                    _backgroundRenderer.sprite = _backgroundSprites[currentId];
                }

            } 
        }      
    }

}
