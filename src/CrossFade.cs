/*
 * Runs a cross-fade between two cameras through the shared ScreenWipe instance: forward with
 * DoFade and back again with DoFadeOut. Neither will start while a fade is running or when the
 * component is disabled. Both must be run through StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class CrossFade : MonoBehaviour {

	[SerializeField] private Camera _camera1;
	[SerializeField] private Camera _camera2;
	[SerializeField] private float _fadeTime = 2.0f;
	[SerializeField] private bool _enabled = true;
	private bool _inProgress = false;
	private bool _fadingIn = false;
	
	void Start () {	}
	
	public bool IsEnabled { get { return _enabled; } }
	public bool InProgress { get { return _inProgress; } }
	public bool FadingIn { get { return _fadingIn; } set { _fadingIn = value; } }
	
	public IEnumerator DoFade ()
	{
		if (_camera1 == null)
		{
			// Missing cameras fall back to the main camera and this object's own camera. DoFadeOut
			// has no such fallback, so DoFade has to run first.
			_camera1 = Camera.mainCamera;
		}
		if (_camera2 == null)
		{
			_camera2 = GetComponent<Camera>();
		}
		
		if (!InProgress && _enabled) {
			_fadingIn = true;
			_inProgress = true;
			// The in-progress flag stays set until the wipe coroutine has finished.
			yield return StartCoroutine (ScreenWipe.use.CrossFade (_camera1, _camera2, _fadeTime));
			_inProgress = false;
		}
	}
	
	public IEnumerator DoFadeOut ()
	{
		if (!InProgress && _enabled) {
			_fadingIn = false;
			_inProgress = true;
			yield return StartCoroutine (ScreenWipe.use.CrossFade (_camera2, _camera1, _fadeTime));
			_inProgress = false;
		}
	}
}
