/*
 * Drives the party raid screen for one dungeon. SetPartyDungeonData stores the dungeon, sets the
 * title and rewires the raid, auto-run and back buttons. partyFullySelected and partyNotFull then
 * toggle the raid button, and the auto-run button appears only when all three loaded raiders have
 * progressed far enough. SetHeroic sets the difficulty shown in the title and passed to the
 * auto-run popup, and ExitMultiRaid resets the party to the active raider alone.
 */
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PartyRaidManager : MonoBehaviour
    {
        [SerializeField] private MultiRaiderScrollController _multiRaiderScrollerController;
        public Button raidButton;
        public Button dungeonAutoRunButton;
        public Button backButton;
        [SerializeField] private TextMeshProUGUI _dungeonTitle;
        private DynamicDungeonData _dynamicDungeonData;
        public AutorunPopup autorunPopup;
        private Enums.EDifficulty _difficulty = Enums.EDifficulty.Normal;
        private bool _isHeroic;

        public void SetPartyDungeonData(DynamicDungeonData dungeonData)
        {
            this._dynamicDungeonData = dungeonData;
            // The title uses the difficulty set before this call, so an instance type of
            // "dark_cave" on normal becomes "dark cave (N)".
            _dungeonTitle.text = dungeonData.instanceType.Replace("_", " ") + " " + (_difficulty == Enums.EDifficulty.Heroic ? "(H)" : "(N)");
            // Listeners are cleared before adding, so calling this again does not stack handlers.
            raidButton.onClick.RemoveAllListeners();
            raidButton.onClick.AddListener(() =>
            {
                MissionsManager.Instance.StartPartyRaidDungeon(dungeonData);
            });
            raidButton.enabled = false;
            raidButton.interactable = false;

            _multiRaiderScrollerController.Initialize();

            dungeonAutoRunButton.onClick.RemoveAllListeners();
            dungeonAutoRunButton.onClick.AddListener(() => 
            {
                OpenDungeonAutorunPopup(); 
            });

            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(() =>
            {
                MissionsManager.Instance.OnMultiRaidBackPress();
            });
        }

        public void partyFullySelected()
        {
            raidButton.enabled = true;
            raidButton.interactable = true;
            UpdateAutorunState(GameManager.PlayerRaiders.LoadedRaiders.ToArray());
        }

        public void partyNotFull()
        {
            raidButton.enabled = false;
            raidButton.interactable = false;
            dungeonAutoRunButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Counts non-null raiders whose progression in this dungeon type is at least 5. Only a
        /// count of exactly 3 shows the button, and any other count leaves it as it was:
        /// progressions of 5, 7 and 4 give 2, so nothing changes. SetPartyDungeonData must have run
        /// first.
        /// </summary>
        private void UpdateAutorunState(LoadedRaider[] raiders)
        {
            int raidersThatCanAutorun = 0;
            foreach (var raider in raiders)
            {
                if (raider == null) continue;
                var content = raider.raiderData.restrictions;
                bool checkDic = content.contentProgression != null && content.contentProgression.ContainsKey(_dynamicDungeonData.instanceType);
                if (checkDic && content.contentProgression[_dynamicDungeonData.instanceType] >= 5)
                    raidersThatCanAutorun++;
                else
                    continue;
            }
            if (raidersThatCanAutorun == 3)
                dungeonAutoRunButton.gameObject.SetActive(true);
            
        }

        private void OpenDungeonAutorunPopup()
        {
            ServerSharedData serverSharedData = ServiceLocator.Get<ServerSharedData>();
            // Whether the party or the solo dungeon table is used depends on what the missions
            // view is showing; a missing instance type throws.
            var data = MissionsManager.Instance.isDisplayingPartyDungeons
                ? serverSharedData.PartyDungeonsDataDic[_dynamicDungeonData.instanceType]
                : serverSharedData.DungeonsDataDic[_dynamicDungeonData.instanceType];

            // The result is Heroic only when the heroic flag is set and the dungeon entry has no
            // difficulty value; every other case is Normal.
            var difficulty = (!_isHeroic || data.difficulty is not null) ? Enums.EDifficulty.Normal : Enums.EDifficulty.Heroic;
            autorunPopup.initVariables(difficulty, _dynamicDungeonData);
            autorunPopup.Start();
        }

        public void SetHeroic(bool isHeroic)
        {
            _isHeroic = isHeroic;
            if (isHeroic)
            {
                _difficulty = Enums.EDifficulty.Heroic;
            }
            else
            {
                _difficulty = Enums.EDifficulty.Normal;
            }
        }

        public void ExitMultiRaid()
        {
            _dungeonTitle.text = "";
            PlayerRaidersDataManager playerRaider = GameManager.PlayerRaiders;
            // Slot one keeps the active raider, and the other two become empty.
            playerRaider.LoadedRaiders = new List<LoadedRaider>
            {
                GameManager.PlayerRaiders.ActiveRaider,
                null,
                null
            };
            partyNotFull();
        }
    }
}
