/*
 * Shows a scrollable grid of levels read from an XML asset, using a separate demo list when
 * GameController.IsDemo is set. Each cell has a screenshot, and completed levels also show best
 * times, treasure counts and difficulty icons. Start builds the styles, loads the screenshots and
 * matches saved progress to levels by scene name. It also counts how many leading levels have
 * progress, and that run length decides which levels are unlocked. Update moves the selection and
 * opens the difficulty selector or a locked notice, while OnGUI draws the grid every frame and
 * lets the mouse select by hovering.
 */
using UnityEngine;
using System.Collections;

public class LevelSelector : MonoBehaviour, IDifficultySelectorCaller {
		
	/// <summary>
	/// Width kept free at the right of each row and the left of the title, so content stays clear
	/// of the vertical scroll bar.
	/// </summary>
	private const int SCROLL_BAR_WIDTH = 15;
	private const float _padding = 50f;
	
	[SerializeField] private GUISkin _skin;
	[SerializeField] private Texture _lockedScreenshot;
	[SerializeField] private Texture _missingScreenshot;
	[SerializeField] private Font _font;
	[SerializeField] private Texture _selectedIcon;
	[SerializeField] private TextAsset _levelsXMLFile;
	[SerializeField] private TextAsset _demoLevelsXMLFile;
	[SerializeField] private Texture _timeIcon;
	[SerializeField] private Texture _secretTreasureFoundIcon;
	[SerializeField] private Texture _secretTreasureMissedIcon;
	[SerializeField] private Texture _treasureIcon;
	[SerializeField] private Texture _goldenShovelFoundIcon;
	[SerializeField] private Texture _easyIcon;
	[SerializeField] private Texture _mediumIcon;
	[SerializeField] private Texture _hardIcon;
	[SerializeField] private AudioClip _movingSound;
	[SerializeField] private AudioClip _notificationSound;
	[SerializeField] private AudioSource _music;
	
	/// <summary>
	/// When false, Update ignores input and OnGUI draws screenshots as labels instead of buttons,
	/// so the grid can't be clicked under an overlay.
	/// </summary>
	private bool _enabled = true;
	private Rect _areaSize;
	private Texture[] _screenshots;
	/// <summary>
	/// Cells per row, set in Start from the area width over a cell's fixed width; a 1280-pixel
	/// screen gives floor(1280/300) = 4.
	/// </summary>
	private int _levelsPerRow = 1;
	private int _selectedLevelIndex;
	private LevelCollection _levels;
	
	private GUIStyle _titleStyle;
	private GUIStyle _rowStyle;
	private GUIStyle _labelStyle;
	private GUIStyle _levelStyle;
	private GUIStyle _selectedLevelStyle;
	private GUIStyle _textStyle;
	private GUIStyle _screenshotStyle;
	private GUIStyle _iconStyle;
	private GUIStyle _secretTreasureIconStyle;
	private GUIStyle _infoStyle;
	private GUIStyle _selectorStyle;
	
	/// <summary>
	/// Saved progress per level, in level order; an entry is null where no record matches that
	/// scene name.
	/// </summary>
	private LevelProgress[] _progress;
	
	private Vector2 _scrollPosition;
	/// <summary>
	/// Mouse position at the last repaint over a cell. It stays zero until the first one, so hover
	/// selection waits for real movement.
	/// </summary>
	private Vector2 _lastMousePosition = Vector2.zero; 
	
	/// <summary>
	/// Tint applied to the whole GUI; its alpha fades toward 0.05 while an overlay is open and back
	/// to 1 after it closes.
	/// </summary>
	private Color _color;

	private bool _selectingDifficulty;
	private bool _displayingNotification;
	
	private CameraFade _cameraFade;
	/// <summary>
	/// When true, every level is drawn and opened as unlocked; nothing here sets it.
	/// </summary>
	private bool _ignoreLock = false;
	
	private DifficultySelector _difficultySelector;
	private SelectorNotification _selectorNotification;
	private float _notifiedTime;
	
	/// <summary>
	/// Latches after one axis step, so holding a direction moves the cursor once. It clears only
	/// when both axes read exactly zero.
	/// </summary>
	private bool _axisInUse = false;
	
	private AudioSource _audioSource;
	
	/// <summary>
	/// Number of levels from the start of the list that all have progress. A level counts as
	/// unlocked once this reaches its UnlockedAfter.
	/// </summary>
	private int _sequeniallyCompletedLevels = 0;
	
