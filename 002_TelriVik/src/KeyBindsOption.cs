/*
 * Shows one row of the key binding screen, with the key stored for its combat option. On click it
 * asks the shared KeyBindsListener for a new key and subscribes UpdateKeyBindCallback. The
 * callback unsubscribes itself once the listener reports, so it refreshes the text once per click.
 */
using Extensions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyBindsOption : MonoBehaviour
{
    private KeyBindsListener _keyBindsListener;

    [SerializeField] private Enums.EKeyBindCombatOptions _combatOption;
    public Enums.EKeyBindCombatOptions CombatOption => _combatOption;

    [Space]
    [SerializeField] private Button _button;
    [SerializeField] private TextMeshProUGUI _keyText;

    private void Awake()
    {
        UpdateText();
    }

    public void SetUpButton(KeyBindsListener keyBindsListener)
    {
        _keyBindsListener = keyBindsListener;
        _button.onClick.AddListener(() =>
        {
            _keyBindsListener.OnKeyBindAssigned += UpdateKeyBindCallback;
            OnButtonClick(keyBindsListener);
        });
    }

    public void UpdateText()
    {
        // Shows "Empty" when no key is stored for this option.
        _keyText.text = PlayerPrefs.GetString(_combatOption.ToString(), "Empty").SimplifyKeyBind();
    }

    /// <summary>
    /// The name of the replaced option is not used here, so only this row's text is refreshed.
    /// </summary>
    void UpdateKeyBindCallback(string keybindReplaced)
    {
        _keyBindsListener.OnKeyBindAssigned -= UpdateKeyBindCallback;
        UpdateText();
    }

    public void OnButtonClick(KeyBindsListener keyBindsListener)
    {
        keyBindsListener.SetKeyToAssign(_combatOption);
        keyBindsListener.StartToListen();
    }
}
