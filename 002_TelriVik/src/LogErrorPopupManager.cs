/*
 * Shows an error popup that slides into view with DOTween and slides back out to hide. Each
 * PopUpError overload activates the object, writes the debug text and sometimes the headline
 * texts, then calls TweenIn. CloseError calls TweenOut, which deactivates the object only once the
 * slide finishes. The NotAllowed methods pass fixed messages through the game-constraint overload.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class LogErrorPopupManager : MonoBehaviour
{
    [SerializeField] TMP_InputField _debugText;
    [SerializeField] TMP_InputField _description;
    [SerializeField] TMP_InputField _subDescription;
    /// <summary>
    /// Set in Awake and later used by both tweens.
    /// </summary>
    Transform thisTransform;

    [SerializeField] Ease PopUpEase;

    const string defaultDescription = "Oops, something went wrong!";
    const string defaultSubDescription = "Developers have already been notified, but here's what happened:";

    void Awake()
    {
        thisTransform = transform;
    }

    void Start()
    {
        // Start runs after Awake, so the transform is already cached when the popup is hidden.
        gameObject.SetActive(false);
    }

    public void PopUpError(string errorText)
    {
        // Unlike the other overloads, this one keeps the description texts and font size left by
        // the previous popup.
        gameObject.SetActive(true);

        _debugText.text = errorText;

        TweenIn();
    }

    public void PopUpError(string errorText, bool gameConstraint)
    {
        gameObject.SetActive(true);

        _debugText.text = errorText;

        // Nothing in this class resets the size to another value.
        _debugText.textComponent.fontSize = 12f;

        if (gameConstraint)
        {
            _description.text = "This action is not allowed";
            _subDescription.text = "";
        }
        else
        {
            _description.text = defaultDescription;
            _subDescription.text = defaultSubDescription;
        }

        TweenIn();
    }

    public void PopUpError(string errorText, string description, string subDescription)
    {
        gameObject.SetActive(true);

        _debugText.text = errorText;

        _debugText.textComponent.fontSize = 12f;

        _description.text = description;
        _subDescription.text = subDescription;

        TweenIn();
    }

    public void CloseError()
    {
        TweenOut();
    }

    public void NotAllowedGuildMessage()
    {
        PopUpError("You are not allowed to change guild raiders data", true);
    }

    public void NotAllowedToDuelGuildMessage()
    {
        PopUpError("You are not allowed to duel with guild raiders", true);
    }

    public void NotAllowedDuelYourself()
    {
        PopUpError("You are not allowed to duel yourself", true);
    }

    public void NotAllowedItemLevel()
    {
        PopUpError($"Raider's level is insufficient to equip this item", true);
    }

    public void NotAllowedItemClass()
    {
        PopUpError($"Raider class does not match item class requirement", true);
    }

    void TweenIn()
    {
        // Slides to local Y 0 over 0.5 seconds with the configured ease.
        thisTransform.DOLocalMoveY(0, 0.5f).SetEase(PopUpEase);
    }

    void TweenOut()
    {
        // Slides to Y -450 over 0.4 seconds, and deactivation waits for the tween's completion
        // callback.
        thisTransform.DOLocalMoveY(-450f, 0.4f).SetEase(Ease.OutSine).onComplete = () =>
        {
            gameObject.SetActive(false);
        };
    }

}
