/*
 * Drives a scrolling raider list used to pick a three-slot party stored in
 * GameManager.PlayerRaiders.LoadedRaiders, with slot 0 set to the active raider. Initialize resets
 * the slots and their preview sprites and names, fills the list with eligible account raiders and
 * restores the saved sort choice. RaiderClick then adds a raider to the first empty slot or clears
 * its slot. It tells PartyRaidManager whether the party is full, reloads the list and, after
 * textures download, shows the raider's sprite and name through SetSelectedRaiderUIAssets.
 */
using TelriVik.Data;
using TelriVik.GameServices;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI;
using UnityEngine;

public class MultiRaiderScrollController : RaiderScrollerController
{
    private const int MULTI_RAIDER_PARTY_SIZE = 3;
    [SerializeField] protected TMP_Text[] _nameText = new TMP_Text[MULTI_RAIDER_PARTY_SIZE];
    [SerializeField] private PartyRaidManager _partyRaidManager;

    public void Initialize()
    {
        PlayerRaidersDataManager playerRaiders = GameManager.PlayerRaiders;
        // Slots 1 and 2 start as null. RaiderClick looks for these null entries when adding a
        // raider, and once none remain it calls partyFullySelected.
        playerRaiders.LoadedRaiders = new List<LoadedRaider> { GameManager.PlayerRaiders.ActiveRaider, null, null };
        ClearAllRaidersUITextData(_nameText);
       
        for (int i = 0; i < _spriteManagers.Length; i++)
        {
            _spriteManagers[i].gameObject.SetActive(false);
        }


        ResetFilter();
        SetSelectedRaiderUIAssets(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId);

        // For an active raider at level 5, raiders at levels 4 to 6 are listed, including the
        // active raider itself.
        SetItemData(GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount
            //Only show raiders within 1 level of the active raider
            .Where(r => (GameManager.PlayerRaiders.ActiveRaider.raiderData.level - r.raiderData.level) <= 1 && (GameManager.PlayerRaiders.ActiveRaider.raiderData.level - r.raiderData.level) >= -1)
            .Select(r => r.raiderData)
            .ToList());

        // The stored sort is matched by option text. SetValueWithoutNotify selects it without
        // firing the dropdown's change callback.
        var thisSortPref = PlayerPrefs.GetString(SortPref);
        if (thisSortPref != "")
        {
            try
            {
                var sortValue = sorter.options.FindIndex(opt => opt.text == thisSortPref);
                sorter.SetValueWithoutNotify(sortValue);
            }
            catch (System.ArgumentNullException)
            {
                // just in case our preference is old
                PlayerPrefs.DeleteKey(SortPref);
            }
        }
        
    }

    public override void SetItemData(List<RaiderData> items)
    {
        // Two lists of distinct entries are built with the same DataIndex, the items' original
        // positions, so changes to entries in _data do not touch _backupData.
        _data = new List<RaiderScrollerData>();
        _backupData = new List<RaiderScrollerData>();
        for (var i = 0; i < items.Count; i++)
        {
            var thisRaider = items[i];
            _data.Add(new RaiderScrollerData{Raider = thisRaider, DataIndex = i});
            _backupData.Add(new RaiderScrollerData{Raider = thisRaider, DataIndex = i});
        }
        DoSort();
        myScroller.Delegate = this;
        myScroller.ReloadData();
    }

    protected override void RaiderClick(int tokenId)
    {
        LoadedRaider raiderData = GameManager.PlayerRaiders.AccountRaiders.GetRaiderById(tokenId);
        var index = GetRaiderSelectIndexByTokenID(tokenId);

        // Index 0 is the active raider's slot. Clicking it only reloads the list, so the active
        // raider cannot be removed here.
        if (index == 0)
        {
            DoReload();
        }
        else if (index > 0)
        {
            GameManager.PlayerRaiders.LoadedRaiders[index] = null;

            _spriteManagers[index].gameObject.SetActive(false);
            ClearRaiderUITextData(index);

            _partyRaidManager.partyNotFull();
        }
        else
        {
            // A raider not yet in the party goes into the first null slot. If no slot is null,
            // nothing is assigned, and the later SetSelectedRaiderUIAssets call returns early
            // because the token has no slot.
            for (int i = 0; i < GameManager.PlayerRaiders.LoadedRaiders.Count; i++)
            {
                if (GameManager.PlayerRaiders.LoadedRaiders[i] == null)
                {
                    GameManager.PlayerRaiders.LoadedRaiders[i] = raiderData;

                    if (!GameManager.PlayerRaiders.LoadedRaiders.Contains(null))
                    {
                        _partyRaidManager.partyFullySelected();
                    }
                    break;
                }

            }

            if (index == 0)
            {
                GameManager.PlayerRaiders.SetActiveRaider(raiderData);
            }

            // The scroll position is saved and restored so the list does not jump back after the
            // reload.
            var scrollPos = myScroller.ScrollPosition;
            DoReload();
            myScroller.SetScrollPositionImmediately(scrollPos);

            // Equipped textures are downloaded first, then avatar textures, and only then are the
            // sprite and name shown in the raider's slot.
            raiderData.raiderData.DownloadAllEquippedTextures(delegate {
                raiderData.raiderData.avatar.DownloadTextures(() => SetSelectedRaiderUIAssets(raiderData.raiderData.tokenId), true);
            });
        }
    }

    public void SetSelectedRaiderUIAssets(int tokenID)
    {
        // Returns early when the token is in no slot, so this does nothing for raiders outside the
        // party.
        var index = GetRaiderSelectIndexByTokenID(tokenID);

        if (index == -1)
        {
            return;
        }

        _spriteManagers[index].gameObject.SetActive(true);
        _spriteManagers[index].SetCharacter(GameManager.PlayerRaiders.LoadedRaiders[index]);
        RaiderData currentRaider = null;
        // The name shown comes from the account raider with the matching token, found by a linear
        // search.
        for(int i = 0; i < GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount.Count; i++)
        {
            if (GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[i].raiderData.tokenId == tokenID)
            {
                currentRaider = GameManager.PlayerRaiders.AccountRaiders.RaidersInAccount[i].raiderData;
                break;
            }
        }
        _nameText[index].text = currentRaider.name;
    }

    private int GetRaiderSelectIndexByTokenID(int tokenID)
    {
        // Null slots are skipped. The result is the slot index, or -1 when the token is not
        // loaded.
        for (int i = 0; i < GameManager.PlayerRaiders.LoadedRaiders.Count; i++)
        {
            if (GameManager.PlayerRaiders.LoadedRaiders[i] != null && GameManager.PlayerRaiders.LoadedRaiders[i].raiderData.tokenId == tokenID)
            {
                return i;
            }
        }

        return -1;
    }

    private void ClearAllRaidersUITextData(TMP_Text[] texts)
    {
        foreach (var text in texts)
        {
            if (text != null)
                text.text = "";
        }
    }

    public void ClearRaiderUITextData(int index)
    {
        if (_nameText[index] != null)
            _nameText[index].text = "";
    }
}
