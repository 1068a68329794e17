using UnityEngine;
using System.Collections;

/// <summary>
/// Pub cutscene: the stages are driven by Update and also by conversation-complete events, which
/// set _stage directly.
/// </summary>
public class PubDirector : MonoBehaviour {
	enum Stage{
		Skipping,
		IntroCamera,
		Main,
		Conversation1,
		Fading,
		Conversation2, // Second conversation
		BookFalling, // Book falls off shelf
		BookDown, // Book on floor
		DiggyLooking, // Diggy goes to look at book,
		Conversation3, // Before Tully looks at book
		DiggyReading, // Tully now reading book
		FinalFadeOut
	}
	
	[SerializeField]
	private ConversationController[] _conversations;
	
	[SerializeField]
	private Transform _tully;
	
	[SerializeField]
	private Transform _diggy;
	
	[SerializeField]
	private Transform[] _hideShowObjects;
	
	[SerializeField]
	private Camera _mainCamera;
	
	[SerializeField]
	private Camera _bookCamera;
	
	[SerializeField]
	private Camera _diggyCamera;
	
	[SerializeField]
	private AudioClip _mugDownSound;
	
	[SerializeField]
	private Animation _bookAnimation;
	
	[SerializeField]
	private AudioClip _bookSound;
	
	[SerializeField]
	private ParticleSystem _bookDust;
	
	[SerializeField]
	private Transform _openBook;
	
	[SerializeField]
	private Transform _diggysMug;
	
	[SerializeField]
	private AudioClip _diggyReadingSound;
	
	[SerializeField]
	private AudioSource _audioSource;

	[SerializeField]
	private AudioSource _voice;
		
	[SerializeField]
	private AudioSource _music;
	
	private Animation _diggyAnimation;
	private CameraFade _fader;
	private float _stageStartTime;
	private float _musicVolume;
	private float _dialogueVolume;
	private float _targetVolume;
		
	private int _conversationIndex;
	
	private Stage _stage = Stage.IntroCamera;
	
	// Use this for initialization
	private void Start () {
		// Setup the mouse
		Screen.showCursor = Application.isEditor;

		// Setup audio
		LevelController.ApplyEffectsVolume();
		LevelController.ApplySpeechVolume();

		// Music starts silent and comes up as FadeInMusic follows the fade from black.
		_music.volume = 0;

		// Always trigger event when the conversation completes	
		foreach(ConversationController conversation in _conversations) {
			// Every conversation shares one handler, which uses a running count to pick what plays
			// next.
			conversation.ConversationComplete += ConversationComplete;
		}
		_diggyAnimation = _diggy.GetComponent<Animation>();
		_fader = Camera.mainCamera.GetComponent<CameraFade>();
		_fader.SetScreenOverlayColor(Color.black);
		_fader.StartFade(Color.clear, 4);
		
		_targetVolume = PlayerPrefs.GetInt("MusicVolume", 3) / 10f;
		StartCoroutine(FadeInMusic());
	
		// Book falls faster
		_bookAnimation["Pub Book"].speed = 2f;
	}

	private IEnumerator FadeInMusic() {
		while(_music.volume < _targetVolume) {
			// Music volume follows how far the screen has cleared: with a target of 0.3, an
			// overlay alpha of 0.5 gives 0.15.
			_music.volume = Mathf.Lerp(0, _targetVolume, 1-_fader.GetScreenOverlayColor().a);
			yield return null;
		}
	}
	
	// Once a conversation completes, play all possible animations
	private void ConversationComplete() {
		++_conversationIndex;
				
		// Conversations 0 to 3 play one after another. After the fourth ends, the screen fades and
		// conversation 4 starts during that fade.
		if(_conversationIndex == 4) { // Conversation 1 complete
			FirstConversationComplete();
			_conversations[_conversationIndex].Go(); // Fake it 'til you make it
		} else if(_conversationIndex == 13) { // Conversation 2 complete
			SecondConversationComplete();
		} else if(_conversationIndex != 5 && _conversationIndex < _conversations.Length) {
			_conversations[_conversationIndex].Go();
		}
	}
	
	private void FirstConversationComplete() {
		_stage = Stage.Fading;
		_fader.StartFade(Color.black, 5f);
		StartCoroutine(SwitchConversations());
	}
	
	private void SecondConversationComplete() {
		_bookCamera.enabled = true;
		_mainCamera.enabled = false;
		_bookAnimation.Play();
		
		_stage = Stage.BookFalling;
		_stageStartTime = Time.time;
	}
	