	private enum SelectorState {
		ShowLocked,
		HideLocked,
		
		ShowUnlocked,
		HideUnlocked,
		
		ShowDifficulty,
		HideDifficulty
	}
	
	void Start() {
		LevelController.ApplyMusicVolume();
		LevelController.ApplyEffectsVolume();
		
		_color = Color.white;
		
		_difficultySelector = transform.GetComponent<DifficultySelector>();
		_selectorNotification = transform.GetComponent<SelectorNotification>();
		_audioSource = transform.GetComponent<AudioSource>();
		
		_cameraFade = Camera.mainCamera.GetComponent<CameraFade>();
		_cameraFade.SetScreenOverlayColor(Color.black); 
		
		float height = Screen.height;
		float width = Screen.width;
		
		// The area covers the full screen, and x works out to 0 because width equals Screen.width.
		_areaSize = new Rect((Screen.width - width) / 2,	0, width, height);
		
		_titleStyle = new GUIStyle();
		_titleStyle.font = _font;
		_titleStyle.fontSize = 100;
		_titleStyle.fontStyle = FontStyle.Normal;
		_titleStyle.normal.textColor = Color.white;
		_titleStyle.alignment = TextAnchor.MiddleCenter;
		_titleStyle.padding = new RectOffset(SCROLL_BAR_WIDTH, 0, 0, 50);
		
		_rowStyle = new GUIStyle();
		_rowStyle.padding = new RectOffset(0, 0, 0, 30);
		
		_labelStyle = new GUIStyle();
		_labelStyle.font = _font;
		_labelStyle.fontSize = 28;
		_labelStyle.normal.textColor = Color.white;
		_labelStyle.alignment = TextAnchor.MiddleCenter;
		
		_levelStyle = new GUIStyle();
		_levelStyle.padding = new RectOffset(22, 22, 10, 10);
		_levelStyle.alignment = TextAnchor.MiddleCenter;
		_levelStyle.fixedWidth = 300;
		_levelStyle.fixedHeight = 240;
		
		_iconStyle = new GUIStyle();
		_iconStyle.alignment = TextAnchor.MiddleLeft;
		_iconStyle.margin = new RectOffset(5, 0, 0, 0);
		_iconStyle.padding = new RectOffset(10, 0, 0, 0);
		
		_secretTreasureIconStyle = new GUIStyle();
		_secretTreasureIconStyle.alignment = TextAnchor.MiddleLeft;
		_secretTreasureIconStyle.margin = new RectOffset(5, 0, 0, 0);
		_secretTreasureIconStyle.padding = new RectOffset(10, 0, 0, 0);		
		
		_infoStyle = new GUIStyle();
		_infoStyle.font = _font;
		_infoStyle.fontSize = 22;
		_infoStyle.normal.textColor = Color.white;
		_infoStyle.alignment = TextAnchor.MiddleLeft;
		_infoStyle.padding = new RectOffset(0, 0, 0, 0);
		_infoStyle.margin = new RectOffset(0, 0, 0, 0);
		
		_selectorStyle = new GUIStyle();
		_selectorStyle.alignment = TextAnchor.MiddleRight;
		_selectorStyle.fixedWidth = 32;
	
		_textStyle = new GUIStyle();
		_textStyle.normal.textColor = Color.white;
		_textStyle.font = _font;
		_textStyle.fontSize = 30;
		_textStyle.alignment = TextAnchor.MiddleLeft;
		_textStyle.padding = new RectOffset(0, 0, 3, 0);
		_textStyle.margin = new RectOffset(0, 0, 0, 0);
	
		if (GameController.IsDemo) {
			_levels = LevelCollection.Load(_demoLevelsXMLFile.text);
		}
		else {
			_levels = LevelCollection.Load(_levelsXMLFile.text);
		}

		// Each screenshot is loaded from Resources under the level's scene name, and
		// _missingScreenshot fills in when none is found.
		_screenshots = new Texture[_levels.Levels.Count];
		for(int i = 0; i < _levels.Levels.Count; i++) {
			_screenshots[i] = Resources.Load(_levels.Levels[i].SceneName,
				typeof(Texture)) as Texture;
			
			if (_screenshots[i] == null)
				_screenshots[i] = _missingScreenshot;
		}
							
		_progress = new LevelProgress[_levels.Levels.Count];
		for (int i = 0; i < _levels.Levels.Count; i++) {
			// If several records share a scene name, the last match wins.
			foreach (LevelProgress progress in GameController.LevelProgresses) {
				if (progress.SceneName == _levels.Levels[i].SceneName) {
					_progress[i] = progress;
				}
			}
		}

		// The count stops at the first level without progress, so a gap ends the run; progress for
		// levels 0, 1 and 3 gives 2.
		for (int i = 0; i < _progress.Length; i++) {
			if (_progress[i] != null) {
				_sequeniallyCompletedLevels = i + 1;
			}
			else {
				break;
			}
		}
		
		_levelsPerRow = Mathf.FloorToInt(_areaSize.width / _levelStyle.fixedWidth);
		
		_selectedLevelIndex = GameController.LastLevelSelected;
		// A changed run length means new levels were unlocked since the last visit. The
		// announcement is skipped once the run reaches 18 or the end of a shorter list, and the new
		// count is saved so it is announced only once.
		if (_sequeniallyCompletedLevels != GameController.LastNumberOfCompletedLevels &&  
			_sequeniallyCompletedLevels < Mathf.Min(18, _levels.Levels.Count)) {
				
			if (!GameController.IsDemo) {
				ShowUnlockedMessage(_sequeniallyCompletedLevels);
			}
			
			GameController.LastNumberOfCompletedLevels = _sequeniallyCompletedLevels;
			GameController.Save();
			
			// The run length is also the index of the first level not yet completed, so the cursor
			// jumps to it; the check above keeps it inside the list.
			_selectedLevelIndex = _sequeniallyCompletedLevels;
		}

		UpdateScrollBarPosition();
		
		// Fades from the black overlay set above to clear over two seconds.
		_cameraFade.StartFade(Color.clear, 2.0f);
	}

