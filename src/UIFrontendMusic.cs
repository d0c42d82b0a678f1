/*
 * Plays frontend music when shown and fades it out when hidden. Showing starts every listed audio
 * source at full volume. Hiding only sets a flag: Update then lowers the shared volume linearly in
 * unscaled time, and at zero it stops the sources and completes the base hide.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFrontendMusic : UIPopup
{
    public float _secondsToFadeOut = 0.5f;
    public List<AudioSource> _audioSources = new List<AudioSource>();

    bool _fadeOut;
    float _volume;

    /// <summary>
    /// Returns early when already enabled, so a repeated show does not restart the tracks or cancel
    /// the volume reset.
    /// </summary>
    public override void OnShow()
    {
        if (IsEnabled())
        {
            return;
        }
        base.OnShow();

        _volume = 1.0f;
        _fadeOut = false;
        UpdateVolumes();

        foreach (AudioSource audioSource in _audioSources)
        {
            audioSource.Play();
        }
    }

    /// <summary>
    /// The base hide is deferred until the fade reaches zero in MaybeHandleFadeOut.
    /// </summary>
    public override void OnHide()
    {
        _fadeOut = true;
    }

    private void Update()
    {
        MaybeHandleFadeOut();
    }

    private void MaybeHandleFadeOut()
    {
        if (!_fadeOut)
        {
            return;
        }

        // With 0.5 s the volume drops by 2 per second, about 0.033 per frame at 60 FPS, so it
        // reaches zero in about 30 frames. A zero duration divides to infinity and ends the fade
        // on the first frame.
        _volume -= (1.0f / _secondsToFadeOut) * Time.unscaledDeltaTime;
        if (_volume <= 0)
        {
            _fadeOut = false;
            base.OnHide();
        }

        // The clamp comes after the zero check, so a negative overshoot ends the fade and is still
        // written out as exactly 0.
        _volume = Mathf.Clamp01(_volume);
        UpdateVolumes();
    }

    private void UpdateVolumes()
    {
        foreach (AudioSource audioSource in _audioSources)
        {
            audioSource.volume = _volume;
            // Sources are stopped only once the volume has reached zero; before that, they keep
            // playing at the lower volume.
            if (audioSource.isPlaying && _volume <= 0)
            {
                audioSource.Stop();
            }
        }
    }
}
