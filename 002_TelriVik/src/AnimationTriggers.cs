using UnityEngine;

/// <summary>
/// Class used to communicate between the mimic animations and CombatParticipant
/// </summary>
public class AnimationTriggers : MonoBehaviour
{
    [SerializeField] private CombatParticipant _combatParticipant;

    public void AttackStarted()
    {
        // The animation event may fire before a participant is assigned, and then it does nothing.
        if (_combatParticipant != null)
        {
            _combatParticipant.PlayAttackAnimation();
        }
    }
}
