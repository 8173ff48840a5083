/*
 * Drives the combat screen. On setup it builds ability tooltip texts for the raider whose turn it
 * is, records whether a main-hand weapon is equipped, sets up the raider and enemy panels, and
 * shows item-level comparisons only in PVP instances. Each frame it forwards input listening to
 * the raider panel unless the intro, the loading screen or the run-away window is showing. A turn
 * indicator swaps to the acting raider's portrait and runs a recursive one-second countdown whose
 * callback fires as time runs low and at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelriVik;
using TelriVik.Core;
using TelriVik.Data;
using static TelriVik.GameServices.GameManager;
using Gameplay.Combat;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CombatSceneUI : MonoBehaviour
    {
        // Ilvl view 
        [SerializeField]
        private DuelerInfo theirIlvl;

        [SerializeField]
        private DuelerInfo myIlvl;

        // Current Floor Info 
        [SerializeField]
        private TMP_Text _currFloorPoints;

        [SerializeField]
        private GameObject _runAwayWindow;
        [SerializeField]
        private ScrollRect _consumablesScrollRect;

        public float scrollSpeed = 0.01f;

        public bool WeaponEquiped => _weaponEquiped;

        // Combat Slots
        private CombatSlotManager _combatSlotManager;

        /// <summary>
        /// Set from the current turn raider's main-hand slot and exposed through WeaponEquiped.
        /// </summary>
        private bool _weaponEquiped;
        private bool _runeEquiped;

        // Tooltips
        [SerializeField]
        private Dictionary<string, string> _allAbilitiesDescriptions;
        public Transform effectInfoShower;
        
        [SerializeField]
        private RaiderCombatUI _raiderCombatUI;
        [SerializeField]
        private EnemyCombatUI _enemyCombatUI;

        [Header("Turns")]
        [SerializeField]
        private GameObject _turns;
        [SerializeField]
        private TMP_Text _currTurnTime;
        [SerializeField]
        private Image _currTurnImage;
        [SerializeField]
        private Image _currTurnHair;
        [SerializeField]
        private Animator _turnAnimator;
        /// <summary>
        /// Comparing against this id keeps repeated calls for the same turn from restarting the
        /// timer.
        /// </summary>
        private string _currTurnCombatId;

        private void Awake()
        {
            this.enabled = true; // do this so it awakes
        }

        /// <summary>
        /// Starts from an empty dictionary on every call; if the turn's view is not found, it logs
        /// and leaves the dictionary empty. Actions with subtalents take the first subtalent's
        /// tooltip. Two action types that match after lowercasing make Add throw.
        /// </summary>
        private void AddDescriptions()
        {
            _allAbilitiesDescriptions = new Dictionary<string, string>();
            ParticipantView currentRaiderViewInstance = CombatManager.Instance.GetParticipantViewForCurrentTurn();
            if (currentRaiderViewInstance == null)
            {
                Debug.LogError("View not found for current turn of raider: " + CombatManager.Instance.CurrentFight.NextRaiderTurnID, this);
                return;
            }
            
            foreach (CombatAction action in currentRaiderViewInstance.actions)
            {
                if (action.classTalent != null && action.classTalent.subTalents.Length > 0)
                {
                    _allAbilitiesDescriptions.Add(action.type.ToLower(), Tooltips.GetDescription(action.classTalent.subTalents[0].id));    
                }
                else
                {
                    _allAbilitiesDescriptions.Add(action.type.ToLower(), Tooltips.GetDescription(action.type.ToLower()));
                }
            }
        }
        
        /// <summary>
        /// Highest level among the equipped items, or 0 when nothing is equipped.
        /// </summary>
        private static int FindMaxIlvl(ParticipantView participant)
        {
            int max = 0;
            participant.equippedItems.ForEach(
                delegate(Item item)
                {
                    if (item.level > max) max = item.level;
                }
            );
            return max;
        }

        public void SetUpUI(InstanceEventGetStateResponse response, CombatSlotManager combatSlotManager)
        {
            // Descriptions are built first, so tooltips exist even if the raider lookup below
            // fails and the method returns before the panels are set up.
            AddDescriptions();
            _combatSlotManager = combatSlotManager;
            
            LoadedRaider raider = CombatManager.Instance.GetLoadedRaiderForCurrentTurn();
            if (raider == null)
            {
                Debug.LogError("Raider: " + CombatManager.Instance.CurrentFight.NextRaiderTurnID + ", for next raider turn was not found!");
                return;
            }
            // Here the flag is only ever set to true; UpdateUI recomputes it both ways.
            if (raider.GetEquippedItem(ESlot.Main_Hand) != null)
            {
                _weaponEquiped = true;
            }

            _raiderCombatUI.SetUp(this, _combatSlotManager);
            _enemyCombatUI.SetUp(_combatSlotManager);

            // The three PVP instance types show the max item level of party2[0] and of the first
            // raider participant, then load both gear views as coroutines.
            if (response.instanceType == Enums.EInstanceType.CUSTOM_PVP.ToString()
                || response.instanceType == Enums.EInstanceType.RANKED_PVP.ToString()
                || response.instanceType == Enums.EInstanceType.UNRANKED_PVP.ToString())
            {
                theirIlvl.target.text = "Their ilvl:";
                myIlvl.target.text = "My ilvl:";

                theirIlvl.value.text = FindMaxIlvl(response.eventData.party2[0]).ToString();
                myIlvl.value.text = FindMaxIlvl(response.raiderParticipants[0]).ToString();
                StartCoroutine(theirIlvl.SetData(response.eventData.party2[0].equippedItems));
                StartCoroutine(myIlvl.SetData(response.raiderParticipants[0].equippedItems));
                return;
            }
            theirIlvl.HideAll();
            myIlvl.HideAll();
        }

        public void UpdateUI()
        {
            AddDescriptions();
            LoadedRaider raider = CombatManager.Instance.GetLoadedRaiderForCurrentTurn();
            if (raider == null)
            {
                Debug.LogError("Raider: " + CombatManager.Instance.CurrentFight.NextRaiderTurnID + ", for next raider turn was not found!");
                return;
            }

            _weaponEquiped = raider.GetEquippedItem(ESlot.Main_Hand) != null;
            _raiderCombatUI.UpdateUI();
        }

        private void Update()
        {
            // Input is held back while the intro or the loading screen is visible or the run-away
            // window is open.
            if (ServiceLocator.Get<LoadingScreen>().IsIntroActive())
            {
                return;
            }
            if (ServiceLocator.Get<LoadingScreen>().IsLoadingActive())
            {
                return;
            }
            if (_runAwayWindow.activeSelf)
            {
                return;
            }
            _raiderCombatUI.ListenForPlayerPossibleInput();
        }

        public void EnableTurns()
        {
            _turns.SetActive(true);
        }

        public void UpdateCurrentTurnIcon(string combatId, Action callback, int timer = 20)
        {
            // A null id clears the indicator, and StopAllCoroutines ends the running TurnCounter
            // chain.
            if (combatId == null)
            {
                _currTurnCombatId = null;
                _currTurnTime.text = "00";
                _turnAnimator.SetBool("almostUp", false);
                _turnAnimator.SetTrigger("next");
                
                StopAllCoroutines();
                return;
            }
            
            if (_currTurnCombatId == combatId)
            {
                return;
            }
            _currTurnCombatId = combatId;
            
            // The portrait swap is delayed by 0.4 s through Invoke, which StopAllCoroutines does
            // not cancel, while the timer restarts at once with the given seconds.
            Invoke(nameof(TurnIconSwitchHelper), 0.4f);
            StopAllCoroutines();
            StartCoroutine(TurnCounter(TimeSpan.FromSeconds(timer), callback));
        }

        private void TurnIconSwitchHelper()
        {
            // Index 0 is the artwork and index 1 the hair; each image is hidden when its sprite is
            // missing.
            Sprite[] artworkAndHair = _raiderCombatUI.SlotManager.GetRaiderParticipantPortrait(_currTurnCombatId);
            if (artworkAndHair[0] == null)
            {
                _currTurnImage.gameObject.SetActive(false);
            }
            else
            {
                _currTurnImage.gameObject.SetActive(true);
                _currTurnImage.sprite = artworkAndHair[0];
            }
            
            if (artworkAndHair[1] == null)
            {
                _currTurnHair.gameObject.SetActive(false);
            }
            else
            {
                _currTurnHair.gameObject.SetActive(true);
                _currTurnHair.sprite = artworkAndHair[1];
            }
            
            _currTurnImage.preserveAspect = true; // Portrait
        }
        
        private IEnumerator TurnCounter(TimeSpan time, Action callback)
        {
            // Each step waits one second, shows the remaining whole seconds as two digits, and
            // then starts the next step. With the default 20 the first display is 19s; from 09s
            // on, the text turns red and the animator's almostUp flag is set.
            yield return new WaitForSeconds(1);
            
            TimeSpan n = TimeSpan.FromSeconds(time.TotalSeconds - 1);
            _currTurnTime.text = n.Seconds.ToString("D2") + "s";
            if (n.Seconds < 10)
            {
                _currTurnTime.color = Color.red;
                _turnAnimator.SetBool("almostUp", true);
            }

            if (n.Seconds < 5)
            {
                // The callback fires every second below five, and once more at zero; the dungeon
                // fight passes none.
                callback?.Invoke();
            }

            // The chain ends only when the remaining time is exactly zero, so it depends on a
            // positive whole-second start.
            if (n == TimeSpan.Zero)
            {
                _turnAnimator.SetBool("almostUp", false);
                callback?.Invoke();
            }
            else
            {
                StartCoroutine(TurnCounter(n, callback));
            }
        }

        public void UpdateRaiderButtons()
        {
            _raiderCombatUI.UpdateButtons();
        }

        public void DisableButtons()
        {
            _raiderCombatUI.DisableButtons();
        }

        /// <summary>
        /// Moves the list by scrollSpeed in normalized units per call, 0.01 by default, so a
        /// hundred calls span the full width.
        /// </summary>
        public void MoveConsumablesScrollView(bool right)
        {
            if (right)
            {
                _consumablesScrollRect.horizontalNormalizedPosition += scrollSpeed;
            }
            else
            {
                _consumablesScrollRect.horizontalNormalizedPosition -= scrollSpeed;
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive match against lowercased keys, so callers must pass
        /// lowercase identifiers; returns null when nothing matches.
        /// </summary>
        public string GetAbilityDescriptionByIdentifier(string identifier)
        {
            foreach (KeyValuePair<string, string> entry in _allAbilitiesDescriptions)
            {
                if (entry.Key == identifier)
                {
                    return entry.Value;
                }
            }
            return null;
        }

        public void SetFloorPoints(int currFloor, int points)
        {
            // SetFloorPoints(3, 120) shows Current Floor: 3F on one line and Total Points: 120 on
            // the next.
            _currFloorPoints.text = $"Current Floor: {currFloor}F \nTotal Points: {points}";
        }
    }
}
