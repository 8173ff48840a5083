using Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows points left, or the view-only notice, for one subclass of the active class tree.
/// </summary>
public class SubclassTreeManager : MonoBehaviour
{
    public TalentTreeManager talentTreeManager;
    public RaiderSubclass.SubclassType subclassType;
    public Image subclassButtonBackground;
    public TMP_Text talentPointsText;
    public System.Collections.Generic.List<TalentManager> subclassTalents;
    public System.Collections.Generic.List<TalentManager> subclassSubtalents;

    private void OnEnable()
    {
    }

    /// <summary>
    ///     Activates subclass canvas and checks how many points are left.
    /// </summary>
    /// <seealso cref="UpdatePointsAvailable" />
    public void EnableSubclassTree()
    {
        UpdatePointsAvailable();
    }

    /// <summary>
    ///     Checks how many talent points are left before displaying the active subclass' points.
    /// </summary>
    public void UpdatePointsAvailable()
    {
        if (!talentTreeManager.IsViewOnly())
        {
            var talentPointsAvailable = CheckPointsAvailable();
            // Yellow means points remain, white means exactly zero, and red means more points are
            // spent than the level grants.
            var colorOfTalentPointsText = talentPointsAvailable > 0 ? Color.yellow :
                talentPointsAvailable == 0 ? Color.white : Color.red;
            talentPointsText.text = "Points available: " +
                                    talentPointsAvailable.ToString().AddColor(colorOfTalentPointsText);
        }
        else
        {
            // In view-only mode there are no points to show, so this names the Raider's real class
            // instead.
            talentPointsText.text = "<b>Currently in " + "View-only".AddColor(Color.yellow) +
                                    " Mode</b>\nYour Raider's class is: " +
                                    talentTreeManager.raiderCurrentClass.ToString().AddColor(Color.yellow);
        }
    }

    /// <summary>
    /// Calculates Talent Points available and returns it.
    /// </summary>
    /// <returns>Integer value of remaining talent points.</returns>
    public int CheckPointsAvailable()
    {
        // The total is shared by the whole class, so every subclass shows the same number.
        return talentTreeManager.CalculateTalentPoints();
    }
}
