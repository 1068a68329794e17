/*
 * Runs a lightable safe zone with torches. Lighting it moves the area to a different layer,
 * refreshes the A* graphs over that area, plays its audio and moves the respawn point beside it.
 * Light works across repeated calls: it turns the player toward the zone, starts the lighting
 * animation once, and sets Enabled once the clip passes 1.5 seconds. Every change to Enabled goes
 * through ToggleSafeZone, which also turns off any other enabled zone, so lighting one zone
 * unlights the rest. Update turns the zone off as soon as any torch reports Dead.
 */
using UnityEngine;

public class SafeZone : MonoBehaviour
{
    GameObject _player;

    [SerializeField]
    private bool _lit;
    [SerializeField]
    private AudioClip _enabledSound;
    [SerializeField]
    private TorchLight[] _torches;
    /// <summary>
    /// Set once StartLighting has run, so repeated Light calls don't restart the animation;
    /// StopLighting clears it.
    /// </summary>
    private bool _startedLighting = false;
    /// <summary>
    /// The player's Animation, assigned in StartLighting; Light reads it only after that call.
    /// </summary>
    Animation _characterAnimation;

    [SerializeField]
    private Transform _faceAwayFrom;

    [SerializeField]
    private Transform _area;
    public Transform Area { get { return _area; } }

    void Start()
    {
        // A zone that starts lit burns down only under the LimitSafeZone difficulty rule; an unlit
        // zone starts with its torches off.
        foreach (TorchLight t in _torches)
        {
            if (_lit && GameController.Difficulty.LimitSafeZone)
            {
                t.Dieing = true;
            }
            if (!_lit)
            {
                t.EnableTorch(false);
            }
        }
    }

    void Update()
    {
        foreach (TorchLight t in _torches)
        {
            // Any dead torch puts out the whole zone; the Enabled check keeps the setter from
            // running again on later frames.
            if (Enabled && t.Dead)
            {
                Enabled = false;
            }
        }
    }

    public bool Enabled
    {
        get { return _lit; }

        set
        {
            _lit = value;
            // Setting Enabled always runs ToggleSafeZone, even when the value is unchanged.
            ToggleSafeZone(value);
            
        }
    }

    private void ToggleSafeZone(bool enable)
    {
        if (enable)
        {
            _area.gameObject.layer = 14;
        }
        else
        {
            _area.gameObject.layer = 2;
        }
        // Graphs inside the area's bounds are rescanned after the layer change so pathfinding sees
        // the new layer.
        AstarPath.active.UpdateGraphs(_area.collider.bounds);

        if (enable)
        {
            transform.GetComponent<AudioSource>().Play();
        }
        else
        {
            transform.GetComponent<AudioSource>().Stop();
        }


        if (enable)
        {
            // Only one zone stays lit: every other enabled zone tagged SafeZone is switched off,
            // which also runs its own ToggleSafeZone.
            foreach (GameObject r in GameObject.FindGameObjectsWithTag("SafeZone"))
            {
                SafeZone safeZone = r.GetComponentInChildren<SafeZone>();
                if (safeZone != this && safeZone.Enabled)
                {
                    r.GetComponent<AudioSource>().Stop();
                    safeZone.Enabled = false;
                    AstarPath.active.UpdateGraphs(safeZone.Area.collider.bounds);
                }
            }
        }

        foreach (TorchLight t in _torches)
        {
            t.EnableTorch(enable);
            // Dieing follows the difficulty setting on both enable and disable.
            t.Dieing = GameController.Difficulty.LimitSafeZone;
        }

        if (enable)
        {
            Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("beacon lit", 2f, _enabledSound);
            GameObject respawn = GameObject.FindGameObjectWithTag("Respawn");
            // The respawn point goes two units in front of the collider's center and takes the
            // zone's rotation. For example, a center of (10, 0, 5) facing +z gives (10, 0, 7).
            respawn.transform.position = new Vector3(collider.bounds.center.x, collider.bounds.center.y, collider.bounds.center.z) + transform.forward * 2f;
            respawn.transform.rotation = transform.rotation;
        }
    }

    public void StopLighting()
    {
        if (DiggyController.State == CharacterState.LightingTorch)
        {
            DiggyController.State = CharacterState.Idle;
            // The state is reset only while the player is still lighting, so calling this at other
            // times leaves the state alone.
            _startedLighting = false;
        }
    }

    public void Light()
    {
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }

        // Runs while the zone is unlit, or while a started lighting is finishing, so the animation
        // can end and StopLighting can be reached.
        if ((!_lit || _startedLighting) && _player != null)
        {
            // The target is the collider center moved to the player's height, so the facing check
            // ignores vertical offset.
            Vector3 v = new Vector3(transform.collider.bounds.center.x, _player.transform.position.y, transform.collider.bounds.center.z);
            if (Vector3.Angle(_player.transform.forward, v - _player.transform.position) > 0.5 || Vector3.Angle(_player.transform.forward, v - _player.transform.position) < -0.5)
            {
                // Each call turns the player one Time.deltaTime-scaled step toward the target and
                // refreshes the controller's move direction. Lighting waits until the angle is 0.5
                // degrees or less.
                _player.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_player.transform.forward, v - _player.transform.position, 5.2359877f * Time.deltaTime, 1));
                _player.GetComponent<DiggyController>().UpdateMoveDirection();
            }
            else
            {
                if(!_startedLighting)
                {
                    StartLighting();
                    _startedLighting = true;
                }

                // The zone lights once the clip has played past 1.5 seconds, before the animation
                // ends.
                if (!_lit && _characterAnimation.isPlaying && _characterAnimation["LightingTorch"].time > 1.5f)
                {
                    Enabled = true;
                }
                // After lighting, the first call that finds the clip stopped returns the player to
                // Idle.
                if(_lit && !_characterAnimation.isPlaying)
                {
                    StopLighting();
                }
            }            
        }
    }

    private void StartLighting()
    {
        if (_player != null)
        {
            _characterAnimation = _player.GetComponent<Animation>();
            DiggyController.State = CharacterState.LightingTorch;
            // Clamp makes the clip stop at its end instead of looping, which is what Light waits
            // for through isPlaying.
            _characterAnimation["LightingTorch"].wrapMode = WrapMode.Clamp;            
            _characterAnimation.CrossFade("LightingTorch", 0.5f);
        }
    }
}
