/*
 * Drives the Raider abilities screen and splits on the current raider's level. Below level 8 the
 * basic-ability buttons are highlighted from the raider's equipped flags and can be toggled. At
 * level 8 or above they are greyed out and the class talent tree takes over. OnEnable sets up the
 * class and talent blocker first, then clears every button before reselecting the equipped ones.
 * Equipping goes from an AbilityMenuUI button through EquipAbility to CanBeEquipped, which
 * enforces the per-level slot count and one ability per trait. Refusals appear in a warning text
 * that hides itself after two seconds.
 */
using System.Collections.Generic;
using TelriVik.Data;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Extensions;


/// <summary>
/// Class with the logic to manage the Raider abilities in the UI and the manager.
/// </summary>
public class AbilitiesMenuManager : MonoBehaviour
{
    #region Private variables

    /// <summary>
    /// The raider shown and edited here is this manager's currentRaider; level, abilities and
    /// classes are read from it.
    /// </summary>
    [SerializeField]
    private InventoryManager inventoryManager;

    /// <summary>
    /// Put on a button's own Image when its ability is equipped; unselectedSprite replaces it when
    /// the ability is unequipped.
    /// </summary>
    [Tooltip("Prefab image for selected ability.")]
    public Sprite selectedSprite;

    [Tooltip("Prefab image for unselected ability.")]
    public Sprite unselectedSprite;

    [Tooltip("Current class the player is viewing in Class Talents menu.")]
    public RaiderClassData.ClassType viewingClass;

    /// <summary>
    /// The four last-ability widgets form the info panel filled by SelectAbilityShowInfo; the
    /// image's parent is the panel container that OnEnable and DisableBasicAbilities switch on and
    /// off.
    /// </summary>
    [Tooltip("Ability image.")]
    public Image lastAbilitySelectedImg;
        
    [Tooltip("Ability description.")]
    public TMP_Text lastAbilityInfoText;

    [Tooltip("Ability title.")]
    public TMP_Text lastAbilityTitleText;

    [Tooltip("Ability costs.")]
    public TMP_Text lastAbilityCostsText;

    /// <summary>
    /// AddAbilitiesToButtons pairs these buttons by index with the raider's abilities list.
    /// </summary>
    [Header("UI")]
    [Tooltip("List of the basic abilities menu buttons.")]
    public List<AbilityMenuUI> basicAbilities = new List<AbilityMenuUI>();

    public GameObject classTalentsMenu;
    public TalentTreeManager talentTreeManager;
    public Canvas BasicAbilitiesCanvas;
    public Canvas TalentTreeCanvas;

    public GameObject talentsBlocker;
    public TMP_Text talentsBlockerTitle;
    public GameObject talentsBlockerDescription;
    public GameObject talentsBlockerButton;

    /// <summary>
    /// Entry i is the level needed to hold i+1 equipped abilities, so the list's count is the most
    /// abilities CanBeEquipped will allow.
    /// </summary>
    [Header("Lvl restrictions")]
    [Tooltip("Levels where the raider can equip a new ability.")]
    [SerializeField]
    private List<int> _unlockLvls;

    [SerializeField]
    private TMP_Text _abilitiesWarningText;
    

    /// <summary>
    /// Level at which basic abilities lock and class talents open; IsRaiderClassLevel compares
    /// against it with &gt;=.
    /// </summary>
    private const int MINIMUM_TALENT_LEVEL = 8;

    #endregion

    #region OnEnable

    private void OnEnable()
    {
        CheckForClasses();
        // Clearing every button first means only abilities equipped on this raider end up
        // highlighted, even if the menu last showed another raider.
        ResetAbilitiesEquipped();
        if (inventoryManager.currentRaider.raiderData.level < MINIMUM_TALENT_LEVEL)
        {
            lastAbilitySelectedImg.transform.parent.gameObject.SetActive(true);
            SetAbilitiesForRaider();
        }
        else
        {
            DisableBasicAbilities();
        }

        // SelectAbilityButton fills the info panel for each equipped ability it highlights, so
        // these lines hide the panel again and it opens empty until the player picks an ability;
        // this also hides the info text set up by DisableBasicAbilities.
        lastAbilitySelectedImg.gameObject.SetActive(false);
        lastAbilityInfoText.gameObject.SetActive(false);
        lastAbilityTitleText.gameObject.SetActive(false);
        lastAbilityCostsText.gameObject.SetActive(false);
        

    }

