/*
 * Each call to Light turns the player toward the centre of the parent's collider. Once the player
 * faces it, Light plays the LightingTorch animation, marks the torch lit after one second of the
 * clip and returns the character to Idle when the clip ends. StopLighting resets the character
 * state and the started flag, so an unlit torch can be tried again; a lit torch ignores further
 * calls.
 */
using UnityEngine;

public class LightTorch : MonoBehaviour 
{
    private bool _lit;
    private GameObject _player;
    private bool _startedLighting;
    private Animation _characterAnimation;

	// Use this for initialization
	void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void StopLighting()
    {
		DiggyController.State = CharacterState.Idle;
		_startedLighting = false;
    }

    public void Light()
    {
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }    

        if ((!_lit || _startedLighting) && _player != null)
        {
            // The target point is the collider centre at the player's own height, so the turn
            // stays horizontal.
            Vector3 directionToTurchPole = new Vector3(transform.parent.collider.bounds.center.x,
                                                   _player.transform.position.y,
                                                   transform.parent.collider.bounds.center.z);
            float angleToTurchPole = Vector3.Angle(_player.transform.forward, 
                                                   directionToTurchPole - _player.transform.position);
            if (angleToTurchPole > 0.5f || angleToTurchPole < -0.5)
            {
                // Turns at most 300° per second; at 60 fps that is 5° a frame, so a 90° turn takes
                // about 18 frames.
                _player.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_player.transform.forward,
                                                                                           directionToTurchPole - _player.transform.position,
                                                                                           300 * Mathf.Deg2Rad * Time.deltaTime,
                                                                                           1));
                _player.GetComponent<DiggyController>().UpdateMoveDirection();
            }
            else
            {
                if (!_startedLighting)
                {
                    StartLighting();
                    _startedLighting = true;
                }
                // The torch counts as lit once the clip passes 1 s; because the clip plays once,
                // StopLighting then runs when it ends.
                if (!_lit && _characterAnimation.isPlaying && _characterAnimation["LightingTorch"].time > 1)
                {
                    Debug.Log("lit");
                    _lit = true;
                }
                if (_lit && !_characterAnimation.isPlaying)
                {
                    StopLighting();
                }
            }
        }
    }

    private void StartLighting()
    {
        if (_player != null)
        {
            _characterAnimation = _player.GetComponent<Animation>();
            DiggyController.State = CharacterState.LightingTorch;
            _characterAnimation["LightingTorch"].wrapMode = WrapMode.Once;
            _characterAnimation.CrossFade("LightingTorch", 0.5f);
        }
    }
}
