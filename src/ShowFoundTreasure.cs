/*
 * Draws a "You found:" box at the top left listing each collectable's icon and name, or "Nothing"
 * for an empty list, then fades it out. ShowCollectables stores the list. After 3 s,
 * FadeOutAfterTime runs Fade, which lowers the alpha of _color, the tint OnGUI applies. At zero
 * alpha, Fade hides the box and restores white. Start builds the GUI styles once from the
 * serialized font.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShowFoundTreasure : MonoBehaviour
{
    [SerializeField] private Font _font;
    private Color _color;
    private List<Collectable> _collectables;
    private bool _show;

    public Font Font { get { return _font; } }

    private GUIStyle _titleStyle = new GUIStyle();
    private GUIStyle _textStyle = new GUIStyle();
    private GUIStyle _nothingTextStyle = new GUIStyle();
    private GUIStyle _iconStyle = new GUIStyle();

    void Start()
    {
        _color = Color.white;
        
		_titleStyle.font = _font;
		_titleStyle.fontStyle = FontStyle.Normal;
		_titleStyle.normal.textColor = Color.white;
		_titleStyle.alignment = TextAnchor.MiddleCenter;
		_titleStyle.padding = new RectOffset(15, 15, 5, 5);
		
		_textStyle.font = _font;
		_textStyle.normal.textColor = Color.white;
		_textStyle.alignment = TextAnchor.MiddleLeft;
		_textStyle.padding = new RectOffset(5, 15, 10, 10);
        
		_nothingTextStyle.font = _font;
		_nothingTextStyle.normal.textColor = Color.white;
		_nothingTextStyle.alignment = TextAnchor.MiddleCenter;
		_nothingTextStyle.padding = new RectOffset(5, 15, 10, 10);
		
		_iconStyle.alignment = TextAnchor.MiddleLeft;
		_iconStyle.fixedWidth = 32;
		_iconStyle.margin = new RectOffset(0, 10, 15, 0);
    }

    void Update()
    {
        
    }

    void OnGUI()
    {
        GUI.color = _color;

        // The stored list is read on every GUI pass, so changes made to it after ShowCollectables
        // appear in the box.
        if (_show && _collectables != null)
        {
            float padding = 10;
            GUILayout.BeginArea(new Rect(0, 0, Screen.width - padding, Screen.height - padding));

            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical("box");            
            
            GUILayout.Label("You found:", _titleStyle);

            if (_collectables.Count > 0)
            {
                foreach (Collectable collectable in _collectables)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(collectable.Icon, _iconStyle);
                    GUILayout.Label(collectable.Name, _textStyle);
                    GUILayout.EndHorizontal();
                }
            }
            else
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Nothing", _nothingTextStyle);
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();
			// Flexible space takes the rest of the row, keeping the box only as wide as its
			// content.
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }
    }

    IEnumerator FadeOutAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        // Started by name; StopAllCoroutines in ShowCollectables still stops both this wait and
        // the fade.
        yield return StartCoroutine("Fade");
    }

    IEnumerator Fade()
    {
        while (_color.a > 0.0f)
        {
            // Alpha drops by 1 per second from 1, so the fade lasts about a second and the whole
            // display about four.
            _color.a -= Time.deltaTime;
            yield return null;
        }

        _show = false;
        _color = Color.white;
    }
    
    /// <summary>
    /// Each call drops an earlier timer or fade and starts a new fade timer at full colour.
    /// </summary>
    public void ShowCollectables(List<Collectable> collectables)
    {
        _collectables = collectables;
        _show = true;
        StopAllCoroutines();
        _color = Color.white;

        StartCoroutine(FadeOutAfterTime(3.0f));
    }
}
