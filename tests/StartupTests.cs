/*
 * Tests the launch path: stored video prefs and a desktop size go in, the Startup scene is built,
 * and the resulting screen mode and loaded scene are checked. The second test starts through
 * Program.Main with its command-line arguments and captures console output to read the host's
 * first screen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Launch: the saved size is kept between 800x600 and the desktop, then "Logo" loads.
/// </summary>
public class StartupTests : EngineTest
{
    private void Launch(int desktopWidth, int desktopHeight)
    {
        // The desktop must be set before the scene is built so that Startup clamps against it.
        UnityEngine.Screen.Desktop = new Resolution { width = desktopWidth, height = desktopHeight, refreshRate = 60 };
        PlayerLoop.Build(() => Scenes.Build("Startup"));
        PlayerLoop.Frame();
    }

    /// <summary>
    /// On a 1280x1024 desktop, 1920x1080 is cut to the desktop size, 1024x500 is raised to 800x600
    /// as a whole, and 1024x768 is kept.
    /// </summary>
    [Theory]
    [InlineData(1920, 1080, 1280, 1024)]
    [InlineData(1024, 500, 800, 600)]
    [InlineData(1024, 768, 1024, 768)]
    public void SavedSizeIsKeptBetweenMinimumAndDesktop(int savedWidth, int savedHeight, int width, int height)
    {
        PlayerPrefs.SetInt("VideoWidth", savedWidth);
        PlayerPrefs.SetInt("VideoHeight", savedHeight);
        PlayerPrefs.SetInt("VideoFullscreen", 0);
        Launch(1280, 1024);
        Assert.Equal((width, height, false), (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen));
        Assert.Equal("Logo", Application.loadedLevelName);
    }

    /// <summary>
    /// Started from the host, whose first screen names the scene.
    /// </summary>
    [Fact]
    public void SmallDesktopShowsTheErrorAndQuitsFiveSecondsLater()
    {
        // The real console writer is kept so it can be restored after Main returns, and an empty
        // reader stands in as stdin.
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader(""));
        Program.Main(new[] { "--desktop", "640x480", "--data", DataPath });
        Console.SetOut(stdout);
        // The first screen is tagged with the scene name and a time of 0.0.
        Assert.StartsWith("[Startup t=0.0] ", output.ToString());
        Assert.Contains("resolution is too low", output.ToString());
        // The quit must come between 4.8 and 5.1 seconds after start, and Logo must never load.
        PlayerLoop.Run(4.8f);
        Assert.False(Application.HasQuit);
        PlayerLoop.Run(0.3f);
        Assert.True(Application.HasQuit);
        Assert.NotEqual("Logo", Application.loadedLevelName);
    }
}
