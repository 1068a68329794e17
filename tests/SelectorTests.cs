/*
 * Tests of the level selector, driven through the EngineTest harness. Each test builds slot 0's
 * progress with Save, loads a scene, steps the player loop by single frames or by seconds, and
 * feeds input. It then checks the on-screen text, the loaded scene name, or what UserProgress
 * reads back from the save file. Save resumes the slot before any scene is loaded, so the selector
 * starts from that saved and reloaded progress.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The level selector and saved progress: the levels file, the slot's save file, the grid, its locks and picks.
/// </summary>
public class SelectorTests : EngineTest
{
    /// <summary>
    /// A fresh game in slot 0 holding the records given and the count of levels already announced, saved and
    /// resumed through the game's own classes.
    /// </summary>
    private static void Save(int announced, params LevelProgress[] levels)
    {
        // Starts the slot fresh; each record then goes through SaveLevel, which replaces an
        // earlier record with the same scene name, as the first test shows.
        GameController.CreateNewGame(0);
        foreach (LevelProgress level in levels)
        {
            GameController.SaveLevel(level);
        }
        // Set before Save so the count is written to the file; the grid test shows the selector
        // raising it from 0 to 2 once it announces level 3.
        GameController.LastNumberOfCompletedLevels = announced;
        GameController.Save();
        // Reloading from the file means the tests see what survives a save and load round trip,
        // not only the in-memory state.
        GameController.ResumeGame(0);
    }

    private static LevelProgress Completed(string scene)
    {
        // A best easy time of 61 seconds shows on the grid as 1:01, and 1 of 4 treasures shows as
        // 1/4.
        return new LevelProgress { SceneName = scene, CompletedEasy = true, TimeBestEasy = 61, TreasureTotal = 4, TreasureCollected = 1 };
    }

    [Fact]
    public void SavedLevelIsReadBackAndReplacedBySceneName()
    {
        // Both records share a scene name, so the second replaces the first and the single record
        // left has TimesDied 2.
        Save(0, Completed("01. Digging 101"), new LevelProgress { SceneName = "01. Digging 101", TimesDied = 2 });

        // The save file is named "TheGraveDigger.save" followed by the slot number; slot 1 was
        // never written, so loading it gives null.
        Assert.True(File.Exists(Path.Combine(DataPath, "TheGraveDigger.save0")));
        Assert.Null(UserProgress.Load(1));
        Assert.Equal(2, Assert.Single(GameController.LevelProgresses).TimesDied);
    }

    [Fact]
    public void GridShowsProgressOfTheLevelsCompletedInARowAndAnnouncesTheNextOne()
    {
        LevelProgress first = Completed("01. Digging 101");
        first.CompletedHard = true;
        // 125 seconds is shown as 2:05 next to the hard crown.
        first.TimeBestHard = 125;
        first.SecretTreasureCollected = true;
        // Levels 1, 2 and 4 are completed but 3 is not, so the grid opens and announces level 3
        // while level 4 still shows locked despite its record.
        Save(0, first, Completed("02. Level 2"), Completed("04. Level 4"));

        Load("LevelSelector");
        // A single frame is enough for the grid to be built and the announcement shown.
        PlayerLoop.Frame();

        Assert.Contains("Select Cemetery | 1. Digging 101 | [Hard crown] | [01. Digging 101] | 2:05 | 1/4 | [secret found] | "
            + "2. Level 2 | [Easy crown] | [02. Level 2] | 1:01 | 1/4 | [secret missed] | 3. Level 3 | [03. Level 3] | 4. locked |", Screen());
        Assert.Contains("New cemetery unlocked | 3. Level 3", Screen());
        Assert.Equal(2, UserProgress.Load(0).LastNumberOfCompletedLevels);
    }

    /// <summary>
    /// A levels list shorter than the full one, all of it completed: nothing is announced and the pick still works.
    /// </summary>
    [Fact]
    public void ShortListAllCompletedKeepsTheCursorOnTheList()
    {
        Save(1, Completed("01. Digging 101"), Completed("02. Level 2"));
        Load("LevelSelector");
        // The two-level list is swapped in after the scene loads but before any frame runs, so the
        // selector uses it instead of the full levels file.
        GameObject.Find("LevelSelector").GetComponent<LevelSelector>().Set("_levelsXMLFile", new TextAsset(
            "<LevelCollection><Levels><Level><SceneName>01. Digging 101</SceneName><Name>Digging 101</Name></Level>"
            + "<Level><SceneName>02. Level 2</SceneName><Name>Level 2</Name><UnlockedAfter>1</UnlockedAfter></Level></Levels></LevelCollection>"));
        // The log is cleared here so the empty-log check covers only this run.
        Debug.Lines.Clear();
        PlayerLoop.Run(2f);
        Keys("Accept");

        Assert.Empty(Debug.Lines);
        Assert.Contains("Select difficulty:", Screen());
    }

    [Fact]
    public void LockedPickShowsHowManyMoreToComplete()
    {
        Save(0);
        Load("LevelSelector");
        PlayerLoop.Run(2f);

        // Holding Vertical at -1 for one frame moves the cursor one step, onto a level that still
        // needs four more completions; the axis is zeroed before Accept so the cursor stays there.
        Input.SetAxis("Vertical", -1f);
        PlayerLoop.Frame();
        Input.SetAxis("Vertical", 0f);
        Input.Press("Accept");
        PlayerLoop.Run(1f);

        Assert.Contains("This cemetery is locked | Complete 4 more cemeteries to unlock it", Screen());
    }

    [Theory]
    [InlineData(0, "01. Digging 101")]
    [InlineData(17, "Lab")]
    public void PickChoosesDifficultyThenLoadsTheSceneOrItsCutscene(int completed, string scene)
    {
        // The records are built from the real Levels resource so their scene names match the
        // selector's list.
        LevelCollection all = LevelCollection.Load(((TextAsset)Resources.Load("Levels", typeof(TextAsset))).text);
        // The first `completed` levels are marked done: with 0 none are, and with 17 the pick at
        // index 17 is expected to load "Lab".
        Save(completed, all.Levels.GetRange(0, completed).ConvertAll(l => Completed(l.SceneName)).ToArray());
        GameController.LastLevelSelected = completed;
        Load("LevelSelector");
        PlayerLoop.Run(2f);

        Input.Press("Accept");
        PlayerLoop.Run(1f);
        Assert.Contains("Select difficulty:", Screen());
        // One frame of Vertical +1 moves the difficulty cursor to index 0, the saved difficulty
        // the last assert expects.
        Input.SetAxis("Vertical", 1f);
        PlayerLoop.Frame();
        Input.SetAxis("Vertical", 0f);
        Input.Press("Accept");
        PlayerLoop.Run(2f);

        Assert.Equal(scene, Application.loadedLevelName);
        Assert.Equal((0, completed), (UserProgress.Load(0).LastDifficultySelected, UserProgress.Load(0).LastLevelSelected));
    }

    [Theory]
    [InlineData(0, 200, 200, 125)]
    [InlineData(2, 150, 0, 125)]
    [InlineData(2, 100, 0, 100)]
    public void LevelEndKeepsTheBestTimeOfEachDifficulty(int difficulty, long time, long bestEasy, long bestHard)
    {
        // Only hard was completed before, with a best of 125 seconds; easy has no best time yet.
        Save(1, new LevelProgress { SceneName = "01. Digging 101", CompletedHard = true, TimeBestHard = 125 });
        GameController.Difficulty = DifficultyLevelController.GetDifficultyLevel(difficulty);
        Load("01. Digging 101");
        PlayerLoop.Frame();
        // The private static timer is written through reflection so GetLevelProgress sees a chosen
        // run time without playing the level.
        typeof(LevelController).GetField("_timeInSeconds", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, time);

        LevelProgress progress = Object.FindObjectOfType<LevelController>().GetLevelProgress();

        // Difficulty 0 with no earlier easy time stores 200 as the easy best; on difficulty 2, 150
        // is slower and keeps 125, while 100 replaces it. TimeLast is the given time in each row.
        Assert.Equal((true, bestEasy, bestHard, time), (progress.CompletedHard, progress.TimeBestEasy, progress.TimeBestHard, progress.TimeLast));
    }

    [Fact]
    public void BackFadesTheMusicAndLoadsIntro()
    {
        Save(0);
        Load("LevelSelector");
        AudioSource music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        PlayerLoop.Run(2f);

        Input.Press("Back");
        // After Back, 1.9 seconds is still inside the fade, so the selector stays loaded; 0.5
        // seconds more must reach Intro.
        PlayerLoop.Run(1.9f);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
        PlayerLoop.Run(0.5f);

        // Mathf.Max clamps a volume that fades past zero, so the check only needs the music
        // silenced.
        Assert.Equal(("Intro", 0f), (Application.loadedLevelName, Mathf.Max(0f, music.volume)));
    }
}
