/*
 * Shows AnimationProperties frames on a UI Image, then hides it, replays the animation or keeps
 * the last frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SimpleAnimationsImage : SimpleAnimations
{
    [SerializeField]
    private Image _targetRenderer;
    /// <summary>
    /// A 1-second animation over 4 sprites gives 0.25 s per frame. With threshold 0.5 the progress
    /// callback fires on frame index 2, since 2/4 ≥ 0.5, before that frame's wait. The default
    /// threshold of 1 never fires, as i/length stays below 1.
    /// </summary>
    protected override IEnumerator IterateThroughAnimation(AnimationProperties animationProperties, Action OnAnimationEndCallback = null, 
                                                                            Action OnAnimationProgressCallback = null,
                                                                            float progressThreshold = 1f, 
                                                                            EOnEndAnimationAction endAction = EOnEndAnimationAction.none)
    {
        _targetRenderer.enabled = true;
        var stepTime = animationProperties.TotalAnimationTime / animationProperties.SpritesToAnimate.Length;

        bool progressAnimCallbackCalled = false;

        for (int i = 0; i < animationProperties.SpritesToAnimate.Length; i++)
        {
            _targetRenderer.sprite = animationProperties.SpritesToAnimate[i];

            if (!progressAnimCallbackCalled && (float)i / (float)animationProperties.SpritesToAnimate.Length >= progressThreshold)
            {
                OnAnimationProgressCallback?.Invoke();
                progressAnimCallbackCalled = true;
            }

            yield return Wait.WaitForSeconds(stepTime);
        }


        // The end action runs before the end callback; a replay is started without callbacks, so
        // this callback fires once rather than every loop.
        EndAction(animationProperties, endAction);
        OnAnimationEndCallback?.Invoke();
    }

    /// <summary>
    /// Hides the image, restarts the same animation with no callbacks until another PlayAnimation
    /// or stop, or leaves the last frame visible.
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
