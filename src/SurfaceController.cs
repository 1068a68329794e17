using UnityEngine;

/// <summary>
/// Class that controls the sound effect and other effects that are played depending on
/// where the player is standing.
/// </summary>
public class SurfaceController : MonoBehaviour
{
    /// <summary>
    /// The _weather controller.
    /// </summary>
    private WeatherController _weatherController;

    /// <summary>
    /// When the terrain was last updated.
    /// </summary>
    private float _terrainLastUpdated;

    /// <summary>
    /// The player.
    /// </summary>
    private GameObject _player;

    /// <summary>
    /// The diggy controller.
    /// </summary>
    private DiggyController _diggyController;

    /// <summary>
    /// The diggy audio.
    /// </summary>
    private AudioSource _diggyAudio;

    /// <summary>
    /// The walking sounds.
    /// </summary>
    [SerializeField]
    private AudioClip[] _walkingSounds = new AudioClip[4];

    /// <summary>
    /// The wet walking sounds.
    /// </summary>
    [SerializeField]
    private AudioClip[] _wetWalkingSounds = new AudioClip[4];

    /// <summary>
    /// The running sounds.
    /// </summary>
    [SerializeField]
    private AudioClip[] _runningSounds = new AudioClip[4];

    /// <summary>
    /// The wet running sounds.
    /// </summary>
    [SerializeField]
    private AudioClip[] _wetRunningSounds = new AudioClip[4];

    /// <summary>
    /// The dirt particles.
    /// </summary>
    [SerializeField]
    private bool[] _dirtParticles = new bool[4];

    /// <summary>
    /// The leaf particles.
    /// </summary>
    [SerializeField]
    private bool[] _leafParticles = new bool[4];

    /// <summary>
    /// The splash particles.
    /// </summary>
    [SerializeField]
    private bool[] _splashParticles = new bool[4];

    /// <summary>
    /// The terrain update interval.
    /// </summary>
    [SerializeField]
    private float _terrainUpdateInterval = 0.1f;

    /// <summary>
    /// Expects a WeatherController on the same GameObject; Update reads IsRaining from it without a
    /// null check.
    /// </summary>
    private void Start()
    {
        _weatherController = transform.GetComponent<WeatherController>();
    }

    private void Update()
    {
        bool enableParticle = true;

        // Get the player if we need to
        if (_player == null)
        {
            // Searched by tag every frame until the player exists, so this component works even if
            // the player spawns later.
            _player = GameObject.FindGameObjectWithTag("Player");
            if (_player != null)
            {
                _diggyController = _player.GetComponent<DiggyController>();
                _diggyAudio = _player.GetComponent<AudioSource>();
            }
        }

        // Check the terrain if the player is moving (and therefore playing the audio) and its been a set amount of time
        if (_player != null && _diggyController != null && _diggyAudio != null	&& _diggyController.IsMoving && Time.time - _terrainLastUpdated > _terrainUpdateInterval)
        {
            // Reset the timer
            _terrainLastUpdated = Time.time;

            // Find the texture that we're standing on
            int textureToFind = TerrainSurface.GetMainTexture(_player.transform.position);

            // Is the player walking or crouching?
            if (_diggyController.IsCrouching || _diggyController.IsWalking)
            {
                // Is it raining?
                if (_weatherController.IsRaining)
                {
                    // The texture index chooses the entry in each per-surface array. Indexes past
                    // an array's length leave the current clip and particles as they are.
                    if (textureToFind < _wetWalkingSounds.Length && _diggyAudio.clip != _wetWalkingSounds[textureToFind])
                        _diggyAudio.clip = _wetWalkingSounds[textureToFind];
                }
                else
                {
                    // The clip is reassigned only when it differs, so a footstep clip already
                    // playing is not replaced with itself.
                    if (textureToFind < _walkingSounds.Length && _diggyAudio.clip != _walkingSounds[textureToFind])
                        _diggyAudio.clip = _walkingSounds[textureToFind];
                }
            }
            else
            {
                // Is it raining?
                if (_weatherController.IsRaining)
                {
                    if (textureToFind < _wetRunningSounds.Length && _diggyAudio.clip != _wetRunningSounds[textureToFind])
                        _diggyAudio.clip = _wetRunningSounds[textureToFind];
                }
                else
                {
                    if (textureToFind < _runningSounds.Length && _diggyAudio.clip != _runningSounds[textureToFind])
                        _diggyAudio.clip = _runningSounds[textureToFind];
                }
            }

            // Set the dirt and rain particles
            if (textureToFind < _dirtParticles.Length)
                _diggyController.DirtParticles.enableEmission = !_weatherController.IsRaining && _dirtParticles[textureToFind] == enableParticle;
            // Leaf particles are updated only on terrain index 0; on other terrains they keep
            // their last state.
            if (textureToFind < _leafParticles.Length && TerrainSurface.TerrainIndex == 0)
                _diggyController.LeafParticles.enableEmission = _leafParticles[textureToFind] == enableParticle;
            // enableParticle is always true, so each comparison is just the flag. Rain turns dirt
            // off and makes splashes possible.
            if (textureToFind < _splashParticles.Length)
                _diggyController.SplashParticles.enableEmission = _weatherController.IsRaining && _splashParticles[textureToFind] == enableParticle;
        }
    }
}
