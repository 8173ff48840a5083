/*
 * Drives the raider's combat action bar. It reads key bindings from PlayerPrefs, builds attack,
 * defend, ability, rune, run-away and consumable buttons for the raider whose turn it is, and
 * routes key presses to those buttons' click handlers. Awake loads the bindings, SetUp stores the
 * scene UI and slot manager and builds the buttons once, and UpdateUI rebuilds them for each later
 * turn. Every built button is also registered in a dictionary keyed by action type, which
 * UpdateButtons uses to enable or disable buttons from the allowed actions for the next raider. It
 * also plays hit and aura animations on participants found through the slot manager.
 */
using TelriVik.Data;
using TelriVik.GameServices;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gameplay.Combat
{
    public class RaiderCombatUI : BaseCombatUI
    {
        /// <summary>
        /// Pool of ability buttons; EnableAbilities reuses these by index and appends clones of
        /// abilityButton when a raider has more skills than the pool holds.
        /// </summary>
        [SerializeField] private List<CombatActionButton> AllAbilityButtons = new List<CombatActionButton>();
        [SerializeField] private CombatActionButton _basicAttackButton;
        [SerializeField] private CombatActionButton _defendButton;
        [SerializeField] private CombatActionButton _runeButton;
        [SerializeField] private CombatActionButton _runAwayButton;
        /// <summary>
        /// Template that extra ability buttons are cloned from, placed under the same parent.
        /// </summary>
        [SerializeField] private CombatActionButton abilityButton;
        public UnityEngine.UI.Button potionsButton;
        [Space]
        [SerializeField] private Canvas _consumablesCanvas;
        [SerializeField] private Transform _consumablesPanel;
        [SerializeField] private GameObject _consumableButtonPrefab;

        /// <summary>
        /// Set to true by EnableRune when a knick-knack item is equipped.
        /// </summary>
        private bool _runeEquiped = false;
        public CombatSlotManager SlotManager { get; private set; }
        private UI.CombatSceneUI _combatUI;

        /// <summary>
        /// Maps an action type string (attack, defend, skill name, rune action type, run_away,
        /// lowercased consumable key) to its button, so UpdateButtons can find the button for each
        /// allowed action.
        /// </summary>
        private Dictionary<string, CombatActionButton> _buttonsDictionary = new Dictionary<string, CombatActionButton>();

        /// <summary>
        /// Filled once on the first CreateConsumableButtons call and reused afterwards; index i is
        /// bound to the Consumable(i+1) key option.
        /// </summary>
        private List<CombatActionButton> _allConsumableButtons = new List<CombatActionButton>();

        private KeyCode _attackKey;
        private KeyCode _nextTargetKey;
        private KeyCode _ability1Key;
        private KeyCode _ability2Key;
        private KeyCode _ability3Key;
        private KeyCode _ability4Key;
        private KeyCode _ability5Key;
        private KeyCode _ability6Key;

        private KeyCode _runeKey;
        private KeyCode _runAwayKey;
        private KeyCode _defendKey;
        /// <summary>
        /// Holds five bindings, but ListenForPlayerPossibleInput only checks the first four.
        /// </summary>
        private List<KeyCode> _consumablesKeys = new List<KeyCode>();

        /// <summary>
        /// Raised when the next-target key is pressed; the null-conditional call means nothing
        /// happens if nobody has subscribed.
        /// </summary>
        public static System.Action NextTargetPressed;

        /// <summary>
        /// Evaluated on every access, so SetUp must have supplied SlotManager before any attack
        /// animation is requested.
        /// </summary>
        private Animator _localAnimator => SlotManager.GetLocalRaiderSlot().CombatParticipant.Animator;
        /// <summary>
        /// Animator trigger hash for the "DoLocalAttack" parameter, computed once and handed to the
        /// base class as the basic-attack trigger.
        /// </summary>
        private static readonly int DoLocalAttack = Animator.StringToHash(nameof(DoLocalAttack));

        protected override CombatSlotManager GetSlotManager()
        {
            return SlotManager;
        }

        protected override int GetBasicAttackCode()
        {
            return DoLocalAttack;
        }
        /// <summary>
        /// Ignores the change and always returns the local raider's animator.
        /// </summary>
        protected override Animator GetMyAnimator(ChangeView change)
        {
            return _localAnimator;
        }
        /// <summary>
        /// Returns null when no slot matches the combat ID, which callers such as
        /// PlayTakeDamageAnimation check before use.
        /// </summary>
        protected override Animator GetMyAnimator(string combatID)
        {
            var slot = SlotManager.GetCombatSlot(combatID);
            if (slot != null)
            {
                return slot.CombatParticipant.Animator;
            }

            return null;
        }

        /// <summary>
        /// Only a hit triggers the take-damage animation, and only on the target's animator; misses
        /// and unknown targets do nothing.
        /// </summary>
        public void PlayTakeDamageAnimation(ChangeView change)
        {
            if (change.isHit)
            {
                var animator = GetMyAnimator(change.targetId);
                if (animator != null)
                {
                    animator.SetTrigger(TakeDamage);
                }
            }
        }


        public void PlayAuraAnimation(string targetId, EffectView changeEffect)
        {
            SlotManager.GetCombatSlot(targetId).CombatParticipant.AuraAnimation.PlayAuraAnimation(changeEffect.type);
        }
        public void StopAuraAnimation(string targetId)
        {
            SlotManager.GetCombatSlot(targetId).CombatParticipant.AuraAnimation.StopAnimation();
        }
        /// <summary>
        /// Bindings are loaded before any input polling, and the consumables panel is hidden until
        /// the player opens it.
        /// </summary>
        private void Awake()
        {
            AssignKeyBinds();
            _consumablesCanvas.enabled = false;
        }
        /// <summary>
        /// Each binding is read from PlayerPrefs under the option's enum name; a missing entry
        /// defaults to "None", which parses to KeyCode.None. Enum.Parse throws ArgumentException if
        /// a stored value is not a KeyCode name.
        /// </summary>
        private void AssignKeyBinds()
        {
            _attackKey = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Attack.ToString(), "None"));
            _nextTargetKey = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.NextTarget.ToString(), "None"));
            _defendKey = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Defend.ToString(), "None"));
            _runeKey = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Rune.ToString(), "None"));
            _runAwayKey = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.RunAway.ToString(), "None"));
            _ability1Key = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Skill1.ToString(), "None"));
            _ability2Key = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Skill2.ToString(), "None"));
            _ability3Key = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Skill3.ToString(), "None"));
            _ability4Key = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Skill4.ToString(), "None"));
            _ability5Key = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Skill5.ToString(), "None"));
            _ability6Key = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Skill6.ToString(), "None"));

            _consumablesKeys = new List<KeyCode>
            {
                (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Consumable1.ToString(), "None")),
                (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Consumable2.ToString(), "None")),
                (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Consumable3.ToString(), "None")),
                (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Consumable4.ToString(), "None")),
                (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(Enums.EKeyBindCombatOptions.Consumable5.ToString(), "None")),
            };
        }

        /// <summary>
        /// Must run before UpdateUI or UpdateButtons, since both depend on the scene UI and the
        /// dictionary built here.
        /// </summary>
        public void SetUp(UI.CombatSceneUI combatUI, CombatSlotManager combatSlotManager)
        {
            _combatUI = combatUI;
            SlotManager = combatSlotManager;
            SetUpButtons();
        }

        /// <summary>
        /// Rebuilds every button for the raider whose turn it is. The dictionary is cleared first
        /// because each step below registers buttons with Add, which throws on a key that is
        /// already present.
        /// </summary>
        public void UpdateUI()
        {
            _buttonsDictionary.Clear();
            var raider = CombatManager.Instance.GetLoadedRaiderForCurrentTurn();

            // Shows the main-hand weapon's icon only when a weapon is equipped and that icon
            // exists; otherwise the icon is cleared so an earlier raider's weapon is not left
            // showing.
            if (_combatUI.WeaponEquiped && raider.GetEquippedItem(ESlot.Main_Hand).iconTexture != null)
            {
                _basicAttackButton.SetUpButtonIcon(raider.GetEquippedItem(ESlot.Main_Hand).iconTexture);
            }
            else
            {
                _basicAttackButton.SetUpButtonIcon(null);
            }
            _buttonsDictionary.Add(Enums.ECombatActionType.attack.ToString(), _basicAttackButton);
            _buttonsDictionary.Add(Enums.ECombatActionType.defend.ToString(), _defendButton);

            EnableAbilities();
            CreateConsumableButtons();
            UpdateButtonsShortcuts();
            EnableRune();
            EnableRunAway();
        }

        /// <summary>
        /// One-time setup: wires the attack and defend click handlers, then registers and
        /// configures the remaining buttons the same way UpdateUI does.
        /// </summary>
        private void SetUpButtons()
        {
            _basicAttackButton.SetUpBasicAttackButton(_combatUI, Enums.ECombatActionType.attack.ToString());
            _defendButton.SetUpDefendButton(_combatUI, Enums.ECombatActionType.defend.ToString());
            _buttonsDictionary.Add(Enums.ECombatActionType.attack.ToString(), _basicAttackButton);
            _buttonsDictionary.Add(Enums.ECombatActionType.defend.ToString(), _defendButton);

            var raider = CombatManager.Instance.GetLoadedRaiderForCurrentTurn();
            if (_combatUI.WeaponEquiped && raider.GetEquippedItem(ESlot.Main_Hand).iconTexture != null)
            {
                _basicAttackButton.SetUpButtonIcon(raider.GetEquippedItem(ESlot.Main_Hand).iconTexture);
            }

            EnableAbilities();
            CreateConsumableButtons();
            UpdateButtonsShortcuts();
            EnableRune();
            EnableRunAway();
        }

        /// <summary>
        /// Enables or disables registered buttons from the action list of the party member whose
        /// tokenId equals the next raider's turn ID. An empty turn ID returns before int.Parse is
        /// reached.
        /// </summary>
        public void UpdateButtons()
        {
            if (CombatManager.Instance.CurrentFight.NextRaiderTurnID == "") return;

            List<CombatAction> availableActions = null;
            for (int i = 0; i < GameManager.Dungeon.CurrentResponse.eventData.party1.Count; i++)
            {
                if (GameManager.Dungeon.CurrentResponse.eventData.party1[i].tokenId == int.Parse(CombatManager.Instance.CurrentFight.NextRaiderTurnID))
                {
                    availableActions = GameManager.Dungeon.CurrentResponse.eventData.party1[i].actions;
                    break;
                }
            }

            // Action types with no registered button are skipped, and an action whose
            // interactableUI has no value leaves its button in its current state.
            foreach (var action in availableActions)
            {
                if (_buttonsDictionary.ContainsKey(action.type))
                {
                    CombatActionButton button = _buttonsDictionary[action.type];
                    if (action.interactableUI.HasValue)
                    {
                        if (action.interactableUI.Value)
                        {
                            button.EnableButton();
                        }
                        else
                        {
                            button.DisableButton();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the attack, defend, ability, rune and consumable buttons, for example while no
        /// player input should be accepted.
        /// </summary>
        public void DisableButtons()
        {
            _basicAttackButton.DisableButton();
            _defendButton.DisableButton();
            foreach (var item in AllAbilityButtons)
            {
                item.DisableButton();
            }
            _runeButton.DisableButton();
            foreach (var item in _allConsumableButtons)
            {
                item.DisableButton();
            }
        }

        /// <summary>
        /// Refreshes the shortcut label of the fixed and ability buttons; consumable labels are
        /// refreshed inside CreateConsumableButtons.
        /// </summary>
        private void UpdateButtonsShortcuts()
        {
            _basicAttackButton.UpdateShortcutText();
            _defendButton.UpdateShortcutText();
            _runeButton.UpdateShortcutText();
            _runAwayButton.UpdateShortcutText();

            foreach (var item in AllAbilityButtons)
            {
                item.UpdateShortcutText();
            }
        }

        /// <summary>
        /// Builds or refreshes one button per consumable key, showing the stash balance for that
        /// key, or "0" when the balance has no entry. The first call instantiates the buttons;
        /// later calls reuse them in the same order.
        /// </summary>
        private void CreateConsumableButtons()
        {
            string[] keys = { potion_mhp, potion_bhp, potion_mdp, potion_bdp };
            var balance = GameManager.StashCurrency.Balance;

            if (_allConsumableButtons != null && _allConsumableButtons.Count > 0)
            {
                // The loop stops at whichever runs out first, the keys or the existing buttons, so
                // a shorter pool is never indexed past its end.
                for (int i = 0; i < keys.Length && i < _allConsumableButtons.Count; i++)
                {
                    if (!balance.BalanceCurrency.TryGetValue(keys[i], out string value))
                    {
                        value = "0";
                    }
                    // Registered under the lowercased key, the same form passed to the button as
                    // its action type.
                    _buttonsDictionary.Add(keys[i].ToLower(), _allConsumableButtons[i]);
                    _allConsumableButtons[i].SetUpConsumableButton(keys[i].ToLower(), _combatUI, value, () =>
                    {
                        _consumablesCanvas.enabled = false;
                    });

                    var button = _allConsumableButtons[i];
                    // Binds button i to the Consumable(i+1) key option, e.g. index 2 gets
                    // Consumable3.
                    if (i == 0)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable1);
                    }
                    if (i == 1)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable2);
                    }
                    if (i == 2)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable3);
                    }
                    if (i == 3)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable4);
                    }
                    if (i == 4)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable5);
                    }
                    _allConsumableButtons[i].UpdateShortcutText();
                }
            }
            else
            {
                _allConsumableButtons = new List<CombatActionButton>();
                foreach (var key in keys)
                {
                    if (!balance.BalanceCurrency.TryGetValue(key, out string value))
                    {
                        value = "0";
                    }
                    // New buttons go under the consumables panel; clicking any of them closes the
                    // consumables canvas.
                    var go = Instantiate(_consumableButtonPrefab, _consumablesPanel).GetComponent<CombatActionButton>();
                    go.SetUpConsumableButton(key.ToLower(), _combatUI, value, () =>
                    {
                        _consumablesCanvas.enabled = false;
                    });
                    _buttonsDictionary.Add(key.ToLower(), go);

                    var button = go;
                    // The list count before adding equals this button's index, so the first button
                    // created gets Consumable1, the second Consumable2, and so on.
                    if (_allConsumableButtons.Count == 0)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable1);
                    }
                    if (_allConsumableButtons.Count == 1)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable2);
                    }
                    if (_allConsumableButtons.Count == 2)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable3);
                    }
                    if (_allConsumableButtons.Count == 3)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable4);
                    }
                    if (_allConsumableButtons.Count == 4)
                    {
                        button.SetCombatOption(Enums.EKeyBindCombatOptions.Consumable5);
                    }
                    go.UpdateShortcutText();
                    _allConsumableButtons.Add(go);
                }
            }
        }
        /// <summary>
        /// Hides the whole ability pool, then shows and configures one button per skill, so buttons
        /// left over from a raider with more skills stay hidden.
        /// </summary>
        private void EnableAbilities()
        {
            var raider = CombatManager.Instance.GetLoadedRaiderForCurrentTurn();
            var aura = CombatManager.Instance.GetParticipantViewForCurrentTurn();
            for (int i = 0; i < AllAbilityButtons.Count; i++)
            {
                AllAbilityButtons[i].gameObject.SetActive(false);
            }

            // A raider with at least one class uses the unique talents from the turn's participant
            // view; otherwise the raider's equipped abilities are used.
            var skills = raider.raiderData.classes.Count > 0 ?
                aura.GetAllUniqueTalents() :
                raider.raiderData.GetAbilitiesEquipped().Select(x => x.ability).ToList();

            var index = 0;
            for (int i = 0; i < skills.Count; i++)
            {
                CombatActionButton button = null;
                if (AllAbilityButtons.Count > index)
                {
                    button = AllAbilityButtons[index];
                }
                else
                {
                    // Clones are added to the pool so they are reused on later turns instead of
                    // being created again.
                    button = Instantiate(abilityButton, abilityButton.gameObject.transform.parent);
                    AllAbilityButtons.Add(button);
                }
                button.SetUpAbilityButton(_combatUI, skills[i]);
                // Skill i gets the Skill(i+1) key option when that enum name exists; if it does
                // not, TryParse fails and the button keeps no key option.
                if (Enum.TryParse(($"Skill{i + 1}").ToString(), out Enums.EKeyBindCombatOptions combatOption))
                {
                    button.SetCombatOption(combatOption);
                }
                // The skill string is the dictionary key, so it must match the action type that
                // UpdateButtons receives for that skill.
                _buttonsDictionary.Add(skills[i], button);
                button.name = $"Skill{i + 1}Button";
                button.gameObject.SetActive(true);
                index++;
            }
        }

        /// <summary>
        /// Uses the item in the KnickKnack slot; when one is present, the rune button is set up
        /// with the item's combat action type and registered under that type so it can be enabled
        /// by name.
        /// </summary>
        private void EnableRune()
        {
            var item = CombatManager.Instance.GetLoadedRaiderForCurrentTurn().GetEquippedItem(ESlot.KnickKnack);
            if (item != null)
            {
                _runeButton.SetUpRuneButton(_combatUI, item.combatAction.type);
                _runeEquiped = true;
                _buttonsDictionary.Add(item.combatAction.type, _runeButton);
            }
            else
            {
                // With no item equipped the icon is cleared and nothing is registered, so
                // UpdateButtons never enables the rune button.
                _runeButton.SetUpButtonIcon(null);
            }
        }

        /// <summary>
        /// Run away is always enabled and registered on every setup, regardless of the raider's
        /// gear.
        /// </summary>
        private void EnableRunAway()
        {
            _runAwayButton.EnableButton();
            _buttonsDictionary.Add(Enums.ECombatActionType.run_away.ToString(), _runAwayButton);
        }

        /// <summary>
        /// Simulates a click only when the button currently accepts input, so a shortcut key cannot
        /// start an action that the UI has disabled.
        /// </summary>
        static void InvokeAbilityIfInteractable(CombatActionButton button)
        {
            if (button.CombatButton.interactable)
            {
                button.CombatButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// GetKeyDown is true only in the frame the key goes down, so this must be called every
        /// frame. The else-if chain handles at most one binding per frame, in the order written, so
        /// when two actions share a key the earlier one wins.
        /// </summary>
        public void ListenForPlayerPossibleInput()
        {
            if (Input.GetKeyDown(_attackKey))
            {
                if (_basicAttackButton.CombatButton.interactable)
                {
                    _basicAttackButton.CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_nextTargetKey))
            {
                NextTargetPressed?.Invoke();
            }
            else if (Input.GetKeyDown(_ability1Key))
            {
                // Keys 1 to 6 map to the first six buttons in the ability pool by position.
                InvokeAbilityIfInteractable(AllAbilityButtons[0]);
            }
            else if (Input.GetKeyDown(_ability2Key))
            {
                InvokeAbilityIfInteractable(AllAbilityButtons[1]);
            }
            else if (Input.GetKeyDown(_ability3Key))
            {
                InvokeAbilityIfInteractable(AllAbilityButtons[2]);
            }
            else if (Input.GetKeyDown(_ability4Key))
            {
                InvokeAbilityIfInteractable(AllAbilityButtons[3]);
            }
            else if (Input.GetKeyDown(_ability5Key))
            {
                InvokeAbilityIfInteractable(AllAbilityButtons[4]);
            }
            else if (Input.GetKeyDown(_ability6Key))
            {
                InvokeAbilityIfInteractable(AllAbilityButtons[5]);
            }
            else if (Input.GetKeyDown(_runeKey))
            {
                if (_runeButton.CombatButton.interactable)
                {
                    _runeButton.CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_runAwayKey))
            {
                if (_runAwayButton.CombatButton.interactable)
                {
                    _runAwayButton.CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_defendKey))
            {
                if (_defendButton.CombatButton.interactable)
                {
                    _defendButton.CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_consumablesKeys[0]))
            {
                // The count check skips the press when fewer consumable buttons exist than this
                // key's index requires.
                if (_allConsumableButtons.Count > 0 && _allConsumableButtons[0].CombatButton.interactable)
                {
                    _allConsumableButtons[0].CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_consumablesKeys[1]))
            {
                if (_allConsumableButtons.Count > 1 && _allConsumableButtons[1].CombatButton.interactable)
                {
                    _allConsumableButtons[1].CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_consumablesKeys[2]))
            {
                if (_allConsumableButtons.Count > 2 && _allConsumableButtons[2].CombatButton.interactable)
                {
                    _allConsumableButtons[2].CombatButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(_consumablesKeys[3]))
            {
                if (_allConsumableButtons.Count > 3 && _allConsumableButtons[3].CombatButton.interactable)
                {
                    _allConsumableButtons[3].CombatButton.onClick.Invoke();
                }
            }
        }

        /// <summary>
        /// Flips the consumables canvas on or off.
        /// </summary>
        public void TogglePotionsPanel()
        {
            _consumablesCanvas.enabled = !_consumablesCanvas.enabled;
        }
    }
}
