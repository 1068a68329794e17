/*
 * Draws a translucent three-column inventory overlay, but only while the Inventory button is held
 * during a level that has started, is not completed and has no menu open. Start collects the
 * tagged collectables (sorted) and graves once and builds the fixed text styles. Update and Start
 * both call SetAreaSize, which recomputes the centred area and column widths whenever the screen
 * size changes. OnGUI then counts collected treasure and dug graves on each GUI event while it
 * draws the columns.
 */
using UnityEngine;
using System.Collections.Generic;

// Show the collected items, the needed items, progress and notes.
public class Inventory : MonoBehaviour
{
	private const float _padding = 50.0f;
	/// <summary>
	/// Width-to-height ratio of the overlay; for a 1080-pixel-high screen the height is 1080 - 2*50
	/// = 980 and the width is 980 * 1.6 = 1568.
	/// </summary>
	private const float _backgroundRatio = 1.6f;
	/// <summary>
	/// Used as the alpha of GUI.color, so the background, icons and text are all drawn with this
	/// transparency.
	/// </summary>
	private const float _transparency = 0.8f;

	[SerializeField]
	private Font _headerFont;
	[SerializeField]
	private Font _mainFont;
	[SerializeField]
	private Texture _background;
	[SerializeField]
	private Texture _tick;
	[SerializeField]
	private LevelController _levelController;


	/// <summary>
	/// Filled once in Start, so only objects tagged Collectable at that moment are listed.
	/// </summary>
	private List<Collectable> _treasures = new List<Collectable>();
	private Color _color;

	private GameObject[] _graves;

	private Rect _areaSize;
	/// <summary>
	/// Both sizes start at zero, so the first SetAreaSize call with a real screen size computes the
	/// layout.
	/// </summary>
	private int _currentWidth;
	private int _currentHeight;

	private GUIStyle _titleStyle = new GUIStyle();
	private GUIStyle _notesHeaderStyle = new GUIStyle();
	private GUIStyle _notesTextStyle = new GUIStyle();
	private GUIStyle _iconStyle = new GUIStyle();
	private GUIStyle _textStyle = new GUIStyle();
	private GUIStyle _valueStyle = new GUIStyle();
	private GUIStyle _leftColumnStyle = new GUIStyle();
	private GUIStyle _middleColumnStyle = new GUIStyle();
	private GUIStyle _rightColumnStyle = new GUIStyle();
	
	// Inizialization.
	private void Start()
	{
		_color = Color.white;
		_color.a = _transparency;
		
		foreach(GameObject treasure in GameObject.FindGameObjectsWithTag("Collectable"))
		{
			_treasures.Add(treasure.GetComponent<Collectable>());
		}
		// The sort order decides the row order in both the collected and needed columns.
		_treasures.Sort(new CollectableSorter());
		
		_graves = GameObject.FindGameObjectsWithTag("Grave");
		
		SetAreaSize();

		_titleStyle.alignment = TextAnchor.MiddleCenter;
		_titleStyle.font = _headerFont;
		_titleStyle.normal.textColor = Color.black;
		_titleStyle.padding = new RectOffset(0, 0, 75, 15);

		_notesHeaderStyle.alignment = TextAnchor.MiddleCenter;
		_notesHeaderStyle.font = _headerFont;
		_notesHeaderStyle.normal.textColor = Color.black;
		_notesHeaderStyle.padding = new RectOffset(0, 0, 10, 15);
		
		_notesTextStyle.font = _mainFont;
		_notesTextStyle.normal.textColor = Color.black;
		_notesTextStyle.alignment = TextAnchor.MiddleCenter;
		_notesTextStyle.padding = new RectOffset(5, 10, 5, 5);
		
		_iconStyle.alignment = TextAnchor.MiddleLeft;
		_iconStyle.fixedWidth = 32;
		_iconStyle.fixedHeight = 32;
		_iconStyle.margin.top = 2;
		
		_textStyle.font = _mainFont;
		_textStyle.normal.textColor = Color.black;
		_textStyle.alignment = TextAnchor.MiddleLeft;
		_textStyle.padding = new RectOffset(10, 10, 5, 5);
		
		_valueStyle.font = _mainFont;
		_valueStyle.normal.textColor = Color.black;
		_valueStyle.alignment = TextAnchor.MiddleRight;
		_valueStyle.padding = new RectOffset(5, 5, 5, 5);
	}
	
