/*
 * Plays a one-shot action animation on a slot's sprite renderer as a coroutine. It applies hit or
 * miss styling and sound, fetches the frames for the key from the combat actions, steps through
 * them forward or reversed, and hides the renderer at the end.
 */
using System;
using System.Collections;
using System.Linq;
using TelriVik.GameServices;
using Extensions;
using UnityEngine;

public class SlotActionAnimation : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _spriteRenderer;

    private Sprite[] _attackAnimationSprites;
    
    public IEnumerator PlayActionAnimation(string key, bool isHit, bool playSound, bool isReverse = false)
    {
        if (isHit)
        {
            _spriteRenderer.color = Color.white;
            // No sound for "defend" or any key containing "rune"; keys containing "attack" are
            // played as they are, and other keys are passed through RemoveTextAfterLastIndexOf
            // with "-".
            if (playSound && key != "defend" && !key.Contains("rune"))
            {
                string soundKey = key.Contains("attack") ? key : key.RemoveTextAfterLastIndexOf("-");
                GameManager.MusicAudioManager.TrySFX(soundKey);
            }
        }
        else
        {
            // A miss keeps the current tint but drops alpha to 0.3, and the miss sound plays
            // whatever the key is.
            Color newColor = _spriteRenderer.color;
            newColor.a = 0.3f;
            _spriteRenderer.color = newColor;
            if (playSound) GameManager.MusicAudioManager.TrySFX("miss");
        }
        
        
        _attackAnimationSprites = GameManager.Combat.CombatActions.GetCombatAnimation(key);
        
        // With no frames, the renderer keeps the colour set above but is never enabled.
        if (_attackAnimationSprites == null || _attackAnimationSprites.Length == 0)
        {
            Debug.Log("No sprites for " + key + " - bypassing.");
            yield break;
        }

        // Forward, each frame lasts 1/n seconds, so 8 frames give 0.125 s each. Reversed, 8 frames
        // give 1/12 s each, about two thirds of a second in total.
        float timeToChange = 1f / (_attackAnimationSprites.Length * (isReverse ? 1.5f : 1f));
            
        // ^1 is the last element, so a reversed play starts on the final frame.
        _spriteRenderer.sprite = _attackAnimationSprites[isReverse ? ^1 : (Index)0];
        _spriteRenderer.enabled = true;

        // LINQ Reverse enumerates the array from the end without changing the stored order.
        foreach (var sprite in isReverse ? _attackAnimationSprites.Reverse() : _attackAnimationSprites)
        {
            yield return new WaitForSeconds(timeToChange);
            _spriteRenderer.sprite = sprite;
        }

        _spriteRenderer.enabled = false;
    }
}
