/*
 * An empty MonoBehaviour with no fields and no logic, present only as a component type on objects.
 */
using UnityEngine;

public class Tombstone : MonoBehaviour
{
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
