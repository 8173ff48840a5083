/*
 * Combat view for a single-sprite minion. Loading character animations resets and sets up the
 * combat animations, then plays the summon animation at speed 0.6, which starts the idle frame
 * loop when it finishes. Readiness is reported by the combat animations, and the attack is a
 * vertical hop.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MinionParticipant : CombatParticipant
{
    [SerializeField] private SpriteRenderer _minionSpriteRenderer;
    [SerializeField] private SimpleAnimations _summonSpriteAnimation;
    public override SpriteRenderer ParticipantSpriteRenderer => _minionSpriteRenderer;

    public override bool IsReady()
    {
        return _combatAnimations.AllPartsProcessed();
    }

    protected override void DownloadCharacterAnimations()
    {
        _combatAnimations.Clear();
        _combatAnimations.SetUp(Participant, Friendly);
        // PlayIdleAnimation is passed as the finish callback, so idle frames start only after the
        // summon plays.
        _summonSpriteAnimation.PlayAnimation(null, PlayIdleAnimation, 0.6f);
    }

    public override void PlayIdleAnimation()
    {
        StartCoroutine(IdleAnimationCO());
    }

    public override void PlayAttackAnimation()
    {
        StartCoroutine(AttackAnimationCO());
    }

    /// <summary>
    /// The hop rises 1.5 in 0.25 s, pauses 0.25 s and drops back in 0.5 s, 1 s in all. The
    /// coroutine waits only 0.5 s, and the tween finishes on its own.
    /// </summary>
    private IEnumerator AttackAnimationCO()
    {
        var startPos = transform.position.y;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOMoveY(startPos + 1.5f, 0.25f).SetEase(Ease.InSine));
        sequence.AppendInterval(0.25f);
        sequence.Append(transform.DOMoveY(startPos, 0.5f).SetEase(Ease.Linear));
        yield return Wait.WaitForSeconds(0.5f);
    }
}
