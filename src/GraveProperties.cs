/*
 * Holds one grave's settings and dig state for other components to read and change: contents,
 * depth and dig step, the ghost, rain, music or book it triggers, and flags for secret spots and
 * brain graves. Its only logic is lazily finding a child camera, switching three components on a
 * spotlight together, and appending to the contents list. OpenStoneCoffin reads SpawnedGhost,
 * GhostToSpawn, Contents and TriggerMusic and sets HasBeenDug.
 */
using UnityEngine;
using System.Collections.Generic;

public class GraveProperties : MonoBehaviour
{
	private Camera _camera;

    [SerializeField] private List<Collectable> _contents;
    [SerializeField] private int _depth = 100;
    [SerializeField] private int _percentPerDig = 25;
    [SerializeField] private Transform _spawnGhost;
    [SerializeField] private bool _triggerRain;
    [SerializeField] private TriggerMusic _triggerMusic;
    [SerializeField] private Show3DBook _triggerBook;
    private bool _hadBeenDug;
	private int _percentDug;
    [SerializeField] private bool _isSecretSpot;
    [SerializeField] private GraveType _type;
    [SerializeField] private Transform _lookingSpotlight;
    [SerializeField] private bool _isBrainGrave;
    
    /// <summary>
    /// Not serialized, so both start false on each new instance.
    /// </summary>
    private bool _spawnedGhost;
    private bool _trippedMonster;

    public bool SpawnedGhost
    {
        get { return _spawnedGhost; }
        set { _spawnedGhost = value; }
    }

    public bool TrippedMonster
    {
        get { return _trippedMonster; }
        set { _trippedMonster = value; }
    }

    public bool LookingLightEnabled
    {
        set
        {
            // The spotlight needs Light, ShadowVolumeSource and Bob; if one is missing,
            // GetComponent returns null and that assignment throws.
            _lookingSpotlight.GetComponent<Light>().enabled = value;
            _lookingSpotlight.GetComponent<ShadowVolumeSource>().enabled = value;
            _lookingSpotlight.GetComponent<Bob>().enabled = value;
        }
    }

    public Transform LookingLight
    {
        get { return _lookingSpotlight; }
    }

	public Camera ViewCamera
	{
		get
		{
			// Cached after the first hit; GetComponentInChildren also checks this object itself,
			// and a failed search is retried on every read.
			if (_camera == null)
			{
				_camera = transform.GetComponentInChildren<Camera>();
			}
			return _camera;
		}
	}
	
	public GraveType Type
	{
		get { return _type; }
	}
	
	public bool TriggerRain
	{
		get { return _triggerRain; }
	}
	
	public TriggerMusic TriggerMusic
	{
		get { return _triggerMusic; }
        set { _triggerMusic = value; }
	}
    
    public Show3DBook TriggerBook
    {
        get { return _triggerBook; }
    }
	
	public Transform GhostToSpawn
	{
		get { return _spawnGhost; }
	}

    public bool IsSecretSpot
    {
        get { return _isSecretSpot; }
    }
    
	public List<Collectable> Contents
	{
		// Returns the serialized list itself, so AddCollectable and any caller that edits the list
		// change the grave's contents.
		get { return _contents; }
	}

	public bool HasBeenDug
	{
        get { return _hadBeenDug; }
		set { _hadBeenDug = value; }
	}

    public int PercentDug
    {
        get { return _percentDug; }
        set { _percentDug = value; }
    }


	public int Depth
	{
		get { return _depth; }
		set { _depth = value; }
	}
	
	public int PercentPerDig
	{
		get { return _percentPerDig; }
		set { _percentPerDig = value; }
	}

    public bool IsBrainGrave
    {
        get { return _isBrainGrave; }
    }

	public void AddCollectable(Collectable item)
	{
		_contents.Add(item);
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
