/*
 * Runs one level from load to exit: Start resets the shared static state, prepares graves,
 * collectables and audio, spawns the player and starts the camera flyover. StartIntro then plays
 * conversations, walks the player in on autopilot, or closes the gates. Each of those paths ends
 * in StartGame, which unpauses play and starts the level timer. Death, skipping the intro, the
 * bonus-level lock and the boss grave count run as coroutines that fade the screen and then
 * respawn the player or load another scene. Other objects call the static members (Pause,
 * safe-zone and random walkable point queries), which depend on Start having run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
public class LevelController : MonoBehaviour
{
	/// <summary>
	/// Used as the path speed during autopilot and, divided by 10, as the autopilot animation
	/// speed.
	/// </summary>
	[SerializeField] private float _diggyIntroSpeed = 4f;
	/// <summary>
	/// Applied to the lantern's light on every spawn, so respawned players get the same range.
	/// </summary>
	[SerializeField] private float _diggyLanternRange = 13.76f;
	[SerializeField] private Transform _audioListener;
	[SerializeField] private Transform _playerPrefab;
	[SerializeField] private Transform _spawnPoint;
	/// <summary>
	/// Target of the intro autopilot, the place a skip teleports to, and the place the player
	/// respawns after a death. A locked bonus level moves it 100 units along negative X.
	/// </summary>
	[SerializeField] private Transform _respawnPoint;
	[SerializeField] private MainGates _mainGates;
	[SerializeField] private Transform _exit;
	[SerializeField] private Camera _mainCamera;
	[SerializeField] private SplineController _flyoverController;
	[SerializeField] private Camera _flyoverCamera;
	[SerializeField] private Transform _flyoverEndPoint;
	[SerializeField] private Color _ambiantColour;
	[SerializeField] private Material _skybox;
	[SerializeField] private Collectable _completedMap;
	[SerializeField] private AudioClip _desecratedSound;
	[SerializeField] private AudioClip _completedSound;
	[SerializeField] private AudioClip _gameOverSound;
	[SerializeField] private float _delayMusic;
	/// <summary>
	/// When true, the flyover stays paused until the last conversation ends, and music volume is
	/// restored there instead of in StartGame.
	/// </summary>
	[SerializeField] private bool _converationThenFlyover;
	/// <summary>
	/// When true, the camera switch from flyover to main happens in StartIntro; otherwise it
	/// happens in CloseGates.
	/// </summary>
	[SerializeField] private bool _delayIntroTillAfterFlyover = true;
	[SerializeField] private ConversationController[] _conversations;
	/// <summary>
	/// When true, the gates are never closed, their collider stays disabled once play starts, and
	/// the required-treasure check never opens them.
	/// </summary>
	[SerializeField] private bool _leaveGateOpen;
	[SerializeField] private bool _TorchesOffUponDesecration;
	[SerializeField] private TorchLight[] _torches;
	[SerializeField] private bool _startDesecrated;
	[SerializeField] private Show3DBook _bonusBook;
	[SerializeField] private AudioClip _bonusLockedSound;
	[SerializeField] private string[] _tullyTips;
	/// <summary>
	/// Input sequence that CheatCheck matches one entry per press. Each entry must be one of the
	/// direction or button names it compares against, or the sequence can never complete.
	/// </summary>
	private string[] _squence = new string[] 
	{
		"up",
		"up",
		"down",
		"down",
		"left",
		"right",
		"left",
		"right",
		"crouch",
		"action"
	};
	private bool _collectedRequiredTreasure;
	private Transform _ragDoll;
	private Transform _deathCamera;
	private Transform _killer;
	private Menu _menu;
	private WeatherController _weatherController;
	private MusicController _musicController;
	private SecretTreasureController _secretTreasureController;
	private bool _newTimeRecord;
	private CameraFade _cameraFade;
	private BossController _bossController;
	private ZoomZoneController _zoomZoneController;
	private SoundEffectController _soundEffectController;
	/// <summary>
	/// The static fields below survive scene loads, so Start resets them for each new level.
	/// </summary>
	private static int _deathCount;
	private static bool _dead;
	private static bool _levelStarted;
	private static bool _levelCompleted;
	private static bool _isMenuDisplayed;
	private static bool _isBookDisplayed;
	/// <summary>
	/// Built in Start; both random walkable point methods pass it to nearest-node queries, so they
	/// need Start to have run.
	/// </summary>
	private static NNConstraint _walkableConstraint;
	private static long _timeInSeconds;
	private static bool _isPaused;
	/// <summary>
	/// Filled in Start and read by IsPositionInSafeZone.
	/// </summary>
	private static SafeZone[] _safeZones;
	private int _currentConversation;
	private bool _bonusLevelUnlocked;
	/// <summary>
	/// Index of the next expected entry in _squence; when it reaches the array length, the cheat
	/// toggles.
	/// </summary>
	private int _currentCheatIndex;
	/// <summary>
	/// Latch so a held stick counts as one press; it clears only when both raw axes read exactly
	/// zero.
	/// </summary>
	private bool _axisInUse;
	/// <summary>
	/// Static so that static methods such as Pause can reach the current player. SpawnPlayer
	/// replaces it on each spawn.
	/// </summary>
	private static Transform _player = null;
	public string[] TullyTips
	{
		get
		{
			return _tullyTips;
		}
	}
	public static bool IsPaused
	{
		get
		{
			return _isPaused;
		}
	}
	public static bool IsCompleted
	{
		get
		{
			return _levelCompleted;
		}
	}
	public bool MainGatesOpen
	{
		get
		{
			return _mainGates.IsOpen;
		}
	}
	public Camera MainCamera
	{
		get
		{
			return _mainCamera;
		}
	}
	public Camera FlyoverCamera
	{
		get
		{
			return _flyoverCamera;
		}
	}
	public bool NewTimeRecord
	{
		get
		{
			return _newTimeRecord;
		}
	}
	public SplineController FlyoverController
	{
		get
		{
			return _flyoverController;
		}
	}
	public static bool Started
	{
		get
		{
			return _levelStarted;
		}
	}
	public Color AmbiantColour
	{
		get
		{
			return _ambiantColour;
		}
	}
	public static bool IsPlayerDead
	{
		get
		{
			return _dead;
		}
	}
	public static bool IsMenuDisplayed
	{
		get
		{
			return _isMenuDisplayed;
		}
		set
		{
			_isMenuDisplayed = value;
		}
	}
	public static bool IsBookDisplayed
	{
		get
		{
			return _isBookDisplayed;
		}
		set
		{
			_isBookDisplayed = value;
		}
	}
	public bool IsLevelCompleted
	{
		get
		{
			return _levelCompleted;
		}
	}
	public bool CollectedRequiredTreasure
	{
		get
		{
			return _collectedRequiredTreasure;
		}
		set
		{
			_collectedRequiredTreasure = value;
		}
	}
	public int DeathCount
	{
		get
		{
			return _deathCount;
		}
	}
	public long TimeInSeconds
	{
		get
		{
			return _timeInSeconds;
		}
	}
	public bool InZoomZone
	{
		get
		{
			return _zoomZoneController.InZone;
		}
	}
	public SecretTreasureController SecretTreasureController
	{
		get
		{
			return _secretTreasureController;
		}
	}
	/// <summary>
	/// Reports 0 when Start found no object tagged BossController.
	/// </summary>
	public int BossLives
	{
		get
		{
			if (_bossController == null)
			{
				return 0;
			}
			return _bossController.Lives;
		}
	}
	public bool BossRecharging
	{
		get
		{
			if (_bossController == null)
			{
				return false;
			}
			return _bossController.IsRecharging;
		}
	}

	/// <summary>
	/// Pauses the game, then takes the first path that applies: conversations, autopilot walk-in
	/// when spawn and respawn points are more than 1 unit apart, straight to StartGame when the
	/// gate stays open, or else closing the gates. For example, points 0.5 apart with the gate not
	/// left open lead to CloseGates.
	/// </summary>
	public void StartIntro()
	{
		if (!_levelStarted)
		{
			Pause(true);
			if (_delayIntroTillAfterFlyover)
			{
				_flyoverCamera.enabled = false;
				_mainCamera.enabled = true;
				// Rain and lightning move under the main camera, so they follow it once the
				// flyover camera is off.
				_weatherController.Rain.parent = _mainCamera.transform;
				_weatherController.LightningLight.parent = _mainCamera.transform;
			}
			if (_conversations != null && _conversations.Length > 0)
			{
				foreach (ConversationController conversation in _conversations)
				{
					// ConversationFinished advances through the array, so subscribing every
					// conversation chains them in order.
					conversation.ConversationComplete += ConversationFinished;
				}
				_conversations[_currentConversation].Go();
				_musicController.ReduceVolume();
			}
			else if (Vector3.Distance(_spawnPoint.position, _respawnPoint.position) > 1f)
			{
				DiggyAutoPilot();
			}
			else if (_leaveGateOpen)
			{
				StartGame();
			}
			else
			{
				CloseGates();
			}
		}
	}
	/// <summary>
	/// Sends the player toward the respawn point under AI control. In the Bonus scene canMove is
	/// not set here; BonusLevelStuff and ExitBonusLevel decide when the player may move.
	/// </summary>
	private void DiggyAutoPilot()
	{
		_weatherController.ThunderAndLightning = true;
		DiggyAIPath aiPath = _player.GetComponent<DiggyAIPath>();
		aiPath.target = _respawnPoint;
		if (Application.loadedLevelName != "Bonus")
		{
			aiPath.canMove = true;
		}
		aiPath.canSearch = true;
		aiPath.speed = _diggyIntroSpeed;
		_player.GetComponent<DiggyController>().AutoPilot = true;
		// With the default speed of 4 this gives 0.4; speeds of 10 or more clamp to 1.
		_player.GetComponent<DiggyController>().AutoPilotAnimationSpeed = Mathf.Clamp01(_diggyIntroSpeed/10f);
	}
	/// <summary>
	/// Each completion starts the next conversation. After the last one, the player camera is
	/// enabled and the autopilot walk begins.
	/// </summary>
	private void ConversationFinished()
	{
		if (_currentConversation >= _conversations.Length - 1)
		{
			_player.GetComponent<DiggyCamera>().enabled = true;
			DiggyAutoPilot();
			if (_converationThenFlyover)
			{
				_flyoverController.Pause = false;
				_musicController.NormalVolume();
			}
		}
		else
		{
			_currentConversation++;
			_conversations[_currentConversation].Go();
		}
	}
	/// <summary>
	/// Runs once per level. It unpauses the game, starts the one-second timer, sets the gate
	/// collider, enables safe zones and applies an optional immediate desecration.
	/// </summary>
	public void StartGame()
	{
		if (!_levelStarted)
		{
			_weatherController.ThunderAndLightning = true;
			_player.GetComponent<DiggyController>().AutoPilot = false;
			Pause(false);
			// Counts elapsed play seconds; IncrementTime skips paused seconds.
			InvokeRepeating("IncrementTime", 1f, 1f);
			_levelStarted = true;
			_mainGates.collider.enabled = !_leaveGateOpen;
			EnableSafeZones();
			_soundEffectController.enabled = true;
			if (_startDesecrated)
			{
				Desecration();
			}
			if (!_converationThenFlyover)
			{
				_musicController.NormalVolume();
			}
			// Rescans the pathfinding graph inside the gate collider's bounds after the collider
			// was toggled, so paths match the gate's current state.
			AstarPath.active.UpdateGraphs(_mainGates.collider.bounds);
		}
	}
	/// <summary>
	/// Polls once per frame until the gates report closed, or at once if they are left open, then
	/// starts the game.
	/// </summary>
	private IEnumerator WaitForGatesToClose()
	{
		while (_mainGates.IsOpen && !_leaveGateOpen)
		{
			yield return null;
		}
		StartGame();
	}
	public void CloseGates()
	{
		if (!_delayIntroTillAfterFlyover)
		{
			_flyoverCamera.enabled = false;
			_mainCamera.enabled = true;
			_weatherController.Rain.parent = _mainCamera.transform;
			_weatherController.LightningLight.parent = _mainCamera.transform;
		}
		// Passes true here, while the skip path passes false.
		if (!_leaveGateOpen) _mainGates.CloseGates(true);
		StartCoroutine(WaitForGatesToClose());
	}
	public void StartRain()
	{
		_weatherController.StartRain();
	}
	/// <summary>
	/// Turns on the secret treasure only when every required piece is collected. With several
	/// pieces, they are reset to uncollected and replaced by the single completed map. For example,
	/// three pieces all collected gives the "map complete" notice; a level with one piece gives
	/// "map found".
	/// </summary>
	public void MapPieceFound()
	{
		bool allCollected = true;
		foreach (Collectable piece in _secretTreasureController.RequiredMapPieces)
		{
			if (!piece.Collected)
			{
				allCollected = false;
				break;
			}
		}
		_secretTreasureController.Enabled = allCollected;
		if (allCollected)
		{
			if (_secretTreasureController.RequiredMapPieces.Count > 1)
			{
				foreach (Collectable piece in _secretTreasureController.RequiredMapPieces)
				{
					piece.Collected = false;
				}
				_completedMap.Collected = true;
				Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("map complete, follow it", "to find the lost key", 4f);
			}
			else
			{
				Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("map found, follow it", "to find the lost key", 4f);
			}
		}
	}
	/// <summary>
	/// Render settings are applied in Awake, before any Start in the scene runs.
	/// </summary>
	private void Awake()
	{
		RenderSettings.ambientLight = _ambiantColour;
		RenderSettings.skybox = _skybox;
	}
	/// <summary>
	/// The order matters: controllers are looked up before grave and volume setup, which read the
	/// weather and treasure controllers. The player spawns before the bonus setup, which uses
	/// _player.
	/// </summary>
	private void Start()
	{
		_cameraFade = _mainCamera.GetComponent<CameraFade>();
		_cameraFade.SetScreenOverlayColor(Color.black);
		_cameraFade.StartFade(Color.clear, 3f);
		_menu = transform.GetComponent<Menu>();
		GameObject boss = GameObject.FindGameObjectWithTag("BossController");
		if (boss != null)
		{
			_bossController = boss.GetComponent<BossController>();
		}
		_weatherController = transform.GetComponent<WeatherController>();
		_secretTreasureController = transform.GetComponentInChildren<SecretTreasureController>();
		_musicController = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicController>();
		_zoomZoneController = transform.GetComponent<ZoomZoneController>();
		_soundEffectController = transform.GetComponent<SoundEffectController>();
		ApplyMusicVolume();
		ApplyEffectsVolume();
		ApplySpeechVolume();
		ApplyGraveDepthsAndShadows();
		AllocateRandomCollectablesAndSetupMapPieces();
		// These statics carry over from the previous scene, so each is reset here.
		_isMenuDisplayed = false;
		_deathCount = 0;
		_dead = false;
		_levelStarted = false;
		_levelCompleted = false;
		_isPaused = false;
		_timeInSeconds = 0L;
		_safeZones = GetSafeZones();
		// Matches only walkable nodes at any distance.
		_walkableConstraint = new NNConstraint();
		_walkableConstraint.constrainWalkability = true;
		_walkableConstraint.walkable = true;
		_walkableConstraint.constrainDistance = false;
		SpawnPlayer(_spawnPoint);
		if (_delayIntroTillAfterFlyover)
		{
			// The flyover ends where the gameplay camera starts, so the handover does not jump.
			_flyoverEndPoint.position = _mainCamera.transform.position;
			_flyoverEndPoint.rotation = _mainCamera.transform.rotation;
		}
		if (Application.loadedLevelName == "Bonus")
		{
			BonusLevelStuff();
		}
		// Stays off during the flyover. StartIntro, CloseGates or the skip turns it back on.
		_mainCamera.enabled = false;
		_flyoverController.StartFlyover(_delayIntroTillAfterFlyover, _converationThenFlyover);
		if (!_delayIntroTillAfterFlyover)
		{
			StartIntro();
		}
		_musicController.Play(_delayMusic);
		// The game stays paused until StartGame unpauses it (StartIntro may already have).
		if (!_levelStarted) Pause(true);
	}
	/// <summary>
	/// Counts saved levels whose secret treasure was collected. With 18 or more, the bonus intro
	/// opens the gates and adds two flyover points. Otherwise the player is sent out; for example,
	/// 15 keys gives ExitBonusLevel(3).
	/// </summary>
	private void BonusLevelStuff()
	{
		int keysFound = 0;
		foreach (LevelProgress progress in GameController.LevelProgresses)
		{
			if (progress.SecretTreasureCollected)
			{
				keysFound++;
			}
		}
		_bonusLevelUnlocked = (keysFound >= 18);
		if (_bonusLevelUnlocked)
		{
			_flyoverController.Duration = 15f;
			_mainGates.animation.Play();
			_mainGates.GetComponent<AudioSource>().Play();
			// Two spline points at the same local spot and yaw, the second about 4.4 units higher.
			GameObject firstPoint = new GameObject("1");
			firstPoint.transform.parent = _flyoverController.SplineRoot.transform;
			firstPoint.transform.localPosition = new Vector3(-37.90961f, 6.134674f, 30.70918f);
			firstPoint.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
			GameObject secondPoint = new GameObject("2");
			secondPoint.transform.parent = _flyoverController.SplineRoot.transform;
			secondPoint.transform.localPosition = new Vector3(-37.90961f, 10.53459f, 30.70918f);
			secondPoint.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
			_player.GetComponent<AIPath>().canMove = true;
			return;
		}
		// Locked: no flyover, no follow camera, and the respawn target moved away so the player
		// walks off once allowed to move.
		_flyoverController.Duration = 0f;
		_player.GetComponent<DiggyCamera>().enabled = false;
		_respawnPoint.position = _player.transform.position + new Vector3(-100f, 0f, 0f);
		_bonusBook.Parent = _mainCamera.transform;
		StartCoroutine(ExitBonusLevel(18 - keysFound));
	}
	/// <summary>
	/// Waits 1 s, shows how many keys are missing, waits 2 s and opens the book. It then polls each
	/// second until the book is shown, lets the player walk, fades to black over 4 s and loads the
	/// level selector. A count of 1 reads "1 more lost key needed"; 3 reads "3 more lost keys
	/// needed".
	/// </summary>
	private IEnumerator ExitBonusLevel(int keysNeeded)
	{
		yield return new WaitForSeconds(1f);
		_mainCamera.GetComponent<Notification>().ShowNotifcation(keysNeeded + " more lost key" + ((keysNeeded > 1) ? "s" : string.Empty) + " needed", 2f, _bonusLockedSound);
		yield return new WaitForSeconds(2f);
		_bonusBook.Trigger();
		while (!_bonusBook.Shown)
		{
			yield return new WaitForSeconds(1f);
		}
		_player.GetComponent<AIPath>().canMove = true;
		_cameraFade.StartFade(Color.black, 4f);
		while (_cameraFade.GetScreenOverlayColor() != Color.black)
		{
			yield return new WaitForSeconds(1f);
		}
		Application.LoadLevel("LevelSelector");
	}
	/// <summary>
	/// Leaves the game-over notice up for 4 s, fades to black, then reloads the boss scene by name.
	/// </summary>
	private IEnumerator RestartBossLevel()
	{
		yield return new WaitForSeconds(4f);
		_cameraFade.StartFade(Color.black, 4f);
		while (_cameraFade.GetScreenOverlayColor() != Color.black)
		{
			yield return new WaitForSeconds(1f);
		}
		Application.LoadLevel("18. Pentergram");
	}
	private void IncrementTime()
	{
		if (!IsPaused)
		{
			_timeInSeconds++;
		}
	}
	private void HideBooks()
	{
		foreach (ShowBook showBook in FindObjectsOfType(typeof(ShowBook)))
		{
			if (showBook != null && showBook.Visible)
			{
				showBook.Visible = false;
			}
		}
	}
	private void Update()
	{
		// The cursor shows only while the menu is up, or always in the editor.
		Screen.showCursor = (_isMenuDisplayed || Application.isEditor);
		if (Input.GetKeyDown(KeyCode.F11))
		{
			GameController.DisplayHUD = !GameController.DisplayHUD;
		}
		CheatCheck();
		if (!_levelStarted)
		{
			// Before the level starts, any of these buttons skips the flyover and intro.
			if (Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept"))
			{
				StartCoroutine(SkipFlyoverAndIntro());
			}
		}
		else if (!_isMenuDisplayed && !_levelCompleted && Input.GetButtonDown("Menu") && !IsPaused)
		{
			HideBooks();
			_isMenuDisplayed = true;
			_menu.ShowMenu(true);
			Pause(true);
			// Clears input so the Menu press is not read again by other scripts this frame.
			Input.ResetInputAxes();
		}
		if (_player != null)
		{
			// Audio is heard from the player's position, not the camera's.
			_audioListener.position = _player.position;
		}
	}
	private void CheatCheck()
	{
		// The toggle fires on the next frame after the last input in the sequence is matched, and
		// only once the level has started (until then the matched sequence waits here). The index
		// then restarts at 0.
		if (_currentCheatIndex >= _squence.Length)
		{
			if (!_levelStarted) return;
			GameController.Invincible = !GameController.Invincible;
			_mainCamera.GetComponent<Notification>().ShowNotifcation(new string[]
			{
				"god mode:" + 
				((!GameController.Invincible) ? "off" : "on")
			}, 1f, true, _desecratedSound);
			_currentCheatIndex = 0;
			return;
		}
		// Each direction branch sets the latch, then either advances on a match or resets to 0.
		// For example, with the index expecting "down", pushing down moves to the next entry and
		// pushing up restarts the sequence.
		if (Input.GetAxisRaw("Vertical") < -0.5f && !_axisInUse)
		{
			_axisInUse = true;
			if (_squence[_currentCheatIndex] == "down")
			{
				_currentCheatIndex++;
				return;
			}
			_currentCheatIndex = 0;
			return;
		}
		else if (Input.GetAxisRaw("Vertical") > 0.5f && !_axisInUse)
		{
			_axisInUse = true;
			if (_squence[_currentCheatIndex] == "up")
			{
				_currentCheatIndex++;
				return;
			}
			_currentCheatIndex = 0;
			return;
		}
		else if (Input.GetAxisRaw("Horizontal") < -0.5f && !_axisInUse)
		{
			_axisInUse = true;
			if (_squence[_currentCheatIndex] == "left")
			{
				_currentCheatIndex++;
				return;
			}
			_currentCheatIndex = 0;
			return;
		}
		else
		{
			if (Input.GetAxisRaw("Horizontal") > 0.5f && !_axisInUse)
			{
				_axisInUse = true;
				if (_squence[_currentCheatIndex] == "right")
				{
					_currentCheatIndex++;
				}
				else
				{
					_currentCheatIndex = 0;
				}
			}
			else if (Input.GetAxisRaw("Horizontal") == 0f && Input.GetAxisRaw("Vertical") == 0f)
			{
				_axisInUse = false;
			}
			// Buttons are read only when no direction is latched and some key went down this
			// frame. The first held button in the order Action, Look, Inventory, Crouch decides
			// the outcome.
			if (!_axisInUse && Input.anyKeyDown)
			{
				if (Input.GetButton("Action"))
				{
					if (_squence[_currentCheatIndex] == "action")
					{
						_currentCheatIndex++;
					}
					else
					{
						_currentCheatIndex = 0;
					}
				}
				else if (Input.GetButton("Look"))
				{
					if (_squence[_currentCheatIndex] == "look")
					{
						_currentCheatIndex++;
					}
					else
					{
						_currentCheatIndex = 0;
					}
				}
				else if (Input.GetButton("Inventory"))
				{
					if (_squence[_currentCheatIndex] == "inventory")
					{
						_currentCheatIndex++;
					}
					else
					{
						_currentCheatIndex = 0;
					}
				}
				else if (Input.GetButton("Crouch"))
				{
					if (_squence[_currentCheatIndex] == "crouch")
					{
						_currentCheatIndex++;
					}
					else
					{
						_currentCheatIndex = 0;
					}
				}
			}
		}
	}
	/// <summary>
	/// In the Bonus scene this works only when the level is unlocked. It cancels the autopilot and
	/// spline, fades to black over 1 s, skips the current conversation and places player and camera
	/// at their end poses. It then closes the gates without the delayed path and fades back in.
	/// </summary>
	private IEnumerator SkipFlyoverAndIntro()
	{
		if (Application.loadedLevelName != "Bonus" || _bonusLevelUnlocked)
		{
			_player.GetComponent<DiggyAIPath>().Cancel();
			_flyoverCamera.GetComponent<SplineController>().Cancel();
			_cameraFade.StartFade(Color.black, 1f);
			while (_cameraFade.GetScreenOverlayColor() != Color.black)
			{
				yield return null;
			}
			if (_conversations != null && _conversations.Length > 0)
			{
				_conversations[_currentConversation].Skip();
			}
			_player.position = _respawnPoint.position;
			_player.rotation = _respawnPoint.rotation;
			_player.GetComponent<DiggyController>().UpdateMoveDirection();
			_mainCamera.transform.position = _flyoverEndPoint.position;
			if (!_leaveGateOpen) _mainGates.CloseGates(false);
			_cameraFade.StartFade(Color.clear, 1f);
			_flyoverCamera.enabled = false;
			_mainCamera.enabled = true;
			// Conversation partners flagged to be destroyed on finish are removed here, because
			// their conversations end early.
			foreach (ConversationController conversation in _conversations)
			{
				if (conversation.Other != null && conversation.DestroyOnFinish)
				{
					Destroy(conversation.Other.gameObject);
				}
			}
			// The local pose is saved and reapplied after reparenting, so the rain keeps its old
			// offset relative to the new parent.
			Vector3 localRainPosition = _weatherController.Rain.localPosition;
			Quaternion localRainRotation = _weatherController.Rain.localRotation;
			_weatherController.Rain.parent = _mainCamera.transform;
			_weatherController.Rain.localPosition = localRainPosition;
			_weatherController.Rain.localRotation = localRainRotation;
			_weatherController.LightningLight.parent = _mainCamera.transform;
			// Zeroing the delay makes later music calls start without waiting.
			_delayMusic = 0f;
			StartGame();
		}
	}
	/// <summary>
	/// Runs after Update, so the menu flag clears only when Back or Menu is released while the menu
	/// is hidden.
	/// </summary>
	private void LateUpdate()
	{
		if (!_menu.Visible)
		{
			if (Input.GetButtonUp("Back") || Input.GetButtonUp("Menu"))
			{
				_isMenuDisplayed = false;
			}
		}
	}
	/// <summary>
	/// Acts only while no ragdoll exists and both the stored and passed players exist. It swaps the
	/// player for a ragdoll, destroys player and lantern, and starts the death sequence. Further
	/// calls log instead.
	/// </summary>
	public void Died(Transform player, Transform killer, Transform lantern, Transform ragDoll, AudioClip deathSound, Transform deathCamera)
	{
		if (_ragDoll != null)
		{
			Debug.Log("Already ragdoll");
		}
		if (_player != null && player != null && _ragDoll == null)
		{
			_ragDoll = (Transform)Instantiate(ragDoll, player.position, player.rotation);
			Camera.mainCamera.audio.PlayOneShot(deathSound, 1f);
			Destroy(lantern.gameObject);
			Destroy(player.gameObject);
			if (_weatherController.IsFoggy)
			{
				_ragDoll.GetComponentInChildren<ShadowVolumeSource>().ShadowColor = new Color(0f, 0f, 0f, _weatherController.ShadowStrengthInFog);
			}
			_killer = killer;
			_deathCamera = deathCamera;
			StartCoroutine(DeathFadeOut());
			_deathCount++;
		}
	}
	/// <summary>
	/// Enemies are put to sleep before the progress is saved.
	/// </summary>
	public void LevelComplete(LevelProgress progress)
	{
		GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>().SleepAllEnemies();
		_levelCompleted = true;
		GameController.SaveLevel(progress);
	}
	public void ExitLevel()
	{
		Application.LoadLevel("LevelSelector");
	}
	/// <summary>
	/// Starts from the saved entry for this scene (the last match if several) or a new one, then
	/// fills in this run's counts. The Bonus scene is forced to 1 of 1 treasure.
	/// </summary>
	public LevelProgress GetLevelProgress()
	{
		LevelProgress result = new LevelProgress();
		foreach (LevelProgress progress in GameController.LevelProgresses)
		{
			if (progress.SceneName == Application.loadedLevelName)
			{
				result = progress;
			}
		}
		result.HasSecretTreasure = _secretTreasureController.HasSecretTreasure;
		int treasureTotal = 0;
		int treasureCollected = 0;
		int gravesDug = 0;
		GameObject[] graves = GameObject.FindGameObjectsWithTag("Grave");
		foreach (GameObject grave in graves)
		{
			GraveProperties properties = grave.GetComponent<GraveProperties>();
			if (properties.HasBeenDug)
			{
				gravesDug++;
			}
			foreach (Collectable collectable in properties.Contents)
			{
				if (collectable.Type == Collectable.CollectableType.Treasure)
				{
					treasureTotal++;
					if (collectable.Collected)
					{
						treasureCollected++;
					}
				}
			}
		}
		if (Application.loadedLevelName == "Bonus")
		{
			treasureTotal = 1;
			treasureCollected = 1;
		}
		result.SceneName = Application.loadedLevelName;
		result.GravesTotal = graves.Length;
		result.GravesDug = gravesDug;
		result.TreasureTotal = treasureTotal;
		result.TreasureCollected = treasureCollected;
		// Once saved as collected, the secret treasure stays collected.
		if (!result.SecretTreasureCollected)
		{
			result.SecretTreasureCollected = _secretTreasureController.TreasureCollected;
		}
		result.TimesDied = _deathCount;
		result.TimeLast = _timeInSeconds;
		switch (GameController.Difficulty.ID)
		{
		case 0:
			result.CompletedEasy = true;
			// A best time of 0 means none recorded yet. For example, a best of 120 s and this run
			// of 95 s sets a new record and NewTimeRecord.
			if (result.TimeBestEasy == 0L || _timeInSeconds < result.TimeBestEasy)
			{
				_newTimeRecord = true;
				result.TimeBestEasy = _timeInSeconds;
			}
			break;
		case 1:
			result.CompletedMedium = true;
			if (result.TimeBestMedium == 0L || _timeInSeconds < result.TimeBestMedium)
			{
				_newTimeRecord = true;
				result.TimeBestMedium = _timeInSeconds;
			}
			break;
		case 2:
			result.CompletedHard = true;
			if (result.TimeBestHard == 0L || _timeInSeconds < result.TimeBestHard)
			{
				_newTimeRecord = true;
				result.TimeBestHard = _timeInSeconds;
			}
			break;
		}
		return result;
	}
	/// <summary>
	/// After 2 s, places a copy of the death camera 0.5 units above the graph node nearest the
	/// ragdoll, facing the killer. When deaths reach the difficulty's lives (for example the 3rd
	/// death with 3 lives), it ends the game with the menu. Otherwise it fades out over 3 s,
	/// respawns the player and fades back in.
	/// </summary>
	private IEnumerator DeathFadeOut()
	{
		yield return new WaitForSeconds(2f);
		Node n = (Node)AstarPath.active.GetNearest(_ragDoll.position);
		Vector3 position = (Vector3)n.position;
		position.y += 0.5f;
		Transform deathCamera = (Transform)Instantiate(_deathCamera, position, _ragDoll.rotation);
		if (_ragDoll != null)
		{
			Destroy(_ragDoll.gameObject);
		}
		deathCamera.LookAt(_killer);
		if (_deathCount >= GameController.Difficulty.Lives)
		{
			_musicController.Stop();
			Camera.mainCamera.audio.PlayOneShot(_gameOverSound);
			_dead = true;
			_isMenuDisplayed = true;
			_menu.ShowMenu(true);
		}
		else
		{
			transform.GetComponent<SoundEffectController>().PlayRandomSound();
			yield return new WaitForSeconds(2f);
			_cameraFade.StartFade(Color.black, 3f);
			while (_cameraFade.GetScreenOverlayColor() != Color.black)
			{
				yield return null;
			}
			if (_ragDoll != null)
			{
				Destroy(_ragDoll.gameObject);
			}
			if (deathCamera != null)
			{
				Destroy(deathCamera.gameObject);
			}
			SpawnPlayer(_respawnPoint);
			_cameraFade.StartFade(Color.clear, 3f);
		}
	}
	/// <summary>
	/// Does nothing when the state is unchanged, so enemies are enabled or disabled only on a real
	/// change. It needs an object tagged EnemyController in the scene.
	/// </summary>
	public static void Pause(bool pause)
	{
		if (_isPaused != pause)
		{
			_isPaused = pause;
			if (_player != null)
			{
				_player.GetComponent<DiggyController>().IsControllable = !pause;
			}
			if (pause)
			{
				GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>().DisableAllEnemies();
			}
			else
			{
				GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>().EnableAllEnemies();
			}
		}
	}
	public static void ApplyMusicVolume()
	{
		ApplyMusicVolume(false);
	}
	public static void ApplyMusicVolume(bool half)
	{
		GameObject music = GameObject.FindGameObjectWithTag("Music");
		if (music != null)
		{
			// Stored levels run 0 to 10. The default 3 gives 0.3, or 0.15 when halved.
			music.GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("MusicVolume", 3) / (float)(half ? 20 : 10);
		}
		else
		{
			Debug.LogWarning("No music source found");
		}
	}
	public static void ApplySpeechVolume()
	{
		GameObject dialogue = GameObject.FindGameObjectWithTag("Dialogue");
		if (dialogue != null)
		{
			// The default 10 gives full volume.
			dialogue.GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("SpeechVolume", 10) / 10f;
		}
		else if (Application.loadedLevelName != "Intro")
		{
			Debug.LogWarning("No dialogue source found");
		}
	}
	/// <summary>
	/// Sets every audio source except those tagged Music, Dialogue or Rain. The default setting 6
	/// gives 0.6.
	/// </summary>
	public static void ApplyEffectsVolume()
	{
		foreach (AudioSource audioSource in FindSceneObjectsOfType(typeof(AudioSource)))
		{
			if (audioSource != null && audioSource.transform.tag != "Music" && audioSource.transform.tag != "Dialogue" && audioSource.transform.tag != "Rain")
			{
				audioSource.volume = PlayerPrefs.GetInt("EffectsVolume", 6) / 10f;
			}
		}
	}
	/// <summary>
	/// Scales each grave's depth by the difficulty multiplier, truncating to an int; for example 5
	/// × 1.5 gives 7. The golden shovel doubles the dig rate. Each call scales the values again, so
	/// Start calls it only once.
	/// </summary>
	private void ApplyGraveDepthsAndShadows()
	{
		foreach (GameObject grave in GameObject.FindGameObjectsWithTag("Grave"))
		{
			GraveProperties properties = grave.GetComponent<GraveProperties>();
			properties.Depth = (int)(properties.Depth * GameController.Difficulty.GraveDepthMultipler);
			if (GameController.CollectedGoldenShovel)
			{
				properties.PercentPerDig *= 2;
			}
			if (_weatherController.IsFoggy && properties.LookingLight != null)
			{
				properties.LookingLight.GetComponent<ShadowVolumeSource>().ShadowColor = new Color(0f, 0f, 0f, _weatherController.ShadowStrengthInFog);
			}
		}
		if (_secretTreasureController.HasSecretTreasure)
		{
			_secretTreasureController.GraveProperties.Depth = (int)(_secretTreasureController.GraveProperties.Depth * GameController.Difficulty.GraveDepthMultipler);
			if (GameController.CollectedGoldenShovel)
			{
				_secretTreasureController.GraveProperties.PercentPerDig *= 2;
			}
		}
	}
	/// <summary>
	/// Touches only AudioSources on the object itself, not on its children.
	/// </summary>
	public static void ApplyEffectsVolume(Transform obj)
	{
		foreach (AudioSource audioSource in obj.GetComponents<AudioSource>())
		{
			audioSource.volume = PlayerPrefs.GetInt("EffectsVolume", 6) / 10f;
		}
	}
	/// <summary>
	/// Finds the walkable node nearest position. It then picks a random offset within a square of
	/// half-width maxDistance around anchor, not position, and forces the nearest walkable node in
	/// the same area. It falls back to position when there is no active pathfinder, the area is 0,
	/// or no node is found.
	/// </summary>
	public static Vector3 GetRandomWalkablePointInMaxDistance(Vector3 position, Transform anchor, float maxDistance)
	{
		if (AstarPath.active != null)
		{
			Node node = AstarPath.active.GetNearest(position, _walkableConstraint).node;
			GridGraph gridGraph = (GridGraph)AstarPath.active.graphs[node.graphIndex];
			NNConstraint sameAreaConstraint = new NNConstraint();
			sameAreaConstraint.constrainWalkability = true;
			sameAreaConstraint.walkable = true;
			sameAreaConstraint.constrainArea = true;
			sameAreaConstraint.area = node.area;
			if (node.area != 0)
			{
				float offsetX = Random.Range(-maxDistance, maxDistance);
				float offsetZ = Random.Range(-maxDistance, maxDistance);
				Node randomNode = gridGraph.GetNearestForce(anchor.position + new Vector3(offsetX, 0f, offsetZ), sameAreaConstraint).node;
				if (randomNode != null)
				{
					return (Vector3)randomNode.position;
				}
				Debug.LogWarning("This shouldn't be null");
			}
			else
			{
				Debug.LogWarning("Current area is coming back as zero");
			}
		}
		return position;
	}
	/// <summary>
	/// Tries a random graph and falls back to the first GridGraph. It then picks random nodes,
	/// retrying up to 10 times while the node is closer than minimumDistance. A minimumDistance of
	/// 0 or less skips the check; after 10 tries the last candidate is returned anyway.
	/// </summary>
	public static Vector3 GetRandomWalkablePoint(Vector3 position, int minimumDistance)
	{
		if (AstarPath.active != null)
		{
			Node node = AstarPath.active.GetNearest(position, _walkableConstraint).node;
			if (node.area != 0)
			{
				GridGraph gridGraph = AstarPath.active.graphs[Random.Range(0, AstarPath.active.graphs.Length)] as GridGraph;
				if (gridGraph == null)
				{
					for (int i = 0; i < AstarPath.active.graphs.Length; i++)
					{
						if (AstarPath.active.graphs[i].GetType() == typeof(GridGraph))
						{
							gridGraph = AstarPath.active.graphs[i] as GridGraph;
							break;
						}
					}
				}
				if (gridGraph == null)
				{
					Debug.LogError("No grid graphs found");
					return Vector3.zero;
				}
				Vector3 randomPosition = (Vector3)gridGraph.nodes[Random.Range(0, gridGraph.nodes.Length)].position;
				Node randomNode = gridGraph.GetNearestForce(randomPosition, _walkableConstraint).node;
				int tries = 0;
				while (minimumDistance > 0 && Vector3.Distance((Vector3)randomNode.position, position) < minimumDistance && tries < 10)
				{
					Debug.LogWarning("Spawn point too close, finding another");
					randomPosition = (Vector3)gridGraph.nodes[Random.Range(0, gridGraph.nodes.Length)].position;
					randomNode = gridGraph.GetNearestForce(randomPosition, _walkableConstraint).node;
					tries++;
				}
				if (tries >= 10)
				{
					Debug.LogWarning("ERROR: Gave up trying to find a far enough away point, something wrong? Area: " + node.area);
				}
				if (randomNode != null)
				{
					return (Vector3)randomNode.position;
				}
				Debug.LogWarning("This shouldn't be null");
			}
			else
			{
				Debug.LogWarning("Current area is coming back as zero");
			}
		}
		return position;
	}
	/// <summary>
	/// Each non-fixed collectable is added to a random grave, so one grave may receive several.
	/// Every map piece except the completed map becomes a required piece for the secret treasure.
	/// </summary>
	private void AllocateRandomCollectablesAndSetupMapPieces()
	{
		GameObject[] graves = GameObject.FindGameObjectsWithTag("Grave");
		List<Collectable> mapPieces = new List<Collectable>();
		foreach (GameObject collectableObject in GameObject.FindGameObjectsWithTag("Collectable"))
		{
			Collectable collectable = collectableObject.GetComponent<Collectable>();
			if (!collectable.IsFixed)
			{
				graves[Random.Range(0, graves.Length)].GetComponent<GraveProperties>().Contents.Add(collectable);
			}
			if (collectable.Type == Collectable.CollectableType.MapPiece && (_completedMap == null || _completedMap != collectable))
			{
				mapPieces.Add(collectable);
			}
		}
		_secretTreasureController.RequiredMapPieces = mapPieces;
	}
	/// <summary>
	/// Runs its effect once: it opens the gates, disables their collider and enables the exit
	/// collider.
	/// </summary>
	public void CheckIfAllRequiredTreasureIsCollected()
	{
		if (!_collectedRequiredTreasure && IsAllRequiredTreasureCollected())
		{
			_collectedRequiredTreasure = true;
			Camera.main.GetComponent<Notification>().ShowNotifcation("all required items collected.", "the gates are now open!", 3f, _completedSound);
			GameObject gates = GameObject.FindGameObjectWithTag("Gates");
			gates.GetComponent<MainGates>().OpenGates(true);
			gates.collider.enabled = false;
			_exit.collider.enabled = true;
		}
	}
	public void GraveDug(Transform grave)
	{
		if (_bossController != null)
		{
			// Charge is called before the graves are counted so its result can be subtracted from
			// the boss lives below. Only graves that have not been dug are counted as remaining
			// chances.
			bool charged = _bossController.Charge(grave);
			int undugGraves = 0;
			foreach (GameObject graveObject in GameObject.FindGameObjectsWithTag("Grave"))
			{
				GraveProperties properties = graveObject.GetComponent<GraveProperties>();
				// Only graves of type Grave count as chances; other grave types are ignored.
				if (properties.Type == GraveType.Grave && !properties.HasBeenDug)
				{
					undugGraves++;
				}
			}
			// Game over when the lives the boss still has, less one if this dig consumed a charge,
			// exceed the undug graves left. For example, 3 lives with a charge and 1 undug grave
			// gives 3 - 1 = 2 > 1, so the level pauses and reloads after the notice.
			if (BossLives - (charged ? 1 : 0) > undugGraves)
			{
				Pause(true);
				Camera.mainCamera.GetComponent<Notification>().ShowNotifcation(new string[]
				{
					"Not enough graves left",
					"to complete the level"
				}, 5f, true, _gameOverSound);
				StartCoroutine(RestartBossLevel());
			}
		}
	}
	/// <summary>
	/// Returns false when the gate is left open or no collectables exist. Otherwise it returns true
	/// only when no needed collectable is still uncollected.
	/// </summary>
	private bool IsAllRequiredTreasureCollected()
	{
		if (_leaveGateOpen)
		{
			return false;
		}
		bool result = false;
		foreach (GameObject collectableObject in GameObject.FindGameObjectsWithTag("Collectable"))
		{
			result = true;
			Collectable collectable = collectableObject.GetComponent<Collectable>();
			if (collectable.Needed && !collectable.Collected)
			{
				return false;
			}
		}
		return result;
	}
	/// <summary>
	/// Creates a new player each call and points _player at it. It tints the lantern shadow in fog,
	/// applies the lantern range and sets effects volume on the new object.
	/// </summary>
	private void SpawnPlayer(Transform spawnPoint)
	{
		if (_playerPrefab != null)
		{
			_player = (Transform)Instantiate(_playerPrefab, spawnPoint.position, spawnPoint.rotation);
			_player.GetComponent<DiggyController>().UpdateMoveDirection();
			Lantern lantern = _player.GetComponent<DigGrave>().Lantern.GetComponent<Lantern>();
			if (_weatherController.IsFoggy)
			{
				lantern.ShadowCaster.ShadowColor = new Color(0f, 0f, 0f, _weatherController.ShadowStrengthInFog);
			}
			lantern.Light.range = _diggyLanternRange;
			ApplyEffectsVolume(_player);
			return;
		}
		Debug.LogError("Player prefab property not set");
	}
	/// <summary>
	/// Each enabled zone gets its collider switched on and the pathfinding graph rescanned over its
	/// bounds.
	/// </summary>
	private void EnableSafeZones()
	{
		foreach (GameObject safeZone in GameObject.FindGameObjectsWithTag("SafeZone"))
		{
			if (safeZone.GetComponent<SafeZone>().Enabled)
			{
				safeZone.collider.enabled = true;
				AstarPath.active.UpdateGraphs(safeZone.collider.bounds);
			}
		}
	}
	public void Desecration()
	{
		_mainCamera.GetComponent<Notification>().ShowNotifcation("Cemetery desecrated!", 2f, _desecratedSound);
		GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>().WakeUpAllEnemies();
		_player.GetComponent<DigGrave>().Lantern.GetComponent<Lantern>().Flicker(3f);
		if (_TorchesOffUponDesecration && _torches.Length > 0)
		{
			foreach (TorchLight torchLight in _torches)
			{
				torchLight.Dieing = true;
			}
			foreach (GameObject grave in GameObject.FindGameObjectsWithTag("Grave"))
			{
				GraveProperties properties = grave.GetComponent<GraveProperties>();
				if (properties.Type == GraveType.StoneCoffin)
				{
					properties.LookingLight.GetComponent<Light>().intensity = 8f;
				}
				else
				{
					properties.LookingLight.GetComponent<Light>().intensity = 4f;
				}
			}
		}
	}
	public void PlayMusic(bool force)
	{
		_musicController.PlayMusic(force);
	}
	private SafeZone[] GetSafeZones()
	{
		GameObject[] safeZoneObjects = GameObject.FindGameObjectsWithTag("SafeZone");
		SafeZone[] safeZones = new SafeZone[safeZoneObjects.Length];
		for (int i = 0; i < safeZoneObjects.Length; i++)
		{
			safeZones[i] = safeZoneObjects[i].GetComponent<SafeZone>();
		}
		return safeZones;
	}
	/// <summary>
	/// Tests against the collider's axis-aligned bounds, so a point in a bounding box corner counts
	/// as inside.
	/// </summary>
	public static bool IsPositionInSafeZone(Vector3 position)
	{
		foreach (SafeZone safeZone in _safeZones)
		{
			if (safeZone.Enabled)
			{
				if (safeZone.Area.collider.bounds.Contains(position))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Outside the editor and web player, the quit is cancelled and the process killed directly.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (!Application.isWebPlayer && !Application.isEditor)
		{
			Application.CancelQuit();
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
}