	// Update is called once per frame
	private void Update () {
		
		Stage newStage = _stage;
		
		// Skip conversation
		if(Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept"))
			newStage = Stage.Skipping;
		
		switch(_stage) {
			case Stage.IntroCamera:
				if(!Camera.mainCamera.animation.isPlaying) {
					newStage = Stage.Conversation1;
				}
				break;
				
			case Stage.Skipping:
				break;
			
			case Stage.BookFalling:
				// Wait 0.4 seconds before the first piece of dust starts and play sound
				if(Time.time - _stageStartTime > 0.4f) {
					newStage = Stage.BookDown;
				}
				break;
				
			case Stage.BookDown:
				if(Time.time - _stageStartTime > 3f) { // Wait a bit before diggy goes to book
					newStage = Stage.DiggyLooking;
				}
				break;
				
			case Stage.DiggyLooking:
				if(!_diggyAnimation.isPlaying) { // Wait until he gets there
					newStage = Stage.Conversation3;
				}
				break;
				
			case Stage.Conversation3:
				// Waits for the one-shot Pub3 animation that started when this stage was entered.
				if(!_diggyAnimation.isPlaying) {
					newStage = Stage.DiggyReading;
				}
				break;
				
			case Stage.DiggyReading:
				if(Time.time - _stageStartTime > 3f) { // Wait a bit after jump before you can leave
					_audioSource.PlayOneShot(_diggyReadingSound);
					newStage = Stage.FinalFadeOut;
				}
				break;
		}
		
		// Run once on stage change
		if(_stage != newStage) {
			_stage = newStage;
			_stageStartTime = Time.time;
			
			switch(_stage) {
				case Stage.IntroCamera:
					break;
					
				case Stage.Conversation1:
					_audioSource.PlayOneShot(_mugDownSound);
					_conversations[0].Go();
					break;
					
				case Stage.BookDown:
					_audioSource.PlayOneShot(_bookSound);
					_bookDust.Play();
					break;
					
				case Stage.DiggyLooking:

					_tully.animation.Play("Pub3");

					// Switch cameras
					_mainCamera.enabled = true;
					_bookCamera.enabled = false;
					
					// Diggy goes to look at book
					_diggyAnimation["LookAtBook"].wrapMode = WrapMode.Once;
					_diggyAnimation.CrossFade("LookAtBook");
					break;
					
				case Stage.Conversation3:
					_diggyAnimation["Pub3"].wrapMode = WrapMode.Once;
					_diggyAnimation.CrossFade("Pub3");
					_conversations[_conversations.Length-1].Go(); // Last conversation
					break;
					
				case Stage.DiggyReading:
					StartCoroutine(FadeToDiggyReading());
					
					break;
				
				case Stage.FinalFadeOut:
					StartCoroutine(ChangeScene(6));
					break;
					
				case Stage.Skipping:
					StartCoroutine(ChangeScene(2));
					break;
			}
		}
	}
	
	private IEnumerator PlaySoundAfter(AudioClip sound, float delay) {
		yield return new WaitForSeconds(delay);
		_audioSource.clip = sound;
		_audioSource.Play();
	}
	
	private IEnumerator SwitchConversations() {
		// Wait until the fade is complete
		while(_fader.GetScreenOverlayColor() != Color.black) {
			yield return null;
		}
		
		// Toggle objects
		foreach(Transform obj in _hideShowObjects) {
			// Each object's active state is flipped, so whatever was showing is hidden and
			// whatever was hidden is shown.
			obj.gameObject.SetActive(!obj.gameObject.activeSelf);
		}
		
		// Change tully and diggy's animation here
		_diggyAnimation.Play("Pub2");

		_tully.animation.Play("Pub2");
			
		_fader.StartFade(Color.clear, 5);
		
		while(_fader.GetScreenOverlayColor() != Color.clear) {
			yield return null;
		}
		
		_conversations[5].Go();
	}
	
	private IEnumerator FadeToDiggyReading() {
		_fader.StartFade(Color.black, 0.5f);
		
		// Wait until the fade is complete
		while(_fader.GetScreenOverlayColor() != Color.black) {
			yield return null;
		}
		
		_diggyCamera.enabled = true;
		_mainCamera.enabled = false;
		_diggysMug.gameObject.SetActive(false);
		_openBook.gameObject.SetActive(true);

		_diggyAnimation.Play("ReadingBook");
				
		_fader.StartFade(Color.clear, 0.5f);
		while(_fader.GetScreenOverlayColor() != Color.clear) {
			yield return null;
		}
	}
	
	private IEnumerator ChangeScene(float fadeTime)
	{
		_fader.StartFade(Color.black, fadeTime);
		
		_musicVolume = _music.volume;
		_dialogueVolume = _voice.volume;
		
		// Keeps going until the screen is fully black and both music and voice are at 0.1 or
		// below; both volumes fall in step with the fade's alpha.
		while(_fader.GetScreenOverlayColor() != Color.black ||
				_music.volume > 0.1f || _voice.volume > 0.1f) {
			_music.volume = Mathf.Lerp(_musicVolume, 0, _fader.GetScreenOverlayColor().a);
			_voice.volume = Mathf.Lerp(_dialogueVolume, 0, _fader.GetScreenOverlayColor().a);
			yield return null;
		}
		
		// The finished cutscene and a skip both go to this same level.
		Application.LoadLevel("01. Digging 101");
	}
	
	// Terminate the game when quit button pressed on OSX
	private void OnApplicationQuit() {   
	    if (!Application.isWebPlayer && !Application.isEditor) {
	        Application.CancelQuit();
	        
	        System.Diagnostics.Process.GetCurrentProcess().Kill(); 
	    }
	} 
}
