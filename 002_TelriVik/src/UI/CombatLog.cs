/*
 * Builds a scrolling combat log by instantiating one prefab entry per event under a content
 * transform and passing the event to that entry's CombatLogEntry, which writes the text. A
 * dictionary from combat id to display name and raider flag is built from the slot manager and
 * handed to change entries so they can resolve actor and target ids. Each new entry grows the
 * content height and schedules a scroll to the bottom at the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using static TelriVik.GameServices.GameManager;
using UnityEngine;

namespace UI
{
    public class CombatLog : MonoBehaviour
    {
        [SerializeField]
        private GameObject _logPrefab;

        [SerializeField]
        private Transform _contentTransform;

        [SerializeField]
        private RectTransform _contentRectTransform;

        private  Dictionary<string, (string name, bool isRaider)> _participantsDict;

        /// <summary>
        /// Rebuilds the map from scratch. A participant counts as a raider when its type string
        /// equals the raider enum name. Dictionary.Add throws on a repeated combat id; that case is
        /// logged with the duel error and rethrown.
        /// </summary>
        public void CreateParticipantsDict(CombatSlotManager slotManager)
        {
            _participantsDict = new Dictionary<string, (string name, bool isRaider)>();
            try
            {
                foreach (var combatSlot in slotManager.GetAllCombatSlots())
                {
                    _participantsDict.Add(combatSlot.CombatParticipant.Participant.combatId,
                        (combatSlot.CombatParticipant.Participant.name,
                            combatSlot.CombatParticipant.Participant.type.Equals(Enums.EParticipantType.raider.ToString())));
                }
            }
            catch (System.Exception e)
            {
                LogErrorManager.NotAllowedDuelYourself();
                Debug.LogError(e+"Participants in this fight have the same combatID");
                throw;
            }
        }

        /// <summary>
        /// Adds to the map created by CreateParticipantsDict, which must have run first; a repeated
        /// id is reported and rethrown the same way.
        /// </summary>
        public void AddParticipantToDict(string combatId, string name, bool isRaider)
        {
            try
            {
                (string name, bool isRaider) participant = (name, isRaider);
                _participantsDict.Add(combatId, participant);
            }
            catch (System.Exception e)
            {
                LogErrorManager.NotAllowedDuelYourself();
                Debug.LogError(e+"Participants in this fight have the same combatID");
                throw;
            }
        }

        public void LogCombatStart(InstanceEventGetStateResponse combatEvent)
        {
            AddNewLogEntry().CreateStartFightLog(combatEvent);
        }

        public void LogCombatFinish(InstanceEventGetStateResponse combatEvent, bool raiderEscaped, bool localWin)
        {
            AddNewLogEntry().CreateEndFightLog(combatEvent, raiderEscaped, localWin);
        }

        public void LogCombatChange(InstanceEventGetStateResponse combatEvent, ChangeView change)
        {
            AddNewLogEntry().CreateChangeLog(combatEvent, change, _participantsDict);
        }

        private CombatLogEntry AddNewLogEntry()
        {
            GameObject combatLogEntry = Instantiate(_logPrefab, _contentTransform);

            // The entry is placed at the negative of the current content height, then the content
            // grows by Screen.height / 25 in integer division. At a 1080 px screen the first entry
            // sits at y 0, the content becomes 43 tall, and the next entry goes to y -43.
            combatLogEntry.transform.localPosition = new Vector3(combatLogEntry.transform.localPosition.x, -_contentRectTransform.sizeDelta.y, combatLogEntry.transform.localPosition.z);
            _contentRectTransform.sizeDelta = new Vector2(_contentRectTransform.sizeDelta.x, _contentRectTransform.sizeDelta.y + Screen.height / 25);
            _contentTransform.localPosition = new Vector3(_contentTransform.localPosition.x, _contentRectTransform.sizeDelta.y, _contentTransform.localPosition.z);

            // Forcing a canvas rebuild and waiting for the end of the frame lets the new size
            // settle before the scroll position is set.
            Canvas.ForceUpdateCanvases();
            StartCoroutine(ScrollNextFrame());
            
            return combatLogEntry.GetComponent<CombatLogEntry>();
        }

        private IEnumerator ScrollNextFrame()
        {
            yield return new WaitForEndOfFrame();
            // Setting the anchored y to the full content height keeps the newest entry in view.
            _contentRectTransform.anchoredPosition = new Vector2(_contentRectTransform.anchoredPosition.x, _contentRectTransform.sizeDelta.y);
        }
    }
}
