/*
 * Holds a read-only snapshot of one combat effect: its name, type, traits, optional counters and
 * shield values. Log writes part of it as a multi-line text with one "label: value" per line and
 * each trait on its own line. traits must be non-null, because the loop reads its Count.
 */
using System.Collections.Generic;
using TelriVik.GameConstants;
using Extensions;
using UnityEngine;
using Newtonsoft.Json;
using TelriVik.Data;

public class EffectView
{
    public readonly string name, type;
    public readonly List<string> traits;
    public readonly int? turnsRemaining, stacks, interactionsRemaining;
    public readonly int currHP, shieldHP, maxShieldHP;

    #region Internal Functional

    public string Log()
    {
        string log = "effect:" + "\n";
        log += "interactionsRemaining: " + interactionsRemaining + "\n";
        log += "maxShieldHP: " + maxShieldHP + "\n";
        log += "name: " + name + "\n";
        log += "shieldHP: " + shieldHP + "\n";
        log += "traits:" + "\n";
        for (int i = 0; i < traits.Count; i++)
        {
            log += traits[i] + "\n";
        }
        log += "type: " + type + "\n";
        return log;
    }

    #endregion
}