	/// <summary>
	/// Opens or closes the difficulty dialog for the selected level. When the level names a
	/// cutscene, that name is passed in place of the scene name. _selectingDifficulty then freezes
	/// the scroll view and blocks hover selection, and the fade coroutine dims the grid or restores
	/// it.
	/// </summary>
	public void ShowDifficultySelector(bool show) {
		if (show) {
			if (string.IsNullOrEmpty(_levels.Levels[_selectedLevelIndex].Cutscene)) {
				_difficultySelector.Show(_levels.Levels[_selectedLevelIndex].SceneName, _selectedLevelIndex, this, _music, false);
			}
			else {
				_difficultySelector.Show(_levels.Levels[_selectedLevelIndex].Cutscene, _selectedLevelIndex, this, _music, false);
			}
			StartCoroutine(ShowNotificationFade(true, _difficultySelector));
		} else {
			_difficultySelector.Hide();
			StartCoroutine(ShowNotificationFade(false, _difficultySelector));
		}
		
		_selectingDifficulty = show;
	}
		
	/// <summary>
	/// Announces the level at unlockedID, numbered from one, so index 3 shows "4. " and its name.
	/// Unlike ShowLockedMessage, it dims the grid at once: alpha jumps to 0.05 and the notification
	/// is enabled without waiting for a fade. Update hides it after five seconds.
	/// </summary>
	public void ShowUnlockedMessage(int unlockedID) {
		_selectorNotification.ShowUnlocked((unlockedID + 1) + ". " + 
			_levels.Levels[unlockedID].Name, 
			_screenshots[unlockedID]);
		
		_displayingNotification = true;
		_notifiedTime = Time.time;
		_enabled = false;
		
		_color.a = 0.05f;
		_selectorNotification.Enable();
	}
	
	/// <summary>
	/// Passes the selected level and the current run length to the notification, then dims the grid
	/// and enables the notification once the fade ends.
	/// </summary>
	public void ShowLockedMessage() {
		_selectorNotification.ShowLocked(_levels.Levels[_selectedLevelIndex], 
			_sequeniallyCompletedLevels);
		
		StartCoroutine(ShowNotificationFade(true, _selectorNotification));
		
		_displayingNotification = true;
	}
	
	/// <summary>
	/// Also clears _selectingDifficulty. Input comes back only when the fade coroutine brings alpha
	/// back to full.
	/// </summary>
	public void HideNotification() {
		_selectorNotification.Hide();
	    StartCoroutine(ShowNotificationFade(false, _selectorNotification));
		
		_displayingNotification = false;
		_selectingDifficulty = false;
	}
	
