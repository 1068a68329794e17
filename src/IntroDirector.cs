/*
 * Plays the intro cutscene as a timed chain of cameras, then freezes the scene into a still end
 * shot behind the menu. Start either runs the sequence or, when GameController says it already
 * ran, goes straight to the end shot. Update cuts to the next camera each time the current
 * camera's entry in _timings elapses. Any of the three skip buttons instead fades to black and
 * reaches the same end state through FadeIntoMenu. Both routes finish in PauseEverything, which
 * records the intro as played, and StartMusic waits for sound effects to end before fading the
 * music in.
 */
using UnityEngine;

public class IntroDirector : MonoBehaviour {

	enum scene{feet, lantern, face, firstPerson}

	private float _startTime;
	
	[SerializeField]
	private Camera[] _cameras;
	
	[SerializeField]
	private float[] _timings;
	
	[SerializeField]
	private GameObject[] _enemies;
	
	[SerializeField]
	private AudioClip[] _soundEffects;
	
	[SerializeField]
	private AudioClip _finishSound;

	[SerializeField]
	private AudioClip _music;
	
	[SerializeField]
	private AudioSource _effectsAudioSource;
	
	[SerializeField]
	private AudioSource _musicAudioSource;
		
	[SerializeField]
	private GameObject _diggy;
	private DiggyIntroAI _diggyIntroAI;
	
	private int _currentCamera;
	private bool _active;
	private CameraFade _fader;
	private Menu _menu;
	
	private bool _gateSoundPlayed;
	
	// Use this for initialization
	private void Start () {
		// Setup the mouse
		Screen.showCursor = false;
		
		// Setup audio
		LevelController.ApplyMusicVolume();
		LevelController.ApplyEffectsVolume();

		// Only an unplayed intro runs the sequence; any later load of the scene goes to the end
		// shot.
		_active = !GameController.IntroPlayed;

		_diggyIntroAI = _diggy.GetComponent<DiggyIntroAI>();
				
		_startTime = Time.time;
		_cameras[_currentCamera].enabled = true;

		_fader = _cameras[_currentCamera].GetComponent<CameraFade>();
		
		// Going straight to the end fades in from black over 2 seconds and starts the music; the
		// active branch starts on white, which Update fades out.
		if(!_active) {
			SetupEndShot();
			PauseEverything();

			_fader.SetScreenOverlayColor(Color.black);
			_fader.StartFade(Color.clear, 2);

			StartCoroutine(StartMusic());
		} else {
			_fader.SetScreenOverlayColor(Color.white);
		}
		
		// Change skybox colour
		RenderSettings.skybox.SetColor("_Tint", new Color(0.522f, 0.522f, 0.522f, 0.52f));
	}
	
	private void Update() {

		if(Input.GetKeyDown(KeyCode.F11)) {
			GameController.DisplayHUD = !GameController.DisplayHUD;
		}
		
		if(_active) {
			// Clearing _active first keeps this branch from running again while FadeIntoMenu waits
			// for the one-second fade.
			if(Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept")) {
				_active = false;
				_fader.StartFade(Color.black, 1);
				StartCoroutine(FadeIntoMenu());
			} else {
				if(!Application.isLoadingLevel) {
					// Runs on the first active frame after loading: fades the white overlay away
					// over 3 seconds and plays the first effect, once.
					if(!_gateSoundPlayed) {
						_fader.StartFade(Color.clear, 3);
						
						if(_soundEffects[0] != null) {
							_effectsAudioSource.PlayOneShot(_soundEffects[0]);
						}
					
						_gateSoundPlayed = true;
					}

					float timeSinceStart = Time.time - _startTime;
					// Example: with _timings[2] = 5, camera 2 cuts to camera 3 once 5 seconds have
					// passed since _startTime, which is then reset so camera 3 is timed from its
					// own cut.
					if(timeSinceStart > _timings[_currentCamera]) {
						if(_currentCamera < _cameras.Length-1) {
							_currentCamera++;
							
							_cameras[_currentCamera].enabled = true;
							_cameras[_currentCamera-1].enabled = false;
		
							_startTime = Time.time;
			
							// Play an animation on the camera, if it has one
							Animation anim = _cameras[_currentCamera].GetComponent<Animation>();
							if(anim != null)
								anim.Play();
			
							// Play camera sound
							if(_soundEffects[_currentCamera] != null) {
								_effectsAudioSource.PlayOneShot(_soundEffects[_currentCamera]);	
							}
							
							// Enable enemies at pub
							if(_currentCamera == 9) {
								EnableEnemies(true);
							}
						} else {
							// When the last camera's time runs out the sequence ends where it
							// stands, without SetupEndShot.
							PlayBoomSound();
							PauseEverything();
						}
					}
					
					// Start diggy moving towards exit just before camera changes
					if(_currentCamera == (int) scene.firstPerson && Time.time - _startTime > _timings[_currentCamera]-0.2f) {
						_diggyIntroAI.Go();
					}
				}
			}
		}
	}
	
