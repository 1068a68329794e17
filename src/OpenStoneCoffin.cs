/*
 * Lets the player slide a stone coffin lid aside to reach the grave contents, stepped by repeated
 * OpenCoffin calls whose turning and lid movement scale with Time.deltaTime. Each call first turns
 * the player toward the coffin centre. Once the player faces it, the Pushing animation starts.
 * After 0.8 s of pushing, the desecration step runs once, and the lid slides along the player's
 * facing until it is more than one unit from its local origin. FinishDigging then uses this
 * object's GraveProperties to mark it dug, collect and show its contents, and trigger music and
 * the treasure check.
 */
using UnityEngine;

public class OpenStoneCoffin : MonoBehaviour
{
    [SerializeField] private Transform _lid;
    [SerializeField] private AudioClip _treasureFoundSound;

    private bool _open;
    private bool _startedDigging;
    private bool _startedOpening;
    private GameObject _player;
    private LevelController _levelController;
    private EnemyController _enemyController;
    private AudioSource _audioSource;
    private Animation _characterAnimation;

    // Use this for initialization
    private void Start()
    {
        _levelController = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
        _enemyController = GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>();
        _audioSource = transform.GetComponent<AudioSource>();
    }

    // Update is called once per frame
    private void Update()
    {
        // OpenCoffin does nothing until an object tagged Player has been found here.
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }
    }

    public void OpenCoffin()
    {
        if (!_open && _player != null)
        {
            // The target uses the player's own height, so the angle measures only horizontal
            // turning.
            Vector3 target = new Vector3(transform.collider.bounds.center.x, _player.transform.position.y, transform.collider.bounds.center.z);

            if (Vector3.Angle(_player.transform.forward, target - _player.transform.position) > 0.5 ||
                Vector3.Angle(_player.transform.forward, target - _player.transform.position) < -0.5)
            {
                // The turn rate is 3·π/180·100, about 5.24 radians per second. At 60 frames per
                // second that is about 5 degrees per call, so a half turn takes about 0.6 s.
                _player.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_player.transform.forward, target - _player.transform.position, 3.0f * Mathf.PI / 180 * 100.0f * Time.deltaTime, 1.0f));
                _player.GetComponent<DiggyController>().UpdateMoveDirection();
            }
            else
            {
                if (!_startedOpening)
                {
                    StartDigging();
                    _startedOpening = true;
                }

                // Until Pushing passes 0.8 s, calls only keep the animation going; desecration and
                // sliding wait for this point.
                if (_characterAnimation["Pushing"].time > 0.8f)
                {
                    if (!_startedDigging)
                    {
                        Desercrated();
                    }

                    if (!_audioSource.isPlaying)
                    {
                        _audioSource.Play();
                    }

                    // Moves one unit per second in world space; if the lid starts at its local
                    // origin, about a second of pushing opens it.
                    _lid.position = _lid.position + (_player.transform.forward * Time.deltaTime);

                    if (Vector3.Distance(_lid.localPosition, Vector3.zero) > 1.0f)
                    {
                        _open = true;
                        _audioSource.Stop();
                        FinishDigging();
                    }
                }
            }
        }
    }

    public void StopOpeningCoffin()
    {
        _audioSource.Stop();
        // Clearing _startedOpening restarts the Pushing animation on the next OpenCoffin call;
        // _startedDigging stays set, so desecration is not repeated.
        _startedOpening = false;
        DiggyController.State = CharacterState.Idle;
    }

    private void StartDigging()
    {
        if (_player != null)
        {
            _characterAnimation = _player.GetComponent<Animation>();
            DiggyController.State = CharacterState.Digging;

            // Once mode plays the clip a single time instead of looping.
            _characterAnimation["Pushing"].wrapMode = WrapMode.Once;

            _characterAnimation.CrossFade("Pushing", 0.5f);
        }
    }

    private void Desercrated()
    {
        _startedDigging = true;
        GraveProperties graveProperties = transform.GetComponent<GraveProperties>();

        // A ghost spawns at most once per grave, and only when difficulty allows spawning and a
        // ghost transform is assigned.
        if (!graveProperties.SpawnedGhost && GameController.Difficulty.EnemySpawning && graveProperties.GhostToSpawn != null)
        {
            _enemyController.SpawnGhost(graveProperties.GhostToSpawn, _player.transform);
            graveProperties.SpawnedGhost = true;
        }

        // The level reacts to the desecration only while enemies are not already awake.
        if (!_enemyController.EnemiesAwake)
        {
            _levelController.Desecration();
        }
    }

    private void FinishDigging()
    {
        GraveProperties graveProperties = transform.GetComponent<GraveProperties>();
        graveProperties.HasBeenDug = true;

        bool notifyItemFound = false;
        var collectables = graveProperties.Contents;
        foreach (Collectable collectable in collectables)
        {
            collectable.GetComponent<Collectable>().Collected = true;

            if (collectable.Type == Collectable.CollectableType.MapPiece)
            {
                _levelController.MapPieceFound();
            }

            // Keys, map pieces, treasure and anything marked Needed earn the found sound; other
            // items are shown silently.
            if (collectable.Type == Collectable.CollectableType.Key || collectable.Type == Collectable.CollectableType.MapPiece || collectable.Type == Collectable.CollectableType.Treasure || collectable.Needed)
            {
                notifyItemFound = true;
            }
        }

        // Passes the grave's own list, so an empty grave shows "Nothing".
        Camera.mainCamera.GetComponent<ShowFoundTreasure>().ShowCollectables(collectables);

        if (notifyItemFound)
        {
            Camera.mainCamera.GetComponent<AudioSource>().PlayOneShot(_treasureFoundSound);
        }

        if (graveProperties.TriggerMusic != TriggerMusic.No)
        {
            _levelController.PlayMusic(graveProperties.TriggerMusic == TriggerMusic.Always);
        }

        _levelController.CheckIfAllRequiredTreasureIsCollected();
    }    
}