	/// <summary>
	/// Showing disables input and lowers alpha by 0.05 per frame until it is 0.05 or less, about 19
	/// frames from 1, and only then enables the selector. Hiding disables the selector first and
	/// re-enables input once alpha is back to at least 1. ResetInputAxes drops the press that
	/// triggered the change, and _notifiedTime restarts the five-second timer in Update.
	/// </summary>
	IEnumerator ShowNotificationFade(bool show, ISelector selector) {		
		Input.ResetInputAxes();
		_notifiedTime = Time.time;
		if (show) {
			_enabled = false;
			while (_color.a > 0.05) {
				_color.a -= 0.05f;
				yield return null; 
			}
			selector.Enable();
		} 
		else {
			selector.Disable();
			while (_color.a < 1.0f) {
				_color.a += 0.05f;
				yield return null; 
			} 
			_enabled = true;
		}		
	}
	
	void Update() {
		if (!GameController.IsDemo) {
			if (_displayingNotification) {
				// Outside demo mode, locked and unlocked notices close themselves five seconds
				// after they were shown.
				if (Time.time - _notifiedTime > 5) {
					HideNotification();
				}
			}
		}
		
		if (_enabled) {
			if (Input.GetAxisRaw("Vertical") < -0.5f && !_axisInUse) {
				_axisInUse = true;
				_audioSource.PlayOneShot(_movingSound);
				// Down moves a full row only if a cell exists there. With 10 levels at 4 per row,
				// index 7 stays put because 11 is past the end.
				if (_selectedLevelIndex + _levelsPerRow < _levels.Levels.Count)
					_selectedLevelIndex += _levelsPerRow;
				
				UpdateScrollBarPosition();
			} else if (Input.GetAxisRaw("Vertical") > 0.5f && !_axisInUse) {
				_axisInUse = true;
				_audioSource.PlayOneShot(_movingSound);
				// Up works the same way; index 2 at 4 per row stays, since 2 - 4 is below zero.
				if (_selectedLevelIndex - _levelsPerRow > -1)
					_selectedLevelIndex -= _levelsPerRow;
				
				UpdateScrollBarPosition();
			} else if (Input.GetAxisRaw("Horizontal") < -0.5f && !_axisInUse) {
				_axisInUse = true;
				_audioSource.PlayOneShot(_movingSound);
				// Left and right step through the list in order and wrap across rows, clamped to
				// the first and last level.
				_selectedLevelIndex--;
				if (_selectedLevelIndex < 0) {
					_selectedLevelIndex = 0;
				}
				
				UpdateScrollBarPosition();
			} else if (Input.GetAxisRaw("Horizontal") > 0.5f && !_axisInUse) {
				_axisInUse = true;
				_audioSource.PlayOneShot(_movingSound);
				_selectedLevelIndex++;
				if (_selectedLevelIndex >= _levels.Levels.Count) {
					_selectedLevelIndex = _levels.Levels.Count - 1;
				}
				
				UpdateScrollBarPosition();
			} else if (Input.GetAxisRaw("Horizontal") == 0 && 
				Input.GetAxisRaw("Vertical") == 0) {
				_axisInUse = false;
			}
			
			if (Input.anyKeyDown) {			
				if (Input.GetButtonDown("Action") || Input.GetButtonDown("Accept")) {
					Input.ResetInputAxes();
					// Uses the same unlock test as OnGUI, so what is drawn as locked can't be
					// opened from the keyboard.
					if (_sequeniallyCompletedLevels >= _levels.Levels[_selectedLevelIndex].UnlockedAfter || _ignoreLock) {
						ShowDifficultySelector(true);
					} else { 
						_audioSource.PlayOneShot(_notificationSound);
						ShowLockedMessage();
					}
				} else if (Input.GetButtonDown("Back")) {
					// The coroutine loads Intro once this fade reaches black and the music is
					// silent.
					_cameraFade.StartFade(Color.black, 2.0f);		
					StartCoroutine(GoBackToIntro());
				}
			}
		}
	}
	
	private IEnumerator GoBackToIntro() {			
		// Waits for both the screen to reach black and the music to fade. Volume drops at 1 per
		// second, so it reaches zero in about one second.
		while(_cameraFade.GetScreenOverlayColor() != Color.black || _music.volume > 0) {
			_music.volume -= Time.deltaTime;
			yield return null;
		}
		Application.LoadLevel("Intro");
	}
	
	private void UpdateScrollBarPosition() {
		// The row comes from integer division; index 9 at 4 per row is row 2, which scrolls to 2 *
		// (240 + 30) = 540 pixels.
		int row = Mathf.CeilToInt((float)(_selectedLevelIndex / _levelsPerRow));
		_scrollPosition = new Vector2(0, row * (_levelStyle.fixedHeight + _rowStyle.padding.bottom));
	}
	
