/*
 * Shows and hides a popup canvas and its background blur together, from an optional toggle button
 * and the close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCanvasManager : MonoBehaviour
{
    [SerializeField]
    private GameObject popupCanvas;

    [SerializeField]
    private Button toggleButton;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Image backgroundBlur;

    private bool isActive;

    /// <summary>
    /// isActive starts true so the first toggle hides both, leaving the popup closed; closeButton
    /// must be assigned.
    /// </summary>
    void Start()
    {
        if (toggleButton)
        {
            toggleButton.onClick.AddListener(TogglePopup);
        }
            closeButton.onClick.AddListener(TogglePopup);
        isActive = true;
        TogglePopup();
    }

   /// <summary>
   /// Both objects take the same value before the flag flips, keeping them in step.
   /// </summary>
   public void TogglePopup()
    {
        backgroundBlur.gameObject.SetActive(!isActive);
        popupCanvas.SetActive(!isActive);
        isActive = !isActive;

    }
}
