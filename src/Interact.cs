/*
 * Handles the player's interaction with the trigger it currently stands in, held in _object. Each
 * frame, holding Action routes by tag to digging, opening a stone coffin, toggling a switch or
 * lighting a safe zone. Holding Look on a grave fades to that grave's view camera, and releasing
 * both buttons stops digging, opening or lighting and backs out of the grave view. The grave view
 * is a state machine in _lookState, run by chained coroutines that poll _pressed and hand over to
 * the next fade or its reverse. Trigger callbacks set and clear _object and fire gate and cutscene
 * actions on entry.
 */
using UnityEngine;
using System.Collections;

public class Interact : MonoBehaviour
{
    /// <summary>
    /// The latest trigger entered, apart from Bounds, EnemyTerritory and ZoomZone; cleared on exit
    /// unless a dig or lighting state is running.
    /// </summary>
    private Transform _object;
    private float _fadeTime = 0.35f;
    /// <summary>
    /// Set once a switch has been toggled or Look is held on a grave, and cleared on release; the
    /// look coroutines read it to decide whether to carry on or reverse.
    /// </summary>
    private bool _pressed;
    private LookState _lookState;
    private CameraFade _fader;
    private Camera _graveCamera;
    private Camera _mainCamera;

    private enum LookState
    {
        GAME,
        FADING_FROM_GAME_TO_BLACK,
        BLACK,
        FADING_FROM_BLACK_TO_HEADSTONE,
        HEADSTONE,
        FADING_FROM_HEADSTONE_TO_BLACK,
        FADING_FROM_BLACK_TO_GAME,
    };

    private void Start ()
    {
        GameObject mainCameraObject = GameObject.FindGameObjectWithTag("MainCamera");
        _mainCamera = mainCameraObject.GetComponent<Camera>();
        _fader = mainCameraObject.GetComponent<CameraFade>();
    }

    private void Update ()
    {
        // Action
        if (Input.GetButton("Action") && !LevelController.IsPaused)
        {
            // Check for Grave or Switch
            if (_object != null)
            {
                switch (_object.tag)
                {
                    case "Grave":
                        // The point one unit ahead of the player must lie inside the grave
                        // collider's bounds, so the player has to face the grave.
                        if (!_object.collider.bounds.Contains(transform.position + transform.forward))
                            return;
                        // Plain graves and Conductor graves are both dug; stone coffins are pushed
                        // open instead.
                        switch (_object.GetComponent<GraveProperties>().Type)
                        {
                            case GraveType.Grave:
                                transform.GetComponent<DigGrave>().Dig(_object);
                                break;
                            case GraveType.StoneCoffin:
                                _object.GetComponent<OpenStoneCoffin>().OpenCoffin();
                                break;
                            case GraveType.Conductor:
                                transform.GetComponent<DigGrave>().Dig(_object);
                                break;
                        }
                        break;

                    case "SecretSpot":
                        if (_object.GetComponent<SecretTreasure>().Enabled)
                        {
                            transform.GetComponent<DigGrave>().Dig(_object);
                        }
                        break;

                    case "Switch":
                        // Toggles once per press; _pressed is cleared only when Action is
                        // released.
                        if (!_pressed)
                        {
                            _object.GetComponent <Switch>().Toggle();
                            _pressed = true;
                        }
                        break;

                    case "SafeZone":
                        // Light is called every frame that Action is held; StopLighting is called
                        // on release.
                        _object.GetComponent<SafeZone>().Light();
                        break;
                }
            }
        }

        // Look
        else if (Input.GetButton("Look") && DiggyController.State < CharacterState.StartingDigging && 
			!LevelController.IsMenuDisplayed && !LevelController.IsBookDisplayed)
        {
            // Looking is allowed only while the character state is below StartingDigging in enum
            // order and no menu or book is shown.
            if (_object != null && _object.tag == "Grave")
            {
                if (!_object.collider.bounds.Contains(transform.position + transform.forward))
                    return;
                // The view camera is read before the _pressed check, so the coroutines use the
                // grave that was in front at the latest press.
                _graveCamera = _object.GetComponent<GraveProperties>().ViewCamera;
                if (_pressed)
                    return;
                _pressed = true;

                // Only start from the game view; a fade already under way back to the game is
                // turned around by its own coroutine.
                if (_lookState == LookState.GAME)
                {
                    // The level stays paused for the whole view and is resumed when
                    // FadingFromBlackToGame starts.
                    LevelController.Pause(true);
                    _fader.StartFade(Color.black, _fadeTime);
                    _lookState = LookState.FADING_FROM_GAME_TO_BLACK;
                    StartCoroutine(FadingFromGameToBlack());
                }
            }
        }

        // Stop or cancel
        else
        {
            // Releasing clears _pressed; a running look coroutine sees this on its next poll and
            // reverses.
            _pressed = false;

            if (_object != null)
            {
                switch (_object.tag)
                {
                    case "SecretSpot":
                        transform.GetComponent<DigGrave>().StopDigging();
                        break;

                    case "Grave":
                        GraveProperties grave = _object.GetComponent<GraveProperties>();
                        if (grave.Type != GraveType.StoneCoffin)
                        {
                            transform.GetComponent<DigGrave>().StopDigging();
                        }
                        else if (grave.Type == GraveType.StoneCoffin)
                        {
                            _object.GetComponent<OpenStoneCoffin>().StopOpeningCoffin();
                        }



                        // Only the settled headstone view starts the way back here; states still
                        // mid-fade are reversed by their own coroutines.
                        if (_lookState == LookState.HEADSTONE)
                        {
                            _lookState = LookState.FADING_FROM_HEADSTONE_TO_BLACK;
                            _fader.Cancel();
                            _fader.StartFade(Color.black, _fadeTime);
                            StartCoroutine(FadingFromHeadstoneToBlack());
                        }
                        break;

                    case "Switch":
                        break;

                    case "SafeZone":
                        _object.GetComponent<SafeZone>().StopLighting();
                        break;
                }
            }

			// A character left in PreparingToDig with no button held goes back to Idle.
			if (DiggyController.State == CharacterState.PreparingToDig)
                DiggyController.State = CharacterState.Idle;
        }
    }

