/*
 * Checks the props of the plain cemetery, with a fresh engine for each test and the level already
 * started, Diggy in control after the skipped intro. Tests walk Diggy to named props with WalkTo,
 * act through HoldAction or Input, then check component state, animations, audio clip names and
 * screen text. Some tests place Diggy or the camera directly by setting positions, and some add
 * objects through PlayerLoop.Build.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The props of the host's plain cemetery ("01. Digging 101"): switches and gates, the stone
/// coffin, beacons, looking at a headstone, help books, the zoom zone and see-through trees.
/// </summary>
public class PropTests : EngineTest
{
    /// <summary>
    /// The base constructor has already reset the engine and the data folder when this runs, so
    /// StartLevel plays a new copy of the level for each test.
    /// </summary>
    public PropTests()
    {
        StartLevel();
    }

    private static T Prop<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    [Fact]
    public void ASwitchTogglesItsGateAndThePathfindingFollowsOnceItStops()
    {
        // An x offset of 0 walks Diggy to the prop's own position instead of two units west of it;
        // near the closed gate its notice shows.
        WalkTo("Switch gate", 0f);
        Assert.Contains("gate is opened elsewhere", Screen());
        WalkTo("Switch", 0f);
        // A 0.1-second hold is a single press of the switch.
        HoldAction(0.1f);
        SwitchTarget gate = Prop<SwitchTarget>("Switch gate");
        Assert.True(Prop<Switch>("Switch").IsOn && gate.animation.IsPlaying("Open") && gate.audio.clip.name == "Gate opening");
        Assert.Contains("a gate has opened", Screen());
        PlayerLoop.Run(2f);
        // Two seconds later the opening has ended, and the gate's pending pathfinding update has
        // been cleared.
        Assert.False(Field<bool>(gate, "_updatePathfinding"));
        // Pressing again turns the switch off and closes the gate.
        HoldAction(0.1f);
        Assert.True(gate.animation.IsPlaying("Close") && gate.audio.clip.name == "Gate closing" && !Prop<Switch>("Switch").IsOn);
        Assert.Contains("a gate has closed", Screen());
    }

    [Fact]
    public void TwoSwitchesOnOpenTheCombinationGateWhichThenJamsThem()
    {
        WalkTo("Switch 0", 0f);
        // Each switch takes a 0.6-second hold; the gate stays shut with only one switch on.
        HoldAction(0.6f);
        Assert.False(Prop<MultiSwitchTarget>("Combination gate").IsOpen);
        WalkTo("Switch 1", 0f);
        HoldAction(0.6f);
        Assert.True(Prop<MultiSwitchTarget>("Combination gate").IsOpen && Prop<MultiSwitchTarget>("Combination gate").audio.clip.name == "Gate opening");
        Assert.Contains("a gate has opened", Screen());
        // A third press on the second switch, once the gate is open, only reports it as stuck.
        HoldAction(0.6f);
        Assert.Contains("the switch is stuck", Screen());
    }

    /// <summary>
    /// On Hard a ghost rises from the coffin; its chase ends without moving the coffin.
    /// </summary>
    [Fact]
    public void LockedGatesTellWhatTheyNeedAndTheCryptKeyFromTheStoneCoffinOpensItsGate()
    {
        WalkTo("Gates", 0f);
        Assert.Contains("Collect all the required treasure | to unlock the gates.", Screen());
        WalkTo("Crypt gate", 0f);
        Assert.Contains("gate is locked", Screen());
        // The difficulty is changed after the level has started and before the coffin is dug.
        GameController.Difficulty = DifficultyLevelController.GetDifficultyLevel(2);
        WalkTo("Stone coffin");
        HoldAction(3f);
        Assert.True(Prop<GraveProperties>("Stone coffin").HasBeenDug && Prop<GraveProperties>("Stone coffin").SpawnedGhost);
        Assert.NotNull(GameObject.Find("Coffin ghost(Clone)"));
        Assert.Contains("Cemetery desecrated!", Screen());
        Assert.Contains("Crypt key", Screen());
        Collectable key = Prop<Collectable>("Crypt key");
        // The key from the coffin is collected, and using it on the crypt gate clears Collected
        // again.
        Assert.True(key.Collected);
        WalkTo("Crypt gate", 0f);
        PlayerLoop.Run(1f);
        Assert.Contains("Gate unlocked", Screen());
        Assert.True(Prop<KeyTarget>("Crypt gate").animation.IsPlaying("Open") && !key.Collected);
        Transform ghost = GameObject.Find("Coffin ghost(Clone)").transform;
        // Diggy is moved 8 units in front of the ghost to start its chase, then far away so that
        // it gives up.
        Player.position = ghost.position + ghost.forward * 8f;
        PlayerLoop.Run(0.5f);
        Assert.True(ghost.GetComponent<Enemy>().IsChasing);
        Player.position = new Vector3(-40f, 0f, -25f);
        PlayerLoop.Run(5f);
        Assert.Equal(new Vector3(-4f, 0f, 19f), GameObject.Find("Stone coffin").transform.position);
    }

    [Fact]
    public void ALitBeaconMovesTheRespawnPointKeepsItsAreaSafeAndPutsTheOtherOut()
    {
        GameController.Difficulty = DifficultyLevelController.GetDifficultyLevel(2);
        WalkTo("Beacon 1");
        HoldAction(2f);
        Assert.Contains("beacon lit", Screen());
        // Lighting Beacon 1 moves the object tagged Respawn to within 0.01 of (2, 0, 25).
        Assert.True(Vector3.Distance(new Vector3(2f, 0f, 25f), GameObject.FindGameObjectWithTag("Respawn").transform.position) < 0.01f);
        Assert.True(LevelController.IsPositionInSafeZone(Player.position));
        WalkTo("Beacon 2");
        HoldAction(2f);
        // Lighting Beacon 2 disables Beacon 1's safe zone.
        Assert.True(Prop<SafeZone>("Beacon 2").Enabled && !Prop<SafeZone>("Beacon 1").Enabled);
        // After 11 more seconds Beacon 2's torch has burned out and its safe zone is disabled too.
        PlayerLoop.Run(11f);
        Assert.True(GameObject.Find("Beacon 2").GetComponentInChildren<TorchLight>().Dead);
        Assert.False(Prop<SafeZone>("Beacon 2").Enabled);
    }

    [Fact]
    public void LookFadesToTheHeadstoneCameraAndBackOnRelease()
    {
        WalkTo("Grave 1");
        Camera main = Camera.main, grave = Prop<GraveProperties>("Grave 1").ViewCamera;
        Input.Hold("Look");
        PlayerLoop.Run(1f);
        // While Look is held, the headstone camera replaces the main camera and the game is
        // paused.
        Assert.True(grave.enabled && !main.enabled && LevelController.IsPaused);
        Input.Release("Look");
        PlayerLoop.Run(1f);
        Assert.True(!grave.enabled && main.enabled && !LevelController.IsPaused);
        // After returning, the fade overlay is fully clear.
        Assert.Equal(Color.clear, main.GetComponent<CameraFade>().GetScreenOverlayColor());
    }

    [Fact]
    public void HelpShowsNearTheSignAndTheBookNearItsStandTurnsPagesAndCloses()
    {
        // An x offset of -1 stops Diggy one unit west of the sign; the help text pauses the game
        // until Action is pressed.
        WalkTo("Sign", -1f);
        Assert.Contains("Press action key to continue", Screen());
        Assert.True(LevelController.IsPaused);
        Input.Press("Action");
        PlayerLoop.Frame();
        Assert.DoesNotContain("Press action key to continue", Screen());
        WalkTo("Book stand", -1f);
        Show3DBook book = Prop<Show3DBook>("Book stand");
        Assert.True(book.Visible && LevelController.IsBookDisplayed && LevelController.IsPaused);
        Input.Press("Action");
        PlayerLoop.Run(1.5f);
        // The page is read from the book's private _book transform, the same way Page reads the
        // pause menu's book.
        Assert.Equal("Help page 2", Field<Transform>(book, "_book").FindChild("Pages").renderer.material.GetTexture("_DecalTex").name);
        Input.Press("Action");
        PlayerLoop.Run(1.5f);
        // Once closed, the book is no longer visible but stays marked as shown, and the game
        // unpauses.
        Assert.True(!book.Visible && book.Shown && !LevelController.IsPaused);
    }

    [Fact]
    public void TheCameraPullsBackInTheZoomZoneAndTreesBetweenItAndDiggyFade()
    {
        WalkTo("Zoom zone", 0f);
        PlayerLoop.Run(1f);
        DiggyCamera camera = Player.GetComponent<DiggyCamera>();
        // Inside the zoom zone the camera distance and height are 40; back at the walk-in end they
        // return to 30.
        Assert.Equal((40f, 40f), (camera.Distance, camera.Height));
        Player.position = new Vector3(-4f, 0f, 0f);
        PlayerLoop.Run(1f);
        Assert.Equal((30f, 30f), (camera.Distance, camera.Height));
        // At this spot Tree 1 stands between the camera and Diggy, so it fades to an alpha of 0.4
        // to 0.5.
        Player.position = new Vector3(-10f, 0f, 25f);
        PlayerLoop.Run(1f);
        Assert.InRange(GameObject.Find("Tree 1").renderer.material.color.a, 0.4f, 0.5f);
        Player.position = new Vector3(-4f, 0f, 0f);
        PlayerLoop.Run(1f);
        Assert.Equal(1f, GameObject.Find("Tree 1").renderer.material.color.a);
    }

    [Fact]
    public void AGateSetToOpenOnLoadOpens()
    {
        GameObject gate = null;
        // The copy of the switch gate is created through PlayerLoop.Build, and _on is set on it
        // before the next frame runs.
        PlayerLoop.Build(() => gate = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("Switch gate")));
        gate.GetComponent<SwitchTarget>().Set("_on", true);
        PlayerLoop.Frame();
        Assert.True(gate.animation.IsPlaying("Open"));
    }

    [Fact]
    public void LightingABeaconEndsWithItsAnimationThoughActionIsStillHeld()
    {
        WalkTo("Beacon 1");
        Input.Hold("Action");
        // Three seconds of holding Action cover the beacon's lighting animation, after which Diggy
        // is idle again.
        PlayerLoop.Run(3f);
        Assert.Equal(CharacterState.Idle, DiggyController.State);
    }

    [Fact]
    public void LookPressedAgainWhileLeavingTheHeadstoneTurnsBackWithoutShowingTheGame()
    {
        WalkTo("Grave 1");
        Input.Hold("Look");
        PlayerLoop.Run(1f);
        Input.Release("Look");
        // Look is held again 0.15 seconds into the return, and 0.1 seconds later the main camera
        // is still off.
        PlayerLoop.Run(0.15f);
        Input.Hold("Look");
        PlayerLoop.Run(0.1f);
        Assert.False(GameObject.FindGameObjectWithTag("MainCamera").camera.enabled);
        Assert.True(Prop<GraveProperties>("Grave 1").ViewCamera.enabled);
    }

    [Fact]
    public void MovingFromBehindOneTreeStraightBehindTheNextBringsTheFirstBack()
    {
        Player.position = new Vector3(-10f, 0f, 25f);
        // The camera sits at the same z as Diggy, 30 units back and 30 up, so each tree on that
        // line lies between them.
        Camera.main.transform.position = new Vector3(-40f, 30f, 25f);
        PlayerLoop.Run(1f);
        // Moving to x = -15 puts Tree 2 in the line instead of Tree 1, so Tree 1 returns to full
        // opacity.
        Player.position = new Vector3(-15f, 0f, 25f);
        PlayerLoop.Run(1f);
        Assert.Equal(1f, GameObject.Find("Tree 1").renderer.material.color.a);
        Assert.InRange(GameObject.Find("Tree 2").renderer.material.color.a, 0.4f, 0.5f);
    }

    /// <summary>
    /// Look let go while the view fades to black, then held again while it fades back: one fade coroutine of Interact
    /// runs each time (the engine's list of its running coroutines).
    /// </summary>
    [Fact]
    public void LookTappedWhileTheViewFadesRunsOneFadeAtATime()
    {
        WalkTo("Grave 1");
        Interact interact = Player.GetComponent<Interact>();
        Input.Hold("Look");
        PlayerLoop.Run(0.1f);
        Input.Release("Look");
        PlayerLoop.Run(0.1f);
        // Coroutines is Interact's private list of its running coroutines, read by reflection, and
        // holds a single fade in each phase.
        Assert.Single(Field<System.Collections.IList>(interact, "Coroutines"));
        Input.Hold("Look");
        PlayerLoop.Run(0.1f);
        Assert.Single(Field<System.Collections.IList>(interact, "Coroutines"));
        Input.Release("Look");
        PlayerLoop.Run(2f);
        Assert.True(Camera.main.enabled && !LevelController.IsPaused);
    }

    /// <summary>
    /// No level holds a torch pole: one stands in front of Diggy, lit the way its caller would, with Light each frame
    /// Action is held and StopLighting on release.
    /// </summary>
    [Fact]
    public void ATorchLetGoEarlyLightsOnTheNextTryAndItsAnimationEndsTheLighting()
    {
        LightTorch torch = null;
        PlayerLoop.Build(() =>
        {
            GameObject pole = new GameObject("Torch pole");
            // The pole's collider is a unit cube 2 units in front of Diggy, and the torch is
            // parented to it.
            pole.AddComponent<Collider>().bounds = new Bounds(Player.position + Player.forward * 2f, Vector3.one);
            torch = new GameObject("Torch").AddComponent<LightTorch>();
            torch.transform.parent = pole.transform;
        });
        for (int frame = 0; frame < 120; frame++)
        {
            // Light is called on every frame except frame 15, where StopLighting acts as an early
            // release; the frames after it are the next try.
            if (frame == 15)
            {
                torch.StopLighting();
            }
            else
            {
                torch.Light();
            }
            PlayerLoop.Frame();
        }
        // After 120 frames the torch is lit and Diggy is back to idle.
        Assert.True(Field<bool>(torch, "_lit"));
        Assert.Equal(CharacterState.Idle, DiggyController.State);
    }

    [Fact]
    public void DiggyWithAClipMissingGoesWithoutAnimationsAlsoWhileThePauseMenuIsOpen()
    {
        // The prefab is reached through LevelController's private _playerPrefab, and changing it
        // affects the Diggy instantiated next.
        Transform prefab = Field<Transform>(GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>(), "_playerPrefab");
        prefab.GetComponent<DiggyController>().Set("_crouchWalkAnimation", null);
        PlayerLoop.Build(() => UnityEngine.Object.Instantiate(prefab));
        Input.Press("Menu");
        PlayerLoop.Run(0.5f);
        // Only lines starting with Exception are checked here, not Error lines.
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception"));
    }
}
