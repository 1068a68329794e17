/*
 * Shows a logo scaled to fit inside a 15% screen margin. It fades in from black, holds for
 * _showFor seconds once the fade is done, then fades to white and loads Intro. A Back, Action or
 * Accept press stops the running coroutines and starts a one-second fade to white instead. FadeIn
 * and FadeOut poll the fader each frame until its color exactly equals the target.
 */
using System;
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {

	[SerializeField] private Texture _logo;
	[SerializeField] private CameraFade _fader;
	[SerializeField] private float _showFor = 2f;
	
	/// <summary>
	/// Computed once when the component is created, from the screen height at that time.
	/// </summary>
	private float PADDING = Screen.height * 0.15f;
	
	private bool _skip = false;
	
	// Use this for initialization
	void Start () {
		Screen.showCursor = false;
		LevelController.ApplyEffectsVolume();
		_fader.SetScreenOverlayColor(new Color(0, 0, 0, 1.0f));
		_fader.StartFade(Color.clear, 3.0f);		
		StartCoroutine(FadeIn());
	}
	
	void Update() {
		if (Input.GetButtonDown("Back") || Input.GetButtonDown("Action") || Input.GetButtonDown("Accept")) {
			_skip = true;
			// Stopping FadeIn keeps it from starting a second fade and a second FadeOut.
			StopAllCoroutines();
			_fader.StartFade(Color.white, 1.0f);	
			StartCoroutine(FadeOut());
		}
	}
	
	void OnGUI() {
		GUI.DrawTexture(new Rect(PADDING, PADDING, Screen.width - PADDING * 2, Screen.height - PADDING * 2), 
			_logo, ScaleMode.ScaleToFit);
	}
	
	IEnumerator FadeOutAfterTime(float time) {
		if (!_skip) {
			yield return new WaitForSeconds(time);		
			
			yield return StartCoroutine("FadeOut");
		}
	}
	
	private IEnumerator FadeIn() {
		while (_fader.GetScreenOverlayColor() != Color.clear) {
			yield return null;
		}
		
		yield return new WaitForSeconds(_showFor);		

		_fader.SetScreenOverlayColor(new Color(1, 1, 1, 0.0f));
		_fader.StartFade(Color.white, 2.0f);
		StartCoroutine(FadeOut());	
	}
	
	private IEnumerator FadeOut() {
		while (_fader.GetScreenOverlayColor() != Color.white) {
			yield return null;
		}

		Application.LoadLevel("Intro");
	}
	
	/// <summary>
	/// Outside the web player and the editor, quitting is cancelled and the process is killed
	/// directly.
	/// </summary>
	void OnApplicationQuit() {
		if (!Application.isWebPlayer && !Application.isEditor) {
			Application.CancelQuit();
			System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
		    current.Kill();
		}
	}
}
