/*
 * Combat view for a mirage minion built from layered body parts like a raider. SetUp starts the
 * summon animation. Loading character animations resets and sets up the mirage animations, then
 * applies the static part sprites. The attack is a position tween that rises and returns, with no
 * frame animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class MinionMirageParticipant : MinionParticipant
{
    [SerializeField] private SpriteRenderer _minionMirageSpriteRenderer;
    [SerializeField] private SpriteRenderer _hairSpriteRenderer;
    [SerializeField] private SpriteRenderer _headSpriteRenderer;
    [SerializeField] private SpriteRenderer _bodySpriteRenderer;
    [SerializeField] private SpriteRenderer _dressSpriteRenderer;
    [SerializeField] private SpriteRenderer _weaponSpriteRenderer;
    [SerializeField] private SpriteRenderer _helmetSpriteRenderer;
    [SerializeField] private SpriteMask _hairMaskSpriteRenderer;
    [SerializeField] private SimpleAnimations _summonSpriteAnimations;
    
    /// <summary>
    /// The head renderer stands in for the whole figure wherever a single renderer is needed.
    /// </summary>
    public override SpriteRenderer ParticipantSpriteRenderer => _headSpriteRenderer;
    /// <summary>
    /// The same component as _combatAnimations, viewed as the mirage type to reach StaticSprites.
    /// </summary>
    private MinionMirageCombatAnimations _minionMirageCombatAnimations => _combatAnimations as MinionMirageCombatAnimations;

    public override void SetUp(ParticipantView participant, bool friendly)
    {
        base.SetUp(participant, friendly);
        // The summon animation starts as soon as the participant is set up, not after sprites
        // load.
        _summonSpriteAnimations.PlayAnimation(null, null, 1f);
    }

    /// <summary>
    /// Replaces the base minion hook, so it neither plays the minion summon animation nor starts
    /// the idle frame loop.
    /// </summary>
    protected override void DownloadCharacterAnimations()
    {
        _minionMirageCombatAnimations.Clear();
        _minionMirageCombatAnimations.SetUp(Participant, Friendly);

        PlayIdleAnimation();
    }

    /// <summary>
    /// StaticSprites order: 0 hair, 1 head, 2 body, 3 dress, 4 weapon, 5 helmet, 6 hair mask.
    /// Entries 3 to 5 may be null.
    /// </summary>
    public override void PlayIdleAnimation()
    {
        _hairSpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[0];
        _headSpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[1];
        _bodySpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[2];
        // Optional parts with no sprite have their renderer turned off.
        if (_minionMirageCombatAnimations.StaticSprites[3] != null)
        {
            _dressSpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[3];
        }
        else
        {
            _dressSpriteRenderer.enabled = false;
        }

        if (_minionMirageCombatAnimations.StaticSprites[4] != null)
        {
            _weaponSpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[4];
        }
        else
        {
            _weaponSpriteRenderer.enabled = false;
        }

        // The hair mask follows the helmet and is shown or hidden with it.
        if (_minionMirageCombatAnimations.StaticSprites[5] != null)
        {
            _helmetSpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[5];
            _hairMaskSpriteRenderer.sprite = _minionMirageCombatAnimations.StaticSprites[6];
        }
        else
        {
            _helmetSpriteRenderer.enabled = false;
            _hairMaskSpriteRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Rises 1.5 units over 0.75 s, then returns over 0.5 s after a 0.12 s delay, about 1.37 s in
    /// total.
    /// </summary>
    public override void PlayAttackAnimation()
    {
        var startPos = transform.position;
        var targetPos = transform.position;
        targetPos.y += 1.5f;
        transform.DOMove(targetPos, 0.75f)
            .SetEase(Ease.OutExpo).OnComplete(() =>
            {
                transform.DOMove(startPos, 0.5f)
                    .SetEase(Ease.Linear).SetDelay(0.12f);
            });
    }
}
