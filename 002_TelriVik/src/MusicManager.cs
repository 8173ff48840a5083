/*
 * Plays background music by crossfading between two alternating sources. Plays one-shot sound
 * effects from a keyed dictionary of clips fetched by the assets loader. Keeps volumes in
 * PlayerPrefs and mirrors them into an audio mixer. InitializeManager must run before any download
 * or TrySFX because it creates the dictionary, and Start then sets volumes and makes _audioSource1
 * current. PlayAudio restarts one tracked crossfade coroutine, while FadeIn and FadeOut step a
 * volume every 0.1 seconds and cut each other short through two static flags.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MusicManager : Manager
{
    /// <summary>
    /// Volume step per 0.1-second tick in FadeIn and FadeOut; with 0.03 a fade from 1 down takes
    /// about 33 ticks, roughly 3.3 seconds.
    /// </summary>
    [SerializeField]
    private float _fadeSpeed = 0.03f;

    /// <summary>
    /// Length in seconds of the crossfade in StartNewMusic.
    /// </summary>
    [SerializeField]
    private float _timeToFade = 1.25f;

    /// <summary>
    /// The two music sources swap the current and outgoing roles on each crossfade.
    /// </summary>
    [SerializeField]
    private AudioSource _audioSource1;

    [SerializeField]
    private AudioSource _audioSource2;

    [SerializeField]
    private AudioSource _audioSourceSFX;

    [SerializeField]
    private AudioMixer _audioGeneralMixer;

    [SerializeField]
    private Button _audioSettigsButton;

    [SerializeField]
    private GameObject _audioSettingsCanvas;

    [SerializeField]
    private AudioClip _musicMenu;
    /// <summary>
    /// Exposed mixer parameter names, also used as PlayerPrefs keys; SaveVolume's case labels are
    /// these default strings, so a changed value no longer matches its case.
    /// </summary>
    public string MIXER_MASTER = "MasterVolume";
    public string MIXER_MUSIC = "MusicVolume";
    public string MIXER_SFX = "SFXVolume";

    /// <summary>
    /// Linear 0–1 targets: crossfades fade the incoming source up to AUDIOSOURCE1_VOLUME and the
    /// outgoing one down from AUDIOSOURCE2_VOLUME, and SFX_VOLUME scales each one-shot.
    /// </summary>
    public float AUDIOSOURCE1_VOLUME;
    public float AUDIOSOURCE2_VOLUME;
    public float SFX_VOLUME;
    
    /// <summary>
    /// Shared by every instance; each fade sets its own flag and clears the other, so the opposite
    /// fade ends at its next loop check.
    /// </summary>
    private static bool keepFadingIn = false;
    private static bool keepFadingOut = false;

    private LoggerService _logger;

    /// <summary>
    /// Keys used here are "miss", "status_poison", "attack", "attack-" plus a combat id, first
    /// action types and ability keys.
    /// </summary>
    private Dictionary<string, AudioClip> _audioDictionary;

    /// <summary>
    /// The source most recently brought up by a crossfade; _otherAudioSource is the one being faded
    /// out.
    /// </summary>
    private AudioSource _currentAudioSource;

    private AudioSource _otherAudioSource;

    /// <summary>
    /// Handle of the crossfade started by PlayAudio, kept so the next call can stop it first.
    /// </summary>
    private Coroutine _playMusicCorutine;

    private AudioClip _raiderAttack;

    private AudioClip _mobAttack;

    /// <summary>
    /// The dictionary is created here rather than at its declaration, so every SFX method depends
    /// on this having run.
    /// </summary>
    public override void InitializeManager()
    {
        base.InitializeManager();
        ServiceLocator.Register(this);
        _audioDictionary = new Dictionary<string, AudioClip>();
        _managerInitialized = true;
    }

    /// <summary>
    /// Without a saved value the targets default to 0.5; LoadVolume then replaces them for each key
    /// that exists.
    /// </summary>
    private void Start()
    {
        _logger = ServiceLocator.Get<LoggerService>();

        if (CheckMusicVolume() == false)
        {
            AUDIOSOURCE1_VOLUME = 0.5f;
            AUDIOSOURCE2_VOLUME = 0.5f;
        }
        if(CheckSfxVolume() == false)
        {
            SFX_VOLUME = 0.5f;
        }

        LoadVolume();

        _currentAudioSource = _audioSource1;
        _otherAudioSource = _audioSource2;


    }


    /// <summary>
    /// Only on non-WebGL players; once the clip arrives it is crossfaded in through PlayAudio.
    /// </summary>
    public void DownloadMusic(string audioUrl)
    {
        if(Application.platform != RuntimePlatform.WebGLPlayer)
        {
            ServiceLocator.Get<AssetsLoader>().GetAssetAudio(audioUrl, (AudioClip audio) =>
            {
                PlayAudio(audio);
            });
        }
    }
    /// <summary>
    /// A key already present is skipped, but two requests for the same key can both start before
    /// either finishes, so AddAudioToDictionary checks again because Dictionary.Add would throw on
    /// the second.
    /// </summary>
    private void DownloadSFX(string audioUrl, string dictionaryKey)
    {
        if (!_audioDictionary.ContainsKey(dictionaryKey))
        {
            ServiceLocator.Get<AssetsLoader>().GetAssetAudio(audioUrl, (AudioClip sfxClip) =>
            {
                AddAudioToDictionary(sfxClip, dictionaryKey);
            });
        }      
    }

    private void AddAudioToDictionary(AudioClip newSFX, string key)
    {
        if (!_audioDictionary.ContainsKey(key)) 
        {
            _audioDictionary.Add(key, newSFX);
        }
    }

    /// <summary>
    /// Party1 only: raiders get a per-combatant key, the others are keyed by their first action
    /// type, which needs at least one action, plus every ability sound.
    /// </summary>
    public void DownloadParticipantsActionsSFX(InstanceEventGetStateResponse actualResponse)
    {
        DownloadSFX("https://assets.example/battle/sounds/swing2.wav", "miss");

        //For participants
        foreach (var participant in actualResponse.eventData.party1)
        {
            if (participant.type == "raider")
            {
                DownloadSFX(participant.GetAttackSound(), "attack-" + participant.combatId);
            }
            else
            {
                DownloadSFX(participant.GetAttackSound(), participant.actions[0].type);
            }

            foreach (var action in participant.GetAbilitiesSounds())
            {
                DownloadSFX(action.Value, action.Key);
            }
        }
    }
    /// <summary>
    /// Party2 then party1; all raiders share the plain "attack" key, so one raider sound is kept
    /// for it, whichever download finishes first.
    /// </summary>
    public void DownloadOpponentsActionsSFX(InstanceEventGetStateResponse actualResponse)
    {
        var allParticipants = actualResponse.eventData.party2.Concat(actualResponse.eventData.party1);
        foreach (var participant in allParticipants)
        {
            if (participant.type == "raider")
            {
                DownloadSFX(participant.GetAttackSound(), "attack");
            }
            else
            {
                DownloadSFX(participant.GetAttackSound(), participant.actions[0].type);
            }

            foreach (var action in participant.GetAbilitiesSounds())
            {
                DownloadSFX(action.Value, action.Key);
            }
        }

        DownloadSFX("https://assets.example/battle/sounds/swing2.wav", "status_poison");
    }

    /// <summary>
    /// The clip must not be null since its name is logged, and the logger is the one fetched in
    /// Start.
    /// </summary>
    public void PlayAudio(AudioClip audio)
    {
        _logger.Log("Starting audio " + audio.name);

        if(_playMusicCorutine != null)
        {
            StopCoroutine(_playMusicCorutine);
        }
    
        _playMusicCorutine = StartCoroutine(StartNewMusic(audio));
    }

    /// <summary>
    /// PlayOneShot multiplies this scale by the source volume, which SaveVolume and LoadVolume also
    /// set to SFX_VOLUME, so a saved 0.5 plays at 0.25.
    /// </summary>
    public void PlaySFX(AudioClip newSfx)
    {
        _audioSourceSFX.PlayOneShot(newSfx, SFX_VOLUME);
    }
    /// <summary>
    /// A key whose download has not completed yet, or was cleared, only logs a warning.
    /// </summary>
    public void TrySFX(string key)
    {
        if(_audioDictionary.ContainsKey(key))
        {
            PlaySFX(_audioDictionary[key]);
        }
        else
        {
            _logger.LogWarning(key + " has not been added to the dictionary.");
        }
    }

    /// <summary>
    /// Later download calls fetch the cleared keys again.
    /// </summary>
    public void ClearActionAudios()
    {     
        _audioDictionary.Clear();
    }

    /// <summary>
    /// The mixer takes decibels as 20·log10(value): 1 gives 0 dB, 0.5 about −6 dB, 0.1 gives −20
    /// dB. Only the music parameter is set, but the same value is saved as both music and SFX
    /// volume.
    /// </summary>
    public void ChangeVolume(float value)
    {
        _audioGeneralMixer.SetFloat(MIXER_MUSIC, Mathf.Log10(value) * 20);

        SaveVolume(MIXER_MUSIC, value);
        SaveVolume(MIXER_SFX, value);
    }
    
    /// <summary>
    /// Same decibel conversion for any exposed parameter, without saving.
    /// </summary>
    public void ChangeEspecificVolume(string exposedVariable, float value)
    {
        _audioGeneralMixer.SetFloat(exposedVariable, Mathf.Log10(value) * 20);
    }

    /// <summary>
    /// Only shows the audio settings button.
    /// </summary>
    public void SetActualMasterVolumeToSlider()
    {
        _audioSettigsButton.gameObject.SetActive(true);
    }

    public void DisableAudioSlider()
    {
        _audioSettigsButton.gameObject.SetActive(false);
        _audioSettingsCanvas.SetActive(false);
    }

    /// <summary>
    /// With _timeToFade 1.25, at 0.625 s the incoming source is at half its target and the outgoing
    /// at half its start. When neither source was playing, no swap happens and the silent other
    /// source is faded anyway.
    /// </summary>
    private IEnumerator StartNewMusic(AudioClip clipToPlay)
    {
        ChangeCurrentAudioSource();

        float timeElapsed = 0f;

        _currentAudioSource.clip = clipToPlay;
        _currentAudioSource.Play();

        while (timeElapsed < _timeToFade)
        {
            _currentAudioSource.volume = Mathf.Lerp(0, AUDIOSOURCE1_VOLUME, (timeElapsed / _timeToFade));
            _otherAudioSource.volume = Mathf.Lerp(AUDIOSOURCE2_VOLUME, 0, (timeElapsed / _timeToFade));
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        _otherAudioSource.Stop();
    }



    /// <summary>
    /// Roles swap only if something is playing, so the first track after Start goes on
    /// _audioSource1.
    /// </summary>
    private void ChangeCurrentAudioSource()
    {
        if(_currentAudioSource.isPlaying || _otherAudioSource.isPlaying)
        {

            if(_currentAudioSource == _audioSource1)
            {
                _currentAudioSource = _audioSource2;
                _otherAudioSource = _audioSource1;
            }
            else
            {
                _currentAudioSource = _audioSource1;
                _otherAudioSource = _audioSource2;
            }
        }

       
    }

    /// <summary>
    /// Inverse of the decibel conversion: −6.02 dB gives 10^(−0.301), about 0.5; 0.5 is also
    /// returned when the mixer has no such parameter.
    /// </summary>
    public float GetActualAudioValueForSlider(string exposedVariable)
    {
        if (_audioGeneralMixer.GetFloat(exposedVariable, out var value))
        {
            var result = value / 20;
            return Mathf.Pow(10, result);
        }
        return 0.5f;
    }

    public void PlayMenuMusic()
    {
        PlayAudio(_musicMenu);
    }

    /// <summary>
    /// Master is only stored; music also sets both sources and both targets; SFX sets its source
    /// and scale. Any other name just flushes PlayerPrefs.
    /// </summary>
    public void SaveVolume(string volumeType, float volume)
    {
        switch (volumeType)
        {
            case "MasterVolume":
                PlayerPrefs.SetFloat(MIXER_MASTER, volume);
                break;
            case "MusicVolume":
                PlayerPrefs.SetFloat(MIXER_MUSIC, volume);
                _audioSource1.volume = volume;
                _audioSource2.volume = volume;
                AUDIOSOURCE1_VOLUME = volume;
                AUDIOSOURCE2_VOLUME = volume;
                break;
            case "SFXVolume":
                PlayerPrefs.SetFloat(MIXER_SFX, volume);
                _audioSourceSFX.volume = volume;
                SFX_VOLUME = volume;
                break;
            default:
                break;
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each key is read independently; music and SFX values are read back from the mixer, so the
    /// fields get the saved value, or 0.5 if the parameter is not exposed.
    /// </summary>
    public void LoadVolume()
    {
        if (PlayerPrefs.HasKey(MIXER_MASTER))
        {
            var master = Mathf.Log10(PlayerPrefs.GetFloat(MIXER_MASTER)) * 20;
            _audioGeneralMixer.SetFloat(MIXER_MASTER, master);
        }
        if (PlayerPrefs.HasKey(MIXER_MUSIC))
        {
            var music = Mathf.Log10(PlayerPrefs.GetFloat(MIXER_MUSIC)) * 20;
            _audioGeneralMixer.SetFloat(MIXER_MUSIC, music);
            var volumeForSlider = GetActualAudioValueForSlider(MIXER_MUSIC);
            AUDIOSOURCE1_VOLUME = volumeForSlider;
            AUDIOSOURCE2_VOLUME = volumeForSlider;
            _audioSource1.volume = volumeForSlider;
            _audioSource2.volume = volumeForSlider;
        }
        if (PlayerPrefs.HasKey(MIXER_SFX))
        {
            var sfx = Mathf.Log10(PlayerPrefs.GetFloat(MIXER_SFX)) * 20;
            _audioGeneralMixer.SetFloat(MIXER_SFX, sfx);
            var volumeForSlider = GetActualAudioValueForSlider(MIXER_SFX);
            _audioSourceSFX.volume = volumeForSlider;
            SFX_VOLUME = volumeForSlider;
        }
    }


    /// <summary>
    /// True once a music volume has been saved under this literal key.
    /// </summary>
    public bool CheckMusicVolume()
    {
        //Exist?
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True once an SFX volume has been saved under this literal key.
    /// </summary>
    public bool CheckSfxVolume()
    {
        //Exist?
        if (PlayerPrefs.HasKey("SFXVolume"))
        {
            return true;
        }

        return false;
    }




    /// <summary>
    /// Fades out whichever source FadeOut picks; a running crossfade is not stopped.
    /// </summary>
    public void StopMusic()
    {
        Debug.Log("Music Stop");
        FadeOutCaller(_fadeSpeed);
    }

    /// <summary>
    /// When both sources are silent, plays on _audioSource1 and fades to 1. Otherwise it starts a
    /// crossfade that is not stored in _playMusicCorutine, so PlayAudio cannot stop it.
    /// </summary>
    public void FadeInTest(AudioClip audio)
    {
        Debug.Log("fade in");

        if(!_audioSource1.isPlaying && !_audioSource2.isPlaying)
        {
            _audioSource1.clip = audio;
            _audioSource1.Play();
            FadeInCaller(_fadeSpeed, 1);
        }
        else
        {
            StartCoroutine(StartNewMusic(audio));
        }

    }

    public void FadeOutTest()
    {
        Debug.Log("fade out");

        FadeOutCaller(_fadeSpeed);
    }


    public void FadeInCaller(float speed, float maxVolume)
    {
        StartCoroutine(FadeIn(speed, maxVolume));
    }
    public void FadeOutCaller(float speed)
    {
        StartCoroutine(FadeOut(speed));
    }
    /// <summary>
    /// Both sources drop to 0 first, then _audioSource1 rises if playing, else _audioSource2. With
    /// speed 0.03 and max 1, about 34 ticks, roughly 3.4 seconds, unless FadeOut clears the flag.
    /// </summary>
    public IEnumerator FadeIn(float speed, float maxVolume)
    {
        keepFadingIn = true;
        keepFadingOut = false;

        _audioSource2.volume = 0f;
        _audioSource1.volume = 0f;

        if (_audioSource1.isPlaying)
        {
            var _audioSource1Volume = _audioSource1.volume;

            while (_audioSource1.volume < maxVolume && keepFadingIn)
            {
                _audioSource1Volume += speed;
                _audioSource1.volume = _audioSource1Volume;
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            var _audioSource2Volume = _audioSource2.volume;

            while (_audioSource2.volume < maxVolume && keepFadingIn)
            {
                _audioSource2Volume += speed;
                _audioSource2.volume = _audioSource2Volume;
                yield return new WaitForSeconds(0.1f);
            }

        }

    }

    /// <summary>
    /// The loop stops once volume falls below one step or FadeIn clears the flag; in both cases the
    /// source is then stopped.
    /// </summary>
    public IEnumerator FadeOut(float speed)
    {
        keepFadingIn = false;
        keepFadingOut = true;

        if (_audioSource1.isPlaying)
        {
            var _audioSource1Volume = _audioSource1.volume;

            while (_audioSource1.volume >= speed && keepFadingOut)
            {
                _audioSource1Volume -= speed;
                _audioSource1.volume = _audioSource1Volume;
                yield return new WaitForSeconds(0.1f);
            }
            _audioSource1.Stop();
        }
        else
        {
            var _audioSource2Volume = _audioSource2.volume;

            while (_audioSource2.volume >= speed && keepFadingOut)
            {
                _audioSource2Volume -= speed;
                _audioSource2.volume = _audioSource2Volume;
                yield return new WaitForSeconds(0.1f);
            }

            _audioSource2.Stop();
        }
    }
}
