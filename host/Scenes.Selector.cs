// The host's scenes: "LevelSelector".
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The level selector: its difficulty selector and notification on the same object, the levels file, a main
    /// camera to fade and the music. Crowns, icons and sounds are named blanks, screenshots come from Resources.
    /// </summary>
    private static void LevelSelector()
    {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        CameraFade fade = camera.AddComponent<CameraFade>();

        GameObject music = new GameObject("Music") { tag = "Music" };
        AudioSource musicSource = music.AddComponent<AudioSource>();
        musicSource.clip = new AudioClip("Selector music", 120f);
        musicSource.loop = true;
        musicSource.Play();

        GameObject selector = new GameObject("LevelSelector");
        selector.AddComponent<AudioSource>();
        selector.AddComponent<DifficultySelector>()
            .Set("_fader", fade)
            .Set("_selectedIcon", new Texture2D(1, 1) { name = ">" });
        selector.AddComponent<SelectorNotification>();
        selector.AddComponent<LevelSelector>()
            .Set("_levelsXMLFile", (TextAsset)Resources.Load("Levels", typeof(TextAsset)))
            .Set("_music", musicSource)
            .Set("_movingSound", new AudioClip("Move", 0.2f))
            .Set("_notificationSound", new AudioClip("Notification", 0.5f))
            .Set("_lockedScreenshot", new Texture2D(1, 1) { name = "locked" })
            .Set("_easyIcon", new Texture2D(1, 1) { name = "Easy crown" })
            .Set("_mediumIcon", new Texture2D(1, 1) { name = "Normal crown" })
            .Set("_hardIcon", new Texture2D(1, 1) { name = "Hard crown" })
            .Set("_secretTreasureFoundIcon", new Texture2D(1, 1) { name = "secret found" })
            .Set("_secretTreasureMissedIcon", new Texture2D(1, 1) { name = "secret missed" });
    }
}
