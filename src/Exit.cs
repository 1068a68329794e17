/*
 * Shows the end-of-level stats screen when the player enters this trigger, then leaves the level.
 * OnTriggerEnter starts ShowStats, which pauses the level, reads the level progress and sets
 * _show. From then on, OnGUI draws the stats each frame and Update waits for a button press. That
 * press fades the screen to black and starts FadeSounds and EndGame, and EndGame calls ExitLevel
 * once the overlay is black and both the music and effects volumes have reached zero. Start must
 * run first, because it finds the level, the audio sources and the fader by tag and builds the GUI
 * styles.
 */
using UnityEngine;
using System.Collections;

public class Exit : MonoBehaviour
{
	[SerializeField]
	private AudioClip _endSound;
	
	[SerializeField]
	private Font _font;
	
	[SerializeField]
	private Texture _awardIcon;
	
	[SerializeField]
	private Texture _secretTreasureIcon;
	
	[SerializeField]
	private Texture _easyIcon;
	
	[SerializeField]
	private Texture _mediumIcon;
	
	[SerializeField]
	private Texture _hardIcon;
	
	/// <summary>
	/// Found lazily in Update, so it can still be null when ShowStats runs; in that case the camera
	/// and lantern steps are skipped.
	/// </summary>
	private GameObject _player;
	private LevelController _level;
	
	private bool _show;
	/// <summary>
	/// Set on the first accepted press so the fade and coroutines start only once.
	/// </summary>
	private bool _leaving;
	
	private LevelProgress _progress;
	
	private AudioSource _music;
	private AudioSource _effects;
	private CameraFade _fader;
	
	private GUIStyle _title = new GUIStyle();
	private GUIStyle _item = new GUIStyle();
	private GUIStyle _value = new GUIStyle();
	private GUIStyle _note = new GUIStyle();
	private GUIStyle _iconStyle = new GUIStyle();
	
	private void Start()
	{
		// Objects tagged Level, Music and SoundEffects must exist, and the level's main camera
		// must carry a CameraFade, or these lookups fail.
		_level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
		_music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
		_effects = GameObject.FindGameObjectWithTag("SoundEffects").GetComponent<AudioSource>();
		_fader = _level.MainCamera.GetComponent<CameraFade>();
		
		// All text styles share the assigned font and white text; RectOffset takes left, right,
		// top and bottom padding in pixels.
		_title.font = _font;
		_title.normal.textColor = Color.white;
		_title.fontSize = 70;
		_title.alignment = TextAnchor.MiddleCenter;
		_title.padding = new RectOffset(0,0,30,10);
		
		_item.font = _font;
		_item.normal.textColor = Color.white;
		_item.fontSize = 32;
		_item.alignment = TextAnchor.MiddleLeft;
		_item.padding = new RectOffset(10,0,0,15);
		
		_value.font = _font;
		_value.normal.textColor = Color.white;
		_value.fontSize = 32;
		_value.alignment = TextAnchor.MiddleRight;
		_value.padding = new RectOffset(5,5,0,20);
		
		_note.font = _font;
		_note.normal.textColor = Color.white;
		_note.fontSize = 32;
		_note.alignment = TextAnchor.MiddleCenter;
		_note.padding = new RectOffset(0,0,0,10);
		
		_iconStyle.padding = new RectOffset(3,0,5,0);
	}
	
