/*
 * Drives a closing sequence once the scene has finished loading. A stage machine in Update cuts
 * between three cameras on per-camera timers, drops a shovel using physics and waits for the
 * character's animation to end. It then fades out and loads the Credits scene. Stage changes are
 * found by comparing a candidate stage with the current one, so each entry action runs once.
 * Pressing Back requests a two-second fade, and a restartable coroutine does the load once the
 * screen is black and the audio source is silent.
 */
using UnityEngine;
using System.Collections;

public class FinishDirector : MonoBehaviour 
{
    private enum Stage
    {
        Loading,
        Camera1,
        Camera2,
        Camera3,
        Diggy,
        ShovelFalling,
        Finished,
        Skipping,
    };

    [SerializeField]
    private Camera[] _cameras;
    [SerializeField]
    private float[] _cameraTimers;
    [SerializeField]
    private Animation _monsterAnimation, _monsterTripAnimation, _diggyAnimation;
    [SerializeField]
    private Transform _shovel;
    [SerializeField]
    private AudioSource _audioSource, _monsterAudioSource;
    [SerializeField]
    private AudioClip _fallSound, _endSound, _shovelDropSound;
    private int _cameraIndex;
    private Stage _stage;
    private float _stageStartTime;
    private CameraFade _fader;

	// Use this for initialization
	void Start () 
    {
        Screen.showCursor = false;
        LevelController.ApplyEffectsVolume();
        _fader = Camera.mainCamera.GetComponent<CameraFade>();
        // The scene starts fully black and fades in over one second.
        _fader.SetScreenOverlayColor(Color.black);
        _fader.StartFade(Color.clear, 1f);
        // With Once, isPlaying turns false at the end of the clip, and that is what ends the Diggy
        // stage.
        _diggyAnimation["Done"].wrapMode = WrapMode.Once;
    }
	
	// Update is called once per frame
    void Update()
    {

        Stage stage = _stage;
        if (Input.GetButtonDown("Back"))
        {
            stage = Stage.Skipping;
        }

        switch (_stage)
        {
            case Stage.Loading:
                if (!Application.isLoadingLevel)
                {
                    stage = Stage.Camera1;
                }
                break;

            case Stage.Camera1:
                // Each shot lasts its own timer, measured from the stage start; for example, a
                // timer of 4 that starts at 10 s cuts at 14 s.
                if (Time.time >= _stageStartTime + _cameraTimers[_cameraIndex])
                {
                    stage = Stage.Camera2;
                }
                break;

            case Stage.Camera2:
                if (Time.time >= _stageStartTime + _cameraTimers[_cameraIndex])
                {
                    stage = Stage.Camera3;
                }
                break;

            case Stage.Camera3:
                if (Time.time >= _stageStartTime + _cameraTimers[_cameraIndex])
                {
                    // Camera3 leads to ShovelFalling, not to Diggy, despite the enum order.
                    stage = Stage.ShovelFalling;
                }
                break;

            case Stage.ShovelFalling:
                // Gives the pushed shovel 0.75 s of fall before its drop sound plays.
                if (Time.time - _stageStartTime > 0.75)
                {
                    _audioSource.clip = _shovelDropSound;
                    _audioSource.Play();
                    stage = Stage.Diggy;
                }
                break;

            case Stage.Diggy:
                // Once the drop sound has finished, the end sound starts; it is started again
                // whenever the source goes silent while this stage lasts.
                if (!_audioSource.isPlaying)
                {
                    _audioSource.clip = _endSound;
                    _audioSource.Play();
                }

                if (!_diggyAnimation.isPlaying)
                {
                    stage = Stage.Finished;
                    // A 13-second fade; ChangeScene also waits for the end sound to stop before
                    // loading.
                    FadeOut(13);
                }
                break;

           

            case Stage.Skipping:
                break;
        }

        if (_stage != stage)
        {
            _stage = stage;
            _stageStartTime = Time.time;

            switch (_stage)
            {
                case Stage.Camera1:
                    _diggyAnimation.Play();
                    _monsterAnimation.Play();
                    _monsterTripAnimation.Play();
                    _audioSource.Play();
                    break;

                case Stage.Camera2:
                    _cameras[_cameraIndex].enabled = false;
                    ++_cameraIndex;
                    _cameras[_cameraIndex].enabled = true;
                    break;

                case Stage.Camera3:
                    _cameras[_cameraIndex].enabled = false;
                    ++_cameraIndex;
                    _cameras[_cameraIndex].enabled = true;
                    _monsterAnimation.Stop();

                    _audioSource.PlayOneShot(_fallSound);
                    break;

                case Stage.ShovelFalling:
                    // Detaches the shovel and hands it to physics, pushing it along negative z.
                    _shovel.parent = null;
                    _shovel.rigidbody.isKinematic = false;
                    _shovel.rigidbody.AddForce(0, 0, -5000);
                    break;

                case Stage.Diggy:
                                  break;

                case Stage.Skipping:
                    FadeOut(2);
                    break;
            }
        }
    }

    void FadeOut(float seconds)
    {
        _fader.StartFade(Color.black, seconds);
        // Back during the final fade only fades faster: the wait for black starts afresh, so the scene loads once.
        StopCoroutine("ChangeScene");
        StartCoroutine("ChangeScene");
    }

    private IEnumerator ChangeScene()
    {
        // Loads only when the overlay is exactly black and _audioSource has stopped, so a long
        // clip delays the load past the end of the fade.
        while (_fader.GetScreenOverlayColor() != Color.black || _audioSource.isPlaying)
        { 
            yield return null;
        }

        Application.LoadLevel("Credits");
    }

    private void OnApplicationQuit()
    {
        // In standalone builds the quit is cancelled and the process is killed instead; in the web
        // player and the editor the quit goes ahead.
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            Application.CancelQuit();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }


}
