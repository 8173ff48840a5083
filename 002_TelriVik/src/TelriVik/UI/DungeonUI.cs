using System;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelriVik.UI
{
    /// <summary>
    /// One dungeon card of the missions menu. The raid button raises OnRaidButtonPress with the
    /// card's data; the loot button fills and opens the shared loot popup; the autorun button (solo
    /// cards only) opens the shared autorun popup.
    /// </summary>
    public class DungeonUI : MonoBehaviour
    {
        public Action<DynamicDungeonData> OnRaidButtonPress;
        public Button raidButton;
        /// <summary>
        /// Picture of the card: the image at url when there is one, else built-in icon iconNum.
        /// </summary>
        public int iconNum;
        public string url;

        [SerializeField] private TMP_Text _dungeonTitle;
        [SerializeField] private TMP_Text _dungeonDescription;
        [SerializeField] private TMP_Text _keyCost;
        [SerializeField] private TMP_Text _suggestedLevel;
        [SerializeField] private Image _dungeonImage;
        [SerializeField] private List<Sprite> _dungeonIcons = new List<Sprite>();
        [SerializeField] private Button _lootButton;
        [SerializeField] private Button _autorunButton;

        private DynamicDungeonData _dungeonData;
        private DungeonLootPopup _dungeonLootPopup;
        private AutorunPopup _autorunPopup;
        private bool _isParty;
        private bool _isHeroic;

        /// <summary>
        /// iconNum and url must be set before this call.
        /// </summary>
        public void SetDungeonInfo(DynamicDungeonData dungeonData, DungeonLootPopup dungeonLootPopup, AutorunPopup autorunPopup, bool isParty)
        {
            _dungeonData = dungeonData;
            _dungeonLootPopup = dungeonLootPopup;
            _autorunPopup = autorunPopup;
            _isParty = isParty;

            _dungeonTitle.text = dungeonData.title;
            _dungeonDescription.text = dungeonData.description;
            _keyCost.text = dungeonData.keysCost.ToString();
            _suggestedLevel.text = GetSuggestedLevel();

            raidButton.onClick.AddListener(() => OnRaidButtonPress?.Invoke(_dungeonData));
            _lootButton.onClick.AddListener(OpenLootPopup);
            _autorunButton.onClick.AddListener(OpenAutorunPopup);

            SetDungeonImage();
            UpdateAutorunState();
        }

        public void SetHeroic(bool isHeroic)
        {
            _isHeroic = isHeroic;
        }

        /// <summary>
        /// Solo cards offer autorun once the active raider has progressed at least 5 in this
        /// dungeon; party cards never do (the party screen has its own button).
        /// </summary>
        public void UpdateAutorunState()
        {
            var progression = GameManager.PlayerRaiders.ActiveRaider.raiderData.restrictions.contentProgression;
            bool canAutorun = !_isParty && progression != null &&
                              progression.TryGetValue(_dungeonData.instanceType, out int progress) && progress >= 5;
            _autorunButton.gameObject.SetActive(canAutorun);
        }

        public string GetDungeonTitle() => _dungeonData.title;

        public int GetKeyCost() => _dungeonData.keysCost;

        /// <summary>
        /// The level first, then the rest of the range, e.g. ["12", "15"] gives "12-15".
        /// </summary>
        public string GetSuggestedLevel() => string.Join("-", _dungeonData.suggestedLevel);

        private void OpenLootPopup()
        {
            ServerSharedData sharedData = ServiceLocator.Get<ServerSharedData>();
            var lootData = _isParty
                ? sharedData.GetPartyDungeonLootData(_dungeonData.instanceType)
                : sharedData.GetDungeonLootData(_dungeonData.instanceType);
            _dungeonLootPopup.GenerateLootData(lootData?.DungeonLootItems);
            _dungeonLootPopup.OpenPopUp();
        }

        private void OpenAutorunPopup()
        {
            // Heroic only when heroic is selected and the dungeon has no fixed difficulty, as for
            // raids.
            var difficulty = _isHeroic && _dungeonData.difficulty == null ? Enums.EDifficulty.Heroic : Enums.EDifficulty.Normal;
            _autorunPopup.initVariables(difficulty, _dungeonData);
            _autorunPopup.Start();
        }

        private void SetDungeonImage()
        {
            if (string.IsNullOrEmpty(url))
            {
                if (iconNum < _dungeonIcons.Count)
                {
                    _dungeonImage.sprite = _dungeonIcons[iconNum];
                }
                return;
            }

            ServiceLocator.Get<AssetsLoader>().GetAssetTexture(url, tex =>
            {
                if (tex == null)
                {
                    return;
                }

                _dungeonImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            });
        }
    }
}
