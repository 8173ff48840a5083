using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Main menu part: the "Raider" preset (InventoryManager and its tabs: character, appearance, stats, abilities and
    /// talents, inventory, ranking; the equipped-items preview beside them), opened from the raider selector.
    /// </summary>
    public static class RaiderMenu
    {
        /// <summary>
        /// This order sets the order of statsButtons and statsScript. Each name is both a child
        /// name and a key into the totals read in BuildStats, so renaming one here breaks the
        /// matching Set with a KeyNotFoundException.
        /// </summary>
        private static readonly string[] StatNames = { "Strength", "Intelligence", "Agility", "Wisdom", "Charm", "Luck" };
        /// <summary>
        /// Each id is both the child's name and the Abilities.ability value of its button.
        /// </summary>
        private static readonly string[] BasicAbilities =
            { "battle_cry", "brace", "counterattack", "imbue_weapon", "magic_armor", "magic_missiles", "sharp_eyes", "sneak", "sure_strike" };

        public static void Add(BasicMenuScalerManager menus, RaiderSelectorManager selector, Transform canvas, Transform prefabs)
        {
            var manager = Child<InventoryManager>(canvas, "RaiderMenu");
            GameObject parent = manager.gameObject;
            // The menu is inactive from the start, and LeaveEmpty counts on nothing in it having
            // read its references before it is opened.
            parent.SetActive(false);

            // The paper doll beside every tab; first, so it is awake before the tabs draw the raider on it.
            var doll = Doll(parent.transform);
            var tabs = new List<string>();
            var canvases = new List<Canvas>();
            // Tabs and AllCanvasInMenu are filled together, so Tabs[i] always names
            // AllCanvasInMenu[i].
            Canvas Tab(string name)
            {
                var c = Child<Canvas>(parent.transform, name);
                tabs.Add(name);
                canvases.Add(c);
                return c;
            }

            Canvas character = Tab("Character");
            Canvas appearance = Tab("Appearance");
            Canvas stats = Tab("Stats");
            Canvas abilities = Tab("Abilities");
            Canvas inventory = Tab("Inventory");
            Canvas ranking = Tab("Ranking");

            BuildCharacter(character.transform, manager);
            BuildAppearance(appearance.transform, manager, prefabs);
            var statsMenu = BuildStats(stats.transform, manager);
            // This is assigned before BuildPreview reads manager.inventoryMenuManager for the slot
            // tooltips.
            manager.inventoryMenuManager = InventoryTab.Build(inventory.transform, manager, prefabs);
            // Stats are built before abilities because the talent trees take statsMenu. The talent
            // manager is then handed back to the stats menu on the next line, which closes the
            // loop between the two.
            var talents = BuildAbilities(abilities, manager, statsMenu);
            statsMenu.Set("_talentTreeManager", talents);
            BuildRanking(ranking.transform, prefabs);
            var preview = BuildPreview(parent.transform, manager.inventoryMenuManager);

            // The paper doll is the menu's only sprite manager; the ranking tab makes its own doll
            // for RankedPvP.
            manager.Set("_spriteManagers", new List<CharacterSpriteManager> { doll }).Set("_equipedItemsPreview", preview);

            menus.presets.Add(new BasicMenuScalerManager.MenuPreset
            {
                PresetName = "Raider",
                MenuParent = parent,
                Tabs = tabs,
                AllCanvasInMenu = canvases,
            });
            selector.InventoryMenu = manager;

            var open = Child<Button>(selector.transform, "EquipmentButton");
            Label(open.transform, "Raider");
            open.onClick.AddListener(selector.OpenEquipmentMenu);
        }

        // Character tab: name, level, generation, id, raids left and xp, beside the paper doll.
        private static void BuildCharacter(Transform tab, InventoryManager manager)
        {
            var menu = tab.gameObject.AddComponent<CharacterMenuManager>();
            menu.Set("_mainMenuManager", manager);
            menu.RaiderNameText = Child<TextMeshProUGUI>(tab, "Name");
            menu.RaiderLvlText = Child<TextMeshProUGUI>(tab, "Level");
            menu.RaiderGenText = Child<TextMeshProUGUI>(tab, "Generation");
            menu.RaiderIdText = Child<TextMeshProUGUI>(tab, "Id");
            menu.RaiderMissionsLeftText = Child<TextMeshProUGUI>(tab, "RaidsRemaining");
            menu.RaiderXpText = Child<TextMeshProUGUI>(tab, "Xp");
            menu.RaiderXpSlider = Child<Slider>(tab, "XpBar");
        }

        // Appearance tab: the name input and one holder per face and hair option (the option buttons are made from the prefab).
        private static void BuildAppearance(Transform tab, InventoryManager manager, Transform prefabs)
        {
            var option = Child(prefabs, "AppearanceOption", typeof(Image), typeof(Button), typeof(ChangeAppearanceTexture));
            Child<Image>(option.transform, "Preview");

            var menu = tab.gameObject.AddComponent<AppearanceMenuManager>();
            menu.Set("_mainMenuManager", manager);
            menu.appearanceButtonPrefab = option;
            menu.RaiderNameInput = Child<TMP_InputField>(tab, "RaiderNameInput");
            // Listeners run in the order added, so every edit calls ValidateName first and then
            // ChangeName.
            menu.RaiderNameInput.onValueChanged.AddListener(_ => menu.ValidateName());
            menu.RaiderNameInput.onValueChanged.AddListener(_ => menu.ChangeName());
            Transform faces = Child(tab, "Faces").transform;
            Transform hairs = Child(tab, "Hairs").transform;
            // The names count from 1: Face1 to Face3 and Hair1 to Hair4.
            menu.faceParents = Enumerable.Range(1, 3).Select(i => Child(faces, "Face" + i).transform).ToList();
            menu.hairParents = Enumerable.Range(1, 4).Select(i => Child(hairs, "Hair" + i).transform).ToList();
        }

        // Stats tab: one StatsButton per stat (named after it, with its - and + buttons and value field), the totals, the
        // radar, the points left, and the scroll of knowledge with its confirmation.
        private static StatsMenuManager BuildStats(Transform tab, InventoryManager manager)
        {
            var menu = tab.gameObject.AddComponent<StatsMenuManager>();
            var buttons = new List<Button>();
            var scripts = new List<StatsButton>();
            var totals = new Dictionary<string, TMP_Text>();
            foreach (string stat in StatNames)
            {
                var row = Child<StatsButton>(tab, stat);
                var value = Child<TMP_InputField>(row.transform, "Value");
                row.Set("_mainMenuManager", manager).Set("statsMenuManager", menu).Set("_inputField", value);
                var minus = Child(row.transform, "MinButton", typeof(Image), typeof(Button)).GetComponent<Button>();
                Label(minus.transform, "-");
                // DetectButtonType is added first so the direction is set before
                // ReceiveButtonInput handles the press.
                minus.onClick.AddListener(() => row.DetectButtonType(false));
                minus.onClick.AddListener(row.ReceiveButtonInput);
                var plus = Child(row.transform, "PlusButton", typeof(Image), typeof(Button)).GetComponent<Button>();
                Label(plus.transform, "+");
                plus.onClick.AddListener(() => row.DetectButtonType(true));
                plus.onClick.AddListener(row.ReceiveButtonInput);
                totals[stat] = Child<TextMeshProUGUI>(row.transform, "Total");
                // statsButtons alternates minus and plus per stat, so entries 2k and 2k + 1 belong
                // to StatNames[k]. For example, Agility (k = 2) owns entries 4 and 5.
                buttons.Add(minus);
                buttons.Add(plus);
                scripts.Add(row);
            }
            var hexagon = Child<StatsHexagonManger>(tab, "Radar");
            var scrolls = Child<TextMeshProUGUI>(tab, "ScrollsOfKnowledge");
            var useScroll = Child<Button>(tab, "UseScrollButton");
            Label(useScroll.transform, "Use scroll");
            useScroll.onClick.AddListener(menu.UseScroll);
            menu.Set("_mainMenuManager", manager)
                .Set("_statsHexagonManager", hexagon)
                .Set("statsButtons", buttons.ToArray())
                .Set("statsScript", scripts.ToArray())
                .Set("scrollConfirmation", Confirmation(tab))
                .Set("strValue", totals["Strength"])
                .Set("intValue", totals["Intelligence"])
                .Set("agiValue", totals["Agility"])
                .Set("wisValue", totals["Wisdom"])
                .Set("chrValue", totals["Charm"])
                .Set("lukValue", totals["Luck"]);
            menu.GameScrollKnowledgeText = scrolls;
            menu.statsToDistribute = Child<TextMeshProUGUI>(tab, "PointsLeft");
            return menu;
        }

        // Abilities tab: the basic abilities (below level 8) and class choice on one canvas, the talent trees on another,
        // and the legacy class view the abilities manager still writes into.
        private static TalentTreeManager BuildAbilities(Canvas tab, InventoryManager manager, StatsMenuManager statsMenu)
        {
            var menu = tab.gameObject.AddComponent<AbilitiesMenuManager>();
            var basic = Child<Canvas>(tab.transform, "BasicAbilities");
            var treeCanvas = Child<Canvas>(tab.transform, "TalentTree");
            // The tree canvas starts disabled, which leaves the basic abilities canvas showing.
            treeCanvas.enabled = false;

            var abilityButtons = new List<AbilityMenuUI>();
            Transform list = Child(basic.transform, "Abilities").transform;
            foreach (string ability in BasicAbilities)
            {
                var ui = Child(list, ability, typeof(Image), typeof(Button), typeof(AbilityMenuUI)).GetComponent<AbilityMenuUI>();
                ui.currentAbility = new Abilities { ability = ability };
                ui.abilitiesMenuManager = menu;
                ui.abilitySprite = Child<Image>(ui.transform, "Icon");
                Image point = Child<Image>(ui.transform, "Point");
                Child<Image>(point.transform, "Lit");
                ui.points = new List<Image> { point };
                Label(ui.transform, ui.currentAbility.GetName());
                ui.GetComponent<Button>().onClick.AddListener(ui.EquipAbility);
                abilityButtons.Add(ui);
            }
            Transform info = Child(basic.transform, "Info").transform;
            menu.lastAbilitySelectedImg = Child<Image>(Child(info, "IconFrame").transform, "Icon");
            menu.lastAbilityTitleText = Child<TextMeshProUGUI>(info, "Title");
            menu.lastAbilityInfoText = Child<TextMeshProUGUI>(info, "Description");
            menu.lastAbilityCostsText = Child<TextMeshProUGUI>(info, "Cost");
            menu.basicAbilities = abilityButtons;
            menu.Set("inventoryManager", manager)
                .Set("_unlockLvls", new List<int> { 2, 4, 6 })
                .Set("_abilitiesWarningText", Child<TextMeshProUGUI>(basic.transform, "Warning"));

            // Class choice: a button per class opens its tree; the blocker covers it until the raider may choose.
            Transform classes = Child(basic.transform, "Classes").transform;
            foreach (RaiderClassData.ClassType type in Enum.GetValues(typeof(RaiderClassData.ClassType)))
            {
                // None gets no button, while every other ClassType gets one, named and labelled
                // after the value.
                if (type == RaiderClassData.ClassType.None) continue;
                var button = Child<Button>(classes, type.ToString());
                Label(button.transform, type.ToString());
                // The name is copied per class so each button's listener opens its own tree.
                string name = type.ToString();
                button.onClick.AddListener(() => menu.SelectClassTree(name));
            }
            var myTree = Child<Button>(classes, "MyTalentTree");
            Label(myTree.transform, "My talent tree");
            myTree.onClick.AddListener(menu.CheckTalentTree);
            GameObject blocker = Child(classes, "Blocker");
            menu.talentsBlocker = blocker;
            menu.talentsBlockerTitle = Child<TextMeshProUGUI>(blocker.transform, "Title");
            var description = Child<TextMeshProUGUI>(blocker.transform, "Description");
            description.text = "Choose a class: once you spend a talent point, the class is yours for good.";
            menu.talentsBlockerDescription = description.gameObject;
            var confirm = Child<Button>(blocker.transform, "ConfirmButton");
            Label(confirm.transform, "Choose a class");
            confirm.onClick.AddListener(menu.ConfirmTalentPanel);
            menu.talentsBlockerButton = confirm.gameObject;

            var talents = BuildTalentTrees(treeCanvas, manager, statsMenu, menu);
            talents.basicAbilitiesCanvas = basic;
            menu.talentTreeManager = talents;
            menu.BasicAbilitiesCanvas = basic;
            menu.TalentTreeCanvas = treeCanvas;
            menu.classTalentsMenu = BuildLegacyClassView(treeCanvas, basic);
            return talents;
        }

        // The talent trees: per class a ClassTreeManager with three subclass trees of nine talents each (the subclass's
        // talent names in order): three main talents in a chain, and under each main talent two rival subtalents.
        private static TalentTreeManager BuildTalentTrees(Canvas treeCanvas, InventoryManager manager, StatsMenuManager statsMenu, AbilitiesMenuManager abilities)
        {
            var talents = treeCanvas.gameObject.AddComponent<TalentTreeManager>();
            var close = Child<Button>(treeCanvas.transform, "BackButton");
            Label(close.transform, "Back");
            close.onClick.AddListener(talents.CloseMenu);
            var scrolls = Child<TextMeshProUGUI>(treeCanvas.transform, "ScrollsOfKnowledge");
            var useScroll = Child<Button>(treeCanvas.transform, "UseScrollButton");
            Label(useScroll.transform, "Use scroll");
            useScroll.onClick.AddListener(talents.CheckScrollUse);

            var tooltip = Child<EffectInfoManager>(treeCanvas.transform, "Tooltip");
            tooltip.Set("canvas", treeCanvas).Set("text", Child<TextMeshProUGUI>(tooltip.transform, "Text"));
            tooltip.gameObject.SetActive(false);

            var classManagers = new List<ClassTreeManager>();
            foreach (RaiderClassData.ClassType type in Enum.GetValues(typeof(RaiderClassData.ClassType)))
            {
                if (type == RaiderClassData.ClassType.None) continue;
                var tree = Child<ClassTreeManager>(treeCanvas.transform, type.ToString());
                tree.classType = type;
                tree.talentTreeManager = talents;
                tree.ToolTipManager = tooltip;
                // These two fields are cleared after the scene loads, so they start out null at
                // run time.
                LeaveEmpty(tree, "currentlySelectedTalent", "talentToUpdate");
                GameObject confirm = Child(tree.transform, "ConfirmTalent");
                tree.TalentUnlockConfirmButton = confirm;
                tree.TalentUnlockConfirmText = Child<TextMeshProUGUI>(confirm.transform, "Text");
                var yes = Child<Button>(confirm.transform, "Yes");
                Label(yes.transform, "Yes");
                yes.onClick.AddListener(tree.ApproveSelectedTalent);
                var no = Child<Button>(confirm.transform, "No");
                Label(no.transform, "No");
                no.onClick.AddListener(tree.ClearSelectedTalent);

                Transform subclassButtons = Child(tree.transform, "Subclasses").transform;
                tree.subclassTreeManagers = new List<SubclassTreeManager>();
                foreach (string subclassName in RaiderClassData.GetSubclassesOfClass(type))
                {
                    var subclassType = RaiderSubclass.GetEnumOfSubclassString(subclassName);
                    var button = Child(subclassButtons, subclassName, typeof(Image), typeof(Button)).GetComponent<Button>();
                    // Underscores become spaces only in the label. The child keeps the raw
                    // subclass name, and its tree is named after it with "Tree" added.
                    Label(button.transform, subclassName.Replace("_", " "));
                    var subclass = Child<SubclassTreeManager>(tree.transform, subclassName + "Tree");
                    subclass.talentTreeManager = talents;
                    subclass.subclassType = subclassType;
                    subclass.subclassButtonBackground = button.GetComponent<Image>();
                    subclass.talentPointsText = Child<TextMeshProUGUI>(subclass.transform, "Points");
                    // subclass is declared inside the loop, so each button captures its own tree.
                    button.onClick.AddListener(() => tree.EnableSubclassTree(subclass));
                    BuildTalents(tree, subclass, type, subclassType);
                    // Every subclass tree starts inactive, and so does every class tree, at the
                    // end of its loop.
                    subclass.gameObject.SetActive(false);
                    tree.subclassTreeManagers.Add(subclass);
                }
                tree.gameObject.SetActive(false);
                classManagers.Add(tree);
            }

            talents.allClassManagers = classManagers;
            LeaveEmpty(talents, "activeClassTree", "activeSubclassTree");
            talents.talentTreeCanvas = treeCanvas;
            talents.abilitiesMenuManager = abilities;
            talents.Set("inventoryManager", manager)
                .Set("statsMenuManager", statsMenu)
                .Set("scrollsAvailable", scrolls)
                .Set("scrollConfirmation", Confirmation(treeCanvas.transform));
            return talents;
        }

        private static void BuildTalents(ClassTreeManager tree, SubclassTreeManager subclass, RaiderClassData.ClassType type, RaiderSubclass.SubclassType subclassType)
        {
            List<string> ids = RaiderSubclass.GetTalentsOfSubclass(subclassType);
            var mains = new List<TalentManager>();
            var subs = new List<TalentManager>();
            // Talents 0 to 2 are main talents in a chain, each with tier equal to its index. From
            // index 3 on, each pair shares main talent (i - 3) / 2 and sits one tier below it.
            // With nine ids, 3 and 4 hang under main 0 (tier 1), 5 and 6 under main 1 (tier 2),
            // and 7 and 8 under main 2 (tier 3). A tenth id would ask for mains[3] and throw, and
            // a list of three or fewer has no subtalents.
            for (int i = 0; i < ids.Count; i++)
            {
                bool main = i < 3;
                TalentManager prerequisite = main ? (i > 0 ? mains[i - 1] : null) : mains[(i - 3) / 2];
                var talent = Child(subclass.transform, ids[i], typeof(Image), typeof(Button), typeof(TalentManager)).GetComponent<TalentManager>();
                Label(talent.transform, ids[i]);
                talent.classTreeManager = tree;
                talent.subclassTreeManager = subclass;
                talent.iconImage = Child<Image>(talent.transform, "Icon");
                talent.iconDownloader = talent.iconImage.gameObject.AddComponent<LoadSpriteFromURL>();
                talent.iconBorder = Child<Image>(talent.transform, "Border");
                talent.toolTipPos = talent.transform;
                // Only talents with a prerequisite get an arrow, so the first main talent gets an
                // empty array.
                talent.precursorArrows = prerequisite != null ? new[] { Child<Image>(talent.transform, "Arrow") } : new Image[0];
                talent.talentData = new RaiderTalent(ids[i], type, subclassType,
                    prerequisite != null ? new List<TalentManager> { prerequisite } : null, null,
                    main ? RaiderTalent.TalentType.Main : RaiderTalent.TalentType.Sub, main ? i : prerequisite.talentData.tier + 1,
                    talentCost: 1, talentMaxRank: 1, isReleased: true);
                talent.GetComponent<Button>().onClick.AddListener(talent.TryIncreaseTalentRank);
                if (main) mains.Add(talent);
                else
                {
                    // The subtalent is registered on its main talent as well as in subs.
                    prerequisite.talentData.subtalents.Add(talent);
                    subs.Add(talent);
                }
            }
            subclass.subclassTalents = mains;
            subclass.subclassSubtalents = subs;
        }

        // The legacy class view (CharacterClassUIManager): AbilitiesMenuManager writes the raider's class into it.
        private static GameObject BuildLegacyClassView(Canvas treeCanvas, Canvas basic)
        {
            var legacy = Child<CharacterClassUIManager>(treeCanvas.transform, "ClassTalents");
            legacy.TalentTreeCanvas = treeCanvas;
            legacy.BasicAbilitiesCanvas = basic;
            var back = Child<Button>(legacy.transform, "BackButton");
            Label(back.transform, "Back");
            back.onClick.AddListener(legacy.CloseMenu);
            legacy.BackButton = back.gameObject;
            LeaveEmpty(legacy, "SelectedTalentToUnlock");
            return legacy.gameObject;
        }

        // Ranking tab: the raider's ranked data, the leaderboard rows (one RaiderRanking per ranked raider) and the duel queue.
        private static void BuildRanking(Transform tab, Transform prefabs)
        {
            var row = Child<RaiderRanking>(prefabs, "RankingRow");
            row.Set("raiderRankingText", Child<TextMeshProUGUI>(row.transform, "Rank"))
                .Set("raiderInfoText", Child<TextMeshProUGUI>(row.transform, "Info"))
                .Set("raiderReputationText", Child<TextMeshProUGUI>(row.transform, "Reputation"));

            var ranked = tab.gameObject.AddComponent<RankedPvP>();
            GameObject leaderboard = Child(tab, "Leaderboard");
            ranked.Set("rankingTemplate", row.gameObject)
                .Set("rankingListTransform", Child(leaderboard.transform, "Rows").transform)
                .Set("leaderboardCanvas", leaderboard)
                .Set("raiderSpriteManager", Doll(tab));
            // The battle canvas: the ranked/unranked toggle (ranked only inside the ranked hours; off, the queue is
            // unranked), the queue button, the search time and the clock. Close reloads the main menu, which leaves the queue.
            GameObject battle = Child(tab, "Battle");
            var rankedToggle = Child<Toggle>(battle.transform, "RankedToggle");
            // isOn is set before the listener is added, so this initial value does not call
            // OnRankedToggle.
            rankedToggle.isOn = false;
            rankedToggle.onValueChanged.AddListener(ranked.OnRankedToggle);
            ranked.Set("battleCanvas", battle)
                .Set("rankedToggle", rankedToggle)
                .Set("rankedText", Label(rankedToggle.transform, "Ranked"))
                .Set("timeElapsedText", Child<TextMeshProUGUI>(battle.transform, "TimeElapsed"))
                .Set("currentTimeText", Child<TextMeshProUGUI>(battle.transform, "CurrentTime"))
                .Set("totalSearchTime", 90);
            foreach (var (field, label) in new[]
                     {
                         ("battleMenuButton", "Battle"), ("leaderboardMenuButton", "Leaderboard"), ("rewardCanvasButton", "Rewards"),
                         ("battleQueueButton", "Find a match"), ("closeButton", "Close"),
                     })
            {
                // Each field name is also the child's name. Only the queue button lives on the
                // battle canvas; the rest sit on the tab.
                var button = Child<Button>(field == "battleQueueButton" ? battle.transform : tab, field);
                var text = Label(button.transform, label);
                ranked.Set(field, button);
                // The queue button's label is also kept as battleQueueButtonText.
                if (field == "battleQueueButton") ranked.Set("battleQueueButtonText", text);
            }
        }

        // The equipped-items preview: nine slots (child 0 the rarity colour, child 1 the icon; a press unequips), the
        // raider's name and level, and the shortcuts that save the raider and go to the Forge, Laz, Trade and Socketing scenes.
        private static RaiderEquipedItemsPreview BuildPreview(Transform parent, InventoryMenuManager inventory)
        {
            var preview = Child<RaiderEquipedItemsPreview>(parent, "EquippedItems");
            preview.raiderName = Child<TextMeshProUGUI>(preview.transform, "Name");
            preview.raiderlevel = Child<TextMeshProUGUI>(preview.transform, "Level");
            preview.BackgroundManager = Child<BackgroundManager>(preview.transform, "Background");
            Transform Slot(string name)
            {
                var slot = Child(preview.transform, name, typeof(Image), typeof(Button), typeof(EquipedItemTooltipManager)).transform;
                // Rarity is made before Icon to keep them as child 0 and child 1 of the slot.
                Child<Image>(slot, "Rarity");
                var icon = Child(slot, "Icon", typeof(Image), typeof(EquipedItem));
                icon.GetComponent<EquipedItem>().Set("_inventoryIcon", icon.GetComponent<Image>());
                Label(slot, name);
                var tooltip = slot.GetComponent<EquipedItemTooltipManager>();
                tooltip.InventoryManager = inventory;
                tooltip.infoPosition = slot;
                tooltip.rectPivot = new Vector2(1f, 0.5f);
                slot.GetComponent<Button>().onClick.AddListener(tooltip.OnItemSlotButtonPress);
                return slot;
            }
            preview.weaponEquipedParent = Slot("Weapon");
            preview.shieldEquipedParent = Slot("Shield");
            preview.helmetEquipedParent = Slot("Helmet");
            preview.armorEquipedParent = Slot("Armor");
            preview.bootEquipedParent = Slot("Boots");
            preview.beltEquipedParent = Slot("Belt");
            preview.ringEquipedParent = Slot("Ring");
            preview.necklaceEquipedParent = Slot("Necklace");
            preview.knickknackEquipedParent = Slot("Knickknack");

            foreach (var (name, label, action) in new (string, string, UnityEngine.Events.UnityAction)[]
                     {
                         ("ForgeButton", "Forge", preview.GoForging), ("LazButton", "Sell at Laz", preview.GoSelling),
                         ("TradeButton", "Trade", preview.GoTrading), ("SocketingButton", "Socketing", preview.GoSocketing),
                     })
            {
                var button = Child<Button>(preview.transform, name);
                Label(button.transform, label);
                button.onClick.AddListener(action);
            }
            return preview;
        }

        // A scroll-of-knowledge confirmation: the question and its yes and no buttons.
        private static ScrollConfirmation Confirmation(Transform parent)
        {
            var confirmation = Child<ScrollConfirmation>(parent, "ScrollConfirmation");
            GameObject visuals = Child(confirmation.transform, "Visuals");
            var yes = Child<Button>(visuals.transform, "Yes");
            var no = Child<Button>(visuals.transform, "No");
            confirmation.Set("confirmationVisuals", visuals)
                .Set("confirmText", Child<TextMeshProUGUI>(visuals.transform, "Question"))
                .Set("confirmButton", yes)
                .Set("rejectButton", no)
                .Set("confirmButtonText", Label(yes.transform, "Yes"))
                .Set("rejectButtonText", Label(no.transform, "No"));
            return confirmation;
        }

        // A paper doll, standing idle, with the hair-mask sheet the helmet fallback needs.
        private static CharacterSpriteManager Doll(Transform parent)
        {
            var doll = PaperDoll(parent, "RaiderPreview");
            doll.gameObject.AddComponent<CharacterAnimator>();
            // At 256 pixels and 32 pixels per unit the sprite is 8 units across, with its pivot at
            // the centre.
            var mask = Sprite.Create(new Texture2D(256, 256), new Rect(0f, 0f, 256f, 256f), new Vector2(0.5f, 0.5f), 32f);
            mask.name = "MASK_HELMET_BLANK";
            doll.hairMaskSprites = new List<Sprite> { mask };
            return doll;
        }

        /// <summary>
        /// References the scene leaves empty: cleared once the scene is loaded, after the filler has given every unset
        /// reference an object of the scene (the menu is inactive until opened, so nothing has read them yet).
        /// </summary>
        private static void LeaveEmpty(Component target, params string[] fields)
        {
            // The handler is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> clear = null;
            clear = (scene, mode) =>
            {
                // It unsubscribes first, so the reset runs on the first sceneLoaded after building
                // and never again.
                SceneManager.sceneLoaded -= clear;
                foreach (string field in fields)
                {
                    // An object the filler made for the field (a new child named after it) goes too.
                    var filled = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target) as Component;
                    // Only an object named exactly after the field and parented directly to the
                    // target is destroyed, so a reference to another object of the scene is left
                    // alone. Destroy takes effect at the end of the frame, while the field is
                    // cleared at once.
                    if (filled != null && filled.name == field && filled.transform.parent == target.transform) UnityEngine.Object.Destroy(filled.gameObject);
                    target.Set(field, null);
                }
            };
            SceneManager.sceneLoaded += clear;
        }
    }
}
