/*
 * Runs the lab cutscene as a stage machine: each frame Update picks the next stage from the
 * current one's condition, and on a change resets _stageStartTime and runs that stage's one-time
 * entry actions. The intro camera animation leads to a conversation whose completion event starts
 * Frank's switching-on animation. The switch then starts the lightning, and four monster sounds
 * follow at 4-second steps. After that the monster breaks free, the ball launches Frank's ragdoll
 * away, and the monster and Diggy leave. Reaching Skipping, at the end of the sequence or by a
 * skip button, fades to black and loads the next level.
 */
using UnityEngine;
using System;
using System.Collections;

public class LabDirector : MonoBehaviour {

	enum Stage {
		Skipping,
		IntroCamera,
		Conversation,
		SwitchingOn,
		Electrocuting_1,
		Electrocuting_2,
		Electrocuting_3,
		Electrocuting_4,
		BreakingFree,
		Escaping
	}
	
	[SerializeField]
	private ConversationController _introConversation;
	
	/// <summary>
	/// Only this conversation's completion event is subscribed; it moves the scene into
	/// SwitchingOn.
	/// </summary>
	[SerializeField]
	private ConversationController _conversation;
	
	[SerializeField]
	private ConversationController _lightningConversation;

	[SerializeField]
	private Transform _frank;
	
	[SerializeField]
	private Transform _frankRagdoll;
	
	[SerializeField]
	private Transform _monster;
	
	[SerializeField]
	private Transform _diggy;
	
	[SerializeField]
	private AnimationClip _idleAnimation;
	
	[SerializeField]
	private AnimationClip _switchingOnAnimation;
	
	[SerializeField]
	private LightningBolt _lightning;
	
	[SerializeField]
	private Switch _switch;
	
	[SerializeField]
	private Transform[] _cuffs;
	
	[SerializeField]
	private AudioClip[] _monsterSounds;
	
	[SerializeField]
	private AudioClip[] _frankSounds;

	[SerializeField]
	private Transform[] _lightingTargets;

	[SerializeField]
	private Transform _lightningBall;
		
	[SerializeField]
	private Transform _sparkPrefab;
	
	private Animation _frankAnimation;
	private CameraFade _fader;
	private float _stageStartTime;
	private AudioSource _audioSource;
	
	/// <summary>
	/// The scene starts in IntroCamera; Skipping is terminal, nothing leaves it.
	/// </summary>
	private Stage _stage = Stage.IntroCamera;
	
	// Use this for initialization
	private void Start () {
		// Setup the mouse
		Screen.showCursor = false;

		// Setup audio
		LevelController.ApplyEffectsVolume();
		LevelController.ApplyMusicVolume();
		LevelController.ApplySpeechVolume();

		// Always trigger event when the conversation completes	
		_conversation.ConversationComplete += ConversationComplete;
		_frankAnimation = _frank.GetComponent<Animation>();
		_audioSource = Camera.mainCamera.GetComponent<AudioSource>();
		_fader = Camera.mainCamera.GetComponent<CameraFade>();
		_fader.SetScreenOverlayColor(Color.black);
		_fader.StartFade(Color.clear, 2);
		
		// Once, so the clip plays a single time; SwitchingOn reads its time to decide when the
		// switch is thrown.
		_frankAnimation[_switchingOnAnimation.name].wrapMode = WrapMode.Once;
	
		_diggy.animation["Walking_with_Lamp"].speed = 0.5f;
		_diggy.animation.Play("Walking_with_Lamp");
		
		// Diggy's parent carries the entering movement while Diggy himself plays the slowed walk
		// cycle.
		_diggy.parent.animation.Play("DiggyEnterLab");
	}
	
	private void ConversationComplete() {
		// Sets _stage directly, bypassing Update's entry switch; SwitchingOn has no entry actions,
		// so only the start time needs setting here.
		_frankAnimation.CrossFade(_switchingOnAnimation.name);
		_stage = Stage.SwitchingOn;
		_stageStartTime = Time.time;
	}
	
