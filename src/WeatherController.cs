using UnityEngine;
using System.Collections;

/// <summary>
/// Class used to control the current weather.
/// </summary>
[RequireComponent(typeof(LevelController))]
public class WeatherController : MonoBehaviour
{
    /// <summary>
    /// Event handler for lightning.
    /// </summary>
    public delegate void EventHandler();

    /// <summary>
    /// Lightning short delegate.
    /// </summary>
    public event EventHandler Lightning;

    /// <summary>
    /// Thunder delegate.
    /// </summary>
    public event EventHandler Thunder;

    /// <summary>
    /// The fog density in regular weather.
    /// </summary>
    private const float _regularFogDensity = 0.005f;

    /// <summary>
    /// The most rain particles emitted.
    /// </summary>
    private const int MAX_PARTICLES = 3000;

    /// <summary>
    /// The furthest the rain storm gets.
    /// </summary>
    private const int MAX_DISTANCE = 1;

    /// <summary>
    /// The largest splash size.
    /// </summary>
    private const float MAX_SPLASH = 0.4f;

    /// <summary>
    /// The smallest splash size.
    /// </summary>
    private const float MIN_SPLASH = 0.1f;

    /// <summary>
    /// The rain prefab (contains the particle system and emitter).
    /// </summary>
    [SerializeField]
    private Transform _rain;

    /// <summary>
    /// The rain emitter.
    /// </summary>
    [SerializeField]
    private ParticleEmitter _rainEmitter;

    /// <summary>
    /// The splash emitter.
    /// </summary>
    [SerializeField]
    private ParticleEmitter _splashEmitter;

    /// <summary>
    /// Speed that the rain moves in and out of the level's bounds.
    /// </summary>
    [SerializeField]
    private float _speed = 0.1f;

    /// <summary>
    /// Whether the fog brightens the skybox.
    /// </summary>
    [SerializeField]
    private bool _fogUpSkybox = true;

    /// <summary>
    /// The thunder sound.
    /// </summary>
    [SerializeField]
    private AudioClip _thunderSound;

    /// <summary>
    /// A thunder sound that is longer than the other.
    /// </summary>
    [SerializeField]
    private AudioClip _thunderSoundLong;

    /// <summary>
    ///Colour of the lightning colour.
    /// </summary>
    [SerializeField]
    private Color _lightningColour;

    /// <summary>
    /// The lightning light source.
    /// </summary>
    [SerializeField]
    private Light _lightningLight;

    /// <summary>
    /// The extra density when there's fog.
    /// </summary>
    [SerializeField]
    private float _extraFogDensity = 0.02f;

    /// <summary>
    /// How strong the shadows are when there is fog.
    /// </summary>
    [SerializeField]
    private float _shadowStrengthInFog = 0.039f;

    /// <summary>
    /// The minimum time between triggering lightning.
    /// </summary>
    [SerializeField]
    private int _minTimeBetweenLightning = 5;

    /// <summary>
    /// The max time between triggering lightning.
    /// </summary>
    [SerializeField]
    private int _maxTimeBetweenLightning = 40;

    /// <summary>
    /// Trigger thunder at start.
    /// </summary>
    [SerializeField]
    private bool _thunderOnStart = true;

    /// <summary>
    /// Whether the rain is delayed.
    /// </summary>
    [SerializeField]
    private bool _delayedStart;

    /// <summary>
    /// Time before rain start.
    /// </summary>
    [SerializeField]
    private float _delaySeconds;

    /// <summary>
    /// Closest distance the rainstorm comes to the player.
    /// </summary>
    [SerializeField]
    private float _startDistance;

    /// <summary>
    /// Whether fog is enabled.
    /// </summary>
    [SerializeField]
    private bool _fog;

    /// <summary>
    /// Particle system controlling fog.
    /// </summary>
    [SerializeField]
    private ParticleSystem _fogClounds;

    /// <summary>
    /// Distance we are from the starting point of the rain storm.
    /// </summary>
    private float _distance;

    /// <summary>
    /// Whether the weather effects are enabled.
    /// </summary>
    private bool _rainEnabled;

    /// <summary>
    /// Level controller reference.
    /// </summary>
    private LevelController _levelController;

    /// <summary>
    /// Audio source reference.
    /// </summary>
    private AudioSource _localAudioSource;

    /// <summary>
    /// Audio source reference.
    /// </summary>
    private AudioSource _levelAudioSource;

    /// <summary>
    /// What volume were trying to achieve.
    /// </summary>
    private float _targetVolume;

    /// <summary>
    /// The loudest the rain will get.
    /// </summary>
    private float _maxVolume;

    /// <summary>
    /// The quitest the rain will get.
    /// </summary>
    private float _minVolume;

