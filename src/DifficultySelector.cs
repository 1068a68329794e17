/*
 * Runs a menu panel for picking a difficulty before a scene is loaded. Show stores the target
 * scene, level index, caller and music source, then makes the panel visible. While it is shown and
 * enabled, Update moves the highlighted index with the vertical axis or the scroll wheel. On
 * accept, Update writes the choice to GameController, starts a fade to black and runs LoadLevel;
 * on back, it asks the caller to hide the panel. OnGUI draws the list, lets a moving mouse pick a
 * row and shows a description for indexes 0 to 2. Start must have filled _difficultyLevels before
 * Update or OnGUI can read it.
 */
using UnityEngine;

public class DifficultySelector : MonoBehaviour, ISelector
{
	[SerializeField] private Font _font;
	[SerializeField] private Texture _selectedIcon;
	[SerializeField] private Texture _easyIcon;
	[SerializeField] private Texture _mediumIcon;
	[SerializeField] private Texture _hardIcon;
	[SerializeField] private CameraFade _fader;

	#region Private Variables|Hidden from the Inspector

	private Rect _areaSize;
	private bool _show;
	/// <summary>
	/// This flag only gates input: OnGUI still draws whenever _show is true, so a disabled selector
	/// stays visible but ignores keys.
	/// </summary>
	private bool _enabled = true;
	private Vector2 _lastMousePosition = Vector2.zero;
	private GUIStyle _titleStyle;
	private GUIStyle _textStyle;
	private GUIStyle _infoStyle;
	private GUIStyle _selectorStyle;
	private GUIStyle _infoBoxStyle;

	private string[] _difficultyLevels;
	private int _selectedDifficultyIndex;
	private IDifficultySelectorCaller _sender;
	private string _sceneName;
	private int _levelIndex;
	/// <summary>
	/// This latch makes a held stick move the selection just one step. It clears only when both
	/// axes read exactly 0.
	/// </summary>
	private bool _axisInUse = false;

	private AudioSource _music;
	private float _musicVolume;

	#endregion

    #region Public Methods
	public void Show(
		string sceneName, 
		int levelIndex, 
		IDifficultySelectorCaller sender, 
		AudioSource music, 
		bool enabled)
	{
		this._enabled = enabled;
		// After ResetInputAxes, axes and buttons read as released for one frame, so the press that
		// opened the panel is not also read as Accept.
		Input.ResetInputAxes();
		this._sender = sender;
		this._sceneName = sceneName;
		this._levelIndex = levelIndex;
		this._music = music;
		_show = true;
	}

	public void Hide()
	{
		_show = false;
	}
	
	public void Enable()
	{
		_enabled = true;
	}
	
	public void Disable()
	{
		_enabled = false;
	}
	#endregion

    #region Unity Overrides
	private void Start()
	{
		// Starts on the last chosen difficulty; its value is assumed to be a valid index into the
		// level names.
		_selectedDifficultyIndex = GameController.LastDifficultySelected;
		_difficultyLevels = DifficultyLevelController.GetDifficultyLevelNames();
		
		_titleStyle = new GUIStyle();
		_titleStyle.normal.textColor = Color.white;
		_titleStyle.font = _font;
		_titleStyle.alignment = TextAnchor.MiddleCenter;

		_textStyle = new GUIStyle();
		_textStyle.normal.textColor = Color.white;
		_textStyle.font = _font;
		_textStyle.padding = new RectOffset(10, 0, 0, 0);

		_infoStyle = new GUIStyle();
		_infoStyle.normal.textColor = Color.white;
		_infoStyle.font = _font;
		_infoStyle.padding = new RectOffset(10, 0, 0, 0);
		_infoStyle.fontSize = 20;

		_infoBoxStyle = new GUIStyle();
		_infoBoxStyle.alignment = TextAnchor.MiddleCenter;
		_infoBoxStyle.margin = new RectOffset(15, 15, 15, 15);
		_infoBoxStyle.fixedHeight = 50f;

		_selectorStyle = new GUIStyle();
		_selectorStyle.alignment = TextAnchor.MiddleRight;
		_selectorStyle.fixedWidth = 32f;
	}

	private void Update()
	{
		if (_show && _enabled) {
			// Down raises the index, moving toward the end of the list, and up lowers it. Both
			// stop at the list bounds in DownPressed and UpPressed.
			if (Input.GetAxisRaw("Vertical") < -0.5f && !_axisInUse) {
				_axisInUse = true;
				DownPressed();
			} else if (Input.GetAxisRaw("Vertical") > 0.5f && !_axisInUse) {
				_axisInUse = true;
				UpPressed();
			} else if (Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") == 0) {
				_axisInUse = false;
			}

			if (Input.anyKeyDown) {
				if (Input.GetButtonDown("Action") || Input.GetButtonDown("Accept")) {
					// Turning input off here means a second accept during the fade cannot start
					// another load coroutine.
					_enabled = false;
					GameController.LastLevelSelected = _levelIndex;
					GameController.Difficulty = DifficultyLevelController.GetDifficultyLevel(_selectedDifficultyIndex);
					_fader.StartFade(Color.black, 1f);
					StartCoroutine(LoadLevel(_sceneName));
				} else if (Input.GetButtonDown("Back") || Input.GetButtonDown("Menu")) {
					// Resetting the stored position to zero blocks hover selection until OnGUI has
					// recorded a real pointer position again.
					_lastMousePosition = Vector3.zero;
					_sender.ShowDifficultySelector(false);
					Input.ResetInputAxes();
				}
			}
			else if (Input.GetAxis ("Mouse ScrollWheel") != 0f) {
				if (Input.GetAxis ("Mouse ScrollWheel") < 0f) {
					DownPressed();
				}
				else if (Input.GetAxis ("Mouse ScrollWheel") > 0f) {
					UpPressed();
				}
			}
		}
	}

