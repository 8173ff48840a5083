/*
 * Turns the Button on the same GameObject non-interactable when it is clicked, and can restore it
 * after a delay. Awake caches the Button, Start attaches the click listener, and Invoke schedules
 * the re-enable.
 */
using UnityEngine;

public class ButtonBlocker : MonoBehaviour
{
    [UnityEngine.SerializeField] private float timeToEnableButton = 0.5f;

    private UnityEngine.UI.Button thisButton;

    [UnityEngine.Space(20)]
    [UnityEngine.Tooltip("check this box if you need that the button going to enabled after any seconds")]
    [UnityEngine.SerializeField] private bool isEnableAgain;

    void Awake()
    {
        thisButton = GetComponent<UnityEngine.UI.Button>();
    }

    void Start()
    {
        thisButton.onClick.AddListener((() => DisableProcess()));
    }

    void DisableProcess()
    {
        DisableButton();
        if (isEnableAgain)
        {
            // Invoke finds EnableButton by its string name, so renaming that method breaks the
            // re-enable. The delay is read at click time, so SetTimeToEnable only affects later
            // clicks.
            Invoke("EnableButton", timeToEnableButton);
        }
    }

    public void SetTimeToEnable(float t)
    {
        //set new time
        this.timeToEnableButton = t;
    }
    
    
    
    
    void DisableButton ()
    {
        thisButton.interactable = false;
    }
    
    void EnableButton()
    {
        thisButton.interactable = true;
    }

  

}
