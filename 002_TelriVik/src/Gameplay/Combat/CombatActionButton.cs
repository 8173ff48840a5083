/*
 * Runs one combat action button: basic attack, defend, ability, rune or consumable. A SetUp method
 * stores the combat UI and the action string, and consumables also get listeners, an icon and a
 * stock count. A press marks the button as selected and reports the action and the local raider's
 * combat id to the combat slots. If a different action was selected before, the press first asks
 * the UI to refresh the raider buttons. Consumable buttons also count down whenever the slots
 * report this action as executed. Hovering shows an ability or potion description.
 */
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Extensions;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Gameplay.Combat
{
    public class CombatActionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Enums.EKeyBindCombatOptions _combatOption;
        [SerializeField] private Button _button;
        [SerializeField] private Image _buttonIcon;
        [SerializeField] private LoadSpriteFromURL _spriteLoader;
        [SerializeField] private Transform _descriptionPos;
        [SerializeField] private TextMeshProUGUI _shortcut;
        [SerializeField] private TextMeshProUGUI _amount;
        [SerializeField] private Color _selectedImagesColor;
        [SerializeField] private Color _disabledImagesColor;
        [SerializeField] private Color _disabledTextColor;
        
        private CombatSceneUI _combatUI;
        public Button CombatButton => _button;
        /// <summary>
        /// Identifier passed to PlayerActionSelected and matched against executed actions.
        /// Consumables store it in lower case.
        /// </summary>
        public string Action { get; private set; }
        
        private void Awake()
        {
            // Every button starts non-interactable until a SetUp or EnableButton call turns it on.
            DisableButton();
        }

        public void CombatActionButtonPressed()
        {
            // Refreshing the raider buttons only on a change keeps a repeat press of the same
            // action from redoing that work. The button is still selected and reported again
            // either way.
            if (!CombatManager.Instance.CombatSlots.CurrentSelectedAction.Equals(Action))
            {
                _combatUI.UpdateRaiderButtons();
            }
            SelectButton();
            CombatManager.Instance.CombatSlots.PlayerActionSelected(Action,
                CombatManager.Instance.CombatSlots.GetLocalRaiderSlot().CombatParticipant.Participant.combatId);
        }

        public void SetUpButtonIcon(Texture2D texture)
        {
            // A null texture hides the icon instead of building a sprite.
            if (texture == null)
            {
                _buttonIcon.enabled = false;
                return;
            }
            
            _buttonIcon.enabled = true;
            // Builds a sprite from the whole texture with its pivot at the centre.
            _buttonIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            _buttonIcon.color = Color.white;
        }

        public void SetUpBasicAttackButton(CombatSceneUI combatUI, string attackString)
        {
            _combatUI = combatUI;
            Action = attackString;
            // Every new player turn presses this button in code, so the basic attack becomes the
            // selected action by default each turn.
            CombatManager.Instance.CurrentFight.OnNewPlayerTurn += CombatActionButtonPressed;
        }
        
        public void SetUpDefendButton(CombatSceneUI combatUI, string defendAction)
        {
            _combatUI = combatUI;
            Action = defendAction;
        }
        
        public void SetUpAbilityButton(CombatSceneUI combatUI, string ability)
        {
            _combatUI = combatUI;
            Action = ability;
            _buttonIcon.sprite = GameManager.Combat.CombatActions.GetCombatIcon(ability);
            _buttonIcon.preserveAspect = true;
            _buttonIcon.enabled = true;
        }

        public void SetUpRuneButton(CombatSceneUI combatUI, string rune)
        {
            _combatUI = combatUI;
            _button.interactable = true;
            Action = rune;
            _buttonIcon.sprite = GameManager.Combat.CombatActions.GetCombatIcon(rune);
            _buttonIcon.enabled = true;
        }
        
        public void SetUpConsumableButton(string potion, CombatSceneUI combatUI, string amount, System.Action buttonPressCallBack = null)
        {
            _combatUI = combatUI;
            // Clearing the listeners first means that calling this setup again leaves one press
            // handler instead of stacking duplicates.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(CombatActionButtonPressed);
            if (buttonPressCallBack != null)
            {
                // The extra callback runs after CombatActionButtonPressed, because listeners run
                // in the order they were added.
                _button.onClick.AddListener(() => buttonPressCallBack());
            }

            // The stock counter drops whenever any caster executes this action.
            CombatManager.Instance.CombatSlots.ActionExecuted -= ListenForPotionUsage;
            // Removing the handler before adding it keeps a single subscription even when the
            // button is set up again.
            CombatManager.Instance.CombatSlots.ActionExecuted += ListenForPotionUsage;

            // Lower-casing means "MINOR_HEALTH_POTION" is stored as "minor_health_potion".
            // Executed actions must use that form to reduce the counter.
            Action = potion.ToLower();
            
            // The icon path is the currency asset root plus the lower-cased potion name and
            // ".png".
            _spriteLoader.DownloadSprite(AssetsConstants.Currencies + potion.ToLower() + ".png");
            _amount.text = amount;
            
            // amount must be integer text, because int.Parse throws on anything else. A stock of 0
            // or less leaves the button disabled.
            if (int.Parse(amount) > 0)
            {
                EnableButton();
            }
            else
            {
                DisableButton();
            }
        }
        
        /// <summary>
        /// Reacts to every executed action from any caster or target. Only the action string
        /// decides whether the counter drops.
        /// </summary>
        private void ListenForPotionUsage(string caster, string target, string action)
        {
            if (action == Action)
            {
                ReduceAmount();
            }
        }

        public void SetCombatOption(Enums.EKeyBindCombatOptions combatOption)
        {
            _combatOption = combatOption;
        }

        public void EnableButton()
        {
            _button.interactable = true;
            // The target graphic goes back to white in both enable and disable, which clears the
            // tint left by SelectButton. Only the icon and the texts show the disabled state.
            _button.targetGraphic.color = Color.white;
            
            // The icon is tinted only when it has a sprite.
            if (_buttonIcon != null && _buttonIcon.sprite != null)
            {
                _buttonIcon.color = Color.white;
            }

            if (_shortcut != null)
            {
                _shortcut.color = Color.white;
            }

            if (_amount != null)
            {
                _amount.color = Color.white;
            }
        }
        
        private void SelectButton()
        {
            _button.targetGraphic.color = _selectedImagesColor;
        }
        
        public void DisableButton()
        {
            _button.interactable = false;
            _button.targetGraphic.color = Color.white;
            
            if (_buttonIcon != null && _buttonIcon.sprite != null)
            {
                _buttonIcon.color = _disabledImagesColor;
            }
            
            if (_shortcut != null)
            {
                _shortcut.color = _disabledTextColor;
            }

            if (_amount)
            {
                _amount.color = _disabledTextColor;
            }
        }
        
        public void UpdateShortcutText()
        {
            // The key binding is read from PlayerPrefs under the option's enum name. A missing
            // entry gives an empty string before SimplifyKeyBind is applied.
            _shortcut.text = PlayerPrefs.GetString(_combatOption.ToString(), "").SimplifyKeyBind();
        }
        
        private void ReduceAmount()
        {
            if (_amount != null)
            {
                // Parses the shown text and writes back one less; for example, "3" becomes "2".
                _amount.text = (int.Parse(_amount.text)-1).ToString();
            }
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_combatUI != null && _descriptionPos != null)
            {
                // An ability description takes priority. A stash potion description is only used
                // when no ability matches Action.
                var potion = _combatUI.GetAbilityDescriptionByIdentifier(Action);
                if (potion != null)
                {
                    _combatUI.effectInfoShower.gameObject.SetActive(true);
                    _combatUI.effectInfoShower.GetComponent<EffectInfoManager>().MoveToButtonPosition(_descriptionPos, potion);
                }
                else
                {
                    var currency = GameManager.StashCurrency.GetPotionByIdentifier(Action);
                    if (currency != null)
                    {
                        _combatUI.effectInfoShower.gameObject.SetActive(true);
                        _combatUI.effectInfoShower.GetComponent<EffectInfoManager>().MoveToButtonPosition(_descriptionPos, currency.description);
                    }
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_combatUI != null)
            {
                // Hides the shared info panel without checking whether this button was the one
                // that opened it.
                _combatUI.effectInfoShower.gameObject.SetActive(false);
            }
        }
    }
}
