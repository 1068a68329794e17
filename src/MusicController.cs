using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that controls music and soundeffects that play in the background.
/// </summary>
public class MusicController : MonoBehaviour
{

    /// <summary>
    /// Music.
    /// </summary>
    [SerializeField]
    private AudioClip[] _music;

    /// <summary>
    /// The ambients.
    /// </summary>
    [SerializeField]
    private AudioClip[] _ambient;

    /// <summary>
    /// The audio source.
    /// </summary>
    private AudioSource _audioSource;

    /// <summary>
    /// The currentt track.
    /// </summary>
    private int _currentTrack;

    /// <summary>
    /// If the music has stopped playing.
    /// </summary>
    private bool _stoppedPlaying;

    /// <summary>
    /// When it has stopped playing
    /// </summary>
    private float _stoppedPlayingTime;

    /// <summary>
    /// The gap between tracks.
    /// </summary>
    private int _gapBetweenTracks;

    /// <summary>
    /// Amount music has been played.
    /// </summary>
    private int _musicPlayedCount;

    /// <summary>
    /// If the music is playing.
    /// </summary>
    private bool _playingMusic;

    /// <summary>
    /// If the service is enabled.
    /// </summary>
    private bool _enabled;

    /// <summary>
    /// If we should shuffle the tracklist.
    /// </summary>
    private bool _randomise = true;

    private void Awake()
    {
        // Expects an AudioSource on this same GameObject; every playback and fade here goes
        // through that one source.
        _audioSource = transform.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Play music after a set-up in seconds.
    /// </summary>
    /// <param name="delay"></param>
    public void Play(float delay)
    {
        // Picks the first ambient track at random. Nothing plays until the delay ends, because
        // Update waits for _enabled.
        _currentTrack = UnityEngine.Random.Range(0, _ambient.Length);
        // Play can be called again while an earlier delay is still pending, so more than one
        // DelayedStart may run at the same time.
        StartCoroutine(DelayedStart(delay));
    }

    /// <summary>
    /// Plays the music.
    /// </summary>
    /// <param name="force">If set to <c>true</c> force.</param>
    public void PlayMusic(bool force)
    {
        // Music plays at most four times per instance, and never while music is already playing.
        // _playingMusic is cleared only in Update, once the source has gone quiet.
        if (!_playingMusic && _musicPlayedCount < 4)
        {
            // Random.Range with int arguments excludes the upper bound, so an unforced call has a
            // 1 in 10 chance.
            if (force || UnityEngine.Random.Range(0, 10) == 1)
            {
                _musicPlayedCount++;
                _playingMusic = true;
                StartCoroutine(FadeOutPlayMusic());
            }
        }
    }

    /// <summary>
    /// Fades the out play music.
    /// </summary>
    /// <returns>The out play music.</returns>
    IEnumerator FadeOutPlayMusic()
    {
        // The fade eases toward zero and never reaches it exactly, so it stops at 0.1 and then
        // drops straight to silence.
        while (_audioSource.volume > 0.1f)
        {
            _audioSource.volume = Mathf.Lerp(_audioSource.volume, 0f, Time.deltaTime * 3f);
            yield return null;
        }
        _audioSource.volume = 0f;
        _audioSource.Stop();
        // The saved setting is an int step out of ten. The default of 3 gives a volume of 0.3.
        _audioSource.volume = PlayerPrefs.GetInt("MusicVolume", 3) / 10f;
        // When this clip ends, Update sees an idle source and goes back to the ambient rotation.
        _audioSource.clip = _music[UnityEngine.Random.Range(0, _music.Length)];
        _audioSource.Play();
    }

    /// <summary>
    /// Fades the in.
    /// </summary>
    /// <returns>The in.</returns>
    IEnumerator FadeIn()
    {
        float targetVolume = PlayerPrefs.GetInt("MusicVolume", 3) / 10f;
        while (_audioSource.volume < (targetVolume - 0.01f))
        {
            _audioSource.volume = Mathf.Lerp(_audioSource.volume, targetVolume, Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Fades the out.
    /// </summary>
    /// <returns>The out.</returns>
    IEnumerator FadeOut()
    {
        // The reduced level is half the saved setting. The default of 3 gives 0.15, while FadeIn
        // returns to 0.3.
        float targetVolume = PlayerPrefs.GetInt("MusicVolume", 3) / 20f;
        while (_audioSource.volume > (targetVolume + 0.01f))
        {
            _audioSource.volume = Mathf.Lerp(_audioSource.volume, targetVolume, Time.deltaTime * 2f);
            yield return null;
        }
    }

    /// <summary>
    /// Reduces the volume.
    /// </summary>
    public void ReduceVolume()
    {
        StopCoroutine("FadeIn");
        StartCoroutine("FadeOut");
    }

    /// <summary>
    /// Return back to normal.
    /// </summary>
    public void NormalVolume()
    {
        StopCoroutine("FadeOut");
        StartCoroutine("FadeIn");
    }

    /// <summary>
    /// Start playback after set delay in seconds.
    /// </summary>
    /// <returns>The start.</returns>
    /// <param name="seconds">Seconds.</param>
    IEnumerator DelayedStart(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        _enabled = true;
        _audioSource.clip = _ambient[_currentTrack];
        _audioSource.Play();
    }

    /// <summary>
    /// Stop music.
    /// </summary>
    public void Stop()
    {
        _enabled = false;
        _audioSource.Stop();
    }
    private void Update()
    {
        // Runs only while the source is silent, whether the ambient track or a music clip has just
        // finished.
        if (_enabled && !_audioSource.isPlaying && _currentTrack < _ambient.Length)
        {
            _playingMusic = false;
            if (!_stoppedPlaying)
            {
                _stoppedPlaying = true;
                // Records the moment silence began, once per silence, so the gap is measured from
                // that point.
                _stoppedPlayingTime = Time.time;
            }
            // _gapBetweenTracks is never assigned in this class, so it stays at 0 and the next
            // track starts on the frame silence is noticed.
            if (Time.time >= _stoppedPlayingTime + _gapBetweenTracks)
            {
                if (_randomise && _ambient.Length > 1)
                {
                    int lastTrack = _currentTrack;
                    // Redraws until the track differs from the last one. This needs at least two
                    // tracks, which the check above ensures.
                    while (lastTrack == _currentTrack)
                        _currentTrack = UnityEngine.Random.Range(0, _ambient.Length);
                }
                else
                {
                    _currentTrack++;
                    if (_currentTrack >= _ambient.Length)
                        _currentTrack = 0;
                }
                _audioSource.clip = _ambient[_currentTrack];
                _audioSource.Play();
                _stoppedPlaying = false;
            }
        }
    }
}
