/*
 * Fades out whatever object blocks the straight line between this object and the object tagged
 * "Player", and restores it once the line clears or another object takes its place. Each frame,
 * once the player is found, a masked linecast finds the first blocking collider. _hitLast
 * remembers the last collider handled, so work happens only when the hit changes.
 * TransparencyObject's MakeTransparent and MakeVisible switch the look, both given the serialized
 * shader.
 */
using UnityEngine;

public class TransparencyController : MonoBehaviour
{
    /// <summary>
    /// The transparency shader.
    /// </summary>
    [SerializeField]
    private Shader _shader;

    /// <summary>
    /// The ignore mask.
    /// </summary>
    private int _ignoreMask;

    /// <summary>
    /// The player.
    /// </summary>
    private GameObject _player;

    /// <summary>
    /// The hit last.
    /// </summary>
    private Transform _hitLast;

    private void Start()
    {
        int ignoreTerrain = 1 << 8;
        int ignoreDiggy = 1 << 12;
        int ignoreTrees = 1 << 14;
        int ignoreTransparent = 1 << 15;
        int ignoreWater = 1 << 17;
        int ignoreWalls = 1 << 2;
        int ignorePopup = 1 << 21;
        _ignoreMask = ignoreTerrain | ignoreTrees | ignoreDiggy | ignoreTransparent | ignoreWater | ignoreWalls | ignorePopup;
        // Inverting turns the listed layers into a mask of every other layer, so the linecast
        // passes through those layers and stops only on the rest.
        _ignoreMask = ~_ignoreMask;
    }

    private void Update()
    {
        // Get the player if we need to
        if (_player == null)
            _player = GameObject.FindGameObjectWithTag("Player");

        // Player found?
        if (_player != null)
        {
            // Find the plyer		
            RaycastHit hit;
            if (Physics.Linecast(transform.position, _player.transform.position, out hit, _ignoreMask))
            {
                // Comparing with _hitLast keeps the same blocker from being handled again every
                // frame while it stays in the way.
                if (hit.collider.transform != _hitLast)
                {
                    Debug.DrawLine(transform.position, _player.transform.position, Color.red);

                    TransparencyObject to = hit.collider.transform.GetComponent<TransparencyObject>();
                    // A blocker without TransparencyObject replaces _hitLast only if nothing was
                    // tracked, or if the tracked object was transparent and has just been
                    // restored; otherwise _hitLast keeps its old value.
                    if (to == null)
                    {
                        if (_hitLast != null)
                        {
                            TransparencyObject hitLast = _hitLast.GetComponent<TransparencyObject>();
                            if (hitLast != null && hitLast.IsTransparent)
                            {
                                hitLast.MakeVisible(_shader);
                                _hitLast = hit.collider.transform;
                            }
                        }
                        else
                            _hitLast = hit.collider.transform;
                    }
                    else if (to != null && !to.IsTransparent)
                    {
                        // Only an object with a TransparencyObject that is still opaque gets faded
                        // and tracked; the one tracked before is restored.
                        if (_hitLast != null && _hitLast.GetComponent<TransparencyObject>() != null)
                            _hitLast.GetComponent<TransparencyObject>().MakeVisible(_shader);
                        _hitLast = hit.collider.transform;
                        to.MakeTransparent(_shader);
                    }
                }
            }
            else
            {
                // With a clear line, the tracked object is restored and forgotten, but only when
                // it is a TransparencyObject that is currently transparent.
                if (_hitLast != null)
                {
                    TransparencyObject hitLast = _hitLast.GetComponent<TransparencyObject>();
                    if (hitLast != null && hitLast.IsTransparent)
                    {
                        hitLast.MakeVisible(_shader);
                        _hitLast = null;
                    }
                }
            }
        }
    }
}