    /// <summary>
    /// Polls every 0.01 s until the overlay is black, and turns into a fade back to the game if
    /// Look is released first. On black with Look still held, it switches to the grave camera,
    /// swaps the lights and hides the HUD, then fades in on the headstone.
    /// </summary>
    private IEnumerator FadingFromGameToBlack()
    {
        while (_fader.GetScreenOverlayColor() != Color.black)
        {
            if (!_pressed)
            {
                _fader.Cancel();
                _lookState = LookState.FADING_FROM_BLACK_TO_GAME;
                _fader.StartFade(Color.clear, _fadeTime);
                StartCoroutine(FadingFromBlackToGame());
                yield break;
            }
            yield return new WaitForSeconds(0.01f);
        }

        if (_pressed)
        {
            // BLACK is replaced by FADING_FROM_BLACK_TO_HEADSTONE within the same frame, so Update
            // never sees it.
            _lookState = LookState.BLACK;
            _mainCamera.enabled = false;
            EnableDiggysLight(false);
            GameController.DisplayHUD = false;
            _graveCamera.enabled = true;
            _lookState = LookState.FADING_FROM_BLACK_TO_HEADSTONE;
            _fader.StartFade(Color.clear, _fadeTime);
            StartCoroutine(FadingFromBlackToHeadstone());
        }
        else
        {
            _fader.Cancel();
            _lookState = LookState.FADING_FROM_BLACK_TO_GAME;
            _fader.StartFade(Color.clear, _fadeTime);
            StartCoroutine(FadingFromBlackToGame());
        }
    }

    /// <summary>
    /// Restarts the fade if the fader stopped before reaching clear. A release cancels the fade and
    /// breaks out, but the state still becomes HEADSTONE. That lets the release branch in Update
    /// start the fade back, even from a part-faded view.
    /// </summary>
    private IEnumerator FadingFromBlackToHeadstone()
    {
        while (_fader.GetScreenOverlayColor() != Color.clear)
        {
            if (!_pressed)
            {
                _fader.Cancel();
                break;
            }

            if (!_fader.IsFading)
            {
                _fader.StartFade(Color.clear, _fadeTime);
            }

            yield return new WaitForSeconds(0.01f);
        }

        _lookState = LookState.HEADSTONE;
    }

