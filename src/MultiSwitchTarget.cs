/*
 * A gate that opens only when the states reported by its switches match a required pattern. Each
 * switch calls Toggle with its id and state, which is stored in _states and compared element by
 * element with _requiredStates. Opening and closing play matching clips and sounds, resuming from
 * the mirrored point when reversing mid-clip. Both set a flag so Update rebuilds the A* graph over
 * the collider once the animation stops. Interact only shows a notice while the gate is shut.
 */
using UnityEngine;

public class MultiSwitchTarget : MonoBehaviour
{
    [SerializeField] private bool _on = false;
    [SerializeField] private AnimationClip _OnAnimation;
    [SerializeField] private AnimationClip _OffAnimation;
    [SerializeField] private AudioClip _OnSound;
    [SerializeField] private AudioClip _OffSound;
    [SerializeField] private bool[] _requiredStates;    
    [SerializeField] private TriggerMusic _triggerMusic;
    [SerializeField] private AudioClip _lockedSound;

    private bool[] _states;
    private Animation _animation;
    private bool _updatePathfinding;
    private AudioSource _audioSource;
    
    private MusicController _musicController;

    public bool IsOpen
    {
        get
        {
            return _on;
        }
    }

    // Use this for initialization
    void Start()
    {
        _animation = transform.GetComponent<Animation>();
        _audioSource = transform.GetComponent<AudioSource>();
        _musicController = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicController>();
        
        // Sized from the required pattern, so valid ids run from 0 to its length minus one; every
        // state starts false.
        _states = new bool[_requiredStates.Length];
    }

    // Update is called once per frame
    void Update()
    {
        if (_updatePathfinding && !animation.isPlaying)
        {
            _updatePathfinding = false;
            Debug.Log("Update Pathfinding");    
            AstarPath.active.UpdateGraphs(collider.bounds);
        }
    }

    public void Interact()
    {
        if (!_on)
        {
			Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("gate is opened elsewhere", 3.0f, _lockedSound);
        }
    }

    public void Toggle(int id, bool state)
    {
        _states[id] = state;
        _audioSource.Stop();
        // Rewinding first means a new clip starts from 0 unless a reversal below moves it.
        _audioSource.time = 0;

        if (DoStatesMatch() && !_on)
        {
            _on = true;

            _audioSource.clip = _OnSound;

            if (_animation[_OffAnimation.name].time > 0.0f)
            {
                // Mirrors the other clip's progress: if the off clip had reached 0.5, the on clip
                // and its sound start at 1.5.
                _animation[_OnAnimation.name].time = 2.0f - _animation[_OffAnimation.name].time;
                _audioSource.time = 2.0f - _animation[_OffAnimation.name].time;
            }

            _audioSource.Play();

            _animation.Play(_OnAnimation.name);
            _updatePathfinding = true;

			Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("a gate has opened", 3.0f);

            if (_triggerMusic != TriggerMusic.No)
            {
                _musicController.PlayMusic(_triggerMusic == TriggerMusic.Always);
                _triggerMusic = TriggerMusic.No;
            }
        }
        else if (_on)
        {
            // Reached on any Toggle while open, even one that leaves the states matching, so every
            // report from a switch while open closes the gate.
            _on = false;

            _audioSource.clip = _OffSound;

            if (_animation[_OnAnimation.name].time > 0.0f)
            {
                _animation[_OffAnimation.name].time = 2.0f - _animation[_OnAnimation.name].time;
                _audioSource.time = 2.0f - _animation[_OnAnimation.name].time;
            }

            _audioSource.Play();

            _animation.Play(_OffAnimation.name);
            _updatePathfinding = true;
        }
    }

    private bool DoStatesMatch()
    {
        // With required {true, false} and states {true, false} this returns true; one differing
        // entry returns false.
        for (int i = 0; i < _requiredStates.Length; i++)
        {
            if (_requiredStates[i] != _states[i])
            {
                return false;
            }
        }

        return true;
    }
}