	// Subsequent frames. 
	private void Update()
	{
		SetAreaSize();
	}
	
	// Set the size of the menu based on the screen size.
	private void SetAreaSize()
	{
		// Layout is rebuilt only when the resolution changes, not every frame.
		if(_currentWidth != Screen.width || _currentHeight != Screen.height)
		{
			_currentWidth = Screen.width;
			_currentHeight = Screen.height;
			
			float height = Screen.height - _padding * 2;
			float width = height * _backgroundRatio;

			// Centred horizontally; on a 1920x1080 screen x = (1920 - 1568) / 2 = 176, y = 50.
			_areaSize = new Rect((Screen.width - width) / 2, _padding, width, height);
			
			// The three column fractions add up to 0.94 of the area width, and the leading
			// FlexibleSpace takes whatever remains.
			_leftColumnStyle.fixedWidth = _areaSize.width * 0.29f;
			_leftColumnStyle.padding = new RectOffset(10, 10, 0, 0);
			
			_middleColumnStyle.fixedWidth = _areaSize.width * 0.3f;
			_middleColumnStyle.padding = new RectOffset(10, 10, 0, 0);
			
			_rightColumnStyle.fixedWidth = _areaSize.width * 0.35f;
			_rightColumnStyle.padding = new RectOffset(10, 10, 0, 0);
		}
	}

	// Draw the results.
	private void OnGUI()
	{
		GUI.color = _color;

		// The counters restart on every OnGUI call and are filled while the middle column is
		// drawn, so they must be ready before the progress labels use them.
		int graveCount = 0;
		int collected = 0;
		int needed = 0;

		// The overlay shows only while the button is held and vanishes on release.
		if(Input.GetButton("Inventory") && !LevelController.IsMenuDisplayed && LevelController.Started && !LevelController.IsCompleted)
		{
			GUI.DrawTexture(_areaSize, _background);
			
			GUILayout.BeginArea(_areaSize);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginVertical(_leftColumnStyle);
			GUILayout.Label("Items Collected", _titleStyle);
			foreach(Collectable treasure in _treasures)
			{
				if(treasure.Collected)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label(treasure.Icon, _iconStyle);
					GUILayout.Label(treasure.Name, _textStyle);
					GUILayout.EndHorizontal();
				}
			}
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical(_middleColumnStyle);
			GUILayout.Label("Items Needed", _titleStyle);
			foreach(Collectable treasure in _treasures)
			{
				// Progress counts every Treasure-type item, whether or not it is flagged as
				// needed, so this total can differ from the rows listed below.
				if(treasure.Type == Collectable.CollectableType.Treasure)
				{
					needed++;
					if(treasure.Collected)
					{
						collected++;
					}
				}
				if(treasure.Needed)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label(treasure.Icon, _iconStyle);
					GUILayout.Label(treasure.Name, _textStyle);
					if(treasure.Collected)
					{
						GUILayout.Label(_tick, _iconStyle);
					}
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
				}
			}
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical(_rightColumnStyle);
			// Splits the right column into two halves: progress on top, notes below.
			GUILayout.BeginVertical(GUILayout.Height(_areaSize.height / 2));
			GUILayout.Label("Progress", _titleStyle);
			GUILayout.Label("Treasure: " + collected + "/" + needed, _notesTextStyle);
			
			foreach(GameObject grave in _graves)
			{
				// Looks up the component on each grave on every GUI event while the overlay is
				// open.
				if(grave.GetComponent<GraveProperties>().HasBeenDug)
				{
					graveCount++;
				}
			}
			GUILayout.Label("Graves dug: " + graveCount + "/" + _graves.Length, _notesTextStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical(GUILayout.Height(_areaSize.height / 2));
			GUILayout.Label("Notes", _notesHeaderStyle);
			// Tips are read from the level controller on each draw, so changes appear immediately.
			foreach(string note in _levelController.TullyTips)
			{
				GUILayout.Label(note, _notesTextStyle);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndVertical();
			
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
}
