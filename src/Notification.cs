/*
 * Draws a fading notification box of one or more text lines, centred across the screen, with
 * Unity's immediate-mode GUI. Each ShowNotifcation overload fills in defaults and passes its
 * arguments to InternalShowNotification. That method stores what OnGUI draws and chooses which
 * fade coroutine to run. FadeIn raises the alpha of _color and then starts FadeOut, which waits
 * the display time, lowers the alpha and finally clears _show so that OnGUI stops drawing. The
 * flags _fadingIn, _shown and _fadingOut tell a new request which phase the box is in.
 */
using System.Collections;
using UnityEngine;

public class Notification : MonoBehaviour
{
    [SerializeField]
    private Font _font;
    [SerializeField]
    private Font _largeFont;

    /// <summary>
    /// Tint applied to the whole box through GUI.color. Only its alpha changes: a fresh show starts
    /// it at 0 and raises it towards 1, and the fade-out lowers it again.
    /// </summary>
    private Color _color;

    private string[] _lines;
    /// <summary>
    /// Colour of the label text, kept apart from _color, which carries the fade alpha.
    /// </summary>
    private Color _textColor;
    /// <summary>
    /// When true, OnGUI uses the large font and centres the box vertically instead of leaving it at
    /// the top of the screen.
    /// </summary>
    private bool _special;

    private GUIStyle _titleStyle;
    /// <summary>
    /// Set by each request and cleared at the end of FadeOut. OnGUI draws only while it is true.
    /// </summary>
    private bool _show;
    /// <summary>
    /// _fadingIn is set while FadeIn runs. _shown covers the time from the end of FadeIn to the end
    /// of FadeOut's wait. _fadingOut is set once that wait is over.
    /// </summary>
    private bool _fadingIn;
    private bool _shown;
    private bool _fadingOut;

    private void Start()
    {
        _color = Color.white;

        _titleStyle = new GUIStyle();
        _titleStyle.fontStyle = FontStyle.Normal;
        _titleStyle.normal.textColor = Color.white;
        _titleStyle.alignment = TextAnchor.MiddleCenter;
        _titleStyle.padding = new RectOffset(15, 15, 5, 5);
    }

    private void Update()
    {
    }

    public void ShowNotifcation(string text)
    {
        // A single line with no duration stays up for one second after it has faded in.
        InternalShowNotification(new string[] { text }, 1f, null, Color.white, false);
    }

    public void ShowNotifcation(string text, float displayTime)
    {
        InternalShowNotification(new string[] { text }, displayTime, null, Color.white, false);
    }

    public void ShowNotifcation(string text, float displayTime, Color color)
    {
        InternalShowNotification(new string[] { text }, displayTime, null, color, false);
    }

    public void ShowNotifcation(string line1, string line2, float displayTime, AudioClip sound)
    {
        InternalShowNotification(new string[] { line1, line2 }, displayTime, sound, Color.white, false);
    }

    public void ShowNotifcation(string line1, string line2, float displayTime)
    {
        InternalShowNotification(new string[] { line1, line2 }, displayTime, null, Color.white, false);
    }

    public void ShowNotifcation(string line1, string line2, float displayTime, Color color)
    {
        InternalShowNotification(new string[] { line1, line2 }, displayTime, null, color, false);
    }

    public void ShowNotifcation(string text, float displayTime, AudioClip sound)
    {
        InternalShowNotification(new string[] { text }, displayTime, sound, Color.white, false);
    }

    public void ShowNotifcation(string[] lines, float displayTime, bool special)
    {
        InternalShowNotification(lines, displayTime, null, Color.white, special);
    }

    public void ShowNotifcation(string[] lines, float displayTime, bool special, AudioClip sound)
    {
        InternalShowNotification(lines, displayTime, sound, Color.white, special);
    }

    private void InternalShowNotification(string[] lines, float displayTime, AudioClip sound, Color color, bool special)
    {
        // A request takes one of three paths. If nothing is visible or the box is fading out, a
        // fresh fade-in starts from alpha 0. If the box is fully shown, it keeps its alpha and
        // FadeOut restarts, so the new text gets the full displayTime. During a fade-in no
        // coroutine changes, and the running fade-in keeps the displayTime it was started with.
        if (!_fadingIn && !_shown)
        {
            if (_fadingOut)
            {
                // Stops the fade-out so it can neither lower the alpha nor clear _show while the
                // new fade-in runs.
                StopAllCoroutines();
            }

            _color = Color.white;
            _color.a = 0f;
            StartCoroutine(FadeIn(displayTime));
        }
        else if (!_fadingIn && _shown)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOut(displayTime));
        }

        // Text, colour and style are replaced in every case, so a request made during a fade
        // changes the content of the box already on screen.
        _show = true;
        _lines = lines;
        _textColor = color;
        _special = special;

        if (sound != null)
        {
            Camera.mainCamera.GetComponent<AudioSource>().PlayOneShot(sound);
        }
    }

    private IEnumerator FadeIn(float displayTime)
    {
        _fadingIn = true;

        while (_color.a < 1)
        {
            // Alpha rises by up to 5 per second, with each step capped at 1. At 60 frames per
            // second each step is about 0.083, so the fade-in takes roughly 0.2 seconds.
            _color.a += Mathf.Clamp01(Time.deltaTime * 5f);
            yield return null;
        }

        _fadingIn = false;
        _shown = true;

        // Clears every other coroutine on this component before the single FadeOut starts.
        StopAllCoroutines();
        StartCoroutine(FadeOut(displayTime));
    }

    private void OnGUI()
    {
        if (_show)
        {
            _titleStyle.normal.textColor = _textColor;

            if (_special)
            {
                _titleStyle.font = _largeFont;
            }
            else
            {
                _titleStyle.font = _font;
            }

            GUI.color = _color;

            // The area covers the whole screen, and the flexible space on both sides of the
            // horizontal group centres the box across it.
            GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));

            // Flexible space above and below, used only for special notifications, pushes the box
            // to the vertical middle of the screen.
            if (_special)
            {
                GUILayout.FlexibleSpace();
            }

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical("box");

            foreach (var line in _lines)
            {
                GUILayout.Label(line, _titleStyle);
            }
            
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            if (_special)
            {
                GUILayout.FlexibleSpace();
            }

            GUILayout.EndArea();
        }
    }

    private IEnumerator FadeOut(float delay)
    {
        // The display time is counted from here, after any fade-in has finished.
        yield return new WaitForSeconds(delay);

        _shown = false;
        _fadingOut = true;

        // The loop also ends if a fade-in has begun.
        while (_color.a > 0 && _fadingOut && !_fadingIn)
        {
            // Alpha falls by 1 per second, so a fully opaque box takes about a second to vanish.
            _color.a -= Time.deltaTime;
            yield return null;
        }

        _show = false;
    }
}
