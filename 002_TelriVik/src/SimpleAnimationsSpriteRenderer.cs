/*
 * Shows AnimationProperties frames on a SpriteRenderer, then hides it, replays the animation or
 * keeps the last frame.
 */
using System;
using System.Collections;
using UnityEngine;

public class SimpleAnimationsSpriteRenderer : SimpleAnimations
{
    [SerializeField]
    private SpriteRenderer _targetRenderer;

    /// <summary>
    /// Frame time is total time divided by frame count, e.g. 2 s over 8 sprites is 0.25 s. The
    /// progress callback fires once, on the first index where i/length reaches the threshold; a
    /// threshold of 1 is never reached.
    /// </summary>
    protected override IEnumerator IterateThroughAnimation(AnimationProperties animationProperties, Action OnAnimationEndCallback = null, Action OnAnimationProgressCallback = null,
                                                                                                   float progressThreshold = 1f,
                                                                                                   EOnEndAnimationAction endAction = EOnEndAnimationAction.none)
    {
        _targetRenderer.enabled = true;
        var stepTime = animationProperties.TotalAnimationTime / animationProperties.SpritesToAnimate.Length;

        bool progressAnimCallbackCalled = false;
        
        for (int i = 0; i < animationProperties.SpritesToAnimate.Length; i++)
        {
            _targetRenderer.sprite = animationProperties.SpritesToAnimate[i];

            if(!progressAnimCallbackCalled && (float)i / (float)animationProperties.SpritesToAnimate.Length >= progressThreshold)
            {
                OnAnimationProgressCallback?.Invoke();
                progressAnimCallbackCalled = true;
            }

            yield return Wait.WaitForSeconds(stepTime);
        }


        // EndAction runs first; a replay restarts without the callbacks, so the end callback is
        // invoked only once.
        EndAction(animationProperties, endAction);
        OnAnimationEndCallback?.Invoke();
    }

    /// <summary>
    /// none disables the renderer, replay loops until interrupted, and stay keeps the final sprite
    /// shown.
    /// </summary>
    protected override void EndAction(AnimationProperties animationProperties, EOnEndAnimationAction endAction)
    {
        switch (endAction)
        {
            case EOnEndAnimationAction.none:
                _targetRenderer.enabled = false;
                break;
            case EOnEndAnimationAction.replay:
                PlayAnimation(animationProperties.AnimationName, null, null, 1f, EOnEndAnimationAction.replay);
                break;
            case EOnEndAnimationAction.stay:
                _targetRenderer.enabled = true;
                break;
            default:
                break;
        }
    }
}
