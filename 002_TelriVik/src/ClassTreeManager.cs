using System.Collections.Generic;
using System.Linq;
using Extensions;
using TMPro;
using UnityEngine;

/// <summary>
/// Big UI Class we use to drive Talent trees, both class and sub.
///
/// this script is used on the class tree UI object, and it holds the class type, and UI pointers to the talent tree manager.
/// We also have the talent unlock confirmation popup showing and hiding here (TalentUnlockConfirmButton)
///
/// It also manages pushing all talent updates to the talent tree manager. That is the talent window that allows you to change them.
/// </summary>
public class ClassTreeManager : MonoBehaviour
{
    public RaiderClassData.ClassType classType;
    public TalentTreeManager talentTreeManager;
    public List<SubclassTreeManager> subclassTreeManagers;
    public TalentManager currentlySelectedTalent;
    public GameObject TalentUnlockConfirmButton;
    public TMP_Text TalentUnlockConfirmText;
    public EffectInfoManager ToolTipManager;
    
    [SerializeField] 
    private TalentManager talentToUpdate;

    private Dictionary<string, string> AllTalentsDescriptions = new Dictionary<string, string>();

    /// <summary>
    /// on enable
    /// </summary>
    public void OnEnable()
    {
    }

    /// <summary>
    /// Called by the talent manager prefab for each main class tree thats enabled (only the player's class by default, but all on the preview screen!)
    /// This allows us to make the life easier on us. Anytime we need to update our talent manager (talent window) we fire a function in each of these talent
    /// trees for their talents.
    /// </summary>
    public void EnableClassTree()
    {
        currentlySelectedTalent = null;
        TalentUnlockConfirmButton.SetActive(false);
        UpdateTalentManagers(false);
        // The dictionary must be emptied before it is regenerated, because Dictionary.Add throws
        // on a repeated key when this tree is enabled again.
        AllTalentsDescriptions.Clear();
        GenerateTalentDescriptions(classType);
        EnableSubclassTree(null);
    }

