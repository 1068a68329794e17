/*
 * Shows a modal box over the level selector, drawn with Unity's immediate-mode GUI, saying that a
 * cemetery is locked or that a new one has been unlocked. ShowLocked and ShowUnlocked store the
 * message and set _show. Both also clear _enabled, so Update ignores input until Enable is called.
 * In demo builds the locked message offers two options, chosen with the stick, the scroll wheel or
 * mouse hover and confirmed with Action or Accept; in other builds any key closes it. Input closes
 * the box through HideNotification on the LevelSelector found on the same object.
 */
using UnityEngine;

public class SelectorNotification : MonoBehaviour, ISelector
{
    /// <summary>
    /// The space between the top of the window and the elements inside it.
    /// </summary>
	private const float _padding = 25f;

    private enum MessageType
    {
        Locked,
        Unlocked,
    }

    [SerializeField]
    private Font _font;
    [SerializeField]
    private Texture _selectedIcon;
    [SerializeField]
    private Texture _lockedIcon;
    [SerializeField]
    private Texture _unlockedIcon;

    /// <summary>
    /// Screen area computed once in Start. OnGUI centres the box inside it with flexible space.
    /// </summary>
    private Rect _areaSize;
    private bool _show;

    private GUIStyle _titleStyle;
    private GUIStyle _screenshotStyle;
    private GUIStyle _textStyle;
    private GUIStyle _optionStyle;
    private GUIStyle _infoStyle;
    private GUIStyle _iconStyle;
    private GUIStyle _infoBoxStyle;
    private GUIStyle _selectorStyle;

    private LevelSelector _levelSelector;

    /// <summary>
    /// Number of cemeteries still to complete before the locked one opens, shown in the non-demo
    /// locked message.
    /// </summary>
    private int _levelsToGo;
    private MessageType _messageType;

    private string _unlockedSceneName;
    private Texture _unlockedSceneImage;

    /// <summary>
    /// Option chosen in the demo. 0 is the buy option and 1 declines it, and UpPressed and
    /// DownPressed keep the value in that range.
    /// </summary>
    private int _selectedIndex;
    /// <summary>
    /// Gates input in Update. Drawing in OnGUI depends only on _show.
    /// </summary>
    private bool _enabled = true;
    /// <summary>
    /// Latch that makes a held stick move the selection only once. It clears only when both axes
    /// are back at exactly zero.
    /// </summary>
    private bool _axisInUse;

    /// <summary>
    /// Vector2.zero means no mouse position has been recorded since the box was last closed. Until
    /// a real position is seen, the hover check in OnGUI does not change the selection.
    /// </summary>
    private Vector2 _lastMousePosition = Vector2.zero;

    public void ShowLocked(Level level, int sequentiallyCompletedLevels)
    {
        // Input stays off until Enable is called.
        _enabled = false;
        _messageType = MessageType.Locked;
        // For example, a level unlocked after 5 cemeteries, with 3 completed in sequence, gives 2,
        // shown as "Complete 2 more cemeteries to unlock it".
        _levelsToGo = level.UnlockedAfter - sequentiallyCompletedLevels;
        _show = true;
    }