    /// <summary>
    /// Mirrors the way in: holding Look again turns it back toward the headstone. On reaching
    /// black, it restores the main camera, lantern and HUD and fades the game back in.
    /// </summary>
    private IEnumerator FadingFromHeadstoneToBlack()
    {
        while (_fader.GetScreenOverlayColor() != Color.black)
        {
            if (_pressed)
            {
                _lookState = LookState.FADING_FROM_BLACK_TO_HEADSTONE;
                _fader.Cancel();
                _fader.StartFade(Color.clear, _fadeTime);
                StartCoroutine(FadingFromBlackToHeadstone());
                yield break;
            }
            if (!_fader.IsFading)
            {
                _fader.StartFade(Color.black, _fadeTime);
            }
            yield return new WaitForSeconds(0.01f);
        }

        _lookState = LookState.FADING_FROM_BLACK_TO_GAME;
        _graveCamera.enabled = false;
        EnableDiggysLight(true);
        GameController.DisplayHUD = true;
        _mainCamera.enabled = true;
        _fader.StartFade(Color.clear, _fadeTime);
        StartCoroutine(FadingFromBlackToGame());
    }

    /// <summary>
    /// Unpauses first, so play resumes while the screen clears. A new press pauses again and heads
    /// back to black; the state is set to GAME only if no such turnaround has changed it.
    /// </summary>
    private IEnumerator FadingFromBlackToGame()
    {
        LevelController.Pause(false);

        while (_fader.GetScreenOverlayColor() != Color.clear)
        {
            if (_pressed)
            {
                LevelController.Pause(true);
                _lookState = LookState.FADING_FROM_GAME_TO_BLACK;
                _fader.Cancel();
                _fader.StartFade(Color.black, _fadeTime);
                StartCoroutine(FadingFromGameToBlack());
                break;
            }
            if (!_fader.IsFading)
            {
                _fader.StartFade(Color.clear, _fadeTime);
            }
            yield return new WaitForSeconds(0.01f);
        }

        if (_lookState == LookState.FADING_FROM_BLACK_TO_GAME)
        {
            _lookState = LookState.GAME;
        }
    }

    /// <summary>
    /// With enable true, the lantern is switched on and the grave's looking light is switched off;
    /// false does the reverse. The looking light is first placed at the view camera's position and
    /// rotation. _object must still be the grave.
    /// </summary>
    private void EnableDiggysLight(bool enable)
    {
        GraveProperties grave = _object.GetComponent<GraveProperties>();
        grave.LookingLight.position = grave.ViewCamera.transform.position;
        grave.LookingLight.rotation = grave.ViewCamera.transform.rotation;
        grave.LookingLightEnabled = !enable;
        Lantern lantern = transform.GetComponent<DigGrave>().Lantern.GetComponent<Lantern>();
        lantern.Light.enabled = enable;
        lantern.ShadowCaster.enabled = enable;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // The latest qualifying trigger replaces _object; the three skipped tags are never taken
        // as the target.
        if (_object != collider.transform && collider.transform.tag != "Bounds" && collider.transform.tag != "EnemyTerritory" && collider.transform.tag != "ZoomZone")
            _object = collider.transform;

        // These tags act on entry alone, with no button pressed.
        if (_object != null && _object.tag == "LockedGate")
        {
            _object.GetComponent<KeyTarget>().Open();
        }

        if (_object != null && _object.tag == "SwitchGate")
        {
            SwitchTarget switchTarget = _object.GetComponent<SwitchTarget>();
            // Falls back to MultiSwitchTarget when no SwitchTarget is attached.
            if (switchTarget != null)
                switchTarget.Interact();
            else 
                _object.GetComponent<MultiSwitchTarget>().Interact();
        }

        if (_object != null && _object.tag == "Gates")
        {
            _object.GetComponent<MainGates>().TryLockedGates();
        }

        if (_object != null && _object.tag == "CutsceneTrigger")
        {
            // Starts the BonusCutscene on this trigger; Go ignores repeat calls.
            _object.GetComponent<BonusCutscene>().Go();
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        // Takes a target again on each frame inside a trigger, for example after leaving one of
        // two overlapping triggers has cleared _object.
        if (_object != collider.transform && collider.transform.tag != "Bounds" && collider.transform.tag != "EnemyTerritory" && collider.transform.tag != "ZoomZone")
            _object = collider.transform;
    }

	void OnTriggerExit(Collider other)
	{
		// Any trigger exit clears the target, except while digging or lighting, so a dig in
		// progress keeps its grave.
		if (DiggyController.State != CharacterState.PreparingToDig &&
            DiggyController.State != CharacterState.StartingDigging &&
            DiggyController.State != CharacterState.Digging &&
            DiggyController.State != CharacterState.StoppingDigging &&
            DiggyController.State != CharacterState.LightingTorch)
			_object = null;
    }
}
