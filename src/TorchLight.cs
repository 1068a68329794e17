/*
 * Simulates a torch burning out. While Dieing is set, Update lowers the particle emission rate at
 * a fixed speed and scales the light with it. Near the end it randomly flares back up, and when
 * the rate drops below zero it marks the torch dead and blacks it out. The inspector's emission
 * and brightness values are captured in Start as defaults. EnableTorch starts or stops the flame
 * and restores those defaults. "Brightness" is applied as the light's range.
 */
using UnityEngine;

/// <summary>
/// Controls when a torch is about to die.
/// </summary>
public class TorchLight : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Particles for the flame itself.
    /// </summary>
    [SerializeField]
    private ParticleSystem _flame;

    /// <summary>
    /// Flame's light component.
    /// </summary>
    [SerializeField]
    private Light _light;

    /// <summary>
    /// Determines wether the torch light is dieing.
    /// </summary>
    private bool _dieing;

    /// <summary>
    /// Determines wether the torch light is dead.
    /// </summary>
    private bool _dead;

    /// <summary>
    /// Default particle emission rate.
    /// </summary>
    private float _defaultEmissionRate;

    /// <summary>
    /// Default light brightness.
    /// </summary>
    private float _defaultBrightness;

    /// <summary>
    /// Brightness of the light when torch is on.
    /// </summary>
    [SerializeField]
    private float _brightness = 8.0f;

    /// <summary>
    /// Emission rate of the particle system when torch is on.
    /// </summary>
    [SerializeField]
    private float _emissionRate = 40.0f;

    /// <summary>
    /// How fast the torch dies.
    /// </summary>
    [SerializeField]
    private float _dieingSpeed = 4.0f;

    #endregion

    #region Properties

    /// <summary>
    /// Determines whether the torch is dieing.
    /// </summary>
    public bool Dieing
    {
        get
        {
            return _dieing;
        }
        set
        {
            // Starting or stopping the dying process always clears the dead flag.
            _dieing = value;
            _dead = false;
        }
    }

    /// <summary>
    /// Determines whether the torch is dead.
    /// </summary>
    public bool Dead
    {
        get
        {
            return _dead;
        }
        set
        {
            // Setting Dead does not change the flame or light. Only Update's burn-out path turns
            // them off.
            _dead = value;
        }
    }

    #endregion

    #region Start/Update
    /// <summary>
    /// Called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // The inspector values become the full-strength defaults. Update and EnableTorch scale
        // against these, so they must be set before any dying starts.
        _defaultEmissionRate = _emissionRate;
        _defaultBrightness = _brightness;
        SetFlameEmissionRate(_emissionRate);
        SetLightBrightness(_brightness);
    }

    /// <summary>
    /// Called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // Nothing changes while not dying, so a torch keeps whatever emission and light it last
        // had.
        if (_dieing)
        {
            // With the default speed of 4 and a default rate of 40, the rate falls 4 per second
            // and reaches zero after about 10 seconds.
            _emissionRate -= Time.deltaTime * _dieingSpeed;
            // Brightness stays proportional to the remaining rate. For example, with defaults 40
            // and 8, a rate of 20 gives brightness 4.
            _brightness = (_defaultBrightness / _defaultEmissionRate) * _emissionRate;

            // Below a quarter of the default rate (10 at defaults), each frame has a 1-in-5
            // chance, because Random.Range(0, 5) yields 0 to 4.
            if (_emissionRate < _defaultEmissionRate * 0.25f && Random.Range(0, 5) == 0)
            {
                // Make torch light up again a bit.
                SetFlameEmissionRate(_defaultEmissionRate);
                // The flare changes only the applied values. _emissionRate keeps falling, so the
                // next frame goes back to the dim level.
                SetLightBrightness(_defaultBrightness / 2);
            }
            else
            {
                SetFlameEmissionRate(_emissionRate);
                // The applied light is 2 above the proportional value, so it never drops below 2
                // while dying, e.g. 4 + 2 = 6.
                SetLightBrightness(_brightness + 2.0f);
            }

            // This check runs after the values are applied, so the frame that crosses zero ends
            // with both set to 0.
            if (_emissionRate < 0)
            {
                _dieing = false;
                _dead = true;
                SetFlameEmissionRate(0.0f);
                SetLightBrightness(0.0f);
            }
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Enables/disables the torch flame and light emission.
    /// </summary>
    /// <param name="enable">True to enable.</param>
    public void EnableTorch(bool enable)
    {
        // Playing or stopping the flame does not touch the dying or dead flags, so a torch still
        // marked as dying keeps burning down after being re-enabled.
        if (enable)
            _flame.particleSystem.Play();
        else
            _flame.particleSystem.Stop();
        _light.enabled = enable;

        // Re-enabling restores full strength. Disabling leaves the current rate and brightness
        // stored as they were.
        if (enable)
        {
            _emissionRate = _defaultEmissionRate;
            _brightness = _defaultBrightness;
            SetFlameEmissionRate(_emissionRate);
            SetLightBrightness(_brightness);
        }
    }

    /// <summary>
    /// Sets the torch flame emission rate.
    /// </summary>
    /// <param name="value">New emission rate for flame.</param>
    private void SetFlameEmissionRate(float value)
    {
        // Both Start and EnableTorch route through here, so the flame must be assigned before
        // Start runs.
        _flame.emissionRate = value;
    }

    /// <summary>
    /// Sets the torch light brightness.
    /// </summary>
    /// <param name="value">New brightness for torch.</param>
    private void SetLightBrightness(float value)
    {
        // The value is written to the light's range, not its intensity.
        _light.range = value;
    }
    #endregion
}
