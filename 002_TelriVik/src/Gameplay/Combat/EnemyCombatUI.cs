/*
 * Enemy-side version of the combat presenter that resolves every animator through the combat
 * slots. SetUp must be called before any other method, because every lookup goes through the
 * stored slot manager. Both "my animator" lookups return the Animator of the participant in the
 * slot with that id. Attacks fire the remote attack trigger, and the class also plays take-damage
 * reactions and starts or stops aura animations by target id.
 */
using UnityEngine;

namespace Gameplay.Combat
{
    public class EnemyCombatUI : BaseCombatUI
    {
        private static readonly int DoRemoteAttack = Animator.StringToHash("DoRemoteAttack");
       
        private CombatSlotManager _slotManager;

        public void SetUp(CombatSlotManager combatSlotManager)
        {
            _slotManager = combatSlotManager;
        }
        
        public void PlayTakeDamageAnimation(ChangeView changeView, bool hit)
        {
            // Misses skip the take-damage trigger entirely.
            if (hit)
            {
                GetCurrentTargetAnimator(changeView.targetId).SetTrigger(TakeDamage);
            }
        }
        
        public void PlayAuraAnimation(string targetId,EffectView changeEffect)
        {
            // The aura animation is chosen by the effect's type.
            _slotManager.GetCombatSlot(targetId).CombatParticipant.AuraAnimation.PlayAuraAnimation(changeEffect.type);
        }
        
        public void StopAuraAnimation(string targetId)
        {
            _slotManager.GetCombatSlot(targetId).CombatParticipant.AuraAnimation.StopAnimation();
        }
        
        private Animator GetCurrentTargetAnimator(string targetID)
        {
            return _slotManager.GetCombatSlot(targetID).CombatParticipant.Animator;
        }
        
        protected override CombatSlotManager GetSlotManager()
        {
            return _slotManager;
        }

        protected override int GetBasicAttackCode()
        {
            return DoRemoteAttack;
        }

        protected override Animator GetMyAnimator(ChangeView change)
        {
            return GetCurrentTargetAnimator(change.actorId);
        }
        
        protected override Animator GetMyAnimator(string combatID)
        {
            return GetCurrentTargetAnimator(combatID);
        }
    }
}
