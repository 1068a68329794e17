/*
 * Plays a scripted ending cutscene once Go is called. A stage machine in Update advances when a
 * fade finishes, the walk ends, the coffin lid has travelled far enough, an animation reaches a
 * set time or a set time has passed. Each stage's setup runs once, when the stage changes. The
 * player is walked to a point by pathfinding and then replaced by a spawned prefab that pushes a
 * coffin lid. The view then moves through several cameras, the golden shovel is granted, and a
 * coroutine fades to black and loads the LevelSelector scene. Pressing Back requests a skip, which
 * uses a shorter fade and the same scene load.
 */
using UnityEngine;
using System.Collections;

public class BonusCutscene : MonoBehaviour 
{
    /// <summary>
    /// NotStarted is the enum's default value, so Update does nothing until Go moves the stage on;
    /// Skipping is entered only from the Back button.
    /// </summary>
    private enum Stage
    {
        NotStarted,
        FadingOutStart,
        WalkingIn,
        OpeningCoffin,
        LookingDown,
        ShovelShot,
        Message,
        FadingOut,
        Skipping,
    }

    [SerializeField]
    private Camera _mainCamera, _outsideCamera, _diggyFaceCamera, _treasureCamera;
    [SerializeField]
    private Light _diggyFaceLight, _treasureLight;
    [SerializeField]
    private Transform _diggyStartTarget, _diggyWalkTarget, _diggySpawnTarget, _coffinLid;
    [SerializeField]
    private AudioSource _coffinAudio;
    [SerializeField]
    private Transform _endDiggyPrefab;
    [SerializeField]
    private AudioClip _treasureSound;
    [SerializeField]
    private LevelController _levelController;
    [SerializeField]
    private Collectable _shovel;
    [SerializeField]
    private Texture _shovelIcon;


    /// <summary>
    /// Spawned when OpeningCoffin is entered; its forward axis sets the direction the lid slides.
    /// </summary>
    private Transform _endDiggy;
    private GameObject _player;
    private Animation _diggyAnimation;
    private Stage _stage;
    /// <summary>
    /// Time.time when _stage last changed; only ShovelShot measures its hold from it.
    /// </summary>
    private float _stageStartTime;
    private CameraFade _fader;

	// Use this for initialization
	void Start ()
    {
        // Go uses _fader, so it must not be called before Start has run.
        _fader = _mainCamera.GetComponent<CameraFade>();
	}