	private void Update()
	{
		// Searched every frame until an object tagged Player exists.
		if(_player == null)
		{
			_player = GameObject.FindGameObjectWithTag("Player");
		}
		
		if(_show)
		{
			// The first press starts the fade and the pair of coroutines, later ones are ignored;
			// EndGame waits for black screen and silence.
			if(!_leaving && (Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept")))
			{
				_leaving = true;
				_fader.StartFade(Color.black, 3.0f);
				
				StartCoroutine(FadeSounds());
				StartCoroutine(EndGame());
			}
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			StartCoroutine(ShowStats());
		}
	}
	
	private IEnumerator ShowStats()
	{
		// Waits half a second before pausing the level and showing the stats.
		yield return new WaitForSeconds(0.5f);
		
		LevelController.Pause(true);
		
		if(_player != null)
		{
			_player.GetComponentInChildren<Camera>().enabled = true;
			_player.GetComponent<DigGrave>().Lantern.GetComponent<Lantern>().Flicker(2.0f);
		}
		
		if(_endSound != null)
		{
			Camera.mainCamera.GetComponent<AudioSource>().PlayOneShot(_endSound);
		}
		
		// Read before _show turns on, because OnGUI uses _progress as soon as _show is true.
		_progress = _level.GetLevelProgress();
		
		_show = true;
		
		_level.LevelComplete(_progress);
		
		yield return new WaitForSeconds(0.5f);
		
		GameObject.FindGameObjectWithTag("Level").GetComponent<SoundEffectController>().PlayRandomSound();
	}
	
	IEnumerator FadeSounds()
	{
		// Each volume drops by 0.5 per second until both are zero, so music at 0.8 takes 1.6
		// seconds. AudioSource clamps volume at 0, which lets the loop end when a step
		// undershoots.
		while(_music.volume > 0.0f || _effects.volume > 0.0f)
		{
			if(_music.volume > 0.0f)
			{
				_music.volume -= 0.5f * Time.deltaTime;
			}
			
			if(_effects.volume > 0.0f)
			{
				_effects.volume -= 0.5f * Time.deltaTime;
			}
			
			yield return null;
		}
	}
	
	IEnumerator EndGame()
	{
		// Polls once per frame until both the 3-second fade started in Update and the volume fade
		// in FadeSounds have finished.
		while(_fader.GetScreenOverlayColor() != Color.black || _music.volume > 0.0f || _effects.volume > 0.0f)
		{
			yield return null;
		}
		
		_level.ExitLevel();
	}
	
	private void OnGUI()
	{
		if(_show)
		{
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace ();
			
			// A 600-pixel-wide, full-height column, centred by flexible spaces on both sides.
			GUILayout.BeginVertical(GUILayout.Width(600), GUILayout.Height(Screen.height));
			
			GUILayout.Label("Cemetery Cleared", _title);
		
			GUILayout.FlexibleSpace ();
		
			GUILayout.BeginHorizontal();
			GUILayout.Label("Difficulty", _item);
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameController.Difficulty.Name, _value);
			
			// Difficulty IDs 0, 1 and 2 pick the easy, medium and hard icons; any other ID shows
			// no icon.
			if(GameController.Difficulty.ID == 0)
			{
				GUILayout.Label(_easyIcon, _iconStyle);	
			}
			else if(GameController.Difficulty.ID == 1)
			{
				GUILayout.Label(_mediumIcon, _iconStyle);
			}
			else if(GameController.Difficulty.ID == 2)
			{
				GUILayout.Label(_hardIcon, _iconStyle);
			}
			
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Time", _item);
			GUILayout.FlexibleSpace();
			// Formats seconds as minutes:seconds with two-digit seconds; an integer TimeLast of
			// 125 gives 2:05.
			GUILayout.Label((_progress.TimeLast / 60).ToString() + ":" + (_progress.TimeLast % 60).ToString().PadLeft(2, '0'), _value);
			if(_level.NewTimeRecord)
			{
				GUILayout.Label(_awardIcon, _iconStyle);
			}
			else
			{
				// Keeps 35 pixels where the award icon would go, so this row is laid out like the
				// rows that show an icon.
				GUILayout.Space(35);
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Treasure", _item);
			GUILayout.FlexibleSpace();
			GUILayout.Label(_progress.TreasureCollected.ToString() + " of " + _progress.TreasureTotal.ToString(), _value);
			GUILayout.Space(35);
			GUILayout.EndHorizontal();
			
			// The lost-key row appears only for levels with secret treasure, and its Yes or No
			// comes from SecretTreasureController, not from _progress.
			if(_progress.HasSecretTreasure)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label("Lost key recovered", _item);
				GUILayout.FlexibleSpace();
				
				if(_level.SecretTreasureController.TreasureCollected)
				{
					GUILayout.Label("Yes", _value);
					GUILayout.Label(_secretTreasureIcon, _iconStyle);
				}
				else
				{
					GUILayout.Label("No", _value);
					GUILayout.Space(35);
				}
				
				GUILayout.EndHorizontal();
			}
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Times died", _item);
			GUILayout.FlexibleSpace();
			GUILayout.Label(_progress.TimesDied.ToString(), _value);
			GUILayout.Space(35);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Graves dug", _item);
			GUILayout.FlexibleSpace();
			GUILayout.Label(_progress.GravesDug.ToString() + " of " + _progress.GravesTotal.ToString(), _value);
			GUILayout.Space(35);
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace ();
			
			// A legend that explains the award icon shown next to a new best time.
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace ();
			GUILayout.Label(_awardIcon, _iconStyle);
			GUILayout.Label("best time", _item);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace ();
			
			GUILayout.Label("Press action to continue", _note);
			
			GUILayout.EndVertical();
			
			GUILayout.FlexibleSpace ();
			
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();
		}
	}
}
