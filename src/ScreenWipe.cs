/*
 * Cross-fades between two cameras by capturing the last rendered frame into a texture and
 * switching cameras. It then draws that snapshot over everything while the snapshot's alpha falls
 * to zero. The component keeps itself disabled except during a fade, so OnGUI draws only then, and
 * the static use field gives other scripts the single instance.
 */
using UnityEngine;
using System.Collections;

public class ScreenWipe : MonoBehaviour {
	private Texture tex;
	private RenderTexture renderTex;
	private Texture2D tex2D;
	private bool reEnableListener;
	private Material shapeMaterial;
	private Transform shape;
	public static  ScreenWipe use;
	private Color _color;
	
	enum TransitionType
	{
	    Left,
	    Right,
	    Up,
	    Down
	}
	
	enum ZoomType
	{
	    Grow,
	    Shrink
	}
	
	void Awake () 
	{
		// Only the first instance becomes use.
		if(use){ Debug.LogWarning("Only one instance of ScreenCrossFadePro is allowed"); return; }
		use = this;
		enabled = false;
	}

	void OnGUI ()
	{
		GUI.depth = -9999999;
		GUI.color = _color;
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),tex);
	}
	
	void CameraSetup (Camera cam1, Camera cam2, bool cam1Active, bool enableThis)
	{
		if(enableThis){ enabled=true; }
		cam1.enabled=cam1Active;
		cam2.enabled=true;
	}
	 
	void CameraCleanup (Camera cam1, Camera cam2)
	{
		cam1.enabled=false;
		enabled=false;
	}

	public IEnumerator CrossFade (Camera cam1, Camera cam2, float time)
	{
		// Waiting for the end of the frame lets ReadPixels copy the fully rendered frame.
		yield return new WaitForEndOfFrame();

		_color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
		if(!tex2D){ tex2D = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24,false); }
		tex2D.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0,false);
		tex2D.Apply();
		tex = tex2D;
		yield return null;
		// Turns off the first camera and enables this component so the snapshot starts drawing
		// over the second camera's view.
		CameraSetup(cam1,cam2,false,true);
		// For example, a time of 2 gives a rate of 0.5, so the alpha falls from 1 to 0 over about
		// two seconds.
		float rate=1/time;
        while (_color.a > 0)
        {
			_color.a-= Time.deltaTime*rate;
			yield return null;
        }
        CameraCleanup(cam1,cam2);
     }
}
