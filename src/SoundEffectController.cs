using System;
using UnityEngine;

/// <summary>
/// Class that controls sound effects played throughout the game.
/// </summary>
public class SoundEffectController : MonoBehaviour
{
    /// <summary>
    /// The audio source.
    /// </summary>
    [SerializeField]
    private AudioSource _audioSource;

    /// <summary>
    /// The sound effects.
    /// </summary>
    [SerializeField]
    private AudioClip[] _soundEffects;

    /// <summary>
    /// The next time.
    /// </summary>
    private float _nextTime;

    /// <summary>
    /// The minimum seconds between sounds.
    /// </summary>
    [SerializeField]
    private int _minimumSecondsBetweenSounds = 20;

    /// <summary>
    /// The maximum seconds between sounds.
    /// </summary>
    [SerializeField]
    private int _maximumSecondsBetweenSounds = 120;

    /// <summary>
    /// The last played sound.
    /// </summary>
    private int _lastPlayedSound = -1;

    private void Start()
    {
        // Schedules the first sound so that nothing plays on the very first frame.
        WorkOutNextTime();
    }

    private void Update()
    {
        // The timed loop runs only with two or more clips. PlayRandomSound still accepts one clip
        // when called directly.
        if (enabled && _soundEffects.Length > 1 && Time.time >= _nextTime)
        {
            PlayRandomSound();
            // A new time is chosen even when PlayRandomSound skipped because the source was busy,
            // so a skipped sound is not retried early.
            WorkOutNextTime();
        }
    }

    /// <summary>
    /// Works out the next time.
    /// </summary>
    private void WorkOutNextTime()
    {
        // The bounds are ints, so the int overload applies and the maximum is excluded: the gap is
        // 20 to 119 whole seconds by default.
        _nextTime = Time.time + UnityEngine.Random.Range(_minimumSecondsBetweenSounds, _maximumSecondsBetweenSounds);
    }

    /// <summary>
    /// Plays the random sound.
    /// </summary>
    public void PlayRandomSound()
    {
        if (enabled && _soundEffects.Length > 0 && _audioSource != null && !_audioSource.isPlaying)
        {
            int soundToPlay = -1;
            do
            {
                soundToPlay = UnityEngine.Random.Range(0, _soundEffects.Length);
            }
            while (soundToPlay == _lastPlayedSound && _soundEffects.Length > 1);
            _lastPlayedSound = soundToPlay;
            _audioSource.clip = _soundEffects[soundToPlay];
            _audioSource.loop = false;
            _audioSource.Play();
        }
    }
}
