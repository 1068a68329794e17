/*
 * Runs once at launch to pick a screen mode and then load the "Logo" scene. The saved width,
 * height and fullscreen flag are read from PlayerPrefs, with the desktop resolution as the
 * default. Saved sizes are kept no larger than the desktop and no smaller than 800x600. If the
 * desktop itself is below 800x600, an error text is shown and the game quits five seconds later.
 * On quit, outside the editor and web player, the process is killed outright.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

/// <summary>
/// This class is used to start the game and choose an appropriate resolution.
/// </summary>
public class Startup : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Returns a reference the gui text to show an error message.
    /// </summary>
    [SerializeField]
    private GUIText _error;

    #region Constant

    /// <summary>
    /// Minimum allowed resolution (in pixel).
    /// </summary>
    private const int MINIMUM_RESOLUTION = 480000;

    /// <summary>
    /// Minimum allowed width.
    /// </summary>
    private const int MINIMUM_WIDTH = 800;

    /// <summary>
    /// Minimum allowed height.
    /// </summary>
    private const int MINIMUM_HEIGHT = 600;

    #endregion

    #endregion

    #region Runtime Methods

    /// <summary>
    /// Called when the instance is being loaded.
    /// </summary>
    private void Awake()
    {

    }

    /// <summary>
    /// Called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Hide the hardware cursor.
        Screen.showCursor = false;

        // Determine wether the screen resolution is large enough to start the game.
        Resolution resolution = Screen.currentResolution;
        // Falls back to the current desktop size when no video settings have been saved yet.
        int width = PlayerPrefs.GetInt("VideoWidth", resolution.width);
        int height = PlayerPrefs.GetInt("VideoHeight", resolution.height);
        // Fullscreen is the default. Any stored value other than 1 means windowed.
        bool fullscreen = PlayerPrefs.GetInt("VideoFullscreen", 1) == 1;

        // If either dimension exceeds the desktop, both are replaced. For example, a saved
        // 1920x1080 on a 1280x1024 desktop becomes 1280x1024 rather than 1280x1080.
        if (width > resolution.width || height > resolution.height)
        {
            width = resolution.width;
            height = resolution.height;
        }

        // This test uses the desktop size, not the saved size: a machine that can't show 800x600
        // at all never loads a level.
        if (resolution.width < MINIMUM_WIDTH || resolution.height < MINIMUM_HEIGHT)
        {
            // Show the error message and quit shortly after.
            _error.enabled = true;
            // The coroutine is started by name with the 5-second delay as its single argument.
            StartCoroutine("WaitAndQuit", 5);
        }
        else
        {
            // Check and repair saved resolution.
            if (width < MINIMUM_WIDTH || height < MINIMUM_HEIGHT)
            {
                // Both dimensions are reset together, so a saved 1024x500 becomes 800x600, not
                // 1024x600.
                width = MINIMUM_WIDTH;
                height = MINIMUM_HEIGHT;
            }

            // Set the resolution.
            Screen.SetResolution(width, height, fullscreen, resolution.refreshRate);

            // Load the splash screen and start the game.
            Application.LoadLevel("Logo");
        }
    }

    /// <summary>
    /// Called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {

    }

    /// <summary>
    /// Waits for a number of seconds after which it quits the game.
    /// </summary>
    /// <param name="seconds">Seconds to wait before quitting.</param>
    private IEnumerator WaitAndQuit(int seconds)
    {
        // Gives the player time to read the error text before the game closes.
        yield return new WaitForSeconds(seconds);

        // This quit also passes through OnApplicationQuit below, so on standalone builds it ends
        // with the process being killed.
        Application.Quit();
    }

    /// <summary>
    /// Called when a quit is triggered.
    /// Also force shutdown to ensure the process gets killed on all platforms.
    /// </summary>
    private void OnApplicationQuit()
    {
        // In the editor or web player, the normal quit proceeds untouched.
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            // The regular shutdown is cancelled and replaced by an immediate process kill. Any
            // other OnApplicationQuit handlers that run later may therefore not complete.
            Application.CancelQuit();

            Process.GetCurrentProcess().Kill();
        }
    }

    #endregion
}
