/*
 * Draws a tinted 1x1 texture over the whole screen above all other GUI and moves its color toward
 * a target at a fixed rate per second. StartFade turns the color difference and duration into a
 * per-second delta. Each OnGUI repaint then steps the current color by delta times frame time, until
 * the alpha gap is no larger than one step (a fade of the color alone at once), when it snaps to the target and zeroes the delta. Cancel
 * freezes the overlay at whatever color it has reached.
 */
using UnityEngine;
 
public class CameraFade : MonoBehaviour {
	private Texture2D		m_FadeTexture;		// 1x1 pixel texture used for fading
	private GUIStyle		m_BackgroundStyle = new GUIStyle();	// Style for background tiling
	private Color			m_CurrentScreenOverlayColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);	// Default starting color: black and fully transparent
	private Color			m_TargetScreenOverlayColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);		// Default target color: black and fully transparent
	/// <summary>
	/// Measured in color units per second; for example, fading alpha from 0 to 1 over 2 seconds
	/// gives a delta alpha of 0.5.
	/// </summary>
	private Color			m_DeltaColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);		// The delta color based on the current and target colors and the fade duration
	private int				m_FadeGUIDepth = -1000;	// Make sure this texture is drawn on top of everything
	
	private bool			m_fading = false;
	public bool IsFading
	{
		get { return m_fading; }
	}
	
	// Cancels on-going fading immediately
	public void Cancel()
	{
		// Making the target equal the current color means the next OnGUI sees no difference and
		// stops stepping.
		m_TargetScreenOverlayColor = m_CurrentScreenOverlayColor;
		m_FadeTexture.SetPixel (0, 0, m_CurrentScreenOverlayColor);
		m_FadeTexture.Apply();
		m_fading = false;
	}
	
	// Sets the initial color and the background style
	void Awake()
	{
		// The texture must exist before SetScreenOverlayColor runs, because that method writes its
		// pixel and uploads it.
		m_FadeTexture = new Texture2D (1, 1);		// Create a 1x1 texture to fill the screen with	
		m_BackgroundStyle.normal.background = m_FadeTexture;		// Set the background style's texture to our 1x1 texture
		SetScreenOverlayColor (m_CurrentScreenOverlayColor);
	}
	
	
	// Draw the texture and perform the fade
	void OnGUI()
	{		
		// Recomputed from the two colors on every GUI call, so IsFading reflects the state as of
		// the most recent OnGUI.
		m_fading = !m_CurrentScreenOverlayColor.Equals(m_TargetScreenOverlayColor);
		
		// OnGUI runs for several events a frame (layout, input, repaint): the color steps on the repaint alone.
		if (m_fading && Event.current.type == EventType.Repaint)
		{
			// If the texture's current alpha is almost the same as the target, we can just make them the same (prevents asymptotic behavior from Lerp)
			// We also need to make sure we reset the delta to zero so we stop changing the alpha
			if( Mathf.Abs(m_CurrentScreenOverlayColor.a - m_TargetScreenOverlayColor.a) <= Mathf.Abs(m_DeltaColor.a) * Time.deltaTime)
			{ 
				// The current color is reset to the target and the delta set to zero so Lerping will not be performed anymore	
				m_CurrentScreenOverlayColor = m_TargetScreenOverlayColor;
				SetScreenOverlayColor (m_CurrentScreenOverlayColor);
				m_DeltaColor = new Color(0, 0, 0, 0);
			}
			else
			{
				// Update the texture's color based upon the current state of the fade
				SetScreenOverlayColor (m_CurrentScreenOverlayColor + m_DeltaColor*Time.deltaTime);			
			}
		}
		
		
		
		// Only draw the texture if the alpha is greater than zero (no need to draw invisibility every frame!)
		if( m_CurrentScreenOverlayColor.a > 0)
		{
			GUI.depth = m_FadeGUIDepth;															// Make sure our texture is drawn on top of everything else
			// The rect starts 10 pixels beyond the top-left corner so no gap shows at those edges,
			// and the style stretches the single pixel over the whole area.
			GUI.Label (new Rect (-10, -10, Screen.width+10, Screen.height+10), m_FadeTexture, m_BackgroundStyle);
		}
	}
	
	
	// Sets the color of the screen overlay and the texture
	public void SetScreenOverlayColor (Color newScreenOverlayColor)
	{
		m_CurrentScreenOverlayColor = newScreenOverlayColor;
		m_FadeTexture.SetPixel(0, 0, m_CurrentScreenOverlayColor);
		m_FadeTexture.Apply();
	}
	
	
	// Get the current color of the screen overlay
	public Color GetScreenOverlayColor ()
	{
		return m_CurrentScreenOverlayColor;
	}

	
	// Start the fade process
	public void StartFade(Color newScreenOverlayColor, float fadeDuration)
	{
		// A zero or negative duration applies the color at once without stepping.
		if (fadeDuration <= 0.0f)
		{
			m_TargetScreenOverlayColor = newScreenOverlayColor;
			SetScreenOverlayColor(newScreenOverlayColor);
		}
		else
		{
			m_TargetScreenOverlayColor = newScreenOverlayColor;
			// For example, a current alpha of 0.2, a target of 1.0 and a duration of 4 give a
			// delta alpha of 0.2 per second.
			m_DeltaColor = (m_TargetScreenOverlayColor - m_CurrentScreenOverlayColor) / fadeDuration;
		}
	}	
}
