/*
 * Drives the combat animations and sound effects for attacks, critical hits, effects and items.
 * Subclasses supply the slot manager, the attack trigger hash and the animator lookups. Each
 * action coroutine first triggers any sound or actor animation. It then finds the target's combat
 * slot through GetSlotManager and yields on that participant's
 * ActionAnimation.PlayActionAnimation, so callers that yield on these methods wait until the
 * target's animation finishes. Critical hits are separate: they only play a sound and trigger the
 * camera animator.
 */
using System.Collections;
using TelriVik.GameServices;
using UnityEngine;

namespace Gameplay.Combat
{
    public abstract class BaseCombatUI : MonoBehaviour
    {
        protected abstract CombatSlotManager GetSlotManager();
        
        private protected const string potion_mhp = "MINOR_HEALTH_POTION";
        private protected const string potion_bhp = "BASIC_HEALTH_POTION";
        private protected const string potion_mdp = "MINOR_DAMAGE_POTION";
        private protected const string potion_bdp = "BASIC_DAMAGE_POTION";
        
        /// <summary>
        /// Hashed once and shared with subclasses, so SetTrigger calls skip hashing the name again
        /// on each hit.
        /// </summary>
        private protected static readonly int TakeDamage = Animator.StringToHash("TakeDamage");
        private static readonly int Critical = Animator.StringToHash("Critical");

        protected abstract int GetBasicAttackCode();
        
        public AudioClip critAudio;
        public AudioClip healthPotionAudio;
        public AudioClip damagePotionAudio;
        public AudioClip parryAudio;
        
        [SerializeField] private Animator _cameraAnim;
        
        protected abstract Animator GetMyAnimator(ChangeView change);
        protected abstract Animator GetMyAnimator(string combatID);
        
        public IEnumerator PlayAttackAnimation(string key, ChangeView change)
        {
            // The actor's attack trigger fires before the key is changed or anything is awaited,
            // so the attacker starts animating while the target's animation is still being set up.
            GetMyAnimator(change.actorId).SetTrigger(GetBasicAttackCode()); 
                     
            // Only plain attacks get the actor id appended; for example, key "attack" with actor
            // "r1" becomes "attack-r1". Other action keys pass through unchanged.
            if (key == Enums.ECombatActionType.attack.ToString())
            {
                key += "-" + change.actorId;
            }
            
            if (change.isParry)
            {
                GameManager.MusicAudioManager.PlaySFX(parryAudio);
            }

            yield return StartCoroutine(GetSlotManager().GetCombatSlot(change.targetId).CombatParticipant.ActionAnimation
                .PlayActionAnimation(key, change.isHit, true, false));
        }

        /// <summary>
        /// Does nothing when critical is false, so callers can pass the hit's flag straight
        /// through.
        /// </summary>
        public void PlayCriticalHit(bool critical)
        {
            if (critical)
            {
                GameManager.MusicAudioManager.PlaySFX(critAudio);
                _cameraAnim.SetTrigger(Critical);
            }
        }
        
        public IEnumerator PlayEffectAnimation(string key, string targetId, bool isReverse = false)
        {
            // Keys containing "damage_potion" skip the effect animation entirely, and the
            // coroutine ends without yielding.
            if (!key.Contains("damage_potion"))
            {
                yield return StartCoroutine(GetSlotManager().GetCombatSlot(targetId).CombatParticipant.ActionAnimation.PlayActionAnimation(key, true, true, isReverse));
            }
        }

        public IEnumerator PlayItemAnimation(string key, ChangeView change)
        {
            // The sound is chosen by substring, so any key containing "health_potion" or
            // "damage_potion" matches. Keys with neither still play the animation, just without
            // sound.
            if (key.Contains("health_potion"))
            {
                GameManager.MusicAudioManager.PlaySFX(healthPotionAudio);
            }
            else if (key.Contains("damage_potion"))
            {
                GameManager.MusicAudioManager.PlaySFX(damagePotionAudio);
            }

            yield return StartCoroutine(GetSlotManager().GetCombatSlot(change.targetId).CombatParticipant.ActionAnimation.PlayActionAnimation(key, true, false, false));
        }
    }
}