    /// <summary>
    /// Goes through all subclass trees to update their talent UI and data.
    ///
    /// You can pass the parameter bool onlyUpdateActiveTalent to only reload the currentlySelectedTalent. This is done on each talent unlock, instead of refreshing the entire tree every time.
    /// 
    /// </summary>
    public void UpdateTalentManagers(bool onlyUpdateActiveTalent = false)
    {
        /*
         * Cycle through all subclass trees and subtalents and updates their UI.
         */
        
        if (onlyUpdateActiveTalent && currentlySelectedTalent)
        {
            Debug.Log("Only updating active talent: " + currentlySelectedTalent.talentData.id);
            currentlySelectedTalent.UpdateTalentProgress(GetTalentFromRaiderByID(currentlySelectedTalent.talentData.ofSubclass , currentlySelectedTalent.talentData.id));
            // A partial refresh happens only when the flag is set and a talent is selected;
            // otherwise the whole tree reloads. After either case the selection is cleared.
            switch (currentlySelectedTalent.talentData.type)
            {
                case (RaiderTalent.TalentType.Main):
                    // A main talent's unlock can change the look of every talent that lists it as
                    // a prerequisite.
                    foreach (TalentManager subtalent in talentTreeManager.activeSubclassTree.subclassTalents.Concat(talentTreeManager.activeSubclassTree.subclassSubtalents).Where(talent => talent.talentData.prerequisites.Contains(currentlySelectedTalent)))
                    {
                        subtalent.UpdateImageColors();
                    }
                    goto default;
                case (RaiderTalent.TalentType.Sub):
                    // A subtalent's unlock affects its siblings, meaning the talents that share
                    // any of its prerequisites. A talent under several such prerequisites is
                    // recoloured more than once.
                    foreach (TalentManager subtalent in currentlySelectedTalent.talentData.prerequisites.SelectMany(prerequisite => talentTreeManager.activeSubclassTree.subclassTalents.Concat(talentTreeManager.activeSubclassTree.subclassSubtalents).Where(talent => talent.talentData.prerequisites.Contains(prerequisite))))
                    {
                        subtalent.UpdateImageColors();
                    }
                    goto default;
                case (RaiderTalent.TalentType.None):
                default:
                    currentlySelectedTalent = null;
                    break;
            }
        }
        else
        {
            // We need this include to show non-yet-legitimatele-visible talents to Raider owners on Preview build
            bool viewOnly = talentTreeManager.IsViewOnly();
            
            foreach (SubclassTreeManager subclassTreeManager in subclassTreeManagers)
            {
                // Each tree is switched on only while its talents refresh and is switched off
                // again. EnableSubclassTree later shows the single active one.
                subclassTreeManager.gameObject.SetActive(true);
                foreach (TalentManager talent in subclassTreeManager.subclassTalents.Concat(subclassTreeManager.subclassSubtalents))
                {
                    // Progress is taken from the raider only when not view-only, a raider class is
                    // loaded and the talent is released. Otherwise LoadTalent works from the
                    // progress the talent already holds.
                    if (!viewOnly && talentTreeManager.newRaiderClass != null && talent.talentData.released)
                    {
                        talent.UpdateTalentProgress(GetTalentFromRaiderByID(talent.talentData.ofSubclass, talent.talentData.id));
                    }
                    talent.LoadTalent();
                }
                subclassTreeManager.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Searches for the talent with the supplied talent id, under the specific subclass. If not found, logs it and returns null.
    /// </summary>
    /// <param name="subclassToSearchIn">Name of the talent subclass to search in for the talent</param>
    /// <param name="talentToSearchFor">The ID of the talent to match</param>
    private CharacterClassTalent GetTalentFromRaiderByID(RaiderSubclass.SubclassType subclassToSearchIn, string talentToSearchFor)
    {
        // Returns null when the raider class or its trees are missing, because the ?. chain yields
        // null.
        CharacterClassTree subclassWithMatchingName = talentTreeManager.newRaiderClass?.trees?.FirstOrDefault(tree => tree.type == subclassToSearchIn.EnumToLowerString());
        if (subclassWithMatchingName == null)
        {
            Debug.Log(
                $"Did not find subclass of {subclassToSearchIn} in current Raider's class \"{talentTreeManager.newRaiderClass?.type}\"");
            return null;
        }

        // Stored ids are compared with the lowercased search id, so only lowercase stored ids can
        // match. The log lists them uppercased.
        CharacterClassTalent talent = subclassWithMatchingName.talents.FirstOrDefault(classTalent => classTalent.id == talentToSearchFor.ToLower());
        if (talent == null)
        {
            Debug.Log("Did not find a Talent Progress in current Raider's class \"" + talentTreeManager.newRaiderClass.type + "\", under subclass \"" + subclassWithMatchingName.type + "\", that matches Talent ID of " + talentToSearchFor + ".\nViable options were: " + string.Join(", ", new List<string>(subclassWithMatchingName.talents.Select(classTalent => classTalent.id.ToUpper()).ToList())) + ".");
        }
        
        return talent;
    }

    /// <summary>
    /// Enables the subclass tree obejct
    /// </summary>
    /// <param name="selectedSubclass"></param>
    public void EnableSubclassTree(SubclassTreeManager selectedSubclass)
    {

        // Choosing the tree that is already active does nothing. Null always runs through and
        // resets the view.
        if (selectedSubclass != null && selectedSubclass == talentTreeManager.activeSubclassTree)
        {
            return;
        }

        // The highlight must be set before activeSubclassTree changes, because
        // HighlightActiveSubclass turns off the current active tree's background.
        HighlightActiveSubclass(selectedSubclass);
        
        if (!selectedSubclass)
        {
            subclassTreeManagers.ForEach(subclassTree =>
            {
                subclassTree.gameObject.SetActive(false);
            });
            
            if (!talentTreeManager.IsViewOnly()) // Making sure the below code doesn't run on Preview or client-side "talent-tree-mock" class trees
            {
                // A default is chosen only when no tree is active yet; an existing choice is kept
                // and shown again.
                if (talentTreeManager.activeSubclassTree == null)
                {
                    // We want to get the only Active subclass in a Raider's class, and set the appropriate tree button to active
                    // But if there isn't one (because it's the raider's first time in the talent tree), then we'll grab the subclass
                    // that they have the highest amount of talents in already
                    
                    List<RaiderSubclass.SubclassType> mostPopularSubclasses = talentTreeManager.GetMostInvestedSubclasses();

                    // Ties go to the first matching tree in the list order.
                    SubclassTreeManager subclassWithActiveTalents = subclassTreeManagers.FirstOrDefault(subclassTree => mostPopularSubclasses.Contains(subclassTree.subclassType));

                    if (subclassWithActiveTalents != null)
                    {
                        // Highlighted again because the earlier call with null highlighted index
                        // 0.
                        HighlightActiveSubclass(subclassWithActiveTalents);
                        talentTreeManager.activeSubclassTree = subclassWithActiveTalents;
                        Debug.Log("Setting most popular subclass tree (" + subclassWithActiveTalents.name + ") as active by default");
                    }
                    else
                    {
                        // Requires at least one subclass tree. Index 0 is already highlighted by
                        // the null call above.
                        talentTreeManager.activeSubclassTree = subclassTreeManagers[0];
                        Debug.Log("Setting first subclass tree (" + subclassTreeManagers[0].name + ") as active by default");
                    }
                }
            }
            else
            {
                // Setting first subclass tree tro currently active one if one isn't detected
                talentTreeManager.activeSubclassTree = subclassTreeManagers[0];
                
                Debug.Log("Setting first subclass tree (" + subclassTreeManagers[0].name + ") as active by default");
            }
        }
        else
        {
            Debug.Log($"Enabling subclass tree for {selectedSubclass.subclassType}");
            
            
            // Disabling activeSubclassTree before setting new one;
            if (talentTreeManager.activeSubclassTree)
            {
                talentTreeManager.activeSubclassTree.gameObject.SetActive(false);
            }

            talentTreeManager.activeSubclassTree = selectedSubclass;
        }
        
        // Setting the active subclass; how we show only one subclass tree at a time
        talentTreeManager.activeSubclassTree.gameObject.SetActive(true);
        
        // Updating all UI elements of the talent tree and how it looks
        talentTreeManager.activeSubclassTree.EnableSubclassTree();
    }

    /// <summary>
    /// Highlights the active subclass button by enabling the selected subclass's Image component to visually show that it's active
    /// </summary>
    /// <param name="selectedSubclass"></param>
    private void HighlightActiveSubclass(SubclassTreeManager selectedSubclass)
    {
        subclassTreeManagers.ForEach(subclassTree =>
        {
            subclassTree.subclassButtonBackground.enabled = false;
        });

        if (!selectedSubclass)
        {
            subclassTreeManagers[0].subclassButtonBackground.enabled = true;
            return;
        }

        if (talentTreeManager.activeSubclassTree)
        {
            talentTreeManager.activeSubclassTree.subclassButtonBackground.enabled = false;
        }
        selectedSubclass.subclassButtonBackground.enabled = true;
    }

    /// <summary>
    /// Selects a talent and shows the confirmation prompt for activating it. If the raider has no class yet, the prompt warns
    /// that activating the talent fixes the raider's class.
    /// </summary>
    /// <param name="selectedTalent"></param>
    public void SetCurrentlySelectedTalent(TalentManager selectedTalent)
    {
        currentlySelectedTalent = selectedTalent;
        // Only the warning line is coloured red. It appears only while the raider has no class,
        // and it names the talent's ofClass.
        TalentUnlockConfirmText.text = talentTreeManager.raiderCurrentClass == RaiderClassData.ClassType.None ? "Do you want to activate this talent?" + string.Format("\n<size=5px><br></size>Once you do, you will become a {0}, and will not be able to select another class.", selectedTalent.talentData.ofClass).AddColor(Color.red) : "Do you want to activate this talent?";
        TalentUnlockConfirmButton.SetActive(true);
    }
    
    /// <summary>
    /// If activating a talent this class tree. Only available if on Preview or Gameplay build
    /// </summary>
    public void ApproveSelectedTalent()
    {
        // Requires a selection made through SetCurrentlySelectedTalent; currentlySelectedTalent
        // must be non-null here.
        currentlySelectedTalent.IncreaseTalentRank();
        TalentUnlockConfirmButton.SetActive(false);
    }

    /// <summary>
    /// When you activate a talent, we show a prompt asking if you are sure. That prompt has options to approve and decline. This function declines the selected talent
    /// and hides the prompt.
    /// </summary>
    public void ClearSelectedTalent()
    {
        currentlySelectedTalent = null;
        TalentUnlockConfirmButton.SetActive(false);
    }
    
    /// <summary>
    /// Clear all the Talent Progress of this Raider's class. In theory used only on Preview builds, so client-side.
    /// </summary>
    public void ClearLocalProgress()
    {
        foreach (SubclassTreeManager subclassTree in subclassTreeManagers)
        {
            Debug.Log($"Clearing talent progress for {subclassTree} subclass");
            foreach (TalentManager talent in subclassTree.subclassTalents)
            {
                talent.ClearTalentProgress();
            }
            foreach (TalentManager subtalent in subclassTree.subclassSubtalents)
            {
                subtalent.ClearTalentProgress();
            }
        }
        
        // Re-enable the subclass to visually clear progress on page
        if (talentTreeManager.activeSubclassTree) talentTreeManager.activeSubclassTree.EnableSubclassTree();
        else EnableSubclassTree(null);
    }

    /// <summary>
    /// Used only client-side for Preview builds.
    /// Populates the Dictionary of ALL Talent Descriptions with all of a class's Talent Descriptions
    /// </summary>
    /// <param name="selectedClass"></param>
    private void GenerateTalentDescriptions(RaiderClassData.ClassType selectedClass)
    {
        List<string> subclassesOfClass = RaiderClassData.GetSubclassesOfClass(selectedClass);

        foreach (string subclassOfClass in subclassesOfClass)
        {
            RaiderSubclass.SubclassType subclassType = RaiderSubclass.GetEnumOfSubclassString(subclassOfClass);
            List<string> subclassTalents = RaiderSubclass.GetTalentsOfSubclass(subclassType);
            
            foreach (string subclassTalent in subclassTalents)
            {
                string tooltipDesc = Tooltips.GetDescription(subclassTalent.ToLower());
                // Falls back to a composed key when the plain id has no description; e.g. class
                // Druid, subclass "Nature", talent "T" gives "ability_talent_druid_nature_t".
                tooltipDesc = tooltipDesc == "" ? Tooltips.GetDescription("ability_talent_" + selectedClass.EnumToLowerString() + "_" + subclassOfClass.ToLower() + "_" + subclassTalent.ToLower()) : tooltipDesc;
                
                // Add throws on a duplicate key, so talent names must be unique across all
                // subclasses of a class.
                AllTalentsDescriptions.Add(subclassTalent, tooltipDesc);
            }
        }
    }

    /// <summary>
    /// Searches the AllTalentsDescriptions Dictionary to find the talent description for the supplied talent identifier.
    /// </summary>
    /// <param name="identifier"></param>
    private string GetTalentDescriptionByIdentifier(string identifier)
    {
        // Returns the first matching value, or null when the identifier is absent.
        foreach (KeyValuePair<string, string> talent in AllTalentsDescriptions.Where(talent => talent.Key == identifier))
        {
            return talent.Value;
        }
        
        // We don't want to send a default 'description' if it doesn't exist
        // And, it may hit this point if we're scrolling through sub-tree talents not in the AllTalentsDescriptions because we only bother to show 'All' based on the class type in which we are browsing
        
        Debug.Log("Key of " + identifier + " not found in Talent Description Dictionary\nViable options were " + string.Join(", ", new List<string>(AllTalentsDescriptions.Keys)));
        return null;
    }

    /// <summary>
    /// calls tooltip manager to show the tooltip of the character talent thats being focused on
    /// </summary>
    public void OpenTooltip(Transform newPos, RaiderTalent talent)
    {
        ToolTipManager.gameObject.SetActive(true);
        // Unreleased talents show "????" in place of their description. A released talent with no
        // entry passes null.
        ToolTipManager.MoveToButtonPosition(newPos, talent.released ? GetTalentDescriptionByIdentifier(talent.id) : "????");
    }
    
    /// <summary>
    /// calls the close function for tooltip manager when all the talent elements
    /// </summary>
    public void CloseToolTip()
    {
        ToolTipManager.gameObject.SetActive(false);
    }
}
