using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the UI sounds and fades the level music and the final-kill music, each on its own source.
/// Fades run on unscaled time, so they finish while the game is paused.
/// </summary>
public class AudioManagerBehaviour : MonoBehaviour
{
    public static AudioManagerBehaviour Instance { get; private set; }

    public AudioMixer _mixer;
    public AudioSource _uiAudioSource;
    public AudioSource _uiSoundEffectBankAudioSource;
    public AudioSource _musicAudioSource;
    public AudioSource _finalKillMusicAudioSource;

    private Coroutine _musicFade;
    private Coroutine _finalKillMusicFade;

    public AudioMixer Mixer
    {
        get { return _mixer; }
    }

    public AudioSource UISoundEffectBankAudioSource
    {
        get { return _uiSoundEffectBankAudioSource; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void PlayUiSound(AudioClip clip)
    {
        _uiAudioSource.PlayOneShot(clip);
    }

    public void FadeInMusic(float seconds)
    {
        Fade(ref _musicFade, _musicAudioSource, 1f, seconds);
    }

    public void FadeOutMusic(float seconds)
    {
        Fade(ref _musicFade, _musicAudioSource, 0f, seconds);
    }

    /// <summary>
    /// Starts the clip silent, for a fade in to follow. The clip already playing is left as it is
    /// unless restart is set.
    /// </summary>
    public void PlayFinalKillMusic(AudioClip clip, bool loop, bool restart = false)
    {
        if (!restart && _finalKillMusicAudioSource.isPlaying && _finalKillMusicAudioSource.clip == clip)
        {
            return;
        }

        if (_finalKillMusicFade != null)
        {
            StopCoroutine(_finalKillMusicFade);
            _finalKillMusicFade = null;
        }

        _finalKillMusicAudioSource.clip = clip;
        _finalKillMusicAudioSource.loop = loop;
        _finalKillMusicAudioSource.volume = 0f;
        _finalKillMusicAudioSource.Play();
    }

    public void FadeInFinalKillMusic(float seconds)
    {
        Fade(ref _finalKillMusicFade, _finalKillMusicAudioSource, 1f, seconds);
    }

    public void FadeOutFinalKillMusic(float seconds)
    {
        Fade(ref _finalKillMusicFade, _finalKillMusicAudioSource, 0f, seconds);
    }

    /// <summary>
    /// A new fade on a source replaces the one running. Fading in starts a stopped source again.
    /// </summary>
    private void Fade(ref Coroutine fade, AudioSource source, float volume, float seconds)
    {
        if (fade != null)
        {
            StopCoroutine(fade);
        }

        if (volume > 0f && !source.isPlaying && source.clip != null)
        {
            source.Play();
        }

        fade = StartCoroutine(FadeVolume(source, volume, seconds));
    }

    /// <summary>
    /// Moves the volume linearly to the target; a source faded to silence is stopped.
    /// </summary>
    private IEnumerator FadeVolume(AudioSource source, float volume, float seconds)
    {
        float startVolume = source.volume;
        for (float time = 0f; time < seconds; time += Time.unscaledDeltaTime)
        {
            source.volume = Mathf.Lerp(startVolume, volume, time / seconds);
            yield return null;
        }

        source.volume = volume;
        if (volume <= 0f)
        {
            source.Stop();
        }
    }
}
