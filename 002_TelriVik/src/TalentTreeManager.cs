/*
 * Runs the talent tree screen for the current Raider. On enable it builds newRaiderClass from the
 * Raider's first stored class and takes raiderCurrentClass from it. LoadClassForRaider then shows
 * the matching class tree. Talent points come from the Raider's level, minus the cost of the
 * unlocked talents in the active class tree. Each UpdateNewTalentData call sends the whole
 * newRaiderClass to the backend as JSON; the reply triggers a metadata download that replaces the
 * Raider's classes and reruns SetLocalRaiderData. The cleanLoad flag chooses between a full tree
 * rebuild and a quick refresh, and Scroll of Knowledge use goes through a confirmation dialog and
 * a backend call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using Extensions;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class TalentTreeManager : MonoBehaviour
{
    /// <summary>
    /// The class the Raider actually has, or None when it has no class data; IsViewOnly compares it
    /// with the class being viewed.
    /// </summary>
    public RaiderClassData.ClassType raiderCurrentClass;
    public ClassTreeManager activeClassTree;
    [FormerlySerializedAs("activeSubclassName")]
    public SubclassTreeManager activeSubclassTree;
    public List<ClassTreeManager> allClassManagers;
    [FormerlySerializedAs("TalentTreeCanvas")] public Canvas talentTreeCanvas;
    [FormerlySerializedAs("BasicAbilitiesCanvas")] public Canvas basicAbilitiesCanvas;
    /// <summary>
    /// Working class data that TalentManager adds talents to and that SendClassToServer posts.
    /// </summary>
    public CharacterClass newRaiderClass;
    /// <summary>
    /// True makes LoadClassForRaider choose and enable the class tree again. Only
    /// UpdateNewTalentData sets it false, so the load after a talent change just refreshes the
    /// active tree.
    /// </summary>
    [SerializeField] private bool cleanLoad = true;
    [SerializeField] private InventoryManager inventoryManager;
    [SerializeField] private StatsMenuManager statsMenuManager;
    [SerializeField] public AbilitiesMenuManager abilitiesMenuManager;
    [FormerlySerializedAs("_jsonToSend")] [SerializeField]
    private string jsonToSend;
    /// <summary>
    /// This and the next two fields cache the last CalculateTalentPoints result at level 8 or
    /// above.
    /// </summary>
    [SerializeField] private int talentPointsForLevel;
    [SerializeField] private int talentPointsSpent;
    [SerializeField] private int talentPointsAvailable;
    /// <summary>
    /// Total counted by SetScrollsOfKnowledge; CheckScrollUse refuses a reset when this is zero or
    /// less.
    /// </summary>
    [SerializeField] private int scrollsOwned;
    [SerializeField] private TMP_Text scrollsAvailable;
    [SerializeField] private ScrollConfirmation scrollConfirmation;
    [SerializeField] private RaiderData _currentRaiderData;
    /// <summary>
    /// Below this level CalculateTalentPoints returns 0.
    /// </summary>
    private const int MinimumTalentLevel = 8;

    /// <summary>
    ///     Resets the Raider before switching back from Basic Abilities screen to Main Menu.
    /// </summary>
    public void OnEnable()
    {
        // Forces the next load to rebuild trees, hides any open scroll dialog, then rereads the
        // Raider's data.
        cleanLoad = true;
        scrollConfirmation.gameObject.SetActive(false);
        SetLocalRaiderData();
    }

    /// <summary>
    /// Resets viewing class info and clears Raider's class info.
    /// </summary>
    public void OnDisable()
    {
        cleanLoad = true;
        // Clears progress only in the manager for the Raider's own class; with no match, ?. skips
        // the call.
        allClassManagers.FirstOrDefault(classManager => 
                classManager.classType == raiderCurrentClass)?
            .ClearLocalProgress();
        abilitiesMenuManager.viewingClass = RaiderClassData.ClassType.None;
        activeClassTree = null;
        activeSubclassTree = null;
    }

    /// <summary>
    /// Sets local raider data for comparison.
    /// </summary>
    /// <seealso cref="LoadClassForRaider"/>
    private void SetLocalRaiderData()
    {
        // Only the first stored class is used; null or empty classes give a null working class and
        // class None.
        _currentRaiderData = inventoryManager.currentRaider.raiderData;
        newRaiderClass =
            _currentRaiderData.classes != null && _currentRaiderData.classes.Count > 0 ?
                _currentRaiderData.classes[0].CloneClassData() : null;
        raiderCurrentClass = newRaiderClass == null ? RaiderClassData.ClassType.None :
            RaiderClassData.GetEnumOfClassString(newRaiderClass.type);
        // Only while the tree canvas is shown, the previously viewed tree (or else the Raider's
        // own class) is passed to SelectClassTree, so a data refresh redraws the same tree.
        if (talentTreeCanvas.enabled)
        {
            abilitiesMenuManager.SelectClassTree(activeClassTree ? 
                activeClassTree.classType.ToString() : raiderCurrentClass.ToString());
        }
    }

    /// <summary>
    ///     Sets the class based on backend variable.
    /// </summary>
    /// <param name="classToLoad">Class type of raider</param>
    /// <seealso cref="RaiderClassData.GetEnumOfClassString" />
    public void LoadClassForRaider(RaiderClassData.ClassType classToLoad)
    {
        if (cleanLoad)
        {
            Debug.Log($"Executing clean load at {DateTime.Now}");
            // Both are cleared before the search, so if no manager matches classToLoad,
            // activeClassTree stays null.
            activeClassTree = null;
            activeSubclassTree = null;
            // Having no class closes the menu and skips the scroll count.
            if (classToLoad == RaiderClassData.ClassType.None)
            {
                Debug.Log($"No class provided to loader.");
                CloseMenu();
                return;
            }
            // The matching manager is shown and enabled and every other one is hidden; if several
            // match, the last becomes activeClassTree.
            foreach (var classManager in allClassManagers)
            {
                if (classManager.classType == classToLoad)
                {
                    Debug.Log($"Found a match for Class Name of \"{classToLoad}\", setting as Active.");
                    activeClassTree = classManager;
                    classManager.gameObject.SetActive(true);
                    classManager.EnableClassTree();
                }
                else
                {
                    classManager.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Relies on activeClassTree from an earlier clean load, since cleanLoad turns false
            // only after a talent change.
            Debug.Log($"Executing quick load at {DateTime.Now}");
            activeClassTree.UpdateTalentManagers(true);
        }

        // The clean-load branch nulls this above, so after a clean load it is non-null only if
        // EnableClassTree or another caller set it.
        if (activeSubclassTree != null)
        {
            activeSubclassTree.UpdatePointsAvailable();
        }

        SetScrollsOfKnowledge();
    }

    /// <summary>
    /// Checks if Raider's actual class is not the same as the class being viewed.
    /// </summary>
    /// <returns>True if the abilities displayed are not the Raider's</returns>
    /// <seealso cref="ClassTreeManager.UpdateTalentManagers"/>
    public bool IsViewOnly()
    {
        // A Raider with no class is never view-only, so every tree can be edited; a Raider with a
        // class can only edit that class's tree.
        var isViewOnly = raiderCurrentClass != RaiderClassData.ClassType.None && 
                         abilitiesMenuManager.viewingClass != raiderCurrentClass;
        if (isViewOnly)
        {
            Debug.Log($"Raider class is {raiderCurrentClass}, but " +
                      $"Viewing class is {abilitiesMenuManager.viewingClass}");
        }
        return isViewOnly;
    }

    /// <summary>
    ///     Calculates talent points for current Raider level (at or above 8).
    /// </summary>
    /// <returns>Positive integer of maximum number of points to spend, or -1 if not your raider's class</returns>
    public int CalculateTalentPoints()
    {
        if (IsViewOnly())
        {
            // -1 marks view-only, separate from the 0 returned below level 8.
            return -1;
        }

        if (_currentRaiderData.level >= MinimumTalentLevel)
        {
            // Level 8 gives 3 + floor(0/2) = 3; level 13 gives 3 + floor(5/2) = 5. At level 13
            // with 2 points spent, 3 remain. The result goes negative if costs exceed the level's
            // points.
            talentPointsForLevel = 3 + (int)Math.Floor((_currentRaiderData.level - MinimumTalentLevel) / 2d);
            talentPointsSpent = CalculateTalentCosts();
            talentPointsAvailable = talentPointsForLevel - talentPointsSpent;
            return talentPointsAvailable;
        }

        // Below level 8 the cached point fields are left unchanged.
        return 0;
    }

    /// <summary>
    /// Sums talent costs based on the raider's class.
    /// </summary>
    /// <returns>Total number of talent points used between all subclasses</returns>
    private int CalculateTalentCosts()
    {
        // No class means nothing spent. Otherwise it sums the cost of every unlocked talent and
        // subtalent in all subclass trees of activeClassTree, not a tree looked up by
        // raiderCurrentClass.
        return raiderCurrentClass != RaiderClassData.ClassType.None ? 
            activeClassTree.subclassTreeManagers.Sum(subclass => 
                subclass.subclassTalents.Concat(subclass.subclassSubtalents)
                    .Where(talent => talent.talentData.unlocked)
                    .Sum(talent => talent.talentData.cost)) : 0;
    }


    /// <summary>
    ///     Gets the subclass(es) type object based on Raider's backend data.
    /// </summary>
    /// <returns>
    ///     Subclass type of Raider's backend data
    /// </returns>
    public List<RaiderSubclass.SubclassType> GetMostInvestedSubclasses()
    {
        // Guard cases return a one-entry list holding None, never an empty list.
        if (_currentRaiderData == null || raiderCurrentClass == RaiderClassData.ClassType.None || _currentRaiderData.classes.Count <= 0
            || _currentRaiderData.classes[0].trees.Count <= 0)
        {
            return new List<RaiderSubclass.SubclassType>(){ RaiderSubclass.SubclassType.None };
        }
        // Counts talent entries per tree from the downloaded data, not ranks or newRaiderClass.
        // Trees holding 3, 5 and 5 talents give a maximum of 5, so both subclasses with 5 are
        // returned.
        var mostInvestedCount = _currentRaiderData.classes[0].trees.Max(tree => tree.talents.Count);
        return (from tree in _currentRaiderData.classes[0].trees where tree.talents.Count >= mostInvestedCount 
                select RaiderSubclass.GetEnumOfSubclassString(tree.type)).ToList();
    }

    /// <summary>
    /// Returns -1 when there is no working class, it has no trees, or no tree's type maps to the
    /// subclass.
    /// </summary>
    public int GetIndexOfSubclass(RaiderSubclass.SubclassType subclassType)
    {
        if (newRaiderClass == null || newRaiderClass.trees == null)
        {
            return -1;
        }
        return newRaiderClass.trees.FindIndex(tree =>
            RaiderSubclass.GetEnumOfSubclassString(tree.type) == subclassType);
    }
    
    /// <summary>
    /// The subclass tree must already exist, since a -1 subclass index would throw. IDs match
    /// ignoring case because sending lowercases them while TalentManager adds them unchanged.
    /// </summary>
    public int GetIndexOfTalent(string talentID, RaiderSubclass.SubclassType subclassType)
    {
        return newRaiderClass.trees[GetIndexOfSubclass(subclassType)].talents.FindIndex(talent =>
            string.Equals(talent.id, talentID, StringComparison.CurrentCultureIgnoreCase));
    }

    public void UpdateNewTalentData()
    {
        // Makes the next LoadClassForRaider a quick refresh that keeps the active tree.
        cleanLoad = false;
        SendClassToServer(newRaiderClass);
    }

    public void CloseMenu()
    {
        // Resets the view state the same way as OnDisable, then swaps back to the basic abilities
        // canvas.
        cleanLoad = true;
        abilitiesMenuManager.viewingClass = RaiderClassData.ClassType.None;
        activeClassTree = null;
        activeSubclassTree = null;
        talentTreeCanvas.enabled = false;
        basicAbilitiesCanvas.enabled = true;
    }

    private void SetScrollsOfKnowledge()
    {
        // The total is unbound stash scrolls plus scrolls bound to this Raider's token; guild
        // Raiders get no bound count.
        scrollsOwned = 0;
        var scrollsForRaider = 0;
        if (GameManager.StashCurrency.Stash.BoundProducts != null)
        {
            GameManager.StashCurrency.Stash.BoundProducts.TryGetValue(
                _currentRaiderData.tokenId.ToString(), out var foundObject);
            if (!GameManager.PlayerRaiders.ActiveRaider.guildRaider && foundObject != null)
            {
                foundObject.TryGetValue("GAME_SCROLL_OF_KNOWLEDGE_0002", out scrollsForRaider);
            }
        }
        if (GameManager.StashCurrency.Stash.ProductsStash != null)
        {
            GameManager.StashCurrency.Stash.ProductsStash.TryGetValue("GAME_SCROLL_OF_KNOWLEDGE_0002", out var found);
            // With 2 scrolls in the stash and 1 bound, scrollsOwned is 3 and "x3" is shown.
            scrollsOwned = found + scrollsForRaider;
            scrollsAvailable.text = $"x{found + scrollsForRaider}";
        }
        else if (GameManager.StashCurrency.Stash.BoundProducts != null)
        {
            GameManager.StashCurrency.Stash.BoundProducts[_currentRaiderData.tokenId.ToString()]
                .TryGetValue("GAME_SCROLL_OF_KNOWLEDGE_0002", out var _);
            // With no product stash, only the bound count is used.
            scrollsOwned = scrollsForRaider;
            scrollsAvailable.text = $"x{scrollsForRaider}";
        }
        else
        {
            // With neither stash known, the count is 0, which makes CheckScrollUse refuse.
            scrollsOwned = 0;
            scrollsAvailable.text = "x???";
        }
    }

    public void CheckScrollUse()
    {
        // No scrolls turns the counter red and no class turns the points text red. Otherwise the
        // dialog opens with ConfirmScrollUse as its callback.
        if (scrollsOwned <= 0)
        {
            scrollsAvailable.text = scrollsAvailable.text.AddColor(Color.red);
        }
        else if (raiderCurrentClass == RaiderClassData.ClassType.None)
        {
            activeSubclassTree.talentPointsText.text =
                activeSubclassTree.talentPointsText.text.AddColor(Color.red);
        }
        else
        {
            scrollConfirmation.ClassReset(true, ConfirmScrollUse);
        }
    }

    /// <summary>
    /// Sends the command to the backend to use the Scroll of Knowledge for the specified Raider.
    /// </summary>
    public void ConfirmScrollUse()
    {
        // Both reset choices are sent as lowercased text of their values.
        var (resetClass, resetPoints) = scrollConfirmation.GetResetStatus();
        ServiceLocator.Get<BackendService>().UseScrollOfKnowledge(_currentRaiderData.tokenId,
            resetClass.ToString().ToLower(), resetPoints.ToString().ToLower(),
            HandleScrollSuccess, HandleScrollError);
    }

    /// <summary>
    /// Resets the talent tree manager to a clean slate and clears talent progress locally.
    /// </summary>
    /// <seealso cref="ConfirmScrollUse"/>
    public void HandleScrollSuccess()
    {
        // After a reset, local progress is cleared and the Raider data is downloaded again, so
        // SetLocalRaiderData rebuilds from the server. The belt is then unequipped and stats are
        // reset.
        cleanLoad = true;
        allClassManagers.Find(classManager => 
                classManager.classType == raiderCurrentClass)?
            .ClearLocalProgress();
        RefreshRaiderMetadata();
        inventoryManager.inventoryMenuManager.UnequipItem(ESlot.Belt);
        statsMenuManager.ResetStats();
    }

    /// <summary>
    /// Displays error from scroll use attempt.
    /// </summary>
    /// <param name="txt">Text of error received.</param>
    /// <seealso cref="ConfirmScrollUse"/>
    private void HandleScrollError(string txt)
    {
        // Needs activeSubclassTree to be set, since the error replaces its points text.
        activeSubclassTree.talentPointsText.text = txt;
    }

    private void SendClassToServer(CharacterClass raiderClasses)
    {
        // Starts with an empty list, so a null class still sends a payload with no classes.
        var newClassList = new RaiderClasses() { classes = new List<CharacterClass>() };
        if (raiderClasses != null)
        {
            newClassList.classes = ConvertCharacterClassToLowercase(raiderClasses);
        }

        // When the backend finishes the update it calls RefreshRaiderMetadata, so local data then
        // follows the server.
        jsonToSend = JsonConvert.SerializeObject(newClassList);
        Debug.Log($"Sending JSON for {GameManager.PlayerRaiders.ActiveRaider.raiderData.name}: {jsonToSend}");
        ServiceLocator.Get<BackendService>().UpdateRaiderClass(
            GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), jsonToSend, RefreshRaiderMetadata);
    }
    
    private static List<CharacterClass> ConvertCharacterClassToLowercase(CharacterClass characterClass)
    {
        // Lowercases the passed object in place; it is newRaiderClass itself, so the working copy
        // stays lowercase after each send.
        characterClass.type = characterClass.type.ToLower();
        foreach (var tree in characterClass.trees)
        {
            tree.type = tree.type.ToLower();
            foreach (var talent in tree.talents)
            {
                talent.id = talent.id.ToLower();
            }
        }
        // Wraps the single class in the one-entry list that RaiderClasses holds.
        var listOfClassData = new List<CharacterClass>{ characterClass };
        return listOfClassData;
    }

    public void RefreshRaiderMetadata()
    {
        Debug.Log($"Getting fresh Raider Metadata for {GameManager.PlayerRaiders.ActiveRaider.raiderData.name}");
        ServiceLocator.Get<BackendService>().DownloadRaiderData(
            GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), UpdateRaiderMetadata);
    }

    private void UpdateRaiderMetadata(string downloadedRaiderMetaData)
    {
        // Only classes are taken from the download. They replace the inventory Raider's classes
        // before SetLocalRaiderData rebuilds newRaiderClass and raiderCurrentClass from them.
        var newClasses = JsonUtility.FromJson<RaiderData>(downloadedRaiderMetaData).classes;
        Debug.Log($"Received JSON for {GameManager.PlayerRaiders.ActiveRaider.raiderData.name}: {JsonConvert.SerializeObject(newClasses)}");
        inventoryManager.currentRaider.raiderData.classes = newClasses;
        SetLocalRaiderData();
    }
}
