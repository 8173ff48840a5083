/*
 * Contract for playing sprite animations, by name or by default. Both overloads take optional end
 * and progress callbacks, a threshold defaulting to 1 and an end action defaulting to none.
 */
using System;

public interface ISpriteIteration
{
    void PlayAnimation(string name, Action onAnimationEndCallback = null, Action OnAnimationProgressCallback = null, float progressThreshold = 1f, EOnEndAnimationAction endAction = EOnEndAnimationAction.none);
    void PlayAnimation(Action onAnimationEndCallback = null, Action OnAnimationProgressCallback = null, float progressThreshold = 1f, EOnEndAnimationAction endAction = EOnEndAnimationAction.none);
}
