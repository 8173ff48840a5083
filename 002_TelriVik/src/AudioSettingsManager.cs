/*
 * Connects three volume sliders to the master, music and SFX mixer groups of
 * GameManager.MusicAudioManager. OnEnable loads each slider from the manager's current value and
 * then starts listening for changes. A change applies that group's volume and saves all three
 * slider values together. RestoreDefaultValues moves every slider through those same listeners,
 * and ExamplePlayShot plays a preview clip so the player can hear the SFX level.
 */
using UnityEngine;
using UnityEngine.UI;
using TelriVik.GameServices;

public class AudioSettingsManager : MonoBehaviour
{
    [SerializeField] private Slider _generalSlider;
    [SerializeField] private Slider _musicSlider;
    [SerializeField] private Slider _sfxSlider;
    [SerializeField] private AudioClip _sfxExample;

    /// <summary>
    /// Sliders are seeded before listeners are added so setting them does not trigger a save.
    /// The listeners of an earlier enable are removed first, so repeated enables add no duplicates.
    /// </summary>
    void OnEnable()
    {
        _generalSlider.onValueChanged.RemoveAllListeners();
        _musicSlider.onValueChanged.RemoveAllListeners();
        _sfxSlider.onValueChanged.RemoveAllListeners();
        _generalSlider.value = GameManager.MusicAudioManager.GetActualAudioValueForSlider(GameManager.MusicAudioManager.MIXER_MASTER);
        _musicSlider.value = GameManager.MusicAudioManager.GetActualAudioValueForSlider(GameManager.MusicAudioManager.MIXER_MUSIC);
        _sfxSlider.value = GameManager.MusicAudioManager.GetActualAudioValueForSlider(GameManager.MusicAudioManager.MIXER_SFX);

        _generalSlider.onValueChanged.AddListener(_ => OnChangeVolume(GameManager.MusicAudioManager.MIXER_MASTER, _generalSlider.value));
        _musicSlider.onValueChanged.AddListener(_ => OnChangeVolume(GameManager.MusicAudioManager.MIXER_MUSIC, _musicSlider.value));
        _sfxSlider.onValueChanged.AddListener(_ => OnChangeVolume(GameManager.MusicAudioManager.MIXER_SFX, _sfxSlider.value));
    }

    public void OnChangeVolume(string musicSource, float value)
    {
        // Only the group whose slider moved has its volume changed. All three values are saved on
        // every call, so the stored settings always match the sliders as a set.
        GameManager.MusicAudioManager.ChangeEspecificVolume(musicSource, value);
        GameManager.MusicAudioManager.SaveVolume(GameManager.MusicAudioManager.MIXER_MASTER, _generalSlider.value);
        GameManager.MusicAudioManager.SaveVolume(GameManager.MusicAudioManager.MIXER_MUSIC, _musicSlider.value);
        GameManager.MusicAudioManager.SaveVolume(GameManager.MusicAudioManager.MIXER_SFX, _sfxSlider.value);
    }

    public void RestoreDefaultValues()
    {
        // Once the listeners are attached, setting value fires onValueChanged, which applies and
        // saves that group. A slider already at 0.5 does not change, so it fires nothing.
        _generalSlider.value = 0.5f;
        _musicSlider.value = 0.5f;
        _sfxSlider.value = 0.5f;
    }

    public void ExamplePlayShot()
    {
        GameManager.MusicAudioManager.PlaySFX(_sfxExample);
    }
}
