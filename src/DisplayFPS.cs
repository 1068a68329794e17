/*
 * Pressing F1 toggles an overlay at the bottom of the screen that shows GameController.Version and
 * an average frame rate, refreshed every _updateInterval seconds.
 */
using UnityEngine;

public class DisplayFPS : MonoBehaviour
{
	[SerializeField] private bool _enabled = false;

	private float _accum = 0f;
	private float _frames = 0f;
	private float _timeleft;
	[SerializeField] private float _updateInterval = 0.5f;

	private string _result = string.Empty;
	private GUIStyle _style = new GUIStyle ();
	
	private void Start()
	{
		_timeleft = _updateInterval;

		_style.alignment = TextAnchor.LowerRight;
		_style.normal.textColor = Color.white;
		_style.padding = new RectOffset (5, 5, 5, 5);
	}

	private void Update()
	{
		if (_enabled) {
			_timeleft -= Time.deltaTime;
			// Accumulates per-frame rates scaled by timeScale, so a paused frame (timeScale 0, and
			// so no frame time) counts as 0; the average is over frames, not time.
			_accum += Time.deltaTime > 0f ? Time.timeScale / Time.deltaTime : 0f;
			++_frames;
	
			// The average is taken over the frames in the interval. For example, 30 frames at 1/60
			// s with timeScale 1 give 1800 / 30 = 60.
			if (_enabled && _timeleft <= 0.0) {
				_result = "FPS: " + Mathf.RoundToInt(_accum / _frames);
				_timeleft = _updateInterval;
				_accum = 0.0f;
				_frames = 0;
			}
		}
		// F1 is read even while the overlay is off, so it can be turned back on. The counters
		// freeze while it is off and resume with their old totals.
		if(Input.GetKeyDown(KeyCode.F1)){
			_enabled = !_enabled;
		}
	}

	private void OnGUI()
	{
		if (_enabled) {
			GUILayout.BeginArea(new Rect(0, Screen.height - 20, Screen.width, 20));
			GUILayout.BeginHorizontal();
			GUILayout.Label("Version: " + GameController.Version, _style);
			GUILayout.FlexibleSpace();
			GUILayout.Label (_result, _style);
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
}
