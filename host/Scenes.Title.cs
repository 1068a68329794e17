// The host's scenes: "Logo", "Intro" and "Credits".
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The splash: a camera with the logo and the fade it drives.
    /// </summary>
    private static void Logo()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        CameraFade fade = camera.AddComponent<CameraFade>();
        camera.AddComponent<Logo>()
            .Set("_logo", new Texture2D(1, 1) { name = "Logo" })
            .Set("_fader", fade);
    }

    /// <summary>
    /// The title: five cameras cut in turn (the first carries the director's fade, the fourth sees Diggy run
    /// off, the last holds the menu with its difficulty selector and fade), Diggy with his waypoints, the two
    /// mummies of the end shot, the "Music" source, the handbook (its camera and book) and what the book looks
    /// up while it pauses: the "Level" and "EnemyController" objects.
    /// </summary>
    private static void Intro()
    {
        Camera[] cameras = new Camera[5];
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i] = new GameObject("Intro Camera " + i).AddComponent<Camera>();
            cameras[i].enabled = false;
        }
        CameraFade introFade = cameras[0].gameObject.AddComponent<CameraFade>();

        GameObject music = new GameObject("Music") { tag = "Music" };
        AudioSource musicSource = music.AddComponent<AudioSource>();
        musicSource.clip = new AudioClip("Running Music", 30f);

        GameObject diggy = new GameObject("Diggy");
        Transform[] waypoints = { new GameObject("Waypoint 1", typeof(Waypoint)).transform, new GameObject("Waypoint 2", typeof(Waypoint)).transform };
        waypoints[0].position = new Vector3(5f, 0f, 0f);
        waypoints[1].position = new Vector3(10f, 0f, 0f);
        AudioSource breathing = diggy.AddComponent<AudioSource>();
        breathing.clip = new AudioClip("Breathing", 5f);
        AudioSource running = diggy.AddComponent<AudioSource>();
        running.clip = new AudioClip("Running", 5f);
        diggy.AddComponent<Animation>().AddClip(new AnimationClip("Running_with_Lamp", 1f), "Running_with_Lamp");
        diggy.AddComponent<AIFollow>().target = waypoints[0];
        diggy.AddComponent<DiggyIntroAI>()
            .Set("_waypoints", waypoints)
            .Set("_breathingAudio", breathing)
            .Set("_runningAudio", running)
            .Set("_music", musicSource);
        diggy.SetActive(false);

        GameObject[] mummies = new GameObject[2];
        for (int i = 0; i < mummies.Length; i++)
        {
            mummies[i] = new GameObject("Mummy " + (i + 1));
            Animation animation = mummies[i].AddComponent<Animation>();
            animation.clip = new AnimationClip("Idle", 2f);
            animation.AddClip(animation.clip, "Idle");
            mummies[i].AddComponent<AIFollow>();
            mummies[i].SetActive(false);
        }

        GameObject bookCamera = new GameObject("Book Camera", typeof(Camera), typeof(AudioSource));
        bookCamera.camera.enabled = false;
        Show3DBook handbook = Book(new GameObject("Handbook") { isPrefab = true }, "Page").Set("_onlyShowOnce", false);

        GameObject menuCamera = cameras[cameras.Length - 1].gameObject;
        menuCamera.tag = "MainCamera";
        CameraFade menuFade = menuCamera.AddComponent<CameraFade>();
        menuCamera.AddComponent<Bob>();
        menuCamera.AddComponent<Menu>()
            .Set("_selectedIcon", new Texture2D(1, 1) { name = ">" })
            .Set("_leftArrowIcon", new Texture2D(1, 1) { name = "-" })
            .Set("_rightArrowIcon", new Texture2D(1, 1) { name = "+" })
            .Set("_cameraFade", menuFade)
            .Set("_bookControllerPrefab", handbook.transform)
            .Set("_bookParent", bookCamera.transform)
            .Set("_audioSource", menuCamera.AddComponent<AudioSource>());
        menuCamera.AddComponent<DifficultySelector>()
            .Set("_selectedIcon", new Texture2D(1, 1) { name = ">" })
            .Set("_fader", menuFade);
        menuCamera.AddComponent<DisplayFPS>();

        new GameObject("Enemy Controller") { tag = "EnemyController" }.AddComponent<EnemyController>();
        GameObject level = new GameObject("Level") { tag = "Level" };
        level.AddComponent<IntroDirector>()
            .Set("_cameras", cameras)
            .Set("_timings", new float[] { 2f, 2f, 2f, 2f, 3f })
            .Set("_enemies", mummies)
            .Set("_soundEffects", new AudioClip[cameras.Length])
            .Set("_finishSound", new AudioClip("Boom", 2f))
            .Set("_music", new AudioClip("Title Music", 120f))
            .Set("_effectsAudioSource", level.AddComponent<AudioSource>())
            .Set("_musicAudioSource", musicSource)
            .Set("_diggy", diggy);
    }

    /// <summary>
    /// The credits: a main camera with the fade and the credits text, blank side pictures and background, and
    /// the music playing.
    /// </summary>
    private static void Credits()
    {
        GameObject music = new GameObject("Music") { tag = "Music" };
        AudioSource musicSource = music.AddComponent<AudioSource>();
        musicSource.clip = new AudioClip("Credits Music", 120f);
        musicSource.Play();

        Texture[] pictures = new Texture[7];
        for (int i = 0; i < pictures.Length; i++)
        {
            pictures[i] = new Texture2D(1, 1);
        }
        GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.AddComponent<CameraFade>();
        camera.AddComponent<Credits>()
            .Set("_credits", (TextAsset)Resources.Load("Credits", typeof(TextAsset)))
            .Set("_speed", 50f)
            .Set("_images", pictures)
            .Set("_background", new Texture2D(1, 1))
            .Set("_music", musicSource);
    }
}