    public void ShowUnlocked(string sceneName, Texture screenshot)
    {
        _enabled = false;
        _unlockedSceneName = sceneName;
        _unlockedSceneImage = screenshot;
        _messageType = MessageType.Unlocked;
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

    void Start()
    {
        // Expects a LevelSelector on the same GameObject. Update calls its HideNotification to
        // close the box.
        _levelSelector = transform.GetComponent<LevelSelector>();

        var height = Screen.height - 50f;
        var width = Screen.width - 150f;

        // Width is the screen width less 150, so x is always 75. For example, a 1280x720 screen
        // gives Rect(75, 25, 1130, 670).
        _areaSize = new Rect(
            (Screen.width - width) / 2f, 
            _padding, width, height
            );

		_titleStyle = new GUIStyle();
		_titleStyle.normal.textColor = Color.white;
		_titleStyle.font = _font;
        _titleStyle.fontSize = 38;
        _titleStyle.alignment = TextAnchor.MiddleCenter;

        _textStyle = new GUIStyle();
        _textStyle.normal.textColor = Color.white;
        _textStyle.font = _font;
        _textStyle.fontSize = 32;
        _textStyle.padding = new RectOffset(10, 0, 0, 0);
        _textStyle.alignment = TextAnchor.MiddleCenter;

        _optionStyle = new GUIStyle();
        // Option labels copy the colour, font and size of the body text, but align left so that
        // both choices line up behind the selector column.
        _optionStyle.normal.textColor = _textStyle.normal.textColor;
        _optionStyle.font = _textStyle.font;
        _optionStyle.fontSize = _textStyle.fontSize;
        _optionStyle.padding = new RectOffset(10, 0, 0, 0);
        _optionStyle.alignment = TextAnchor.MiddleLeft;

        _infoStyle = new GUIStyle();
        _infoStyle.normal.textColor = Color.white;
        _infoStyle.font = _font;
        _infoStyle.padding = new RectOffset(10, 0, 0, 0);
        _infoStyle.fontSize = 20;

        _infoBoxStyle = new GUIStyle();
        _infoBoxStyle.alignment = TextAnchor.MiddleCenter;
        _infoBoxStyle.margin = new RectOffset(15, 15, 15, 15);
        _infoBoxStyle.fixedHeight = 50f;

        _iconStyle = new GUIStyle();
        _iconStyle.alignment = TextAnchor.MiddleCenter;
        _iconStyle.fixedWidth = 32f;
        _iconStyle.margin.top = 5;

        // The selector has the same 32-pixel width as the blank space drawn for an unselected
        // option, so option text stays in place when the selection moves.
        _selectorStyle = new GUIStyle();
        _selectorStyle.alignment = TextAnchor.MiddleRight;
        _selectorStyle.fixedWidth = 32f;
    }

    void Update()
    {
        if (_show && _enabled)
        {
            if (GameController.IsDemo)
            {
                // A raw vertical value below -0.5 moves the selection down and one above 0.5 moves
                // it up, once per push because of _axisInUse.
                if (Input.GetAxisRaw("Vertical") < -0.5f && !_axisInUse)
                {
                    _axisInUse = true;
                    this.DownPressed();
                }
                else if (Input.GetAxisRaw("Vertical") > 0.5f && !_axisInUse)
                {
                    _axisInUse = true;
                    this.UpPressed();
                }
                else if (Input.GetAxisRaw("Horizontal") == 0f
                    && Input.GetAxisRaw("Vertical") == 0f)
                {
                    _axisInUse = false;
                }

                if (Input.anyKeyDown)
                {
                    if (Input.GetButtonDown("Action") || Input.GetButtonDown("Accept"))
                    {
                        _enabled = false;

                        // Index 0 is the buy option. It opens one of two store pages in the
                        // browser, chosen by a GameController flag, and then quits the
                        // application.
                        if (_selectedIndex == 0)
                        {
                            if (GameController.IsIndieCity)
                            {
                                Application.OpenURL("http://store.indiecity.com/projects/thegravedigger");
                            }
                            else
                            {
                                Application.OpenURL("http://www.studio.example/purchasegravedigger.php");
                            }

                            Application.Quit();
                        }

                        // Close sequence: clear the mouse sentinel, hide through the level
                        // selector, reset the input axes so the same press does not carry over,
                        // and start the next message on the first option.
                        _lastMousePosition = Vector3.zero;
                        _levelSelector.HideNotification();
                        Input.ResetInputAxes();
                        _selectedIndex = 0;
                    }
                    else if (Input.GetButtonDown("Back") || Input.GetButtonDown("Menu"))
                    {
                        _enabled = false;
                        _lastMousePosition = Vector3.zero;
                        _levelSelector.HideNotification();
                        Input.ResetInputAxes();
                        _selectedIndex = 0;
                    }
                }
                else if (Input.GetAxis("Mouse ScrollWheel") != 0)
                {
                    if (Input.GetAxis("Mouse ScrollWheel") < 0)
                    {
                        this.DownPressed();
                    }
                    else if (Input.GetAxis("Mouse ScrollWheel") > 0)
                    {
                        this.UpPressed();
                    }
                }
            }
            else
            {
                // Outside demo builds there are no options to choose, so any new key press closes
                // the message.
                if (Input.anyKeyDown)
                {
                    _enabled = false;
                    _lastMousePosition = Vector3.zero;
                    _levelSelector.HideNotification();
                    Input.ResetInputAxes();
                    _selectedIndex = 0;
                }
            }
        }
    }

    private void UpPressed()
    {
        if (_selectedIndex > 0)
        {
            _selectedIndex--;
        }
    }

    private void DownPressed()
    {
        // Only two options exist, so the index stops at 1.
        if (_selectedIndex < 1)
        {
            _selectedIndex++;
        }
    }

    void OnGUI()
    {
        // Orders this box against other OnGUI scripts, where a lower depth is drawn on top.
        GUI.depth = 2;

        if (_show)
        {
            // Built from the skin's button style, which reads GUI.skin and so works only inside
            // OnGUI. The style is therefore created again on each call.
            _screenshotStyle = new GUIStyle("button");
            _screenshotStyle.alignment = TextAnchor.MiddleCenter;
            _screenshotStyle.fixedWidth = 256f;
            _screenshotStyle.fixedHeight = 128f;
            _screenshotStyle.margin = new RectOffset(22, 22, 10, 10);

            GUILayout.BeginArea(_areaSize);
            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            // The box is a fixed 550 pixels wide. It is 100 pixels high for the locked message and
            // 300 for the unlocked one with its screenshot, and flexible space around it centres
            // it in _areaSize.
            GUILayout.BeginVertical("box", GUILayout.Width(550f), GUILayout.Height(_messageType == MessageType.Locked ? 100 : 300));
            GUILayout.Space(32f);

            switch (_messageType)
            {
                case MessageType.Locked:

                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(_lockedIcon, _iconStyle);
    			    GUILayout.Space(_padding);
                    GUILayout.Label("This cemetery is locked", _titleStyle);
    			    GUILayout.Space(_padding);
                    GUILayout.Label(_lockedIcon, _iconStyle);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
    			    GUILayout.Space(32f);

                    if (GameController.IsDemo)
                    {
                        GUILayout.Label("This is a demo, buy the full game?", _textStyle);
                        GUILayout.Space(30f);

                        // Draws the two options, and i matches the value _selectedIndex takes for
                        // each.
                        for (var i = 0; i < 2; i++)
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Space(100f);

                            if (i == _selectedIndex)
                            {
                                GUILayout.Label(_selectedIcon, _selectorStyle);
                            }
                            else
                            {
                                // A blank the width of the selector keeps an unselected option
                                // aligned with the selected one.
                                GUILayout.Space(32f);
                            }

                            if (i == 0)
                            {
                                GUILayout.Label("Yes, indubitably!", _optionStyle);
                            }
                            else if (i == 1)
                            {
                                GUILayout.Label("Not today thank you", _optionStyle);
                            }

                            GUILayout.EndHorizontal();

                            // GUILayoutUtility.GetLastRect gives the real layout rectangle only
                            // during Repaint, so hover is tested then, against the row just
                            // closed.
                            if (Event.current.type == EventType.Repaint)
                            {
                                if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                                {
                                    // Hover changes the selection only when the mouse has moved
                                    // since the last recorded position, a position has been
                                    // recorded since the box was last closed, and no key is held.
                                    // A cursor left resting on an option therefore does not
                                    // override a choice made with the stick or keyboard.
                                    if (_selectedIndex != i
                                        && Event.current.mousePosition != _lastMousePosition
                                        && _lastMousePosition != Vector2.zero && !Input.anyKey)
                                    {
                                        _selectedIndex = i;
                                    }

                                    _lastMousePosition = Event.current.mousePosition;
                                }
                            }

                            GUILayout.Space(12);
                        }
                    }
                    else
                    {
                        // Uses the singular only for exactly 1, so a count of 0 or less still
                        // reads "cemeteries".
                        GUILayout.Label("Complete " + _levelsToGo + " more " 
                            + (_levelsToGo == 1 ? "cemetery" : "cemeteries") + " to unlock it", 
                            _textStyle);
                    }

                    break;

                case MessageType.Unlocked:

                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(_unlockedIcon, _iconStyle);
                    GUILayout.Space(_padding);
                    GUILayout.Label("New cemetery unlocked", _titleStyle);
                    GUILayout.Space(_padding);
                    GUILayout.Label(_unlockedIcon, _iconStyle);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();               
                    GUILayout.Space(32);
                       
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();                   
                    GUILayout.BeginVertical();
                    GUILayout.Label(_unlockedSceneName, _textStyle);
                    // The screenshot is shown in a button-styled frame of 256 by 128 pixels.
                    GUILayout.Label(_unlockedSceneImage, _screenshotStyle);
                    GUILayout.EndVertical();
                    GUILayout.FlexibleSpace();  
                    GUILayout.EndHorizontal(); 

                    break;
            }

            GUILayout.Space(32f);
            GUILayout.FlexibleSpace();

            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();

            GUILayout.EndArea();
        }
    }
}
