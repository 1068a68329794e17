/*
 * Opens and closes gates with animation clips and sounds and tracks whether they are open. With
 * animate true, a call is ignored while any clip plays. With false, it always runs, silences the
 * audio and jumps the clip to its last frame. Update commits _isOpen only once the animation
 * stops, so IsOpen keeps its old value while the gates move. TryLockedGates only shows a locked
 * notice, worded for whether the level is "Bonus".
 */
using UnityEngine;

public class MainGates : MonoBehaviour
{
    [SerializeField] private AudioClip _openingSound;
    [SerializeField] private AudioClip _closingSound;
    [SerializeField] private AudioClip _lockedSound;
    [SerializeField] private AnimationClip _openingAnimation;
    [SerializeField] private AnimationClip _closingAnimation;

    private bool _isOpening;
    private bool _isClosing;
    private AudioSource _audioSource;
    private Animation _animation;
    /// <summary>
    /// Gates count as open until a close has finished.
    /// </summary>
    private bool _isOpen = true;    

    public bool IsOpen { get { return _isOpen; } }
    
    // Use this for initialization
    void Start()
    {
        _audioSource = transform.GetComponent<AudioSource>();
        _animation = transform.GetComponent<Animation>();
    }

    public void TryLockedGates()
    {
        if (Application.loadedLevelName == "Bonus")
        {
            Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("Collect the required treasure", "to escape!", 3.0f, _lockedSound);
        }
        else
        {
			Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("Collect all the required treasure", "to unlock the gates.", 3.0f, _lockedSound);
        }
    }

    public void OpenGates(bool animate)
    {
        if (!_animation.isPlaying || !animate)
        {
            if (animate)
            {
                _audioSource.clip = _openingSound;
                _audioSource.Play();
            }
            else
            {
                _audioSource.Stop();
            }

            _animation.Play(_openingAnimation.name);

            if (!animate)
            {
                // Setting time to the clip length shows its final pose at once instead of playing
                // it through.
                _animation[_openingAnimation.name].time = _animation[_openingAnimation.name].length;
            }

            _isOpening = true;
        }
    }

    public void CloseGates(bool animate)
    {
        if (!_animation.isPlaying || !animate)
        {
            if (animate)
            {
                _audioSource.clip = _closingSound;
                _audioSource.Play();
            }
            else
            {
                _audioSource.Stop();
            }

            _animation.Play(_closingAnimation.name);

            if (!animate)
            {
                _animation[_closingAnimation.name].time = _animation[_closingAnimation.name].length;
            }

            // Clearing _isOpening lets a close override an unfinished open. OpenGates does not
            // clear _isClosing, but Update takes _isOpening as the result, so open wins when both
            // flags are set.
            _isOpening = false;
            _isClosing = true;
        }
    }

    void Update()
    {
        if (!_animation.isPlaying)
        {
            if (_isOpening || _isClosing)
            {
                _isOpen = _isOpening;
                _isOpening = false;
                _isClosing = false;
            }
        }
    }
}
