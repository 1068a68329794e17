/*
 * Runs the title-screen and pause menu as a tree of MenuItem nodes that are drawn with Unity's
 * immediate-mode GUI and driven by axes, buttons, mouse and scroll wheel. Awake builds the tree
 * (save-slot lists, confirmation prompts, options pages, the two roots) and the GUI styles, and
 * ShowMenu then picks which root to display and re-parents the shared Options and Exit nodes under
 * it. Each frame Update turns input into UpPressed/DownPressed/LeftPressed/RightPressed or
 * ProcessMenuAction, all of which read and write the SelectedIndex of _displayingMenuItem, the
 * node whose children are on screen. OnGUI draws those children, records arrow hit-tests for
 * Update's mouse clicks, and lets hovering move the selection. Actions write settings to
 * PlayerPrefs, start scene loads through coroutines that wait for the fade and music fade-out, or
 * hand over to the book, credits or difficulty selector; _show gates drawing and input, and
 * _enabled gates input only.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Implements IDifficultySelectorCaller and passes itself as the caller argument of
/// DifficultySelector.Show in ShowDifficultySelector.
/// </summary>
public class Menu : MonoBehaviour, IDifficultySelectorCaller
{
    /// <summary>
    /// True while the menu is drawn and accepts input; Resume, closing the pause menu, and showing
    /// the book clear it, and ShowMenu or WaitForBookToClose set it again.
    /// </summary>
    public bool Visible { get { return _show; } }
    /// <summary>
    /// Goes false once a new game, a load or an exit is chosen, and while the difficulty selector
    /// is open, so Update stops reacting to input while OnGUI can still draw.
    /// </summary>
    public bool IsEnabled { get { return _enabled; } }
    /// <summary>
    /// Both slot lists hold SAVE_SLOTS + 2 rows (the slots, a spacer, Back), and a slot row's index
    /// equals the slot number handed to UserProgress.Load, GameController.CreateNewGame and
    /// GameController.ResumeGame.
    /// </summary>
    private const int SAVE_SLOTS = 3;
    /// <summary>
    /// Left padding for text and option labels, so titles start just after the 32-pixel selector
    /// column.
    /// </summary>
    private const int LEFT_PADDING = 25;
    /// <summary>
    /// Bottom padding of every non-spacer row; it sets the vertical gap between menu entries.
    /// </summary>
    private const int VERTICAL_PADDING = 20;

    private enum MenuState
    {
        MAIN,
        NEW,
        RESUME,
        OPTIONS
    }

    [SerializeField]
    private Font _font;
    [SerializeField]
    private Font _menuItemFont;
    [SerializeField]
    private Texture _selectedIcon;
    [SerializeField]
    private Texture _leftArrowIcon;
    [SerializeField]
    private Texture _rightArrowIcon;
    /// <summary>
    /// Optional: every use checks it for null, and LoadLevel and QuitGame skip waiting for black
    /// when it is missing.
    /// </summary>
    [SerializeField]
    private CameraFade _cameraFade;
    /// <summary>
    /// Instantiated once in Start; the resulting Show3DBook backs the Handbook entry.
    /// </summary>
    [SerializeField]
    private Transform _bookControllerPrefab;
    /// <summary>
    /// When left empty, Start parents the book to the main camera instead.
    /// </summary>
    [SerializeField]
    private Transform _bookParent;

    /// <summary>
    /// Plays the move sound on vertical moves only; horizontal value changes are silent.
    /// </summary>
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _moveSound;
    [SerializeField]
    private AudioClip _selectSound;

    /// <summary>
    /// Assigned in Start, so ShowBook, FadeToBook and WaitForBookToClose must not run before Start.
    /// </summary>
    private Show3DBook _bookController;
    private Transform _book;
    private bool _show;
    private bool _enabled = true;
    /// <summary>
    /// Vector2.zero is used as a marker meaning no hover recorded yet; Action/Accept resets it so
    /// that a cursor lying still over another row cannot take the selection away from a keyboard
    /// choice.
    /// </summary>
    private Vector2 _lastMousePosition = Vector2.zero;
    /// <summary>
    /// Looked up by the "Music" tag on the first ShowMenu call; LoadLevel and LoadNewGame lower its
    /// volume, so ShowMenu must have run before any scene load.
    /// </summary>
    private AudioSource _music;
    /// <summary>
    /// Set by ShowDifficultySelector; while true OnGUI draws the title but no rows.
    /// </summary>
    private bool _selectingDifficulty;
    /// <summary>
    /// The node whose Items are listed on screen; navigating changes this reference, and each node
    /// keeps its own SelectedIndex, so going back restores the cursor there.
    /// </summary>
    private MenuItem _displayingMenuItem;
    /// <summary>
    /// Screen resolutions within 800x600 to 1920x1080; the Resolution item's OptionIndex indexes
    /// this list directly.
    /// </summary>
    private List<Resolution> _resolutions;
    /// <summary>
    /// Root of the title-screen menu; it has no title or action and is only displayed, never
    /// selected.
    /// </summary>
    private MenuItem _mainMenu;
    private MenuItem _gameMenu;
    /// <summary>
    /// Shared by both roots; ShowMenu re-points its Parent so Back returns to whichever root is
    /// showing.
    /// </summary>
    private MenuItem _optionsMenuItem;
    private MenuItem _exitMenuItem;
    /// <summary>
    /// Fetched only by ShowMenu(false), so ShowDifficultySelector depends on the main menu having
    /// been shown.
    /// </summary>
    private DifficultySelector _difficultySelector;

    /// <summary>
    /// All styles below start empty and are filled in at the end of Awake.
    /// </summary>
    private GUIStyle _titleStyle = new GUIStyle();
    private GUIStyle _menuItemStyle = new GUIStyle();
    private GUIStyle _menuSpacerStyle = new GUIStyle();
    private GUIStyle _menuTextStyle = new GUIStyle();
    private GUIStyle _menuTextDisabledStyle = new GUIStyle();
    private GUIStyle _menuOptionLabelStyle = new GUIStyle();
    private GUIStyle _menuOptionLabelDisabledStyle = new GUIStyle();
    private GUIStyle _menuOptionTextStyle = new GUIStyle();
    private GUIStyle _selectorStyle = new GUIStyle();
    private GUIStyle _leftArrowStyle = new GUIStyle();
    private GUIStyle _rightArrowStyle = new GUIStyle();

    /// <summary>
    /// Chosen per row and dispatched by ProcessMenuAction; the volume and Quality actions take
    /// effect in LeftPressed/RightPressed, and None marks prompt titles that are never selectable.
    /// </summary>
    enum MenuItemAction
    {
        None,
        OpenChild,
        Back,
        LoadScene,
        Resume,
        Restart,
        ChangeLevel,
        ExitGame,
        Resolution,
        Quality,
        Fullscreen,
        MusicVolume,
        EffectsVolume,
        SpeechVolume,
        NewGame,
        LoadGame,
        Book,
        Credits,
        Buy
    }

    /// <summary>
    /// Spacer and Title rows are skipped by navigation, hover and ShowMenu's first selection;
    /// Option rows get arrows and a value; YesNo tells ProcessMenuAction that a NewGame row sits
    /// inside a confirmation prompt.
    /// </summary>
    enum MenuItemType
    {
        Standard,
        Option,
        Title,
        Spacer,
        YesNo
    }

    /// <summary>
    /// One node of the menu tree: Items are its children, Parent is where Back leads, SelectedIndex
    /// is the cursor among the children, and OptionIndex picks the shown value from Options.
    /// </summary>
    class MenuItem
    {
        private string _title;
        /// <summary>
        /// Null on the two roots; Update's Menu/Back handling uses that to tell a root from a
        /// submenu.
        /// </summary>
        private MenuItem _parent;
        private MenuItem[] _items;
        private MenuItemType _type;
        private MenuItemAction _action;
        /// <summary>
        /// Starts at 0 and is remembered per node between visits, unlike the roots, which ShowMenu
        /// re-selects.
        /// </summary>
        private int _selectedIndex;
        private string _sceneName;
        /// <summary>
        /// Index into Options; LeftPressed and RightPressed clamp it to 0..Options.Length-1 without
        /// wrapping.
        /// </summary>
        private int _optionIndex;
        private string[] _options;
        /// <summary>
        /// These three flags are written by OnGUI's hit tests against the mouse and read by Update
        /// when the left button is clicked.
        /// </summary>
        private bool _overLeftArrow;
        private bool _overRightArrow;
        private bool _overOption;
        private bool _enabled = true;

        /// <summary>
        /// Leaves Action at None and Title null; used for the roots and for spacer rows.
        /// </summary>
        public MenuItem(MenuItemType type)
        {
            _type = type;
        }

        public MenuItem(MenuItemType type, MenuItemAction action, string title)
        {
            _type = type;
            _action = action;
            _title = title;
        }

        /// <summary>
        /// Leaves Action at None; Awake later sets OpenChild on each node built this way.
        /// </summary>
        public MenuItem(MenuItemType type, string title, bool enabled)
        {
            _type = type;
            _title = title;
            _enabled = enabled;
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public MenuItemAction Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        public MenuItemType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public MenuItem Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public MenuItem[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
            }
        }

        public string SceneName
        {
            get
            {
                return _sceneName;
            }
            set
            {
                _sceneName = value;
            }
        }

        public int OptionIndex
        {
            get
            {
                return _optionIndex;
            }
            set
            {
                _optionIndex = value;
            }
        }

        public string[] Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public bool OverLeftArrow
        {
            get { return _overLeftArrow; }
            set { _overLeftArrow = value; }
        }

        public bool OverRightArrow
        {
            get { return _overRightArrow; }
            set { _overRightArrow = value; }
        }

        public bool OverOption
        {
            get { return _overOption; }
            set { _overOption = value; }
        }
    }

    /// <summary>
    /// Formats a resolution for display, e.g. 1280x720 at 60 Hz gives "1280 x 720" or "1280 x 720 @
    /// 60Hz"; Awake asks for the form without the rate.
    /// </summary>
    private string ResolutionToString(Resolution resolution, bool includeRefreshRate)
    {
        if(includeRefreshRate)
        {
            return resolution.width + " x " + resolution.height + " @ " + resolution.refreshRate + "Hz";
        }
        else
        {
            return resolution.width + " x " + resolution.height;
        }
    }

    /// <summary>
    /// Called to open the menu: in-game shows the pause menu, otherwise the title menu, and both
    /// shared subtrees are re-parented first so Back from Options or Exit lands on the root being
    /// shown.
    /// </summary>
    public void ShowMenu(bool inGame)
    {
        if(inGame)
        {
            _displayingMenuItem = _gameMenu;
            _optionsMenuItem.Parent = _gameMenu;
            _exitMenuItem.Parent = _gameMenu;
        }
        else
        {
            _displayingMenuItem = _mainMenu;
            _optionsMenuItem.Parent = _mainMenu;
            _exitMenuItem.Parent = _mainMenu;
            // Only the title-screen path fetches the difficulty selector, which the NewGame action
            // needs.
            _difficultySelector = GetComponent<DifficultySelector>();
        }

        // Looked up once and kept; later calls reuse the cached source.
        if (_music == null)
        {
            _music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        }

        // Select first enabled menu item
        for (int i = 0; i < _displayingMenuItem.Items.Length; i++ )
        {
            if (_displayingMenuItem.Items[i].Enabled && _displayingMenuItem.Items[i].Type != MenuItemType.Spacer && _displayingMenuItem.Items[i].Type != MenuItemType.Title)
            {
                _displayingMenuItem.SelectedIndex = i;
                break;
            }
        }

        _show = true;
    }

    /// <summary>
    /// Runs after Awake; it builds the book used by the Handbook action and marks it as the
    /// complete book.
    /// </summary>
    void Start()
    {
        _bookController = ((Transform)GameObject.Instantiate(_bookControllerPrefab)).GetComponent<Show3DBook>();
        _bookController.IsCompleteBook = true;

        // Without an assigned parent the book follows the main camera.
        if (_bookParent == null)
        {
            _bookController.Parent = Camera.mainCamera.transform;
        }
        else
        {
            _bookController.Parent = _bookParent;
        }
    }

    /// <summary>
    /// Builds the whole menu tree and all styles once; save slots, quality names, resolutions and
    /// stored volumes are read here, so later changes to saves on disk are not reflected until the
    /// object is recreated.
    /// </summary>
    void Awake()
    {
        _resolutions = new List<Resolution>();

        foreach (Resolution r in Screen.resolutions)
        {
            // Bounds are inclusive: 800x600 and 1920x1080 are kept, 640x480 and 2560x1440 are
            // dropped.
            if (r.width >= 800 && r.height >= 600 && r.width <= 1920 && r.height <= 1080)
            {
                _resolutions.Add(r);

            }
        }



        _mainMenu = new MenuItem(MenuItemType.Standard);
        _gameMenu = new MenuItem(MenuItemType.Standard);
        // Added to the title menu only in the demo build.
        MenuItem buyFullGameMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.Buy, "Buy full game");
        MenuItem resumeGameMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.OpenChild, "Load Game");
        // Created with action None; it becomes OpenChild further down.
        MenuItem startGameMenuItem = new MenuItem(MenuItemType.Standard, "Start New Game", true);

        MenuItem resumeMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.Resume, "Resume");
        MenuItem restartMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.Restart, "Restart Level");
        MenuItem changeLevelMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.ChangeLevel, "Change Level");
        _optionsMenuItem = new MenuItem(MenuItemType.Standard, "Options", true);
        MenuItem videoOptionsMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.OpenChild, "Video Options");
        MenuItem resolutionMenuItem = new MenuItem(MenuItemType.Option, MenuItemAction.Resolution, "Resolution");
        MenuItem qualityMenuItem = new MenuItem(MenuItemType.Option, MenuItemAction.Quality, "Quality");
        MenuItem fullscreenMenuItem = new MenuItem(MenuItemType.Option, MenuItemAction.Fullscreen, "fullscreen");
        MenuItem audioOptionsMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.OpenChild, "Audio Options");
        MenuItem musicVolumeMenuItem = new MenuItem(MenuItemType.Option, MenuItemAction.MusicVolume, "Music Volume");
        MenuItem effectsVolumeMenuItem = new MenuItem(MenuItemType.Option, MenuItemAction.EffectsVolume, "Effects Volume");
        MenuItem speechVolumeMenuItem = new MenuItem(MenuItemType.Option, MenuItemAction.SpeechVolume, "Voices Volume");
        MenuItem handbookMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.Book, "Handbook");
        MenuItem creditsMenuItem = new MenuItem(MenuItemType.Standard, MenuItemAction.Credits, "Credits");
        _exitMenuItem = new MenuItem(MenuItemType.Standard, "Exit", true);



        resumeGameMenuItem.Parent = _mainMenu;
        // Starts disabled and is enabled only if one of the slots below loads a save, so
        // navigation skips it when every slot is empty.
        resumeGameMenuItem.Enabled = false;
        // With SAVE_SLOTS = 3 this is 5 rows: slots 0 to 2, a spacer at 3 and Back at 4.
        resumeGameMenuItem.Items = new MenuItem[SAVE_SLOTS + 2];
        
        for (int i = 0; i < SAVE_SLOTS; i++)
        {
            // A null result is treated as an empty slot.
            UserProgress userProgress = UserProgress.Load(i);

            if(userProgress != null)
            {
                resumeGameMenuItem.Enabled = true;
                resumeGameMenuItem.Items[i] = new MenuItem(MenuItemType.Standard, MenuItemAction.LoadGame, "SLOT " + (i + 1) + ": Completed Levels " + userProgress.Levels.Count);
                // Each found save overwrites the default, so the highest occupied slot ends up
                // selected; e.g. saves in slots 0 and 2 select index 2.
                resumeGameMenuItem.SelectedIndex = i; // Default selection
            }
            else
            {
                resumeGameMenuItem.Items[i] = new MenuItem(MenuItemType.Standard, MenuItemAction.LoadGame, "SLOT " + (i + 1) + ": EMPTY");
                // Empty slots stay listed but disabled, so they are greyed out and cannot be
                // loaded.
                resumeGameMenuItem.Items[i].Enabled = false;
            }
        }
        resumeGameMenuItem.Items[SAVE_SLOTS + 0] = new MenuItem(MenuItemType.Spacer);
        resumeGameMenuItem.Items[SAVE_SLOTS + 1] = new MenuItem(MenuItemType.Standard, MenuItemAction.Back, "Back");
        
        // LastLoaded is written by the NewGame and LoadGame actions; -1 is the default when
        // nothing has been stored.
        int lastSave = PlayerPrefs.GetInt("LastLoaded", -1);
        if (lastSave != -1 && resumeGameMenuItem.Items[lastSave].Enabled) 
		{
			// The slot last played is preselected only while it still holds a save.
			resumeGameMenuItem.SelectedIndex = lastSave;
		}

        startGameMenuItem.Action = MenuItemAction.OpenChild;
        startGameMenuItem.Parent = _mainMenu;
        // Same 5-row layout as the load list: three slots, a spacer and Back.
        startGameMenuItem.Items = new MenuItem[SAVE_SLOTS + 2];

        for (int i = 0; i < SAVE_SLOTS; i++)
        {
            UserProgress userProgress = UserProgress.Load(i);

            if (userProgress != null)
            {
                // An occupied slot does not start a game directly; it opens a confirmation prompt
                // before overwriting.
                startGameMenuItem.Items[i] = new MenuItem(MenuItemType.Standard, MenuItemAction.OpenChild, "SLOT " + (i + 1) + ": Completed Levels " + userProgress.Levels.Count);
                // With SAVE_SLOTS = 3 this gives the 4 rows filled below (title, spacer, Yes,
                // Cancel); the four assignments need at least that length.
                startGameMenuItem.Items[i].Items = new MenuItem[SAVE_SLOTS + 1];
                startGameMenuItem.Items[i].Items[0] = new MenuItem(MenuItemType.Title, MenuItemAction.None, "Replace the existing save game?");
                startGameMenuItem.Items[i].Items[1] = new MenuItem(MenuItemType.Spacer);
                // The YesNo type makes ProcessMenuAction take the slot from the parent list's
                // SelectedIndex; e.g. slot 1 selected, prompt opened, Yes gives CreateNewGame(1).
                startGameMenuItem.Items[i].Items[2] = new MenuItem(MenuItemType.YesNo, MenuItemAction.NewGame, "Yes");
                startGameMenuItem.Items[i].Items[3] = new MenuItem(MenuItemType.YesNo, MenuItemAction.Back, "Cancel");
                // Preselects Yes, skipping the title and spacer rows.
                startGameMenuItem.Items[i].SelectedIndex = 2;

                // Lets Cancel and Back return to the new-game slot list.
                startGameMenuItem.Items[i].Parent = startGameMenuItem;
            }
            else
            {
                // An empty slot starts a game at once; as a Standard row, ProcessMenuAction uses
                // this list's own SelectedIndex as the slot.
                startGameMenuItem.Items[i] = new MenuItem(MenuItemType.Standard, MenuItemAction.NewGame, "SLOT " + (i + 1) + ": EMPTY");
            }
        }
        startGameMenuItem.Items[SAVE_SLOTS + 0] = new MenuItem(MenuItemType.Spacer);
        startGameMenuItem.Items[SAVE_SLOTS + 1] = new MenuItem(MenuItemType.Standard, MenuItemAction.Back, "Back");
        
        _exitMenuItem.Action = MenuItemAction.OpenChild;
        // The Exit prompt's Parent is assigned in ShowMenu rather than here, since it belongs to
        // whichever root is showing.
        _exitMenuItem.Items = new MenuItem[4];
        _exitMenuItem.Items[0] = new MenuItem(MenuItemType.Title, MenuItemAction.None, "Are you sure you want to exit?");
        _exitMenuItem.Items[1] = new MenuItem(MenuItemType.Spacer);
        _exitMenuItem.Items[2] = new MenuItem(MenuItemType.Standard, MenuItemAction.ExitGame, "Yes");
        _exitMenuItem.Items[3] = new MenuItem(MenuItemType.Standard, MenuItemAction.Back, "Cancel");
        // Yes (index 2) is preselected.
        _exitMenuItem.SelectedIndex = 2;

        // Labels leave out the refresh rate, so sizes that Screen.resolutions lists at several
        // rates show up as repeated labels.
        resolutionMenuItem.Options = new string[_resolutions.Count];
        for (int i = 0; i < _resolutions.Count; i++)
        {
            resolutionMenuItem.Options[i] = ResolutionToString(_resolutions[i], false);
        }
        // Starts on the entry matching the current window size, or 0 when none matches.
        resolutionMenuItem.OptionIndex = GetCurrentResolutionIndex();

        // Option index equals the quality level, so ApplyVideoQuality can pass the index straight
        // to QualitySettings.
        qualityMenuItem.Options = new string[QualitySettings.names.Length];
        for (int i = 0; i < qualityMenuItem.Options.Length; i++)
        {
            qualityMenuItem.Options[i] = QualitySettings.names[i].ToLower();
        }
        qualityMenuItem.OptionIndex = QualitySettings.GetQualityLevel();

        // Index 0 is NO and 1 is YES, matching the fullscreenFlag == 1 test in ApplyVideoOptions.
        fullscreenMenuItem.Options = new string[2];
        fullscreenMenuItem.Options[0] = "NO";
        fullscreenMenuItem.Options[1] = "YES";
        fullscreenMenuItem.OptionIndex = Screen.fullScreen ? 1 : 0;

        audioOptionsMenuItem.Enabled = true;

        // Eleven steps: index 0 shows "Off" and indices 1 to 10 show their own number, so the
        // stored volume is the index itself.
        musicVolumeMenuItem.Options = new string[11];
        musicVolumeMenuItem.Options[0] = "Off";
        for (int i = 1; i < 11; i++)
        {
            musicVolumeMenuItem.Options[i] = i.ToString();
        }
        musicVolumeMenuItem.Enabled = true;
        // Defaults to level 3 when no preference is stored.
        musicVolumeMenuItem.OptionIndex = PlayerPrefs.GetInt("MusicVolume", 3);

        effectsVolumeMenuItem.Options = new string[11];
        effectsVolumeMenuItem.Options[0] = "Off";
        for (int i = 1; i < 11; i++)
        {
            effectsVolumeMenuItem.Options[i] = i.ToString();
        }
        effectsVolumeMenuItem.Enabled = true;
        // Effects default to level 6; speech below defaults to 10.
        effectsVolumeMenuItem.OptionIndex = PlayerPrefs.GetInt("EffectsVolume", 6);
        speechVolumeMenuItem.Options = new string[11];
        speechVolumeMenuItem.Options[0] = "Off";
        for (int i = 1; i < 11; i++)
        {
            speechVolumeMenuItem.Options[i] = i.ToString();
        }
        speechVolumeMenuItem.OptionIndex = PlayerPrefs.GetInt("SpeechVolume", 10);
        speechVolumeMenuItem.Enabled = true;
        
        _optionsMenuItem.Action = MenuItemAction.OpenChild;
        // Two spacers sit between the submenus and Back, which stays at index 4.
        _optionsMenuItem.Items = new MenuItem[5];
        _optionsMenuItem.Items[0] = videoOptionsMenuItem;
        _optionsMenuItem.Items[1] = audioOptionsMenuItem;
        _optionsMenuItem.Items[2] = new MenuItem(MenuItemType.Spacer);
        _optionsMenuItem.Items[3] = new MenuItem(MenuItemType.Spacer);
        _optionsMenuItem.Items[4] = new MenuItem(MenuItemType.Standard, MenuItemAction.Back, "Back");

        // Video rows: Resolution 0, fullscreen 1, Quality 2, spacer 3, Back 4; GoUpMenu finds this
        // page by its "Video Options" title.
        videoOptionsMenuItem.Items = new MenuItem[5];
        videoOptionsMenuItem.Items[0] = resolutionMenuItem;
        videoOptionsMenuItem.Items[1] = fullscreenMenuItem;
        videoOptionsMenuItem.Items[2] = qualityMenuItem;
        videoOptionsMenuItem.Items[3] = new MenuItem(MenuItemType.Spacer);
        videoOptionsMenuItem.Items[4] = new MenuItem(MenuItemType.Standard, MenuItemAction.Back, "Back");
        videoOptionsMenuItem.Parent = _optionsMenuItem;

        // Audio rows in the same shape; GoUpMenu finds this page by its "Audio Options" title.
        audioOptionsMenuItem.Items = new MenuItem[5];
        audioOptionsMenuItem.Items[0] = musicVolumeMenuItem;
        audioOptionsMenuItem.Items[1] = effectsVolumeMenuItem;
        audioOptionsMenuItem.Items[2] = speechVolumeMenuItem;
        audioOptionsMenuItem.Items[3] = new MenuItem(MenuItemType.Spacer);
        audioOptionsMenuItem.Items[4] = new MenuItem(MenuItemType.Standard, MenuItemAction.Back, "Back");
        audioOptionsMenuItem.Parent = _optionsMenuItem;

        restartMenuItem.Parent = _gameMenu;
        // Opened only while the player is alive; when dead, ProcessMenuAction restarts without
        // asking.
        restartMenuItem.Items = new MenuItem[4];
        restartMenuItem.Items[0] = new MenuItem(MenuItemType.Title, MenuItemAction.None, "restart and lose current progress?");
        restartMenuItem.Items[1] = new MenuItem(MenuItemType.Spacer);
        MenuItem yesRestartSubMenuItem = new MenuItem(MenuItemType.YesNo, MenuItemAction.LoadScene, "Yes");
        // Captures the scene that was loaded when Awake ran, so Yes reloads that scene.
        yesRestartSubMenuItem.SceneName = Application.loadedLevelName;
        restartMenuItem.Items[2] = yesRestartSubMenuItem;
        restartMenuItem.Items[3] = new MenuItem(MenuItemType.YesNo, MenuItemAction.Back, "Cancel");
        restartMenuItem.SelectedIndex = 2;

        resumeMenuItem.Parent = _gameMenu;

        changeLevelMenuItem.Parent = _gameMenu;
        changeLevelMenuItem.Items = new MenuItem[4];
        changeLevelMenuItem.Items[0] = new MenuItem(MenuItemType.Title, MenuItemAction.None, "exit level and lose current progress?");
        changeLevelMenuItem.Items[1] = new MenuItem(MenuItemType.Spacer);
        MenuItem yesChangeLevelSubMenuItem = new MenuItem(MenuItemType.YesNo, MenuItemAction.LoadScene, "Yes");
        // Yes leaves for the level selector scene after the fade.
        yesChangeLevelSubMenuItem.SceneName = "LevelSelector";
        changeLevelMenuItem.Items[2] = yesChangeLevelSubMenuItem;
        changeLevelMenuItem.Items[3] = new MenuItem(MenuItemType.YesNo, MenuItemAction.Back, "Cancel");
        changeLevelMenuItem.SelectedIndex = 2;

        // Resume must stay at index 0, because Update enables and skips Items[0] based on the
        // player's state.
        _gameMenu.Items = new MenuItem[] { resumeMenuItem, restartMenuItem, changeLevelMenuItem, _optionsMenuItem, handbookMenuItem, _exitMenuItem };
        if(GameController.IsDemo)
        {
            // The demo build puts Buy first, which moves every other root entry down one place.
            _mainMenu.Items = new MenuItem[] { buyFullGameMenuItem, resumeGameMenuItem, startGameMenuItem, _optionsMenuItem, handbookMenuItem, creditsMenuItem, _exitMenuItem };
        }
        else
        {
            _mainMenu.Items = new MenuItem[] { resumeGameMenuItem, startGameMenuItem, _optionsMenuItem, handbookMenuItem, creditsMenuItem, _exitMenuItem };
        }

        _titleStyle.font = _font;
        _titleStyle.fontSize = 100;
        _titleStyle.fontStyle = FontStyle.Normal;
        _titleStyle.normal.textColor = Color.white;
        _titleStyle.alignment = TextAnchor.MiddleCenter;
        // Large headline text with extra right and top padding above the rows.
        _titleStyle.padding = new RectOffset(15, 100, 50, 5);

        _menuItemStyle.alignment = TextAnchor.MiddleCenter;
        // The 200-pixel left padding shifts every row to the right of the centred title.
        _menuItemStyle.padding = new RectOffset(200, 0, 0, VERTICAL_PADDING);

        // Spacer rows have a fixed 20-pixel height, less than a text row.
        _menuSpacerStyle.fixedHeight = 20f;
        _menuSpacerStyle.padding = new RectOffset(200, 0, 0, 0);

        _menuTextStyle.font = _font;
        _menuTextStyle.fontSize = 32;
        _menuTextStyle.fontStyle = FontStyle.Normal;
        _menuTextStyle.normal.textColor = Color.white;
        _menuTextStyle.alignment = TextAnchor.MiddleLeft;
        _menuTextStyle.padding = new RectOffset(LEFT_PADDING, 0, 0, 0);

        _menuOptionLabelStyle.font = _menuTextStyle.font;
        _menuOptionLabelStyle.fontSize = _menuTextStyle.fontSize;
        _menuOptionLabelStyle.fontStyle = _menuTextStyle.fontStyle;
        _menuOptionLabelStyle.normal.textColor = _menuTextStyle.normal.textColor;
        _menuOptionLabelStyle.alignment = TextAnchor.MiddleLeft;
        _menuOptionLabelStyle.padding = new RectOffset(LEFT_PADDING, 0, 0, 0);
        // Fixed width of 230 so the arrow and value columns line up across option rows.
        _menuOptionLabelStyle.fixedWidth = 230f;

        _menuOptionLabelDisabledStyle.font = _menuOptionLabelStyle.font;
        _menuOptionLabelDisabledStyle.fontSize = _menuOptionLabelStyle.fontSize;
        _menuOptionLabelDisabledStyle.fontStyle = _menuOptionLabelStyle.fontStyle;
        // Same as the label style but grey, used for disabled option rows.
        _menuOptionLabelDisabledStyle.normal.textColor = Color.gray;
        _menuOptionLabelDisabledStyle.alignment = _menuOptionLabelStyle.alignment;
        _menuOptionLabelDisabledStyle.padding = _menuOptionLabelStyle.padding;
        _menuOptionLabelDisabledStyle.fixedWidth = _menuOptionLabelStyle.fixedWidth;

        _menuOptionTextStyle.font = _menuTextStyle.font;
        _menuOptionTextStyle.fontSize = _menuTextStyle.fontSize;
        _menuOptionTextStyle.fontStyle = _menuTextStyle.fontStyle;
        _menuOptionTextStyle.normal.textColor = _menuTextStyle.normal.textColor;
        _menuOptionTextStyle.alignment = TextAnchor.MiddleCenter;
        // Fixed 150 width keeps the value centred between the arrows whatever its length.
        _menuOptionTextStyle.fixedWidth = 150f;
        _menuOptionTextStyle.padding = new RectOffset(0, 0, 0, 0);

        _menuTextDisabledStyle.font = _menuTextStyle.font;
        _menuTextDisabledStyle.fontSize = _menuTextStyle.fontSize;
        _menuTextDisabledStyle.fontStyle = _menuTextStyle.fontStyle;
        // Grey copy of the text style used for disabled rows, such as empty load slots.
        _menuTextDisabledStyle.normal.textColor = Color.gray;
        _menuTextDisabledStyle.alignment = _menuTextStyle.alignment;
        _menuTextDisabledStyle.padding = _menuTextStyle.padding;

        _selectorStyle.alignment = TextAnchor.MiddleRight;
        // Width 32 matches the GUILayout.Space(32) used for unselected rows, so text stays aligned
        // whether or not the icon is drawn.
        _selectorStyle.fixedWidth = 32;

        _leftArrowStyle.alignment = TextAnchor.MiddleLeft;
        _leftArrowStyle.fixedWidth = 32;

        _rightArrowStyle.alignment = TextAnchor.MiddleLeft;
        _rightArrowStyle.fixedWidth = 32;
    }

    /// <summary>
    /// Makes axis input edge-triggered: one move per push, re-armed only when both raw axes return
    /// to exactly 0.
    /// </summary>
    private bool _axisInUse;

    /// <summary>
    /// Runs only while the menu is both shown and enabled; handles one navigation step, then at
    /// most one button or scroll action per frame.
    /// </summary>
    void Update()
    {
        if (_show && _enabled)
        {
            // Resume is selectable only on the pause root and only while the player lives; if the
            // cursor sits on it when it is disabled, the cursor jumps to Restart.
            _gameMenu.Items[0].Enabled = _displayingMenuItem == _gameMenu && !LevelController.IsPlayerDead;
            if (_gameMenu.SelectedIndex == 0 && !_gameMenu.Items[0].Enabled)
            {
                _gameMenu.SelectedIndex = 1;
            }

            // Vertical is checked before horizontal, so a diagonal push moves the cursor rather
            // than changing a value.
            if (Input.GetAxisRaw("Vertical") < -0.5f && !_axisInUse)
            {
                _axisInUse = true;
                _audioSource.PlayOneShot(_moveSound);
                DownPressed();
            }
            else if (Input.GetAxisRaw("Vertical") > 0.5f && !_axisInUse)
            {
                _axisInUse = true;
                _audioSource.PlayOneShot(_moveSound);
                UpPressed();
            }
            else if (Input.GetAxisRaw("Horizontal") < -0.5f && !_axisInUse)
            {
                _axisInUse = true;
                LeftPressed();
            }
            else if (Input.GetAxisRaw("Horizontal") > 0.5f && !_axisInUse)
            {
                _axisInUse = true;
                RightPressed();
            }
            else if (Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") == 0)
            {
                _axisInUse = false;
            }

            // Buttons are acted on only in frames where some key or button went down, which keeps
            // a held Action from repeating.
            if (Input.anyKeyDown)
            {
                if (Input.GetButton("Action") || Input.GetButton("Accept"))
                {
                    _lastMousePosition = Vector2.zero;

                    // A left click on a visible arrow of the selected option steps the value
                    // instead of running the row's action; the hover flags come from OnGUI's last
                    // pass.
                    if (Input.GetMouseButtonDown(0))
                    {
                        if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OverLeftArrow || _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OverRightArrow)
                        {
                            if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OverLeftArrow)
                            {
                                LeftPressed();
                            }
                            else if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OverRightArrow)
                            {
                                RightPressed();
                            }
                        }
                        else
                        {
                            ProcessMenuAction();
                        }
                    }
                    else
                    {
                        ProcessMenuAction();
                    }
                }
                else if (Input.GetButtonDown("Menu") || Input.GetButtonDown("Back"))
                {
                    if (_displayingMenuItem.Parent != null)
                    {
                        GoUpMenu();
                    }
                    else if (_displayingMenuItem == _gameMenu && !LevelController.IsPlayerDead)
                    {
                        _show = false;
                        LevelController.Pause(false);
                    }
                    else if(_displayingMenuItem == _mainMenu)
                    {
                        // The Exit prompt's Parent was set to the title root by ShowMenu, so
                        // Cancel comes back here.
                        _displayingMenuItem = _exitMenuItem;
                    }
                }
            }
            else if (Input.GetAxis("Mouse ScrollWheel") != 0 && _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Option)
            {
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    RightPressed();
                }
                else if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    LeftPressed();
                }
            }
        }
    }

    /// <summary>
    /// Runs the action of the selected child of the current node; some cases descend, some change
    /// scenes, and some turn off input before the scene changes.
    /// </summary>
    private void ProcessMenuAction()
    {
        switch (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action)
        {
            case MenuItemAction.Resume:
                LevelController.IsMenuDisplayed = false;
                _show = false;
                LevelController.Pause(false);
                break;
            // Descends into the child; its SelectedIndex is whatever it was last time, or the
            // default set in Awake.
            case MenuItemAction.OpenChild:
                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Items != null && _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Items.Length > 0)
                {
                    _displayingMenuItem = _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex];
                }
                else
                {
                    Debug.LogError("No menu items!");
                }
                break;
            case MenuItemAction.Back:
                GoUpMenu();
                break;
            // A dead player restarts at once without the prompt; a living one gets the Restart
            // confirmation page.
            case MenuItemAction.Restart:
                if (LevelController.IsPlayerDead)
                {
                    if (_cameraFade != null)
                    {
                        _cameraFade.StartFade(Color.black, 1.0f);
                    }
                    StartCoroutine(LoadLevel(Application.loadedLevelName));
                }
                else
                {
                    _displayingMenuItem = _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex];
                }
                break;
            // Same rule as Restart: dead goes straight to the level selector, alive gets the
            // confirmation prompt.
            case MenuItemAction.ChangeLevel:
                if (LevelController.IsPlayerDead)
                {
                    if (_cameraFade != null)
                    {
                        _cameraFade.StartFade(Color.black, 1.0f);
                    }
                    StartCoroutine(LoadLevel("LevelSelector"));
                }
                else
                {
                    _displayingMenuItem = _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex];
                }
                break;
            // Resolution and fullscreen change only when the row is accepted (or the page is
            // left); Quality applies as soon as its value changes.
            case MenuItemAction.Resolution:
            case MenuItemAction.Fullscreen:
                ApplyVideoOptions();
                break;
            // Used by the Yes rows of the Restart and Change Level prompts, which carry their
            // target scene.
            case MenuItemAction.LoadScene:
                if (_cameraFade != null)
                {
                    _cameraFade.StartFade(Color.black, 1.0f);
                }
                StartCoroutine(LoadLevel(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].SceneName));
                break;
            // Input is turned off before ShowDifficultySelector, which itself sets _enabled to
            // false again while the selector is open.
            case MenuItemAction.NewGame:
                _enabled = false;
                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.YesNo)
                {
                    // In the overwrite prompt, the parent slot list's cursor is the slot number;
                    // the menu steps back to that list before the selector opens.
                    GameController.CreateNewGame(_displayingMenuItem.Parent.SelectedIndex);
                    PlayerPrefs.SetInt("LastLoaded", _displayingMenuItem.Parent.SelectedIndex);
                    _displayingMenuItem = _displayingMenuItem.Parent;
                    ShowDifficultySelector(true);
                }
                else
                {
                    // Empty-slot rows sit in the slot list itself, so its own cursor is the slot
                    // number.
                    GameController.CreateNewGame(_displayingMenuItem.SelectedIndex);
                    PlayerPrefs.SetInt("LastLoaded", _displayingMenuItem.SelectedIndex);
                    ShowDifficultySelector(true);
                }
                break;
            // The Load Game list's cursor is the slot number; it is stored as LastLoaded, the game
            // is resumed, and the level selector loads after the fade.
            case MenuItemAction.LoadGame:
                _enabled = false;
                PlayerPrefs.SetInt("LastLoaded", _displayingMenuItem.SelectedIndex);
                GameController.ResumeGame(_displayingMenuItem.SelectedIndex);
                if (_cameraFade != null)
                {
                    _cameraFade.StartFade(Color.black, 1.0f);
                }
                StartCoroutine(LoadLevel("LevelSelector"));
                break;
            case MenuItemAction.Book:
                ShowBook();
                break;
            case MenuItemAction.Credits:
                ShowCredits();
                break;
            // Opens one of two purchase pages, chosen by a GameController flag, and then quits the
            // application.
            case MenuItemAction.Buy:
			   	if(GameController.IsIndieCity)
                {
                    Application.OpenURL("http://store.indiecity.com/projects/thegravedigger");
                }
                else
                {
                    Application.OpenURL("http://www.studio.example/purchasegravedigger.php");
                }
                Application.Quit();
                break;
            // Turns off input and quits once the fade reaches black; the music is not faded here.
            case MenuItemAction.ExitGame:
                _enabled = false;
                if (_cameraFade != null)
                {
                    _cameraFade.StartFade(Color.black, 1.0f);
                }
                StartCoroutine(QuitGame());
                break;
        }
    }

    /// <summary>
    /// On the Intro scene the book is reached through a fade and a camera switch; in other scenes
    /// the menu hides and the book opens in place.
    /// </summary>
    private void ShowBook()
    {
        if(Application.loadedLevelName == "Intro")
        {
            StartCoroutine(FadeToBook());
        }
        else
        {
            // Shows the book at the current camera position
            _show = false;
            // Shown being true would end WaitForBookToClose's loop at once, so it is reset before
            // the book is triggered again.
            if (_bookController.Shown)
            {
                _bookController.Reset();
            }
            _bookController.Trigger();
            StartCoroutine(WaitForBookToClose());
        }
    }

    /// <summary>
    /// Fades to black, hides the menu, opens the book, swaps from this object's camera to the book
    /// parent's camera with fog off, fades back in, and then waits for the book to close.
    /// </summary>
    private IEnumerator FadeToBook()
    {
        CameraFade fader;
        // Falls back to a CameraFade on this object when there is no main camera.
        if (Camera.mainCamera == null)
        {
            fader = GetComponent<CameraFade>();
        }
        else
        {
            fader = Camera.mainCamera.GetComponent<CameraFade>();
        }
        fader.StartFade(Color.black, 2.00f);

        // Waits until the overlay colour is exactly black; a fader that never reports exactly
        // black would keep this loop running.
        while (fader.GetScreenOverlayColor() != Color.black)
        {
            yield return null;
        }
        _show = false;

        if (_bookController.Shown)
        {
            _bookController.Reset();
        }
        _bookController.Trigger();

        // Change cameras
        camera.enabled = false;
        _bookController.Parent.camera.enabled = true;

        // Turn off fog!
        RenderSettings.fog = false;

        fader.StartFade(Color.clear, 1.00f);

        StartCoroutine(WaitForBookToClose());
    }

    private void ShowCredits()
    {
        StartCoroutine(FadeToCredits());
    }

    /// <summary>
    /// Uses the same fade-to-black wait as FadeToBook, then loads the Credits scene; the menu stays
    /// on screen during the fade.
    /// </summary>
    private IEnumerator FadeToCredits()
    {
        CameraFade fader;
        if (Camera.mainCamera == null)
        {
            fader = GetComponent<CameraFade>();
        }
        else
        {
            fader = Camera.mainCamera.GetComponent<CameraFade>();
        }
        fader.StartFade(Color.black, 2.00f);

        while (fader.GetScreenOverlayColor() != Color.black)
        {
            yield return null;
        }

        Application.LoadLevel("Credits");
    }

    /// <summary>
    /// Loops while Shown is false; the Intro branch then fades out, restores fog and the menu
    /// camera, and fades back in. In a level the menu comes back over the paused level.
    /// </summary>
    private IEnumerator WaitForBookToClose()
    {
        // Polls every 0.3 seconds rather than every frame.
        while (!_bookController.Shown)
        {
            yield return new WaitForSeconds(0.3f);
        }
        if(Application.loadedLevelName == "Intro")
        {
            CameraFade fader;
            if (Camera.mainCamera == null)
            {
                fader = GetComponent<CameraFade>();
            }
            else
            {
                fader = Camera.mainCamera.GetComponent<CameraFade>();
            }
            fader.StartFade(Color.black, 2.00f);

            while (fader.GetScreenOverlayColor() != Color.black)
            {
                yield return null;
            }
            // Restore fog!
            RenderSettings.fog = true;

            fader.StartFade(Color.clear, 1.00f);

            // Reset here lets the next ShowBook on Intro start the book again from scratch.
            _bookController.Reset();
            _bookController.Parent.camera.enabled = false;
            camera.enabled = true;
        }
        else
        {
            // The closed book resumed the level: the menu pauses it again.
            LevelController.IsMenuDisplayed = true;
            LevelController.Pause(true);
        }
        // Both branches end with the menu visible again.
        _show = true;
    }

    /// <summary>
    /// Moves the cursor up, skipping disabled, spacer and title rows and wrapping to the last row;
    /// e.g. on Options from Back (4): 3 and 2 are spacers, so it stops at Audio Options (1). It
    /// needs at least one selectable row or the loop never ends.
    /// </summary>
    private void UpPressed()
    {
        _displayingMenuItem.SelectedIndex--;
        while (_displayingMenuItem.SelectedIndex < 0 || !_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Enabled || _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Spacer || _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Title)
        {
            _displayingMenuItem.SelectedIndex--;
            if (_displayingMenuItem.SelectedIndex < 0)
            {
                _displayingMenuItem.SelectedIndex = _displayingMenuItem.Items.Length - 1;
            }
        }
    }

    /// <summary>
    /// Moves down with the same skip rules; from Back at index 4 of five rows it goes to 5, then 6,
    /// which is past Length and resets to 0. On the non-demo title menu with no saves, Exit (5)
    /// wraps past the disabled Load Game to Start New Game (1).
    /// </summary>
    private void DownPressed()
    {
        _displayingMenuItem.SelectedIndex++;
        while (_displayingMenuItem.SelectedIndex >= _displayingMenuItem.Items.Length || !_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Enabled || _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Spacer || _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Title)
        {
            _displayingMenuItem.SelectedIndex++;
            if (_displayingMenuItem.SelectedIndex > _displayingMenuItem.Items.Length)
            {
                _displayingMenuItem.SelectedIndex = 0;
            }
        }
    }

    /// <summary>
    /// Steps an enabled Option row down one value, stopping at 0; volume and quality are applied
    /// immediately, while Resolution and fullscreen only change the shown value until accepted or
    /// the page is left.
    /// </summary>
    private void LeftPressed()
    {
        if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Enabled && _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Option)
        {
                // Clamps at 0, so Left on "Off" keeps volume 0 and still re-applies it.
                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex > 0)
                {
                    _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex--;

                }

                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.MusicVolume)
                {
                    SetMusicVolume(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);

                }
                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.SpeechVolume)
                {
                    SetSpeechVolume(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);

                }
                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.EffectsVolume)
                {
                    SetEffectsVolume(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);
                }
                if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.Quality)
                {
                    ApplyVideoQuality(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);
                }
        }
    }

    /// <summary>
    /// Mirror of LeftPressed that stops at the last option; e.g. music at 10 of 0 to 10 stays at
    /// 10.
    /// </summary>
    private void RightPressed()
    {
        if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Enabled && _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Type == MenuItemType.Option)
        {
            if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex < _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Options.Length - 1)
            {
                _displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex++;

            }

            if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.MusicVolume)
            {
                SetMusicVolume(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);

            }
            if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.SpeechVolume)
            {
                SetSpeechVolume(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);

            }
            if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.EffectsVolume)
            {
                SetEffectsVolume(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);
            }
            if (_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].Action == MenuItemAction.Quality)
            {
                ApplyVideoQuality(_displayingMenuItem.Items[_displayingMenuItem.SelectedIndex].OptionIndex);
            }
        }
    }

    /// <summary>
    /// Stores the 0 to 10 level and asks LevelController to apply it to the playing music right
    /// away.
    /// </summary>
    private void SetMusicVolume(int volume)
    {
        PlayerPrefs.SetInt("MusicVolume", volume);
        LevelController.ApplyMusicVolume();
    }

    /// <summary>
    /// Same pattern as music, under the SpeechVolume key.
    /// </summary>
    private void SetSpeechVolume(int volume)
    {
        PlayerPrefs.SetInt("SpeechVolume", volume);
        LevelController.ApplySpeechVolume();
    }

    /// <summary>
    /// Same pattern again, under the EffectsVolume key.
    /// </summary>
    private void SetEffectsVolume(int volume)
    {
        PlayerPrefs.SetInt("EffectsVolume", volume);
        LevelController.ApplyEffectsVolume();
    }

    /// <summary>
    /// Matches the window size (Screen.width/height) against each entry as a "WxH" string, so the
    /// first entry of that size wins whichever refresh rate it lists; e.g. 1280x720 listed at 60
    /// and 75 Hz returns the 60 Hz entry if it comes first.
    /// </summary>
    private int GetCurrentResolutionIndex()
    {
        for (int i = 0; i < _resolutions.Count; i++)
        {
            if (_resolutions[i].width + "x" + _resolutions[i].height == Screen.width + "x" + Screen.height)
            {
                return i;
            }
        }

        // Falls back to index 0, logging the miss only outside the editor; with an empty list, 0
        // is past the end and OnGUI shows an empty value.
        if(!Application.isEditor)
        {
            Debug.LogError("Current resolution not found");
        }
        return 0;
    }

    /// <summary>
    /// Leaving the Video or Audio page, by Back or the Menu button, first commits its values; the
    /// pages are recognised by title, so those titles must stay in step with Awake.
    /// </summary>
    private void GoUpMenu()
    {
        if (_displayingMenuItem.Title == "Video Options")
        {
            ApplyVideoOptions();
        }
        else if(_displayingMenuItem.Title == "Audio Options")
        {
            ApplyAudioOptions();
        }
        // Steps up only when the parent exists and has rows; otherwise the current page stays and
        // an error is logged.
        if (_displayingMenuItem.Parent != null && _displayingMenuItem.Parent.Items != null && _displayingMenuItem.Parent.Items.Length > 0)
        {
            _displayingMenuItem = _displayingMenuItem.Parent;
        }
        else
        {
            Debug.LogError("No parent or items!");
        }
    }

    /// <summary>
    /// Reads the three volume rows of the current page and stores them; it relies on being called
    /// while Audio Options is displayed, otherwise missing rows store 0.
    /// </summary>
    private void ApplyAudioOptions()
    {
        int musicVolumeIndex = 0;
        int speechVolumeIndex = 0;
        int effectsVolumeIndex = 0;

        foreach (MenuItem item in _displayingMenuItem.Items)
        {
            if (item.Action == MenuItemAction.MusicVolume) musicVolumeIndex = item.OptionIndex;
            if (item.Action == MenuItemAction.SpeechVolume) speechVolumeIndex = item.OptionIndex;
            if (item.Action == MenuItemAction.EffectsVolume) effectsVolumeIndex = item.OptionIndex;
        }

        PlayerPrefs.SetInt("MusicVolume", musicVolumeIndex);
        PlayerPrefs.SetInt("SpeechVolume", speechVolumeIndex);
        PlayerPrefs.SetInt("EffectsVolume", effectsVolumeIndex);
    }

    /// <summary>
    /// Reads Resolution and fullscreen from the rows of the current page, so it must run while
    /// Video Options is displayed (from accepting one of those rows, or GoUpMenu).
    /// </summary>
    private void ApplyVideoOptions()
    {
        int resolutionIndex = 0;
        int fullscreenFlag = 0;

        foreach (MenuItem item in _displayingMenuItem.Items)
        {
            if (item.Action == MenuItemAction.Resolution) resolutionIndex = item.OptionIndex;
            if (item.Action == MenuItemAction.Fullscreen) fullscreenFlag = item.OptionIndex;
        }

        if (_resolutions.Count > 0)
        {
            // Calls SetResolution only when size or fullscreen differs; e.g. index 2 = 1600x900
            // with YES while the screen is 1920x1080 gives SetResolution(1600, 900, true).
            if (Screen.currentResolution.width != _resolutions[resolutionIndex].width || Screen.currentResolution.height != _resolutions[resolutionIndex].height || Screen.fullScreen != (fullscreenFlag == 1))
            {
                Screen.SetResolution(_resolutions[resolutionIndex].width, _resolutions[resolutionIndex].height, fullscreenFlag == 1);
            }

            PlayerPrefs.SetInt("VideoWidth", _resolutions[resolutionIndex].width);
            PlayerPrefs.SetInt("VideoHeight", _resolutions[resolutionIndex].height);
        }

        // The fullscreen choice is saved even when the resolution list is empty.
        PlayerPrefs.SetInt("VideoFullscreen", fullscreenFlag);
    }

    /// <summary>
    /// Skips the switch when the level is unchanged; the true argument lets expensive changes such
    /// as anti-aliasing be applied. The choice is always saved.
    /// </summary>
    private void ApplyVideoQuality(int quality)
    {
        if (QualitySettings.GetQualityLevel() != quality)
        {
            QualitySettings.SetQualityLevel(quality, true);
        }

        PlayerPrefs.SetInt("VideoQuality", quality);
    }

    /// <summary>
    /// Draws the title, then one horizontal row per child of the current node inside a full-screen
    /// area centred by flexible spaces; nothing is drawn when GameController.DisplayHUD is off.
    /// </summary>
    private void OnGUI()
    {
        if (_show && GameController.DisplayHUD)
        {
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();
            GUILayout.Label("THE GRAVE DIGGER", _titleStyle);
            GUILayout.FlexibleSpace();
            if (!_selectingDifficulty)
            {
                for (int i = 0; i < _displayingMenuItem.Items.Length; i++)
                {
                    if (_displayingMenuItem.Items[i].Type == MenuItemType.Spacer)
                    {
                        GUILayout.BeginHorizontal(_menuSpacerStyle);

                    }
                    else
                    {
                        GUILayout.BeginHorizontal(_menuItemStyle);

                    }
                    // Unselected rows reserve the same 32 pixels as the selector icon so all
                    // titles line up.
                    if (i == _displayingMenuItem.SelectedIndex)
                    {
                        GUILayout.Label(_selectedIcon, _selectorStyle);
                    }
                    else
                    {
                        GUILayout.Space(32);
                    }
                    if (_displayingMenuItem.Items[i].Type == MenuItemType.Option)
                    {
                        if (_displayingMenuItem.Items[i].Enabled)
                        {
                            GUILayout.Label(_displayingMenuItem.Items[i].Title, _menuOptionLabelStyle);
                        }
                        else
                        {
                            GUILayout.Label(_displayingMenuItem.Items[i].Title, _menuOptionLabelDisabledStyle);
                        }

                        // The left arrow appears only when the value can go lower; its rect is
                        // hit-tested for Update's click handling.
                        if (_displayingMenuItem.Items[i].OptionIndex > 0)
                        {
                            GUILayout.BeginHorizontal(GUILayout.Width(32));
                            GUILayout.Label(_leftArrowIcon, _leftArrowStyle);
                            GUILayout.EndHorizontal();
                            _displayingMenuItem.Items[i].OverLeftArrow = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);
                        }
                        else
                        {
                            GUILayout.Space(32);
                        }

                        GUILayout.BeginHorizontal(GUILayout.Width(32));
                        // Guards the out-of-range case, such as an empty resolution list, by
                        // drawing an empty value.
                        if (_displayingMenuItem.Items[i].OptionIndex >= _displayingMenuItem.Items[i].Options.Length)
                        {
                            GUILayout.Label(string.Empty, _menuOptionTextStyle);
                        }
                        else
                        {
                            GUILayout.Label(_displayingMenuItem.Items[i].Options[_displayingMenuItem.Items[i].OptionIndex], _menuOptionTextStyle);
                        }
                        GUILayout.EndHorizontal();
                        _displayingMenuItem.Items[i].OverOption = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);

                        // The right arrow appears only when the value can go higher.
                        if (_displayingMenuItem.Items[i].OptionIndex < _displayingMenuItem.Items[i].Options.Length - 1)
                        {
                            GUILayout.BeginHorizontal(GUILayout.Width(32));
                            GUILayout.Label(_rightArrowIcon, _rightArrowStyle);
                            GUILayout.EndHorizontal();
                            _displayingMenuItem.Items[i].OverRightArrow = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);
                        }
                        else
                        {
                            GUILayout.Space(32);
                        }
                    }
                    else
                    {
                        if (_displayingMenuItem.Items[i].Enabled)
                        {
                            GUILayout.Label(_displayingMenuItem.Items[i].Title, _menuTextStyle);
                        }
                        else
                        {
                            GUILayout.Label(_displayingMenuItem.Items[i].Title, _menuTextDisabledStyle);
                        }
                    }
                    GUILayout.EndHorizontal();

                    // Hover is tested only on Repaint, since GetLastRect returns no real rect
                    // during the Layout pass; spacers, titles and disabled rows never take the
                    // hover.
                    if (Event.current.type == EventType.Repaint && GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) && _displayingMenuItem.Items[i].Type != MenuItemType.Spacer && _displayingMenuItem.Items[i].Type != MenuItemType.Title && _displayingMenuItem.Items[i].Enabled)
                    {
                        // The cursor follows the mouse only after the pointer has moved since the
                        // last recorded position and only once a position has been recorded, so
                        // keyboard choices are not overridden by a still cursor.
                        if (_displayingMenuItem.SelectedIndex != i && Event.current.mousePosition != _lastMousePosition && _lastMousePosition != Vector2.zero)
                        {
                            _displayingMenuItem.SelectedIndex = i;
                        }
                        _lastMousePosition = Event.current.mousePosition;
                    }
                }
                GUILayout.FlexibleSpace();
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Loads after the fade (when one is assigned) reaches black and the music fades out at one
    /// volume unit per second.
    /// </summary>
    private IEnumerator LoadLevel(string sceneName)
    {
        while ((_cameraFade != null && _cameraFade.GetScreenOverlayColor() != Color.black) || _music.volume > 0.0f)
        {
            _music.volume -= Time.deltaTime;
            yield return null;
        }
        Application.LoadLevel(sceneName);
    }

    /// <summary>
    /// Same wait as LoadLevel, with the scene fixed to "Pub".
    /// </summary>
    private IEnumerator LoadNewGame()
    {
        while ((_cameraFade != null && _cameraFade.GetScreenOverlayColor() != Color.black) || _music.volume > 0.0f)
        {
            _music.volume -= Time.deltaTime;
            yield return null;
        }
        Application.LoadLevel("Pub");
    }

    /// <summary>
    /// Waits only for the fade; with no fader assigned, Quit is called during the StartCoroutine
    /// call itself.
    /// </summary>
    private IEnumerator QuitGame()
    {
        while (_cameraFade != null && _cameraFade.GetScreenOverlayColor() != Color.black)
        {
            yield return null;
        }
        Application.Quit();
    }

    /// <summary>
    /// Opens or closes the difficulty selector with menu input turned off while it is open and back
    /// on when it closes; ResetInputAxes drops axis state so the press that changed it does not
    /// move the menu.
    /// </summary>
    public void ShowDifficultySelector(bool show)
    {
        if (show)
        {
            _difficultySelector.Show("Pub", 0, this, _music, true);
        }
        else
        {
            _difficultySelector.Hide();
        }
        _enabled = !show;
        Input.ResetInputAxes();

        _selectingDifficulty = show;
    }
}
