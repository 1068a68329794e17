/*
 * Shows a trail of marker objects along an A* path from the player to this treasure while GPS is
 * on. A coroutine cycle, started in Start, waits repathRate seconds and then asks the Seeker for a
 * path. The PathCalculated callback stores the path and schedules the next wait; without GPS or a
 * player, the cycle just waits again. Update redraws the markers at most once per repathRate from
 * the latest path, reusing markers for nodes still on it. It clears both the path and the markers
 * when GPS is off. The treasure counts as collected once the first item in its GraveProperties
 * contents is collected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

[RequireComponent(typeof(Seeker))]
[RequireComponent(typeof(GraveProperties))]
public class SecretTreasure : MonoBehaviour
{
    [SerializeField]
    private GameObject _marker;
    [SerializeField]
    private GameObject _markerStart;
    [SerializeField]
    private GameObject _markerFinish;
    [SerializeField]
    private bool _gps;
    [SerializeField]
    private Collectable[] _requiredMapPieces;

    [SerializeField]
    private Transform[] _possibleLocations;

    private bool _enabled = false;

    private Transform _start;
    private Seeker _seeker;
    private Path _path;

    [SerializeField]
    private float repathRate = 0.5f; //Rate in seconds between repaths
    /// <summary>
    /// Starts far in the past, so the first Update with a path draws markers right away.
    /// </summary>
    private float lastPathSearch = -9999;

    /// <summary>
    /// Live markers keyed by path node; DrawMarkers replaces this dictionary on each redraw.
    /// </summary>
    private Dictionary<Node, GameObject> _markers = new Dictionary<Node, GameObject>();
    /// <summary>
    /// When false, the end node gets an ordinary marker instead of the finish marker.
    /// </summary>
    private bool _drawCross = true;

    public bool GPS
    {
        get
        {
            return _gps;
        }
        set
        {
            _gps = value;
        }
    }

    public bool Enabled
    {
        get { return _enabled; }
        // Enabled also switches GPS on or off, while setting GPS alone leaves _enabled untouched.
        set
        {
            _enabled = value;
            _gps = value;
        }
    }

    public bool TreasureCollected
    {
        get
        {
            GraveProperties g = transform.GetComponent<GraveProperties>();
            // Empty contents count as not collected; only the first item is checked.
            if (g.Contents.Count > 0 && g.Contents[0].Collected)
            {
                return true;
            }
            return false;
        }
    }

    public Transform[] PossibleLocations { get { return _possibleLocations; } }
    public Collectable[] RequiredMapPieces { get { return _requiredMapPieces; } }

    public bool DrawCross { get { return _drawCross; } set { _drawCross = value; } }

    void Start()
    {
        _seeker = transform.GetComponent<Seeker>();

        StartCoroutine(WaitToRepath());
    }

    void Update()
    {
        // Drawing needs GPS, a computed path and a known player; losing any of them drops the path
        // and every marker.
        if (_gps && _path != null && _start != null)
        {
            if (Time.time - lastPathSearch > repathRate)
            {
                lastPathSearch = Time.time;
                DrawMarkers();
            }
        }
        else
        {
            _path = null;
            RemoveMarkers();
        }
    }

    private void Repath()
    {
        // The player is looked up and cached; until it is found, no path is requested.
        if (_start == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                _start = player.transform;                
            }
        }

        if (_gps && _start != null)
        {
            // The cycle continues from PathCalculated once the Seeker returns a path.
            _seeker.StartPath(_start.position, transform.position, PathCalculated);            
        }
        else
        {
            // Keeps polling until GPS is on and a player exists.
            StartCoroutine(WaitToRepath());
        }
        
    }

    private void DrawMarkers()
    {
        if (_path != null && _path.path != null)
        {
            Dictionary<Node, GameObject> markers = new Dictionary<Node, GameObject>();

            // Nodes still on the new path keep their marker, which is moved into the new
            // dictionary so that whatever is left in the old one is stale.
            foreach (Node node in _path.path)
            {
                if (_markers.ContainsKey(node))
                {
                    markers.Add(node, _markers[node]);
                    _markers.Remove(node);
                }
                else
                {
                    Vector3 nodePos = (Vector3)node.position;
                    // Markers float one unit above the node position.
                    nodePos.y++;

                    GameObject go;
                    // The finish marker is used only when the path's end node lies within 3 units
                    // of the treasure and DrawCross is set; a path ending farther away gets a
                    // plain marker.
                    if (node == _path.endNode && Vector3.Distance(((Vector3)node.position), transform.position) < 3.0f && _drawCross)
                    {
                        go = Instantiate(_markerFinish, nodePos, Quaternion.identity) as GameObject;
                    }
                    else 
                    {
                        go = Instantiate(_marker, nodePos, Quaternion.identity) as GameObject;
                    }
                    
                    markers.Add(node, go);
                }
            }

            // Whatever remains in the old dictionary is off the path and is destroyed.
            foreach (KeyValuePair<Node, GameObject> kvp in _markers)
            {
                Destroy(kvp.Value);
            }
            _markers = markers;

            GameObject prevMarker = null;
            foreach (KeyValuePair<Node, GameObject> kvp in _markers)
            {
                // Each marker except the end node's faces the marker enumerated before it. The
                // first marker faces the player's position at a height computed from its node.
                if (kvp.Key != _path.endNode)
                {
                    if (prevMarker == null)
                    {
                        kvp.Value.transform.LookAt(new Vector3(_start.transform.position.x, kvp.Key.position.y / 100 + 1f, _start.transform.position.z));
                    }
                    else
                    {
                        kvp.Value.transform.LookAt(prevMarker.transform);
                    }
                }
                prevMarker = kvp.Value;
            }
        }
    }

    private void RemoveMarkers()
    {
        if (_markers.Count > 0)
        {
            foreach (KeyValuePair<Node, GameObject> kvp in _markers)
            {
                Destroy(kvp.Value);
            }
            _markers.Clear();
        }
    }

    private void PathCalculated(Path path)
    {
        _path = path;

        // Schedules the next repath, which keeps the cycle going.
        StartCoroutine(WaitToRepath());
    }

    public IEnumerator  WaitToRepath()
    {
        yield return new WaitForSeconds(repathRate);
        Repath();
    }
}
