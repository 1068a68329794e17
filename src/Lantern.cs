/*
 * Animates a lantern in FixedUpdate. While flickering, it toggles the light and dims or brightens
 * the material at random intervals. While jiggling, it swings the lantern by whole degrees toward
 * random targets around a pose tilted -90 on X. Flicker turns flickering on for a set time, after
 * which the Wait coroutine restores the lit state.
 */
using UnityEngine;
using System.Collections;

public class Lantern : MonoBehaviour
{
    [SerializeField] private bool _jiggle = false;
    [SerializeField] private bool _flicker = false;
    [SerializeField] private Light _light;
    [SerializeField] private Transform _target;
    [SerializeField] private ShadowVolumeSource _shadowCaster;

    private float _lastFlicker;
    private Material _material;

    public Light Light
    {
        get { return _light; }
    }

    public ShadowVolumeSource ShadowCaster
    {
        get { return _shadowCaster; }
    }
    
    // Use this for initialization
    void Start ()
    {
        _material = transform.renderer.material;
        _lastFlicker = Time.time;
    }

    private float _currentPosition = 0;
    private bool _lit = true;
    private float _jiggleTarget = 20;
    
    void FixedUpdate()
    {
        // Each step compares the time since the last toggle with a fresh random value in 0 to 1,
        // so intervals vary but none runs much past one second.
        if (_flicker && Time.time - _lastFlicker > Random.value)
        {
            if (_lit)
            {
                _material.color = new Color(0.2f, 0.2f, 0.2f);
                _light.enabled = false;
            }
            else
            {
                _material.color = new Color(0.8f, 0.8f, 0.8f);
                _light.enabled = true;
            }

            _lit = !_lit;
            _lastFlicker = Time.time;
        }

        // Exact comparison works because both values stay whole numbers: position moves by 1 per
        // step from 0, and the int Range gives -30 to 29.
        if(_currentPosition == _jiggleTarget)
        {            
            _jiggleTarget = Random.Range(-30, 30);
        }
        
        // Pitch is reset to -90 each step, so the Rotate below applies _currentPosition as an
        // absolute offset rather than adding up over steps.
        transform.rotation = Quaternion.Euler(-90, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        
        if(_jiggle)
        {
            if(_currentPosition < _jiggleTarget)
            {
                _currentPosition++;
            }
            else
            {
                _currentPosition--;
            }
            
            transform.Rotate(new Vector3(_currentPosition, 0, 0));        
        }
    }

    public void Flicker(float duration)
    {
        _flicker = true;
        // Started by name, so overlapping Flicker calls each run their own timer, and the first to
        // expire ends the flicker.
        StartCoroutine("Wait", duration);
    }
    

    IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        _flicker = false;
        _light.enabled = true;
        _lit = true;
        _material.color = new Color(0.8f, 0.8f, 0.8f);
    }
}
