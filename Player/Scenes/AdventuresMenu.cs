/*
 * Builds the Adventures menu under the given canvas and wires it into the raider selector and the
 * menu scaler. It first shapes two prefab objects, a dungeon card and a sort toggle, under the
 * prefabs transform. Next it creates a hidden Adventures root that carries the MissionsManager and
 * fills that manager's references. It then attaches the loot, auto-run, party and reconnect popups
 * and hands parts on to AutorunParts and DuelParts. Last, it registers an 'Adventures' preset with
 * the scaler and gives the selector the dungeon list, the root and the reconnect popup.
 */
using System.Collections.Generic;
using TelriVik.Data;
using TelriVik.GameServices;
using TelriVik.UI;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Main menu part: the "Adventures" preset (MissionsManager: the dungeon cards, their search and sort, the heroic
    /// toggle, the endless run), and the reconnect popup the adventures button opens when the raider has a run going.
    /// </summary>
    public static class AdventuresMenu
    {
        public static void Add(BasicMenuScalerManager menus, RaiderSelectorManager selector, Transform canvas, Transform prefabs)
        {
            // The raider panel's adventures button (MainMenuScene makes it) says "Adventures", or "Reconnect" with a run going.
            selector.AdventuresButtonText.text = "Adventures";


            // Prefabs: a dungeon card (DungeonUI with its texts, image and buttons) and a sort toggle.
            var card = Child<DungeonUI>(prefabs, "DungeonCard");
            // The raid button goes into a public field. The other card parts are handed over by
            // name in the Set chain below.
            card.raidButton = Child<Button>(card.transform, "RaidButton");
            Child<TextMeshProUGUI>(card.raidButton.transform, "Label").text = "Raid";
            var loot = Child<Button>(card.transform, "LootButton");
            Child<TextMeshProUGUI>(loot.transform, "Label").text = "Loot";
            var autorun = Child<Button>(card.transform, "AutorunButton");
            Child<TextMeshProUGUI>(autorun.transform, "Label").text = "Auto-run";
            // Each string is a field name of DungeonUI, so these strings must change together with
            // that class.
            card.Set("_dungeonTitle", Child<TextMeshProUGUI>(card.transform, "Title"))
                .Set("_dungeonDescription", Child<TextMeshProUGUI>(card.transform, "Description"))
                .Set("_keyCost", Child<TextMeshProUGUI>(card.transform, "KeyCost"))
                .Set("_suggestedLevel", Child<TextMeshProUGUI>(card.transform, "SuggestedLevel"))
                .Set("_dungeonImage", Child<Image>(card.transform, "Image"))
                .Set("_lootButton", loot)
                .Set("_autorunButton", autorun);
            var toggle = Child<Toggle>(prefabs, "SortToggle");
            // The label is created without any text.
            Child<TextMeshProUGUI>(toggle.transform, "Label");

            // The adventures parent: the missions menu (the preset's parent) holding the dungeon list and the reconnect
            // popup. It starts hidden, and opens from the adventures button (the stash and raider data are there by then).
            var adventures = Child(canvas, "Adventures", typeof(RectTransform), typeof(DungeonSelectFilterHandler), typeof(MissionsManager));
            // Set inactive right away, so the whole menu starts hidden.
            adventures.SetActive(false);
            Transform parent = adventures.transform;
            var missions = adventures.GetComponent<MissionsManager>();
            // The dungeon list is a Canvas, so the preset below can list it in AllCanvasInMenu.
            // While that canvas is disabled, the console lists and finds nothing under it.
            var dungeons = Child<Canvas>(parent, "Dungeons");
            var scroll = Child<ScrollRect>(dungeons.transform, "Scroll");
            missions.scrollRect = scroll;
            missions.dungeonParent = Child(scroll.transform, "Content", typeof(RectTransform)).transform;
            missions.dungeonCardPrefab = card.gameObject;
            missions.dungeonKeysText = Child<TextMeshProUGUI>(dungeons.transform, "KeysText");
            missions.endlessKeysText = Child<TextMeshProUGUI>(dungeons.transform, "EndlessKeysText");
            missions.endlessButton = Child<Button>(dungeons.transform, "EndlessButton");
            Child<TextMeshProUGUI>(missions.endlessButton.transform, "Label").text = "Endless";
            // Only the endless button is wired to a manager method here. The heroic toggle is just
            // handed over.
            missions.endlessButton.onClick.AddListener(missions.StartEndlessDungeon);
            missions.heroic = Child<Toggle>(dungeons.transform, "Heroic");
            Child<TextMeshProUGUI>(missions.heroic.transform, "Label").text = "Heroic";

            var solo = Child<Button>(dungeons.transform, "SoloButton");
            Child<TextMeshProUGUI>(solo.transform, "Label").text = "Solo";
            // The solo and party buttons hold no references of their own; their clicks only call
            // into MissionsManager.
            solo.onClick.AddListener(missions.OnSingleRaidDungeonsButtonPress);
            var party = Child<Button>(dungeons.transform, "PartyButton");
            Child<TextMeshProUGUI>(party.transform, "Label").text = "Party";
            party.onClick.AddListener(missions.OnMultiRaidDungeonsButtonPress);

            var search = Child<TMP_InputField>(dungeons.transform, "Search");
            // Every change to the search text refilters the cards through OnSearchFilter.
            search.onValueChanged.AddListener(missions.OnSearchFilter);
            var sortButton = Child<Button>(dungeons.transform, "SortButton");
            Child<TextMeshProUGUI>(sortButton.transform, "Label").text = "Sort";
            sortButton.onClick.AddListener(missions.OnPressSortOrderDisplayButton);
            var sortOrder = Child(dungeons.transform, "SortOrder", typeof(RectTransform), typeof(ToggleGroup));
            // allowSwitchOff lets every sort toggle be off at once, so no sort order has to be
            // chosen.
            sortOrder.GetComponent<ToggleGroup>().allowSwitchOff = true;
            missions.Set("_searchField", search)
                .Set("_sortOrderGroupParent", sortOrder)
                .Set("toggleGO", toggle.gameObject);

            // The popups and panels the missions menu hands on (built by their own areas' work).
            var lootPopup = Child<DungeonLootPopup>(parent, "LootPopup");
            // The popups and panels start inactive and show only when something activates them.
            lootPopup.gameObject.SetActive(false);
            var autorunPopup = Child<AutorunPopup>(parent, "AutorunPopup");
            autorunPopup.gameObject.SetActive(false);
            var partyRaid = Child<PartyRaidManager>(parent, "PartyRaid");
            partyRaid.gameObject.SetActive(false);
            var multiRaider = Child(parent, "MultiRaiderCanvas", typeof(RectTransform), typeof(Canvas));
            multiRaider.SetActive(false);
            missions.dungeonLootPopup = lootPopup;
            missions.dungeonAutorunsPopup = autorunPopup;
            missions.BasicMenuManager = menus;
            missions.adventuresMenu = dungeons.gameObject;
            missions.Set("partyRaidManager", partyRaid)
                .Set("_selectRaiderCanvas", selector.gameObject)
                .Set("_multiRaiderCanvas", multiRaider);
            // AutorunParts moves the multi-raider canvas and the auto-run popup onto the
            // adventures root's parent, so they stay reachable while this root is hidden.
            AutorunParts.Add(missions, autorunPopup, partyRaid, multiRaider, prefabs);

            // The reconnect popup: continue the ongoing run, or abandon it.
            var reconnect = Child(parent, "ReconnectPopup", typeof(RectTransform));
            Child<TextMeshProUGUI>(reconnect.transform, "Text").text = "You have a dungeon run in progress.";
            var continueButton = Child<Button>(reconnect.transform, "ContinueButton");
            Child<TextMeshProUGUI>(continueButton.transform, "Label").text = "Continue";
            continueButton.onClick.AddListener(missions.TryContinueDungeon);
            var cancelButton = Child<Button>(reconnect.transform, "CancelButton");
            Child<TextMeshProUGUI>(cancelButton.transform, "Label").text = "Abandon";
            cancelButton.onClick.AddListener(missions.CancelReconnecting);
            // Abandon runs its listeners in the order they were added: cancel the run, reset the
            // selector's button text, then close the popup.
            cancelButton.onClick.AddListener(selector.ResetAdventureText);
            cancelButton.onClick.AddListener(() => reconnect.SetActive(false));
            // Hidden only after its children are built and its buttons wired.
            reconnect.SetActive(false);
            missions.reconnectPopupMenu = reconnect;
            DuelParts.Add(missions, dungeons.transform);

            // The preset's single tab 'Dungeons' matches the one canvas it lists, the dungeon
            // list.
            menus.presets.Add(new BasicMenuScalerManager.MenuPreset
            {
                PresetName = "Adventures",
                MenuParent = adventures,
                Tabs = new List<string> { "Dungeons" },
                AllCanvasInMenu = new List<Canvas> { dungeons },
            });

            // The selector gets the list, its root and the reconnect popup, so the adventures
            // button can open either the menu or the popup.
            selector.AdventuresMenu = dungeons.gameObject;
            selector.AdventuresParent = adventures;
            selector.ReconnectPopup = reconnect;
        }
    }
}
