/*
 * The player's follow camera. Sits on the player and each frame, after the player has moved, keeps
 * the main camera Distance behind and Height above the player, looking at it. The view always
 * looks along the world x axis: DiggyController turns input into movement relative to the camera,
 * and its FaceForward (+x) and FaceRight (-z) name directions on the screen. DigGrave zooms
 * Distance and Height in while digging, ZoomZoneController raises them inside zoom zones, and
 * LevelController switches the camera off while a locked bonus level walks the player away.
 */
using UnityEngine;

/// <summary>
/// Keeps the main camera behind and above the player.
/// </summary>
public class DiggyCamera : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// How far behind the player the camera stays; 30 is the normal view that the zooms return to.
    /// </summary>
    [SerializeField]
    private float _distance = 30f;

    /// <summary>
    /// How far above the player the camera stays.
    /// </summary>
    [SerializeField]
    private float _height = 30f;
    #endregion

    #region Properties

    /// <summary>
    /// Camera distance behind the player.
    /// </summary>
    public float Distance
    {
        get { return _distance; }
        set { _distance = value; }
    }

    /// <summary>
    /// Camera height above the player.
    /// </summary>
    public float Height
    {
        get { return _height; }
        set { _height = value; }
    }
    #endregion

    #region Runtime Methods

    /// <summary>
    /// Runs after the player's Update has moved it. While the main camera is off (the flyover),
    /// there is none to move.
    /// </summary>
    private void LateUpdate()
    {
        Camera camera = Camera.mainCamera;
        if (camera == null)
            return;

        camera.transform.position = transform.position + new Vector3(-_distance, _height, 0f);
        camera.transform.LookAt(transform.position);
    }
    #endregion
}
