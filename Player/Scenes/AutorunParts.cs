using TelriVik.Data;
using TelriVik.GameServices;
using TMPro;
using UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Main menu part, inside the Adventures menu: the auto-run popup (the forecast for a count of runs, the raider's
    /// stats, start), the auto-run results popup (runs remaining, each raider's loot and xp, close), and the party panel
    /// (pick up to three raiders, raid or auto-run the party dungeon).
    /// </summary>
    public static class AutorunParts
    {
        private static readonly string[] Sorts =
            { "Level", "Name", "Class", "Token ID", "Raids Remaining", "Strength", "Intelligence", "Agility", "Wisdom", "Charm", "Luck" };

        public static void Add(MissionsManager missions, AutorunPopup popup, PartyRaidManager party, GameObject multiRaider, Transform prefabs)
        {
            // The party panel takes the raider panel's place while the adventures menu is closed, and the auto-run
            // popups open from the party panel too: all of them sit on the main canvas, not in the adventures menu.
            Transform canvas = missions.transform.parent;
            multiRaider.transform.SetParent(canvas, false);
            popup.transform.SetParent(canvas, false);
            var results = ResultsPopup(canvas, prefabs);
            Popup(popup, results);
            Party(party, multiRaider, popup, prefabs);
        }

        /// <summary>
        /// The party panel: the dungeon's title, three party slots (paper doll and name; slot 0 is the active raider),
        /// the raiders within a level of the active one to pick from, raid, auto-run and back.
        /// </summary>
        private static void Party(PartyRaidManager party, GameObject multiRaider, AutorunPopup popup, Transform prefabs)
        {
            var cell = Child(prefabs, "PartyRaiderCell", typeof(Image), typeof(MultiRaiderCellView)).GetComponent<MultiRaiderCellView>();
            foreach (string text in new[] { "itemName", "levelAndClass", "runsRemaining", "tokenId" })
            {
                cell.Set(text, Child<TextMeshProUGUI>(cell.transform, text));
            }
            cell.Set("backer", Child<Button>(cell.transform, "backer")).Set("star", Child<Image>(cell.transform, "star"));

            party.transform.SetParent(multiRaider.transform, false);
            party.gameObject.SetActive(true);
            Transform t = party.transform;
            party.Set("_dungeonTitle", Child<TextMeshProUGUI>(t, "Title"));

            var slots = new CharacterSpriteManager[3];
            var names = new TMP_Text[3];
            for (int i = 0; i < 3; i++)
            {
                var slot = Child(t, $"Slot{i + 1}", typeof(RectTransform));
                slots[i] = PaperDoll(slot.transform, "Raider");
                names[i] = Child<TextMeshProUGUI>(slot.transform, "Name");
            }

            var raiders = Child<MultiRaiderScrollController>(t, "Raiders");
            raiders.myScroller = Child<EnhancedScroller>(raiders.transform, "Scroller");
            raiders.cellViewPrefab = cell;
            raiders.sorter = Child<TMP_Dropdown>(raiders.transform, "sorter");
            raiders.sorter.AddOptions(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(Sorts, s => new TMP_Dropdown.OptionData(s))));
            raiders.sorter.onValueChanged.AddListener(_ => raiders.SortDropdownChange());
            var search = Child<TMP_InputField>(raiders.transform, "itemSearch");
            search.onValueChanged.AddListener(_ => raiders.UpdateFilter());
            raiders.Set("itemSearch", search)
                .Set("_spriteManagers", slots)
                .Set("_nameText", names)
                .Set("_partyRaidManager", party);
            cell.Set("_scrollerController", raiders);

            party.Set("_multiRaiderScrollerController", raiders);
            party.raidButton = LabelledButton(t, "RaidButton", "Raid");
            party.dungeonAutoRunButton = LabelledButton(t, "AutorunButton", "Auto-run");
            party.dungeonAutoRunButton.gameObject.SetActive(false);
            party.backButton = LabelledButton(t, "BackButton", "Back");
            party.autorunPopup = popup;
        }

        /// <summary>The popup a dungeon card's (or the party panel's) auto-run button opens.</summary>
        private static void Popup(AutorunPopup popup, AutoRunResultsPopup results)
        {
            Transform t = popup.transform;
            popup.Set("_dungeonTitle", Child<TextMeshProUGUI>(t, "Title"))
                .Set("_aurumText", Child<TextMeshProUGUI>(t, "Aurum"))
                .Set("_autoRunsCostMessage", Child<TextMeshProUGUI>(t, "CostMessage"));

            // The raider: head, level, xp and total stats (shown for one raider only).
            var mask = Child(t, "AvatarMask", typeof(RectTransform));
            popup.SelectedRaiderHeadAvatar = PaperDoll(mask.transform, "RaiderHead");
            popup.Set("avatarMask", mask).Set("_raiderLvl", Child<TextMeshProUGUI>(t, "Level"));
            var xp = Child<Slider>(t, "XP");
            popup.Set("_raiderXPSlider", xp).Set("_xpText", Child<TextMeshProUGUI>(xp.transform, "Text"));
            var stats = Child(t, "Stats", typeof(RectTransform));
            popup.Set("stats", stats)
                .Set("_str", Child<TextMeshProUGUI>(stats.transform, "Strength"))
                .Set("_int", Child<TextMeshProUGUI>(stats.transform, "Intelligence"))
                .Set("_agi", Child<TextMeshProUGUI>(stats.transform, "Agility"))
                .Set("_wis", Child<TextMeshProUGUI>(stats.transform, "Wisdom"))
                .Set("_chr", Child<TextMeshProUGUI>(stats.transform, "Charm"))
                .Set("_luk", Child<TextMeshProUGUI>(stats.transform, "Luck"));

            // The count of runs: capped as typed, and forecast again.
            var count = Child<TMP_InputField>(t, "RunCount");
            count.onValueChanged.AddListener(_ => popup.CapRunCount());
            count.onValueChanged.AddListener(_ => popup.UpdateForecast());
            popup.Set("runCountInputField", count);

            // Start: the popup wires its own click (AutorunPopup.Start) once a forecast says the runs are possible.
            popup.confirmAutoRunButton = LabelledButton(t, "StartButton", "Start auto-runs");
            popup.resultPopup = results;
            LabelledButton(t, "CloseButton", "Close", popup.ClosePopUp);
        }

        /// <summary>The results: runs left, and per raider (tabs when several) the loot found and the xp gained.</summary>
        private static AutoRunResultsPopup ResultsPopup(Transform parent, Transform prefabs)
        {
            var cell = ItemRow(Child<AutorunResultCellView>(prefabs, "AutorunResultCell"));

            var results = Child<AutoRunResultsPopup>(parent, "AutorunResults");
            Transform t = results.transform;
            Child<TextMeshProUGUI>(t, "Title").text = "Auto-runs";
            var stillRunning = Child<TextMeshProUGUI>(t, "StillRunning");
            stillRunning.text = "The raiders are still running.";
            var noLoot = Child<TextMeshProUGUI>(t, "NoLoot");
            noLoot.text = "No loot found.";
            noLoot.gameObject.SetActive(false);
            results.Set("_totalRuns", Child<TextMeshProUGUI>(t, "TotalRuns"))
                .Set("_runsRemaining", Child<TextMeshProUGUI>(t, "RunsRemaining"))
                .Set("_successfulRuns", Child<TextMeshProUGUI>(t, "SuccessfulRuns"))
                .Set("_expGainedText", Child<TextMeshProUGUI>(t, "ExperienceGained"))
                .Set("_stillRunning", stillRunning)
                .Set("_noLootText", noLoot);

            // One tab per party raider (the popup shows them when there are several results).
            for (int i = 0; i < 3; i++)
            {
                int tab = i;
                var button = LabelledButton(t, $"Raider{i + 1}Tab", $"Raider {i + 1}", () => results.SetTabNumber(tab));
                results.Set($"raider{i + 1}Tab", button);
                button.gameObject.SetActive(false);
            }

            var scroller = Child<AutorunScrollerController>(t, "Loot");
            scroller.myScroller = Child<EnhancedScroller>(scroller.transform, "Scroller");
            scroller.autorunResultPrefab = cell;
            results.myScroller = scroller;

            results.Set("_closeButton", LabelledButton(t, "CloseButton", "Close", results.ClosePopup));
            results.gameObject.SetActive(false);
            return results;
        }
    }
}