    #endregion

    #region OnDisable
    private void OnDisable()
    {
    }
    #endregion

    #region Abilities


    /// <summary>
    /// Method to add the abilities to the buttons
    /// </summary>
    public void AddAbilitiesToButtons()
    {
        // Copies by index, so the raider's abilities list must have at least as many entries as
        // basicAbilities, or the indexer throws out of range.
        for (int i = 0; i < basicAbilities.Count; i++)
        {
            basicAbilities[i].currentAbility.ability = inventoryManager.currentRaider.raiderData.abilities[i].ability;
        }
    }

    /// <summary>
    /// Method to reset all Abilities equipped a raider has.
    /// </summary>
    private void ResetAbilitiesEquipped()
    {
        foreach (AbilityMenuUI abilityUI in basicAbilities)
        {
            UnselectAbilityButton(abilityUI);
        }
    }

    /// <summary>
    /// Method to set the Abilities from a Raider.
    /// </summary>
    private void SetAbilitiesForRaider()
    {
        // Each equipped raider ability highlights every button holding an equal ability value;
        // equipped abilities with no matching button are skipped.
        foreach (Abilities playerAbility in inventoryManager.currentRaider.raiderData.abilities)
        {
            if (playerAbility.equipped)
            {
                foreach (AbilityMenuUI abilityUI in basicAbilities)
                {

                    if (playerAbility.ability == abilityUI.currentAbility.ability)
                    {
                        SelectAbilityButton(abilityUI);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Method to select the Ability button equipped in the menu.
    /// </summary>
    /// <param name="abilityButton">The ability to be selected</param>
    private void SelectAbilityButton(AbilityMenuUI abilityButton)
    {
        // Full white restores the icon from the 0.1 alpha that UnselectAbilityButton leaves on it.
        abilityButton.abilitySprite.color = Color.white;
        foreach (Image point in abilityButton.points)
        {
            // Child 0 of each learning point is switched on here and switched off again by
            // UnselectAbilityButton.
            point.transform.GetChild(0).gameObject.SetActive(true);
            abilityButton.GetComponent<Image>().sprite = selectedSprite;
        }

        // Selecting also refreshes the info panel, so the last button selected decides what the
        // panel shows.
        SelectAbilityShowInfo(abilityButton);
    }

    /// <summary>
    /// Method to unselect the Ability button from the menu.
    /// </summary>
    /// <param name="abilityButton">The ability to be unselected</param>
    private void UnselectAbilityButton(AbilityMenuUI abilityButton)
    {
        // Only alpha changes, which fades the icon but keeps its tint; for example, white becomes
        // (1,1,1,0.1).
        Color color = abilityButton.abilitySprite.color;
        color.a = 0.1f;
        abilityButton.abilitySprite.color = color;
        
        for (int i = 0; i < abilityButton.points.Count; i++)
        {
            abilityButton.points[i].transform.GetChild(0).gameObject.SetActive(false);
            abilityButton.GetComponent<Image>().sprite = unselectedSprite;
        }
    }
    #endregion

    #region Equip

    /// <summary>
    /// Method to Equip or Unequip abilities to the Raider if it complies with restrictions.
    /// </summary>
    /// <param name="selectedAbility">The ability being selected</param>
    public void EquipAbility(AbilityMenuUI selectedAbility)
    {
        // At level 8 or above a click does nothing, and the equipped flags are left as they are.
        if (IsRaiderClassLevel())
        {
            return;
        }
        Debug.Log(selectedAbility.currentAbility.ability ?? "");
        // Looks for the raider's entry for this button's ability and toggles it: unequipping needs
        // no check, while equipping must pass CanBeEquipped. With no matching entry, nothing
        // changes.
        foreach (Abilities playerAbility in inventoryManager.currentRaider.raiderData.abilities)
        {
            if (selectedAbility.currentAbility.ability == playerAbility.ability)
            {
                if (playerAbility.equipped)
                {
                    playerAbility.equipped = false;
                    UnselectAbilityButton(selectedAbility);
                    return;
                }
                else
                {
                    if (CanBeEquipped(selectedAbility.currentAbility))
                    {
                        playerAbility.equipped = true;
                        SelectAbilityButton(selectedAbility);
                        return;
                    }
                }
            }
        }
    }

    #endregion
    #region Ability Info

    /// <summary>
    /// Called both on selection and from the info button; for example, an energy cost of 3 produces
    /// "Costs 3 Energy".
    /// </summary>
    public void SelectAbilityShowInfo(AbilityMenuUI abilityButton)
    {

        // At class level only the info text is shown, and it carries the message
        // DisableBasicAbilities wrote instead of ability details.
        if (IsRaiderClassLevel())
        {
            lastAbilityInfoText.gameObject.SetActive(true);
            return;
        }
        lastAbilitySelectedImg.sprite = abilityButton.abilitySprite.sprite;
        lastAbilityInfoText.SetText(abilityButton.currentAbility.GetDescription());
        lastAbilityTitleText.SetText(abilityButton.currentAbility.GetName());
        lastAbilityCostsText.SetText("Costs " + abilityButton.currentAbility.GetEnergyNeeded() + " Energy");


        lastAbilitySelectedImg.gameObject.SetActive(true);
        lastAbilityInfoText.gameObject.SetActive(true);
        lastAbilityTitleText.gameObject.SetActive(true);
        lastAbilityCostsText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Greys out every button after unselecting it; gray replaces the faded colour entirely, alpha
    /// included. The info panel gives way to a message pointing the player to classes.
    /// </summary>
    private void DisableBasicAbilities()
    {
        foreach (AbilityMenuUI abilityMenu in basicAbilities)
        {
            UnselectAbilityButton(abilityMenu);
            abilityMenu.abilitySprite.color = Color.gray;
        }

        lastAbilitySelectedImg.transform.parent.gameObject.SetActive(false);
        lastAbilityTitleText.SetText("");
        lastAbilityTitleText.gameObject.SetActive(false);
        lastAbilityInfoText.text = "Basic abilities are disabled once you reach <b>Level 8</b>. \nGo select a Class, instead!";
        lastAbilityInfoText.gameObject.SetActive(true);
        lastAbilityCostsText.SetText("");
        lastAbilityCostsText.gameObject.SetActive(false);
    }




    #endregion

    #region Abilities restrictions
    /// <summary>
    /// Method that checks all restriction rules for the Raider. Only one ability from each category, and one more ability at each unlock level.
    /// </summary>
    /// <param name="equipAbility">The ability to check for restrictions breach</param>
    /// <returns>Returns <c>true</c> if Ability can be equipped; otherwise, <c>false</c>.</returns>
    private bool CanBeEquipped(Abilities equipAbility)
    {

        // The loop acts at the first i where amountEquipped < i+1, so i equals amountEquipped, the
        // next free slot. With _unlockLvls {2,4,6}, 1 equipped and level 3, i=1 tests 3 >= 4; that
        // fails and warns "only equip 1 ability". At level 5 the same test passes on to the trait
        // check. With 3 or more equipped no i qualifies, and the method returns false with no
        // warning.
        int amountEquipped = inventoryManager.currentRaider.GetNumAbilitiesEquipped();
        for (int i = 0; i < _unlockLvls.Count; i++)
        {
            if(amountEquipped < i+1)
            {
                if (inventoryManager.currentRaider.raiderData.level >= _unlockLvls[i])
                {
                    foreach (Abilities playerAbility in inventoryManager.currentRaider.raiderData.abilities)
                    {
                        if (playerAbility.equipped)
                        {
                            // Two equipped abilities may not share a trait; the ability being
                            // equipped is not flagged yet, so it never matches itself.
                            if (playerAbility.GetTrait() == equipAbility.GetTrait())
                            {
                                CallWarning("You can only equip 1 ability from each category.");
                                return false;
                            }
                        }
                    }
                    // Clears any shown warning at once rather than waiting for the timed hide.
                    _abilitiesWarningText.SetText("");
                    return true;
                }

                // The wording follows the count: plural above one, singular at exactly one, and
                // the first-slot hint with none equipped.
                if (amountEquipped > 1)
                {
                    CallWarning($"Sorry, you can only equip {amountEquipped} abilities at your level");
                }
                else if (amountEquipped == 1)
                {
                    CallWarning($"Sorry, you can only equip {amountEquipped} ability at your level");
                }
                else
                {
                    CallWarning("Sorry, you will be able to equip your first ability at level 2.");
                }

                return false;
            }

        }

        // Reached when amountEquipped is at or past _unlockLvls.Count, meaning every slot is used
        // or the list is empty.
        return false;
    }
    #endregion

    private void CallWarning(string warningText)
    {
        // Cancelling the pending hide first gives each new warning its full two seconds, so an
        // earlier timer cannot clear it.
        CancelInvoke(nameof(HideWarningText));
        _abilitiesWarningText.SetText(warningText);
        Invoke(nameof(HideWarningText),2f);
    }

    private void HideWarningText()
    {
        _abilitiesWarningText.SetText(("")); 
    }

    #region talent tree


    /// <summary>
    /// The class name string is turned into a ClassType and loaded into the talent tree, and the
    /// tree canvas then replaces the basic abilities canvas.
    /// </summary>
    public void SelectClassTree(string classString)
    {
        RaiderClassData.ClassType currentClass = RaiderClassData.GetEnumOfClassString(classString);
        Debug.Log($"Selecting class tree for {currentClass}");
        viewingClass = currentClass;
        talentTreeManager.LoadClassForRaider(currentClass);
        BasicAbilitiesCanvas.enabled = false;
        TalentTreeCanvas.enabled = true;

    }

    private void CheckForClasses()
    {
        // The tree starts hidden each time; CheckTalentTree or SelectClassTree show it later.
        TalentTreeCanvas.enabled = false;
        if (inventoryManager.currentRaider.raiderData.classes.Count > 0)
        {
            // Only the raider's first class is handed to the class UI.
            classTalentsMenu.GetComponent<CharacterClassUIManager>().CharClass = inventoryManager.currentRaider.raiderData.classes[0];
            // The type string is upper-cased before parsing into CharacterClassType; if parsing
            // fails, Classes keeps its previous value.
            if (System.Enum.TryParse(inventoryManager.currentRaider.raiderData.classes[0].type.ToUpper(), out CharacterClassType charClass))
            {
                classTalentsMenu.GetComponent<CharacterClassUIManager>().Classes = charClass;
            }

            classTalentsMenu.GetComponent<CharacterClassUIManager>().BackButton.SetActive(false);
            talentsBlocker.SetActive(false);

        }
        else
        {
            classTalentsMenu.GetComponent<CharacterClassUIManager>().BackButton.SetActive(true);

            talentsBlocker.SetActive(true);
            // A raider at level 8 or above whose talent tree has no current class gets the button
            // and description to proceed. Any other raider without a class sees only the level
            // requirement title.
            if (IsRaiderClassLevel() && talentTreeManager.raiderCurrentClass == RaiderClassData.ClassType.None)
            {
                talentsBlockerButton.SetActive(true);
                talentsBlockerDescription.SetActive(true);
                talentsBlockerTitle.SetText($"You are level {inventoryManager.currentRaider.raiderData.level}");
            }
            else
            {
                talentsBlockerButton.SetActive(false);
                talentsBlockerDescription.SetActive(false);
                talentsBlockerTitle.SetText($"Choose class (requires level {MINIMUM_TALENT_LEVEL})");
            }
        }
    }


    public bool IsRaiderClassLevel()
    {
        return inventoryManager.currentRaider.raiderData.level >= MINIMUM_TALENT_LEVEL;
    }


    public void ConfirmTalentPanel()
    {
        // Guild raiders get the not-allowed message, and the blocker stays up.
        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
        {
            GameManager.LogErrorManager.NotAllowedGuildMessage();
            return;
        }
        talentsBlocker.SetActive(false);
    }

    public void CheckTalentTree()
    {
        // Metadata is refreshed before the class check, and the canvases switch only when the
        // raider has at least one class.
        talentTreeManager.RefreshRaiderMetadata();
        if (inventoryManager.currentRaider.raiderData.classes.Count > 0)
        {

            TalentTreeCanvas.enabled = true;
            BasicAbilitiesCanvas.enabled = false;
        }
    }

    public void DisableTalentTree()
    {
        TalentTreeCanvas.enabled = false;
    }

    #endregion
}
