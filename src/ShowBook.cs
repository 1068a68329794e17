/*
 * Shows a flat 2D book image as a GUI overlay once the player comes within _triggerDistance of an
 * active trigger object, and pauses the level. Back, Action or Accept hides the overlay and lifts
 * the pause; after that, _shown stops it from triggering again unless Visible is set. Start sizes
 * the overlay once from the screen, and OnGUI draws it only while _triggered is set and _shown is
 * not.
 */
using System;
using UnityEngine;

public class ShowBook : MonoBehaviour
{
    private const float _backgroundRatio = 2f;
    private const float _transparency = 0.8f;

    [SerializeField]
    private Transform _trigger;
    [SerializeField]
    private float _triggerDistance;
    [SerializeField]
    private Font _titleFont;
    [SerializeField]
    private Font _mainFont;
    [SerializeField]
    private Texture _background;
    [SerializeField]
    private Texture _image;

    private Color _color;
    private Rect _size;
    private float _padding;
    private Rect _bookSize;

    private bool _triggered;
    private bool _shown;

    private GameObject _player;

    private GUIStyle _titleStyle = new GUIStyle();
    private GUIStyle _textStyle = new GUIStyle();
    private GUIStyle _leftColumnStyle;
    private GUIStyle _middleColumnStyle;
    private GUIStyle _rightColumnStyle;
    private GUIStyle _keysStyle = new GUIStyle();
    private GUIStyle _messageStyle = new GUIStyle();
    private GUIStyle _imageStyle = new GUIStyle();

    public bool Visible
    {
        get
        {
            return !_shown && _triggered ? true : false;
        }

        // Setting true shows the overlay without pausing the level. Setting false marks it as
        // shown, which also stops nearness from triggering it again.
        set
        {
            _shown = !value;
            _triggered = value;
        }
    }

    void Start()
    {
        _color = Color.white;
        _color.a = _transparency;
        // Padding is a twentieth of the screen height, and the width is twice the height that
        // remains. At 1280x720 this gives padding 36, height 648, width 1296 and x -8, so the book
        // can extend past the screen edges.
        _padding = Screen.height / 20f;
        float height = Screen.height - (_padding * 2);
        float width = height * _backgroundRatio;
        _size = new Rect((Screen.width - width) / 2f, _padding, width, height);
        // The background stops 70 pixels above the bottom of the area, leaving a strip for the
        // message.
        _bookSize = new Rect(_size.xMin, _size.yMin, _size.width, _size.height - 70f);

        _titleStyle.alignment = TextAnchor.MiddleCenter;
        _titleStyle.font = _titleFont;
        _titleStyle.normal.textColor = Color.black;
        _titleStyle.padding = new RectOffset(0, 0, 25, 15);

        _textStyle.font = _mainFont;
        _textStyle.normal.textColor = Color.black;
        _textStyle.alignment = TextAnchor.MiddleLeft;
        _textStyle.padding = new RectOffset(10, 10, 5, 5);
        _textStyle.wordWrap = true;

        _keysStyle.font = _mainFont;
        _keysStyle.normal.textColor = Color.black;
        _keysStyle.alignment = TextAnchor.MiddleCenter;
        _keysStyle.padding = new RectOffset(0, 0, 0, 0);

        _messageStyle.font = _mainFont;
        _messageStyle.normal.textColor = Color.white;
        _messageStyle.alignment = TextAnchor.MiddleCenter;
        _messageStyle.padding = new RectOffset(0, 30, 0, 0);

        _imageStyle.alignment = TextAnchor.MiddleCenter;
    }

    void Update()
    {
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }

        if (_player != null && !_shown && !_triggered && _trigger.gameObject.activeSelf)
        {
            if (Vector3.Distance(_player.transform.position, _trigger.transform.position) <= _triggerDistance)
            {
                _triggered = true;
                LevelController.Pause(true);
            }
        }
        else if (!_shown && _triggered)
        {
            if (Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept"))
            {
                _shown = true;
                LevelController.Pause(false);
            }
        }
    }

    void OnGUI()
    {
        if (!_shown && _triggered)
        {
            // Draws at the 0.8 alpha taken from _transparency.
            GUI.color = _color;
            GUI.DrawTexture(_bookSize, _background, ScaleMode.StretchToFill, true);

            GUILayout.BeginArea(_size);
            // Flexible space above the row pushes the message to the bottom of the area, into that
            // strip.
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();

            GUILayout.Label("Press action key to continue", _messageStyle);

            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }
}