    public void Go()
    {
        // Repeated calls do nothing, because only the first call leaves NotStarted.
        if (_stage == Stage.NotStarted)
        {
            _fader.StartFade(Color.black, 2);
            _stage = Stage.FadingOutStart;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (_stage != Stage.NotStarted)
        {
            // stage holds the candidate next stage; comparing it with _stage afterwards lets each
            // entry block below run only once per change.
            Stage stage = _stage;

            if (Input.GetButtonDown("Back"))
            {
                stage = Stage.Skipping;
            }

            switch (_stage)
            {
                case Stage.FadingOutStart:
                    // Uses an exact colour match, so it waits until the two-second fade started in
                    // Go has fully reached black.
                    if (_fader.GetScreenOverlayColor() == Color.black)
                    {
                        stage = Stage.WalkingIn;
                    }
                    break;

                case Stage.WalkingIn:
                    // The walk ends within 2 units of the target, not exactly on it.
                    if (Vector3.Distance(_player.transform.position, _diggyWalkTarget.position) < 2)
                    {
                        stage = Stage.OpeningCoffin;
                    }
                    break;

                case Stage.OpeningCoffin:
                    // Slides the lid 0.3 units per second along the spawned character's forward.
                    // Reaching 1.6 units from the lid's local origin takes about 1.6 / 0.3 ≈ 5.3
                    // seconds. _endDiggy already exists here, because the entry block that spawns
                    // it ran on an earlier frame.
                    _coffinLid.position += _endDiggy.transform.forward * Time.deltaTime * 0.3f;
                    if (Vector3.Distance(_coffinLid.localPosition, Vector3.zero) > 1.6f)
                    {
                        stage = Stage.LookingDown;
                    }
                    break;

                case Stage.LookingDown:
                    // The entry block starts Done at 2.2 s with speed 0.1, so passing 2.4 s takes
                    // (2.4 - 2.2) / 0.1 = 2 seconds of real time.
                    if (_diggyAnimation.animation["Done"].time > 2.4f)
                    {
                        stage = Stage.ShovelShot;
                    }
                    break;

                case Stage.ShovelShot:
                    if (Time.time - _stageStartTime > 1)
                    {
                        stage = Stage.Message;
                    }
                    break;
            }

            // Entry actions for the new stage; this also resets the stage timer.
            if (_stage != stage)
            {
                _stage = stage;
                _stageStartTime = Time.time;

                switch (_stage)
                {
                    case Stage.WalkingIn:
                        // Records level completion with the current progress before the player is
                        // taken over.
                        _levelController.LevelComplete(_levelController.GetLevelProgress());

                        _fader.StartFade(Color.clear, 5f);
                        // Pauses the level and hands the player to the AIPath component. With
                        // AutoPilot set, it walks toward _diggyWalkTarget at speed 5 and replans
                        // every 0.1 s.
                        LevelController.Pause(true);
                        _mainCamera.enabled = false;
                        _outsideCamera.enabled = true;
                        _player = GameObject.FindGameObjectWithTag("Player");
                        _player.transform.position = _diggyStartTarget.position;
                        _player.transform.rotation = _diggyStartTarget.rotation;
                        AIPath path = _player.GetComponent<AIPath>();
                        path.target = _diggyWalkTarget;
                        path.canSearch = true;
                        path.canMove = true;
                        path.repathRate = 0.1f;
                        DiggyController.State = CharacterState.Walking;
                        path.speed = 5;
                        _player.GetComponent<DiggyController>().AutoPilot = true;
                        path.enabled = true;
                        // Parenting the outside camera to the player makes it follow the walk.
                        _outsideCamera.transform.parent = _player.transform;
                        break;

                    case Stage.OpeningCoffin:
                        _diggyFaceLight.enabled = true;
                        _treasureLight.enabled = true;
                        _outsideCamera.enabled = false;
                        // The walking player is destroyed and replaced by the prefab that performs
                        // the coffin scene; _player is not read again after this.
                        Destroy(_player);
                        _endDiggy = Instantiate(_endDiggyPrefab, _diggySpawnTarget.position, _diggySpawnTarget.rotation) as Transform;
                        _diggyAnimation = _endDiggy.GetComponent<Animation>();
                        _diggyFaceCamera.enabled = true;
                        // Pushing plays once, starting 1 s into the clip at 0.35 speed, alongside
                        // the lid slide and the coffin sound.
                        _diggyAnimation.animation["Pushing"].wrapMode = WrapMode.Once;
                        _diggyAnimation.animation["Pushing"].speed = 0.35f;
                        _diggyAnimation.animation["Pushing"].time = 1;
                        _diggyAnimation.Play("Pushing");
                        _coffinAudio.Play();
                        break;

                    case Stage.LookingDown:
                        _coffinAudio.Stop();
                        _diggyAnimation.animation["Done"].speed = 0.1f;
                        _diggyAnimation.animation["Done"].time = 2.2f;
                        _diggyAnimation.CrossFade("Done");
                        break;

                    case Stage.ShovelShot:
                        _diggyFaceCamera.enabled = false;
                        _diggyFaceLight.enabled = false;
                        _treasureCamera.enabled = true;
                        // Speed 0 freezes Done on its current frame while the treasure camera is
                        // shown.
                        _diggyAnimation.animation["Done"].speed = 0;
                        _coffinAudio.PlayOneShot(_treasureSound);
                        break;

                    case Stage.Message:
                        // Renames the collectable and marks it collected, then sets the global
                        // flag that ShovelSwapper reads to pick the gold material.
                        _shovel.Name = "golden shovel";
                        _shovel.Icon = _shovelIcon;
                        _shovel.Collected = true;
                        _mainCamera.GetComponent<Notification>().ShowNotifcation(new string[]
                        {
                        "You have found", "the golden shovel.", "This will allow you", "to dig twice as fast!"
                         }, 6, true);
                        GameController.CollectedGoldenShovel = true;
                        // Waits 5 s, then fades to black over 4 s and loads LevelSelector.
                        StartCoroutine(ChangeScene(5, 4));
                        break;

                    

                    case Stage.Skipping:
                        // A skip fades at once, over 2 s.
                        StartCoroutine(ChangeScene(0, 2));
                        break;
                }
            }
        }
	}

    /// <summary>
    /// Waits for delay seconds when delay is positive, then starts a fade to black over fadeTime.
    /// It polls every frame until the overlay is exactly black, then loads the scene.
    /// </summary>
    private IEnumerator ChangeScene(float delay, float fadeTime)
    {
    	if (delay > 0)
     	{
            yield return new WaitForSeconds(delay);
        }

        _fader.StartFade(Color.black, fadeTime);
        while (_fader.GetScreenOverlayColor() != Color.black)
        {
            yield return null;
        }

        Application.LoadLevel("LevelSelector");
    }
}
