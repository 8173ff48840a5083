/*
 * Runs the class talent-tree screen. OnEnable clears the cached descriptions and trees and hides
 * the unlock confirm button. SelectClassTree brings one tree forward by matching
 * CharacterClassTrees against the ClassButtonImg and ClassTree lists by index.
 * AddTalentToCharClasses merges picked talents into CharClass. AddUnexistedClass stores a copy of
 * that class on the active raider and sends the raider's whole class list to the backend as JSON.
 * Tooltips read descriptions cached by AddDescription, and pointsForLevel turns the raider's level
 * into spendable talent points.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.GameServices.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterClassUIManager : MonoBehaviour
{
    public CharacterClassType Classes;
    public int talentPoints;
    public CharacterClass CharClass; 
    public Image LogoImg;
    public Image TitleImg;
    public GameObject BackButton;
    public CharacterTalentUI SelectedTalentToUnlock;
    [SerializeField] private string _jsonToSend;
    [SerializeField] private List<Sprite> _bgc;
    [SerializeField] private Image _talentBg;
    public GameObject TalentUnlockConfirmButton;

    //Tier System
    private const int MINIMUM_TALENT_LEVEL = 8;

    //Tooltips
    public EffectInfoManager ToolTipManager;

    //Canvas
    public Canvas TalentTreeCanvas;
    public Canvas BasicAbilitiesCanvas;

    [Header("-Arrow Sprites-")]
    [SerializeField] private List<Sprite> _arrowsUp;
    [SerializeField] private List<Sprite> _arrowsDown;
    [SerializeField] private List<Sprite> _arrowsLeft;
    [SerializeField] private List<Sprite> _arrowsRight;
    [SerializeField] private List<Sprite> _arrowsRightUp;
    [SerializeField] private List<Sprite> _arrowsRightDown;
    [SerializeField] private List<Sprite> _arrowsLeftUp;
    [SerializeField] private List<Sprite> _arrowsLeftDown;

    [Header("-Overlay Sprites-")]
    [SerializeField] private List<Sprite> _oTalentSp;
    [SerializeField] private List<Sprite> _oSubtalentSp;

    /// <summary>
    /// Index i here must line up with ClassButtonImg[i] and ClassTree[i], since SelectClassTree
    /// walks all three lists with the same index.
    /// </summary>
    public List<CharacterClassTree> CharacterClassTrees = new List<CharacterClassTree>();

    public List<GameObject> ClassButtonImg = new List<GameObject>();
    public List<TMP_Text> ClassButtonText = new List<TMP_Text>();
    public List<Button> ClassButton = new List<Button>();
    public List<GameObject> ClassTree = new List<GameObject>();

    public List<Sprite> ClassesLogos = new List<Sprite>();
    public List<Sprite> ClassesTitle = new List<Sprite>();

    /// <summary>
    /// Keys are lowercased talent types. Dictionary.Add throws on a duplicate key, so the Clear in
    /// OnEnable keeps entries from piling up when the screen is enabled again.
    /// </summary>
    [SerializeField] private Dictionary<string, string> _allTalentsDescriptions = new Dictionary<string, string>();

    public void OnEnable()
    {
        _allTalentsDescriptions.Clear();
        CharacterClassTrees.Clear();
        TalentUnlockConfirmButton.SetActive(false);
        SetCurrentClass();
    }

    public void SelectClassTree(string type)
    {
        for (int i = 0; i < CharacterClassTrees.Count; i++)
        {
            if (type == CharacterClassTrees[i].type)
            {
                // For the chosen tree, last sibling puts it after its siblings in UI draw order,
                // so it draws on top. Its texts are enabled and its UI refreshed.
                ClassButtonImg[i].SetActive(true);
                ClassTree[i].GetComponent<RaiderClassTreeManager>().EnableTexts();
                ClassTree[i].transform.SetAsLastSibling();
                ClassTree[i].GetComponent<RaiderClassTreeManager>().UpdateUI();
            }
            else
            {
                // Every other tree loses its highlight and texts and moves to first sibling, so it
                // draws behind.
                ClassButtonImg[i].SetActive(false);
                ClassTree[i].GetComponent<RaiderClassTreeManager>().DisableTexts();
                ClassTree[i].transform.SetAsFirstSibling();
            }
        }
    }

    public void AddTalentToCharClasses(CharacterClassTree tree)
    {
        // The class type is rebuilt from the Classes enum name, lowercased, on every call.
        CharClass.type = Classes.ToString().ToLower();

        for (int i = 0; i < CharClass.trees.Count; i++)
        {
            if (CharClass.trees[i].type == tree.type)
            {
                // Only the incoming tree's first talent is merged. CharacterClassTalent defines no
                // Equals, so Contains matches only the same instance.
                if (!CharClass.trees[i].talents.Contains(tree.talents[0]))
                {
                    CharClass.trees[i].talents.Add(tree.talents[0]);
                }

                // Returning here leaves BackButton untouched. The button is hidden only when a new
                // tree is appended.
                return;
            }
        }

        // An unmatched tree type is appended as the same object, so later changes to the caller's
        // tree show up in CharClass.
        CharClass.trees.Add(tree);

        BackButton.SetActive(false);
    }

    public void AddUnexistedClass()
    {
        //INSERTAR CLASE EN EL JSON
        if (GameManager.PlayerRaiders.ActiveRaider.raiderData.classes.Count > 0)
        {
            // Only slot 0 is used: an existing first class is overwritten, otherwise one is added.
            // The clone is shallow, so the stored class still shares its trees list with
            // CharClass.
            GameManager.PlayerRaiders.ActiveRaider.raiderData.classes[0] = CharClass.CloneClassData();
        }
        else
        {
            GameManager.PlayerRaiders.ActiveRaider.raiderData.classes.Add(CharClass.CloneClassData());
        }
        // Serialization happens after the store, so the payload includes the class just written.
        CreateJsonFromClass();
    }

    public void CloseMenu()
    {
        foreach (var tree in ClassTree)
        {
            // All trees are reactivated before the talent canvas is hidden and the basic abilities
            // canvas is shown.
            tree.SetActive(true);
        }
        TalentTreeCanvas.enabled = false;
        BasicAbilitiesCanvas.enabled = true;
    }

    //TALENT UNLOCK
    public void UnlockTalent()
    {
        // Relies on SelectedTalentToUnlock having been set before the confirm button is pressed.
        SelectedTalentToUnlock.UnlockTalent();
        TalentUnlockConfirmButton.SetActive(false);
    }


    //TOOLTIP
    private string GetTalentDescriptionByIdentifier(string identifier)
    {
        // Linear scan keyed on exact string match; returns null when the id has no cached
        // description.
        foreach (KeyValuePair<string, string> desc in _allTalentsDescriptions)
        {
            if (desc.Key == identifier)
            {
                return desc.Value;
            }
        }
        return null;
    }

    public void OpenTooltip(Transform newPos, string talentId)
    {
        string description = GetTalentDescriptionByIdentifier(talentId);
        ToolTipManager.gameObject.SetActive(true);
        // Only an empty description shows the "????" placeholder. A missing id yields null, which
        // is passed on unchanged.
        if (description == "")
        {
            ToolTipManager.MoveToButtonPosition(newPos, "????");
        }
        else
        {
            ToolTipManager.MoveToButtonPosition(newPos, description);
        }
        
    }

    public void CloseToolTip()
    {
        ToolTipManager.gameObject.SetActive(false);
    }

    private void SetCurrentClass()
    {
    }

    /// <summary>
    /// Below level 8 the result is always 0. From level 8 on it is 3 plus one point per two further
    /// levels, minus talents already unlocked. For example, level 11 with 1 unlocked gives 3 +
    /// floor(1.5) - 1 = 3. The result goes negative if more talents are unlocked than earned.
    /// </summary>
    public static int pointsForLevel(int level, int talentsUnlocked)
    {
        if (level >= MINIMUM_TALENT_LEVEL)
        {
            return (int)(3 + Math.Floor((level - MINIMUM_TALENT_LEVEL) / 2f)) - talentsUnlocked;
        }
        return 0;
    }

    private void AddDescription(List<CharacterClassTalent> newTalents, string talentType)
    {
        // The talent starts at rank 0, and its id and description key use the same lowercased
        // type, so tooltip lookups must pass lowercased ids.
        CharacterClassTalent talent = new CharacterClassTalent(talentType.ToLower(), 0);
        newTalents.Add(talent);
        _allTalentsDescriptions.Add(talentType.ToLower(), Tooltips.GetDescription(talentType.ToLower()));
    }

    private void CheckTalentPoints(int talentsUnlocked)
    {
        // Points always come from the active raider's current level.
        talentPoints = pointsForLevel(GameManager.PlayerRaiders.ActiveRaider.raiderData.level,talentsUnlocked);
    }
    private void UnlockTalentsPrev()
    {
        // Ids from all trees are flattened into one list, and every tree manager receives the
        // whole list.
        List<string> talentsUnlocked = new List<string>();
        for (int i = 0; i < CharClass.trees.Count; i++)
        {
            for (int t = 0; t < CharClass.trees[i].talents.Count; t++)
            {
                talentsUnlocked.Add(CharClass.trees[i].talents[t].id);
            }
        }

        for (int i = 0; i < ClassTree.Count; i++)
        {
            ClassTree[i].GetComponent<RaiderClassTreeManager>().UnlockById(talentsUnlocked);
        }
    }

    private void CreateJsonFromClass()
    {
        RaiderClasses raiderClasses = new RaiderClasses();
        // The raider's own classes list is assigned by reference, not copied.
        raiderClasses.classes = GameManager.PlayerRaiders.ActiveRaider.raiderData.classes;
        _jsonToSend = JsonConvert.SerializeObject(raiderClasses);
        Debug.Log(_jsonToSend);

        // The raider's token id identifies the record, and the completion callback is empty, so
        // nothing runs after the request finishes.
        ServiceLocator.Get<BackendService>().UpdateRaiderClass(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), _jsonToSend, () => { });
    }
}
