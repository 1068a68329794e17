/*
 * Plays the plain cemetery and a few other scenes through the EngineTest helpers. Each test loads
 * a scene, feeds simulated input over whole frames with PlayerLoop, then checks static game state,
 * the text GUIRecorder captured (read through Screen) and the Debug log lines. Static state such
 * as LevelController.Started and GameController.LevelProgresses is read directly. The base
 * constructor clears GameController's singleton, so progress or preferences set at the start of a
 * test affect only that test. Tests that change a private field with Set do it after Load and
 * before running further frames.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level in the host's plain cemetery ("01. Digging 101"): the start and its intro talk,
/// moving, digging, inventory and HUD, map pieces and the lost key, death and respawn, the exit, god mode, the pause menu
/// and music.
/// </summary>
public class LevelTests : EngineTest
{
    private const string Level1 = "01. Digging 101";

    /// <summary>
    /// The level is looked up by tag on every access, so after a reload this returns the controller
    /// of the newly loaded scene.
    /// </summary>
    private static LevelController Level
    {
        get { return GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>(); }
    }

    /// <summary>
    /// Finds the grave by its object name; a name missing from the scene ends in a
    /// NullReferenceException on GetComponent.
    /// </summary>
    private static GraveProperties Grave(string name)
    {
        return GameObject.Find(name).GetComponent<GraveProperties>();
    }

    /// <summary>
    /// The page of the 3D book open before the main camera, or null when none is open.
    /// </summary>
    private static string Page
    {
        get
        {
            // The book is cloned under the main camera, so this path exists only while a book is
            // open; the name of the Pages decal texture identifies the page, such as "Page 1" or
            // "Help page 2".
            GameObject pages = GameObject.Find("Main Camera/Book(Clone)/Pages");
            return pages == null ? null : pages.renderer.material.GetTexture("_DecalTex").name;
        }
    }

    /// <summary>
    /// Back closes the open book, and the menu comes back with its Handbook row selected.
    /// </summary>
    private static void CloseTheBookBackToTheMenu()
    {
        // Back is pressed for one frame, then 1.5 seconds let the closing finish before checking.
        Keys("Back");
        PlayerLoop.Run(1.5f);
        Assert.Null(Page);
        // Screen joins lines with " | ", so this matches only when the selection marker's line
        // comes right before the Handbook line.
        Assert.Contains("[>] | Handbook", Screen());
    }

    private static void NoErrors()
    {
        // Only lines starting with Exception or Error fail the test; other log output, such as
        // "Loaded scene" lines, is allowed.
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }

    /// <summary>
    /// Unlike Leg, this holds the axis for a fixed time, so the distance covered depends on Diggy's
    /// speed; the half second after release lets him stop before the next assertion.
    /// </summary>
    private static void Walk(string axis, float value, float seconds)
    {
        Input.SetAxis(axis, value);
        PlayerLoop.Run(seconds);
        Input.SetAxis(axis, 0f);
        PlayerLoop.Run(0.5f);
    }

    private static void TouchDeadZone()
    {
        // A trigger tagged DeadZone, a 2 by 4 by 2 box centred on Diggy, exists for exactly one
        // frame and is then destroyed, so each call is a single touch.
        GameObject zone = new GameObject("Dead zone") { tag = "DeadZone" };
        Collider collider = zone.AddComponent<Collider>();
        collider.isTrigger = true;
        collider.bounds = new Bounds(Player.position, new Vector3(2f, 4f, 2f));
        PlayerLoop.Frame();
        UnityEngine.Object.Destroy(zone);
    }

    /// <summary>
    /// The intro talk follows the flyover with the music ducked; then Tully walks off, Diggy walks in, the gates close,
    /// the clock starts and the music is back to its volume.
    /// </summary>
    [Fact]
    public void FlyoverThenTheIntroTalkThenWalkInClosesTheGatesAndStartsTheClock()
    {
        // Load has already run the first frame; the timings below follow the level from that
        // point.
        Load(Level1);
        AudioSource music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        PlayerLoop.Run(5f);
        // At 5 seconds the flyover camera is still active, the level has not started and Diggy
        // waits at his spawn point.
        Assert.Equal((true, false, false), (Level.FlyoverCamera.enabled, Level.MainCamera.enabled, LevelController.Started));
        Assert.Equal(new Vector3(-24f, 0f, 0f), Player.position);
        PlayerLoop.Run(2f);
        Assert.True(Level.MainCamera.enabled && !Level.FlyoverCamera.enabled);
        // By 7 seconds the main camera has taken over and the music is ducked for the talk.
        Assert.InRange(music.volume, 0.15f, 0.2f);
        string seen = Screen();
        // Samples the screen every half second for 6 seconds to build a transcript of the talk. A
        // sample is added only when seen does not already end with it, so a line that stays up
        // across several samples is added once, and an empty screen adds nothing because every
        // string ends with "". For example, with seen ending "[Tully, Intro 1.1]", a sample still
        // showing that line adds nothing, and the next sample "[Diggy, Intro 1.2]" is appended.
        for (int i = 0; i < 12; i++)
        {
            PlayerLoop.Run(0.5f);
            seen += seen.EndsWith(Screen()) ? "" : Screen();
        }
        Assert.Equal("[Tully, Intro 1.1][Diggy, Intro 1.2][Diggy, Intro 2.1][Tully, Intro 2.2]", seen);
        // Once the talk is over, the level is still not started and the clock has not moved.
        Assert.Equal((false, 0L), (LevelController.Started, Level.TimeInSeconds));
        Transform tully = GameObject.Find("Tully").transform;
        PlayerLoop.Run(1.5f);
        Assert.True(tully.animation.IsPlaying("Walking") && tully.position.z > 4f);
        PlayerLoop.Run(4f);
        // Four seconds later Tully's object is gone, and Diggy stands within half a unit of the
        // end of the walk-in.
        Assert.True(tully == null && Vector3.Distance(new Vector3(-4f, 0f, 0f), Player.position) < 0.5f);
        PlayerLoop.Run(4f);
        Assert.False(GameObject.FindGameObjectWithTag("Gates").GetComponent<MainGates>().IsOpen);
        Assert.True(LevelController.Started && !LevelController.IsPaused);
        // The clock reads only 1 to 3 seconds after 4 more seconds because it starts at the end of
        // the walk-in.
        Assert.InRange(Level.TimeInSeconds, 1, 3);
        // The precision argument 1 compares the volume rounded to one decimal place.
        Assert.Equal(0.3f, music.volume, 1);
        NoErrors();
    }

    /// <summary>
    /// A skip in either talk (Tully still to walk off in the second) starts the level at once.
    /// </summary>
    [Theory]
    [InlineData("Action", 7f)]
    [InlineData("Back", 10f)]
    public void AButtonDuringTheIntroTalkSkipsTheRestAndStartsTheLevel(string button, float seconds)
    {
        Load(Level1);
        // Following the timeline of the previous test, 7 seconds after load falls in the first
        // talk and 10 seconds falls in the second.
        PlayerLoop.Run(seconds);
        Assert.Contains("Intro", Screen());
        Input.Press(button);
        PlayerLoop.Run(2f);
        Assert.True(LevelController.Started);
        Assert.StartsWith("[life]", Screen());
        // After a skip, Diggy is placed at the end of the walk-in at once instead of walking
        // there.
        Assert.Equal(new Vector3(-4f, 0f, 0f), Player.position);
        Assert.Null(GameObject.Find("Tully"));
        NoErrors();
    }

    [Fact]
    public void AxesMoveDiggyWithTheCameraBehindFootstepsBySurfaceAndASwayingLantern()
    {
        StartLevel();
        AudioSource footsteps = Player.GetComponent<AudioSource>();
        // The Vertical axis moves Diggy along +x; the footstep clip changes as he crosses from
        // grass onto gravel.
        Input.SetAxis("Vertical", 1f);
        PlayerLoop.Run(0.3f);
        Assert.Equal("Grass run", footsteps.clip.name);
        PlayerLoop.Run(0.9f);
        Assert.Equal("Gravel run", footsteps.clip.name);
        Input.SetAxis("Vertical", 0f);
        PlayerLoop.Run(0.5f);
        Assert.InRange(Player.position.x, 1f, 4f);
        // The camera keeps a fixed offset of 30 units back along -x and 30 up from Diggy, compared
        // exactly.
        Assert.Equal(Player.position + new Vector3(-30f, 30f, 0f), Camera.main.transform.position);

        Vector3 start = Player.position;
        // While crouching, the footsteps use the walk clip; Horizontal at +1 moves toward -z, so
        // start.z minus the new z comes out positive.
        Input.Hold("Crouch");
        Walk("Horizontal", 1f, 1f);
        Input.Release("Crouch");
        Assert.Equal("Gravel walk", footsteps.clip.name);
        Assert.InRange(start.z - Player.position.z, 1f, 3f);

        Transform lantern = Player.GetComponent<DigGrave>().Lantern;
        // Diggy is standing still here, so any change in the lantern's rotation over one frame
        // comes from its sway.
        Quaternion before = lantern.rotation;
        PlayerLoop.Frame();
        Assert.NotEqual(before, lantern.rotation);
    }

    [Fact]
    public void HoldingActionAtAGraveDigsItAndShowsWhatWasFound()
    {
        StartLevel();
        // One and a half seconds forward from the start reaches Grave 1; the exit test takes the
        // same path.
        Walk("Vertical", 1f, 1.5f);
        Input.Hold("Action");
        PlayerLoop.Run(1.5f);
        // After 1.5 seconds of holding Action, Diggy is digging, and the desecration notice and
        // grave icon are on screen.
        Assert.Equal(CharacterState.Digging, DiggyController.State);
        Assert.Contains("Cemetery desecrated!", Screen());
        Assert.Contains("[grave]", Screen());
        // Five seconds of holding in all finish the dig.
        PlayerLoop.Run(3.5f);
        Input.Release("Action");
        PlayerLoop.Frame();
        Assert.Contains("You found: | [Gate key] | Gate key | [Gold ring] | Gold ring", Screen());
        Assert.Contains("the gates are now open!", Screen());
        Assert.True(Grave("Grave 1").HasBeenDug);
        Assert.True(Grave("Grave 1").Contents.All(c => c.Collected));
        // The music clip has changed from the ambient clip that plays at the start of the level.
        Assert.Equal("Music", GameObject.FindGameObjectWithTag("Music").audio.clip.name);
        NoErrors();
    }

    [Fact]
    public void InventoryOverlayWhileHeldAndAHudThatF11Toggles()
    {
        StartLevel();
        // The HUD lists three life icons, then the counters, before anything else on the screen.
        Assert.StartsWith("[life] | [life] | [life] | 0: | 0", Screen());
        Input.Hold("Inventory");
        PlayerLoop.Frame();
        // The inventory overlay appears one frame after Inventory is held; the expected grave
        // total is counted from objects tagged Grave, so it follows the scene.
        Assert.Contains("Items Collected | Items Needed | [Gate key] | Gate key | Progress | Treasure: 0/1 | Graves dug: 0/" + GameObject.FindGameObjectsWithTag("Grave").Length + " | Notes | Dig up the key to open the gates.", Screen());
        Input.Release("Inventory");
        // Each Keys press lasts one frame, so F11 toggles the HUD off and then on again.
        Keys("F11");
        Assert.DoesNotContain("[life]", Screen());
        Keys("F11");
        Assert.Contains("[life]", Screen());
    }

    [Fact]
    public void AllMapPiecesDrawTheTrailToTheLostKeyWhichCanThenBeDug()
    {
        StartLevel();
        SecretTreasureController secret = Level.SecretTreasureController;
        WalkTo("Grave 2");
        // Grave 2 alone leaves the secret treasure disabled; Grave 3 completes the map.
        HoldAction(6f);
        Assert.False(secret.Enabled);
        WalkTo("Grave 3");
        HoldAction(6f);
        Assert.True(secret.Enabled && secret.GPS);
        Assert.Contains("map complete, follow it", Screen());
        Assert.True(GameObject.Find("Treasure map").GetComponent<Collectable>().Collected);
        PlayerLoop.Run(1f);
        // One second later a marker clone exists, which shows the trail has been drawn.
        Assert.Contains(GameObject.FindObjectsOfType<Transform>(), t => t.name == "Marker(Clone)");

        // The spot to dig exists only as a clone that was created once the map was complete.
        WalkTo("Secret spot(Clone)");
        HoldAction(6f);
        Assert.True(secret.TreasureCollected);
        Assert.Contains("Lost key", Screen());
    }

    [Theory]
    [InlineData(17, "1 more lost key needed", 0f)]
    [InlineData(18, null, 15f)]
    public void EighteenLostKeysUnlockTheBonusLevel(int keys, string notice, float flyover)
    {
        // Each stored progress entry with SecretTreasureCollected counts toward the keys, and they
        // are added before Load so they are in place when the bonus scene starts.
        for (int i = 0; i < keys; i++)
        {
            GameController.LevelProgresses.Add(new LevelProgress { SceneName = "Level " + i, SecretTreasureCollected = true });
        }
        Load("Bonus");
        PlayerLoop.Run(1.2f);
        // Seventeen keys give a zero-length flyover and the notice; eighteen give a 15-second
        // flyover.
        Assert.Equal(flyover, Level.FlyoverController.Duration);
        if (notice != null)
        {
            Assert.Contains(notice, Screen());
            PlayerLoop.Run(2.5f);
            Assert.Equal("Bonus page 1", Page);
            // The first Action turns the bonus page and the second closes the book; about 6
            // seconds later the game returns to the level selector.
            Keys("Action");
            PlayerLoop.Run(1.2f);
            Keys("Action");
            PlayerLoop.Run(1.5f);
            Assert.Null(Page);
            PlayerLoop.Run(6f);
            Assert.Equal("LevelSelector", Application.loadedLevelName);
        }
        NoErrors();
    }

    /// <summary>
    /// Only the boss level has the checkpoint (z = -8) that shows the boss's lives and moves the respawn point two
    /// units ahead of its centre, 2 units up; Diggy lands on the ground there.
    /// </summary>
    [Theory]
    [InlineData(Level1, 0, 0f)]
    [InlineData("18. Pentergram", 3, -6f)]
    public void AnEnemysTouchKillsAndDiggyRespawnsOnTheGround(string level, int bossLives, float respawnZ)
    {
        StartLevel(level);
        // Walking toward -z for 1.5 seconds carries Diggy across the boss level's checkpoint,
        // which shows one "[monster" line for each boss life.
        Walk("Horizontal", 1f, 1.5f);
        Assert.Equal(bossLives, GUIRecorder.Lines.Count(l => l.StartsWith("[monster")));
        TouchDeadZone();
        // After the touch, the player object is gone and a ragdoll clone takes its place; the
        // death camera follows 3 seconds later and the respawn 6 seconds after that.
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
        Assert.NotNull(GameObject.Find("Diggy ragdoll(Clone)"));
        PlayerLoop.Run(3f);
        Assert.NotNull(GameObject.Find("Death camera(Clone)"));
        PlayerLoop.Run(6f);
        Assert.Equal(new Vector3(-4f, 0f, respawnZ), Player.position);
        Assert.Equal(1, Level.DeathCount);
        // The first life icon turns to "[no life]" after a single death.
        Assert.StartsWith("[no life] | [life] | [life]", Screen());
        NoErrors();
    }

    [Fact]
    public void OutOfLivesTheGameOverMenuShowsTheHandbookAndRestartsWithoutConfirmation()
    {
        // With the difficulty from GetDifficultyLevel(2), a single death ends the lives, so the
        // game over menu appears 3 seconds after the touch.
        GameController.Difficulty = DifficultyLevelController.GetDifficultyLevel(2);
        StartLevel();
        TouchDeadZone();
        PlayerLoop.Run(3f);
        Assert.True(LevelController.IsPlayerDead);
        Assert.Contains("Restart Level", Screen());
        // Three Downs from the first row reach Handbook, and three Ups after the book closes
        // return to Restart Level.
        Keys("Down Down Down Action");
        PlayerLoop.Run(1.2f);
        Assert.Equal("Page 1", Page);
        CloseTheBookBackToTheMenu();
        Keys("Up Up Up Action");
        PlayerLoop.Run(1.5f);
        Assert.Equal(Level1, Application.loadedLevelName);
        Assert.False(LevelController.IsPlayerDead);
        // The last "Loaded scene" log line shows the level was loaded again, with no confirmation
        // step in between.
        Assert.Contains("Loaded scene \"" + Level1 + "\"", Debug.Lines.Last(l => l.Contains("Loaded scene")));
    }

    [Fact]
    public void TheExitShowsTheResultsSavesTheRecordAndLoadsTheSelector()
    {
        StartLevel();
        // Digs Grave 1 for its gate key, which opens the gates, then walks back through them to
        // the exit for 4.5 seconds.
        Walk("Vertical", 1f, 1.5f);
        Input.Hold("Action");
        PlayerLoop.Run(5f);
        Input.Release("Action");
        Walk("Vertical", -1f, 4.5f);
        PlayerLoop.Run(0.5f);
        // The results screen shows the default Normal difficulty and a time that starts with
        // "0:1".
        Assert.StartsWith("Cemetery Cleared | Difficulty | Normal | [Normal crown] | Time | 0:1", Screen());
        Assert.Contains("Treasure | 1 of 1 | Lost key recovered | No | Times died | 0 | Graves dug | 1 of " + GameObject.FindGameObjectsWithTag("Grave").Length, Screen());
        LevelProgress saved = GameController.LevelProgresses.Single(p => p.SceneName == Level1);
        // The saved record marks the medium completion, which matches the Normal difficulty shown.
        Assert.True(saved.CompletedMedium && saved.HasSecretTreasure);
        Keys("Action");
        PlayerLoop.Run(4f);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
    }

    /// <summary>
    /// The code entered during the flyover waits for the level to start (it read past the sequence's end).
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheGodModeCodeMakesDiggyInvincible(bool duringFlyover)
    {
        // Each entry is pressed for one frame by Keys; direction entries hold the axis for a frame
        // and release it for another.
        string code = "Up Up Down Down Left Right Left Right Crouch Action";
        if (duringFlyover)
        {
            Load(Level1);
            // In the flyover branch the code is typed 1 second after load, before the level has
            // started, and 2 more seconds pass afterwards.
            PlayerLoop.Run(1f);
            Keys(code);
            Keys("Down");
            PlayerLoop.Run(2f);
        }
        else
        {
            StartLevel();
            Keys(code);
            PlayerLoop.Frame();
        }
        Assert.Contains("god mode:on", Screen());
        Assert.True(GameController.Invincible);
        // The one-frame dead zone leaves the player object in place because Diggy is invincible.
        TouchDeadZone();
        Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
        NoErrors();
    }

    [Fact]
    public void TheMenuPausesResumesAndConfirmsAChangeOfLevel()
    {
        StartLevel();
        // Menu pauses at once; Action on the first row, Resume, closes the menu and unpauses.
        Keys("Menu");
        Assert.True(LevelController.IsPaused);
        Assert.Contains("Resume | Restart Level | Change Level | Options | Handbook | Exit", Screen());
        Keys("Action");
        Assert.False(LevelController.IsPaused);
        Assert.DoesNotContain("Resume", Screen());
        PlayerLoop.Frame();
        // Two Downs from Resume select Change Level, which asks for confirmation before leaving.
        Keys("Menu Down Down Action");
        Assert.Contains("exit level and lose current progress?", Screen());
        Keys("Action");
        PlayerLoop.Run(1.5f);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
    }

    [Fact]
    public void ThePauseMenusHandbookTurnsPagesAndClosesBackToTheMenuAndOpensAgain()
    {
        StartLevel();
        // Four Downs from Resume select Handbook, the fifth row.
        Keys("Menu Down Down Down Down Action");
        PlayerLoop.Run(1.2f);
        Assert.Equal("Page 1", Page);
        Assert.DoesNotContain("Handbook", Screen());
        Keys("Action");
        PlayerLoop.Run(1.2f);
        Assert.Equal("Page 2", Page);
        CloseTheBookBackToTheMenu();
        Assert.True(LevelController.IsPaused && LevelController.IsMenuDisplayed);
        // After the book closes, Handbook is still the selected row, so Action opens the book
        // again.
        Keys("Action");
        PlayerLoop.Run(1.2f);
        Assert.NotNull(Page);
        CloseTheBookBackToTheMenu();
        // Four Ups return to Resume, which closes the menu and unpauses.
        Keys("Up Up Up Up Action");
        Assert.False(LevelController.IsPaused || LevelController.IsMenuDisplayed);
        Assert.DoesNotContain("Handbook", Screen());
        NoErrors();
    }

    [Fact]
    public void MusicStartsAfterItsDelayAtTheOptionsVolumeAndAmbientSoundsPlay()
    {
        // The preference is set before Load; a MusicVolume of 6 gives a music volume of 0.6,
        // checked to two decimals below.
        PlayerPrefs.SetInt("MusicVolume", 6);
        Load(Level1);
        // Shortens the gap between ambient sounds to 1 to 2 seconds, so one plays within the 4
        // seconds checked below.
        GameObject.Find("Level").GetComponent<SoundEffectController>()
            .Set("_minimumSecondsBetweenSounds", 1)
            .Set("_maximumSecondsBetweenSounds", 2);
        AudioSource music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        PlayerLoop.Run(1.5f);
        // The music is still silent at 1.5 seconds and is playing by 2.5 seconds.
        Assert.False(music.isPlaying);
        PlayerLoop.Run(1f);
        Assert.True(music.isPlaying);
        Assert.StartsWith("Ambient", music.clip.name);
        Assert.Equal(0.6f, music.volume, 2);

        Input.Press("Action");
        PlayerLoop.Run(4f);
        Assert.True(GameObject.FindGameObjectWithTag("SoundEffects").GetComponent<AudioSource>().isPlaying);
        MusicController controller = music.GetComponent<MusicController>();
        // Ducking brings the volume from 0.6 to 0.3, and NormalVolume brings it back to 0.6 within
        // 8 seconds.
        controller.ReduceVolume();
        PlayerLoop.Run(4f);
        Assert.Equal(0.3f, music.volume, 1);
        controller.NormalVolume();
        PlayerLoop.Run(8f);
        Assert.Equal(0.6f, music.volume, 1);

        // A quick skip of an intro conversation: the music ducks and is restored at once (the two fades fought).
        controller.ReduceVolume();
        PlayerLoop.Run(0.2f);
        controller.NormalVolume();
        PlayerLoop.Run(8f);
        Assert.Equal(0.6f, music.volume, 1);
    }

    /// <summary>
    /// Conductor graves count as dug, as in the total and the inventory; a stored record still learns of the lost key.
    /// </summary>
    [Fact]
    public void TheLevelRecordCountsEveryDugGraveAndTheLostKeyOverAStoredRecord()
    {
        // A stored Easy record for this level exists before Load, so the level updates that record
        // instead of creating a new one.
        GameController.LevelProgresses.Add(new LevelProgress { SceneName = Level1, CompletedEasy = true, TimeBestEasy = 90 });
        Load(Level1);
        // The grave type is changed after Load and before the next frame; the intro is then
        // skipped by hand because StartLevel would load the scene again.
        Grave("Grave 3").Set("_type", GraveType.Conductor);
        PlayerLoop.Frame();
        Input.Press("Action");
        PlayerLoop.Run(2.5f);
        WalkTo("Grave 3");
        HoldAction(6f);
        Input.Hold("Inventory");
        PlayerLoop.Frame();
        Assert.Contains("Graves dug: 1/", Screen());
        LevelProgress progress = Level.GetLevelProgress();
        // Digging the Conductor grave counts as one grave dug in the record, just as in the
        // inventory.
        Assert.Equal((1, true), (progress.GravesDug, progress.HasSecretTreasure));
    }

    /// <summary>
    /// A level set to leave its gates open neither closes them at the end of the walk-in nor on a skip.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GatesLeftOpenStayOpenOnceTheLevelStarts(bool skip)
    {
        Load(Level1);
        Level.Set("_leaveGateOpen", true);
        PlayerLoop.Frame();
        if (skip)
        {
            Input.Press("Action");
        }
        // Three seconds are enough after a skip; without one, 23 seconds cover the flyover, the
        // talk and the walk-in.
        PlayerLoop.Run(skip ? 3f : 23f);
        MainGates gates = GameObject.FindGameObjectWithTag("Gates").GetComponent<MainGates>();
        Assert.True(LevelController.Started);
        Assert.True(gates.IsOpen && !gates.animation.isPlaying);
        // The open gates have their collider disabled, so they do not block Diggy.
        Assert.False(gates.collider.enabled);
    }

    /// <summary>
    /// A level whose intro comes with the flyover, with no talk, gates left open and Diggy spawned at the respawn point,
    /// starts at once and stays unpaused.
    /// </summary>
    [Fact]
    public void ALevelSpawningInsideItsOpenGatesStartsAtOnceAndRuns()
    {
        Load("02. Level 2");
        // The three fields are set after Load and before the level's intro has run.
        Level.Set("_delayIntroTillAfterFlyover", false).Set("_leaveGateOpen", true).Set("_spawnPoint", GameObject.Find("Respawn").transform);
        PlayerLoop.Run(2.5f);
        Assert.Equal((true, false), (LevelController.Started, LevelController.IsPaused));
        // The clock has run 1 to 3 seconds, which shows the level started right after load.
        Assert.InRange(Level.TimeInSeconds, 1, 3);
    }

    /// <summary>
    /// The ground's speed is the inverse of the number of digs (not an int division) and its colour follows the
    /// grave's own depth.
    /// </summary>
    [Fact]
    public void TheGroundSinksAndDarkensByTheGravesOwnDepth()
    {
        Load(Level1);
        // The depth is set before the next frame runs, and the intro is then skipped by hand so
        // the changed grave is kept.
        GraveProperties grave = Grave("Grave 1").Set("_depth", 60);
        PlayerLoop.Frame();
        Input.Press("Action");
        PlayerLoop.Run(2.5f);
        WalkTo("Grave 1");
        Input.Hold("Action");
        // Waits, for at most 150 frames, until the grave first shows progress, so the checks below
        // read the ground at the start of digging.
        for (int i = 0; i < 150 && grave.PercentDug == 0; i++)
        {
            PlayerLoop.Frame();
        }
        Transform ground = grave.transform.Find("Ground");
        // Both values are compared to three decimals.
        Assert.Equal(0.417f, ground.animation["Ground digging"].speed, 3);
        Assert.Equal(0.333f, ground.renderer.material.color.r, 3);
    }
}
