/*
 * Draws the in-level HUD: a row of life icons, a minutes:seconds clock and, when enabled, three
 * boss-life slots. Start finds the LevelController on the object tagged "Level", so that object
 * must exist. Update rebuilds the clock strings only when the time changes and steps the boss
 * charging animation. OnGUI draws only while the HUD is enabled, the level has started and the
 * level is not completed.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
	[SerializeField] private Texture _lifeIcon;
	[SerializeField] private Texture _noLifeIcon;
	[SerializeField] private Texture _timeIcon;
	[SerializeField] private Texture _separatorIcon;
	[SerializeField] private Texture _monsterLife;
	[SerializeField] private Texture _monsterNoLife;
	[SerializeField] private Texture[] _monsterCharging;
	[SerializeField] private Font _font;
	
	private string _seconds;
	private string _minutes;
	/// <summary>
	/// Because of -1, the first Update sees a change for any non-negative time and fills _minutes
	/// and _seconds before OnGUI uses them.
	/// </summary>
	private long _totalSeconds = -1;
	
	private bool _showBossLives;
	
	private Rect _areaSize;
	private GUIStyle _livesStyle = new GUIStyle();
	private GUIStyle _monsterLivesStyle = new GUIStyle();
	private GUIStyle _timeIconStyle = new GUIStyle();
	private GUIStyle _minutesStyle = new GUIStyle();
	private GUIStyle _secondsStyle = new GUIStyle();
	private GUIStyle _separatorStyle = new GUIStyle();

	private LevelController _levelController;
	private int _currentWidth;
	private int _currentHeight;
	private int _currentChargeTextureIndex;
	
	public bool ShowBossLives {
		get{
			return _showBossLives;
		}
		set{
			_showBossLives = value;
		}
	}
		
	private void Start()
	{
		SetAreaSize();

		_levelController = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();

		_livesStyle.alignment = TextAnchor.MiddleRight;
		_livesStyle.margin = new RectOffset (10, 10, 10, 10);
		_livesStyle.fixedWidth = 32;

		_monsterLivesStyle.alignment = TextAnchor.MiddleCenter;
		_monsterLivesStyle.margin = new RectOffset (10, 10, 10, 10);
		_monsterLivesStyle.fixedWidth = 48;

		_timeIconStyle.alignment = TextAnchor.MiddleRight;
		_timeIconStyle.margin = new RectOffset (10, 10, 5, 10);
		_timeIconStyle.fixedWidth = 32;

		_minutesStyle.font = _font;
		_minutesStyle.fontSize = 30;
		_minutesStyle.normal.textColor = Color.white;

		_secondsStyle.font = _minutesStyle.font;
		_secondsStyle.fontSize = _minutesStyle.fontSize;
		_secondsStyle.normal.textColor = _minutesStyle.normal.textColor;
		_secondsStyle.fixedWidth = 25;

		_separatorStyle.margin = new RectOffset (5, 5, 0, 0);
	}
	
	private void Update()
	{
		SetAreaSize();

		if (_totalSeconds != _levelController.TimeInSeconds) {
			_totalSeconds = _levelController.TimeInSeconds;
			
			_minutes = (_totalSeconds / 60).ToString();
			// For example, 125 seconds becomes "2" and "05".
			_seconds = (_totalSeconds % 60).ToString().PadLeft(2, '0');
		}
		
		// The animation advances on every second frame and wraps back to the first texture.
		if (ShowBossLives && _levelController.BossRecharging 
			&& Time.frameCount % 2 == 0) {
			_currentChargeTextureIndex++;
			if (_currentChargeTextureIndex >= _monsterCharging.Length) {
				_currentChargeTextureIndex = 0;
			}
		}
	}

	private void SetAreaSize()
	{
		// The area rect is rebuilt only when the resolution changes.
		if (_currentWidth != Screen.width || _currentHeight != Screen.height) {
		  	_currentWidth = Screen.width;
			_currentHeight = Screen.height;
			_areaSize = new Rect (0, 10, Screen.width, Screen.height);
		}
	}
	
	private void OnGUI()
	{
		if (GameController.DisplayHUD && LevelController.Started 
			&& !_levelController.IsLevelCompleted) {
			GUILayout.BeginArea(_areaSize);

			// Information Bar (2 rows)
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace ();
			
			// Player lives
			for (int i= 0; i < GameController.Difficulty.Lives; i++){
				// The first DeathCount slots show lost lives. For example, with Lives 3 and
				// DeathCount 1, the row shows one empty icon and then two full ones.
				if (i >= _levelController.DeathCount) {
					GUILayout.Label (_lifeIcon, _livesStyle);
				} else {
					GUILayout.Label (_noLifeIcon, _livesStyle);
				}
			}
			
			GUILayout.Space (10);
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace ();

            // Clock
			GUILayout.Label (_minutes+":", _minutesStyle);
			GUILayout.Label (_seconds, _secondsStyle);
			GUILayout.Label (_timeIcon, _timeIconStyle);
			GUILayout.Space (10);
			GUILayout.EndHorizontal ();

			// Monster HP
			GUILayout.FlexibleSpace ();
			if (_showBossLives){
				// The boss row is hidden while the game is paused, unless a menu is displayed.
				if (!LevelController.IsPaused || LevelController.IsMenuDisplayed) {
					GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace ();
					GUILayout.BeginHorizontal("box");
					// There are always three slots, and slot i is full when BossLives > i. While
					// the boss is recharging, the highest full slot animates. For example, with
					// BossLives 2: slot 0 is full, slot 1 is charging and slot 2 is empty.
					for (int i=0; i < 3; i++) {
						if (_levelController.BossLives > i) {
							if (_levelController.BossRecharging && 
							    i == _levelController.BossLives-1){
								GUILayout.Label (
									_monsterCharging[_currentChargeTextureIndex], 
									_monsterLivesStyle);
							} else {
								GUILayout.Label (_monsterLife, _monsterLivesStyle);
							}
						} else {
							GUILayout.Label (_monsterNoLife, _monsterLivesStyle);
						}
					}
					GUILayout.EndHorizontal ();
					GUILayout.FlexibleSpace ();
					GUILayout.EndHorizontal ();

					GUILayout.Space (50);
				}
			}
			
			GUILayout.EndArea ();
		}
	}
}
