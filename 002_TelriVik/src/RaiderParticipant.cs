/*
 * Combat view for a raider drawn from layered part renderers: hair, head, body, dress, weapon,
 * helmet and a hair mask. SetUp sets the draw order by side, and loading sets up the raider
 * animations. When the animations raise OnSpriteChange, the idle pose is reapplied. While
 * transformed sprites exist, only the head renderer shows them through the shared idle loop.
 * Otherwise the static parts are shown, and attacks step through per-part frame arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RaiderCombatAnimations))]
public class RaiderParticipant : CombatParticipant
{
    [SerializeField] private SpriteRenderer _hairSpriteRenderer;
    [SerializeField] private SpriteRenderer _headSpriteRenderer;
    [SerializeField] private SpriteRenderer _bodySpriteRenderer;
    [SerializeField] private SpriteRenderer _dressSpriteRenderer;
    [SerializeField] private SpriteRenderer _weaponSpriteRenderer;
    [SerializeField] private SpriteRenderer _helmetSpriteRenderer;
    [SerializeField] private SpriteMask _hairMaskSpriteRenderer;
    [SerializeField] private SimpleAnimations _summonSpriteAnimation;

    /// <summary>
    /// The six part renderers in StaticSprites order, filled in Awake. The hair mask is a
    /// SpriteMask and is not in this list.
    /// </summary>
    private List<SpriteRenderer> spriteRendererParts = new List<SpriteRenderer>();
    public override SpriteRenderer ParticipantSpriteRenderer => _headSpriteRenderer;

    [SerializeField]
    private RaiderCombatAnimations _raiderCombatAnimations => _combatAnimations as RaiderCombatAnimations;

    void Awake()
    {
        spriteRendererParts.Add(_hairSpriteRenderer);
        spriteRendererParts.Add(_headSpriteRenderer);
        spriteRendererParts.Add(_bodySpriteRenderer);
        spriteRendererParts.Add(_dressSpriteRenderer);
        spriteRendererParts.Add(_weaponSpriteRenderer);
        spriteRendererParts.Add(_helmetSpriteRenderer);


        // Sprite changes from the animations re-run the idle setup.
        _combatAnimations.OnSpriteChange += PlayIdleAnimation;
    }

    public Sprite[] GetRaiderPortrait()
    {
        return _raiderCombatAnimations.RaiderPortrait;
    }

    public Sprite[] GetStaticSprites()
    {
        return _raiderCombatAnimations.StaticSprites;
    }
    
    /// <summary>
    /// Indexed as [part][frame], with parts in StaticSprites order.
    /// </summary>
    public Sprite[][] GetAttackMovementSprites()
    {
        return _raiderCombatAnimations.AttackMovementAnimationSprites;
    }
    
    public override void SetUp(ParticipantView participant, bool friendly)
    {
        base.SetUp(participant, friendly);
        // Friendly draw order from back to front is weapon 1, body 2, dress 3, head 4, hair 7,
        // helmet 8. For enemies, the weapon moves up to 6, hair to 5 and helmet to 6.
        _hairSpriteRenderer.sortingOrder = friendly ? 7 : 5;
        _headSpriteRenderer.sortingOrder = 4;
        _bodySpriteRenderer.sortingOrder = 2;
        _dressSpriteRenderer.sortingOrder = 3;
        _weaponSpriteRenderer.sortingOrder = friendly ? 1 : 6;
        _helmetSpriteRenderer.sortingOrder = friendly ? 8 : 6;
    }

    public override void PlayIdleAnimation()
    {
        // A transformed raider shows a single frame loop on the head renderer instead of its
        // parts.
        if (_combatAnimations.TransformedSprites != null)
        {
            StartCoroutine(IdleAnimationCO());
        }
        else
        {
            _hairSpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[0];
            _headSpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[1];
            _bodySpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[2];
            // Optional parts use the HasDress, HasMainHand and HasHelmet checks rather than null
            // sprites.
            if (_raiderCombatAnimations.HasDress())
            {
                _dressSpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[3];
            }
            else
            {
                _dressSpriteRenderer.enabled = false;
            }

            if (_raiderCombatAnimations.HasMainHand())
            {
                _weaponSpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[4];
            }
            else
            {
                _weaponSpriteRenderer.enabled = false;
            }

            if (_raiderCombatAnimations.HasHelmet())
            {
                _helmetSpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[5];
                _hairMaskSpriteRenderer.sprite = _raiderCombatAnimations.StaticSprites[6];
            }
            else
            {
                _helmetSpriteRenderer.enabled = false;
                _hairMaskSpriteRenderer.enabled = false;
            }
        }
    }

    public override bool IsReady()
    {
        return _raiderCombatAnimations.AllPartsProcessed();
    }

    public override void PlayAttackAnimation()
    {
        // Stops a running idle loop or earlier attack before starting the new one.
        StopAllCoroutines();
        if (_combatAnimations.TransformedSprites != null)
        {
            StartCoroutine(IdleAnimationCO());
        }
        else
        {
            StartCoroutine(AttackAnimationCO());
        }
    }

    protected override void DownloadCharacterAnimations()
    {
        _raiderCombatAnimations.Clear();
        _raiderCombatAnimations.SetUp(Participant, Friendly);
    }

    public override void ChangeMainSprite(string effectType, bool isFriendly, bool revertToOriginal = false)
    {
        base.ChangeMainSprite(effectType, isFriendly, revertToOriginal);
        // Transforming (revertToOriginal false) disables every part, and the next line turns the
        // head back on to carry the transformed sprite. Reverting re-enables all six parts.
        EnableAllSpriteRendererParts(revertToOriginal);
        ParticipantSpriteRenderer.enabled = true;
    }

    public void EnableAllSpriteRendererParts(bool enable)
    {
        for (int i = 0; i < spriteRendererParts.Count; i++)
        {
            spriteRendererParts[i].enabled = enable;
        }
    }

    private IEnumerator AttackAnimationCO()
    {
        // The attack lasts 1 s. With 8 frames, each waits 0.125 s, and the wait comes before a
        // frame is shown, so the first frame appears after 0.125 s.
        float timeToChange = 1 / (float)_raiderCombatAnimations.AttackMovementAnimationSprites[0].Length;
        for (int i = 0; i < _raiderCombatAnimations.AttackMovementAnimationSprites[0].Length; i++)
        {
            yield return Wait.WaitForSeconds(timeToChange);
            _hairSpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[0][i];
            _headSpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[1][i];
            _bodySpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[2][i];
            if (_raiderCombatAnimations.HasDress())
            {
                _dressSpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[3][i];
            }

            if (_raiderCombatAnimations.HasMainHand())
            {
                _weaponSpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[4][i];
            }

            if (_raiderCombatAnimations.HasHelmet())
            {
                _helmetSpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[5][i];
                _hairMaskSpriteRenderer.sprite = _raiderCombatAnimations.AttackMovementAnimationSprites[6][i];
            }
        }
    }
}
