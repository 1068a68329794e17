/*
 * Draws a vertical meter through OnGUI while Show is true: a grave icon on top, a bar that fills
 * from the bottom, and a skull icon at the bottom. Depth sets the bar height in pixels, and
 * Progress is the fill in the same units. Other components drive all of its state.
 */
using UnityEngine;

public class DiggingMeter : MonoBehaviour
{
	private const float PADDING = 5f;
	
	private bool _show;
	private float _lastUpdate;

	private float _progress = 100f;
	private Vector2 _position = new Vector2(20, 20);
	private Vector2 _size = new Vector2(30, 100);

	[SerializeField] private Texture2D _progressBar;
	[SerializeField] private Texture2D _graveIcon;
	[SerializeField] private Texture2D _skullIcon;
	private Vector2 _iconSize = new Vector2(32, 32);
	
	public float Progress
	{
		get{
			return _progress;
		}
		set{
			_progress = value;
		}
	}

	public float Depth
	{
		get{
			return _size.y;
		}
		set{
			_size.y = value;
		}
	}

	public bool Show
	{
		get{
			return _show;
		}
		set{
			_show = value;
		}
	}

	private void Start()
	{
	}
	
	private void Update()
	{
	}


	private void OnGUI()
	{
		if (_show) {
			GUIStyle topStyle = new GUIStyle();
			topStyle.alignment = TextAnchor.MiddleLeft;
		
			GUIStyle bottomStyle = new GUIStyle();
			bottomStyle.alignment = TextAnchor.LowerCenter;
			bottomStyle.fixedWidth = 20;
			bottomStyle.fixedHeight = 20;
		
			GUIStyle middleStyle = new GUIStyle();
			middleStyle.alignment = TextAnchor.UpperCenter;
		
			// The area is tall enough for the bar plus the top icon and the padding.
			GUILayout.BeginArea(new Rect(_position.x, _position.y, _size.x, _size.y + _iconSize.y + PADDING));

			GUILayout.BeginVertical();
			GUILayout.Label(_graveIcon, topStyle);
			GUILayout.BeginVertical("box", GUILayout.Height(_size.y), GUILayout.Width(_size.x - PADDING));
			
			// The fill is capped at Depth. With Depth 100 and Progress 40, the clamp gives 0.4 and
			// the height is 38; with Progress 150 it is 98.
			float progressHeight = _size.y * Mathf.Clamp01(_progress / _size.y) - 2;
			// The top edge is set so that the group's bottom stays fixed and the fill grows
			// upward. The group clips the full-size texture down to the fill height.
			GUI.BeginGroup(
				new Rect(PADDING, 
				         _size.y - progressHeight + _iconSize.y + PADDING - 2, 
				         _size.x - PADDING - 2, 
				         progressHeight));
			
			GUI.DrawTexture(new Rect(0, 0, _size.x, _size.y), _progressBar);

			GUI.EndGroup();

			GUILayout.FlexibleSpace();
			GUILayout.Label(_skullIcon, bottomStyle);
			
			GUILayout.EndVertical();			
			GUILayout.EndVertical();

			GUILayout.EndArea();
		}
	}
}