	// Update is called once per frame
	private void Update () {
		
		Stage newStage = _stage;

		// Skip conversation
		if(Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept"))
			newStage = Stage.Skipping;
		
		// A stage's own transition below replaces a skip pressed in the same frame; once in
		// Skipping a further press changes nothing, so FadeOut runs once.
		switch(_stage) {
			case Stage.IntroCamera:
				if(!Camera.mainCamera.animation.isPlaying) {
					newStage = Stage.Conversation;
				}
				break;
				
			// Conversation waits for the ConversationComplete event instead of polling.
			case Stage.Conversation:
				break;
				
			case Stage.SwitchingOn:
				// One second into the switching-on animation the switch is thrown, the lightning
				// starts and the monster begins a looping shock animation.
				if(_frankAnimation[_switchingOnAnimation.name].time > 1) {
					_switch.Toggle();
					_lightning.Begin();
					_monster.animation["Shocking"].wrapMode = WrapMode.Loop;
					_monster.animation.Play("Shocking");
					
					newStage = Stage.Electrocuting_1;
				}
				break;
				
			case Stage.Electrocuting_1:
				// The start time was reset on entry, so this passes on the next frame and the
				// first monster sound plays almost at once; the next three follow 4 seconds apart.
				if(Time.time > _stageStartTime) {
					_audioSource.clip = _monsterSounds[0];
					_audioSource.Play();
					
					newStage = Stage.Electrocuting_2;
				}
				break;

			case Stage.Electrocuting_2:
				if(Time.time > _stageStartTime + 4) {
					_audioSource.clip = _monsterSounds[1];
					_audioSource.Play();
					
					newStage = Stage.Electrocuting_3;
				}
				break;
				
			case Stage.Electrocuting_3:
				if(Time.time > _stageStartTime + 4) {
					_audioSource.clip = _monsterSounds[2];
					_audioSource.Play();
					
					newStage = Stage.Electrocuting_4;
				}
				break;
			
			case Stage.Electrocuting_4:
				if(Time.time > _stageStartTime + 4) {
					_audioSource.clip = _monsterSounds[3];
					_audioSource.Play();
					
					newStage = Stage.BreakingFree;
				}
				break;
				
			case Stage.BreakingFree:
				
				if(Time.time > _stageStartTime) {
					// After the assignment below the two references match, so this setup runs only
					// on the first BreakingFree frame that reaches it.
					if(_lightning.targets != _lightingTargets) {

						// Launch the lightning ball
						_lightningBall.animation["LightningBall"].wrapMode = WrapMode.Once;
						_lightningBall.animation.Play("LightningBall");

						// Stop the existing Frank lightning
						_lightning.Stop();
						
						// Setup new longer lightning between the stocks and the monster's wrists
						_lightning.targets = _lightingTargets;
						_lightning.MinInterval = 999;
						_lightning.MaxInterval = 999;
						_lightning.MinDuration = 10; // Set fairly high so the lightning timer isn't checked
						_lightning.MaxDuration = 10;
						_lightning.Setup();
						_lightning.Begin();
						
						foreach(Transform target in _lightingTargets) {
							// One spark instance is spawned at each new target's pose.
							Instantiate(_sparkPrefab, target.position, target.rotation);
						}
					}
				}
				
				// Wait for ball to finish its animation before launching frank away
				if(!_lightningBall.animation.isPlaying && _lightningBall.rigidbody.isKinematic && _frank != null) {
					// Instantiate frank ragdoll in his wooden stocks
					Transform frankRagdollInstance = (Transform) Instantiate(_frankRagdoll, _frank.position, _frank.rotation);
										
					// Apply a small bit of force, will launch him back into the stocs
					// because the ball in his head will still exist there briefly
					frankRagdollInstance.Find("Armature/Spine1").rigidbody.AddForce(0, -20000, 0);
					
					// Remove Frank
					Destroy(_frank.gameObject);	
					
					// Disable kinematic on the ball after we finish playing with it, so it falls correctly
					_lightningBall.rigidbody.isKinematic = false;
				}

				// Wait for monster to finish animation
				if(!_monster.animation.isPlaying) {
					
					// Once the break-free animation ends, the monster blends into a looping charge
					// over 4 seconds while its parent plays the escape path.
					_monster.animation["chargecycle"].wrapMode = WrapMode.Loop;
					_monster.animation.CrossFade("chargecycle", 4);
					
					_monster.parent.animation.Play("MonsterEscape");
					
					newStage = Stage.Escaping;
				}
				break;
			
			case Stage.Escaping:
				// Two seconds into Escaping Diggy runs off, and moving to Skipping starts the fade
				// to the next level.
				if(Time.time > _stageStartTime + 2) {
					_diggy.animation.CrossFade("Running_with_Lamp");
					_diggy.parent.animation.Play("DiggyLabEscape");
					newStage = Stage.Skipping;
				}
				break;
				
			case Stage.Skipping:
				break;
		}
		
		// Run once on stage change
		if(_stage != newStage) {
			_stage = newStage;
			_stageStartTime = Time.time;
			
			switch(_stage) {
				case Stage.IntroCamera:
					break;
				case Stage.Conversation:
					// Entering Conversation plays Diggy's Lab clip once and starts the main
					// conversation.
					_diggy.animation["Lab"].wrapMode = WrapMode.Once;
					_diggy.animation.CrossFade("Lab");
		
					_conversation.Go();
					break;
					
				case Stage.SwitchingOn:
					break;
					
				case Stage.Electrocuting_1:
					// Frank blends back to idle over 4 seconds as the electrocution starts.
					_frankAnimation.CrossFade(_idleAnimation.name, 4);
					break;

				case Stage.Electrocuting_2:
					// The lightning conversation runs alongside the monster sounds from the second
					// step on.
					_lightningConversation.Go();
					break;
					
				case Stage.Electrocuting_3:
					
					break;
				
				case Stage.Electrocuting_4:
					break;
					
				case Stage.BreakingFree:
					
					// Restarts the fourth monster sound 3 seconds into breaking free, after
					// Electrocuting_4 has already played it once.
					StartCoroutine(PlaySoundAfter(_monsterSounds[3], 3));
					
					_monster.animation["BreakingFree"].wrapMode = WrapMode.Once;
					_monster.animation.Play("BreakingFree");
					
					// Detach the monster's cuffs
					for(int i=0; i<_cuffs.Length; i++) {
						_cuffs[i].rigidbody.isKinematic = false;
						_cuffs[i].rigidbody.AddForce(
														(float) UnityEngine.Random.Range(-100, -1000), 
														(float) UnityEngine.Random.Range(0, 200),
														(float) UnityEngine.Random.Range(-1000, 1000));
					}
					break;
					
				case Stage.Skipping:
					// Skipping begins a 2-second fade to black; ChangeScene then loads the next
					// level.
					FadeOut();
					break;
			}
		}
	}

	private IEnumerator PlaySoundAfter(AudioClip sound, float delay) {
		// Shares _audioSource with the stage sounds, so a clip started here replaces whatever is
		// playing.
		yield return new WaitForSeconds(delay);
		_audioSource.clip = sound;
		_audioSource.Play();
	}
	
	// Fades out, waits until the fade is complete, and plays the next level
	private void FadeOut()
	{
		_fader.StartFade(Color.black, 2);
		StartCoroutine(ChangeScene());
	}
	
	private IEnumerator ChangeScene() {
		
		// Polls each frame until the overlay is exactly black before loading.
		while(_fader.GetScreenOverlayColor() != Color.black) {
			yield return null;
		}
		
		Application.LoadLevel("18. Pentergram");
	}

	// Terminate the game when quit button pressed on OSX
	private void OnApplicationQuit() {   
	    // In a standalone build the quit is cancelled and the process is killed directly.
	    if (!Application.isWebPlayer && !Application.isEditor) {
	        Application.CancelQuit();
	        
	        System.Diagnostics.Process.GetCurrentProcess().Kill(); 
	    }
	} 
}
