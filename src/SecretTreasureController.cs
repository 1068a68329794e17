/*
 * Picks one of several preset spots at random and spawns the secret treasure there, but only when
 * treasure contents are assigned. Awake collects the children of a root transform as candidate
 * spots, instantiates the prefab at one of them, and hands the contents and music setting to the
 * spawned object's GraveProperties. The GPS, Enabled and TreasureCollected properties forward to
 * the spawned SecretTreasure. When nothing was spawned they read false and ignore writes. The
 * map-piece list is only stored here for other code to read and set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages the treasure location, and possible locations thereof.
/// </summary>
public class SecretTreasureController : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Treasure that may be inside.
    /// </summary>
    [SerializeField]
    private Collectable _contents;

    /// <summary>
    /// Prefab to use for the Secret Treasure.
    /// </summary>
    [SerializeField]
    private GameObject _secretTreasurePrefab;

    /// <summary>
    /// Root object for the possible placement locations.
    /// </summary>
    [SerializeField]
    private Transform _possibleLocationsRoot;

    /// <summary>
    /// Music to play when this tomb is ripen.
    /// </summary>
    [SerializeField]
    private TriggerMusic _triggerMusic;

    /// <summary>
    /// Secret treasure itself.
    /// </summary>
    private SecretTreasure _secretTreasure;

    /// <summary>
    /// Possible locations the grave may spawn in.
    /// </summary>
    private Transform[] _possibleLocations;

    /// <summary>
    /// Map pieces required for locating the treasure.
    /// </summary>
    private List<Collectable> _requiredMapPieces;

    /// <summary>
    /// Reference to grave properties.
    /// </summary>
    private GraveProperties _graveProperties;

    #endregion

    #region Properties

    /// <summary>
    /// GPS status of the Secret Treasure.
    /// </summary>
    public bool GPS
    {
        get
        {
            // No SecretTreasure exists when _contents was empty at Awake, so the getter reports
            // false instead of failing.
            if (_secretTreasure != null)
                return _secretTreasure.GPS;
            else
                return false;
        }
        set
        {
            if (_secretTreasure != null)
                _secretTreasure.GPS = value;
        }
    }

    /// <summary>
    /// Enabled status of the Secret Treasure.
    /// </summary>
    public bool Enabled
    {
        get
        {
            if (_secretTreasure != null)
                return _secretTreasure.Enabled;
            else
                return false;
        }
        set
        {
            if (_secretTreasure != null)
            {
                // Enabled and GPS are written together, so switching the treasure off also
                // switches GPS off. GPS can still be changed on its own afterwards.
                _secretTreasure.Enabled = value;
                _secretTreasure.GPS = value;
            }
        }
    }

    /// <summary>
    /// Returns true if the Secret Treasure has been collected.
    /// </summary>
    public bool TreasureCollected
    {
        get
        {
            if (_secretTreasure != null)
                return _secretTreasure.TreasureCollected;
            else
                return false;
        }
    }

    /// <summary>
    /// Returns an array of possible marker locations.
    /// </summary>
    public Transform[] PossibleLocations
    {
        get
        {
            // The array is filled in Awake and is null before it runs. Indices follow the child
            // order under _possibleLocationsRoot.
            return _possibleLocations;
        }
    }

    /// <summary>
    /// Map pieces required to locate the Secret Treasure.
    /// </summary>
    public List<Collectable> RequiredMapPieces
    {
        get
        {
            return _requiredMapPieces;
        }
        set
        {
            // The list is stored by reference, so the setter's caller and every reader share the
            // same list instance.
            _requiredMapPieces = value;
        }
    }

    /// <summary>
    /// Returns true if the tomb has secret treasure.
    /// </summary>
    public bool HasSecretTreasure
    {
        get
        {
            // This is the same test Awake uses to decide whether to spawn, so true here means a
            // treasure object was created.
            return (_contents != null);
        }
    }

    /// <summary>
    /// Returns a reference to the GraveProperties.
    /// </summary>
    public GraveProperties GraveProperties
    {
        get
        {
            // Stays null when no contents were assigned, because only the spawn path in Awake sets
            // it.
            return _graveProperties;
        }
    }

    #endregion

    #region Runtime Methods

    /// <summary>
    /// Called when the instance is being loaded
    /// </summary>
    private void Awake()
    {
        // Build array of possible placement locations.
        _possibleLocations = new Transform[_possibleLocationsRoot.childCount];
        // Takes only the direct children of the root. Deeper descendants are not candidates.
        for (int i = 0; i < _possibleLocationsRoot.childCount; i++)
        {
            _possibleLocations[i] = _possibleLocationsRoot.GetChild(i);
        }

        // Without contents nothing is spawned, and _secretTreasure and _graveProperties stay null.
        if (_contents != null)
        {
            // Create Secret Treasure and randomly place it.
            Transform location = _possibleLocations[Random.Range(0, _possibleLocations.Length)].transform;

            // The integer overload of Random.Range excludes its upper bound, so 4 children give an
            // index from 0 to 3. An empty root gives index 0 on an empty array, which throws. The
            // prefab's own rotation is kept, and only the position comes from the chosen spot.
            GameObject secretTreasure = (GameObject)Instantiate(_secretTreasurePrefab, location.position, _secretTreasurePrefab.transform.rotation);
            _secretTreasure = secretTreasure.GetComponent<SecretTreasure>();
            _graveProperties = secretTreasure.GetComponent<GraveProperties>();
            // The spawned prefab needs both SecretTreasure and GraveProperties components, because
            // both lookups are used without null checks.
            _graveProperties.AddCollectable(_contents);
            _graveProperties.TriggerMusic = _triggerMusic;
        }
    }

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
