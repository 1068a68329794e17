/*
 * Holds a camera distance and a camera height, both 50 by default and settable in the inspector.
 * It exposes them read-only for camera code that checks which zone the player is in. This
 * component has no per-frame behavior of its own, and its Start and Update are empty.
 */
using UnityEngine;

/// <summary>
/// Controls camera behaviour when the player is inside the trigger collider.
/// </summary>
public class ZoomZone : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// This is the distance used when using the zoom camera.
    /// </summary>
    [SerializeField]
    private float _distance = 50;

    /// <summary>
    /// This is the height used when using the zoom camera.
    /// </summary>
    [SerializeField]
    private float _height = 50;
    #endregion

    #region Properties
    /// <summary>
    /// Camera distance while in zoom zone.
    /// </summary>
    public float Distance
    {
        get
        {
            // There is no setter, so the value can only change through the inspector.
            return _distance;
        }
    }

    /// <summary>
    /// Camera height while in zoom zone.
    /// </summary>
    public float Height
    {
        get
        {
            return _height;
        }
    }
    #endregion

    #region Runtime Methods

    /// <summary>
    /// Called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {

    }

    /// <summary>
    /// Called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {

    }
    #endregion
}
