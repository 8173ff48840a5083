/*
 * Tracks the raiders loaded for play, with slot 0 as the active raider, and forwards raider
 * updates to the serialized AccountRaiders. When the scene changes to the main menu, the loaded
 * list is cut back to the active raider plus two empty slots.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Enums;

namespace TelriVik.GameServices
{
    public class PlayerRaidersDataManager : Manager
    {
        [SerializeField] private AccountRaiders _accountRaiders;

        /// <summary>
        /// Requires LoadedRaiders to be set and non-empty; otherwise this throws.
        /// </summary>
        public LoadedRaider ActiveRaider => LoadedRaiders[0];
        public List<LoadedRaider> LoadedRaiders { get; set; }
        public AccountRaiders AccountRaiders => _accountRaiders;

        void Start()
        {
            // Uses GameManager's static accessor, so GameManager.Awake must have run first.
            GameManager.ScenesTransition.OnSceneChange += ClearLoadedRaiders;
        }

        public override void InitializeManager()
        {
            base.InitializeManager();
            _managerInitialized = true;
        }

        public void SetActiveRaider(LoadedRaider raider)
        {
            // Tags the Sentry scope with the raider's token id so later events carry it, then
            // replaces slot 0, which must already exist.
            Sentry.SentrySdk.ConfigureScope(
                scope =>
                {
                    scope.SetTag("activeRaider", raider.raiderData.tokenId.ToString());
                });
            LoadedRaiders[0] = raider;
        }

        public void UpdateRaiderMetaData(LoadedRaider raider)
        {
            _accountRaiders.UpdateRaiderMetaData(raider);
        }
        
        public void UpdateRaider(LoadedRaider raider)
        {
            _accountRaiders.UpdateRaider(raider);
        }

        public void UpdateRaiderInventory(LoadedRaider raider)
        {
            _accountRaiders.UpdateRaiderInventory(raider);
        }

        public void ClearAccountRaiders()
        {
            _accountRaiders.RaidersInAccount.Clear();
        }

        public void ClearLoadedRaiders(Enums.ESceneID id)
        {
            if (id == Enums.ESceneID.MainMenu)
            {
                // Keeps the list length at three: for example, [A, B, C] becomes [A, null, null].
                var activeRaiderOnly = new List<LoadedRaider>();
                activeRaiderOnly.Add(LoadedRaiders[0]);
                activeRaiderOnly.Add(null);
                activeRaiderOnly.Add(null);
                LoadedRaiders = activeRaiderOnly;
            }
        }
    }
}
