/*
 * Plays frame-by-frame sprite animations by name. On Awake the inspector's AnimationProperties
 * entries are copied into a dictionary of new objects. PlayAnimation stops every coroutine on this
 * component and starts the subclass's IterateThroughAnimation for the chosen entry. Subclasses
 * choose the renderer and what EndAction does when the frames run out. UpdateAnimationProperties
 * adds or changes entries at runtime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TotalAnimationTime is split evenly over SpritesToAnimate.
/// </summary>
[System.Serializable]
public class AnimationProperties
{
    public string AnimationName;
    public Sprite[] SpritesToAnimate;

    public float TotalAnimationTime = 1.0f;
}

public abstract class SimpleAnimations : MonoBehaviour, ISpriteIteration
{
    [SerializeField]
    protected AnimationProperties[] _animPropertiesList;

    /// <summary>
    /// Keyed by AnimationName and holding copies, so changes to _animPropertiesList after Awake are
    /// not seen.
    /// </summary>
    protected Dictionary<string, AnimationProperties> _animationPropertiesDict = new Dictionary<string, AnimationProperties>();

    protected abstract void EndAction(AnimationProperties animationProperties, EOnEndAnimationAction endAction);

    /// <summary>
    /// progressThreshold is a fraction of the frame count at which the progress callback fires.
    /// </summary>
    protected abstract IEnumerator IterateThroughAnimation(AnimationProperties animationProperties, Action OnAnimationEndCallback = null, Action OnAnimationProgressCallback = null,
                                                        float progressThreshold = 1f, EOnEndAnimationAction endAction = EOnEndAnimationAction.none);

    /// <summary>
    /// Subclasses overriding this must call it; with duplicate names, the later entry overwrites
    /// the earlier one's time and sprites.
    /// </summary>
    protected virtual void Awake()
    {
        for (int i = 0; i < _animPropertiesList.Length; i++)
        {
            UpdateAnimationProperties(_animPropertiesList[i].AnimationName, _animPropertiesList[i].TotalAnimationTime, _animPropertiesList[i].SpritesToAnimate);
        }
    }

    /// <summary>
    /// Updates change the stored object in place, so a running animation reads the new sprite array
    /// on its next frame, while its frame time stays the one computed at start.
    /// </summary>
    public virtual void UpdateAnimationProperties(string name, float totalAnimTime, Sprite[] spritesToAnimate)
    {
        if (!_animationPropertiesDict.TryGetValue(name, out var animProperties))
        {
            Debug.Log("Adding new animation: " + name, this);

            animProperties = new AnimationProperties()
            {
                AnimationName = name,
                TotalAnimationTime = totalAnimTime,
                SpritesToAnimate = spritesToAnimate
            };

            _animationPropertiesDict.Add(name, animProperties);
        }
        else
        {
            Debug.Log("Updating animation: " + name, this);
            _animationPropertiesDict[name].TotalAnimationTime = totalAnimTime;
            _animationPropertiesDict[name].SpritesToAnimate = spritesToAnimate;
        }
    }

    /// <summary>
    /// An unknown name does nothing and leaves any running animation going; a known one stops all
    /// coroutines here, including a replay loop.
    /// </summary>
    public virtual void PlayAnimation(string name, Action OnAnimationEndCallback = null, Action OnAnimationProgressCallback = null,
                                                    float progressThreshold = 1f, EOnEndAnimationAction endAction = EOnEndAnimationAction.none)
    {
        if (_animationPropertiesDict.ContainsKey(name))
        {
            StopAllCoroutines();
            StartCoroutine(IterateThroughAnimation(_animationPropertiesDict[name], OnAnimationEndCallback,
                                                                                OnAnimationProgressCallback,
                                                                                progressThreshold,
                                                                                endAction));
        }
    }

    /// <summary>
    /// Plays the first entry the dictionary enumerates, or nothing when it is empty.
    /// </summary>
    public virtual void PlayAnimation(Action onAnimationEndCallback = null, Action OnAnimationProgressCallback = null,
                                                    float progressThreshold = 1f, EOnEndAnimationAction endAction = EOnEndAnimationAction.none)
    {
        if (_animationPropertiesDict.Count > 0)
        {
            StopAllCoroutines();
            StartCoroutine(IterateThroughAnimation(_animationPropertiesDict.First().Value, onAnimationEndCallback,
                                                                                        OnAnimationProgressCallback,
                                                                                        progressThreshold,
                                                                                        endAction));
        }
    }
}