	private void UpPressed()
	{
		if (_selectedDifficultyIndex > 0) {
			_selectedDifficultyIndex--;
		}
	}

	private void DownPressed()
	{
		if (_selectedDifficultyIndex < _difficultyLevels.Length - 1) {
			_selectedDifficultyIndex++;
		}
	}


	private void OnGUI()
	{
		GUI.depth = 2;
		if (_show) {
			GUILayout.BeginArea(
				new Rect(0, 0, Screen.width, Screen.height));

			// The Intro scene gets 170 pixels of top space and every other scene gets 50, which
			// pushes the centred box lower on the intro screen.
			if (Application.loadedLevelName == "Intro")
				GUILayout.Space (170);
			else
				GUILayout.Space (50);
			GUILayout.FlexibleSpace ();
			GUILayout.BeginHorizontal ();
			GUILayout.FlexibleSpace ();

			GUILayout.BeginVertical ("box", GUILayout.Width (400), GUILayout.Height(400));
			
			GUILayout.Space (32);
			GUILayout.Label("Select difficulty:", _titleStyle);
			GUILayout.Space(32);
			
			GUILayout.FlexibleSpace();
			
			for (int i = 0; i < _difficultyLevels.Length; i++)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(32f);
				if (i == _selectedDifficultyIndex) {
					GUILayout.Label(_selectedIcon, _selectorStyle);
				} else {
					GUILayout.Space(32f);
				}
				GUILayout.Label(_difficultyLevels[i], _textStyle);
				GUILayout.EndHorizontal();

				// Layout rects are valid only during Repaint. GetLastRect then returns the row's
				// horizontal group, which has just been closed.
				if (Event.current.type == EventType.Repaint) {
					if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition)) {
						// Hover picks a row only if the pointer has moved since the last recorded
						// position, a real position has been recorded, and no key is held. This
						// stops a still cursor from undoing keyboard choices. The first hover
						// after a reset only records the position; the next repaint with a moved
						// pointer selects the row.
						if (_selectedDifficultyIndex != i
							&& Event.current.mousePosition != _lastMousePosition
							&& _lastMousePosition != Vector2.zero
							&& !Input.anyKey) {
							_selectedDifficultyIndex = i;
						}
						_lastMousePosition = Event.current.mousePosition;
					}
				}

				GUILayout.Space(30f);
			}
			
			GUILayout.FlexibleSpace();

			GUILayout.BeginHorizontal(_infoBoxStyle);
			// Only indexes 0, 1 and 2 have an icon and text. Any other index leaves the info box
			// empty.
			switch (_selectedDifficultyIndex) {
				case 0:
					GUILayout.Label(_easyIcon, _selectorStyle);
					GUILayout.BeginVertical ();
					GUILayout.Label("5 lives and graves are shallow.", _infoStyle);
					GUILayout.Label(" ", _infoStyle);
					GUILayout.EndVertical ();
					break;
				case 1:
					GUILayout.Label(_mediumIcon, _selectorStyle);
					GUILayout.BeginVertical ();
					GUILayout.Label("3 lives and graves are a standard depth.", _infoStyle);
					GUILayout.Label(" ", _infoStyle);
					GUILayout.EndVertical ();
					break;
				case 2:
					GUILayout.Label(_hardIcon, _selectorStyle);
					GUILayout.BeginVertical ();
					GUILayout.Label("1 life, graves are deeper, blessed beacons", _infoStyle);
					GUILayout.Label("are limited and extra ghosts spawn.", _infoStyle);
					GUILayout.EndVertical ();
					break;
			}
			GUILayout.EndHorizontal();
			
			GUILayout.EndVertical ();

			GUILayout.FlexibleSpace ();
			GUILayout.EndHorizontal ();
			GUILayout.FlexibleSpace ();

			GUILayout.EndArea();
		}
	}

	private System.Collections.IEnumerator LoadLevel(string sceneName)
	{
		// The starting volume is kept so that volume follows the fade alpha linearly. For example,
		// with a start of 0.8 and alpha 0.5, the volume is 0.4.
		_musicVolume = _music.volume;
		
		// The scene loads only once the overlay is exactly black and the volume has reached 0. The
		// loop checks once per frame.
		while (_fader.GetScreenOverlayColor() != Color.black || _music.volume > 0){
			_music.volume = Mathf.Lerp(_musicVolume, 0, _fader.GetScreenOverlayColor().a);
			yield return null;
		}

		Application.LoadLevel(sceneName);
	}
    #endregion
}
