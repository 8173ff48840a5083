/*
 * Turns combat trigger strings into floating popups anchored to a participant. CreateBattleText
 * first filters the trigger. It then waits for an empty DOTween sequence to complete, pulls an
 * image or number popup from BattleTextPool, offsets and parents it, and plays a move-and-fade
 * sequence. When that sequence completes, the popup is deactivated and handed back under the
 * pool's transform. A countdown per id, drained each frame in Update, stacks popups downward when
 * they arrive within spawnRate seconds of each other.
 */
using System.Collections.Generic;
using System.Linq;
using TelriVik.GameServices;
using DG.Tweening;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class ActivatedBattleTextManager : MonoBehaviour
{
    /// <summary>
    /// Trigger strings listed here are skipped by CreateBattleText.
    /// </summary>
    [SerializeField] private List<string> activatedTextQueue = new List<string>();
    /// <summary>
    /// Seconds left, per participant id, during which a new popup is stacked below earlier ones.
    /// </summary>
    private Dictionary<string, float> battleUIQueueStepper = new Dictionary<string, float>();
    [SerializeField] private float spawnRate = 0.7f;
    /// <summary>
    /// Vertical step per popup already under the same anchor when stacking.
    /// </summary>
    [SerializeField] private float yOffset = 0.65f;


    void Update()
    {
        CountSpawnRateTime();
    }

    /// <summary>
    /// Counts each id's timer down by the frame time until it reaches zero or below, and then
    /// leaves it there.
    /// </summary>
    void CountSpawnRateTime()
    {
        var battleUIQueueStepperList = new List<string>(battleUIQueueStepper.Keys);
        for (int i = 0; i < battleUIQueueStepperList.Count; i++)
        {
            if (battleUIQueueStepper[battleUIQueueStepperList[i]] > 0)
            {
                battleUIQueueStepper[battleUIQueueStepperList[i]] -= Time.deltaTime;
            }
        }
    }

    public void CreateBattleText(string id, RectTransform startingPosition, string triggerText, string triggerType)
    {
        // Blank triggers and triggers listed in activatedTextQueue produce no popup.
        if (triggerText.IsNullOrWhitespace() || activatedTextQueue.Contains(triggerText)) return;
        var iconSprite = GameManager.Combat.CombatActions.GetCombatIcon(triggerText);
        // A zero amount counts as not a number, so "0" shows nothing unless it has an icon.
        var isNumber = int.TryParse(triggerText, out var amount) && amount != 0;

        // A trigger needs either a combat icon or a nonzero integer; otherwise nothing is spawned.
        if (!iconSprite && !isNumber) return;

        var sequence = DOTween.Sequence();

        // The popup is built in this sequence's completion callback, so it uses the anchor's
        // position at that moment.
        sequence.OnComplete(() =>
        {
            ActivatedBattleUI activatedBattleUI = null;
            var pos = startingPosition.position;
            // Base spawn point is 0.75 below the anchor.
            pos.y -= 0.75f;
            // Any other triggerType, or "Number" without a numeric trigger, leaves
            // activatedBattleUI null and exits below without touching the timer.
            switch (triggerType)
            {
                case "Instant":
                    activatedBattleUI = BattleTextPool.Instance.GetFromPool<ActivatedBattleUI>(typeof(ActivatedBattleImageText));
                    activatedBattleUI.SetUpUI(triggerText, iconSprite, true);
                    break;

                case "Effect":
                    activatedBattleUI = BattleTextPool.Instance.GetFromPool<ActivatedBattleUI>(typeof(ActivatedBattleImageText));
                    activatedBattleUI.SetUpUI(triggerText, iconSprite, false);
                    break;

                case "Number":
                    if (isNumber)
                    {
                        float xOffset = 0.7f;


                        // Gains shift right and losses left by 0.7, and both move up 0.3, so the
                        // net y offset is -0.45.
                        pos.x = amount > 0 ? pos.x + xOffset : pos.x - xOffset;
                        pos.y += 0.3f;
                        activatedBattleUI = BattleTextPool.Instance.GetFromPool<ActivatedBattleUI>(typeof(ActivatedBattleText));
                        activatedBattleUI.SetUpUI(amount);
                    }

                    break;
            }

            if (activatedBattleUI == null) return;
            // Example with spawnRate 0.7: a popup for an id arrives 0.3 s after the previous one,
            // so the timer reads 0.4 and the new popup is stacked. After 0.7 s with no popups, the
            // base position is used again.
            if (battleUIQueueStepper.ContainsKey(id))
            {
                if (battleUIQueueStepper[id] > 0)
                {
                    // Only active children are counted, and finished popups are deactivated, so
                    // this is the number of popups still showing. With two showing, y drops by 2 ×
                    // 0.65 = 1.3.
                    var numberOfEntries = startingPosition.GetComponentsInChildren<ActivatedBattleUI>()?.Length ?? 0;
                    pos.y -= numberOfEntries * yOffset;
                }

                // Every spawn restarts the id's window at spawnRate.
                battleUIQueueStepper[id] = spawnRate;
            }
            else
            {
                battleUIQueueStepper.Add(id, spawnRate);
            }

            // The world position is set before parenting. SetParent keeps world position by
            // default, so the popup stays at pos.
            activatedBattleUI.Initialize(pos, Quaternion.identity);
            activatedBattleUI.gameObject.SetActive(true);
            activatedBattleUI.gameObject.transform.SetParent(startingPosition);
            // Rebuilds layout so the new text and icon sizes apply before the tween starts.
            LayoutRebuilder.ForceRebuildLayoutImmediate(activatedBattleUI.transform as RectTransform);
            sequence = DOTween.Sequence();
            sequence.Append(activatedBattleUI.Move());
            // Inserted at time 0 so the fade runs alongside the move rather than after it.
            sequence.Insert(0f, activatedBattleUI.Fade());

            sequence.OnComplete(() =>
            {
                activatedBattleUI.gameObject.SetActive(false);
                // Reparenting back under the pool removes the popup from the anchor's child count
                // used for stacking.
                activatedBattleUI.gameObject.transform.SetParent(BattleTextPool.Instance.transform);
            });
        });
    }
}
