/*
 * A gate driven by switches: it flips between open and closed, playing matching clips, sounds and
 * a notification each time. Toggle is called by Switch. Reversing a gate mid-motion starts the new
 * clip and its sound at the mirrored point, so the gate moves back from where it is. After each
 * toggle, Update waits for the animation to finish and then rebuilds the A* pathfinding graph over
 * the gate's collider bounds. Interact only tells the player that a closed gate is worked from
 * elsewhere.
 */
using UnityEngine;

/// <summary>
/// Target of a switch, and handles gates.
/// </summary>
public class SwitchTarget : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// If true, the gate will open on load.
    /// </summary>
    [SerializeField]
    private bool _on;

    /// <summary>
    /// Animation for open gate.
    /// </summary>
    [SerializeField]
    private AnimationClip _OnAnimation;

    /// <summary>
    /// Animation for closed gate.
    /// </summary>
    [SerializeField]
    private AnimationClip _OffAnimation;

    /// <summary>
    /// Sound played when the gate opens.
    /// </summary>
    [SerializeField]
    private AudioClip _OnSound;

    /// <summary>
    /// Sound played when the gate closes.
    /// </summary>
    [SerializeField]
    private AudioClip _OffSound;

    /// <summary>
    /// Sound played when the gate is locked.
    /// </summary>
    [SerializeField]
    private AudioClip _lockedSound;

    /// <summary>
    /// Music to play when gate will open.
    /// </summary>
    [SerializeField]
    private TriggerMusic _triggerMusic;

    /// <summary>
    /// Animation for the gate.
    /// </summary>
    private Animation _animation;

    /// <summary>
    /// True if the navmesh needs updating.
    /// </summary>
    private bool _updatePathfinding;

    /// <summary>
    /// Audio source to play an on off sound.
    /// </summary>
    private AudioSource _audioSource;

    /// <summary>
    /// Reference to the music controller.
    /// </summary>
    private MusicController _musicController;

    #endregion

    #region Start/Update

    /// <summary>
    /// Called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Get components.
        _animation = transform.GetComponent<Animation>();
        // The gate needs its own Animation and AudioSource. Toggle uses both without null checks.
        _audioSource = transform.GetComponent<AudioSource>();
        // A MusicController on the object tagged "Music" must exist when the scene starts, because
        // the lookup is used without checks.
        _musicController = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicController>();
        if (_on)
            _animation.Play(_OnAnimation.name);
        _updatePathfinding = _on;
    }

    /// <summary>
    /// Called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // The graph update is deferred so it sees the gate's final pose, not a mid-animation one.
        if (_updatePathfinding)
        {
            if (!animation.isPlaying)
            {
                // Update pathfinding and animated gate is closed.
                _updatePathfinding = false;

                // Only the region covered by the gate's collider is rescanned, and this happens
                // once per completed toggle.
                AstarPath.active.UpdateGraphs(transform.collider.bounds);
            }
        }
    }

    /// <summary>
    /// Interacts with this object. 
    /// (This object can't interact with the player, however.)
    /// Notifies the player if this gate is opened or closed elsewhere.
    /// </summary>
    public void Interact()
    {
        // Nothing happens when the gate is open. A closed gate only shows a message, because it
        // can't be opened by interacting with it.
        if (!_on)
        {// Notify user.
            Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("gate is opened elsewhere", 3.0f, _lockedSound);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Toggles the gates on and off, stopping sound effect from before (if they were only half closed or opened they will be reversed). Will also notify the player with a short message.
    /// </summary>
    public void Toggle()
    {
        // The state flips first, so the branch below plays the animation for the new state.
        _on = !_on;

        // The previous sound is stopped and rewound so that a reversal doesn't layer two sounds.
        _audioSource.Stop();
        _audioSource.time = 0.0f;

        if (_on)
        {
            // The gate is opening.
            _audioSource.clip = _OnSound;
            // A nonzero time on the opposite clip means the gate was moved that way before. The
            // new clip starts mirrored, which assumes 2-second clips. For example, closing stopped
            // at 0.5 s means opening starts at 1.5 s, with the sound starting at the same point.
            if (_animation[_OffAnimation.name].time > 0)
            {
                _animation[_OnAnimation.name].time = 2 - _animation[_OffAnimation.name].time;
                _audioSource.time = 2 - _animation[_OffAnimation.name].time;
            }
            // Audio position and clip must be set before Play, so both begin at the mirrored
            // offset.
            _audioSource.Play();
            _animation.Play(_OnAnimation.name);

            Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("a gate has opened", 3.0f);

            // The music is triggered by the first opening only. Resetting it to No afterwards
            // makes it one-shot. The argument is true only for TriggerMusic.Always.
            if (_triggerMusic != TriggerMusic.No)
            {
                _musicController.PlayMusic(_triggerMusic == TriggerMusic.Always);
                _triggerMusic = TriggerMusic.No;
            }
        }
        else
        {
            // The gate is closing.
            _audioSource.clip = _OffSound;
            if (_animation[_OnAnimation.name].time > 0)
            {
                // Mirrors the opening clip's time into the closing clip, as in the opening branch.
                _animation[_OffAnimation.name].time = 2 - _animation[_OnAnimation.name].time;
                _audioSource.time = 2 - _animation[_OnAnimation.name].time;
            }
            // Closing triggers no music.
            _audioSource.Play();
            _animation.Play(_OffAnimation.name);

            Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("a gate has closed", 3.0f);
        }

        // Update the pathfinding the next time the gate is closed.
        _updatePathfinding = true;
    }
    #endregion
}
