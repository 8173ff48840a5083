/*
 * Manages the combat slots of one fight: it creates and removes a slot for each participant and
 * keeps those slots indexed by combatId and by side, and it drives the player's target selection
 * for an action. Awake must run first, since it builds every collection and wires the selection
 * handlers. Raider and enemy slots are then made through CreateNewCombatParticipant, and
 * PrepareMinionSlots builds three extra minion slots per side from the raider keys already stored.
 * Choosing an action runs OnPlayerActionSelected, which computes and highlights an auto-cast
 * target. A repeated press or a slot click goes through OnCombatSlotSelected, which collects
 * target IDs until the action's count is met and then hands them to the combat manager.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using Extensions;
using Gameplay.Combat;
using Sirenix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class CombatSlotManager : MonoBehaviour
{
    /// <summary>
    /// Raised with an action type and an actor ID, and Awake subscribes OnPlayerActionSelected to
    /// it, so invoking it twice in a row with the same pair confirms the auto-cast target.
    /// </summary>
    public Action<string, string> PlayerActionSelected;
    public Action<string> TargetSelected;
    /// <summary>
    /// Raised once the required targets are gathered, with the local raider ID, the last selected
    /// combatId (empty for an empty minion slot) and the action type.
    /// </summary>
    public Action<string, string, string> ActionExecuted;
    /// <summary>
    /// Invoked with a clicked slot; Awake routes it to OnCombatSlotSelected.
    /// </summary>
    public Action<CombatSlot> SelectCombatSlot;

    [SerializeField] private Camera _eventCamera;
    [SerializeField] private GameObject _combatSlotPrefab;
    [SerializeField] private CombatSlotPlacements _friendlySlotsPlacements;
    [SerializeField] private CombatSlotPlacements _enemySlotsPlacements;
    [SerializeField] private CombatSlotPlacements _friendlyMinionSlotsPlacements;
    [SerializeField] private CombatSlotPlacements _enemyMinionSlotsPlacements;

    public string CurrentSelectedAction => _currentSelectedAction;

    private UI.CombatSceneUI _combatSceneUI;
    private LoggerService _logger;

    /// <summary>
    /// Holds every participant slot created by CreateNewCombatParticipant, keyed by combatId. The
    /// side-specific dictionaries below hold the same slots split by side and type, and each sorted
    /// key list keeps insertion order.
    /// </summary>
    private Dictionary<string, CombatSlot> _managedSlots;
    private List<string> _sortedManagedSlotsKeys;
    private Dictionary<string, CombatSlot> _friendlySlots;
    private List<string> _sortedFriendlySlotsKeys;
    private Dictionary<string, CombatSlot> _enemySlots;
    private List<string> _sortedEnemySlotsKeys;
    private Dictionary<string, CombatSlot> _friendlyMinionSlots;
    private List<string> _sortedFriendlyMinionSlotsKeys;
    private Dictionary<string, CombatSlot> _enemyMinionSlots;
    private List<string> _sortedEnemyMinionSlotsKeys;

    /// <summary>
    /// Holds the three minion slots per side made by PrepareMinionSlots, each mapped to the
    /// combatId of the raider it is paired with, or to an empty string when it has none. These are
    /// separate from the minion participants held in _friendlyMinionSlots and are never added to
    /// _managedSlots.
    /// </summary>
    private Dictionary<CombatSlot, string> _friendlyMinionCombatSlots;
    private Dictionary<CombatSlot, string> _enemyMinionCombatSlots;

    private List<string> _allAllyIDs;
    private List<string> _allEnemyIDs;
    private List<string> _currentTargetsSelected;
    /// <summary>
    /// Holds the slot chosen by AutoCastTargetAsFirstAvailableMinionSlot, which is used in place of
    /// _autoCastTarget when that string is empty.
    /// </summary>
    private CombatSlot _autocastTargetSlot;

    private string _localRaiderID;
    private string _currentActorID;
    private string _currentSelectedAction;
    /// <summary>
    /// Null when the action has no auto-cast target, empty when the target is the minion slot in
    /// _autocastTargetSlot, and otherwise a combatId in _managedSlots.
    /// </summary>
    private string _autoCastTarget;
    /// <summary>
    /// Last chosen enemy and friendly targets, which CalculateAutoCastTarget reuses while they
    /// still exist and are alive.
    /// </summary>
    private string _lastEnemyTarget;
    private string _lastFriendlyTarget;
    /// <summary>
    /// Running lowest HP in AutoCastTargetAsLeastHpParticipant, where -1 means no alive slot has
    /// been seen yet.
    /// </summary>
    private float _hpValue;
    /// <summary>
    /// Set when an action is chosen and cleared once its targets are complete, so next-target
    /// presses only cycle while a selection is open.
    /// </summary>
    private bool _canCycleThroughTargets;
    /// <summary>
    /// Set when enough targets are gathered and reset later in the same call, so it is only true
    /// while the completion events run and blocks selections made during them.
    /// </summary>
    private bool _allSlotsSelected;

    /// <summary>
    /// Returns the <see cref="Sprite"/>s of a raider by their combatID
    /// </summary>
    /// <param name="combatID"></param>
    /// <returns>Null if raider is slot does not exist or combatId not exists</returns>
    public Sprite[] GetRaiderParticipantPortrait(string combatID)
    {
        // A missing ID is logged and gives null. The cast expects the slot to hold a raider, so
        // any other participant type makes it throw.
        if (_managedSlots.ContainsKey(combatID))
        {
            return ((RaiderParticipant)_managedSlots[combatID].CombatParticipant).GetRaiderPortrait();
        }

        // Log the missing slot, then return null since the attempt to find the sprite fails
        _logger.LogError(combatID + " slot has not been created yet");
        return null;
    }

    /// <summary>
    /// Check if the CurrentHp or CurrentMana of any participant with the provided combatId differs from the HP/Mana value provided by the ActiveStats response.
    /// </summary>
    /// <param name="combatId">The combatId to check</param>
    /// <param name="activeStats">The incoming <see cref="ActiveStats"/></param>
    /// <param name="friendly"></param>
    /// <returns></returns>
    public bool CheckIncorrectCurrentValues(string combatId, ActiveStats activeStats, bool friendly)
    {
        // Scans only the raider, monster and mob slots of the chosen side, not minions, so an ID
        // from the other side or a minion ID returns false.
        foreach (string slotKey in friendly? _friendlySlots.Keys : _enemySlots.Keys)
        {
            if (slotKey.Equals(combatId))
            {
                var combatSlot = friendly ? _friendlySlots[slotKey] : _enemySlots[slotKey];
                // Found the correct slot, check if hp and mana match the response stats
                if (combatSlot.SlotHp.CheckIncorrectCurrentValues(activeStats, friendly))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region Initialization

    /// <summary>
    /// Builds all the collections and sets the selection strings to empty so the Equals calls on
    /// them elsewhere have a value to work on; this must run before any slot is created or
    /// selected.
    /// </summary>
    private void Awake()
    {
        _managedSlots = new();
        _sortedManagedSlotsKeys = new();
        _friendlySlots = new();
        _sortedFriendlySlotsKeys = new();
        _enemySlots = new();
        _sortedEnemySlotsKeys = new();
        _friendlyMinionSlots = new();
        _sortedFriendlyMinionSlotsKeys = new();
        _enemyMinionSlots = new();
        _sortedEnemyMinionSlotsKeys = new();

        _friendlyMinionCombatSlots = new();
        _enemyMinionCombatSlots = new();

        _allAllyIDs = new();
        _allEnemyIDs = new();
        _currentTargetsSelected = new();

        _currentSelectedAction = "";
        _currentActorID = "";
        _lastEnemyTarget = "";
        _lastFriendlyTarget = "";
        _canCycleThroughTargets = false;

        PlayerActionSelected += OnPlayerActionSelected;
        SelectCombatSlot += OnCombatSlotSelected;
        // Uses assignment rather than +=, so it replaces whatever handler the static
        // RaiderCombatUI.NextTargetPressed held before.
        RaiderCombatUI.NextTargetPressed = OnNextTargetPressed;
    }

    private void Start()
    {
        // The logger is fetched here rather than in Awake, so the code paths that log need Start
        // to have run.
        _logger = ServiceLocator.Get<LoggerService>();
    }

    public void Initialize(UI.CombatSceneUI combatSceneUI)
    {
        _combatSceneUI = combatSceneUI;
    }

    /// <summary>
    /// Sets up the raider and enemy placements for the given counts. Minion placements always get
    /// three, matching the three minion slots PrepareMinionSlots creates per side.
    /// </summary>
    public void PrepareSlotsPlacements(int friendlySlots, int enemySlots)
    {
        _friendlySlotsPlacements.SetUp(friendlySlots);
        _enemySlotsPlacements.SetUp(enemySlots);

        _friendlyMinionSlotsPlacements.SetUp(3);
        _enemyMinionSlotsPlacements.SetUp(3);
    }

    /// <summary>
    /// Must run after the raider and enemy participants are created, because it pairs each minion
    /// slot with keys already in the sorted lists. Slot i sits under _oddPlacements[i]. With an odd
    /// count it pairs with key i, or with empty past the end; with an even count slot 0 is unpaired
    /// and slot i pairs with key i-1. Friendly keys A,B,C give A,B,C; keys A,B give empty,A,B; a
    /// single key A gives A,empty,empty.
    /// </summary>
    public void PrepareMinionSlots()
    {
        int friendlyParticipantsCount = _sortedFriendlySlotsKeys.Count;
        int enemyParticipantsCount = _sortedEnemySlotsKeys.Count;

        for (int i = 0; i < 3; i++)
        {
            //Friendly Minions Placement
            _friendlyMinionCombatSlots.Add(Instantiate(_combatSlotPrefab, _friendlyMinionSlotsPlacements._oddPlacements[i]).GetComponent<CombatSlot>(),
                friendlyParticipantsCount.IsOdd() ? (i < _sortedFriendlySlotsKeys.Count ? _sortedFriendlySlotsKeys[i] : "") : (i == 0 ? "" : _sortedFriendlySlotsKeys[i - 1]));

            //Enemy Minions Placement
            _enemyMinionCombatSlots.Add(Instantiate(_combatSlotPrefab, _enemyMinionSlotsPlacements._oddPlacements[i]).GetComponent<CombatSlot>(),
                enemyParticipantsCount.IsOdd() ? (i < _sortedEnemySlotsKeys.Count ? _sortedEnemySlotsKeys[i] : "") : (i == 0 ? "" : _sortedEnemySlotsKeys[i - 1]));
        }

        // The new slots are only initialized with the event camera here and receive no
        // participant.
        foreach (var combatSlotKeyPair in _friendlyMinionCombatSlots)
        {
            combatSlotKeyPair.Key.InitializeSlot(_eventCamera);
        }

        foreach (var combatSlotKeyPair in _enemyMinionCombatSlots)
        {
            combatSlotKeyPair.Key.InitializeSlot(_eventCamera);
        }
    }

    /// <summary>
    /// Duplicate combatIds are logged and ignored, and unknown types return before any slot is
    /// made, so nothing is registered for them.
    /// </summary>
    public void CreateNewCombatParticipant(ParticipantView participant, bool isAlly, bool isLocalRaider = false)
    {
        if (_managedSlots.ContainsKey(participant.combatId))
        {
            _logger.LogError("WARNING: Trying to add an already created participant, server message may have duplicated participants");
            return;
        }
        
        CombatSlot combatSlot;
        // Type strings must match exactly here. Raiders go to the side given by isAlly, monsters
        // and mobs always go to the enemy side, and minions go to the minion placements of their
        // side.
        switch (participant.type)
        {
            case "raider":
                combatSlot = (isAlly ? _friendlySlotsPlacements : _enemySlotsPlacements).CreateNewSlot(_combatSlotPrefab);
                (isAlly ? _friendlySlots : _enemySlots).Add(participant.combatId, combatSlot);
                (isAlly ? _sortedFriendlySlotsKeys : _sortedEnemySlotsKeys).Add(participant.combatId);
                break;

            case "monster":
            case "mob":
                combatSlot = _enemySlotsPlacements.CreateNewSlot(_combatSlotPrefab);
                _enemySlots.Add(participant.combatId, combatSlot);
                _sortedEnemySlotsKeys.Add(participant.combatId);
                break;

            case "minion":
                combatSlot = (isAlly ? _friendlyMinionSlotsPlacements : _enemyMinionSlotsPlacements).CreateNewSlot(_combatSlotPrefab, true);
                (isAlly? _friendlyMinionSlots: _enemyMinionSlots).Add(participant.combatId, combatSlot);
                (isAlly? _sortedFriendlyMinionSlotsKeys: _sortedEnemyMinionSlotsKeys).Add(participant.combatId);
                break;

            default:
                return;
        }

        combatSlot.CreateCombatParticipant(participant, isAlly);
        combatSlot.InitializeSlot(_eventCamera);
        // Only raider slots are activated with true, and this check ignores case, unlike the
        // switch above.
        combatSlot.ActivateSlot(participant.type.ToLower().Equals("raider"));

        (isAlly? _allAllyIDs : _allEnemyIDs).Add(participant.combatId);

        _managedSlots.Add(participant.combatId, combatSlot);
        _sortedManagedSlotsKeys.Add(participant.combatId);
    }

    /// <summary>
    /// Remove a specific CombatParticipant and update any required dependencies with it's destruction.
    /// </summary>
    private void RemoveCombatParticipant(string targetId, bool isAlly)
    {
        // targetId must be in _managedSlots or the indexer throws. The type is read before the
        // slot is removed, and the slot is cleared and dropped from the managed collections only
        // after the current response updates its raider list.
        switch (_managedSlots[targetId].CombatParticipant.Participant.type)
        {
            case "raider":
                (isAlly ? _friendlySlots : _enemySlots).Remove(targetId);
                (isAlly ? _sortedFriendlySlotsKeys : _sortedEnemySlotsKeys).Remove(targetId);
                break;

            case "monster":
            case "mob":
                _enemySlots.Remove(targetId);
                _sortedEnemySlotsKeys.Remove(targetId);
                break;

            case "minion":
                (isAlly ? _friendlyMinionSlots : _enemyMinionSlots).Remove(targetId);
                (isAlly ? _sortedFriendlyMinionSlotsKeys : _sortedEnemyMinionSlotsKeys).Remove(targetId);
                break;
        }

        GameManager.Dungeon.CurrentResponse.UpdateRaiderParticipants();

        _managedSlots[targetId].ClearSlot(true);
        _managedSlots.Remove(targetId);
        _sortedManagedSlotsKeys.Remove(targetId);
    }

    public IEnumerator ChangeParticipants(ParticipantView participant, bool isAdd, bool isAlly = true)
    {
        string targetId = participant.combatId;
        // Groups as (isAdd && isAlly) || (!isAdd && contains). An add uses isAlly, while a removal
        // looks the ID up in _allAllyIDs, so an add with isAlly false or the removal of an enemy
        // ID both give false.
        var wasAlly = isAdd && isAlly || !isAdd && _allAllyIDs.Contains(participant.combatId);
        
        if (isAdd)
        {
            CreateNewCombatParticipant(participant, wasAlly);
        }

        else //Remove from battle
        {
            RemoveCombatParticipant(targetId, wasAlly);
        }

        // Yields once, so a caller running this as a coroutine resumes on the next frame.
        yield return null;
    }

    /// <summary>
    /// Returns true when no slots are managed; otherwise it returns false as soon as one slot is
    /// not ready.
    /// </summary>
    public bool AllSlotsReady()
    {
        foreach (var combatSlotKeyPair in _managedSlots)
        {
            if (!combatSlotKeyPair.Value.SlotReady())
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Set all participant combat slots back into idle after a combat round end.
    /// </summary>
    public void PlayAllParticipantsIdle()
    {
        foreach (var combatSlotKeyPair in _managedSlots)
        {
            combatSlotKeyPair.Value.CombatParticipant.PlayIdleAnimation();
        }
    }

    #endregion

    #region Slot Getters

    /// <summary>
    /// Returns slots in dictionary enumeration order; the minion filters below compare the type
    /// without regard to case.
    /// </summary>
    public List<CombatSlot> GetAllCombatSlots() => _managedSlots.Keys.Select(slotsKey => _managedSlots[slotsKey]).ToList();

    public List<CombatSlot> GetAllNormalCombatSlots() => _managedSlots.Keys.Select(slotsKey => _managedSlots[slotsKey])
        .Where(combatSlot => !combatSlot.CombatParticipant.Participant.type.ToLower().Equals("minion")).ToList();

    public List<CombatSlot> GetAllMinionCombatSlots() => _managedSlots.Keys.Select(slotsKey => _managedSlots[slotsKey])
        .Where(combatSlot => combatSlot.CombatParticipant.Participant.type.ToLower().Equals("minion")).ToList();

    /// <summary>
    /// A known ID returns its slot. An unknown ID containing "minion" falls back to the first
    /// cached friendly minion selection, where the property pattern treats a null cache as empty,
    /// or else to the first available enemy minion placement. Any other unknown ID is logged
    /// through Debug and returns null.
    /// </summary>
    public CombatSlot GetCombatSlot(string combatID)
    {
        if (_managedSlots.ContainsKey(combatID))
        {
            return _managedSlots[combatID];
        }

        if (combatID.Contains("minion"))
        {
            if (_friendlyMinionSlotsPlacements.cachedSlotSelections is { Count: > 0})
            {
                return _friendlyMinionSlotsPlacements.cachedSlotSelections[0];
            }

            var firstEmptyMinionSlotIndex = _enemyMinionSlotsPlacements.GetFirstAvailableSlotIndex();
            var slot = _enemyMinionSlotsPlacements._currentPlacementList[firstEmptyMinionSlotIndex].GetComponent<CombatSlot>();
            return slot;
        }

        var message = combatID + " is not a current participant slot.";
        Debug.LogError(message);
        return null;
    }

    /// <summary>
    /// Needs UpdateLocalRaider to have set an ID that is in _managedSlots, or the indexer throws.
    /// </summary>
    public CombatSlot GetLocalRaiderSlot() => _managedSlots[_localRaiderID];

    #endregion

    /// <summary>
    /// Checks only the raider, monster and mob slots of a side, not minions. It is true if any of
    /// them is alive and false for an empty side.
    /// </summary>
    public bool TeamCanFight(bool friendly) => (friendly? _friendlySlots.Keys : _enemySlots.Keys).Any(slotKey => (friendly? _friendlySlots[slotKey] : _enemySlots[slotKey]).IsAlive);

    #region Target Selection
    private void OnPlayerActionSelected(string actionType, string actorID)
    {
        _canCycleThroughTargets = true;
        // A second press of the same action by the same actor confirms the current auto-cast
        // target. The empty-string checks stop the very first press, or the first press after a
        // completed selection, from counting as a repeat.
        if (!_currentSelectedAction.Equals("") && _currentSelectedAction.Equals(actionType) 
            && !_currentActorID.Equals("") && _currentActorID.Equals(actorID))
        {
            AutoCast();
        }

        else
        {
            // Hiding comes first so old highlights clear. The auto-cast target is calculated
            // before the possible targets are shown, because the minion floor effect compares each
            // slot against _autocastTargetSlot.
            _friendlyMinionSlotsPlacements.cachedSlotSelections.Clear();
            _currentTargetsSelected.Clear();
            _currentActorID = actorID;
            _currentSelectedAction = actionType;
            HideAllTargets();
            CalculateAutoCastTarget();
            ShowAutoCastTarget();
            ShowPossibleTargetsIfAny();
        }
    }

    // This method is to cycle the target within the current target's team.
    private void OnNextTargetPressed()
    {
        // Only runs while a selection is open and a named target exists, so minion-slot targeting,
        // marked by an empty string, cannot cycle. The team comes from the current target, and the
        // new pick is stored as that side's last target so the next CalculateAutoCastTarget starts
        // from it.
        if (_canCycleThroughTargets && !string.IsNullOrEmpty(_autoCastTarget))
        {
            HideAutoCastTarget();
            if (_managedSlots[_autoCastTarget].CombatParticipant.Friendly)
            {
                AutoCastTargetAsNextInSortedList(_sortedFriendlySlotsKeys);
                _lastFriendlyTarget = _autoCastTarget;
            }
            else
            {
                AutoCastTargetAsNextInSortedList(_sortedEnemySlotsKeys);
                _lastEnemyTarget = _autoCastTarget;
            }
            ShowAutoCastTarget();
        }
    }

    private void AutoCast()
    {
        // Null means the action's target type produced no auto-cast target, so the confirm press
        // does nothing. An empty string means a minion slot: the slot is chosen again so that one
        // already cached since the first press is passed over, and that slot, not a managed one,
        // is selected.
        if (_autoCastTarget != null)
        {
            if (_autoCastTarget.IsNullOrWhitespace())
            {
                AutoCastTargetAsFirstAvailableMinionSlot();
            }
            OnCombatSlotSelected(_autoCastTarget.IsNullOrWhitespace() ? _autocastTargetSlot : _managedSlots[_autoCastTarget]);
        }
    }

    private void CalculateAutoCastTarget()
    {
        // Starts from null, so target types other than self, ally, enemy and ally_minion leave no
        // auto-cast target. Ally and enemy keep that side's last target if it still exists and is
        // alive; otherwise they take the first alive slot in dictionary order and remember it, and
        // if none is alive the target stays null.
        _autoCastTarget = null;
        switch (GameManager.Combat.CombatActions.GetActionTargetType(_currentSelectedAction, _currentActorID))
        {
            case Enums.ETargetType.self:
                // Self targeting uses the local raider, not the current actor.
                _autoCastTarget = _localRaiderID;
                break;

            case Enums.ETargetType.ally:
                if (_lastFriendlyTarget.Equals("") || !_friendlySlots.ContainsKey(_lastFriendlyTarget) || !_friendlySlots[_lastFriendlyTarget].IsAlive)
                {
                    AutoCastTargetAsFirstAliveParticipant(_friendlySlots);
                    _lastFriendlyTarget = _autoCastTarget;
                }
                else
                {
                    _autoCastTarget = _lastFriendlyTarget;
                }

                break;

            case Enums.ETargetType.enemy:
                if (_lastEnemyTarget.Equals("") || !_enemySlots.ContainsKey(_lastEnemyTarget) || !_enemySlots[_lastEnemyTarget].IsAlive)
                {
                    AutoCastTargetAsFirstAliveParticipant(_enemySlots);
                    _lastEnemyTarget = _autoCastTarget;
                }
                else
                {
                    _autoCastTarget = _lastEnemyTarget;
                }

                break;

            case Enums.ETargetType.ally_minion:
                AutoCastTargetAsFirstAvailableMinionSlot();
                break;
        }
    }

    private void AutoCastTargetAsLeastHpParticipant(Dictionary<string, CombatSlot> participantsDictionary)
    {
        // Picks the alive slot with the lowest current HP. The first alive slot sets the baseline,
        // and later slots replace it only when strictly lower, so ties keep the earlier slot: for
        // HPs of 40, 25 and 25 the second slot wins. With no alive slot, _autoCastTarget is left
        // unchanged.
        _hpValue = -1;

        foreach (var currentCombatSlot in participantsDictionary.Keys)
        {
            if (participantsDictionary[currentCombatSlot].IsAlive)
            {
                if (_hpValue == -1)
                {
                    _autoCastTarget = currentCombatSlot;
                    _hpValue = participantsDictionary[currentCombatSlot].SlotHp.CurrHp;
                }

                if (participantsDictionary[currentCombatSlot].SlotHp.CurrHp < _hpValue)
                {
                    _autoCastTarget = currentCombatSlot;
                    _hpValue = participantsDictionary[currentCombatSlot].SlotHp.CurrHp;
                }
            }
        }
    }

    /// <summary>
    /// Leaves _autoCastTarget untouched when no slot is alive, so CalculateAutoCastTarget sets it
    /// to null before calling this.
    /// </summary>
    private void AutoCastTargetAsFirstAliveParticipant(Dictionary<string, CombatSlot> participantsDictionary)
    {
        foreach (var currentCombatSlot in participantsDictionary.Keys)
        {
            if (participantsDictionary[currentCombatSlot].IsAlive)
            {
                _autoCastTarget = currentCombatSlot; 
                return;
            }
        }
    }

    /// <summary>
    /// Walks the side's keys in a fixed pattern that alternates between even and odd indices. An
    /// even index goes to 1 when it is 0, otherwise back by two. An odd index goes to the previous
    /// key when it is last, to the next key when it is two short of the end, and otherwise forward
    /// by two. Four keys cycle 0,1,3,2,0, five cycle 0,1,3,4,2,0 and two cycle 0,1,0, while fewer
    /// than two keys leave the target unchanged.
    /// </summary>
    private void AutoCastTargetAsNextInSortedList(List<string> sortedSlotsKeys, int attempts = 0)
    {
        if (sortedSlotsKeys.Count <= 1 || attempts >= 10)
        {
            return;
        }

        var participantCount = sortedSlotsKeys.Count;
        // A target missing from the list gives -1, and since -1 % 2 is -1 in C#, it reaches the
        // last branch and moves to index 1.
        var autoCastIndex = sortedSlotsKeys.IndexOf(_autoCastTarget);

        if (autoCastIndex % 2 == 0)
        {
            _autoCastTarget = autoCastIndex == 0 ? sortedSlotsKeys[1] : sortedSlotsKeys[autoCastIndex - 2];
        }

        else if (autoCastIndex == participantCount - 1) // Specific case for even participants other than 2. If we at a specific index and our index is the last item in the list, we substract 1 from the current index
        {
            _autoCastTarget = sortedSlotsKeys[autoCastIndex - 1];
        }
        else if ((autoCastIndex + 2) == participantCount) //If we at the last even indexed participant, we add 1 to the current index
        {
            _autoCastTarget = sortedSlotsKeys[autoCastIndex + 1];
        }
        else // Any other index, we add 2 to the current index 
        {
            _autoCastTarget = sortedSlotsKeys[autoCastIndex + 2];
        }

        // Skip dead participants, with a limit on the number of attempts
        if (!_managedSlots[_autoCastTarget].IsAlive)
        {
            AutoCastTargetAsNextInSortedList(sortedSlotsKeys, attempts + 1);
        }
    }

    private void AutoCastTargetAsFirstAvailableMinionSlot()
    {
        // Prefers the first empty pre-made friendly minion slot not yet cached in this selection,
        // and otherwise takes the slot paired with the current actor; First throws if no slot is
        // paired with that actor. The empty string marks that the target lives in
        // _autocastTargetSlot, and ShowAutoCastTarget and HideAutoCastTarget skip it.
        _autocastTargetSlot = (_friendlyMinionCombatSlots.Keys.FirstOrDefault(minionSlot => minionSlot.IsEmpty &&
            !_friendlyMinionSlotsPlacements.cachedSlotSelections.Contains(minionSlot)) ??
            _friendlyMinionCombatSlots.First(minion => minion.Value.Equals(_currentActorID)).Key);

        _autoCastTarget = "";
    }

    private void ShowPossibleTargetsIfAny()
    {
        ActivateAllPossibleTargets();
    }

    /// <summary>
    /// Used to display all possible targets for a current action where targets can have multiple Selection options (Enemies can be heal only) and can have multiple target types (Enemies can only be targeted) and their more. 
    /// </summary>
    private void ActivateAllPossibleTargets()
    {
        // The target type decides which slots are highlighted. An unset type is logged and falls
        // back to showing every alive friendly and enemy participant, including minion
        // participants.
        switch (GameManager.Combat.CombatActions.GetActionTargetType(_currentSelectedAction, _currentActorID))
        {
            case Enums.ETargetType.self:
                ShowPossibleTarget(_localRaiderID);
                break;

            case Enums.ETargetType.ally:
                ShowAllPossibleFriendlyTargets();
                break;
            case Enums.ETargetType.enemy:
                ShowAllPossibleEnemyTargets();
                break;
            case Enums.ETargetType.all:
                ShowAllPossibleTargets();
                break;
            case Enums.ETargetType.other:
                ShowAllPossibleExceptLocal();
                break;

            case Enums.ETargetType.ally_minion:
                // The three pre-made friendly minion slots are reset first. Then the empty ones
                // and the ones tied to the actor are shown, with a floor effect that marks empty
                // slots and the current auto-cast slot.
                _friendlyMinionCombatSlots.Keys.ToList().ForEach(x => x.SetPossibleTargetState(false));// This should be handled by set hp target handler
                GetAllPossibleMinionTargets().ForEach(minionSlot =>
                {
                    minionSlot.SetPossibleTargetState(true);
                    minionSlot.SetFloorEffect(minionSlot.IsEmpty, minionSlot==_autocastTargetSlot);
                }
                );
                break;
            case Enums.ETargetType.enemy_minion:
                _enemyMinionCombatSlots.Keys.ToList().ForEach(x => x.SetPossibleTargetState(false)); // This should be handled by set hp target handler
                // Enemy minion slots get the same reset and highlight, but without a floor effect.
                GetAllPossibleMinionTargets(false).ForEach(minionSlot => minionSlot.SetPossibleTargetState(true));
                break;
            default:
                _logger.LogError(_currentSelectedAction + " target types are not set. Showing all targets as default.");
                ShowAllPossibleTargets();
                break;
        }
    }

    /// <summary>
    /// Highlights alive friendly raiders and then alive friendly minion participants; dead ones
    /// stay unmarked.
    /// </summary>
    private void ShowAllPossibleFriendlyTargets()
    {
        //Show friendly TargetSelection
        foreach (var slotID in _friendlySlots.Keys.Where(slotID => _managedSlots[slotID].IsAlive))
        {
            ShowPossibleTarget(slotID);
        }

        foreach (var slotID in _friendlyMinionSlots.Keys.Where(slotID => _managedSlots[slotID].IsAlive))
        {
            ShowPossibleTarget(slotID);
        }
    }

    private void ShowAllPossibleEnemyTargets()
    {
        //Show enemy TargetSelection
        foreach (var slotID in _enemySlots.Keys.Where(slotID => _managedSlots[slotID].IsAlive))
        {
            ShowPossibleTarget(slotID);
        }

        foreach (var slotID in _enemyMinionSlots.Keys.Where(slotID => _managedSlots[slotID].IsAlive))
        {
            ShowPossibleTarget(slotID);
        }
    }

    /// <summary>
    /// A pre-made minion slot is a possible target when it is empty, when its occupant was summoned
    /// by the current actor, or when it is paired with that actor. The empty check comes first, so
    /// an empty slot's participant is never read.
    /// </summary>
    private List<CombatSlot> GetAllPossibleMinionTargets(bool isAlly = true) =>
        (isAlly ? _friendlyMinionCombatSlots : _enemyMinionCombatSlots).Where(minionSlot => minionSlot.Key.IsEmpty || minionSlot.Key.CombatParticipant.Participant.summonerId.Equals(_currentActorID) || minionSlot.Value.Equals(_currentActorID))
        .Select(x => x.Key).ToList();

    private void ShowAllPossibleTargets()
    {
        //Show TargetSelection
        ShowAllPossibleFriendlyTargets();
        ShowAllPossibleEnemyTargets();
    }

    /// <summary>
    /// Shows only alive friendly participants other than the local raider, including friendly
    /// minion participants.
    /// </summary>
    private void ShowAllPossibleExceptLocal()
    {
        foreach (var slotID in _managedSlots.Keys)
        {
            if (_managedSlots[slotID].IsAlive && _managedSlots[slotID].CombatParticipant.Friendly && !slotID.Equals(_localRaiderID))
            {
                ShowPossibleTarget(slotID);
            }
        }
    }

    private void ShowPossibleTarget(string slotID) => _managedSlots[slotID].SetPossibleTargetState(true);

    /// <summary>
    /// Null and empty targets are skipped, so minion-slot auto-casts never reach the _managedSlots
    /// lookup.
    /// </summary>
    private void ShowAutoCastTarget()
    {
        if (_autoCastTarget != null && _autoCastTarget.Length > 0)
        {
            _managedSlots[_autoCastTarget].SetAutoCastTargetState(true);
        }
    }

    private void HideAutoCastTarget()
    {
        if (_autoCastTarget != null && _autoCastTarget.Length > 0)
        {
            _managedSlots[_autoCastTarget].SetAutoCastTargetState(false);
        }
    }

    /// <summary>
    /// Clears both highlight states on every managed slot and on the pre-made minion slots of both
    /// sides, which are not in _managedSlots.
    /// </summary>
    private void HideAllTargets()
    {
        foreach (var combatSlot in _managedSlots.Values)
        {
            combatSlot.SetPossibleTargetState(false);
            combatSlot.SetAutoCastTargetState(false);
        }

        foreach (var combatSlot in _friendlyMinionCombatSlots.Keys)
        {
            combatSlot.SetPossibleTargetState(false);
            combatSlot.SetAutoCastTargetState(false);
        }

        foreach (var combatSlot in _enemyMinionCombatSlots.Keys)
        {
            combatSlot.SetPossibleTargetState(false);
            combatSlot.SetAutoCastTargetState(false);
        }
    }

    /// <summary>
    /// Target selection is allowed only for a non-NPC participant whose current turn offers the
    /// selected action with interactableUI set to true; having no current participant also blocks
    /// selection.
    /// </summary>
    private bool IsActionValid()
    {
        ParticipantView currentParticipant =
            Gameplay.Combat.CombatManager.Instance.GetParticipantViewForCurrentTurn();

        if (currentParticipant == null) return false;

        if (currentParticipant.isNPC)
        {
            return false;
        }

        return currentParticipant.actions.Any(action => action.type == _currentSelectedAction &&
                                                        action.interactableUI != null &&
                                                        action.interactableUI == true);
    }

    //We were checking above if all action targets were selected here, But we need to be clear doing it.
    private void OnCombatSlotSelected(CombatSlot recentSelection)
    {
        if (!IsActionValid() || _allSlotsSelected)
        {
            return;
        }

        // The implicit bool test on the participant gives an empty ID for a slot without a live
        // participant, which marks an empty minion slot. Empty or friendly selections are stored
        // as the last friendly target, and all others as the last enemy target.
        string selectedCombatID = recentSelection.CombatParticipant ? recentSelection.CombatParticipant.Participant.combatId : "";
        if (selectedCombatID == "" || _managedSlots[selectedCombatID].CombatParticipant.Friendly)
        {
            _lastFriendlyTarget = selectedCombatID;
        }
        else
        {
            _lastEnemyTarget = selectedCombatID;
        }

        // Targets are only added when the click is a new selection; clicking an already cached
        // minion slot undoes that selection instead. The primary scope adds the clicked target or
        // its whole team, and the secondary type and scope may add the actor as well.
        if (TryCacheRecentSelection(recentSelection))
        {
            Enums.ETargetScope targetScope = GameManager.Combat.CombatActions.GetActionTargetScope(_currentSelectedAction, _currentActorID);
            CreateTargetsSelectedFromScope(targetScope, selectedCombatID);
            AddAdditionalTargetsFromSecondaryScope(GameManager.Combat.CombatActions.GetSecondaryTargetTypeAndScope(_currentSelectedAction, _currentActorID));
        }

        // Groups as empty || (minion && friendly). Clicks on empty slots or friendly minions count
        // the cached minion slot selections, and every other click counts the gathered target IDs.
        // Either count is compared with the action's required count, which is normally 1.
        var keyConditionCount = selectedCombatID.Equals("") || recentSelection.CombatParticipant.Participant.type.Equals("minion") && recentSelection.CombatParticipant.Friendly
            ? _friendlyMinionSlotsPlacements.cachedSlotSelections.Count : _currentTargetsSelected.Count;

        _allSlotsSelected = keyConditionCount >= GetTargetCountForAction(_currentSelectedAction);

        if (_allSlotsSelected)
        {
            _canCycleThroughTargets = false;
            HideAllTargets();
            _combatSceneUI.DisableButtons();

            // Fires with the local raider as the actor and only the last clicked ID. The combat
            // manager gets a copy of the full target list because the list is cleared right after.
            // Resetting the actor means the next press of the same action starts a fresh selection
            // instead of auto-casting.
            ActionExecuted?.Invoke(_localRaiderID, selectedCombatID, _currentSelectedAction);
            Gameplay.Combat.CombatManager.Instance.CurrentFight.PlayerActionAndTargetsSelected.Invoke(_currentSelectedAction, new List<string>(_currentTargetsSelected));
            _currentTargetsSelected.Clear();
            _currentActorID = "";
            _allSlotsSelected = false;
        }
    }

    /// <summary>
    /// Used with Minions which can be selected more than once, this method caches the current valid selection or removes it. This adds and removes from one list to avoid deselection.
    /// </summary>
    /// <param name="recentSelection"></param>
    /// <returns></returns>
    private bool TryCacheRecentSelection(CombatSlot recentSelection)
    {
        // True when the slot is not yet cached, meaning a new selection. Any slot is shown as
        // selected, but only the pre-made friendly minion targets from GetAllPossibleMinionTargets
        // enter the cache, so a second click never toggles an ordinary slot off. A cached slot is
        // removed from the cache, its ID is removed from the targets, and it is shown as
        // unselected; the false result tells the caller to add nothing.
        var isSelected = !_friendlyMinionSlotsPlacements.cachedSlotSelections.Contains(recentSelection);

        if (isSelected)
        {
            recentSelection.SetPossibleTargetState(true, true);

            if (GetAllPossibleMinionTargets().Contains(recentSelection))
            {
                _friendlyMinionSlotsPlacements.cachedSlotSelections.Add(recentSelection);
                return isSelected;
            }

            return isSelected;
        }

        _friendlyMinionSlotsPlacements.cachedSlotSelections.Remove(recentSelection);
        _currentTargetsSelected.Remove(recentSelection.CombatParticipant? recentSelection.CombatParticipant.Participant.combatId : "");
        recentSelection.SetPossibleTargetState(true, false);

        return isSelected;
    }

    private void CreateTargetsSelectedFromScope(Enums.ETargetScope targetScope, string targetID)
    {
        // Single and multiple scopes both add just the given ID per call, while the all scope adds
        // the whole team of that ID.
        switch (targetScope)
        {
            case Enums.ETargetScope.single:
                AddToTargetList(targetID);
                break;
            case Enums.ETargetScope.multiple:
                AddToTargetList(targetID);
                break;
            case Enums.ETargetScope.all:
                AddAllToTargetList(targetID);
                break;
            default:
                _logger.LogError(_currentSelectedAction + " target scopes are not set. Adding targeted as default.");
                AddToTargetList(targetID);
                break;
        }
    }

    /// <summary>
    /// This is used with the Triplicate talent that modifies the MultiProjectile talent.
    /// The action needs two targets only when the talent is active, otherwise one.
    /// </summary>
    /// <returns></returns>
    private int GetTargetCountForAction(string actionId)
    {
        // 'Where' would be used if multiples talents were on this ability,
        // but I'm guessing this talent is unique/will be retired
        if (!string.Equals(actionId, "ability_talent_wizard_alteration_mirage") || 
            !_managedSlots[_currentActorID].CombatParticipant.Participant.actions.Any(
                action => action.classTalent != null && action.classTalent.subTalents.Select(x => x.id).Contains("triplicate")))
        {
            // Reached for any other action, or for that action when none of the actor's actions
            // has a class talent with a "triplicate" sub-talent. The actor's ID must be in
            // _managedSlots for this check.
            return 1;
        }

        return 2;
    }

    private void AddAdditionalTargetsFromSecondaryScope((Enums.ETargetType? type, Enums.ETargetScope? scope) secondaryTargetInfo)
    {
        // A null secondary type means the action has no secondary targets. Self and other both
        // resolve to the current actor, who is then added under the secondary scope, while ally,
        // enemy, all and any other type return without adding anything.
        if (secondaryTargetInfo.type == null)
        {
            return;
        }

        string targetIdToCheck;
        switch (secondaryTargetInfo.type)
        {
            case Enums.ETargetType.self:
            case Enums.ETargetType.other:
                targetIdToCheck = _currentActorID;
                break;

            case Enums.ETargetType.ally:
            case Enums.ETargetType.enemy:
            case Enums.ETargetType.all:
                foreach (var enemySlot in _enemySlots.Keys)
                {
                    if (_enemySlots[enemySlot].IsAlive)
                    {
                        targetIdToCheck = _enemySlots[enemySlot].CombatParticipant.Participant.combatId;
                    }
                }
                return;

            default:
                return;
        }

        // The scope is cast from a nullable, so a secondary type that comes with no scope throws
        // InvalidOperationException here.
        CreateTargetsSelectedFromScope((Enums.ETargetScope)secondaryTargetInfo.scope, targetIdToCheck);
    }

    /// <summary>
    /// Adds the target if it's an empty slot or an alive participant
    /// </summary>
    private void AddToTargetList(string targetIdToAdd)
    {
        //Add if it's empty or the target is alive
        if (targetIdToAdd.Equals("") || _managedSlots[targetIdToAdd].IsAlive)
        {
            // An empty ID from an empty minion slot is added as it is. Any other ID must be in
            // _managedSlots, dead participants are left out, and the list can end up holding the
            // same ID twice.
            _currentTargetsSelected.Add(targetIdToAdd);
        }
    }

    /// <summary>
    /// Adds every slot of the target's team
    /// </summary>
    private void AddAllToTargetList(string targetIdToAdd)
    {
        // Any ID not among the friendly raiders or friendly minions picks the enemy team, and
        // that includes "".
        Dictionary<string, CombatSlot> currentCombatSlotsTeam = _friendlySlots.ContainsKey(targetIdToAdd) || _friendlyMinionSlots.ContainsKey(targetIdToAdd) ? _friendlySlots : _enemySlots;

        // Walks only the raider, monster and mob slots of that team, not minion participants, and
        // AddToTargetList drops the dead ones. For friendly keys A, B and C with B dead, a
        // friendly target adds A and C.
        foreach (var slot in currentCombatSlotsTeam.Keys)
        {
            AddToTargetList(slot);
        }
    }

    /// <summary>
    /// Sets the ID used for self targeting, the local raider slot lookup, the exclusion in
    /// ShowAllPossibleExceptLocal and the actor reported by ActionExecuted.
    /// </summary>
    public void UpdateLocalRaider(string id)
    {
        _localRaiderID = id;
    }
    #endregion
}
