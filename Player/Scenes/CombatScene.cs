/*
 * Builds the Combat scene's objects and wires them together, creating each component with the
 * SceneData helpers and filling its serialized fields through chained Set calls. Template objects
 * such as the floating texts, action buttons, log entry and combat slot are made under the Prefabs
 * holder, and the live objects hold references to them. Clicks are bound with UnityEventTools
 * persistent listeners, which are stored in each button's serialized onClick and so are saved with
 * the scene. Every object is created before anything references it, and CombatManager is wired
 * last, once the fight, slots, log, UI and background all exist.
 */
using System.Collections.Generic;
using Gameplay.Combat;
using TMPro;
using UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The Combat scene: CombatManager sets the fight up from the current response (background, one CombatSlot per
    /// participant on the placements, the action bar) and hands it to DungeonFight, which plays the turns. The action
    /// buttons are under Canvas/Actions, the potions under Canvas/Consumables, the log under Canvas/CombatLog; each
    /// fighter's slot has its HP bar and target button (Slots/&lt;Side&gt;/Place&lt;n&gt;/CombatSlot(Clone)/...).
    /// </summary>
    public static class CombatScene
    {
        public static void Build()
        {
            // Objects made under this holder are templates that the scene's scripts hold as
            // prefabs, not the live scene.
            Transform prefabs = Prefabs();
            Transform canvas = Canvas();

            // Managers: the fight, its floating texts and their pool.
            var manager = Child<CombatManager>(null, "CombatManager");
            // DungeonFight and the battle text manager are children of the manager's object, so
            // they sit in its hierarchy.
            var fight = Child<DungeonFight>(manager.transform, "DungeonFight");
            var battleTexts = Child<ActivatedBattleTextManager>(manager.transform, "BattleTexts");
            // The pool goes under the canvas, and its prefab list takes both floating text kinds
            // built below.
            var pool = Child<BattleTextPool>(canvas, "BattleTextPool");
            var imageText = BattleText<ActivatedBattleImageText>(prefabs, "ImageText");
            // On top of the common fields that BattleText fills, the image variant also needs its
            // icon and background images.
            imageText.Set("activatedIcon", Child<Image>(imageText.transform, "Icon")).Set("backgroundImage", Child<Image>(imageText.transform, "Background"));
            var numberText = BattleText<ActivatedBattleText>(prefabs, "NumberText");
            pool.Set("_prefabs", new List<ActivatedBattleUI> { imageText, numberText });
            // The fight gets a reference back to the manager, which in turn gets the fight at the
            // end of Build.
            fight.Set("_combatManager", manager).Set("_activatedBattleTextManager", battleTexts);

            var background = Child<CombatBackground>(null, "Background");
            background.Set("_backgroundRenderer", Child<SpriteRenderer>(background.transform, "Renderer"));

            // The slots: placements per side (three each, odd and even lists), and the slot prefab.
            var slots = Child<CombatSlotManager>(null, "Slots");
            // Each of the four placement sets comes from Placements and has three places.
            slots.Set("_combatSlotPrefab", SlotPrefab(prefabs))
                .Set("_friendlySlotsPlacements", Placements(slots.transform, "Friendly"))
                .Set("_enemySlotsPlacements", Placements(slots.transform, "Enemy"))
                .Set("_friendlyMinionSlotsPlacements", Placements(slots.transform, "FriendlyMinions"))
                .Set("_enemyMinionSlotsPlacements", Placements(slots.transform, "EnemyMinions"));

            // The action bar: attack, defend, the abilities, rune, run away.
            var ui = Child<CombatSceneUI>(canvas, "CombatUI");
            var raiderUI = Child<RaiderCombatUI>(ui.transform, "RaiderCombatUI");
            var enemyUI = Child<EnemyCombatUI>(ui.transform, "EnemyCombatUI");
            // This Child overload returns the GameObject, so the Transform is taken from it to
            // parent the buttons.
            Transform actions = Child(canvas, "Actions", typeof(RectTransform)).transform;
            var attack = ActionButton(actions, "AttackButton", Enums.EKeyBindCombatOptions.Attack);
            var defend = ActionButton(actions, "DefendButton", Enums.EKeyBindCombatOptions.Defend);
            // The ability buttons: one per skill key, hidden and disabled until a skill fills it; a seventh skill clones the first.
            Transform abilities = Child(actions, "Abilities", typeof(RectTransform)).transform;
            var abilityButtons = new List<CombatActionButton>();
            // The option is Skill1 offset by i, so i = 2 gives Skill1 + 2 for the button named
            // Skill3Button.
            for (int i = 0; i < 6; i++)
            {
                abilityButtons.Add(ActionButton(abilities, $"Skill{i + 1}Button", Enums.EKeyBindCombatOptions.Skill1 + i));
                // The button is both inactive and non-interactable, so an unfilled slot can't be
                // seen or clicked.
                abilityButtons[i].gameObject.SetActive(false);
                abilityButtons[i].CombatButton.interactable = false;
            }
            // The first ability button is also the one assigned to the single abilityButton field,
            // alongside the full list.
            var ability = abilityButtons[0];
            var rune = ActionButton(actions, "RuneButton", Enums.EKeyBindCombatOptions.Rune);
            // With pressSelects false, no CombatActionButtonPressed listener is added, so this
            // click only opens the confirmation window bound further down.
            var runAway = ActionButton(actions, "RunAwayButton", Enums.EKeyBindCombatOptions.RunAway, pressSelects: false);

            // Potions: the panel the consumable buttons are made in (prefab wired in code by the game).
            var consumablesCanvas = Child<Canvas>(canvas, "Consumables");
            Transform consumablesPanel = Child(consumablesCanvas.transform, "Panel", typeof(RectTransform)).transform;
            // This template lives under the prefab holder rather than the panel, and it gets no
            // press listener.
            var consumable = ActionButton(prefabs, "ConsumableButton", Enums.EKeyBindCombatOptions.Consumable1, pressSelects: false);
            var potionsButton = Child<Button>(actions, "PotionsButton");
            // The panel toggle is a persistent listener, so it is kept in the saved onClick,
            // unlike a runtime AddListener.
            UnityEventTools.AddPersistentListener(potionsButton.onClick, raiderUI.TogglePotionsPanel);

            // Set returns its target, so every raider UI reference is assigned in one chain.
            raiderUI.Set("_basicAttackButton", attack).Set("_defendButton", defend).Set("abilityButton", ability).Set("AllAbilityButtons", abilityButtons)
                .Set("_runeButton", rune).Set("_runAwayButton", runAway)
                .Set("potionsButton", potionsButton)
                .Set("_consumablesCanvas", consumablesCanvas).Set("_consumablesPanel", consumablesPanel)
                .Set("_consumableButtonPrefab", consumable.gameObject);

            // Running away asks first: the window's Yes sends it, No closes it.
            var runAwayWindow = Child(canvas, "RunAwayWindow", typeof(RectTransform), typeof(RunAwayAction));
            Child<TextMeshProUGUI>(runAwayWindow.transform, "Text").text = "Run away from this fight?";
            var yes = Child<Button>(runAwayWindow.transform, "YesButton");
            // Persistent listeners run in the order they are added, so the run away is confirmed
            // before the window hides itself.
            UnityEventTools.AddPersistentListener(yes.onClick, runAwayWindow.GetComponent<RunAwayAction>().ConfirmRunAway);
            UnityEventTools.AddBoolPersistentListener(yes.onClick, runAwayWindow.SetActive, false);
            UnityEventTools.AddBoolPersistentListener(Child<Button>(runAwayWindow.transform, "NoButton").onClick, runAwayWindow.SetActive, false);
            // The window starts inactive and is shown only by the run away button's listener on
            // the next line.
            runAwayWindow.SetActive(false);
            // The bool listener stores the argument true, so each click activates the window.
            UnityEventTools.AddBoolPersistentListener(runAway.CombatButton.onClick, runAwayWindow.SetActive, true);

            var turns = Child(ui.transform, "Turns", typeof(RectTransform));
            // The turn display starts hidden.
            turns.SetActive(false);
            var effectInfo = Child<EffectInfoManager>(canvas, "EffectInfo");
            // effectInfoShower takes the Transform of the effect info object, not the component
            // itself.
            ui.Set("_raiderCombatUI", raiderUI).Set("_enemyCombatUI", enemyUI).Set("_runAwayWindow", runAwayWindow)
                .Set("_turns", turns).Set("effectInfoShower", effectInfo.transform)
                .Set("theirIlvl", Child<DuelerInfo>(ui.transform, "TheirIlvl")).Set("myIlvl", Child<DuelerInfo>(ui.transform, "MyIlvl"));

            // The log: one entry per line, under the scroll content.
            var log = Child<CombatLog>(canvas, "CombatLog");
            // The content object is where log entries are parented, and its RectTransform is
            // handed to the log separately.
            var content = Child(log.transform, "Content", typeof(RectTransform));
            // The log entry is a template under the prefab holder, with its text child assigned to
            // _entry.
            var entry = Child<CombatLogEntry>(prefabs, "LogEntry");
            entry.Set("_entry", Child<TextMeshProUGUI>(entry.transform, "Text"));
            log.Set("_logPrefab", entry.gameObject).Set("_contentTransform", content.transform)
                .Set("_contentRectTransform", content.GetComponent<RectTransform>());

            // The manager is wired last because it needs every object built above.
            manager.Set("_currentFight", fight).Set("_combatSlots", slots).Set("_combatLog", log).Set("_combatSceneUI", ui)
                .Set("_raiderCombatUI", raiderUI).Set("_enemyCombatUI", enemyUI).Set("_combatBackground", background);
        }

        // A floating text prefab of the pool.
        private static T BattleText<T>(Transform prefabs, string name) where T : ActivatedBattleUI
        {
            // The object gets RectTransform, CanvasGroup and T, and the common fields are then
            // filled from its own components. T is returned so callers can chain the fields
            // specific to that type.
            var text = Child(prefabs, name, typeof(RectTransform), typeof(CanvasGroup), typeof(T)).GetComponent<T>();
            return text.Set("rectTransform", text.GetComponent<RectTransform>()).Set("canvasGroup", text.GetComponent<CanvasGroup>())
                .Set("activatedText", Child<TextMeshProUGUI>(text.transform, "Text"));
        }

        // An action button: its Button on the same object (the scene's OnClick selects the action), icon, sprite loader,
        // shortcut and amount texts.
        private static CombatActionButton ActionButton(Transform parent, string name, Enums.EKeyBindCombatOptions option, bool pressSelects = true)
        {
            // The Button sits on the same object that receives CombatActionButton, so _button and
            // the listener both use this object.
            var go = Child(parent, name, typeof(RectTransform), typeof(Button));
            // The icon child carries both the Image and the sprite loader that fills it.
            var icon = Child(go.transform, "Icon", typeof(RectTransform), typeof(Image), typeof(LoadSpriteFromURL));
            var button = go.AddComponent<CombatActionButton>();
            button.Set("_combatOption", option).Set("_button", go.GetComponent<Button>()).Set("_buttonIcon", icon.GetComponent<Image>())
                .Set("_spriteLoader", icon.GetComponent<LoadSpriteFromURL>())
                .Set("_shortcut", Child<TextMeshProUGUI>(go.transform, "Shortcut")).Set("_amount", Child<TextMeshProUGUI>(go.transform, "Amount"))
                .Set("_selectedImagesColor", Color.yellow).Set("_disabledImagesColor", Color.gray).Set("_disabledTextColor", Color.gray);
            // When pressSelects is true, a click calls CombatActionButtonPressed through a
            // persistent listener.
            if (pressSelects) UnityEventTools.AddPersistentListener(go.GetComponent<Button>().onClick, button.CombatActionButtonPressed);
            return button;
        }

        private static CombatSlotPlacements Placements(Transform parent, string name)
        {
            var placements = Child<CombatSlotPlacements>(parent, name);
            var places = new List<Transform>();
            // This creates Place0, Place1 and Place2 under the placements object.
            for (int i = 0; i < 3; i++) places.Add(Child(placements.transform, "Place" + i).transform);
            // Both the even and odd fields get the same list object, so either parity uses the
            // same three places. The cached selections start empty.
            return placements.Set("_evenPlacements", places).Set("_oddPlacements", places).Set("cachedSlotSelections", new List<CombatSlot>());
        }

        // The combat slot: one participant prefab per kind, the slot's canvas (target button, arrows, HP bar, effect bars).
        private static GameObject SlotPrefab(Transform prefabs)
        {
            var slot = Child<CombatSlot>(prefabs, "CombatSlot");
            var raider = Participant<RaiderParticipant>(slot.transform, "Raider");
            string[] layers = { "Hair", "Head", "Body", "Dress", "Weapon", "Helmet" };
            // Field names come from the lowercased layer, so "Helmet" sets _helmetSpriteRenderer.
            foreach (string layer in layers) raider.Set($"_{layer.ToLowerInvariant()}SpriteRenderer", Child<SpriteRenderer>(raider.transform, layer));
            // The helmet's hair mask sprites (the blank one is what a helmet without its own mask uses).
            var blankMask = Sprite.Create(new Texture2D(24, 32), new Rect(0, 0, 24, 32), new Vector2(0.5f, 0.5f));
            blankMask.name = "MASK_HELMET_BLANK";
            raider.GetComponent<RaiderCombatAnimations>().Set("hairMask", new List<Sprite> { blankMask });
            raider.Set("_hairMaskSpriteRenderer", Child<SpriteMask>(raider.transform, "HairMask"))
                .Set("_summonSpriteAnimation", Child<SimpleAnimationsSpriteRenderer>(raider.transform, "Summon"));
            var monster = Participant<MonsterParticipant>(slot.transform, "Monster");
            monster.Set("_monsterSpriteRenderer", Child<SpriteRenderer>(monster.transform, "Sprite"));
            var mob = Participant<MobParticipant>(slot.transform, "Mob");
            mob.Set("_mobSpriteRenderer", Child<SpriteRenderer>(mob.transform, "Sprite"));
            // The minion and mirage pass their animations type, so it is added before Participant
            // looks up the CombatAnimations component.
            var minion = Participant<MinionParticipant>(slot.transform, "Minion", typeof(MinionCombatAnimations));
            minion.Set("_minionSpriteRenderer", Child<SpriteRenderer>(minion.transform, "Sprite"))
                .Set("_summonSpriteAnimation", Child<SimpleAnimationsSpriteRenderer>(minion.transform, "Summon"));
            var mirage = Participant<MinionMirageParticipant>(slot.transform, "Mirage", typeof(MinionMirageCombatAnimations));
            mirage.Set("_minionMirageSpriteRenderer", Child<SpriteRenderer>(mirage.transform, "Sprite"));
            // The mirage gets the same six layer renderers as the raider, named the same way.
            foreach (string layer in layers) mirage.Set($"_{layer.ToLowerInvariant()}SpriteRenderer", Child<SpriteRenderer>(mirage.transform, layer));
            mirage.GetComponent<MinionMirageCombatAnimations>().Set("hairMask", new List<Sprite> { blankMask });
            mirage.Set("_hairMaskSpriteRenderer", Child<SpriteMask>(mirage.transform, "HairMask"))
                .Set("_summonSpriteAnimations", Child<SimpleAnimationsSpriteRenderer>(mirage.transform, "Summon"));

            var slotCanvas = Child<Canvas>(slot.transform, "SlotCanvas");
            var hpBar = Child<CombatHpBar>(slotCanvas.transform, "HpBar");
            // The bar's six colors are set in this order.
            hpBar.barColors = new List<Color> { new Color(0.2f, 0.4f, 1f), Color.yellow, Color.red, Color.green, Color.magenta, new Color(0f, 1f, 1f) };
            slot.Set("_combatParticipantRaiderPrefab", raider).Set("_combatParticipantMonsterPrefab", monster)
                .Set("_combatParticipantMobPrefab", mob).Set("_combatParticipantMinionPrefab", minion)
                .Set("_combatParticipantMirageMinionPrefab", mirage)
                .Set("_slotCanvas", slotCanvas).Set("_targetButton", Child<Button>(slotCanvas.transform, "TargetButton"))
                .Set("_hpBar", hpBar)
                .Set("_buffsBar", EffectBar(slotCanvas.transform, "Buffs", true))
                .Set("_debuffsBar", EffectBar(slotCanvas.transform, "Debuffs", false));
            // The GameObject is returned because the slot manager's field holds the prefab object.
            return slot.gameObject;
        }

        // A participant prefab (kept inside the slot prefab, inactive: the slot instantiates it under itself).
        private static T Participant<T>(Transform slot, string name, System.Type animations = null) where T : CombatParticipant
        {
            // Each participant is made in a holder inside the slot, so all five kinds ship with
            // the one slot prefab.
            var holder = Prefabs(slot);
            var participant = Child<T>(holder, name);
            if (animations != null) participant.gameObject.AddComponent(animations);
            // These lookups find only components already on the participant, whether added by
            // Child or by the animations argument above.
            participant.Set("_combatAnimations", participant.GetComponent<CombatAnimations>())
                .Set("_actionAnimation", participant.GetComponent<SlotActionAnimation>())
                .Set("_auraAnimation", Child<SlotAuraAnimation>(participant.transform, "Aura"));
            // The action animation draws on its own Action sprite renderer child.
            participant.GetComponent<SlotActionAnimation>().Set("_spriteRenderer", Child<SpriteRenderer>(participant.transform, "Action"));
            Child<Animator>(participant.transform, "Animator");
            // The holder is inactive, so the lookup passes true to include inactive children and
            // still find the Animator made just above.
            participant.Set("_animator", participant.GetComponentInChildren<Animator>(true));
            return participant;
        }

        private static CombatSceneEffectBar EffectBar(Transform parent, string name, bool isBuff)
        {
            var bar = Child<CombatSceneEffectBar>(parent, name);
            // The square template sits in the bar's own prefab holder, so each buff and debuff bar
            // carries its own copy.
            var square = Child<CombatSceneEffectsSquare>(Prefabs(bar.transform), "EffectSquare");
            square.Set("_tooltipImage", Child<TooltipImage>(square.transform, "Tooltip"));
            // isBuff separates the buffs bar from the debuffs bar. The squares are parented under
            // Squares, and the stack starts empty.
            return bar.Set("isBuff", isBuff).Set("_effectSquarePrefab", square.gameObject)
                .Set("_effectsSquareParent", Child(bar.transform, "Squares").transform)
                .Set("_effectsStack", new List<CombatSceneEffectsSquare>());
        }
    }
}
