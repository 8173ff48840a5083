/*
 * Captures the next key press and binds it to a combat option, stored in PlayerPrefs under the
 * option's enum name. SetKeyToAssign picks the option, and StartToListen activates the object.
 * OnGUI then handles the first KeyDown: Escape cancels, a key already bound to another option is
 * moved to this one, and any other key is saved. After that, OnKeyBindAssigned fires and the
 * object deactivates.
 */
using System;
using Extensions;
using UnityEngine;

public class KeyBindsListener : MonoBehaviour
{
    private string _keybindToAssign;
    private string _keybindToReplace;
    private bool _readyToListen;
    public Action<string> OnKeyBindAssigned;

    public void SetKeyToAssign(Enums.EKeyBindCombatOptions keybind)
    {
        _keybindToAssign = keybind.ToString();
    }

    public void StartToListen()
    {
        gameObject.SetActive(true);
        _readyToListen = true;
    }

    void OnGUI()
    {
        if (_readyToListen)
        {
            var e = Event.current;
            if (e.isKey && e.type == EventType.KeyDown)
            {
                _readyToListen = false;
                if (e.keyCode != KeyCode.Escape)
                {
                    if (!IsKeyAssigned(e.keyCode))
                    {
                        SaveKey(e.keyCode);
                    }
                    else
                    {
                        ReplaceKey(e.keyCode);
                    }
                }

                OnKeyBindAssigned?.Invoke(_keybindToReplace);
                gameObject.SetActive(false);
            }
        }
    }
    void SaveKey(KeyCode key)
    {
        PlayerPrefs.SetString(_keybindToAssign, key.ToString());
    }

    void ReplaceKey(KeyCode keyCode)
    {
        // Deleting before saving leaves only the new option holding the key. For example, a key
        // bound to option A and pressed for option B ends up under B only.
        PlayerPrefs.DeleteKey(_keybindToReplace);
        SaveKey(keyCode);
    }

    /// <summary>
    /// Scans every option name and stops at the first one whose stored key equals this key,
    /// remembering that option in _keybindToReplace. The field is not reset when no match is found.
    /// </summary>
    bool IsKeyAssigned(KeyCode keyCode)
    {
        string[] _indexes = System.Enum.GetNames(typeof(Enums.EKeyBindCombatOptions));
        foreach (string index in _indexes)
        {
            if (PlayerPrefs.GetString(index).Equals(keyCode.ToString()))
            {
                _keybindToReplace = index;
                return true;
            }
        }
        return false;
    }

}
