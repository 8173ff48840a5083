/*
 * Combat view for a mob with one sprite renderer. Loading resets and sets up its combat
 * animations, readiness comes from them, idle runs the shared frame loop and attack does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MobCombatAnimations))]
public class MobParticipant : CombatParticipant
{
    [SerializeField] private SpriteRenderer _mobSpriteRenderer;
    public override SpriteRenderer ParticipantSpriteRenderer => _mobSpriteRenderer;

    public override bool IsReady()
    {
        return _combatAnimations.AllPartsProcessed();
    }

    public override void PlayIdleAnimation()
    {
        StartCoroutine(IdleAnimationCO());
    }

    protected override void DownloadCharacterAnimations()
    {
        _combatAnimations.Clear();
        _combatAnimations.SetUp(Participant, Friendly);
    }

    /// <summary>
    /// No attack motion for mobs.
    /// </summary>
    public override void PlayAttackAnimation()
    {
    }
}
