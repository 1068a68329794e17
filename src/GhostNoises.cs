/*
 * Plays a clip chosen by ghost count through this object's AudioSource, fading it in over
 * successive Play calls and fading it out after Stop. Play and the FadeOut coroutine share the
 * _playing and _stopping flags: a Play during a fade-out clears _stopping, which ends the
 * coroutine without stopping the sound. A completed fade-out stops the source, clears both flags
 * and calls PlayMusic(false) on the MusicController tagged "Music".
 */
using UnityEngine;
using System.Collections;

public class GhostNoises : MonoBehaviour
{
    [SerializeField] private AudioClip[] _notes;

    private AudioSource _audio;
    private float _targetVolume;
    private float _fadeTime;
    private bool _stopping;
    private bool _playing;
    
    private MusicController _musicController;

    // Use this for initialization
    private void Start()
    {
        _audio = transform.GetComponent<AudioSource>();
        _musicController = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicController>();

    }

    // Update is called once per frame
    private void Update()
    {
    }
    
    public void Play(int ghostCount)
    {
        // Counts past the last note reuse it; with five notes, a count of 7 plays index 4.
        if (ghostCount < _notes.Length)
        {
            _audio.clip = _notes[ghostCount];
        }
        else
        {
            _audio.clip = _notes[_notes.Length - 1];
        }

        if (!_playing)
        {
            _stopping = false;
            // The saved effects setting defaults to 6, giving a target of 0.6.
            _targetVolume = PlayerPrefs.GetInt("EffectsVolume", 6) / 10.0f;
            _fadeTime = 0.0f;
            _audio.volume = Mathf.Lerp(0.0f, _targetVolume, _fadeTime);
            _playing = true;
        }
        else if (_audio.volume < _targetVolume)
        {
            _stopping = false;
            // Each call while below target adds four times the frame time, so full volume comes
            // after about 0.25 s of calls; Lerp clamps past 1.
            _fadeTime += Time.deltaTime * 4.0f;
            _audio.volume = Mathf.Lerp(0.0f, _targetVolume, _fadeTime);
        }

        if (!_audio.isPlaying)
        {
            _audio.Play();
        }
    }
    
    public void Stop()
    {
        if (_audio.isPlaying && !_stopping)
        {
            _stopping = true;
            StartCoroutine(FadeOut());
        }
    }

    IEnumerator FadeOut()
    {
        // Each frame covers a 2·deltaTime share of the remaining distance to silence, so the fall
        // slows until the loop stops at 0.1.
        while (_audio.volume > 0.1f && _stopping)
        {
            _audio.volume = Mathf.Lerp(_audio.volume, 0.0f, Time.deltaTime * 2.0f);
            yield return null;
        }

        if (_stopping)
        {
            _audio.volume = 0.0f;
            _audio.Stop();
            _stopping = false;
            _playing = false;

            _musicController.PlayMusic(false);
        }
    }
}
