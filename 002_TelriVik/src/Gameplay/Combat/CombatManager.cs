using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.GameServices;
using Managers;
using UI;
using UnityEngine;

namespace Gameplay.Combat
{
    /// <summary>
    /// The combat scene's entry point. It builds the fight from GameManager.Dungeon.CurrentResponse:
    /// background, one slot per participant, the action bar, then hands over to DungeonFight once
    /// every sprite and action animation has arrived. Instance is the scene's manager.
    /// </summary>
    public class CombatManager : MonoBehaviour
    {
        [SerializeField] private DungeonFight _currentFight;
        [SerializeField] private CombatSlotManager _combatSlots;
        [SerializeField] private CombatLog _combatLog;
        [SerializeField] private CombatSceneUI _combatSceneUI;
        [SerializeField] private RaiderCombatUI _raiderCombatUI;
        [SerializeField] private EnemyCombatUI _enemyCombatUI;
        [SerializeField] private CombatBackground _combatBackground;

        public static CombatManager Instance { get; private set; }

        public DungeonFight CurrentFight => _currentFight;
        public CombatSlotManager CombatSlots => _combatSlots;
        public CombatLog CombatLog => _combatLog;
        public RaiderCombatUI RaiderCombatUI => _raiderCombatUI;
        public EnemyCombatUI EnemyCombatUI => _enemyCombatUI;

        private InstanceEventGetStateResponse CurrentResponse => GameManager.Dungeon.CurrentResponse;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            StartCoroutine(SetUpCombat());
        }

        /// <summary>
        /// The party1 raider whose turn is next (DungeonFight.NextRaiderTurnID); null if none.
        /// </summary>
        public ParticipantView GetParticipantViewForCurrentTurn()
        {
            string combatId = $"raider_{_currentFight.NextRaiderTurnID}";
            return CurrentResponse.eventData.party1.FirstOrDefault(participant => participant.combatId == combatId);
        }

        /// <summary>
        /// The player's loaded raider whose turn is next; null if it is not one of them.
        /// </summary>
        public LoadedRaider GetLoadedRaiderForCurrentTurn()
        {
            return GameManager.PlayerRaiders.LoadedRaiders.FirstOrDefault(raider =>
                raider != null && raider.raiderData.tokenId.ToString() == _currentFight.NextRaiderTurnID);
        }

        /// <summary>
        /// Rebuilds the action bar for the raider whose turn it now is.
        /// </summary>
        public void UpdateCombatUI()
        {
            _combatSceneUI.UpdateUI();
        }

        private IEnumerator SetUpCombat()
        {
            // One frame first, so every component of the scene has run Start (loggers).
            yield return null;

            InstanceEventGetStateResponse response = CurrentResponse;
            GameManager.Dungeon.UpdateCurrentResponse(response);
            EventData eventData = response.eventData;

            // The local raider starts as the player's first raider; the turn order then names the
            // raider who acts first.
            _combatSlots.UpdateLocalRaider(response.raiderParticipants[0].combatId);
            _currentFight.UpdateNextRaiderTurnID(eventData.turns);

            bool waitForBackground = !string.IsNullOrEmpty(eventData.combatBackground);
            if (waitForBackground)
            {
                _combatBackground.SetBackgroundDetails(eventData.combatBackgroundDimensions);
                CombatDataManager.DownloadCombatBackground(eventData.combatBackground, _combatBackground.ProcessAndShowBackground);
            }

            CreateCombatParticipants(eventData);

            yield return new WaitUntil(() => _combatSlots.AllSlotsReady() &&
                                             GameManager.Combat.CombatActions.AllActionsProcessed() &&
                                             (!waitForBackground || _combatBackground.Processed()));

            // The action bar reads the action icons, so it is built once they are downloaded.
            _combatSceneUI.SetUpUI(response, _combatSlots);
            _combatSlots.PlayAllParticipantsIdle();

            // With the intro screen up, the fight waits for the player to dismiss it.
            if (ServiceLocator.Get<LoadingScreen>().IsIntroActive())
            {
                ServiceLocator.Get<LoadingScreen>().FinishedLoading();
                yield return new WaitUntil(ServiceLocator.Get<LoadingScreen>().UserInputDone);
            }
            ServiceLocator.Get<LoadingScreen>().HideLoadingScreen();

            _currentFight.LinkCombatLog(_combatLog);
            _currentFight.StartFight(GetFighterIds(eventData.party1), GetFighterIds(eventData.party2), _combatSceneUI, _combatSlots);
        }

        /// <summary>
        /// Fighters first, party by party, then the minion slots (which pair with the fighters
        /// already placed), then the minions themselves.
        /// </summary>
        private void CreateCombatParticipants(EventData eventData)
        {
            List<ParticipantView> party1 = eventData.party1;
            List<ParticipantView> party2 = eventData.party2 ?? new List<ParticipantView>();

            _combatSlots.Initialize(_combatSceneUI);
            _combatSlots.PrepareSlotsPlacements(party1.Count(participant => !IsMinion(participant)),
                party2.Count(participant => !IsMinion(participant)));

            // Minions register themselves with the log while being created, so it needs its list
            // before that; DungeonFight rebuilds it from all slots when the fight starts.
            _combatLog.CreateParticipantsDict(_combatSlots);

            foreach (var participant in party1.Where(participant => !IsMinion(participant)))
            {
                _combatSlots.CreateNewCombatParticipant(participant, true);
            }
            foreach (var participant in party2.Where(participant => !IsMinion(participant)))
            {
                _combatSlots.CreateNewCombatParticipant(participant, false);
            }

            _combatSlots.PrepareMinionSlots();

            foreach (var participant in party1.Where(IsMinion))
            {
                _combatSlots.CreateNewCombatParticipant(participant, true);
            }
            foreach (var participant in party2.Where(IsMinion))
            {
                _combatSlots.CreateNewCombatParticipant(participant, false);
            }
        }

        /// <summary>
        /// DungeonFight keeps minions apart from the two sides' fighters.
        /// </summary>
        private static List<string> GetFighterIds(List<ParticipantView> party)
        {
            return party == null
                ? new List<string>()
                : party.Where(participant => !IsMinion(participant)).Select(participant => participant.combatId).ToList();
        }

        private static bool IsMinion(ParticipantView participant) =>
            participant.type == Enums.EParticipantType.minion.ToString();
    }
}
