/*
 * Base view for one combatant on the battlefield. SetUp stores the ParticipantView and side, and
 * must run before DownloadAllSprites. DownloadAllSprites calls the subclass hook that loads
 * character sprites, then registers these with the shared CombatActionsManager: every action
 * except do_nothing, each current effect, and a fixed set of status, potion, summon and transform
 * effects. Subclasses override readiness, the idle and attack animations and the renderer used;
 * IdleAnimationCO is a shared frame loop over the CombatAnimations' referenced sprites.
 */
using System.Collections;
using System.Collections.Generic;
using TelriVik.GameServices;
using UnityEngine;

[RequireComponent(typeof(SlotActionAnimation))]
public class CombatParticipant : MonoBehaviour
{
    [SerializeField] public CombatAnimations _combatAnimations;
    [SerializeField] private Animator _animator;
    [SerializeField] private SlotActionAnimation _actionAnimation;
    [SerializeField] private SlotAuraAnimation _auraAnimation;

    public Animator Animator => _animator;
    public SlotActionAnimation ActionAnimation => _actionAnimation;
    public SlotAuraAnimation AuraAnimation => _auraAnimation;

    public ParticipantView Participant { get; private set; }
    public bool Friendly { get; private set; }

    /// <summary>
    /// Null here, so IdleAnimationCO needs a subclass that returns a renderer.
    /// </summary>
    public virtual SpriteRenderer ParticipantSpriteRenderer => null;

    private CombatActionsManager combatActions => GameManager.Combat.CombatActions;

    public virtual void SetUp(ParticipantView participant, bool friendly)
    {
        Participant = participant;
        Friendly = friendly;
    }

    /// <summary>
    /// Character sprites are loaded first, then action animations, and both read the Participant
    /// stored by SetUp.
    /// </summary>
    public void DownloadAllSprites(ParticipantView participant)
    {
        DownloadCharacterAnimations();
        DownloadActionsAnimations();
    }

    /// <summary>
    /// The base has nothing to load, so it reports ready at once.
    /// </summary>
    public virtual bool IsReady()
    {
        return true;
    }

    public virtual void ChangeMainSprite(string effectName, bool isFriendly, bool revertToOriginal = false)
    {
        _combatAnimations.ChangeToTransformedSprites(effectName, isFriendly, revertToOriginal);
    }

    public virtual void PlayIdleAnimation()
    {
    }

    public virtual void PlayAttackAnimation()
    {
    }


    /// <summary>
    /// Waits until the referenced sprites exist, shows the first one, then advances one frame every
    /// 0.25 s. It stops when the renderer is disabled or the sprites are cleared.
    /// </summary>
    protected IEnumerator IdleAnimationCO()
    {
        var time = 0f;
        var currentId = 0;
        var timeToChange = 0.25f;

        while (_combatAnimations.ReferencedSprites == null)
            yield return null;
        ParticipantSpriteRenderer.enabled = true;
        ParticipantSpriteRenderer.sprite = _combatAnimations.ReferencedSprites[currentId];
        if (_combatAnimations.ReferencedSprites.Length == 0)
            yield break;
        while (ParticipantSpriteRenderer.enabled)
        {
            if (_combatAnimations.ReferencedSprites == null)
                yield break;
            time += Time.deltaTime;
            if (time >= timeToChange)
            {
                time = 0;
                // With 4 sprites, currentId goes 3 → 0, so the frames loop.
                currentId = ++currentId % _combatAnimations.ReferencedSprites.Length;
                ParticipantSpriteRenderer.sprite = _combatAnimations.ReferencedSprites[currentId];
            }

            yield return null;
        }
    }

    protected virtual void DownloadCharacterAnimations()
    {
    }

    private void DownloadActionsAnimations()
    {
        // do_nothing actions get no animation.
        foreach (var action in Participant.actions)
            if (action.type != "do_nothing")
                combatActions.AddNewCombatAction(action, Participant);

        if (Participant.effects.Count > 0)
            foreach (var effect in Participant.effects)
            {
                // Each effect is registered as an action carrying only its type.
                var newAction = new CombatAction();
                newAction.type = effect.type;
                combatActions.AddNewCombatAction(newAction, Participant);
            }


        // These effects are registered for every participant, whether or not it currently has
        // them.
        DownloadEffectAnimations("status_bleed");
        DownloadEffectAnimations("status_channel");
        DownloadEffectAnimations("status_burn");
        DownloadEffectAnimations("status_disarm");
        DownloadEffectAnimations("status_fear");
        DownloadEffectAnimations("status_mark");
        DownloadEffectAnimations("status_poison");
        DownloadEffectAnimations("status_silence");
        DownloadEffectAnimations("status_sleep");
        DownloadEffectAnimations("status_static");
        DownloadEffectAnimations("status_stun");
        DownloadEffectAnimations("status_divine");
        DownloadEffectAnimations("status_corrupted");
        DownloadEffectAnimations("status_resolute");
        DownloadEffectAnimations("status_taunt");
        DownloadEffectAnimations("minor_damage_potion");
        DownloadEffectAnimations("basic_damage_potion");
        DownloadEffectAnimations("summon_caster");
        DownloadEffectAnimations("summon_target");
        DownloadEffectAnimations("transform_caster");
        DownloadEffectAnimations("transform_target");
    }

    private void DownloadEffectAnimations(string effect)
    {
        var newAction = new CombatAction();
        newAction.type = effect;
        combatActions.AddNewCombatAction(newAction, Participant);
    }
}
