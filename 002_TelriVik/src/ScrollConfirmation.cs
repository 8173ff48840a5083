/*
 * Runs a two-step confirmation for reset scrolls and records which resets the player chose.
 * StatReset(true, callback) or ClassReset(true, callback) stores the callback and asks for
 * confirmation. Yes opens the other method's follow-up prompt, which marks the first reset as
 * chosen and asks whether to also reset the other one; either answer there invokes the callback.
 * The callback must read GetResetStatus while it runs, because ResetState clears both flags right
 * after it returns. Rejecting the first prompt, or disabling the object, clears flags and
 * listeners without calling back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScrollConfirmation : MonoBehaviour
{
    [SerializeField] private GameObject confirmationVisuals;
    [SerializeField] private TextMeshProUGUI confirmText;
    [SerializeField] private TextMeshProUGUI confirmButtonText;
    [SerializeField] private TextMeshProUGUI rejectButtonText;
    [SerializeField] private Button confirmButton;
    [SerializeField] private Button rejectButton;

    /// <summary>
    /// Set by the follow-up prompts and read through GetResetStatus.
    /// </summary>
    [SerializeField] private bool shouldResetStats = false;
    [SerializeField] private bool shouldResetClass = false;

    UnityEngine.Events.UnityAction pendingCallback;
    [SerializeField] UnityEngine.Events.UnityEvent OnClassReset;

    #region State Management

    private void ShowPanel()
    {
        gameObject.SetActive(true);
        confirmationVisuals.SetActive(true);
    }

    private void HidePanel()
    {
        // Only the visuals are hidden; this component's own object stays active.
        confirmationVisuals.SetActive(false);
    }

    private void OnDisable()
    {
        ResetState();
    }

    private void ResetState()
    {
        shouldResetStats = false;
        shouldResetClass = false;
        // Both buttons lose all listeners, so a later prompt starts with only its own handlers.
        confirmButton.onClick.RemoveAllListeners();
        rejectButton.onClick.RemoveAllListeners();
        HidePanel();
    }

    private void ClearListeners()
    {
        confirmButton.onClick.RemoveAllListeners();
        rejectButton.onClick.RemoveAllListeners();
    }

    private void InvokeCallback()
    {
        // Runs before ResetState, so the callback still sees the chosen flags.
        pendingCallback.Invoke();
        ResetState();
    }

    #endregion

    #region Reset Popup Methods

    /// <summary>
    /// Only sets the texts and shows the panel; no listeners are added here.
    /// </summary>
    public void ShowInsufficientStatText()
    {
        confirmText.text = $"<color=#FF0000FF>Your Raider does not have any Stat points allocated. Scroll cannot not be used.</color>";
        confirmButtonText.text = "Got it";
        rejectButtonText.text = "Cancel";
        ShowPanel();
    }

    public void StatReset(bool isStatReset, UnityEngine.Events.UnityAction callback)
    {
        ClearListeners();

        if (isStatReset)
        {
            pendingCallback = callback;
            confirmText.text = $"Using this scroll will <color=#FF0000FF>reset</color> all stats.<size=5px><br></size><color=#E9D359>Are you sure you would like to proceed?</color>";
            confirmButtonText.text = "Yes";
            rejectButtonText.text = "No";

            // Yes leads to the class follow-up prompt. ClassReset(false, null) keeps the stored
            // callback, because pendingCallback is replaced only on the true branch.
            confirmButton.onClick.AddListener(() => ClassReset(false, null));
            rejectButton.onClick.AddListener(ResetState);
        }
        else
        {
            // Follow-up to a confirmed class reset: the class is already marked, and Yes adds
            // stats. Listeners run in the order added, so shouldResetStats is set before the
            // callback.
            shouldResetClass = true;
            confirmText.text = $"Would you also like to reset your Raider's <color=#E9D359>stats</color>?\n(no additional scrolls will be charged)";
            confirmButtonText.text = "Yes";
            rejectButtonText.text = "No";

            confirmButton.onClick.AddListener(() => shouldResetStats = true);
            confirmButton.onClick.AddListener(InvokeCallback);
            rejectButton.onClick.AddListener(InvokeCallback);
        }

        ShowPanel();
    }

    public void ClassReset(bool isClassReset, UnityEngine.Events.UnityAction callback)
    {
        ClearListeners();

        if (isClassReset)
        {
            pendingCallback = callback;
            confirmText.text = $"Using this scroll will <color=#FF0000FF>reset</color> all talent progress.<size=5px><br></size><color=#E9D359>Are you sure you would like to proceed?</color>";
            confirmButtonText.text = "Yes";
            rejectButtonText.text = "No";
            confirmButton.onClick.AddListener(() => StatReset(false, null));
            rejectButton.onClick.AddListener(ResetState);
            // Raised as soon as this first prompt is shown, before the player answers.
            OnClassReset?.Invoke();
        }
        else
        {
            // Follow-up to a confirmed stat reset: stats are already marked, and Yes adds the
            // class reset before the callback runs.
            shouldResetStats = true;
            confirmText.text = $"Would you also like to reset your Raider's <color=#E9D359>classes?</color>\n(no additional scrolls will be charged)";
            confirmButtonText.text = "Yes";
            rejectButtonText.text = "No";

            confirmButton.onClick.AddListener(() => shouldResetClass = true);
            confirmButton.onClick.AddListener(InvokeCallback);
            rejectButton.onClick.AddListener(InvokeCallback);
        }

        ShowPanel();
    }

    /// <summary>
    /// Returns (stats, class). The values are meaningful only during the callback, since both are
    /// false again afterward.
    /// </summary>
    public (bool, bool) GetResetStatus()
    {
        return (shouldResetStats, shouldResetClass);
    }

    #endregion
}
