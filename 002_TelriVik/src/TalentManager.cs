using System.Linq;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Extensions;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives one talent icon: icon loading, rank changes, prerequisite and rival-subtalent rules,
/// arrow colors and tooltips.
/// </summary>
public class TalentManager : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RaiderTalent talentData;
    public ClassTreeManager classTreeManager;
    public SubclassTreeManager subclassTreeManager;
    public LoadSpriteFromURL iconDownloader;
    public Transform toolTipPos;
    public Image iconImage;
    public Image iconBorder;
    public Image[] precursorArrows;

    /// <summary>
    /// Sets Image URL based on talent data when awake.
    /// </summary>
    private void Awake()
    {
        if (talentData.released)
        {
            // The icon file name is built from class, subclass and id in upper case, and it must
            // match the name used in LoadTalent.
            var fileName = "ABILITY_TALENT_" + talentData.ofClass.ToString().ToUpper() + "_" +
                           talentData.ofSubclass.ToString().ToUpper() + "_" + talentData.id.ToUpper() + ".png";
            iconDownloader.url = AssetsConstants.Icon + fileName;
            iconDownloader.downloadCallback = UpdateImageColors;
            if (talentData.type == RaiderTalent.TalentType.Sub)
            {
                // Subtalent icons are drawn 1.45 times larger than main talent icons.
                iconImage.rectTransform.localScale = new Vector3(1.45f, 1.45f, 1.45f);
            }
        }

        // This runs even when the talent is unreleased, so unreleased talents still get their gray
        // locked colors.
        UpdateImageColors();
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// Loads Talent Image from URL Downloader when opening/swapping tabs.
    /// </summary>
    public void LoadTalent()
    {
        // A download starts only when no sprite has loaded yet, so reopening a tab does not fetch
        // the icon again.
        if (talentData.released && !iconDownloader.isLoaded)
        {
            var fileName = "ABILITY_TALENT_" + talentData.ofClass.ToString().ToUpper() + "_" +
                           talentData.ofSubclass.ToString().ToUpper() + "_" + talentData.id.ToUpper() + ".png";
            iconDownloader.DownloadSprite(AssetsConstants.Icon + fileName, UpdateImageColors, null);
            if (talentData.type == RaiderTalent.TalentType.Sub)
            {
                iconImage.rectTransform.localScale = new Vector3(1.45f, 1.45f, 1.45f);
            }
        }

        UpdateImageColors();
    }

    /// <summary>
    /// Checks that the talent is released, not maxed, you have enough points to spend, and prerequisites are satisfied
    /// before calling the IncreaseTalentRank method.
    /// </summary>
    /// <seealso cref="IncreaseTalentRank"/>
    public void TryIncreaseTalentRank()
    {
        // Every condition must hold: the class being viewed is the Raider's own, the talent is
        // released, it is below max rank, enough points remain and its prerequisites are met.
        if (!classTreeManager.talentTreeManager.IsViewOnly() && talentData.released &&
            talentData.currentRank < talentData.maxRank &&
            subclassTreeManager.CheckPointsAvailable() >= talentData.cost && ArePrerequisitesMet())
        {
            // Guild raiders cannot spend points. The talent is only selected here, and the rank is
            // raised later through IncreaseTalentRank.
            if (!GameManager.PlayerRaiders.ActiveRaider.guildRaider)
            {
                classTreeManager.SetCurrentlySelectedTalent(this);
                return;
            }
        }

        // Also reached when every check passes but the raider is a guild raider.
        Debug.Log($"Could not increase talent rank for {talentData.id} (1 or more conditions not met)");
    }

    /// <summary>
    /// Checks individual talent precursors.
    /// </summary>
    /// <returns>True if Raider meets the prerequisites for this talent.</returns>
    /// <seealso cref="ArePrerequisitesMet"/>
    private bool ArePrerequisitesMet()
    {
        if (talentData == null)
        {
            return false;
        }

        // With no non-null prerequisites the talent has no requirements, so it is always allowed.
        if (talentData.prerequisites.Count(prerequisite => prerequisite != null) <= 0)
        {
            return true;
        }

        foreach (var mainTalent in talentData.prerequisites)
        {
            if (mainTalent)
            {
                if (!mainTalent.talentData.unlocked)
                {
                    return false;
                }

                // Every prerequisite is also checked for rival subtalents.
                if (!IsNoRivalSubtalent(mainTalent))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Checks subtalent precursors.
    /// </summary>
    /// <param name="mainTalent">Main Talent reference</param>
    /// <returns>True if subtalent can be increased.</returns>
    private bool IsNoRivalSubtalent(TalentManager mainTalent)
    {
        // The exclusivity rule applies only to subtalents. Main talents skip it.
        if (talentData.type == RaiderTalent.TalentType.Main)
        {
            return true;
        }
        
        // When a main talent has at most one subtalent, there is no rival to exclude.
        if (mainTalent.talentData.subtalents.Count <= 1)
        {
            return true;
        }

        foreach (var subtalent in mainTalent.talentData.subtalents)
        {
            if (subtalent)
            {
                // Any other subtalent of the same main talent that is already unlocked blocks this
                // one, because only one subtalent per branch may hold points.
                if (subtalent.talentData.unlocked && subtalent.talentData.id != talentData.id)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Increase Talent when point is available and prerequisites are met.
    /// </summary>
    /// <seealso cref="TalentManager.TryIncreaseTalentRank"/>
    public void IncreaseTalentRank()
    {
        // The entry is created only on the first rank and updated after that. Both need the rank
        // already raised.
        talentData.unlocked = true;
        talentData.currentRank += 1;
        if (talentData.currentRank == 1)
        {
            CreateNewTalentEntry();
        }
        else
        {
            UpdateExistingTalentEntry();
        }

        // Every rank increase is sent to the backend at once, and the quick-load path is turned
        // on.
        classTreeManager.talentTreeManager.UpdateNewTalentData();
        subclassTreeManager.UpdatePointsAvailable();
        UpdateImageColors();
    }

    /// <summary>
    /// Creates a new talent entry once points are first added
    /// </summary>
    /// <seealso cref="TalentManager.IncreaseTalentRank"/>
    private void CreateNewTalentEntry()
    {
        // When there is no class data yet, a new class is started from this talent, and the
        // Raider's current class is set to the talent's class.
        if (classTreeManager.talentTreeManager.newRaiderClass == null ||
            classTreeManager.talentTreeManager.newRaiderClass.type.IsNullOrWhitespace())
        {
            classTreeManager.talentTreeManager.newRaiderClass = new CharacterClass(talentData.ofClass.ToString())
            {
                trees = new System.Collections.Generic.List<CharacterClassTree>()
                {
                    new CharacterClassTree(talentData.ofSubclass.ToString(),
                        new System.Collections.Generic.List<CharacterClassTalent>()
                        {
                            new CharacterClassTalent(talentData.id, talentData.currentRank)
                        })
                }
            };
            classTreeManager.talentTreeManager.raiderCurrentClass = talentData.ofClass;
        }
        else
        {
            // The subclass tree is added first if missing, so the index lookup just below finds
            // it.
            if (classTreeManager.talentTreeManager.GetIndexOfSubclass(talentData.ofSubclass) == -1)
            {
                classTreeManager.talentTreeManager.newRaiderClass.trees.Add(
                    new CharacterClassTree(talentData.ofSubclass.ToString(),
                        new System.Collections.Generic.List<CharacterClassTalent>()));
            }

            classTreeManager.talentTreeManager.newRaiderClass
                .trees[classTreeManager.talentTreeManager.GetIndexOfSubclass(talentData.ofSubclass)].talents.Add(
                    RaiderTalent.ConvertRaiderTalentToClassTalent(talentData));
        }
    }
    
    /// <summary>
    /// Updates the currently selected talent to show the value of talent points applied
    /// </summary>
    /// <seealso cref="TalentManager.IncreaseTalentRank"/>
    private void UpdateExistingTalentEntry()
    {
        // Only runs when the rank is above one, which means CreateNewTalentEntry has already added
        // this talent's entry.
        classTreeManager.talentTreeManager
            .newRaiderClass.trees[classTreeManager.talentTreeManager.GetIndexOfSubclass(talentData.ofSubclass)]
            .talents[classTreeManager.talentTreeManager
                .GetIndexOfTalent(talentData.id, talentData.ofSubclass)].rank = talentData.currentRank;
    }

    /// <summary>
    /// Turn Talent icon to color white if unlocked or gray if locked
    /// </summary>
    public void UpdateImageColors()
    {
        if (talentData.unlocked)
        {
            if (iconDownloader.isLoaded)
            {
                iconImage.color = UnityEngine.Color.white;
                iconBorder.color = UnityEngine.Color.white;
            }
            else
            {
                // Red marks a talent that is unlocked but whose icon has not loaded.
                iconImage.color = UnityEngine.Color.red;
                iconBorder.color = UnityEngine.Color.red;
            }

            foreach (var arrow in precursorArrows)
            {
                arrow.color = UnityEngine.Color.white;
            }

            return;
        }

        iconImage.color = UnityEngine.Color.gray;
        iconBorder.color = UnityEngine.Color.gray;
        var i = 0;
        // The loop indexes the list by position, so each arrow i lines up with prerequisite i.
        while (i < talentData.prerequisites.Count())
        {
            var precursor = talentData.prerequisites[i];
            // An arrow lights only when the talent is released, its precursor is unlocked and no
            // rival subtalent already holds points.
            precursorArrows[i].color = talentData.released && precursor != null && precursor.talentData.unlocked &&
                                       IsNoRivalSubtalent(precursor)
                ? UnityEngine.Color.white
                : UnityEngine.Color.gray;
            i++;
        }
    }

    /// <summary>
    /// Updates talent name and rank.
    /// </summary>
    /// <param name="classTalentData">Corresponding talent from Raider class data</param>
    public void UpdateTalentProgress(CharacterClassTalent classTalentData)
    {
        if (classTalentData == null)
        {
            return;
        }
        var nameToLoad = Tooltips.GetTalentName(classTalentData.id.ToLower());
        // When the short id has no name, the full ability_talent_class_subclass_id key is tried
        // instead.
        talentData.name = nameToLoad == "" ? Tooltips.GetTalentName($"ability_talent_" +
                                                                                      $"{talentData.ofClass.EnumToLowerString()}_" +
                                                                                      $"{talentData.ofSubclass.EnumToLowerString()}_" +
                                                                                      $"{talentData.id.ToLower()}") 
            : nameToLoad;
        talentData.unlocked = true;
        // Any talent listed in backend data counts as unlocked, so a stored rank of zero or less
        // shows as rank 1.
        talentData.currentRank = classTalentData.rank > 0 ? classTalentData.rank : 1;
    }

    /// <summary>
    /// Resets display variables for view-only mode.
    /// </summary>
    public void ClearTalentProgress()
    {
        // Colors are refreshed here but not in UpdateTalentProgress, so callers of that method
        // must refresh colors themselves.
        talentData.unlocked = false;
        talentData.currentRank = 0;
        UpdateImageColors();
    }

    /// <summary>
    /// Opens the tooltip corresponding to the entered talent.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        classTreeManager.OpenTooltip(toolTipPos, talentData);
    }

    /// <summary>
    /// Closes tooltip when the mouse stops hovering over the talent.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        classTreeManager.CloseToolTip();
    }
}
