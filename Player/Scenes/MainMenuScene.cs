/*
 * Builds the main menu scene in code under the SceneData canvas. The raider selector comes first,
 * because the roster is handed it and later reads its preview. The shared menu frame is created
 * and given to the selector before the raider, adventures and stash presets add their tabs to
 * both. Then come the trades, gem reveal, settings and logout buttons. A MainMenuSceneManager is
 * created last and receives the roster, selector and trades button once they all exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TelriVik.Data;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The main menu: the raider roster (search, sort, favourites) and its selection, the trades and keys labels, the
    /// tabbed menus the selector opens, the settings (guild raiders, key binds) and logging out.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>
        /// Sort names as the roster's dropdown options. Their order fixes each index, so index 0,
        /// Level, is shown until the player picks another. Reordering the list changes which index
        /// means which sort.
        /// </summary>
        private static readonly string[] Sorts =
            { "Level", "Name", "Class", "Token ID", "Raids Remaining", "Strength", "Intelligence", "Agility", "Wisdom", "Charm", "Luck" };

        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);

            // The selector is built before the roster, which needs it.
            var selector = Selector(canvas);
            var roster = Roster(canvas, prefabs, selector);

            // The menu frame is set on the selector before the presets run, since each preset
            // receives both.
            var menus = Menus(canvas, prefabs);
            selector.BasicMenuManager = menus;
            RaiderMenu.Add(menus, selector, canvas, prefabs);
            AdventuresMenu.Add(menus, selector, canvas, prefabs);
            StashMenu.Add(menus, selector, canvas, prefabs);

            var trades = LabelledButton(canvas, "TradesButton", "Trades");
            trades.onClick.AddListener(menus.GoTrading);
            LabelledButton(canvas, "GemRevealButton", "Reveal gems").onClick.AddListener(menus.GoGemRevealing);
            Settings(canvas);
            var logout = LabelledButton(canvas, "LogoutButton", "Log out");
            // The LogoutBehavior lives on the logout button's own object, and its DoLogout is the
            // click handler.
            logout.onClick.AddListener(logout.gameObject.AddComponent<LogoutBehavior>().DoLogout);

            // Created last so every reference it receives already exists.
            Child<MainMenuSceneManager>(canvas, "MainMenu")
                .Set("_scrollerController", roster)
                .Set("selectorManager", selector)
                .Set("tradesButton", trades);
        }

        /// <summary>The active raider's panel: owner, name, level, raids, its paper doll and the Adventures button.</summary>
        private static RaiderSelectorManager Selector(Transform canvas)
        {
            var selector = Child<RaiderSelectorManager>(canvas, "RaiderSelector");
            // The preview walks in place facing down, so its frames follow the sprites once they are cut.
            PaperDoll(selector.transform, "RaiderPreview").gameObject.AddComponent<CharacterAnimator>().Set("_movementSpeed", new Vector2(0f, -1f));
            // The Adventures button is pointed at its menu (or the reconnect popup) by the selector itself.
            selector.AdventuresButton = Child<Button>(selector.transform, "AdventuresButton");
            // The Adventures label is the button's Label child, which the selector keeps for its
            // own text changes.
            selector.AdventuresButtonText = Child<TextMeshProUGUI>(selector.AdventuresButton.transform, "Label");
            return selector;
        }

        /// <summary>The roster: the scroller and its row prefab, the name search, the sort dropdown and the favourites filter.</summary>
        private static RaiderScrollerController Roster(Transform canvas, Transform prefabs, RaiderSelectorManager selector)
        {
            // The row template is built under prefabs. The scroller copies it for each raider.
            var cell = Child(prefabs, "RaiderCell", typeof(Image), typeof(RaiderCellView)).GetComponent<RaiderCellView>();
            // Each string is both a child object's name and the cell field it fills, so renaming
            // one means renaming the other.
            foreach (string text in new[] { "itemName", "levelAndClass", "runsRemaining", "tokenId" })
            {
                cell.Set(text, Child<TextMeshProUGUI>(cell.transform, text));
            }
            cell.Set("backer", Child<Button>(cell.transform, "backer"));
            // The star button marks a favourite; its blocker keeps a second click from reaching the server at once.
            GameObject star = Child(cell.transform, "star", typeof(Image), typeof(Button), typeof(ButtonBlocker));
            // The star's blocker is set to enable the button again.
            star.GetComponent<ButtonBlocker>().Set("isEnableAgain", true);
            cell.Set("star", star.GetComponent<Image>());
            // Persistent, so each copied cell keeps its own StarClick.
            UnityEventTools.AddPersistentListener(star.GetComponent<Button>().onClick, cell.StarClick);

            var roster = Child<RaiderScrollerController>(canvas, "Roster");
            roster.myScroller = Child<EnhancedScroller>(roster.transform, "Scroller");
            roster.cellViewPrefab = cell;
            // The sorter is filled from Sorts. Its handler ignores the passed index.
            roster.sorter = Child<TMP_Dropdown>(roster.transform, "sorter");
            roster.sorter.AddOptions(Sorts.Select(s => new TMP_Dropdown.OptionData(s)).ToList());
            roster.sorter.onValueChanged.AddListener(_ => roster.SortDropdownChange());
            var search = Child<TMP_InputField>(roster.transform, "itemSearch");
            search.onValueChanged.AddListener(_ => roster.UpdateFilter());
            LabelledButton(roster.transform, "ClearSearch", "Clear").onClick.AddListener(roster.ResetFilter);
            var favourites = Child<Toggle>(roster.transform, "favoritesEnabled");
            Child<TextMeshProUGUI>(favourites.transform, "Label").text = "Favourites only";
            favourites.onValueChanged.AddListener(_ => roster.UpdateFilter());
            // _spriteManagers holds one entry, found on the RaiderPreview made in Selector, so
            // Selector must have run before Roster.
            roster.Set("itemSearch", search)
                .Set("favoritesEnabled", favourites)
                .Set("manager", selector)
                .Set("_spriteManagers", new[] { selector.transform.Find("RaiderPreview").GetComponent<CharacterSpriteManager>() });
            return roster;
        }

        /// <summary>The tabbed menu frame the presets open in: a dark close backdrop, the panel, its nav bar and close button.</summary>
        private static BasicMenuScalerManager Menus(Transform canvas, Transform prefabs)
        {
            var menus = Child<BasicMenuScalerManager>(canvas, "Menus");
            // The tab template sits under prefabs with an InventoryItemHandler and an empty Label
            // child.
            menus.TabPrefab = Child(prefabs, "Tab", typeof(InventoryItemHandler));
            Child<TextMeshProUGUI>(menus.TabPrefab.transform, "Label");
            menus.MenuBase = Child(menus.transform, "MenuBase");
            menus.BlackCloseBackground = Child<Button>(menus.MenuBase.transform, "BlackCloseBackground");
            menus.MainPanel = Child<Image>(menus.MenuBase.transform, "MainPanel");
            menus.NavBar = Child(menus.MainPanel.transform, "NavBar").transform;
            menus.CloseInPanelButton = LabelledButton(menus.MainPanel.transform, "CloseInPanelButton", "Close");
            // The whole frame starts hidden.
            menus.MenuBase.SetActive(false);
            return menus;
        }

        /// <summary>
        /// The settings popup (guild raiders toggle, key binds button; closing it re-reads the roster) and the key binds
        /// canvas (one row per combat option, the key listener, restore defaults).
        /// </summary>
        private static void Settings(Transform canvas)
        {
            var open = LabelledButton(canvas, "SettingsButton", "Settings");
            // The popup manager is handed its panel, its open and close buttons, and its blur.
            var popup = Child<PopupCanvasManager>(canvas, "Settings");
            var blur = Child<Image>(popup.transform, "Blur");
            GameObject panel = Child(popup.transform, "SettingsPanel", typeof(SettingsMenu));
            var settings = panel.GetComponent<SettingsMenu>();
            Child<TextMeshProUGUI>(panel.transform, "Title").text = "Settings";
            var guild = Child<Toggle>(panel.transform, "ShowGuildRaiders");
            Child<TextMeshProUGUI>(guild.transform, "Label").text = "Show guild raiders";
            // The handler gets the toggle itself, not only the new value.
            guild.onValueChanged.AddListener(_ => settings.OnGuildRaidersToggle(guild));
            var keybindsButton = LabelledButton(panel.transform, "KeyBindsButton", "Key binds");
            var close = LabelledButton(panel.transform, "CloseButton", "Close");
            // Closing the settings calls OnSettingsClosed, in addition to anything the popup
            // manager does with closeButton.
            close.onClick.AddListener(settings.OnSettingsClosed);
            popup.Set("popupCanvas", panel).Set("toggleButton", open).Set("closeButton", close).Set("backgroundBlur", blur);

            GameObject keybinds = Child(canvas, "KeyBinds", typeof(KeyBindsSettings));
            Child<TextMeshProUGUI>(keybinds.transform, "Title").text = "Key binds";
            var options = new List<KeyBindsOption>();
            // One row per EKeyBindCombatOptions value, in enum order. Its object name and label
            // both come from ToString, so a new enum value adds a row with no change here.
            foreach (Enums.EKeyBindCombatOptions option in Enum.GetValues(typeof(Enums.EKeyBindCombatOptions)))
            {
                var row = Child<KeyBindsOption>(keybinds.transform, option.ToString());
                Child<TextMeshProUGUI>(row.transform, "Label").text = option.ToString();
                var button = Child<Button>(row.transform, "_button");
                // Each row is bound to its option, and the key text is a child of the row's
                // button.
                row.Set("_combatOption", option)
                    .Set("_button", button)
                    .Set("_keyText", Child<TextMeshProUGUI>(button.transform, "_keyText"));
                options.Add(row);
            }
            var listener = Child<KeyBindsListener>(keybinds.transform, "PressAKey");
            Child<TextMeshProUGUI>(listener.transform, "Label").text = "Press a key (Escape cancels)";
            // The key listener starts inactive.
            listener.gameObject.SetActive(false);
            var keybindsSettings = keybinds.GetComponent<KeyBindsSettings>();
            // The settings component receives the listener and all rows in the same order they
            // were made.
            keybindsSettings.Set("_keyBindsListener", listener).Set("_keyBindsOptions", options);
            LabelledButton(keybinds.transform, "RestoreDefaults", "Restore defaults").onClick.AddListener(keybindsSettings.RestoreDefaultKeyBinds);
            LabelledButton(keybinds.transform, "CloseButton", "Close").onClick.AddListener(() => keybinds.SetActive(false));
            // The key binds canvas starts hidden, its own Close hides it again, and the settings'
            // Key binds button shows it.
            keybinds.SetActive(false);
            keybindsButton.onClick.AddListener(() => keybinds.SetActive(true));
            // The settings menu receives the guild toggle, the key binds button and the key binds
            // canvas as GameObjects.
            settings.Set("_guildButton", guild.gameObject).Set("_keybindsButton", keybindsButton.gameObject).Set("_keybindsCanvas", keybinds);
        }
    }
}
