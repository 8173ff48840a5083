/*
 * Builds the two boot scenes in code. Initialization registers the persistent-managers scene and
 * the menu load channel with Addressables, makes scene assets for the persistent managers and the
 * login menu, and hands them to an InitializationLoader. PersistentManagers builds the GameManager
 * root with the service list and the data managers. It then builds a canvas under that root
 * holding the error popup, the guild-run notice, the audio settings and the loading screens, and
 * finally gives those UI pieces to the LoadingScreen and PopUpService entries. Service creates
 * each service object, and ServiceOf later finds it again in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAMENEX.Raiders;
using EventChannels.ScriptableObjects;
using Managers;
using SceneManagement;
using SceneManagement.ScriptableObjects;
using TMPro;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>Scene 0 (the InitializationLoader and its assets) and the persistent managers scene it loads.</summary>
    public static class BootScenes
    {
        public static void Initialization()
        {
            // The keys registered here are the same strings used for the AssetReferences below.
            Addressables.RegisterScene("PersistentManagers", "PersistentManagers");
            Addressables.Register("MenuLoadChannel", Asset<LoadEventChannelSO>("MenuLoadChannel"));
            var persistent = Asset<GameSceneSO>("PersistentManagers", s =>
            {
                s.sceneName = "PersistentManagers";
                s.sceneReference = new AssetReference("PersistentManagers");
            });
            // Login is the only entry the loader gets in _menuToLoad.
            var login = Asset<GameSceneSO>("Login", s =>
            {
                s.sceneName = "Login";
                s.sceneReference = new AssetReference("Login");
            });
            // The loader is created last, after every asset it refers to exists.
            Child(null, "InitializationLoader").AddComponent<InitializationLoader>()
                .Set("_persistentManagersScene", persistent)
                .Set("_menuToLoad", new[] { login })
                .Set("_menuLoadChannel", new AssetReference("MenuLoadChannel"));
        }

        public static void PersistentManagers()
        {
            Transform root = Child(null, "GameManager", typeof(GameManager)).transform;

            var services = Child<ServicesManager>(root, "ServicesManager");
            // Each service type appears once, so ServiceOf below finds exactly the object made
            // here.
            var list = new List<GameService>
            {
                Service<LoggerService>(services.transform),
                Service<BackendService>(services.transform),
                Service<PlayerData>(services.transform),
                Service<AssetsLoader>(services.transform),
                Service<ServerSharedData>(services.transform),
                Service<PopUpService>(services.transform),
                Service<LoadingScreen>(services.transform),
            };
            services.Set("_gameServicesList", list);

            Child<PlayerRaidersDataManager>(root, "PlayerRaidersDataManager").Set("_accountRaiders", Asset<AccountRaiders>("AccountRaiders"));
            DungeonConfig.Apply(Child<DungeonDataManager>(root, "DungeonDataManager"));
            Child<CombatDataManager>(root, "CombatDataManager");
            // Makes one scene pair for each ESceneID value except None. The scene name is the enum
            // member's name, so each scene must be named after its id.
            Child<ScenesTransitionManager>(root, "ScenesTransitionManager").Set("_scenesPairs", Enum.GetValues(typeof(Enums.ESceneID))
                .Cast<Enums.ESceneID>()
                .Where(id => id != Enums.ESceneID.None)
                .Select(id => new ScenePair().Set("_sceneID", id).Set("_sceneName", id.ToString()))
                .ToList());
            // The potions asset lists two health potions, each with its object name set to its
            // asset key.
            Child<StashCurrencyDataManager>(root, "StashCurrencyDataManager").Set("allPotions", Asset<ListPotionForTesting>("PotionsList", l =>
            {
                l.allPotions = new List<Potion>
                {
                    Asset<HealthPotion>("MINOR_HEALTH_POTION", p => p.name = "MINOR_HEALTH_POTION"),
                    Asset<HealthPotion>("BASIC_HEALTH_POTION", p => p.name = "BASIC_HEALTH_POTION"),
                };
            }));
            // The mixer gets three volume names, one for each of the master, music and effects
            // sliders built in AudioSettings.
            var music = Child<MusicManager>(root, "MusicManager").Set("_audioGeneralMixer", new AudioMixer("MasterVolume", "MusicVolume", "SFXVolume"));
            Child<TradeManager>(root, "TradeManager");
            Child<SpriteManager>(root, "SpriteManager");

            // The persistent UI lives under the GameManager, which keeps itself across scene loads.
            // Tab and Shift+Tab move between the inputs of whichever scene is loaded.
            Transform canvas = Child(root, "Canvas", typeof(RectTransform), typeof(Canvas), typeof(EventSystem), typeof(InputTabbing)).transform;
            var errorPopup = Child<LogErrorPopupManager>(canvas, "LogErrorPopup");
            LabelledButton(errorPopup.transform, "CloseButton", "Close").onClick.AddListener(errorPopup.CloseError);
            // The notice has no component of its own. Its close button just deactivates it, and
            // PopUpService gets the object at the end.
            GameObject notAllowed = Child(canvas, "NotAllowedGuildRun");
            Child<TextMeshProUGUI>(notAllowed.transform, "Message").text = "Guild members' raiders can't be sent on this run.";
            LabelledButton(notAllowed.transform, "CloseButton", "Close").onClick.AddListener(() => notAllowed.SetActive(false));
            AudioSettings(canvas, music);
            Transform loading = Child(canvas, "LoadingScreens").transform;
            var basic = Child<LoadingScreenUI>(loading, "Basic");
            var intro = Child<LoadingScreenUI>(loading, "Intro");
            // Only the basic loading screen starts visible. Both go to LoadingScreen in the order
            // basic, then intro.
            intro.gameObject.SetActive(false);
            // The list holds the services typed as GameService, so ServiceOf finds them again by
            // their concrete type.
            ServiceOf<LoadingScreen>(list).Set("_loadingsScreensUI", new List<LoadingScreenUI> { basic, intro });
            ServiceOf<PopUpService>(list).Set("_notAllowedGuildRun", notAllowed);
        }

        /// <summary>
        /// The audio settings button and popup MusicManager holds: master, music and SFX sliders (each plays the sample
        /// sound when released), restore defaults and close.
        /// </summary>
        private static void AudioSettings(Transform canvas, MusicManager music)
        {
            var open = LabelledButton(canvas, "AudioSettingsButton", "Audio");
            ((RectTransform)open.transform).anchoredPosition = new Vector2(900f, -500f); // the bottom right corner
            var popup = Child<PopupCanvasManager>(canvas, "AudioSettings");
            var blur = Child<Image>(popup.transform, "Blur");
            var audio = Child<AudioSettingsManager>(popup.transform, "AudioPanel");
            Child<TextMeshProUGUI>(audio.transform, "Title").text = "Audio";
            // The slider's object name is also the field it fills, so one string both names the
            // object and picks the AudioSettingsManager field.
            foreach ((string field, string label) in new[] { ("_generalSlider", "Master"), ("_musicSlider", "Music"), ("_sfxSlider", "Effects") })
            {
                var slider = Child<Slider>(audio.transform, field);
                Child<TextMeshProUGUI>(slider.transform, "Label").text = label;
                // Each slider carries a SliderEventTriger that refers back to this panel.
                slider.gameObject.AddComponent<SliderEventTriger>().Set("_audioSettingsManager", audio);
                audio.Set(field, slider);
            }
            LabelledButton(audio.transform, "RestoreDefaults", "Restore defaults").onClick.AddListener(audio.RestoreDefaultValues);
            var close = LabelledButton(audio.transform, "CloseButton", "Close");
            // The panel starts hidden. PopupCanvasManager gets it as popupCanvas, together with
            // the open button, the close button and the blur.
            audio.gameObject.SetActive(false);
            popup.Set("popupCanvas", audio.gameObject).Set("toggleButton", open).Set("closeButton", close).Set("backgroundBlur", blur);
            // The same open button goes to both PopupCanvasManager and MusicManager.
            music.Set("_audioSettigsButton", open).Set("_audioSettingsCanvas", audio.gameObject);
        }

        /// <summary>
        /// Each service object is named after its type, records that name as _serviceName and is
        /// set to initialize on Awake.
        /// </summary>
        private static GameService Service<T>(Transform parent) where T : GameService =>
            Child<T>(parent, typeof(T).Name).Set("_serviceName", typeof(T).Name).Set("initializeOnAwake", true);

        /// <summary>
        /// First throws InvalidOperationException if the list holds no service of that type.
        /// </summary>
        private static T ServiceOf<T>(List<GameService> list) where T : GameService => list.OfType<T>().First();
    }
}
