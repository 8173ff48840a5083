/*
 * Drives one raider class-tree panel. It shows the remaining talent points read from
 * CharacterClassUIManager, binds a CharacterClassTree's talent ids onto two ordered button lists
 * (main and sub), fetches each bound talent's icon, and marks buttons unlocked from a list of ids.
 * AssignTalentsIDs must run before UnlockById or SendUnlockedTalent, because it fills the button
 * ids and the raiderClassTree field that those methods read. Saving goes back through
 * CharacterClassUIManager: a clicked talent is wrapped in a one-talent tree, merged there, and
 * then the stored class data is refreshed. SetUIColors only swaps sprites on arrow and talent
 * images.
 */
using TelriVik;
using GameConstants = TelriVik.GameConstants;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaiderClassTreeManager : MonoBehaviour
{
    /// <summary>
    /// Main talent buttons. Position i shows raiderClassTree.talents[i], so this order must match
    /// the tree's talent order.
    /// </summary>
    public List<CharacterTalentUI> talentsUI = new();
    /// <summary>
    /// Sub-talent buttons. Position i shows raiderClassTree.talents[6 + i], so the first six tree
    /// entries are read as main-talent slots.
    /// </summary>
    public List<CharacterTalentUI> subTalentsUI = new();

    /// <summary>
    /// Supplies the point count and the class enum, and owns the saved class data that
    /// SendUnlockedTalent and UpdateJson write into.
    /// </summary>
    public CharacterClassUIManager CharacterClassUIManager;

    public TMP_Text talentPointsText;
    public TMP_Text talentClassText;

    public Color unlockedLineColor;
    public Color lockedLineColor;

    public string jsonSerialized;

    // Class Tree
    public CharacterClassTree raiderClassTree;

    // Arrows
    [Header("-Arrows-")]
    [SerializeField] private List<Image> arrowsUp;
    [SerializeField] private List<Image> arrowsDown;
    [SerializeField] private List<Image> arrowsLeft;
    [SerializeField] private List<Image> arrowsRight;
    [SerializeField] private List<Image> arrowsRightUp;
    [SerializeField] private List<Image> arrowsRightDown;
    [SerializeField] private List<Image> arrowsLeftUp;
    [SerializeField] private List<Image> arrowsLeftDown;



    /// <summary>
    /// Refreshes the point text whenever the panel becomes active, so a count that changed while
    /// the panel was hidden shows at once.
    /// </summary>
    private void OnEnable()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Only exactly 1 takes the singular: 1 gives "1 talent point remaining", while 0 or 3 give
        // "points".
        string pointWord = CharacterClassUIManager.talentPoints == 1 ? "point" : "points";

        talentPointsText.text = $"{CharacterClassUIManager.talentPoints} talent {pointWord} remaining";
    }




    public void DisableTexts()
    {
        talentClassText.gameObject.SetActive(false);
        talentPointsText.gameObject.SetActive(false);
    }

    public void EnableTexts()
    {
        talentClassText.gameObject.SetActive(true);
        talentPointsText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads the corresponding type of Character Class Tree and IDs
    /// </summary>
    /// <param name="classTree"></param>
    public void AssignTalentsIDs(CharacterClassTree classTree)
    {
        raiderClassTree = classTree;

        for (int i = 0; i < talentsUI.Count; i++)
        {
            // Overwrites each button's id and resets it to locked, so calling this again with
            // another tree carries no unlocks over from the previous one. The tree's talents list
            // needs at least talentsUI.Count entries, or the index throws.
            talentsUI[i].TalentId = raiderClassTree.talents[i].id;

            // Ids starting with "tbd_" skip the download. Otherwise the path is the parts
            // upper-cased and joined by underscores; for example class Mage, type "fire", id
            // "blast" gives Icon + "ABILITY_TALENT_MAGE_FIRE_BLAST.png".
            if (!talentsUI[i].TalentId.StartsWith("tbd_"))
                talentsUI[i].iconDownloader.DownloadSprite(GameConstants.AssetsConstants.Icon + "ABILITY_TALENT_"
                    + CharacterClassUIManager.Classes.ToString().ToUpper() + "_" + raiderClassTree.type.ToUpper() + "_"
                    + raiderClassTree.talents[i].id.ToUpper() + ".png", null, null);

            talentsUI[i].Unlocked = false;
            talentsUI[i].UpdateUIOnLocked();
        }

        for (int i = 0; i < subTalentsUI.Count; i++)
        {
            // With three sub-talents this reads tree entries 6, 7 and 8, so the tree needs 6 +
            // subTalentsUI.Count entries.
            subTalentsUI[i].TalentId = raiderClassTree.talents[6 + i].id;

            if (!subTalentsUI[i].TalentId.StartsWith("tbd_"))
                subTalentsUI[i].iconDownloader.DownloadSprite(GameConstants.AssetsConstants.Icon + "ABILITY_TALENT_"
                    + CharacterClassUIManager.Classes.ToString().ToUpper() + "_" + raiderClassTree.type.ToUpper() + "_"
                    + raiderClassTree.talents[6 + i].id.ToUpper() + ".png", null, null);

            subTalentsUI[i].Unlocked = false;
            subTalentsUI[i].UpdateUIOnLocked();
        }
    }

    /// <summary>
    /// For each button, scans the id list. A match calls UnlockedTalent and stops the scan. Each
    /// non-matching id seen while the button is still locked re-applies the locked look. With an
    /// empty list, no button is touched and all keep their current state. Ids found in neither
    /// button list are ignored.
    /// </summary>
    public void UnlockById(List<string> talentsIds)
    {
        for (int i = 0; i < talentsUI.Count; i++)
        {
            for (int j = 0; j < talentsIds.Count; j++)
            {
                if (talentsIds[j] == talentsUI[i].TalentId)
                {
                    talentsUI[i].UnlockedTalent();
                    break;
                }
                else if (!talentsUI[i].Unlocked)
                {
                    talentsUI[i].UpdateUIOnLocked();
                }
            }
        }

        // Same pass for the sub-talent buttons, matched against the same id list.
        for (int t = 0; t < subTalentsUI.Count; t++)
        {
            for (int j = 0; j < talentsIds.Count; j++)
            {
                if (talentsIds[j] == subTalentsUI[t].TalentId)
                {
                    subTalentsUI[t].UnlockedTalent();
                    break;
                }
                else if (!subTalentsUI[t].Unlocked)
                {
                    subTalentsUI[t].UpdateUIOnLocked();
                }
            }
        }
    }

    #region SaveAndLoadCharClass

    /// <summary>
    /// Save a Character Class for when the player clicks on a Talent, then 
    /// saves it in the database. It is called in a CharacterTalentUI component.
    /// </summary>
    /// <param name="talentId"></param>
    public void SendUnlockedTalent(string talentId)
    {
        // Adds just the unlocked talent ID
        List<CharacterClassTalent> unlockedTalents = new List<CharacterClassTalent>();
        // Only the clicked talent is sent, with 0 as the second constructor argument. Merging it
        // with earlier unlocks is left to AddTalentToCharClasses.
        unlockedTalents.Add(new CharacterClassTalent(talentId, 0));

        // Adds it to list of Classes with all the talents unlocked from this class
        CharacterClassUIManager.AddTalentToCharClasses(new CharacterClassTree(raiderClassTree.type, unlockedTalents));
        // Runs after the merge so that the refresh includes the new talent.
        UpdateJson();
    }

    /// <summary>
    /// To update the Json saved in the database after a Talent button is pressed, 
    /// it is connected with an event on CharacterClassUIManager
    /// </summary>
    public void UpdateJson()
    {
        // Delegates entirely to AddUnexistedClass on the class manager; nothing here writes data
        // itself.
        CharacterClassUIManager.AddUnexistedClass();
    }

    #endregion SaveAndLoadCharClass

    /// <summary>
    /// Sets the Image components of the arrows and talents with the Sprites passed
    /// </summary>
    public void SetUIColors(Sprite arrowUpS, Sprite arrowDownS, Sprite arrowLeftS, Sprite arrowRightS, Sprite arrowRightUpS, Sprite arrowRightDownS, Sprite arrowLeftUpS, Sprite arrowLeftDownS, Sprite talentS, Sprite subtalentS)
    {
        // Each arrow list takes the single sprite for its direction. An empty list is simply
        // skipped.
        foreach (Image arrow in arrowsUp)
            arrow.sprite = arrowUpS;

        foreach (Image arrow in arrowsDown)
            arrow.sprite = arrowDownS;

        foreach (Image arrow in arrowsLeft)
            arrow.sprite = arrowLeftS;

        foreach (Image arrow in arrowsRight)
            arrow.sprite = arrowRightS;

        foreach (Image arrow in arrowsRightUp)
            arrow.sprite = arrowRightUpS;

        foreach (Image arrow in arrowsRightDown)
            arrow.sprite = arrowRightDownS;

        foreach (Image arrow in arrowsLeftUp)
            arrow.sprite = arrowLeftUpS;

        foreach (Image arrow in arrowsLeftDown)
            arrow.sprite = arrowLeftDownS;

        // Talent and sub-talent buttons take the sprite on their own Image component, which each
        // must have or GetComponent returns null and the assignment throws.
        foreach (CharacterTalentUI talent in talentsUI)
            talent.GetComponent<Image>().sprite = talentS;

        foreach (CharacterTalentUI subTalent in subTalentsUI)
            subTalent.GetComponent<Image>().sprite = subtalentS;
    }
}
