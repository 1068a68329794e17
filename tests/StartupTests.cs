using UnityEngine;
using Xunit;

/// <summary>
/// J1 Launch: the saved size is kept between 800x600 and the desktop, then "Logo" loads.
/// </summary>
public class StartupTests : EngineTest
{
    private void Launch(int desktopWidth, int desktopHeight)
    {
        UnityEngine.Screen.Desktop = new Resolution { width = desktopWidth, height = desktopHeight, refreshRate = 60 };
        PlayerLoop.Build(() => Scenes.Build("Startup"));
        PlayerLoop.Frame();
    }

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

    [Fact]
    public void SmallDesktopShowsTheErrorAndQuitsFiveSecondsLater()
    {
        Launch(640, 480);
        Assert.Contains("resolution is too low", Screen());
        PlayerLoop.Run(4.8f);
        Assert.False(Application.HasQuit);
        PlayerLoop.Run(0.3f);
        Assert.True(Application.HasQuit);
        Assert.NotEqual("Logo", Application.loadedLevelName);
    }
}
