/*
 * Each frame, moves the player's camera Distance and Height up by a fixed step while the player is
 * inside any tagged zoom zone, until that zone's targets are reached, and back down toward 30 once
 * outside. Zones are gathered once at Start, while the player and its camera and controller are
 * looked up lazily and cached.
 */
using UnityEngine;

public class ZoomZoneController : MonoBehaviour {

  private GameObject _player;
  private DiggyController _controller;
  private DiggyCamera _camera;
  private GameObject[] _zones;
  private bool _inZone = false;

  [SerializeField]
  private float _zoomStep = 0.5f;

  public bool InZone {
  get {
    return _inZone;
  }
  }

  private void Start() {
    _zones = GameObject.FindGameObjectsWithTag("ZoomZone");
  }

  private void Update() {
    if (_zones.Length > 0) {
      if (_player == null) {
        _player = GameObject.FindGameObjectWithTag("Player");
      }
      if (_player != null) {
        if (_camera == null) {
          _camera = _player.transform.GetComponent<DiggyCamera>();
        }
        if (_controller == null) {
          _controller = _player.transform.GetComponent<DiggyController>();
        }
        bool inAZone = false;
        foreach (GameObject zone in _zones) {
          // A zone is tested against its collider's axis-aligned bounds, using only the player's
          // pivot position.
          if (zone.collider.bounds.Contains(_player.transform.position)) {
            inAZone = true;

            if (_camera.Distance < zone.GetComponent<ZoomZone>().Distance) {
              _camera.Distance += _zoomStep;
            }

            if (_camera.Height < zone.GetComponent<ZoomZone>().Height) {
              _camera.Height += _zoomStep;
            }
          }
        }

        // Zooming back in waits while the player isn't controllable; at the 0.5 step, a distance
        // of 32 drops to 30 in four frames.
        if (!inAZone && _controller.IsControllable) {
          if (_camera.Distance > 30.0f) {
            _camera.Distance -= _zoomStep;
          }
          if (_camera.Height > 30.0f) {
            _camera.Height -= _zoomStep;
          }
        }
        _inZone = inAZone;
      }
    }
  }

}
