/*
 * ScriptableObject holding an idle animation URL and frame size. Both are set only through Fill,
 * which subclasses may override to set more fields.
 */
using UnityEngine;

public class CharacterCombatData : ScriptableObject
{
    [SerializeField] protected string _idleAnimationURL;
    [SerializeField] protected Vector2 _frameSize;

    public string IdleAnimationURL => _idleAnimationURL;
    public Vector2 FrameSize => _frameSize;

    public virtual void Fill(string idleAnimationURL, Vector2 frameSize)
    {
        _idleAnimationURL = idleAnimationURL;
        _frameSize = frameSize;
    }
}