	private LevelProgress GetLevelProgress() {
		foreach (LevelProgress progress in GameController.LevelProgresses) {
			if (progress.SceneName == _levels.Levels[_selectedLevelIndex].SceneName) {
				return progress;
			}
		}
		return null;
	}
	
	private int GetSelectedLevelIndex(string lastLevelPlayed) {
		if (string.IsNullOrEmpty(lastLevelPlayed))	{
			if (_sequeniallyCompletedLevels < 2) {	
				return 0;
			}
			else {
				lastLevelPlayed = GameController.LevelProgresses[_sequeniallyCompletedLevels-1].SceneName;
			}		
		}
		
		for (int i = 0; i < _levels.Levels.Count; i++) {
			if (_levels.Levels[i].SceneName == lastLevelPlayed) {
				return i;
			}
		}
		
		return 0;
	}
	
	void OnGUI() {
		GUI.color = _color;
		GUI.depth = 1;
		GUI.skin = _skin;
			
		// These styles are built by name from the skin set just above, so they are created inside
		// OnGUI on every call.
		_selectedLevelStyle = new GUIStyle("box");
		_selectedLevelStyle.padding = _levelStyle.padding;
		_selectedLevelStyle.fixedWidth = _levelStyle.fixedWidth;
		_selectedLevelStyle.fixedHeight = _levelStyle.fixedHeight;
		
		_screenshotStyle = new GUIStyle("button");
		_screenshotStyle.fixedWidth = 256;
		_screenshotStyle.fixedHeight = 128;
		_screenshotStyle.margin = new RectOffset(22, 22, 10, 10);
	
		GUIStyle crownStyle = new GUIStyle();
		crownStyle.alignment = TextAnchor.LowerLeft;
		crownStyle.padding = new RectOffset(0, 0, 0, 0);
		crownStyle.margin = new RectOffset(0, 0, 0, 0);
		
		GUILayout.BeginArea(_areaSize);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Select Cemetery", 
			_titleStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		// While an overlay is open, the returned scroll position is discarded, so the grid behind
		// it can't be scrolled.
		if (_selectingDifficulty || _displayingNotification)
			GUILayout.BeginScrollView(_scrollPosition, false, false);
		else
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
		
		GUILayout.BeginHorizontal(_rowStyle);
		for (int i = 0; i < _levels.Levels.Count; i++) {
			// Every _levelsPerRow cells the current row is closed, with space for the scroll bar,
			// and a new one begins.
			if (i > 0 && i % _levelsPerRow == 0) {
				GUILayout.FlexibleSpace();
				GUILayout.Space(SCROLL_BAR_WIDTH);
				GUILayout.EndHorizontal();
			
				GUILayout.BeginHorizontal(_rowStyle);
			}
			GUILayout.FlexibleSpace();
			if (i == _selectedLevelIndex) {
				GUILayout.BeginVertical(_selectedLevelStyle);
			} else {
				GUILayout.BeginVertical(_levelStyle);
			}
			
			GUILayout.BeginHorizontal(crownStyle);
			
			// A locked level shows only its number, and a level whose scene is "Bonus" shows its
			// name without one.
			if (_sequeniallyCompletedLevels < _levels.Levels[i].UnlockedAfter && !_ignoreLock) {
				GUILayout.Label((i + 1) + ". locked", 
					_textStyle);
			}
			else {
				if (_levels.Levels[i].SceneName == "Bonus") {
					GUILayout.Label(_levels.Levels[i].Name, 
							_textStyle);
				}
				else {
					GUILayout.Label((i + 1) + ". " + _levels.Levels[i].Name, 
							_textStyle);				
				}
			}
			
			// Shows only the hardest difficulty completed: hard, then medium, then easy.
			if (_progress[i] != null && _sequeniallyCompletedLevels >= _levels.Levels[i].UnlockedAfter) {			
				GUILayout.FlexibleSpace();
				if (_progress[i].CompletedHard) {
					GUILayout.Label (_hardIcon, GUILayout.Width(32));
				}
				else if (_progress[i].CompletedMedium) {
					GUILayout.Label (_mediumIcon, GUILayout.Width(32));
				}
				else if (_progress[i].CompletedEasy) {
					GUILayout.Label (_easyIcon, GUILayout.Width(32));
				}
			}			

			GUILayout.EndHorizontal();
			
			if (_sequeniallyCompletedLevels < _levels.Levels[i].UnlockedAfter && !_ignoreLock) {
				if (_enabled) {
					// A click acts only on the cell that is already selected.
					if (GUILayout.Button(_lockedScreenshot, _screenshotStyle) && _selectedLevelIndex == i) {
						_audioSource.PlayOneShot(_notificationSound);
						ShowLockedMessage();
					}
				} else {
					GUILayout.Label(_lockedScreenshot, _screenshotStyle);
				}
			} else {
				if (_enabled) {
					if (GUILayout.Button(_screenshots[i], _screenshotStyle) && _selectedLevelIndex == i) {
						ShowDifficultySelector(true);
					}	
				} else {
					GUILayout.Label(_screenshots[i], _screenshotStyle);
				}			
			}
			
			// Hover selection uses the rect of the screenshot just drawn and runs only on repaint.
			// The mouse must have moved since the last repaint and no key may be held, so a still
			// mouse doesn't override the keyboard cursor.
			if (Event.current.type == EventType.Repaint) {
				if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) &&
				    !_selectingDifficulty && !_displayingNotification) {
					
				    if (_selectedLevelIndex != i && Event.current.mousePosition != _lastMousePosition && 
						    _lastMousePosition != Vector2.zero && !Input.anyKey) {
	
						_selectedLevelIndex = i;
						_audioSource.PlayOneShot(_movingSound);
					}
					_lastMousePosition = Event.current.mousePosition;
				}
			}
			
