/*
 * Submits the run_away action to the current fight, with a list holding one empty string as its
 * argument.
 */
using System.Collections.Generic;
using Enums;
using UnityEngine;

public class RunAwayAction : MonoBehaviour
{
    public void ConfirmRunAway()
    {
        var combat = Gameplay.Combat.CombatManager.Instance.CurrentFight;
        combat.SetPlayerAction(ECombatActionType.run_away.ToString(), new List<string> { "" });
    }
}
