/*
 * Runs the player's grave-digging sequence as a state machine over the shared
 * DiggyController.State, with each call to Dig advancing it by one frame-sized step for the given
 * grave. Dig moves from PreparingToDig, which backs the player out of the grave and turns them to
 * face the tombstone, through StartingDigging and Digging to StoppingDigging. StartDigging spawns
 * a ghost or triggers desecration as the dig begins, and FinishDigging hands out the grave's
 * contents. StopDigging unwinds the sequence from any stage and reattaches the lantern, and Update
 * zooms the camera back out whenever the player is not digging.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DigGrave : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem _diggingParticles;
	[SerializeField]
	private AudioClip _diggingSound;
	[SerializeField]
	private AudioClip _treasureFoundSound;
	[SerializeField]
	private AudioClip _lostKeyFoundSound;
	[SerializeField]
	private AudioClip _brainDamagedSound;
	[SerializeField]
	private Transform _lantern;
	[SerializeField]
	private float _zoomInStep = 4f;
	[SerializeField]
	private float _zoomOutStep = 10f;

	private Vector3 _lanternPosition;
	private Quaternion _lanternRotation;
	/// <summary>
	/// Grey level the ground reaches when a grave is fully dug; the colour adds the remaining depth
	/// divided by 255 on top of it.
	/// </summary>
	private const float _groundEndColour = 0.196f;

	private Animation _characterAnimation;
	private CharacterController _characterController;
	private DiggyController _thirdPersonController;
	private EnemyController _enemyController;
	private LevelController _levelController;
	private AudioSource _audioSource;
	/// <summary>
	/// Time of the last depth increment; after the first one, increments come at most once per
	/// second.
	/// </summary>
	private float _lastDig;

	private Material _groundMaterial;
	private Animation _groundAnimation;
	private DiggyCamera _camera;
	private Transform _hand;
	private DiggingMeter _diggingMeter;
	/// <summary>
	/// Layer mask for PlayerFacingObject's linecast.
	/// </summary>
	private int _ignoreMask;
	private Conductor _conductor;

	public Transform Lantern
	{
		get
		{
			return _lantern;
		}
	}
	void Start () 
	{
		_characterAnimation = GetComponent<Animation>();
		_characterController = GetComponent<CharacterController>();
		_thirdPersonController = GetComponent<DiggyController>();
		_enemyController = GameObject.FindGameObjectWithTag("EnemyController")
			.GetComponent<EnemyController>();
		_audioSource = GameObject.FindGameObjectWithTag("MainCamera")
			.GetComponent<AudioSource>();
		_levelController = GameObject.FindGameObjectWithTag("Level")
			.GetComponent<LevelController>();
		_camera = GetComponent<DiggyCamera>();
		// The lantern's original parent is kept so StopDigging can put the lantern back in the
		// hand after it was dropped.
		_hand = _lantern.parent;
		_diggingMeter = GetComponent<DiggingMeter>();

		int grave = 1 << 12;
		int trees = 1 << 13;
		int tombstone = 1 << 15;
		int ignoreRaycast = 1 << 2;
		int outsideCamera = (1 << 21);
		
		_ignoreMask = grave | trees | tombstone | outsideCamera | ignoreRaycast;
		
		// Inverting the mask makes the linecast hit every layer except 2, 12, 13, 15 and 21.
		_ignoreMask = ~_ignoreMask;
	}
	public void Dig(Transform grave) 
	{
		GraveProperties properties = grave.GetComponent<GraveProperties>();
		
		// Refreshed on every call, so StopDigging and FinishDigging notify the Conductor of the
		// grave passed most recently, or nobody.
		if(properties.Type == GraveType.Conductor)
			_conductor = grave.GetComponent<Conductor>();
		else
			_conductor = null;
			
		switch(DiggyController.State)
		{
		case CharacterState.StartingDigging:
			ZoomIn();
			// The Digging loop starts only once the Starting_Digging clip has stopped playing, and
			// StartDigging runs at that switch, once per dig.
			if(!_characterAnimation.isPlaying)
			{
				DiggyController.State = CharacterState.Digging;
				_characterAnimation["Digging"].wrapMode = WrapMode.Loop;
				_characterAnimation.CrossFade("Digging");	
				
				StartDigging (properties);
			}
			else 
			{
				// Once the start clip passes 0.3644664 seconds the lantern is unparented and stays
				// where it is; StopDigging reattaches it.
				if(_lantern.parent != null && _characterAnimation["Starting_Digging"].time 
				   >= 0.3644664f)
				{
					_lantern.parent = null;
				}
			}
			break;
		case CharacterState.Digging:
			if(_conductor != null)
				_conductor.Digging();
			ZoomIn();
			// The ground animation speed is PercentPerDig divided by Depth; for example, Depth 100
			// and PercentPerDig 10 gives a speed of 0.1.
			_groundAnimation.animation[_groundAnimation.clip.name].speed = 
				1f / (properties.Depth / (float)properties.PercentPerDig);
			
			_diggingMeter.Progress = properties.Depth - properties.PercentDug;
			// While PercentDug is below 1 each call flips the cover's visibility, enables the hole
			// collider, rebuilds the pathfinding graph over the grave and adds one increment at
			// once, without the one-second wait.
			if(properties.PercentDug < 1)
			{
				Transform cover = grave.FindChild("Cover");
				if(cover != null)
				{
					cover.GetComponent<MeshRenderer>().enabled = 
						!cover.GetComponent<MeshRenderer>().enabled;
				}
				Transform hole = grave.FindChild("Hole");
				if(hole != null && hole.collider != null)
				{
					hole.collider.enabled = true; 
				}
				
				AstarPath.active.UpdateGraphs(grave.collider.bounds);
				
				properties.PercentDug += properties.PercentPerDig;
				_lastDig = Time.time;
				_audioSource.PlayOneShot(_diggingSound, 1f);
				
				if(properties.IsSecretSpot)
					grave.GetComponent<SecretTreasure>().DrawCross = false;
				if(properties.TriggerRain)
					_levelController.StartRain();
			}
			else if(properties.PercentDug > (properties.Depth - 1))
			{
				properties.HasBeenDug = true;
				
				DiggyController.State = CharacterState.StoppingDigging;
				_characterAnimation["Stopping_Digging"].wrapMode = WrapMode.Once;				
				_characterAnimation["Stopping_Digging"].speed = 1.5f;
				_characterAnimation.Play("Stopping_Digging");
				
				FinishDigging(grave);
			}
			else if(Time.time - _lastDig >= 1f)
			{
				// Further increments wait at least one second after the last, and the sound is
				// skipped for the increment that reaches full depth.
				properties.PercentDug += properties.PercentPerDig;
				
				_lastDig = Time.time;
				
				if(properties.PercentDug < properties.Depth)
					_audioSource.PlayOneShot(_diggingSound, 1f);
			}
			float time = _characterAnimation["Digging"].time;
			// Particles start when the looping Digging clip time falls between 0.3 and 0.4 in any
			// of its first seven seconds, provided they are not already playing.
			if(!_diggingParticles.isPlaying && (
				time > 0.3 && time < 0.4 ||
				time > 1.3 && time < 1.4 ||
				time > 2.3 && time < 2.4 ||
				time > 3.3 && time < 3.4 ||
				time > 4.3 && time < 4.4 ||
				time > 5.3 && time < 5.4 ||
				time > 6.3 && time < 6.4))
			{
				_diggingParticles.Play();		
			}
			// The ground darkens as digging proceeds; a grave of depth 100 with PercentDug 50 gives
			// an endColour of (100 - 50) / 255 + 0.196, about 0.392.
			float endColour = ((properties.Depth - 
			                    properties.PercentDug) / 255f) + _groundEndColour;
			_groundMaterial.color = new Color(endColour, endColour, endColour);
			break;
		default:
			// A grave that has not been dug is approached in three stages: back out of its bounds,
			// turn to face it, then start digging.
			if(!properties.HasBeenDug)
			{	
				Transform tombstone = grave.FindChild("Tombstone");
				if(tombstone == null) tombstone = grave;

				// The target is the tombstone's centre at the player's own height, so the turn
				// stays level; without a Tombstone child the grave itself is used.
				Vector3 position = new Vector3(tombstone.collider.bounds.center.x, 
				                               transform.position.y, 
				                               tombstone.collider.bounds.center.z);
				if(grave.collider.bounds.Contains(transform.position))
				{
					if(DiggyController.State != CharacterState.PreparingToDig)
					{
						DiggyController.State = CharacterState.PreparingToDig;
					}
						
					transform.rotation = Quaternion.
						LookRotation(Vector3.RotateTowards(transform.forward, 
						                                   position - transform.position, 
						                                   300f * Mathf.Deg2Rad * Time.deltaTime, 1f));
					
					// Inside the grave's bounds the player walks backwards at twice walk speed; if
					// that move collides, the player turns toward the target once more in the same
					// frame.
					CollisionFlags flags = _characterController.Move(-transform.forward * 
					                                                Time.deltaTime * 
					                                                _thirdPersonController.
					                                                WalkSpeed * 2);
					if(flags != CollisionFlags.None)
					{
						transform.rotation = Quaternion.
							LookRotation(Vector3.RotateTowards(transform.forward, 
							                                   position - transform.position, 
							                                   300f * Mathf.Deg2Rad * Time.deltaTime, 1f));
					}
					
					_thirdPersonController.UpdateMoveDirection();
					
					ZoomIn();
				}
				else if(Vector3.Angle(transform.forward, position - transform.position) > 0.5f ||
				        Vector3.Angle(transform.forward, position - transform.position) < -0.5f)
				{
					if(DiggyController.State != CharacterState.PreparingToDig)
					{
						DiggyController.State = CharacterState.PreparingToDig;
					}
					
					// Turning is capped at 300 degrees per second, and digging starts only once
					// the facing is within 0.5 degrees of the target.
					transform.rotation = Quaternion.
						LookRotation(Vector3.RotateTowards(transform.forward, 
						                                   position - transform.position, 
						                                   300f * Mathf.Deg2Rad * Time.deltaTime, 1f));
					
					_thirdPersonController.UpdateMoveDirection();
				}
				else
				{
					if(_lantern.parent != null)
					{
						// The lantern's pose in the hand is saved only while it is still held, so
						// it can be restored when it is reattached.
						_lanternPosition = _lantern.localPosition;
						_lanternRotation = _lantern.localRotation;
					}
					
					DiggyController.State = CharacterState.StartingDigging;
					_characterAnimation["Starting_Digging"].wrapMode = WrapMode.Once;					
					_characterAnimation.CrossFade("Starting_Digging", 0.5f);

					Transform ground = grave.FindChild("Ground");
					_groundMaterial = ground.renderer.material;
					_groundAnimation = ground.GetComponent<Animation>();
					// The ground clip is played at speed 0, so it stays frozen until the Digging
					// state sets its speed.
					_groundAnimation[_groundAnimation.clip.name].speed = 0;
					_groundAnimation.Play();
					
					_diggingMeter.Depth = properties.Depth;
					// The meter's progress is the depth still left to dig; it starts at Depth when
					// nothing has been dug yet.
					_diggingMeter.Progress = _diggingMeter.Depth - properties.PercentDug;
					_diggingMeter.Show = true;
				}
			}
			else if(DiggyController.State == CharacterState.StoppingDigging)
			{
				// Once a finished grave reaches StoppingDigging, later calls carry the stop
				// through to Idle.
				StopDigging();
			}
			break;
		}
	}
	private bool PlayerFacingObject(Transform obj)
	{
		RaycastHit hit;
		// Returns true only when the first collider within 10 units straight ahead, on the masked
		// layers, belongs to obj itself; the debug line is blue for a hit and red otherwise.
		if(Physics.Linecast(transform.position, 
		                    transform.position + transform.forward * 10f, out hit, _ignoreMask))
		{
			if(hit.collider.transform == obj)	
			{
				Debug.DrawLine(transform.position, 
				               transform.position + transform.forward * 10f, Color.blue);
				return true;
			}
		}
		
		Debug.DrawLine(transform.position, transform.position + transform.forward * 10f, Color.red);
		return false;
	}
	public void StopDigging()
	{
		if(_diggingMeter.Show)
			_diggingMeter.Show = false;
		
		if(DiggyController.State == CharacterState.StartingDigging ||
		   DiggyController.State == CharacterState.Digging)
		{
			// Interrupting the start begins the stop clip at its length minus the start clip's
			// time; for example, a 2 second stop clip with the start at 0.5 seconds begins at 1.5,
			// so the motion reverses from about the same pose.
			if(DiggyController.State == CharacterState.StartingDigging)
			{
				_characterAnimation["Stopping_Digging"].time = 
					_characterAnimation["Stopping_Digging"].length - 
						_characterAnimation["Starting_Digging"].time;
			}
			DiggyController.State = CharacterState.StoppingDigging;
			_characterAnimation["Stopping_Digging"].speed = 1.5f;
			_characterAnimation["Stopping_Digging"].wrapMode = WrapMode.Once;
			_characterAnimation.Play("Stopping_Digging");
		}
		else if(DiggyController.State == CharacterState.StoppingDigging)
		{
			// While stopping, the ground animation is frozen and the state becomes Idle only after
			// the character animation has finished.
			_groundAnimation[_groundAnimation.clip.name].speed = 0;
			if(!_characterAnimation.isPlaying)
			{
				DiggyController.State = CharacterState.Idle;
			}
		}
		else if(DiggyController.State == CharacterState.PreparingToDig)
		{
			DiggyController.State = CharacterState.Idle;
		}
		
		// The lantern returns to the hand with its saved local pose once the stop clip passes
		// 1.109967 seconds.
		if(DiggyController.State == CharacterState.StoppingDigging 
		   && _lantern.parent == null && _characterAnimation["Stopping_Digging"].time >= 
			1.109967f)
		{
			_lantern.parent = _hand;
			_lantern.localRotation = _lanternRotation;
			_lantern.localPosition = _lanternPosition;
		}
		if(_conductor != null)
			_conductor.StopDigging();
	}
	private void Update()
	{
		// The camera zooms out every frame that no dig is starting or running; ZoomIn is called
		// from Dig instead.
		if(DiggyController.State != CharacterState.StartingDigging &&
		   DiggyController.State != CharacterState.Digging)
		{
			ZoomOut();
		}
	}
	private void ZoomIn()
	{
		if(!_levelController.InZoomZone)
		{
			// Distance and height shrink by _zoomInStep times deltaTime while above 12, so they
			// settle just under 12; at a step of 4 and 0.02 seconds a value of 12.02 becomes 11.94
			// and stops there.
			if(_camera.Distance > 12)
			{
				if((_camera.Distance - _zoomInStep * Time.deltaTime) < 10)
				{
					_camera.Distance = 12;	
				}
				else
				{
					_camera.Distance -= _zoomInStep * Time.deltaTime;
				}
			}
			if(_camera.Height > 12)
			{
				if((_camera.Height - _zoomInStep * Time.deltaTime) < 10)
				{
					_camera.Height = 12;	
				}
				else
				{
					_camera.Height -= _zoomInStep * Time.deltaTime;
				}
			}
		}
	}
	private void ZoomOut()
	{
		if(!_levelController.InZoomZone)
		{
			if(_camera.Distance < 30)
			{
				// The zoom-out step is clamped to exactly 30; 29.9 plus 10 times 0.02 would be
				// 30.1, so the value is set to 30.
				if((_camera.Distance + _zoomOutStep * Time.deltaTime) > 30)
				{
					_camera.Distance = 30;	
				}
				else
				{
					_camera.Distance += _zoomOutStep * Time.deltaTime;
				}
			}
			
			if(_camera.Height < 30)
			{
				if((_camera.Height + _zoomOutStep * Time.deltaTime) > 30)
				{
					_camera.Height = 30;	
				}
				else
				{
					_camera.Height += _zoomOutStep * Time.deltaTime;
				}
			}
		}
	}
	private void StartDigging(GraveProperties graveProperties)
	{
		// A grave's ghost spawns at most once, and only on difficulties with enemy spawning
		// enabled, which is Hard among the three defined levels.
		if(graveProperties.GhostToSpawn != null && GameController.Difficulty.EnemySpawning
		   && !graveProperties.SpawnedGhost)
		{
			_enemyController.SpawnGhost(graveProperties.GhostToSpawn, transform);
			graveProperties.SpawnedGhost = true;
		}
		// The desecration call is made only while the enemies are not already awake.
		if(!_enemyController.EnemiesAwake)
		{
			_levelController.Desecration();
		}
	}
	private void FinishDigging(Transform grave)
	{
		bool keyFound = false;
		bool secretTreasureFound = false;
		List<Collectable> collectables = grave.GetComponent<GraveProperties>().Contents;
		foreach(Collectable collectable in collectables)
		{
			collectable.GetComponent<Collectable>().Collected = true;
			
			if(collectable.Type == Collectable.CollectableType.MapPiece)
			{
				_levelController.MapPieceFound();	
			}
			// Keys, map pieces, treasure and any collectable marked Needed all count as key finds
			// for choosing the sound.
			if(collectable.Type == Collectable.CollectableType.Key ||
			   collectable.Type == Collectable.CollectableType.MapPiece ||
			   collectable.Type == Collectable.CollectableType.Treasure ||
			   collectable.Needed)
			{
				keyFound = true;
			}
			if(collectable.Type == Collectable.CollectableType.SecretTreasure)
			{
				secretTreasureFound = true;	
			}
		}
		GraveProperties props = grave.GetComponent<GraveProperties>();

		// The collected flags are all set before this check, so it sees the contents of this grave
		// as collected.
		_levelController.CheckIfAllRequiredTreasureIsCollected();
		
		// Conductor graves show no found-treasure display and are not reported as dug, and secret
		// treasure graves are shown but not reported.
		if(props.Type != GraveType.Conductor)
		{
			Camera.mainCamera.GetComponent<ShowFoundTreasure>().ShowCollectables(collectables);
			
			if(props.Type != GraveType.SecretTreasure)
				_levelController.GraveDug(grave);
		}
		
		if(props.TriggerMusic != TriggerMusic.No)
		{
			_levelController.PlayMusic(props.TriggerMusic == TriggerMusic.Always);	
		}
		if(props.TriggerBook != null)
		{
			StartCoroutine(ShowBook(props.TriggerBook));
		}
		if(_conductor != null)
			_conductor.CompletedDigging();

		// Play finish digging sound
		if(secretTreasureFound)
		{
			// A secret treasure's sound takes priority over the key sound, and it also switches
			// off that grave's GPS flag.
			_audioSource.PlayOneShot(_lostKeyFoundSound);
			grave.GetComponent<SecretTreasure>().GPS = false;
		}
		else if(keyFound)
		{
			// A brain grave plays the damaged sound and renames its first content item, so its
			// contents must hold at least one item.
			if(props.IsBrainGrave)
			{
				_audioSource.PlayOneShot(_brainDamagedSound);
				props.Contents[0].Name = "Damaged Brain";
			}
			else
			{
				_audioSource.PlayOneShot(_treasureFoundSound);
			}
		}
	}
	private IEnumerator ShowBook(Show3DBook book)
	{
		// The book waits at least 1.5 seconds, then checks once a second until a main camera
		// exists and no dig is running or stopping.
		yield return new WaitForSeconds(1.5f);
		
		//If either of these are true, wait for a second to ensure that the camera is loaded
		while(Camera.mainCamera == null || DiggyController.State == CharacterState.Digging
		      || DiggyController.State == CharacterState.StoppingDigging)
		{
			yield return new WaitForSeconds(1f);
		}

		book.Trigger();
	}
}
