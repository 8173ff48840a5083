using System.Collections.Generic;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The DungeonCompleted scene: DungeonClearedManager shows the result event (one results panel per raider: name, xp,
    /// items, runs left), the Chest drops, is clicked open and reveals the loot, and Continue finishes the instance and
    /// goes back to the main menu.
    /// </summary>
    public static class DungeonCompletedScene
    {
        public static void Build()
        {
            Transform prefabs = Prefabs();
            Transform canvas = Canvas();

            // A looted item's card.
            var card = Child<DungeonLootCard>(prefabs, "LootCard");

            // The results, behind the chest until it opens: a panel per raider of the party, and the endless run's panel.
            var results = Child(canvas, "Results", typeof(RectTransform));
            var handlers = new List<ResultsInfoHandler>();
            for (int i = 0; i < 3; i++) handlers.Add(Handler<ResultsInfoHandler>(results.transform, "Raider" + (i + 1), card.gameObject));
            var endless = Handler<EndlessResultsInfoHandler>(results.transform, "Endless", card.gameObject);
            results.SetActive(false);

            var manager = Child<DungeonClearedManager>(canvas, "DungeonCleared");
            manager.Set("_resultsInfoHandlers", handlers).Set("_endlessResultsInfoHandler", endless)
                .Set("_titleText", Child<TextMeshProUGUI>(canvas, "Title")).Set("_bodyText", Child<TextMeshProUGUI>(canvas, "Body"))
                .Set("_continueButton", Child<Button>(canvas, "ContinueButton"));
            Child<TextMeshProUGUI>(canvas.Find("ContinueButton"), "Label").text = "Continue";

            // The chest: drops, idles until clicked, unlocks (each animation a frame of the chest's sheet).
            var chest = Child(canvas, "Chest", typeof(RectTransform), typeof(Image), typeof(Button), typeof(SimpleAnimationsImage));
            var frame = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            chest.GetComponent<SimpleAnimationsImage>().Set("_targetRenderer", chest.GetComponent<Image>()).Set("_animPropertiesList", new[]
            {
                new AnimationProperties { AnimationName = "Drop", SpritesToAnimate = new[] { frame }, TotalAnimationTime = 0.5f },
                new AnimationProperties { AnimationName = "Idle", SpritesToAnimate = new[] { frame }, TotalAnimationTime = 1f },
                new AnimationProperties { AnimationName = "Unlock", SpritesToAnimate = new[] { frame }, TotalAnimationTime = 0.5f },
            });
            chest.AddComponent<Chest>().Set("dungeonCleared", manager).Set("lootElements", new[] { results })
                .Set("chestSounds", new[] { Clip(), Clip(), Clip() });
            UnityEventTools.AddPersistentListener(chest.GetComponent<Button>().onClick, chest.GetComponent<Chest>().OpenChest);
        }

        // A blank sound, as the scene's unset clips are.
        private static AudioClip Clip() => (AudioClip)System.Activator.CreateInstance(typeof(AudioClip), nonPublic: true);

        private static T Handler<T>(Transform parent, string name, GameObject card) where T : ResultsInfoHandler
        {
            var handler = Child<T>(parent, name);
            handler.ItemObjectPrefab = card;
            handler.LootInfoParent = Child(handler.transform, "Items", typeof(RectTransform));
            handler.RaiderNameText = Child<TextMeshProUGUI>(handler.transform, "RaiderName");
            handler.XPEarnedText = Child<TextMeshProUGUI>(handler.transform, "XPEarned");
            handler.ItemEarnedText = Child<TextMeshProUGUI>(handler.transform, "ItemsEarned");
            handler.RunsRemainingText = Child<TextMeshProUGUI>(handler.transform, "RunsRemaining");
            return handler;
        }
    }
}