			if (_sequeniallyCompletedLevels >= _levels.Levels[i].UnlockedAfter || _ignoreLock) {
				if (_progress[i] != null) {
					GUILayout.BeginHorizontal();
					GUILayout.Label(_timeIcon, _iconStyle);
					if (_progress[i].CompletedHard) {
						// Shows the best time for the hardest completed difficulty, split by 60
						// into minutes and seconds, with seconds padded to two digits.
						GUILayout.Label(_progress[i].TimeBestHard / 60 + ":" + 
							(_progress[i].TimeBestHard % 60).ToString().PadLeft(2, '0'), _infoStyle);
					}
					else if (_progress[i].CompletedMedium) {
						GUILayout.Label(_progress[i].TimeBestMedium / 60 + ":" + 
							(_progress[i].TimeBestMedium % 60).ToString().PadLeft(2, '0'), _infoStyle);
					}
					else if (_progress[i].CompletedEasy) {
						GUILayout.Label(_progress[i].TimeBestEasy / 60 + ":" + 
							(_progress[i].TimeBestEasy % 60).ToString().PadLeft(2, '0'), _infoStyle);
					}
					
					GUILayout.Space(12);
					// The Bonus level shows the golden shovel icon in place of a treasure count.
					if (_levels.Levels[i].SceneName != "Bonus") {
						GUILayout.Label(_treasureIcon, _iconStyle);
						GUILayout.Label(_progress[i].TreasureCollected + "/" + 
							_progress[i].TreasureTotal, _infoStyle);
					}
					else {
						GUILayout.Space(20);
						GUILayout.Label(_goldenShovelFoundIcon, _iconStyle);
					}
					
					if (_levels.Levels[i].HasSecretTreasure) {
						GUILayout.Space(12);
						if (_progress[i].SecretTreasureCollected) {
							GUILayout.Label(_secretTreasureFoundIcon, _iconStyle);
						} else {
							GUILayout.Label(_secretTreasureMissedIcon, _iconStyle);
						}
					}						
					GUILayout.EndHorizontal();
				}
			}
			
			GUILayout.EndVertical();
		}
		
		// Pads the last row with empty cells so it lines up with full rows; 10 levels at 4 per row
		// adds 2.
		if (_levels.Levels.Count % _levelsPerRow != 0) {
			for (int i = 0; i < _levelsPerRow - _levels.Levels.Count % _levelsPerRow; i++) {
				GUILayout.FlexibleSpace();
				GUILayout.BeginVertical(_levelStyle);
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
			}
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.Space(SCROLL_BAR_WIDTH);
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Outside the web player and the editor, the normal quit is cancelled and the current process
	/// is killed directly.
	/// </summary>
	void OnApplicationQuit() {
		if (!Application.isWebPlayer && !Application.isEditor) {
			Application.CancelQuit();
			System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
		    current.Kill();
		}
	}
}
