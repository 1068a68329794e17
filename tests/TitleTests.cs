/*
 * Tests of the title flow on the Logo, Intro and Credits scenes. Menus are driven by
 * space-separated key names passed to Keys, and each test checks screen text, camera and render
 * state, PlayerPrefs and save files. OpenMenu marks the intro as seen so the menu is ready after
 * one frame. The last tests attach CrossFade and CameraFade directly to new GameObjects, without
 * loading a scene.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The splash, the title cutscene and its menu (new game, load game, options, handbook, credits,
/// quit, difficulty), screen fades and the frame-rate strip, on the host's "Logo", "Intro" and "Credits" scenes.
/// </summary>
public class TitleTests : EngineTest
{
    /// <summary>
    /// The "Intro" scene once the intro has been seen: the end shot with the title menu.
    /// </summary>
    private void OpenMenu()
    {
        // With IntroPlayed true the cutscene is not played, so one frame shows the end shot and
        // the menu.
        GameController.IntroPlayed = true;
        Load("Intro");
        PlayerLoop.Frame();
    }

    private static void SaveGame(int slot, int levels)
    {
        // Writes a slot directly through UserProgress; the slot line counts these records as
        // completed levels even though none is flagged as completed.
        UserProgress progress = new UserProgress();
        for (int i = 0; i < levels; i++)
        {
            progress.Levels.Add(new LevelProgress { SceneName = "Level " + i });
        }
        progress.Save(slot);
    }

    [Theory]
    [InlineData(null, 5.5f)]
    [InlineData("Back", 0.5f)]
    public void SplashTurnsWhiteThenLoadsIntro(string skip, float stillLogo)
    {
        // Unskipped, Logo is still loaded at 6.5 seconds and Intro by 7.5; Back pressed at 1
        // second brings Intro by 2.5 seconds.
        Load("Logo");
        PlayerLoop.Run(1f);
        if (skip != null)
        {
            Keys(skip);
        }
        PlayerLoop.Run(stillLogo);
        Assert.Equal("Logo", Application.loadedLevelName);
        PlayerLoop.Run(1f);
        Assert.Equal("Intro", Application.loadedLevelName);
    }

    [Theory]
    [InlineData(false, 10.5f)]
    [InlineData(true, 0.5f)]
    public void IntroEndsOnTheLastCameraWithTheMenu(bool skip, float beforeMenu)
    {
        // The cutscene plays here; Action pressed at 1 second skips it, and in both cases the menu
        // appears within the next second.
        GameController.IntroPlayed = false;
        Load("Intro");
        if (skip)
        {
            PlayerLoop.Run(1f);
            Keys("Action");
        }
        PlayerLoop.Run(beforeMenu);
        Assert.DoesNotContain("Start New Game", Screen());
        PlayerLoop.Run(1f);
        Assert.Contains("[>] | Start New Game", Screen());
        GameObject diggy = GameObject.Find("Diggy");
        // Diggy must have walked past x = 1 and stopped, with the last intro camera on and
        // IntroPlayed set.
        Assert.True(diggy.transform.position.x > 1f);
        Assert.Equal((true, false, true), (GameObject.Find("Intro Camera 4").camera.enabled, diggy.GetComponent<AIFollow>().canMove, GameController.IntroPlayed));
    }

    [Fact]
    public void NewGameOnAUsedSlotReplacesItsSaveThenLoadsPub()
    {
        SaveGame(0, 1);
        OpenMenu();
        Keys("Down Accept");
        // The used slot is preselected, and the slot line reports its one record.
        Assert.Contains("[>] | SLOT 1: Completed Levels 1 | SLOT 2: EMPTY | SLOT 3: EMPTY", Screen());
        Keys("Accept");
        Assert.Contains("Replace the existing save game?", Screen());
        Keys("Accept");
        Assert.Contains("Select difficulty:", Screen());
        // Confirming the replacement empties the save and sets LastLoaded to 0 before a difficulty
        // is chosen.
        Assert.Empty(UserProgress.Load(0).Levels);
        Assert.Equal(0, PlayerPrefs.GetInt("LastLoaded", -1));
        Keys("Accept");
        PlayerLoop.Run(1.5f);
        Assert.Equal("Pub", Application.loadedLevelName);
    }

    /// <summary>
    /// The slot last played, since become empty, is not preselected: the used slot is.
    /// </summary>
    [Fact]
    public void LoadGameResumesTheSlotAndLoadsTheLevelSelector()
    {
        // LastLoaded points at slot 0, which has no save, so the cursor starts on slot 2 (index 1)
        // instead.
        SaveGame(1, 2);
        PlayerPrefs.SetInt("LastLoaded", 0);
        OpenMenu();
        Keys("Accept");
        Assert.Contains("SLOT 1: EMPTY | [>] | SLOT 2: Completed Levels 2", Screen());
        Keys("Accept");
        PlayerLoop.Run(1.5f);
        // Resuming sets the slot to 1, reads its two records and updates LastLoaded to 1.
        Assert.Equal(("LevelSelector", 1, 2, 1), (Application.loadedLevelName, GameController.Slot, GameController.LevelProgresses.Count, PlayerPrefs.GetInt("LastLoaded", -1)));
    }

    /// <summary>
    /// The quality level is also kept for the next launch, as the engine keeps it.
    /// </summary>
    [Fact]
    public void OptionsAreStoredAndApplied()
    {
        OpenMenu();
        // One key run changes the video settings to 1280x720, windowed, quality 4, and the volumes
        // to 4, 5 and 9.
        Keys("Down Accept Accept Left Down Left Down Right Back Down Accept Right Down Left Down Left Back");
        Assert.Equal((1280, 720, 0, 4), (PlayerPrefs.GetInt("VideoWidth"), PlayerPrefs.GetInt("VideoHeight"), PlayerPrefs.GetInt("VideoFullscreen"), PlayerPrefs.GetInt("VideoQuality")));
        Assert.Equal((1280, 720, false, 4), (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen, QualitySettings.GetQualityLevel()));
        Assert.Equal((4, 5, 9), (PlayerPrefs.GetInt("MusicVolume"), PlayerPrefs.GetInt("EffectsVolume"), PlayerPrefs.GetInt("SpeechVolume")));
        // Music volume pref 4 plays at 0.4, one tenth per step.
        Assert.Equal(0.4f, GameObject.Find("Music").audio.volume, 3);
        // After a reset the quality level is still read back and shows as "beautiful".
        PlayerLoop.Reset();
        OpenMenu();
        Keys("Down Accept Accept");
        Assert.Contains("Quality | [-] | beautiful", Screen());
    }

    [Fact]
    public void HandbookOpensTurnsPagesAndClosesBackToTheMenu()
    {
        OpenMenu();
        Keys("Down Down Accept");
        // After 2.5 seconds the menu is hidden, the book camera is on and fog is off.
        PlayerLoop.Run(2.5f);
        Assert.DoesNotContain("Handbook", Screen());
        Assert.Equal((true, false), (GameObject.Find("Book Camera").camera.enabled, RenderSettings.fog));
        Keys("Accept");
        PlayerLoop.Run(1.2f);
        // Each page is checked by the name of the decal texture on Pages: Accept turns to page 2
        // and Left returns to page 1.
        Assert.Equal("Page 2", GameObject.Find("Book Camera/Book(Clone)/Pages").renderer.material.GetTexture("_DecalTex").name);
        Keys("Left");
        PlayerLoop.Run(1.2f);
        Assert.Equal("Page 1", GameObject.Find("Book Camera/Book(Clone)/Pages").renderer.material.GetTexture("_DecalTex").name);
        Keys("Back");
        // Back takes 3 seconds to restore the menu, the last intro camera and fog.
        PlayerLoop.Run(3f);
        Assert.Contains("[>] | Handbook", Screen());
        Assert.Equal((false, true, true), (GameObject.Find("Book Camera").camera.enabled, GameObject.Find("Intro Camera 4").camera.enabled, RenderSettings.fog));
    }

    [Theory]
    [InlineData(null, 40f)]
    [InlineData("Back", 2.5f)]
    public void CreditsScrollThenReturnToIntro(string key, float back)
    {
        OpenMenu();
        Keys("Down Down Down Accept");
        PlayerLoop.Run(2.5f);
        Assert.Equal("Credits", Application.loadedLevelName);
        Assert.Contains("THE GRAVE DIGGER | Game | The game's own scripts | Scripts | src", Screen());
        Assert.Contains("Thank you for playing", Screen());
        // No angle bracket may reach the screen from the credits text.
        Assert.DoesNotContain("<", Screen());
        if (key != null)
        {
            Keys(key);
        }
        // Left alone, the credits return to Intro within 40 more seconds; Back returns within 2.5.
        PlayerLoop.Run(back);
        Assert.Equal("Intro", Application.loadedLevelName);
    }

    [Fact]
    public void ExitAsksThenQuits()
    {
        OpenMenu();
        Keys("Down Down Down Down Accept");
        Assert.Contains("Are you sure you want to exit? | [>] | Yes | Cancel", Screen());
        Keys("Accept");
        PlayerLoop.Run(1.5f);
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void DifficultyGoesBackToTheMenuOrSavesTheChoiceAndLoadsTheScene()
    {
        OpenMenu();
        Keys("Accept Accept");
        // Normal is preselected, and its description follows the list.
        Assert.Contains("Easy | [>] | Normal | Hard | 3 lives and graves are a standard depth.", Screen());
        Keys("Back");
        Assert.Contains("[>] | SLOT 1: EMPTY", Screen());
        Keys("Accept Down");
        Assert.Contains("[>] | Hard | 1 life, graves are deeper", Screen());
        Keys("Accept");
        // Choosing Hard sets 1 life and saves difficulty index 2 before Pub loads.
        Assert.Equal(("Hard", 1, 2), (GameController.Difficulty.Name, GameController.Difficulty.Lives, UserProgress.Load(0).LastDifficultySelected));
        PlayerLoop.Run(1.5f);
        Assert.Equal("Pub", Application.loadedLevelName);
    }

    [Fact]
    public void CrossFadeWipesBetweenTwoCamerasAndBack()
    {
        new GameObject("Wipe").AddComponent<ScreenWipe>();
        // The main camera is tagged MainCamera and the other starts disabled. DoFade must swap
        // which one is enabled and clear InProgress within 2.5 seconds, and DoFadeOut must swap
        // them back.
        Camera main = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.camera;
        GameObject other = new GameObject("Other Camera", typeof(Camera));
        other.camera.enabled = false;
        CrossFade fade = other.AddComponent<CrossFade>();
        fade.StartCoroutine(fade.DoFade());
        PlayerLoop.Run(2.5f);
        Assert.Equal((false, true, false), (main.enabled, other.camera.enabled, fade.InProgress));
        fade.StartCoroutine(fade.DoFadeOut());
        PlayerLoop.Run(2.5f);
        Assert.Equal((true, false), (main.enabled, other.camera.enabled));
    }

    [Fact]
    public void F1TogglesTheVersionAndFrameRate()
    {
        OpenMenu();
        Keys("F1");
        PlayerLoop.Run(1f);
        // One second after F1 the strip shows the version and 30 FPS; a second F1 hides it without
        // running a frame.
        Assert.Contains("Version: 1.0.7 | FPS: 30", Screen());
        Keys("F1");
        Assert.DoesNotContain("Version", Screen());
    }

    /// <summary>
    /// A fade ends at its colour also when only the colour changes (a skip on the first frame of Logo or Intro) or
    /// when given no time, and takes its time although OnGUI also runs for the layout event of each frame.
    /// </summary>
    [Fact]
    public void FadeEndsAtItsColourInItsTime()
    {
        CameraFade fade = new GameObject("Fade").AddComponent<CameraFade>();
        // Black to red over 1.25 seconds must be finished by 1.5 seconds; a fade given zero time
        // must land on clear within a single frame.
        fade.SetScreenOverlayColor(Color.black);
        fade.StartFade(Color.red, 1.25f);
        PlayerLoop.Run(1.5f);
        Assert.Equal((Color.red, false), (fade.GetScreenOverlayColor(), fade.IsFading));
        fade.StartFade(Color.clear, 0f);
        PlayerLoop.Frame();
        Assert.Equal((Color.clear, false), (fade.GetScreenOverlayColor(), fade.IsFading));

        fade.StartFade(Color.black, 1f);
        // Each frame also gets an extra OnGUI call for a Layout event. After 15 frames of a
        // one-second fade the alpha must be 0.5, so those extra calls must not advance the fade.
        for (int frame = 0; frame < 15; frame++)
        {
            Event.current = new Event { type = EventType.Layout };
            fade.gameObject.SendMessage("OnGUI");
            Event.current = null;
            PlayerLoop.Frame();
        }
        Assert.Equal(0.5f, fade.GetScreenOverlayColor().a, 2);
    }

    /// <summary>
    /// A damaged or empty save file is logged and its slot shows empty; the title menu still works.
    /// </summary>
    [Fact]
    public void DamagedSaveFileLeavesTheSlotEmpty()
    {
        Debug.Lines.Clear();
        // An empty file in slot 0's save path stands for a damaged save.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "TheGraveDigger.save0"), "");
        OpenMenu();
        Keys("Accept");
        Assert.Contains("[>] | SLOT 1: EMPTY", Screen());
        // The failed load must be logged while the slot still lists as empty.
        Assert.Contains(Debug.Lines, l => l.Contains("when trying to load in progress"));
    }
}
