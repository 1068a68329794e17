/*
 * A locked gate that opens once its linked key collectable is collected. Open plays the unlock
 * sound and, 0.8 s later, UnlockGate shows a notice, plays the opening clip, consumes the key and
 * may start music. Update then waits for the animation to stop before rebuilding the A* graph over
 * the collider, so the gap becomes walkable only after the gate has moved.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Animation))]
public class KeyTarget : MonoBehaviour
{
    [SerializeField] private AnimationClip _openAnimation;
	[SerializeField] private Collectable _key;
    [SerializeField] private AudioClip _lockedSound;
    [SerializeField] private TriggerMusic _triggerMusic;

    private bool _open;
    private Animation _animation;
    private bool _updatePathfinding;
    private AudioSource _audioSource;
    
    private MusicController _musicController;
	
	// Use this for initialization
	void Start ()
    {
        _animation = transform.GetComponent<Animation>();
        _audioSource = transform.GetComponent<AudioSource>();
        _musicController = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicController>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (_updatePathfinding && !animation.isPlaying)
        {
            _updatePathfinding = false;
            AstarPath.active.UpdateGraphs(collider.bounds);
        }	
	}
    
    public void Open()
    {
        if (!_open)
        {
            if (_key.Collected)
            {
                _audioSource.Play();
                StartCoroutine(UnlockGate(0.8f));

                // Set at once, so further Open calls during the 0.8 s delay neither replay the
                // sound nor start a second coroutine.
                _open = true;
            }
            else
            {
				Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("gate is locked", 3.0f, _lockedSound);
            }
        }
    }

    IEnumerator UnlockGate(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("Gate unlocked");
                
        _animation.Play(_openAnimation.name);
        _updatePathfinding = true;
		// The key is spent here, so any other target checking the same key sees it uncollected
		// again.
		_key.Collected = false;
        
        if (_triggerMusic != TriggerMusic.No)
        {
            // Always passes true and any other non-No value passes false; resetting to No makes
            // this fire only once.
            _musicController.PlayMusic(_triggerMusic == TriggerMusic.Always);
            _triggerMusic = TriggerMusic.No;
        }
    }
}
