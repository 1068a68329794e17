/*
 * Moves a CharacterController-driven character each frame according to a shared static state.
 * Digging and torch states hold it still, and the preparing-to-dig state loops the walk clip and
 * footsteps. Autopilot only animates from whatever velocity the controller already has, while
 * player control turns camera-relative axis input into a smoothed direction and speed plus
 * gravity. Update takes exactly one branch per frame. In the player branch,
 * UpdateSmoothedMovementDirection must run before ApplyGravity and Move, because it sets
 * _moveDirection, _moveSpeed and the state. Grounding uses the collision flags from the previous
 * Move.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

[RequireComponent(typeof(CharacterController))]
public class DiggyController : MonoBehaviour {
	
	// The speed when walking
	[SerializeField] private float _walkSpeed = 2.0f;
	public bool IsWalking { get { return _isWalking; } }
	public float WalkSpeed { get { return _walkSpeed; } }
	
	[SerializeField] private float _runSpeed = 6.0f;
	
	[SerializeField] private float _rotateSpeed = 500.0f;
	
	[SerializeField] private AnimationClip _idleAnimation;
	[SerializeField] private AnimationClip _walkAnimation;
	[SerializeField] private AnimationClip _runAnimation;
	[SerializeField] private AnimationClip _crouchIdleAnimation;
	[SerializeField] private AnimationClip _crouchWalkAnimation;
	
	/// <summary>
	/// Seconds since _isMoving last changed, accumulated and reset in
	/// UpdateSmoothedMovementDirection and exposed read-only.
	/// </summary>
	[SerializeField] private float _lockCameraTimer = 0.0f;
	public float LockCameraTimer { get { return _lockCameraTimer; } }
	
	private Animation _animation;
	

	const float GRAVITY = 60.0F;
	private Vector3 _moveDirection = Vector3.zero;
	private CharacterController _characterController;
	/// <summary>
	/// Static, so every instance and outside scripts share one state; Awake resets it to Idle, and
	/// setting a digging or torch state from outside freezes movement in Update.
	/// </summary>
	static CharacterState _characterState;
	public static CharacterState State {
			get { return _characterState; }
			set { _characterState = value; }
		}
	private bool _autoPilot = false;
	public bool AutoPilot { 
			get { return _autoPilot; }
			set { _autoPilot = value; }
		}
	/// <summary>
	/// Upper clamp on run clip playback speed under autopilot, e.g. at 3 units/s with the default
	/// 0.5 the clip plays at 0.5.
	/// </summary>
	private float _autoPilotAnimationSpeed = 0.5f;
	public float AutoPilotAnimationSpeed { set { _autoPilotAnimationSpeed = value; } }
	
	private AudioSource _audioSource;
	private bool _isControllable = true;
	public bool IsControllable {
			get { return _isControllable; }
			set { _isControllable = value; }
		}
	
	public bool IsMoving { get { return _isMoving; } }
		
	private bool _isMoving = false;
	private float _verticalSpeed;
	private float _moveSpeed;
	private CollisionFlags _collisionFlags; 
	private bool _isCrouching = false;
	public bool IsCrouching { get { return _isCrouching; } }
	
	private bool _isWalking = false;
	
	void Start() {
		if (_animation)
			_animation.Play(_idleAnimation.name);
	}
	/// <summary>
	/// Seeds _moveDirection with the current facing so LookRotation has a valid vector before any
	/// input; any missing clip clears _animation, which Start and Update check before animating.
	/// </summary>
	void Awake () {
		_moveDirection = transform.TransformDirection(Vector3.forward);		
		
		_animation = GetComponent<Animation>();
		_audioSource = GetComponent<AudioSource>();
		
		_characterController = GetComponent<CharacterController>();	
		_characterState = CharacterState.Idle;
		
		if (!_animation)
			Debug.Log("The character you would like to control doesn't have animations.");
	
        if (!_idleAnimation) {
            _animation = null;
            Debug.Log("No idle animation found. Turning off animations.");
        }
        if (!_walkAnimation) {
            _animation = null; 
            Debug.Log("No walk animation found. Turning off animations.");
        }
        if (!_runAnimation) {
            _animation = null; 
            Debug.Log("No run animation found. Turning off animations.");
        }
        if (!_crouchIdleAnimation) {
            _animation = null; 
            Debug.Log("No crouch idle animation found. Turning off animations.");
        }
        if (!_crouchWalkAnimation) {
            _animation = null; 
            Debug.Log("No crouch walk animation found. Turning off animations.");
        }
	}
	[SerializeField] private ParticleSystem _leafParticles;
	[SerializeField] private ParticleSystem _dirtParticles;
	[SerializeField] private ParticleSystem _splashParticles;
	public ParticleSystem LeafParticles {get { return _leafParticles; }}
	public ParticleSystem DirtParticles {get { return _dirtParticles; }}
	public ParticleSystem SplashParticles {get { return _splashParticles; }}
		
	void Update() {
		//====================================
		//	Stand still when digging
		//====================================
		if (_characterState == CharacterState.Digging ||
			_characterState == CharacterState.StartingDigging ||
			_characterState == CharacterState.StoppingDigging ||
			_characterState == CharacterState.LightingTorch){
			
			// Speed is zeroed so leaving this state does not resume with leftover motion;
			// SimpleMove with zero still applies the controller's own gravity.
			_audioSource.Stop();			
			if (_moveSpeed > 0)
				_moveSpeed = 0;
			
			_characterController.SimpleMove(Vector3.zero);
		}
		else if (_characterState == CharacterState.PreparingToDig) {
			if (_animation && !_animation.IsPlaying(_walkAnimation.name))
				_animation.CrossFade (_walkAnimation.name);
			if (!_audioSource.isPlaying)
				_audioSource.Play();
			
		}
		//	If autopiloting
		else if (_autoPilot) {
			// Autopilot motion is driven elsewhere; this branch only reads the controller's
			// velocity, and a squared speed under 0.1 (about 0.32 units/s) counts as stopped.
			if (_characterController.velocity.sqrMagnitude < 0.1) {
					_isMoving = false;
					if (_animation)
						_animation.CrossFade (_idleAnimation.name , 0.2f);
				if (_audioSource != null && _audioSource.isPlaying)
					_audioSource.Stop();
			}
			else {
				_isMoving = true;
				// A squared speed under 100 means under 10 units/s.
				_isWalking = _characterController.velocity.sqrMagnitude < 100;
				if (_animation) {
					_animation[_runAnimation.name].speed = Mathf.Clamp(_characterController.velocity.magnitude, 0.0f, _autoPilotAnimationSpeed);
					_animation.CrossFade (_runAnimation.name);
				}
				
				if (_audioSource != null && !_audioSource.isPlaying) {
					_audioSource.pitch = Random.Range(0.9f, 1.1f);
					_audioSource.Play();
				}
			}
			// Keeps _moveDirection matched to the facing autopilot leaves, so player smoothing
			// later starts from there.
			UpdateMoveDirection();
		} else if (LevelController.Started && _isControllable && !LevelController.IsMenuDisplayed) {
			
			// Reached only once the level has started, control is enabled and no menu is open.
			UpdateSmoothedMovementDirection();
			
			// Apply gravity
			ApplyGravity ();
			
			// Calculate actual motion
			Vector3 movement = _moveDirection * _moveSpeed + new Vector3 (0, _verticalSpeed, 0);
			// Frame-time scaling keeps speeds in units per second, with vertical speed included so
			// the fall accumulates.
			movement *= Time.deltaTime;
			
			// Move the controller
			_collisionFlags = _characterController.Move(movement);
			
			//Play proper animations
			if (_animation)
			{
				if (_characterController.velocity.sqrMagnitude < 0.1) {
					if (_isCrouching)
						_animation.CrossFade(_crouchIdleAnimation.name, 0.2f);
					else
						_animation.CrossFade(_idleAnimation.name);
				} else {
					if (_isCrouching)
					{
						// Playback speed follows measured speed but is capped at 0.5 when
						// crouching and 0.85 when running, so at 2 units/s the crouch clip plays
						// at 0.5.
						_animation[_crouchWalkAnimation.name].speed = Mathf.Clamp(_characterController.velocity.magnitude, 0.0f, 0.5f);
						_animation.CrossFade(_crouchWalkAnimation.name);
						_isWalking = true;
					}
					else
					{
						_animation[_runAnimation.name].speed = Mathf.Clamp(_characterController.velocity.magnitude, 0.0f, 0.85f);
						_animation.CrossFade (_runAnimation.name);
						_isWalking = false;
					}	
				}
			}
			transform.rotation = Quaternion.LookRotation (_moveDirection);
		}		
	
		else {
			if (_animation)
				_animation.CrossFade(_idleAnimation.name);
			//If moving but changing controllable, stop
			if (_moveSpeed > 0)
				_moveSpeed = 0;
			_audioSource.Stop();

		}
	}
	
	/// <summary>
	/// FaceRight and FaceForward call this after LookAt so the next player-branch LookRotation does
	/// not turn the character back to an older direction.
	/// </summary>
	public void  UpdateMoveDirection() { 
		_moveDirection = transform.TransformDirection(Vector3.forward); 
		transform.rotation = Quaternion.LookRotation (_moveDirection);
	}
	
	public void FaceRight() { 
		transform.LookAt(transform.position + new Vector3(0, 0, -10)); 
		UpdateMoveDirection();
	}
	
	public void FaceForward() { 
		transform.LookAt(transform.position + new Vector3(10, 0, 0));
		UpdateMoveDirection();
	}
		
	/// <summary>
	/// Reads the main camera each frame; with no camera nothing here runs, so speed, direction and
	/// state keep their previous values.
	/// </summary>
	void UpdateSmoothedMovementDirection () {
		Transform cameraTransform = null;
		if (Camera.mainCamera != null) { 
			cameraTransform = Camera.mainCamera.transform; 
		}
	
		if (cameraTransform != null) {
			// Forward vector relative to the camera along the x-z plane	
			Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
			forward.y = 0;
			forward = forward.normalized;
			
			// Right vector relative to the camera
			// Always orthogonal to the forward vector
			Vector3 right = new Vector3(forward.z, 0, -forward.x);
				
			float v = Input.GetAxisRaw("Vertical");
			float h = Input.GetAxisRaw("Horizontal");
			
			// A 0.2 dead zone on both axes.
			bool inputMovement = v > 0.2f || v < -0.2f || h > 0.2f || h < -0.2f;						
			
			float characterSpeed = new Vector3(_characterController.velocity.x, 0, _characterController.velocity.z).magnitude;
			
			bool wasMoving = _isMoving;
			// Needs both input and real horizontal speed over 0.3. From rest, the target speed
			// stays at the raw input magnitude (at most 1) until speed passes 0.3, after which it
			// jumps to walk or run speed.
			_isMoving = characterSpeed > 0.3f && inputMovement;
			_isCrouching = Input.GetButton("Crouch");
			
			// Target direction relative to the camera
			Vector3 targetDirection = Mathf.RoundToInt(h) * right + Mathf.RoundToInt(v) * forward;
			_lockCameraTimer += Time.deltaTime;
			
			if (_isMoving != wasMoving) {
				_lockCameraTimer = 0;
				
			}									
			
			// We store speed and direction seperately,
			// so that when the character stands still we still have a valid forward direction
			// moveDirection is always normalized, and we only update it if there is user input.
			if (targetDirection != Vector3.zero) {
				// Below half walk speed (1 with the default 2) the turn rate triples from 500 to
				// 1500 degrees per second; renormalizing keeps the stored direction unit length.
				if (_moveSpeed < _walkSpeed * 0.5f)
				{
					// Turn faster while moving slowly
					_moveDirection = Vector3.RotateTowards(_moveDirection, targetDirection, _rotateSpeed * 3 * Mathf.Deg2Rad * Time.deltaTime, 1000);
					_moveDirection = _moveDirection.normalized;
				}
				else
				{
					_moveDirection = Vector3.RotateTowards(_moveDirection, targetDirection, _rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
					_moveDirection = _moveDirection.normalized;
				}
			}					
			
			float tMagnitude = targetDirection.magnitude;
			tMagnitude = Mathf.Min(tMagnitude, 1.0f);
			// Crouching targets _walkSpeed and otherwise _runSpeed. The lerp that follows covers
			// 10 times deltaTime of the gap each frame, about 17% at 60 fps.
			if (_isMoving) {
				if (_isCrouching)
				{
					tMagnitude *=  _walkSpeed;
					_characterState = CharacterState.Walking;
				}
				else
				{
					tMagnitude *= _runSpeed;
					_characterState = CharacterState.Running;
				}
			}
			else {
				_characterState = CharacterState.Idle;
				
			}

			
			//Smoothly change the speed
			_moveSpeed = Mathf.Lerp(_moveSpeed, tMagnitude, 10 * Time.deltaTime); 
			
			if (_audioSource)
			{
				// Footsteps start above 1 unit/s with a randomized pitch and stop below it; at
				// exactly 1 neither branch runs.
				if (characterSpeed > 1 && !_audioSource.isPlaying)
				{
					_audioSource.pitch = Random.Range(0.85f, 1.15f);
					_audioSource.Play();			
				}
				else if (characterSpeed < 1 && _audioSource.isPlaying)
					_audioSource.Stop();
			}
				
			
		}
	}
	
	/// <summary>
	/// Grounding comes from the previous frame's Move, so the first airborne frame starts
	/// accumulating a fall of 60 units/s squared.
	/// </summary>
	private void ApplyGravity () {
		if (_isControllable)	// don't move player at all if not controllable.
		{
			// when using character controller, we simply set vertical speed to zero in grounded state,
			// so that we stay at the ground without sliding off
			if (IsGrounded()) {
				_verticalSpeed = 0;			
			}else	
				_verticalSpeed -= GRAVITY * Time.deltaTime;
		}
	}
	
	private bool IsGrounded () {
		return (_collisionFlags & CollisionFlags.CollidedBelow) != 0;
	}
}
