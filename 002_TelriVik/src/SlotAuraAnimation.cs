/*
 * Loops an aura animation on a slot's renderer until it is stopped. PlayAuraAnimation starts it
 * only once, guarded by CurrentlyEquiped. Each pass of PlayAnimation starts the next pass as a new
 * coroutine and stores it, so StopAnimation stops whichever pass is running.
 */
using System.Collections;
using TelriVik.GameServices;
using UnityEngine;

public class SlotAuraAnimation : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _spriteRenderer;
    
    private Sprite[] _auraAnimationSprites;
    private Coroutine _animationRoutine;
    
    public bool CurrentlyEquiped;

    public void PlayAuraAnimation(string auraKey)
    {
        // A second aura request while one is showing is ignored until StopAnimation clears the
        // flag.
        if (CurrentlyEquiped)
            return;

        CurrentlyEquiped = true;
        _auraAnimationSprites = GameManager.Combat.CombatActions.GetCombatAnimation(auraKey);
        _spriteRenderer.sprite = _auraAnimationSprites[0];
        _spriteRenderer.enabled = true;

        _animationRoutine = StartCoroutine(PlayAnimation());
    }

    public IEnumerator PlayAnimation()
    {
        // One pass takes about a second: with 10 frames, each frame shows for 0.1 s.
        float timeToChange = 1f / (_auraAnimationSprites.Length);
        for (int i = 0; i < _auraAnimationSprites.Length; i++)
        {
            yield return new WaitForSeconds(timeToChange);
            _spriteRenderer.sprite = _auraAnimationSprites[i];
        }
        // Storing the new pass here keeps _animationRoutine pointing at the live coroutine for
        // StopAnimation.
        _animationRoutine = StartCoroutine(PlayAnimation());
        yield return null;
    }

    public void StopAnimation()
    {
        // Resetting the flag and hiding the renderer lets a later PlayAuraAnimation start a new
        // aura.
        if (_animationRoutine != null)
            StopCoroutine(_animationRoutine);
        _animationRoutine = null;
        CurrentlyEquiped = false;
        _spriteRenderer.enabled = false;
    }
}
