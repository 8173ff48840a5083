using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Loading screen used for player and scene loading process. </summary>
public class LoadingScreenUI : MonoBehaviour
{
    /// <summary> UI element controlling text. </summary>
    [SerializeField] public TextMeshProUGUI _loadingText;

    /// <summary> UI element controlling text. </summary>
    [SerializeField] public TextMeshProUGUI _descriptionText;

    /// <summary> UI element controlling text. </summary>
    [SerializeField] public TextMeshProUGUI _dungeonTitleText;

    /// <summary> UI element controlling text. </summary>
    [SerializeField] public TextMeshProUGUI _dungeonMusicCreditsText;

    /// <summary> UI element to show progress bar. </summary>
    [SerializeField] public Image _filledBar;

    /// <summary> UI element to show click to continue after the loading finished. </summary>
    [SerializeField] private GameObject _clickToContinue;

    /// <summary> Flag to know if the player finished the loading process. </summary>
    [SerializeField] private bool _listenToInput;

    /// <summary> Flag to know if the player clicked on the screen. </summary>
    [SerializeField] private bool _clicked;

    /// <summary> Getter to know if the player click on the screen. </summary>
    public bool Clicked => _clicked;

    /// <summary> Initializes the UI for loading. </summary>
    /// <param name="dungeonDescription"> Description text to be shown after finishing the loading.. </param>
    public void SetDungeonDescriptionText(string dungeonTitle, string dungeonDescription, string dungeonMusicCredits)
    {
        // If any of the three text fields is unassigned, nothing is set, including the hidden
        // prompt and the click reset.
        if (_descriptionText == null || _dungeonTitleText == null || _dungeonMusicCreditsText == null)
        {
            return;
        }

        // The title is wrapped in dashes, so "Crypt" displays as "- Crypt -".
        _dungeonTitleText.text = $"- {dungeonTitle} -";
        _descriptionText.SetText(dungeonDescription);
        _dungeonMusicCreditsText.SetText(dungeonMusicCredits);
        _clickToContinue.SetActive(false);
        // Forces layout to rebuild now, so the new text sizes apply before the next frame draws.
        Canvas.ForceUpdateCanvases();

        _clicked = false;
    }

    /// <summary> Finished the loading. </summary>
    public void FinishedLoading()
    {
        // Input is only accepted after this call; key presses during loading are ignored.
        _clickToContinue.SetActive(true);
        _listenToInput = true;
        _clicked       = false;
    }

    /// <summary> Resets the flag of click. </summary>
    public void ResetClicked()
    {
        _clicked = false;
    }

    /// <summary>
    /// Any key press after loading sets Clicked once and stops listening, so one press counts only
    /// once until FinishedLoading runs again.
    /// </summary>
    private void Update()
    {
        // The check uses activeSelf, not activeInHierarchy, so a hidden parent does not stop input
        // from being read.
        if (!gameObject.activeSelf) { return; }

        if (_listenToInput)
        {
            if (Input.anyKeyDown)
            {
                _listenToInput = false;
                _clicked       = true;
            }
        }
    }
}
