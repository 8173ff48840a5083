/*
 * Plays a sample sound through the audio settings manager when the pointer is released on the
 * slider, only if its value changed since the last sounded release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderEventTriger : MonoBehaviour, IPointerUpHandler
{
    private Slider slider;
    private float oldValue;
    [SerializeField]
    AudioSettingsManager _audioSettingsManager;

    private void Start()
    {
        slider = GetComponent<Slider>();
        oldValue = slider.value;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (slider.value != oldValue)
        {
            _audioSettingsManager.ExamplePlayShot();
            oldValue = slider.value;
        }
    }
}