    /// <summary>
    /// Progress to fading in the sounds.
    /// </summary>
    private float _fadeTime;

    /// <summary>
    /// Reference to the shadow casting so that it can be toggled off.
    /// </summary>
    private ShadowVolumeSource _shadowCaster;

    /// <summary>
    /// If thunder and lightning are enabled.
    /// </summary>
    private bool _thunderAndLightning;

    /// <summary>
    /// Whether rain sounds are currently fadeing in.
    /// </summary>
    private bool _fadingInRainSounds;

    /// <summary>
    /// Whether the rain is still moving in our out.
    /// </summary>
    private bool _coming = true;

    /// <summary>
    /// Gets a value indicating whether this instance is raining.
    /// </summary>
    /// <value><c>true</c> if this instance is raining; otherwise, <c>false</c>.</value>
    public bool IsRaining
    {
        get
        {
            // True from the moment rain is enabled, including during the delayed-start fade-in.
            return _rainEnabled;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is foggy.
    /// </summary>
    /// <value><c>true</c> if this instance is foggy; otherwise, <c>false</c>.</value>
    public bool IsFoggy
    {
        get
        {
            return _fog;
        }
    }
    
    /// <summary>
    /// Gets the shadow strength in fog.
    /// </summary>
    /// <value>The shadow strength in fog.</value>
    public float ShadowStrengthInFog
    {
        get
        {
            return _shadowStrengthInFog;
        }
    }

    /// <summary>
    /// Gets the rain.
    /// </summary>
    /// <value>The rain.</value>
    public Transform Rain
    {
        get
        {
            return _rain;
        }
    }

    /// <summary>
    /// Gets the lightning light.
    /// </summary>
    /// <value>The lightning light.</value>
    public Transform LightningLight
    {
        get
        {
            return _lightningLight.transform;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether thunder and lightning is enabled.
    /// </summary>
    /// <value><c>true</c> if thunder and lightning; otherwise, <c>false</c>.</value>
    public bool ThunderAndLightning
    {
        get
        {
            return _thunderAndLightning;
        }
        set
        {
            _thunderAndLightning = value;
        }
    }

    /// <summary>
    /// Starts the rain.
    /// </summary>
    public void StartRain()
    {
        // The guard stops a second, never-ending lightning/thunder coroutine chain from starting.
        if (!_rainEnabled)
        {
            _rainEnabled = true;
            StartCoroutine(DoLightning(true));
        }
    }

    /// <summary>
    /// Start()
    /// </summary>
    private void Start()
    {
        // Volumes come from an int setting in tenths. The default of 6 gives 0.6 at most and 0.3
        // at least.
        _maxVolume = PlayerPrefs.GetInt("EffectsVolume", 6) / 10f;
        _minVolume = PlayerPrefs.GetInt("EffectsVolume", 6) / 20f;
        _shadowCaster = _lightningLight.GetComponent<ShadowVolumeSource>();
        // Rain starts on if the rain object is already active in the scene.
        _rainEnabled = _rain.gameObject.activeSelf;
        _levelController = transform.GetComponent<LevelController>();
        // Thunder plays through the main camera's source, so it is not affected by the rain
        // source's volume.
        _levelAudioSource = _levelController.MainCamera.GetComponent<AudioSource>();
        _localAudioSource = _rain.GetComponent<AudioSource>();
        _distance = _startDistance;
        if (_rainEnabled)
        {
            FadeInRainSound();
            StartCoroutine(DoLightning(_thunderOnStart));
        }
        // Fog is always switched on; when there is no fog, a density of 0 hides it instead.
        RenderSettings.fog = true;
        if (_fog)
        {
            RenderSettings.fogDensity = _extraFogDensity;
            if (_fogUpSkybox)
                RenderSettings.skybox.SetColor("_Tint", new Color(0.93f, 0.93f, 0.93f, 0.52f));
            else
                RenderSettings.skybox.SetColor("_Tint", new Color(0.522f, 0.522f, 0.522f, 0.52f));
            _fogClounds.Play();
        }
        else
        {
            RenderSettings.fogDensity = 0;
            RenderSettings.skybox.SetColor("_Tint", new Color(0.522f, 0.522f, 0.522f, 0.52f));
        }
    }

    /// <summary>
    /// Starts the rain sounds.
    /// </summary>
    private void FadeInRainSound()
    {
        // _distance runs roughly from 0 (storm overhead) to 1 (far away). At 0.25 with the default
        // setting, the target is 0.75 × 0.6 = 0.45.
        _targetVolume = Mathf.Lerp(0, _maxVolume, 1f - _distance);
        _fadeTime = 0;
        _localAudioSource.volume = Mathf.Lerp(0, _targetVolume, _fadeTime);
        _localAudioSource.Play();
        _fadingInRainSounds = true;
    }

    /// <summary>
    /// Update()
    /// </summary>
    private void Update()
    {
        if (!_rainEnabled && _delayedStart && Time.timeSinceLevelLoad >= _delaySeconds)
        {
            _rainEnabled = true;
            FadeInRainSound();
            StartCoroutine(DoLightning(false));
        }
        if (_rainEnabled)
        {
            // Once the fade-in is done, volume follows distance between the min and max volume, so
            // a distant storm is quieter but never silent.
            if (!_fadingInRainSounds)
                _localAudioSource.volume = Mathf.Lerp(_minVolume, _maxVolume, 1f - _distance);
            // Emission scales with closeness. At _distance 0.25 this gives 3000 − 750 = 2250.
            _rainEmitter.maxEmission = MAX_PARTICLES - (MAX_PARTICLES * _distance);
            // Works out to 0.3 × (1 − distance): 0.3 overhead and 0 at distance 1.
            _splashEmitter.maxSize = MAX_SPLASH - (0.3f * _distance + MIN_SPLASH);
            // Distance moves back and forth between the ends. Direction flips only after crossing
            // 0 or 1, so it can overshoot slightly by about one frame's step.
            if (_distance > MAX_DISTANCE)
                _coming = true;
            else if (_distance < 0)
                _coming = false;
            if (_coming)
                _distance -= Time.deltaTime * _speed;
            else
                _distance += Time.deltaTime * _speed;			
            if (LevelController.Started)
                _rain.RotateAround(_rain.transform.position, Vector3.up, 60f * Time.deltaTime);
        }
        // _fadeTime advances by one per second, so the fade-in reaches its target in at most about
        // one second.
        if (_fadingInRainSounds && _rainEnabled && _localAudioSource.isPlaying && _localAudioSource.volume < _targetVolume)
        {
            _fadeTime = _fadeTime + Time.deltaTime * 1f;		
            _localAudioSource.volume = Mathf.Lerp(0, _targetVolume, _fadeTime);
        }
        else
        {
            _fadingInRainSounds = false;
            // After the fade, the target resets to full effects volume for the next fade-in; the
            // volume itself is now set by distance above.
            _targetVolume = PlayerPrefs.GetInt("EffectsVolume", 6) / 10f;
        }
    }

    /// <summary>
    /// Trigger and animate the thunder.
    /// </summary>
    /// <returns>The thunder.</returns>
    /// <param name="force">Force the thunder to happen.</param>
    private IEnumerator DoThunder(bool force)
    {
        if ((_thunderAndLightning) || force)
        {
            // Thunder follows the flash after a delay in seconds equal to _distance, so a nearer
            // storm rumbles sooner.
            yield return new WaitForSeconds(_distance);
            // Range(0, 2) is 0 or 1, so unforced thunder uses the short clip half the time. Forced
            // thunder always uses the short clip.
            if (force || UnityEngine.Random.Range(0, 2) == 0)
                _levelAudioSource.PlayOneShot(_thunderSound, Mathf.Clamp01(1.1f - _distance));
            else
                _levelAudioSource.PlayOneShot(_thunderSoundLong, Mathf.Clamp01(1.1f - _distance));
            if (Thunder != null)
                Thunder();
            yield return new WaitForSeconds(1);
            // The first thunder after a delayed start turns on the rain object and its sound.
            if (!_rain.gameObject.activeSelf)
            {
                _rain.gameObject.SetActive(true);
                FadeInRainSound();
            }
        }
        // Lightning and thunder call each other without end. When disabled, the chain keeps
        // running and only waits, so turning ThunderAndLightning on later takes effect without a
        // restart.
        yield return new WaitForSeconds(UnityEngine.Random.Range(_minTimeBetweenLightning, _maxTimeBetweenLightning));
        StartCoroutine(DoLightning(false));
    }

    /// <summary>
    /// Trigger lightning effects.
    /// </summary>
    /// <returns>The lightning.</returns>
    /// <param name="force">Force lightning to strike.</param>
    private IEnumerator DoLightning(bool force)
    {
        if ((_thunderAndLightning) || force)
        {
            if (Lightning != null)
                Lightning();
            // The upper bound is drawn again on every pass, giving 3 or 4 quick flashes.
            for (int i = 0; i < UnityEngine.Random.Range(3, 5); i++)
            {
                RenderSettings.ambientLight = _lightningColour;
                _lightningLight.enabled = true;
                _shadowCaster.enabled = true;
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.1f));
                // Each flash returns to the level's own ambient colour, not to a value saved
                // before the strike.
                RenderSettings.ambientLight = _levelController.AmbiantColour;
                _lightningLight.enabled = false;
                _shadowCaster.enabled = false;
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.1f));
            }
        }
        StartCoroutine(DoThunder(force));
    }
}
