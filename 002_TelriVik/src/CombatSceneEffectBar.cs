/*
 * Keeps a row of effect squares, one per visible buff or debuff, in step with combat data. Changes
 * arrive either singly through EffectChange, which adds or removes one square, or as a full list
 * through UpdateEffects, which destroys all squares and rebuilds them. Each square is instantiated
 * as the first child of the parent, coloured by isBuff and given a tooltip. Five effect types are
 * filtered out as hidden. _effectsStack is the list both paths add to and destroy from.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TelriVik.GameServices;
using UnityEngine;
using Extensions;
using Enums;


public class CombatSceneEffectBar : MonoBehaviour
{
    [SerializeField] private bool isBuff = true;
    [SerializeField] private GameObject _effectSquarePrefab;
    [SerializeField] private Transform _effectsSquareParent;
    [SerializeField] private List<CombatSceneEffectsSquare> _effectsStack;
    public List<CombatSceneEffectsSquare> actualEffects;

    public void EffectChange(ChangeView change)
    {
        // The change kind arrives as a string parsed into EEffectChange. Update changes cause no
        // change here.
        switch (change.change.ToEnum<EEffectChange>())
        {
            case EEffectChange.add:
                AddEffect(change);
                break;
            case EEffectChange.remove:
                RemoveEffect(change.effect.type.ToEnum<EEffectType>());
                break;
            case EEffectChange.update:
                break;
        }
    }
    
    private void Awake()
    {
        _effectsStack = new List<CombatSceneEffectsSquare>();
    }

    private CombatSceneEffectsSquare GetNewSquare()
    {
        var squareObject = Instantiate(_effectSquarePrefab, _effectsSquareParent);
        
        var newSquare = squareObject.GetComponent<CombatSceneEffectsSquare>();
        newSquare.SetColor(isBuff);
        // Placing each new square first puts the most recently added effect at the start of the
        // row.
        newSquare.transform.SetAsFirstSibling();
        return newSquare;
    }
    
    private void AddEffect(ChangeView change)
    {
        if (IsAHiddenEffect(change.effect))
        {
            return;
        }

        var newEffect = GetNewSquare();
        newEffect.EffectView = change.effect;
        newEffect.Activate(change);

        // Falls back to a new participant when no participant in the current response has the
        // change's actor id.
        var actor = new ParticipantView();

        foreach (var part in GameManager.Dungeon.CurrentResponse.GetAllParticipants())
        {
            if (part.combatId == change.actorId)
            {
                actor = part;
                break;
            }
        }

        // Only the first action whose type equals the effect type is checked. If it has a class
        // talent with at least one sub-talent, the first sub-talent's id becomes the tooltip key.
        var subTalentTooltipSet = false;
        foreach (var action in actor.actions)
        {
            if (action.type == change.effect.type)
            {
                if (action.classTalent != null && action.classTalent.subTalents.Length != 0)
                {
                    SetTooltip(newEffect, action.classTalent.subTalents[0].id);
                    subTalentTooltipSet = true;
                }

                break;
            }
        }
        //finding if the action is from talent or is custom(actor is pet for example)
        if (!subTalentTooltipSet)
        {
            SetTooltip(newEffect, change.effect.type);
        }
        
        _effectsStack.Add(newEffect);
    }

    private void UpdateEffect(EEffectType effect, ChangeView change)
    {
        foreach (var eff in _effectsStack)
        {
            if (eff.EffectView.type == change.effect.type)
            {
                eff.SetEffect(change.effect);
            }
        }
    }
    
    private void RemoveEffect(EEffectType effect)
    {
        // Counts the squares of this type first. The second loop removes a square only when that
        // count is exactly one, so with zero or several matches nothing is removed.
        var find = 0;
        for (var i = 0; i < _effectsStack.Count; i++)
        {
            if (effect.ToString() == _effectsStack[i].EffectView.type)
            {
                find++;
            }
        }
        for (var i = 0; i < _effectsStack.Count; i++)
        {
            if (effect.ToString() == _effectsStack[i].EffectView.type && find == 1)
            {
                Destroy(_effectsStack[i].gameObject);
                // Returning right after RemoveAt means the loop never continues over shifted
                // indices.
                _effectsStack.RemoveAt(i);
                return;
            }
        }
    }

    public void UpdateEffects(List<EffectView> effects)
    {
        // Every existing square is destroyed and the list cleared, so the passed list fully
        // replaces the current state.
        foreach (var eff in _effectsStack)
        {
            Destroy(eff.gameObject);
        }
        _effectsStack.Clear();
        
        foreach (var eff in effects)
        {
            // Skips expired effects, meaning at least one counter is present and every present
            // counter is 0. For example, turnsRemaining 0 with interactionsRemaining null is
            // skipped, while both null is kept, and interactionsRemaining 0 with turnsRemaining 2
            // is kept.
            if (eff.interactionsRemaining is null or 0 && eff.turnsRemaining is null or 0 &&
                (eff.interactionsRemaining is not null || eff.turnsRemaining is not null))
            {
                continue;
            }
            
            if (!IsAHiddenEffect(eff))
            {
                var newEffect = GetNewSquare();
                newEffect.EffectView = eff;
                newEffect.ActivateEffect(eff);
                SetTooltip(newEffect, eff.type);
                _effectsStack.Add(newEffect);
            }
        }
    }

    private bool IsAHiddenEffect(EffectView effect)
    {
        // Types are compared by enum name. These five types get no square in either add path.
        if (effect.type == EEffectType.parry_chance.ToString() ||
            effect.type == EEffectType.hit_chance.ToString() ||
            effect.type == EEffectType.defense.ToString() ||
            effect.type == EEffectType.defend.ToString() ||
            effect.type == EEffectType.melee_crit.ToString())
        {
            return true;
        }

        return false;
    }

    private void SetTooltip(CombatSceneEffectsSquare newEffect, string effectTypeName)
    {
        // Buff tooltips for the two named damage potions are fixed text. Other buffs and all
        // debuffs are looked up by the lower-cased key, which may be a sub-talent id or an effect
        // type name.
        if (isBuff)
        {
            switch (newEffect.EffectView.name)
            {
                case "minor_damage_potion":
                    newEffect.SetTooltip("Increase your damage by 25% for 6 turns");
                    break;
                case "basic_damage_potion":
                    newEffect.SetTooltip("Increase your damage by 33% for 6 turns");
                    break;
                default:
                    newEffect.SetTooltip(Tooltips.GetBuffEffectDescription(effectTypeName.ToLower()));
                    break;
            }
        }
        else
        {
            newEffect.SetTooltip(Tooltips.GetDebuffEffectDescription(effectTypeName.ToLower()));
        }
    }
}
