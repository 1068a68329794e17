/*
 * Runs the end-credits screen. Start fades in from black, builds four text styles and splits the
 * credits TextAsset into lines, and after three seconds Update starts raising the scroll offset
 * that OnGUI passes to a scroll view. OnGUI lays out the credit lines between two image columns
 * over a tiled background. Reaching the end of the scroll, or pressing Back, Action or Accept,
 * fades the screen to black, fades the music out and then loads the Intro level.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

public class Credits : MonoBehaviour 
{
	[SerializeField]
	private TextAsset _credits;
	[SerializeField]
	private Font _font;
	[SerializeField]
	private Color _textColor = Color.black;
	/// <summary>
	/// Scroll rate in GUI pixels per second, added to the vertical scroll offset each frame once
	/// scrolling has begun.
	/// </summary>
	[SerializeField]
	private float _speed;
	[SerializeField]
	private GUISkin _skin;
	[SerializeField]
	private Texture[] _images;
	[SerializeField]
	private Texture _background;
	[SerializeField]
	private AudioSource _music;

	private GUIStyle _titleStyle = new GUIStyle();
	private GUIStyle _headerStyle = new GUIStyle();
	private GUIStyle _textStyle = new GUIStyle();
	private GUIStyle _smallStyle = new GUIStyle();
	/// <summary>
	/// Vertical gap in pixels left above each side image; the right column uses half of it before
	/// its first image.
	/// </summary>
	private const int IMAGE_SPACEING = 700;
	/// <summary>
	/// Stays false for the first three seconds so the text holds still while the opening fade runs.
	/// </summary>
	private bool _scrolling;
	/// <summary>
	/// Requested scroll offset; it keeps growing past the end of the content, which is how the end
	/// is detected.
	/// </summary>
	private Vector2 _position = new Vector2(0f,0f);
	/// <summary>
	/// Offset the scroll view actually used; it stops growing when the content runs out.
	/// </summary>
	private Vector2 _lastPosition = new Vector2(0f,0f);
	private List<string> credits = new List<string>();
	/// <summary>
	/// Cleared when the exit sequence starts, so a key press and the end of the scroll can't both
	/// start it.
	/// </summary>
	private bool _active = true;
	/// <summary>
	/// Rectangle of the laid-out content, captured during Repaint and used on the next OnGUI pass
	/// to size the background.
	/// </summary>
	private Rect _size;
	private CameraFade _cameraFade;
	
	// Use this for initialization
	void Start () 
	{
		Screen.showCursor = false;
		
		LevelController.ApplyMusicVolume();
		
		_cameraFade = Camera.mainCamera
			.GetComponent<CameraFade>();
		// The overlay starts fully black; the fade to clear at the end of Start uncovers the
		// screen over 4 seconds, and scrolling starts at the 3 second mark.
		_cameraFade.SetScreenOverlayColor(Color.black);
		
		_titleStyle.font = _font;
		_titleStyle.fontSize = 100;
		_titleStyle.fontStyle = FontStyle.Normal;
		_titleStyle.normal.textColor = _textColor;
		_titleStyle.alignment = TextAnchor.UpperCenter;
		_titleStyle.padding = new RectOffset(0,0,20,60);
		
		_textStyle.font = _font;
		_textStyle.fontSize = 40;
		_textStyle.fontStyle = FontStyle.Normal;
		_textStyle.normal.textColor = _textColor;
		_textStyle.alignment = TextAnchor.UpperCenter;
		_textStyle.padding = new RectOffset(0,0,5,5);
		
		// The header and small styles copy the font, colour, alignment and padding of the text
		// style and differ only in size.
		_headerStyle.fontSize = 60;
		_headerStyle.font = _textStyle.font;
		_headerStyle.fontStyle = _textStyle.fontStyle;
		_headerStyle.normal.textColor = _textStyle.normal.textColor;
		_headerStyle.alignment = _textStyle.alignment;
		_headerStyle.padding = _textStyle.padding;
		
		_smallStyle.fontSize = 30;
		_smallStyle.font = _textStyle.font;
		_smallStyle.fontStyle = _textStyle.fontStyle;
		_smallStyle.normal.textColor = _textStyle.normal.textColor;
		_smallStyle.alignment = _textStyle.alignment;
		_smallStyle.padding = _textStyle.padding;

		// Each line of the asset becomes one entry, in order; OnGUI reads tags from the start of
		// each line.
		StringReader reader = new StringReader(_credits.text);
		string line;
		while((line = reader.ReadLine()) != null)
		{
			credits.Add (line);
		}
		reader.Close();
		
		// Repeat wrapping lets the background texture tile when DrawTextureWithTexCoords asks for
		// coordinates above 1.
		_background.wrapMode = TextureWrapMode.Repeat;
		
		_cameraFade.StartFade(Color.clear, 4);
		StartCoroutine(StartScrolling (3));
	}
	private IEnumerator StartScrolling(int seconds)
	{
		yield return new WaitForSeconds(seconds);
		_scrolling = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_scrolling)
		{
			_position.y += (Time.deltaTime * _speed);
		}
		
		if(_active)
		{
			// Any of the three buttons starts the same exit sequence that reaching the end of the
			// scroll starts.
			if(Input.GetButtonDown("Back") || Input.GetButtonDown("Action") 
			   || Input.GetButtonDown("Accept"))
			{
				_active = false;
				_cameraFade.StartFade(Color.black, 2);
				StartCoroutine(GoBackToIntro());
			}
		}
	}
	private IEnumerator GoBackToIntro()
	{
		
		
		// Runs until the fade has reached black and the music is silent; at full volume 1 the
		// music drops by deltaTime each frame, so it reaches 0 after about one second.
		while(_cameraFade.GetScreenOverlayColor() != Color.black
		      || _music.volume > 0)
		{
			_music.volume -= Time.deltaTime;
			yield return null;
		}
		
		Application.LoadLevel("Intro");
	}
	void OnGUI()
	{
		GUI.skin = _skin;
			
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		
		// When the requested offset is larger than the one the view returns, the view has clamped
		// it, meaning the last line has scrolled into place.
		_lastPosition = GUILayout.BeginScrollView(_position);
		if(_position.y > _lastPosition.y && _active)
		{
			_active = false;
			_cameraFade.StartFade(Color.black, 2);
			StartCoroutine(GoBackToIntro());
		}
		
		GUILayout.BeginHorizontal(_images[1], new GUIStyle());
		
		// Texture coordinates are the drawn size divided by the texture size, so the texture tiles
		// at its own pixel size; a 1024 pixel wide area over a 256 pixel texture repeats it 4
		// times across.
		GUI.DrawTextureWithTexCoords(_size, _background, 
		                             new Rect(0, 0, 
		         _size.width/_background.width, _size.height/_background.height));
		
		// The left column of images 1, 3 and 5 appears only on screens at least 1400 pixels wide;
		// the right column of images 0, 2, 4 and 6 needs 1100, so _images needs at least seven
		// entries.
		if(Screen.width >= 1400)
		{
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();

			GUILayout.Space(IMAGE_SPACEING);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[1]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			GUILayout.Space(IMAGE_SPACEING);
			GUILayout.BeginHorizontal();

			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[3]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			GUILayout.Space(IMAGE_SPACEING);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[5]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();

		GUILayout.Label("THE GRAVE DIGGER", _titleStyle, GUILayout.MaxWidth(750));
		
		foreach(string credit in credits)
		{
			// "<header>" is 8 characters and "<small>" is 7, so the Substring calls strip exactly
			// the tag.
			if(credit.StartsWith("<header>"))
			{
				GUILayout.Label (credit.Substring(8), _headerStyle, GUILayout.MaxWidth(750));	
			}
			else if(credit.StartsWith ("<small>"))
			{
				GUILayout.Label (credit.Substring(7), _smallStyle, GUILayout.MaxWidth(750));
			}
			else if(credit.StartsWith("<split>"))
			{
				// A split line places the text after the tag and before the first '|' on the left
				// and the next segment on the right, for example "<split>Code|Team" shows "Code"
				// and "Team"; any later segments are not drawn.
				string[] words = credit.Split ('|');	
				GUILayout.BeginHorizontal(GUILayout.MaxWidth (750));
				GUILayout.Label(words[0].Substring(7), _textStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(words[1], _textStyle);
				GUILayout.EndHorizontal();
			}
			else
			{
				GUILayout.Label(credit, _textStyle, GUILayout.MaxWidth(750));	
			}
		}
		GUILayout.EndVertical();
		
		if(Screen.width >= 1100)
		{
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			
			GUILayout.Space(IMAGE_SPACEING / 2);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[0]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			GUILayout.Space(IMAGE_SPACEING);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[2]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			GUILayout.Space(IMAGE_SPACEING);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[4]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			GUILayout.Space(IMAGE_SPACEING);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(_images[6]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		if (Event.current.type == EventType.Repaint)
		{
			// Only the Repaint event has final layout rectangles, so _size is taken then and lags
			// the drawing by one pass.
			_size = GUILayoutUtility.GetLastRect();
		}
		GUILayout.EndScrollView();

		GUILayout.EndArea();
	}
	private void OnApplicationQuit()
	{
		// Outside the web player and the editor, the normal quit is cancelled and the process is
		// killed instead.
		if(!Application.isWebPlayer && !Application.isEditor)
		{
			Application.CancelQuit();
			Process.GetCurrentProcess().Kill();
		}
	}
}
