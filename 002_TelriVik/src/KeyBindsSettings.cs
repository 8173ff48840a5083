/*
 * Manages combat key bindings stored in PlayerPrefs. Each key is an EKeyBindCombatOptions name and
 * each value a KeyCode name. CheckForFirstTimeSession writes the defaults only when no Attack
 * binding is stored, using that one key as the marker of an initialised set. Start connects every
 * option button to the shared listener and subscribes to its assignment event. When the listener
 * reports an option name, the matching option's label is refreshed. Restoring defaults rewrites
 * all prefs and refreshes every label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Enums;

public class KeyBindsSettings:MonoBehaviour
{
    [SerializeField] private KeyBindsListener _keyBindsListener;
    [SerializeField] private List<KeyBindsOption> _keyBindsOptions;

    public static void CheckForFirstTimeSession()
    {
        // If Attack is stored but other bindings are missing, those stay unset because only this
        // key is checked.
        if (PlayerPrefs.HasKey(EKeyBindCombatOptions.Attack.ToString())) return;
        SetDefaultKeyBinds();
    }

    /// <summary>
    /// Overwrites every combat binding. Each combat option gets its own default key.
    /// </summary>
    private static void SetDefaultKeyBinds()
    {
        PlayerPrefs.SetString(EKeyBindCombatOptions.Attack.ToString(), KeyCode.Space.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.NextTarget.ToString(), KeyCode.Tab.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Defend.ToString(), KeyCode.D.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Rune.ToString(), KeyCode.F.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.RunAway.ToString(), KeyCode.P.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill1.ToString(), KeyCode.Alpha1.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill2.ToString(), KeyCode.Alpha2.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill3.ToString(), KeyCode.Alpha3.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill4.ToString(), KeyCode.Alpha4.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill5.ToString(), KeyCode.Alpha5.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill6.ToString(), KeyCode.Alpha6.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill7.ToString(), KeyCode.Alpha7.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Skill8.ToString(), KeyCode.Alpha8.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Consumable1.ToString(), KeyCode.Q.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Consumable2.ToString(), KeyCode.W.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Consumable3.ToString(), KeyCode.E.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Consumable4.ToString(), KeyCode.R.ToString());
        PlayerPrefs.SetString(EKeyBindCombatOptions.Consumable5.ToString(), KeyCode.T.ToString());
    }

    public void RestoreDefaultKeyBinds()
    {
        SetDefaultKeyBinds();
        // Labels are updated after the prefs are rewritten so they show the new defaults.
        foreach (var keyBindOption in _keyBindsOptions)
        {
            keyBindOption.UpdateText();
        }
    }

    private void Start()
    {
        _keyBindsListener.OnKeyBindAssigned += UpdateReplacedKey;
        foreach (var keyBindOption in _keyBindsOptions)
        {
            keyBindOption.SetUpButton(_keyBindsListener);
        }
    }

    private void UpdateReplacedKey(string replacedKey)
    {
        // A null name is ignored. Otherwise every option whose combat option name equals the
        // string is refreshed.
        if (replacedKey != null)
        {
            UpdateKeyBindOption(replacedKey);
        }
    }

    private void UpdateKeyBindOption(String replacedKey)
    {
        foreach (var keyBindOption in _keyBindsOptions)
        {
            // Matching uses the exact, case-sensitive enum name.
            if (keyBindOption.CombatOption.ToString().Equals(replacedKey))
            {
                keyBindOption.UpdateText();
            }
        }
    }
}
