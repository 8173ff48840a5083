/*
 * Combat view for a monster with one sprite renderer. Loading resets and sets up its combat
 * animations, readiness comes from them, idle runs the shared frame loop and attack does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MonsterCombatAnimations))]
public class MonsterParticipant : CombatParticipant
{
    [SerializeField] private SpriteRenderer _monsterSpriteRenderer;
    public override SpriteRenderer ParticipantSpriteRenderer => _monsterSpriteRenderer;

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
    /// No attack motion for monsters.
    /// </summary>
    public override void PlayAttackAnimation()
    {
    }
}
