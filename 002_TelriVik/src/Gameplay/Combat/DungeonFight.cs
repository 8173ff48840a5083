/*
 * Runs one combat event on the client, from the first server state until the event ends.
 * StartFight sets HP, shield and energy bars from the server's active stats, rolls back the
 * changes already in that state, and then replays each change as animations, battle text and bar
 * updates. In normal combat, ApplyChanges either closes the event or starts NewPlayerTurn, which
 * waits for SetPlayerAction, sends the action and fetches the next state; OnGetCombatState then
 * calls ApplyChanges again. Duel combat instead polls the server every three seconds through
 * ApplyDuelChanges, DuelCombatUpdate and OnGetDuelCombatState. All coroutines share the dungeon's
 * current response, the id lists and the turn flags. LinkCombatLog must have been called before
 * the first-time setup reaches the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.GameServices;
using Extensions;
using UI;
using UnityEngine;

namespace Gameplay.Combat
{
	public class DungeonFight : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Start, so StartFight must not run before this component's Start has run.
		/// </summary>
		private LoggerService _logger = null;
		/// <summary>
		/// Read again on every access, so after UpdateCurrentResponse replaces the dungeon
		/// response, a coroutine that is already running sees the new state.
		/// </summary>
		private InstanceEventGetStateResponse currentResponse =>
			GameManager.Dungeon.CurrentResponse;
		
		/// <summary>
		/// Holds the first local raider in the turn order with its "raider_" prefix removed by
		/// UpdateNextRaiderTurnID; the prefix is added back to find the slot.
		/// </summary>
		[field:SerializeField]
		public string NextRaiderTurnID { get; protected set; }
		
		/// <summary>
		/// StartFight subscribes SetPlayerAction only while the delegate is empty, so calling
		/// StartFight again adds no duplicate handler.
		/// </summary>
		public Action<string, List<string>> PlayerActionAndTargetsSelected = null;

		// Set in inspector
		[SerializeField]
		private CombatManager _combatManager;
		[SerializeField]
		private ActivatedBattleTextManager _activatedBattleTextManager;

		private CombatSceneUI _combatSceneUI;
		private CombatSlotManager _combatSlots;
		private CombatLog _combatLog;
		
		/// <summary>
		/// The side lists decide which UI plays an animation and are changed in place by
		/// UpdateFightParticipants as participants join or leave.
		/// </summary>
		private List<string> _playerIDs = new List<string>();
		private List<string> _enemyIDs = new List<string>();
		private List<string> _minionIDs = new List<string>();
		/// <summary>
		/// Participants removed by a change; SetActiveStatsValues skips them so their slots are no
		/// longer reset from server stats.
		/// </summary>
		private List<string> _defeatedParticipants = new List<string>();
		
		/// <summary>
		/// Raised before each normal-combat turn, just before NewPlayerTurn starts.
		/// </summary>
		public Action OnNewPlayerTurn = null;
		/// <summary>
		/// Raised at the end of TryToApplyChanges, only for combat and duel_combat events.
		/// </summary>
		public Action OnFinishPlayerTurn = null;
		private string _actionTypeSelected;
		private List<string> _targetIdsSelected;
		private bool _isApplyingChanges = false;
		/// <summary>
		/// Set by SetPlayerAction; NewPlayerTurn waits on it and clears it after sending.
		/// </summary>
		private bool _isPlayerActionSelected = false;
		/// <summary>
		/// True while NewPlayerTurn waits for input; ApplyDuelChanges reads it so that it starts a
		/// second wait only when none is pending.
		/// </summary>
		private bool _isClientTurn;
		/// <summary>
		/// Handle of the latest ApplyDuelChanges, stopped before an action-driven state fetch so
		/// two poll chains never run at once.
		/// </summary>
		private Coroutine _duelCoroutine = null;

		private void Start()
		{
			_logger = ServiceLocator.Get<LoggerService>();
		}

		/// <summary>
		/// Stores the scene references and id lists, clears any earlier action choice and starts
		/// the setup coroutine; this method returns before that setup has run.
		/// </summary>
		public void StartFight(List<string> localIDs, List<string> enemyIDs, CombatSceneUI combatSceneUI,  CombatSlotManager combatSlots)
		{
			_logger.LogInfo($"Start fight between {localIDs} and {enemyIDs}", this);
			_isPlayerActionSelected = false;
			_combatSceneUI = combatSceneUI;
			
			_combatSlots = combatSlots;

			if (PlayerActionAndTargetsSelected == null)
			{
				PlayerActionAndTargetsSelected += SetPlayerAction;
			}
			
			_playerIDs = localIDs;
			_enemyIDs = enemyIDs;
			
			StartCoroutine(ApplyDataForFirstTime());
		}

		public void LinkCombatLog(CombatLog combatLog)
		{
			_combatLog = combatLog;
		}

		/// <summary>
		/// Order matters: bars come first, because UndoChangesInstant rewinds them, and the branch
		/// at the end hands control to either the duel loop or the normal turn loop.
		/// </summary>
		private IEnumerator ApplyDataForFirstTime()
		{
			_logger.LogAsyncInfo("Start: ApplyDataForFirstTime", this);

			// 1. Apply result for participants
			yield return StartCoroutine(SetActiveStatsValues());

			// 2. Update the UI
			_combatLog.CreateParticipantsDict(_combatSlots);
			// The participant map is built from the slots first so that the start entry can name
			// each participant.
			_combatLog.LogCombatStart(currentResponse);
			
			GameManager.MusicAudioManager.DownloadMusic(currentResponse.eventData.musicURL);
			GameManager.MusicAudioManager.DownloadParticipantsActionsSFX(currentResponse);
			GameManager.MusicAudioManager.DownloadOpponentsActionsSFX(currentResponse);
			
			// The turn display appears only when the local party has more than one member; the
			// duel branch turns it on in every case.
			if (currentResponse.eventData.party1.Count > 1)
				_combatSceneUI.EnableTurns();
			
			// Check for any changes, undo them here
			if (currentResponse.eventData?.changes?.Count >= 0)
			{
				// The bars were just set from active stats, which already include this response's
				// changes; subtracting each change rewinds them so the later replay animates from
				// the state before the changes.
				UndoChangesInstant();
			}

			// Apply any initial effects
			EventData eventData = currentResponse.eventData;
			// Shows one "Effect" battle text for each effect a participant in either party already
			// has.
			foreach (ParticipantView participant in eventData?.party1.Concat(currentResponse.eventData?.party2))
			{
				foreach (EffectView effectView in participant.effects)
				{
					CombatSlot combatSlot = _combatSlots.GetCombatSlot(participant.combatId);
					_activatedBattleTextManager.CreateBattleText(participant.combatId, combatSlot.GetCanvasRectTransform(), effectView.type, "Effect");
				}
			}


			// Event types are compared as enum names in string form.
			if (String.Equals(currentResponse.eventType, Enums.EEventType.duel_combat.ToString()))
			{
				_combatSceneUI.DisableButtons();
				_combatSceneUI.EnableTurns();
				// Passes the response already held instead of fetching, so the duel loop starts
				// straight away.
				OnGetDuelCombatState(currentResponse);
			}
			else
			{
				// 3. Check for changes in the action
				StartCoroutine(ApplyChanges());
			}
		}

		/// <summary>
		/// Makes one poll; the callback stores the state and starts the next ApplyDuelChanges,
		/// which keeps the loop going.
		/// </summary>
		private void DuelCombatUpdate()
		{
			_logger.LogInfo("Duel Combat Update", this);
			ServiceLocator.Get<BackendService>().GetState(OnGetDuelCombatState);

		}

		/// <summary>
		/// Waits for the whole replay before deciding whether the event has ended, so the last
		/// hit's animation decides the outcome shown.
		/// </summary>
		private IEnumerator ApplyChanges()
		{
			// 1. Apply changes for participants
			yield return StartCoroutine(TryToApplyChanges());
			
			// 3.1 Check if combat is finished
			if (CombatFinished() || String.Equals(currentResponse.eventType, Enums.EEventType.loot_result.ToString()))
			{
				// The event ends when either side has no fighter left according to the slots, or
				// when the server has already moved on to loot_result; the log gets both facts and
				// whether the local team can still fight.
				_logger.LogSuccess("Combat Finished", this);
				_combatSceneUI.DisableButtons();
				_combatLog.LogCombatFinish(currentResponse, String.Equals(currentResponse.eventType, Enums.EEventType.loot_result.ToString()), LocalTeamCanFight());
				// The pause lets final animations and log lines show before the server is told the
				// client is ready; the next state then goes to the dungeon's evaluator and leaves
				// this loop.
				yield return Wait.WaitForSeconds(2f);
				
				ServiceLocator.Get<BackendService>().SendEventAction("ready_for_next_event");
			    StartCoroutine(ServiceLocator.Get<BackendService>().GetStateAsync(GameManager.Dungeon.EvaluateGetStateResponse));
			}
			// 3.2 New turn
			else
			{
				// Marks whose turn it is; NewPlayerTurn then waits for the local choice, and its
				// state fetch brings control back here through OnGetCombatState.
				_combatSceneUI.UpdateCurrentTurnIcon(_combatManager.GetParticipantViewForCurrentTurn().combatId, null, 20);
				OnNewPlayerTurn?.Invoke();
				StartCoroutine(NewPlayerTurn());
			}
			_logger.LogAsyncSuccess("End: ApplyChanges", this);
		}

		/// <summary>
		/// Duel loop: every path except the finish ends with a three-second wait and another poll.
		/// On finish, the ready message is sent before the four-second wait, the reverse of the
		/// order in ApplyChanges.
		/// </summary>
		private IEnumerator ApplyDuelChanges()
		{
			// 1. Apply changes for participants
			yield return StartCoroutine(TryToApplyChanges());

			if (CombatFinished() || string.Equals(currentResponse.eventType,
				Enums.EEventType.duel_result.ToString()))
			{
				_logger.LogSuccess("Combat Finished", this);
				_combatSceneUI.DisableButtons();
				_combatLog.LogCombatFinish(currentResponse, false, LocalTeamCanFight());
				ServiceLocator.Get<BackendService>().SendEventAction("ready_for_next_event");
				yield return Wait.WaitForSeconds(4f);
				StartCoroutine(ServiceLocator.Get<BackendService>().GetStateAsync(GameManager.Dungeon.EvaluateGetStateResponse));
			}
			else
			{
				// if it's the first turn -- turns[0] can be either of the participants
				if (GameManager.Dungeon.CurrentResponse.eventData.turns[0].participantId == GameManager.Dungeon.CurrentResponse.raiderParticipants[0].combatId)
				{
					// The local raider is raiderParticipants[0] and the opponent
					// raiderParticipants[1]; whose turn it is comes from the first entry of the
					// turn list.
					_logger.LogAsyncInfo("<b>TURN:</b> Your turn now.", this);
					_combatSceneUI.UpdateCurrentTurnIcon(currentResponse.raiderParticipants[0].combatId, AFKCaught, 20);
					
					// Three cases keep one turn wait at most: already waiting with no choice, so
					// only poll; not yet the client's turn, so start NewPlayerTurn, which sets the
					// flag; choice already made, so only poll.
					if (_isClientTurn && !_isPlayerActionSelected)
					{
						yield return new WaitForSeconds(3);
						DuelCombatUpdate();
					}
					else if (!_isClientTurn)
					{
						// Not awaited, so polling goes on while the player is choosing.
						StartCoroutine(NewPlayerTurn());
						yield return new WaitForSeconds(3);
						DuelCombatUpdate();
					}
					else
					{
						yield return new WaitForSeconds(3);
						DuelCombatUpdate();
					}
				}
				else
				{
					_logger.LogAsyncInfo("<b>TURN:</b>Not your turn yet.", this);
					// Clearing the flag here lets the next local turn start a fresh NewPlayerTurn.
					_isClientTurn = false;
					_combatSceneUI.DisableButtons();
					_combatSceneUI.UpdateCurrentTurnIcon(currentResponse.raiderParticipants[1].combatId, () => { }, 20);
					yield return new WaitForSeconds(3);
					DuelCombatUpdate();
				}
			}
		}

		private void AFKCaught()
		{
			// AFK
		}

		/// <summary>
		/// Replays one response in a fixed order: collect participant removals, update floor and
		/// points in endless dungeons, move resolute removals to the front, replay all other
		/// changes one after another, resync bars if they disagree with the server, then replay
		/// participant removals.
		/// </summary>
		private IEnumerator TryToApplyChanges()
		{
			_logger.LogDetailedInfo($"Try to apply {currentResponse?.eventData?.changes?.Count} changes", currentResponse?.ToString(), this);
			// 1. Go over the changes
			if (currentResponse.eventData.changes != null)
			{
				// Participant removals are held back here and skipped by the main loop below.
				List<ChangeView> removeChanges = new List<ChangeView>();

				foreach (ChangeView changeView in currentResponse.eventData.changes)
				{
					if (changeView.change == Enums.EEffectChange.remove.ToString())
					{
						if (changeView.type == Enums.ECombatChangeType.participant.ToString()) removeChanges.Add(changeView);
					}
				}

				if (currentResponse.instanceType == Enums.EInstanceType.ENDLESS_DUNGEON.ToString())
				{
					_combatSceneUI.SetFloorPoints(currentResponse.eventData.floor, currentResponse.eventData.totalPoints);
				}

				// Each resolute removal is moved to index 0 of the stored list. Example: [A, R1,
				// B, R2] becomes [R1, A, B, R2] at i=1 and [R2, R1, A, B] at i=3; the item shifted
				// into index i was already checked, so none is skipped.
				for (int i = 0; i < currentResponse.eventData.changes.Count; i++)
				{
					EffectView effect = currentResponse.eventData.changes[i].effect;
					if (effect != null && effect.name == "status_resolute" &&
						currentResponse.eventData.changes[i].change == "remove")
					{
						ChangeView temporalChange = currentResponse.eventData.changes[i];
						currentResponse.eventData.changes.RemoveAt(i);
						currentResponse.eventData.changes.Insert(0, temporalChange);
					}
				}

				// Each change is awaited, so the animations of one change finish before the next
				// begins.
				foreach (ChangeView change in currentResponse.eventData.changes)
				{
					if (change.change == Enums.EEffectChange.remove.ToString())
					{
						if (change.type == Enums.ECombatChangeType.participant.ToString())
							continue;
					}

					Debug.Log("Change received! Type: " + change.type + " | Target: " + change.targetId);
					_logger.LogAsyncInfo("Start: TryToApplyChanges " + change.actionType + " by " + change.actorId + " ",
						this);
					
					// Do change
					yield return StartCoroutine(DoChangeVisuals(currentResponse, change));
					
					_logger.LogDetailedAsyncSuccess("Changed!", change.ToString(), this);
				}
				
				// A single mismatch between any slot and its server stats resets every bar from
				// the active stats before removals play.
				if (CheckForIncorrectCurrentValues())
				{
					_logger.LogWarning("There are HP/Energy discrepancies after applying changes", this);
					yield return StartCoroutine(SetActiveStatsValues());
				}

				// Apply Remove changes later so effects can be removed first, if any.
				foreach (ChangeView change in removeChanges)
				{
					Debug.Log("Remove participant changes received! Type: " + change.type + " | Target: " + change.targetId);
					_logger.LogAsyncInfo("Start: TryToApplyChanges " + change.actionType + " by " + change.actorId + " ",
						this);
					
					// Do change
					yield return StartCoroutine(DoChangeVisuals(currentResponse, change));
					
					_logger.LogDetailedAsyncSuccess("Removed!", change.ToString(), this);
				}
			}

			// Non-combat event types end here without raising OnFinishPlayerTurn.
			if (!currentResponse.eventType.Equals(Enums.EEventType.duel_combat.ToString()) 
			    && !currentResponse.eventType.Equals(Enums.EEventType.combat.ToString()))
				yield break;
			OnFinishPlayerTurn?.Invoke();
		}
		
		/// <summary>
		/// Refreshes the UI, marks the client's turn and lights the next raider's slot, then checks
		/// every frame until SetPlayerAction runs. The action is sent with the local raider slot as
		/// actor, and the following state fetch goes to the duel or combat handler according to the
		/// event type.
		/// </summary>
		private IEnumerator NewPlayerTurn()
		{
			_combatManager.UpdateCombatUI();
			_combatSceneUI.UpdateRaiderButtons();
			_isClientTurn = true;
			_combatSlots.GetCombatSlot($"raider_{NextRaiderTurnID}").EnableTurnIndicator(true);
			yield return new WaitUntil(() => _isPlayerActionSelected);
			// Send player action
			try
			{
				CombatActionTypeAndTargets action = new CombatActionTypeAndTargets()
				{
					type = _actionTypeSelected,
					actorId = _combatSlots.GetLocalRaiderSlot().CombatParticipant.Participant.combatId,
					targetIds = _targetIdsSelected
				};
				
				Debug.Log("Sending player action! Type: " + _actionTypeSelected + " | Targets: " + string.Concat(_targetIdsSelected));

				// If the backend reports failure, NotOkCallback starts another NewPlayerTurn so
				// the player can choose again.
				ServiceLocator.Get<BackendService>().SendEventAction(Enums.EEventType.combat.ToString(), action, NotOkCallback);

				if (string.Equals(GameManager.Dungeon.CurrentResponse.eventType,
					Enums.EEventType.duel_combat.ToString()))
				{
					// The pending poll chain is stopped so that only the chain started by this
					// fetch's response keeps polling.
					if (_duelCoroutine != null)
					{
						StopCoroutine(_duelCoroutine);
						_duelCoroutine = null;
					}

					StartCoroutine(ServiceLocator.Get<BackendService>()
						.GetStateAsync(OnGetDuelCombatState));
				}
				else
				{
					StartCoroutine(ServiceLocator.Get<BackendService>().GetStateAsync(OnGetCombatState));
				}

				// Both flags are cleared on success and on exception, so the next wait blocks
				// until a new selection.
				_isClientTurn = false;
				_isPlayerActionSelected = false;
			}
			catch (Exception e)
			{
				_logger.LogError(e.ToString(), this);
				_isClientTurn = false;
				_isPlayerActionSelected = false;
			}
		}

		private void NotOkCallback()
		{
			StartCoroutine(NewPlayerTurn());
		}

		/// <summary>
		/// The response is reordered by GetCorrectDuelEventParticipants before it is stored, and
		/// the started coroutine is kept so NewPlayerTurn can stop it.
		/// </summary>
		private void OnGetDuelCombatState(InstanceEventGetStateResponse response)
		{
			GameManager.Dungeon.UpdateCurrentResponse(InstanceEventGetStateResponse.GetCorrectDuelEventParticipants(response));
			_logger.LogDetailedPacket(" On Get Dual Combat State ", true, GameManager.Dungeon.CurrentResponse.ToString(), this);
			_duelCoroutine = StartCoroutine(ApplyDuelChanges());
		}

		/// <summary>
		/// The old turn indicator is switched off while NextRaiderTurnID still holds the previous
		/// raider; the id is recalculated only after the replay has started.
		/// </summary>
		private void OnGetCombatState(InstanceEventGetStateResponse response)
		{
			_logger.LogDetailedInfo(" On Get Combat State ", response.ToString(), this);

			if (!string.IsNullOrEmpty(NextRaiderTurnID))
			{
				_combatSlots.GetCombatSlot($"raider_{NextRaiderTurnID}").EnableTurnIndicator(false);
			}

			GameManager.Dungeon.UpdateCurrentResponse(response);
			StartCoroutine(ApplyChanges());
			UpdateNextRaiderTurnID(response.eventData.turns);
		}

		/// <summary>
		/// True as soon as either side has no participant able to fight, as reported by the slot
		/// manager.
		/// </summary>
		private bool CombatFinished()
		{
			return !LocalTeamCanFight() || !RemoteTeamCanFight();
		}

		private bool LocalTeamCanFight()
		{
			return _combatSlots.TeamCanFight(true);
		}

		private bool RemoteTeamCanFight()
		{
			return _combatSlots.TeamCanFight(false);
		}

		/// <summary>
		/// Participant adds skip the first HP update and log, because their slot exists only after
		/// ChangeParticipants; they get both at the end of the participant branch. Removals play
		/// the reversed target animation before the slot is changed. Then the id lists are updated,
		/// and the type-specific animation runs.
		/// </summary>
		private IEnumerator DoChangeVisuals(InstanceEventGetStateResponse combatEvent, ChangeView change)
		{
			_logger.LogAsyncInfo("Start: change visuals", this);

			bool isAdd = change.change == Enums.EEffectChange.add.ToString();

			// 1. Apply player changes.
			// Hp is next to each participant
			if (!(isAdd && change.type == Enums.ECombatChangeType.participant.ToString()))
			{
				// Started but not awaited, so the bar and its number text run alongside the
				// animations below.
				StartCoroutine(ChangeHpVisuals(change, _combatSlots.GetCombatSlot(change.targetId).SlotHp));
				_combatLog.LogCombatChange(combatEvent, change);
			}
			
			// (1.1) If participant was added
			if (change.type == Enums.ECombatChangeType.participant.ToString())
			{
				// play animation on targeted spot
				if (isAdd)
				{
					yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayEffectAnimation("summon_caster", change.actorId, false));
				}

				if (!isAdd)
				{
					yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayEffectAnimation("summon_target", change.targetId, !isAdd));
				}
				
				// delegate change to combat slots
				StartCoroutine(_combatSlots.ChangeParticipants(change.participant, isAdd, isAdd && combatEvent.eventData.party1.Select(x => x.combatId).Contains(change.participant.combatId)));
				
				if (isAdd)
				{
					yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayEffectAnimation("summon_target", change.targetId, !isAdd));
				}
				
				if (isAdd)
				{
					StartCoroutine(ChangeHpVisuals(change, _combatSlots.GetCombatSlot(change.targetId).SlotHp));
					_combatLog.LogCombatChange(combatEvent, change);
				}

				Enums.EParticipantType type = change.participant.type.ToEnum<Enums.EParticipantType>();
				UpdateFightParticipants(change.targetId, type, isAdd);
			}

			// (1.2) Apply instant damage/heal changes only to HPs and play animations
			if (change.type == Enums.ECombatChangeType.instant.ToString())
			{
				yield return StartCoroutine(ApplyInstantAnimations(change));
			}

			// (1.3) Apply effect changes with potential value change
			if (change.type == Enums.ECombatChangeType.effect.ToString() && !change.type.Contains("damage_potion"))
			{
				yield return StartCoroutine(ApplyEffectAnimations(change));
			}

			// (1.4) Apply item changes to check potential replace of a sprite in place of participant or add a sprite on top of participant.
			if (change.type == Enums.ECombatChangeType.item.ToString())
			{
				yield return StartCoroutine(ApplyItemAnimations(change));
			}

			_logger.LogAsyncSuccess("End: change visuals", this);
		}

		/// <summary>
		/// Chooses animations by the actor's side. A raider acting on itself plays a buff on the
		/// raider UI; otherwise the enemy takes the hit and the raider attacks. An enemy acting on
		/// itself uses the enemy UI for both; otherwise the raider takes the hit. An actor on
		/// neither list that hits an enemy is looked up among the minion slots.
		/// </summary>
		private IEnumerator ApplyInstantAnimations(ChangeView change)
		{
			_logger.LogAsyncInfo("Start ApplyInstantAnimations", this);

			_activatedBattleTextManager.CreateBattleText(change.actorId, _combatSlots.GetCombatSlot(change.actorId).GetCanvasRectTransform(), change.actionType, "Instant");
			
			// Player participants
			if (_playerIDs.Contains(change.actorId))
			{
				// Buffs
				if (change.actorId == change.targetId)
				{
					_combatManager.RaiderCombatUI.PlayTakeDamageAnimation(change);
					_combatManager.RaiderCombatUI.PlayCriticalHit(change.isCrit);
					yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayEffectAnimation(change.actionType, change.targetId, false));
				}

				// Attack
				else
				{
					_combatManager.EnemyCombatUI.PlayTakeDamageAnimation(change, change.isHit);
					_combatManager.EnemyCombatUI.PlayCriticalHit(change.isCrit);

					// Player Counterattack, actionType = attack
					if (change.actionType == Enums.ECombatActionType.counterattack.ToString())
					{
						// A raider counterattack reuses the normal attack animation.
						yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayAttackAnimation(Enums.ECombatActionType.attack.ToString(), change));
					}
					else
					{
						yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayAttackAnimation(change.actionType, change));
					}
				}
			}
			// Enemy and minion participants
			else if (_enemyIDs.Contains(change.actorId))
			{
				// Debuffs
				if (change.actorId == change.targetId)
				{
					_combatManager.EnemyCombatUI.PlayTakeDamageAnimation(change, change.isHit);
					_combatManager.EnemyCombatUI.PlayCriticalHit(change.isCrit);
					yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayAttackAnimation(change.actionType, change));
				}
				// Attack
				else
				{
					_combatManager.RaiderCombatUI.PlayTakeDamageAnimation(change);
					_combatManager.RaiderCombatUI.PlayCriticalHit(change.isCrit);

					// Enemy Counterattack
					if (change.actionType == Enums.ECombatActionType.counterattack.ToString())
					{

						// An enemy counterattack plays the type of that opponent's first action.
						yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayAttackAnimation(currentResponse.eventData.GetOpponentView(change.actorId).actions[0].type, change));

					}
					else
					{
						yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayAttackAnimation(change.actionType, change));
					}
				}
			}
			// Minion attacks
			else if (_enemyIDs.Contains(change.targetId))
			{
				// Minions are updated only after their summoner turn, therefore must not call it from their combatSlot
				CombatSlot minionSlot = _combatManager.CombatSlots.GetAllMinionCombatSlots().Find(t => t.CombatParticipant.Participant.combatId == change.actorId);
                minionSlot.CombatParticipant.PlayAttackAnimation();
				_combatManager.EnemyCombatUI.PlayTakeDamageAnimation(change, change.isHit);
				_combatManager.EnemyCombatUI.PlayCriticalHit(change.isCrit);
			}

			yield return null;

			_logger.LogAsyncSuccess("End ApplyInstantAnimations", this);
		}

		/// <summary>
		/// Shows battle text on add. Transform effects play their caster and target animations,
		/// swap the slot sprites and return early, so they skip the icon update at the end. Other
		/// effects are handled by target side: add plays an animation for non-debuffs or ability
		/// debuffs and starts auras, update replays only poison and sleep, and remove stops auras.
		/// </summary>
		private IEnumerator ApplyEffectAnimations(ChangeView change)
		{
			_logger.LogAsyncInfo("Start ApplyEffectAnimations", this);

			if (change.change.Equals("add"))
			{
				_activatedBattleTextManager.CreateBattleText(change.targetId, _combatSlots.GetCombatSlot(change.targetId).GetCanvasRectTransform(), change.effect.type, "Effect");
			}
			
			// Transform Effect Animation
			if (change.effect.traits.Contains("transform"))
			{
				// The same flag makes the target animation play in reverse when the transform
				// ends.
				bool isRemove = change.change.Equals("remove");

				// Play start animation if it is a transform start (when transform gets added)
				if (!isRemove)
				{
					yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayEffectAnimation("transform_caster", change.actorId, false));
				}

				StartCoroutine(_combatManager.EnemyCombatUI.PlayEffectAnimation("transform_target", change.targetId, isRemove));

				// wait some time for animations to have an effect on start and stop changes
				yield return Wait.WaitForSeconds(0.85f);

				// Change slot sprites once animation is playing
				CombatSlot combatSlot = _combatSlots.GetCombatSlot(change.targetId);

				// The canvas placement waits on a condition that turns true once transformed
				// sprites exist.
				combatSlot.StartPlaceCanvasHeight(() => combatSlot.CombatParticipant._combatAnimations.TransformedSprites != null);

				// Change current sprites on the slot
				combatSlot.CombatParticipant.ChangeMainSprite(change.effect.name, currentResponse.eventData.party1.Select(x => x.combatId).Contains(change.actorId), isRemove);


				// wait for animation to play before finishing coroutine
				yield return Wait.WaitForSeconds(2.0f);

				// transform will be removed right after playing its animation so we return so we don't break anything
				yield break;
			}
			
			// Player effects
			if (_playerIDs.Contains(change.targetId))
			{
				// Add effect
				if (change.change == "add")
				{
					// These two talent effect types play neither an effect animation nor an aura
					// here.
					if (change.effect.type != Enums.ECombatActionType.ability_talent_wizard_destruction_magic_blast.ToString() && 
						change.effect.type != Enums.ECombatActionType.ability_talent_rogue_duelist_lacerate.ToString())
					{
						if ((!change.effect.traits.Contains(Enums.ETraits.debuff.ToString()) || change.effect.traits.Contains(Enums.ETraits.ability.ToString())) &&
							!change.effect.traits.Contains(Enums.ETraits.aura.ToString()))
						{
							yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayEffectAnimation(change.effect.type, change.targetId, false));
						}

						if (change.effect.traits.Contains(Enums.ETraits.aura.ToString()))
						{
							_combatManager.RaiderCombatUI.PlayAuraAnimation(change.targetId, change.effect);	
						}
					}
				}
				else if (change.change == "update")
				{
					if (change.effect.type == Enums.ECombatActionType.status_poison.ToString() || change.effect.type == Enums.ECombatActionType.status_sleep.ToString())
					{
						yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayEffectAnimation(change.effect.type, change.targetId, false));
					}
				}
				// Remove effect
				else if (change.change == "remove")
				{
					if (change.effect.traits.Contains(Enums.ETraits.aura.ToString()))
					{
						_combatManager.RaiderCombatUI.StopAuraAnimation(change.targetId);
					}
				}
			}
			// Enemy and minion participants
			else if (_enemyIDs.Contains(change.targetId))
			{
				// Add effect
				if (change.change == "add")
				{
					if (change.effect.type != Enums.ECombatActionType.ability_talent_wizard_destruction_magic_blast.ToString() && change.effect.type != Enums.ECombatActionType.ability_talent_rogue_duelist_lacerate.ToString())
					{
						if ((!change.effect.traits.Contains(Enums.ETraits.debuff.ToString()) || change.effect.traits.Contains(Enums.ETraits.ability.ToString()))
						    && !change.effect.traits.Contains(Enums.ETraits.aura.ToString()))
						{
							yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayEffectAnimation(change.effect.type, change.targetId, false));
						}
						
						if (change.effect.traits.Contains(Enums.ETraits.aura.ToString()))
						{
							_combatManager.EnemyCombatUI.PlayAuraAnimation(change.targetId, change.effect);	
						}
					}
				}
				else if (change.change == "update")
				{
					if (change.effect.type == Enums.ECombatActionType.status_poison.ToString() || change.effect.type == Enums.ECombatActionType.status_sleep.ToString())
					{
						yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayEffectAnimation(change.effect.type, change.targetId, false));
					}
				}
				else if (change.change == "remove")
				{
					if (change.effect.traits.Contains(Enums.ETraits.aura.ToString()))
					{
						_combatManager.EnemyCombatUI.StopAuraAnimation(change.targetId);
					}
				}
			}

			// Effect icons on the slot are updated for every effect type except silence.
			if(change.effect.type != Enums.ECombatActionType.ability_talent_wizard_alteration_silence.ToString())
				_combatSlots.GetCombatSlot(change.targetId).UpdateEffect(change);

			yield return null;

            _logger.LogAsyncSuccess("End ApplyEffectAnimations", this);
		}

		/// <summary>
		/// Requests the balance again on every item change, then plays the item animation on the
		/// raider UI when the target is a local player and on the enemy UI otherwise, and sets the
		/// shield from the effect when there is one.
		/// </summary>
		private IEnumerator ApplyItemAnimations(ChangeView change)
		{
			_logger.LogAsyncInfo("Start ApplyItemAnimations", this);
			
			//Update the balance if the item is potion
			ServiceLocator.Get<BackendService>().DownloadBalanceData(ServiceLocator.Get<PlayerData>().SetBalanceData);

			if (_playerIDs.Contains(change.targetId))
			{
				yield return StartCoroutine(_combatManager.RaiderCombatUI.PlayItemAnimation(change.actionType, change));
				if (change.effect != null) _combatSlots.GetCombatSlot(change.targetId).SlotHp.SetShield(change.effect.shieldHP, change.effect.maxShieldHP);
			}
			else
			{
				yield return StartCoroutine(_combatManager.EnemyCombatUI.PlayItemAnimation(change.actionType, change));
				if (change.effect != null) _combatSlots.GetCombatSlot(change.targetId).SlotHp.SetShield(change.effect.shieldHP, change.effect.maxShieldHP);
			}

			yield return null;
			_logger.LogAsyncSuccess("End ApplyItemAnimations", this);
		}

		/// <summary>
		/// Effect changes take HP and shield from their effect; all other changes use their own
		/// values. Energy is updated for actor and target separately and skipped when zero.
		/// </summary>
		private IEnumerator ChangeHpVisuals(ChangeView change, CombatHpBar combatSlotHp)
		{
			_logger.LogAsyncInfo("Start ChangeHPVisuals", this);
			
			_activatedBattleTextManager.CreateBattleText(change.targetId, _combatSlots.GetCombatSlot(change.targetId).GetCanvasRectTransform(), change.currHP.ToString(), "Number");
			
			// Check for change types 'Instant' or 'Effect' and update its values respectively.
			if (change.currHP != 0 || change.shieldHP != 0 || change.effect?.currHP != 0 || change.effect?.shieldHP != 0)
			{
				// For a change without an effect, change.effect?.currHP is null and null != 0 is
				// true, so this block is entered even when every value is zero.
				if (change.type.Equals(Enums.ECombatChangeType.effect.ToString()))
				{
					if (change.effect != null)
					{
						combatSlotHp.UpdateHp(change.effect.currHP);
						
						combatSlotHp.UpdateShield(change.effect.shieldHP);
					}
				}
				else
				{
					combatSlotHp.UpdateHp(change.currHP);
					
					combatSlotHp.UpdateShield(change.shieldHP);
				}
			}

			// Update Energy
			if (change.actorEnergyPoints != 0)
			{
				_combatSlots.GetCombatSlot(change.actorId).SlotHp.UpdateResource(change.actorEnergyPoints);
			}
			if (change.targetEnergyPoints != 0)
			{
				_combatSlots.GetCombatSlot(change.targetId).SlotHp.UpdateResource(change.targetEnergyPoints);
			}
			
			yield return null;
			_logger.LogAsyncSuccess("End ChangeHPVisuals", this);
		}

		/// <summary>
		/// Sets HP and shield for every participant in both parties that has not been removed;
		/// energy is set only where the lowercased type equals the raider name. Yields once, so
		/// callers resume on the next frame.
		/// </summary>
		private IEnumerator SetActiveStatsValues()
		{
			foreach (ParticipantView participant in currentResponse.eventData.party1.Concat(currentResponse.eventData.party2))
			{
				if (!_defeatedParticipants.Contains(participant.combatId))
				{
					if (participant.type.ToLower().Equals(Enums.EParticipantType.raider.ToString()))
					{
						SetActiveResource(participant);
					}

					SetShieldAndHpBar(participant);

					_logger.LogDetailedAsyncSuccess("Active Stats:", participant.activeStats.ToString(), this);
				}
			}

			yield return null;
		}

		// Get Active Participant shield's and HP values and sets them
		private void SetShieldAndHpBar(ParticipantView participant)
		{
			_combatSlots.GetCombatSlot(participant.combatId).SlotHp.SetHp(participant.activeStats.currHP, participant.activeStats.maxHP);
			_combatSlots.GetCombatSlot(participant.combatId).SlotHp.SetShield(participant.activeStats.shieldHP, participant.activeStats.maxShieldHP);
		}

		// Get Active Participants resources values and sets them.
		private void SetActiveResource(ParticipantView participant = null)
		{
			// The resource bar gets the first class name, or "skip" when the participant has no
			// classes.
			if(participant != null && participant.classes.Count > 0)
				_combatSlots.GetCombatSlot(participant.combatId).SlotHp.SetResource(participant.activeStats.energyPoints, participant.activeStats.maxEnergy, participant.classes[0]);
			else
				_combatSlots.GetCombatSlot(participant.combatId).SlotHp.SetResource(participant.activeStats.energyPoints, participant.activeStats.maxEnergy, "skip");
		}

		/// <summary>
		/// NewPlayerTurn's per-frame check sees the flag on the next frame and sends these values.
		/// </summary>
		public void SetPlayerAction(string actionType, List<string> targetIds)
		{
			_isPlayerActionSelected = true;
			_actionTypeSelected = actionType;
			_targetIdsSelected = targetIds;
		}

		/// <summary>
		/// Minions always use the minion list; other ids go to the side list that already holds
		/// them. An added non-minion id not found on either side changes no list. Every removal is
		/// recorded as defeated, minions included.
		/// </summary>
		private void UpdateFightParticipants(string combatId, Enums.EParticipantType participantType, bool isAdd = false)
		{
			List<string> workListFightParticipants = null;
			if (participantType == Enums.EParticipantType.minion)
			{
				workListFightParticipants = _minionIDs;
			}
			else if (_enemyIDs.Contains(combatId))
			{
				workListFightParticipants = _enemyIDs;
			}
			else if (_playerIDs.Contains(combatId))
			{
				workListFightParticipants = _playerIDs;
			}

			if (isAdd)
			{
				if (workListFightParticipants != null) workListFightParticipants.Add(combatId);
			}
			// Target is removed
			else
			{
				_defeatedParticipants.Add(combatId);
				workListFightParticipants?.Remove(combatId);
			}
		}

		/// <summary>
		/// Local raiders are checked from raiderParticipants with true and the enemy party with
		/// false; the first mismatch returns.
		/// </summary>
		private bool CheckForIncorrectCurrentValues()
		{
			foreach (ParticipantView player in currentResponse.raiderParticipants)
			{
				if (_combatSlots.CheckIncorrectCurrentValues(player.combatId, player.activeStats, true))
				{
					return true;
				}
			}

			if (currentResponse.eventData.party2 != null)
			{
				foreach (ParticipantView enemy in currentResponse.eventData.party2)
				{
					if (_combatSlots.CheckIncorrectCurrentValues(enemy.combatId, enemy.activeStats, false))
					{
						return true;
					}
				}
			}

			return false;
		}

		/*
		 * Sequence is as follows
		 * Summoner: Value of HP: 100, ER: 20 - Action: Summon minion
		 * Minion: Hp = -10 |  Actor ER = -10 (Summoner gets put in his/her slot)
		 * Enemy: (Castigate damage): Value of HP -20  (on Modifier) Summoner: value of ER =+20
		 */
		private void UndoChangesInstant()
		{
			// HP and shield are rewound on the target from both the change and its effect, e.g. a
			// change with currHP -20 calls InstantHp(20). Only one energy value is rewound for
			// each change: the actor's if it is a local player, otherwise the target's.
			foreach (ChangeView change in currentResponse.eventData.changes)
			{
				if (change.currHP != 0)
				{
					_combatSlots.GetCombatSlot(change.targetId).SlotHp.InstantHp(-change.currHP);
				}

				if (change.effect != null)
				{
					if (change.effect.currHP != 0)
					{
						_combatSlots.GetCombatSlot(change.targetId).SlotHp.InstantHp(-change.effect.currHP);
					}
				}

				if (change.shieldHP != 0)
				{
					_combatSlots.GetCombatSlot(change.targetId).SlotHp.InstantShield(-change.shieldHP);
				}

				if (change.effect != null)
				{
					if (change.effect.shieldHP != 0)
					{
						_combatSlots.GetCombatSlot(change.targetId).SlotHp.InstantShield(-change.effect.shieldHP);
					}
				}

				// Actor
				if (_playerIDs.Contains(change.actorId) && change.actorEnergyPoints != 0)
				{
					_combatSlots.GetCombatSlot(change.actorId).SlotHp.InstantResource(-change.actorEnergyPoints);
				}
				// Target
				else if (_playerIDs.Contains(change.targetId) && change.targetEnergyPoints != 0)
				{
					_combatSlots.GetCombatSlot(change.targetId).SlotHp.InstantResource(-change.targetEnergyPoints);
				}
			}
		}
		
		/// <summary>
		/// A null list returns "" and keeps the previous value. Otherwise the turns are scanned in
		/// order for the first id containing "raider"; in PVP instances only ids in party1 count.
		/// Example: turns [enemy_1, raider_7, raider_3] with raider_7 in party2 in PVP gives
		/// raider_3, which is passed to UpdateLocalRaider in full and stored as "3".
		/// </summary>
		public string UpdateNextRaiderTurnID(List<Turn> turns)
		{
			if (turns == null)
			{
				return "";
			}

			NextRaiderTurnID = "";
			bool isPVPCombat = currentResponse.instanceType.Contains("PVP");
			
			for (int i = 0; i < turns.Count; i++)
			{
				if (turns[i].participantId.Contains("raider"))
				{
					
					// Only change turns between players, ignore turns from enemy players
					if (isPVPCombat)
					{
						for (int j = 0; j < currentResponse.eventData.party1.Count; j++)
						{
							if (currentResponse.eventData.party1[j].combatId == turns[i].participantId)
							{
								NextRaiderTurnID = turns[i].participantId;
								break;
							}
						}
					}
					else
					{
						NextRaiderTurnID = turns[i].participantId;	
					}
					if (!String.IsNullOrEmpty(NextRaiderTurnID))
					{
						break;
					}
				}
			}

			if (NextRaiderTurnID != "")
			{
				CombatManager.Instance.CombatSlots.UpdateLocalRaider(NextRaiderTurnID);
				NextRaiderTurnID = NextRaiderTurnID.Replace("raider_", "");		
			}
			
			return NextRaiderTurnID;
		}
	}
}