	private System.Collections.IEnumerator FadeIntoMenu() {
		// Polls until the fade reaches exact black, then hides the overlay so the end shot shows.
		while(_fader.GetScreenOverlayColor() != Color.black) {
			yield return null;
		}
		
		_fader.SetScreenOverlayColor(Color.clear);
		PlayBoomSound();
		SetupEndShot();
		PauseEverything();
	}
	
	private void PauseEverything() {
		// Setting this makes the next Start of the scene skip the sequence.
		GameController.IntroPlayed = true;
		
		_active = false;
		Screen.showCursor = true;
		
		_diggy.GetComponent<AIFollow>().canMove = false;
		_diggy.GetComponent<AIFollow>().canSearch = false;
		_diggy.animation["Running_with_Lamp"].speed = 0;
		_diggy.audio.Stop();
		
		_cameras[_currentCamera].GetComponent<Bob>().Active = false;
		_menu = _cameras[_currentCamera].GetComponent<Menu>();
		_menu.ShowMenu(false);
		
		foreach(AudioSource audio in _diggy.GetComponents<AudioSource>()) {
			if(audio.transform.tag != "Music") {		
				audio.Stop();
			}
		}
		
		foreach(GameObject enemy in _enemies) {
			if(enemy.activeSelf) { // Only freeze active enemies
				enemy.GetComponent<AIFollow>().canMove = false;
				enemy.GetComponent<AIFollow>().canSearch = false;
				// Freezes each active enemy on its default clip by zeroing that clip's speed.
				enemy.animation[enemy.animation.clip.name].speed = 0;
			}
		}
	}
	
	// Prepare for ending screenshot
	private void SetupEndShot() {
		
		// Diggy and the first two enemies are moved to fixed poses, so _enemies needs at least two
		// entries.
		_diggy.SetActive(true);
		
		_diggy.transform.position = new Vector3(12.93455f, 2.155f, 25.83165f);
		_diggy.transform.rotation = Quaternion.Euler(new Vector3(0f, 266.3008f, 0f));
		
		EnableEnemies(true);

		_enemies[0].transform.position = new Vector3(21.32281f, 3.66f, 25.53483f);
		_enemies[0].transform.rotation = Quaternion.Euler(new Vector3(0f, 269.3612f, 0f));
		
		_enemies[1].transform.position = new Vector3(21.42153f, 1.940403f, 28.66647f);
		_enemies[1].transform.rotation = Quaternion.Euler(new Vector3(0f, 269.5089f, 0f));
			
		// Cuts from whichever camera is current to the last one, leaving _currentCamera on the
		// end-shot camera that PauseEverything reads.
		_cameras[_currentCamera].enabled = false;
		_currentCamera = _cameras.Length-1;
		_cameras[_currentCamera].enabled = true;
	}
	
	// Enables all renderers, behaviours for mummies
	private void EnableEnemies(bool enable) {
		foreach(GameObject enemy in _enemies) {
			enemy.SetActive(enable);
			
			// Also make sure all child meshes are visible
			for(int i=0; i < enemy.transform.childCount; ++i) {
				// Only direct children are toggled, not deeper descendants.
				enemy.transform.GetChild(i).gameObject.SetActive(enable);	
			}

			// Update AI
			enemy.GetComponent<AIFollow>().canMove = enable;
			enemy.GetComponent<AIFollow>().canSearch = enable;
		}
	}
	
	// Plays the thunderous crashing sound on the monster
	private void PlayBoomSound() {		
		_effectsAudioSource.Stop(); // Stop the current sound effect if it is playing
			
		_effectsAudioSource.loop = false;
		_effectsAudioSource.clip = _finishSound;
		// Non-looping, so isPlaying turns false when the clip ends, which StartMusic waits for.
		_effectsAudioSource.Play();
		
		StartCoroutine(StartMusic());
	}
	
	private System.Collections.IEnumerator StartMusic() {
		// Wait for the effects to play out before we start the music
		while(_effectsAudioSource.isPlaying) {
			yield return null;
		}

		// A music source already playing is left alone; otherwise the looped track starts from
		// silence.
		if(!_musicAudioSource.isPlaying) {
			_musicAudioSource.loop = true;
			_musicAudioSource.volume = 0;
			_musicAudioSource.clip = _music;
			_musicAudioSource.Play();
		}

		// Example: the default setting 3 gives a target of 0.3, reached after about 3 seconds at
		// 0.1 per second; the rise also stops once the menu is no longer enabled, and _menu is
		// assigned in PauseEverything.
		float targetVolume = PlayerPrefs.GetInt("MusicVolume", 3) / 10f;
		while(_musicAudioSource.volume < targetVolume && _menu.IsEnabled) {
			_musicAudioSource.volume += Time.deltaTime * 0.1f;
			yield return null;
		}
	}

	// Terminate the game when quit button pressed on OSX
	private void OnApplicationQuit() {   
	    // Outside the editor and web player, quitting cancels the normal shutdown and kills the
	    // process instead.
	    if (!Application.isWebPlayer && !Application.isEditor) {
	        Application.CancelQuit();
	        
	        System.Diagnostics.Process.GetCurrentProcess().Kill(); 
	    }
	} 
}
