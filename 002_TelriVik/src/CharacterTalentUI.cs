using System.Collections.Generic;
using System.Linq;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A script for Talent trees. Currently this handles the top "class" tree. If you have other trees, for Sub-class, then you can clone this script
/// and edit it slightly, and add it to those scripts.
/// </summary>
public class CharacterTalentUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string TalentId;
    public Image ConnectionLine;
    public Image ButtonImage;
    
    public Image IconImage;
    public bool Unlocked;
    public CharacterTalentUI TalentNeededToUnlock;
    public List<CharacterTalentUI> subtalents;
    public RaiderClassTreeManager raiderClassTreeManager;
    public LoadSpriteFromURL iconDownloader;
    public Transform toolTipPos;
    public bool Subtalent;

    /// <summary>
    /// Will be called when the button is enabled
    /// </summary>
    private void OnEnable()
    {
        if (Unlocked)
        {
            UpdateUIOnUnlock();
        }
        else
        {
            UpdateUIOnLocked();
        }
    }

    /// <summary>
    /// Unlock the talent! runs on button click
    /// </summary>
    public void UnlockTalent()
    {
        // A talent can be unlocked only while it is still locked, at least one point remains, and
        // its prerequisite is either absent or already unlocked.
        if (!Unlocked && raiderClassTreeManager.CharacterClassUIManager.talentPoints > 0 && (TalentNeededToUnlock == null || TalentNeededToUnlock.Unlocked))
        {
            // Subtalents exclude each other: one can be taken only while every subtalent of the
            // same parent is still locked, so each parent gets at most one.
            if (Subtalent)
            {
                if (TalentNeededToUnlock.CheckSubtalentsUnlocked())
                {
                    Unlock();
                }
            }
            else
            {
                Unlock();
            }
        }
    }

    /// <summary>
    /// All of the code used to actually unlock a Talent.
    /// </summary>
    private void Unlock()
    { 
        // The flag and point count change before UpdateUI so the manager redraws with the new
        // total; the id is sent after the local state is set.
        Unlocked = true;
        raiderClassTreeManager.CharacterClassUIManager.talentPoints -= 1;
        raiderClassTreeManager.UpdateUI();
        raiderClassTreeManager.SendUnlockedTalent(TalentId);
        UpdateUIOnUnlock();
    }
    
    /// <summary>
    /// Update UI after unlocking the talent.
    /// </summary>
    public void UnlockedTalent()
    {
        // Unlike Unlock, this spends no point and sends nothing, so it only changes local state
        // and visuals.
        if (!Unlocked && (TalentNeededToUnlock == null || TalentNeededToUnlock.Unlocked))
        {
            Unlocked = true;
            raiderClassTreeManager.UpdateUI();
            
            UpdateUIOnUnlock();
        }
    }
    
    /// <summary>
    /// Update UI visuals after talent is unlocked.
    /// </summary>
    private void UpdateUIOnUnlock()
    {
        ButtonImage.color = Color.white;
        IconImage.color = Color.white;
        // A talent may have no connection line, so null is allowed here.
        if (ConnectionLine != null)
        {
            ConnectionLine.color = raiderClassTreeManager.unlockedLineColor;
        }
    }
    
    /// <summary>
    /// Change the UI elements to look locked... Change color to gray
    /// </summary>
    public void UpdateUIOnLocked()
    {
        ButtonImage.color = Color.gray;
        IconImage.color = Color.gray;
        if (ConnectionLine != null)
        {
            ConnectionLine.color = raiderClassTreeManager.lockedLineColor;
        }
    }
    
    /// <summary>
    /// After you hit unlock, we show the confirmation panel. This passes the talent to the confirmation
    /// panel, which unlocks it if you accept.
    /// </summary>
    public void SelectThisTalent()
    {
        // This only selects the talent. The confirm panel does the unlock, so these checks repeat
        // UnlockTalent's, plus the guild block.
        if (Unlocked || raiderClassTreeManager.CharacterClassUIManager.talentPoints <= 0) return;
        
        // If the raider is in a guild, it cannot change talents
        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
        {
            GameManager.LogErrorManager.NotAllowedGuildMessage();
            return;
        }

        if (TalentNeededToUnlock != null && !TalentNeededToUnlock.Unlocked)
        {
            return;
        }
        
        if (Subtalent)
        {
            if (!TalentNeededToUnlock.CheckSubtalentsUnlocked())
            {
                return;
            }
        }
        
        // The pending selection is stored on the shared manager, so selecting another talent
        // replaces it.
        raiderClassTreeManager.CharacterClassUIManager.SelectedTalentToUnlock = this;
        raiderClassTreeManager.CharacterClassUIManager.TalentUnlockConfirmButton.SetActive(true);
    }
    
    /// <summary>
    /// Check if none of the sub-talents of this talent are unlocked (return true) or if any of them is (return false)
    /// </summary>
    /// <returns></returns>
    private bool CheckSubtalentsUnlocked()
    {
        // All returns true for an empty list, so a parent with no subtalents passes.
        return subtalents.All(t => !t.Unlocked);
    }

    /// <summary>
    /// calls tooltip manager to show the tooltip of the character talent thats being focused on
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        raiderClassTreeManager.CharacterClassUIManager.OpenTooltip(toolTipPos, TalentId);
    }

    /// <summary>
    /// calls the close functions for tooltip manager when the pointer exits the character talent element
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        raiderClassTreeManager.CharacterClassUIManager.CloseToolTip();
    }
}
