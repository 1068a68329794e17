/*
 * A lever that flips an on/off state and toggles every SwitchTarget in its target list, optionally
 * after a delay. Toggle does all the work. It looks up target components lazily on first use,
 * ignores presses while the switch's own animation plays, and plays Turn_On or Turn_Off with a
 * sound through the main camera's audio source. It then calls Triggered, either directly or from
 * the Wait coroutine. A one-use switch disables itself after the first flip, and later presses
 * only show a "stuck" notification. Protected fields and virtual methods let subclasses change how
 * targets are triggered.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles gate switch. We want a switch to control one or more gates.
/// </summary>
public class Switch : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The gate(s) this switch controls.
    /// </summary>
    [SerializeField]
    protected Transform[] _targetObjects;

    /// <summary>
    /// Audio clip to play when turned on or off.
    /// </summary>
    [SerializeField]
    private AudioClip _sound;

    /// <summary>
    /// The delay before the gate animation starts at the switch's animation.
    /// </summary>
    [SerializeField]
    private float _delay;

    /// <summary>
    /// The switch can only be used once.
    /// </summary>
    [SerializeField]
    private bool _oneUse;

    /// <summary>
    /// Sound played when switch is not turnable.
    /// </summary>
    [SerializeField]
    private AudioClip _stuckSound;

    /// <summary>
    /// On off state.
    /// </summary>
    protected bool _on;

    #region Components

    /// <summary>
    /// Animation for the switch itself.
    /// </summary>
    private Animation _animation;

    /// <summary>
    /// Audio source for playing a sound effect when the switch is turned on or off.
    /// </summary>
    private AudioSource _audioSource;

    /// <summary>
    /// References to the SwitchTarget's to be toggled.
    /// </summary>
    private SwitchTarget[] _targets;

    /// <summary>
    /// Gets references to the animation components.
    /// </summary>
    protected Animation[] _targetAnimations;

    #endregion

    /// <summary>
    /// Determines wether the switch can be turned on.
    /// </summary>
    private bool _enabled = true;

    #endregion

    #region Properties

    /// <summary>
    /// Determines wether the switch can be turned on.
    /// </summary>
    protected bool IsEnabled
    {
        // Writing false here makes later presses show the stuck notice instead of toggling.
        get
        {
            return _enabled;
        }
        set
        {
            _enabled = value;
        }
    }

    /// <summary>
    /// Returns true if the switch is on.
    /// </summary>
    public bool IsOn
    {
        get
        {
            return _on;
        }
    }

    #endregion

    #region Start/Update

    /// <summary>
    /// Called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Assign components.
        _animation = transform.GetComponent<Animation>();
        // Sound is played through the MainCamera-tagged object's AudioSource, so it is heard at
        // the listener regardless of where the switch stands. If that object has no AudioSource,
        // the sound is skipped.
        _audioSource = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>();
    }

    /// <summary>
    /// Called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {

    }
    #endregion

    #region Methods
    /// <summary>
    /// Assigns the animations and targets once.
    /// </summary>
    private void GetTargetsAndAnimations()
    {
        // With an empty target list the arrays stay null, so this lookup reruns on every press and
        // no gate is ever triggered.
        if (_targetObjects.Length > 0)
        {
            // Assigns the animations and targets.
            _targets = new SwitchTarget[_targetObjects.Length];
            _targetAnimations = new Animation[_targetObjects.Length];

            // _targets and _targetAnimations share indices with _targetObjects. Every target
            // object needs a SwitchTarget component, because Triggered calls each entry.
            for (int i = 0; i < _targetObjects.Length; i++)
            {
                _targets[i] = _targetObjects[i].GetComponent<SwitchTarget>();
                _targetAnimations[i] = _targetObjects[i].GetComponent<Animation>();
            }
        }
    }

    /// <summary>
    /// Toggles the gate(s).
    /// </summary>
    public virtual void Toggle()
    {
        // A disabled switch never changes state. It only reports that it is stuck.
        if (_enabled)
        {
            // Targets are resolved on the first press rather than in Start.
            if (_targets == null || _targetAnimations == null)
            {
                GetTargetsAndAnimations();
            }

            // Presses made while the switch animation is still running are dropped entirely. There
            // is no state flip, no sound and no notification.
            if (!_animation.isPlaying)
            {
                // We are not waiting till the animation is done.
                _on = !_on;
                // With _oneUse set, the flip that just happened is the last one, whether it turned
                // the switch on or off.
                if (_oneUse)
                    _enabled = false;

                // Play the switch animation.
                if (_on)
                {
                    // The switch's Animation must contain clips named "Turn_On" and "Turn_Off".
                    _animation.Play("Turn_On");
                }
                else
                {
                    _animation.Play("Turn_Off");
                }

                // Play sound effect if any.
                if (_audioSource != null && _sound != null)
                {
                    // The sound plays at full volume as a one-shot, so overlapping presses don't
                    // cut each other off.
                    _audioSource.PlayOneShot(_sound, 1.0f);
                }

                // If there any targets to toggle...
                if (_targetAnimations != null && _targetAnimations.Length > 0)
                {
                    // Play the gate animation.
                    if (_delay > 0.0f)
                    {
                        // With a delay set by the user.
                        StartCoroutine(Wait(_delay));
                    }
                    else
                    {
                        // Without a delay right away.
                        Triggered();
                    }
                }
            }
        }
        else
        {
            // Notify user.
            Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("the switch is stuck", 3.0f, _stuckSound);
        }
    }

    /// <summary>
    /// Toggles the target (the code to toggle is in the SwitchTarget script.
    /// </summary>
    protected virtual void Triggered()
    {
        // Every target is toggled, not set to a state. Gates that start in different states stay
        // opposite to each other after each press.
        foreach (SwitchTarget target in _targets)
        {
            target.Toggle();
        }
    }

    /// <summary>
    /// Utility method to pause code
    /// </summary>
    /// <param name="seconds">Seconds to pause</param>
    /// <returns></returns>
    protected virtual IEnumerator Wait(float seconds)
    {
        // Each delayed press runs its own coroutine. If the delay is longer than the switch
        // animation, several presses can be pending at once, and each reaches the gates in turn.
        yield return new WaitForSeconds(seconds);

        Triggered();
    }
    #endregion
}
