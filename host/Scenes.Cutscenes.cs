// The host's scenes: "Pub", "Lab" and "LastCutscene", the first level's intro talk and the "Bonus" level's cutscene
// trigger.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The pub: Diggy and Tully talk (fourteen conversations that PubDirector chains by count), the book falls,
    /// Diggy reads, then "01. Digging 101" loads.
    /// </summary>
    private static void Pub()
    {
        // The main pub camera starts playing its 6-second "Pub Intro" clip at once.
        Camera camera = CutsceneCamera("Main Camera", "Pub Intro", 6);
        // Diggy gets four blank 3-second clips and Tully gets two.
        Transform diggy = CutsceneActor("Diggy", new Vector3(-1, 0, 5), "Pub2", "LookAtBook", "Pub3", "ReadingBook").transform;
        Transform tully = CutsceneActor("Tully", new Vector3(1, 0, 5), "Pub2", "Pub3").transform;
        // The voice source starts with no clip and carries the "Dialogue" tag.
        AudioSource voice = CutsceneSound("Voice", "Dialogue", null);
        AudioSource music = CutsceneSound("Music", "Music", new AudioClip("Pub Music", 120));
        music.loop = true;
        // The pub music loops and starts as the scene is built.
        music.Play();

        // All fourteen conversations share this one holder object.
        GameObject talk = new GameObject("Conversations");
        ConversationController[] conversations = new ConversationController[14];
        for (int i = 0; i < conversations.Length; i++)
        {
            // Each conversation has two lines in turn order, titled "Pub 1" to "Pub 14". When i is
            // even, Diggy speaks first: i = 0 gives (true, false), Diggy then Tully. When i is
            // odd, it is the reverse: i = 1 gives (false, true).
            conversations[i] = CutsceneConversation(talk, camera, voice, diggy, tully, "Tully", "Pub " + (i + 1), i % 2 == 0, i % 2 != 0);
        }

        GameObject book = CutsceneActor("Book", new Vector3(2, 2, 6), "Pub Book");
        // "Pub Book" is made the book's default clip.
        book.animation.clip = book.animation.GetClip("Pub Book");
        GameObject dust = new GameObject("Book Dust");
        GameObject openBook = new GameObject("Open Book");
        // The open book starts inactive.
        openBook.SetActive(false);

        GameObject director = new GameObject("Director");
        // The book and Diggy cameras come from CutsceneCamera with other names, so they start
        // disabled. `_audioSource` is the AudioSource that CutsceneCamera adds to the main camera.
        director.AddComponent<PubDirector>()
            .Set("_conversations", conversations)
            .Set("_tully", tully)
            .Set("_diggy", diggy)
            .Set("_hideShowObjects", new Transform[0])
            .Set("_mainCamera", camera)
            .Set("_bookCamera", CutsceneCamera("Book Camera", null, 0))
            .Set("_diggyCamera", CutsceneCamera("Diggy Camera", null, 0))
            .Set("_mugDownSound", new AudioClip("Mug Down", 1))
            .Set("_bookAnimation", book.animation)
            .Set("_bookSound", new AudioClip("Book", 1))
            .Set("_bookDust", dust.AddComponent<ParticleSystem>())
            .Set("_openBook", openBook.transform)
            .Set("_diggysMug", new GameObject("Diggy's Mug").transform)
            .Set("_diggyReadingSound", new AudioClip("Reading", 2))
            .Set("_audioSource", camera.GetComponent<AudioSource>())
            .Set("_voice", voice)
            .Set("_music", music);
    }

    /// <summary>
    /// The lab: Diggy walks in, Frank talks and pulls the switch, lightning shocks the monster, which breaks free;
    /// then "18. Pentergram" loads.
    /// </summary>
    private static void Lab()
    {
        // The main lab camera plays its 5-second "Lab Intro" clip from the start.
        Camera camera = CutsceneCamera("Main Camera", "Lab Intro", 5);
        AudioSource voice = CutsceneSound("Voice", "Dialogue", null);
        // A "Music" tagged source with no clip; its result is not kept.
        CutsceneSound("Music", "Music", null);

        // The path object holds the clips for walking in and escaping.
        GameObject diggyPath = CutsceneActor("Diggy Path", new Vector3(-2, 0, 6), "DiggyEnterLab", "DiggyLabEscape");
        GameObject diggy = CutsceneActor("Diggy", diggyPath.transform.position, "Walking_with_Lamp", "Lab", "Running_with_Lamp");
        // Diggy starts at the path's own position and is parented to it, so moving the path
        // carries Diggy along.
        diggy.transform.parent = diggyPath.transform;
        // The walk-in clip plays as soon as the scene is built.
        diggyPath.animation.Play("DiggyEnterLab");

        // Frank's clips are kept as variables because LabDirector is given these same objects.
        AnimationClip idle = new AnimationClip("Frank Idle", 2);
        AnimationClip switchingOn = new AnimationClip("Frank Switching On", 3);
        GameObject frank = CutsceneActor("Frank", new Vector3(2, 0, 6));
        frank.animation.AddClip(idle, idle.name);
        frank.animation.AddClip(switchingOn, switchingOn.name);

        GameObject monsterPath = CutsceneActor("Monster Path", new Vector3(0, 0, 8), "MonsterEscape");
        GameObject monster = CutsceneActor("Monster", monsterPath.transform.position, "Shocking", "BreakingFree", "chargecycle");
        // Like Diggy, the monster rides on its path object.
        monster.transform.parent = monsterPath.transform;

        // The two stocks are plain transforms; they become the lightning targets.
        Transform[] wrists = { new GameObject("Left Stock").transform, new GameObject("Right Stock").transform };
        Transform[] cuffs = { new GameObject("Left Cuff").transform, new GameObject("Right Cuff").transform };
        foreach (Transform cuff in cuffs)
        {
            // Each cuff gets a kinematic Rigidbody.
            cuff.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }

        GameObject ball = CutsceneActor("Lightning Ball", new Vector3(0, 3, 8));
        ball.animation.AddClip(new AnimationClip("LightningBall", 1.5f), "LightningBall");
        // The lightning ball also gets a kinematic Rigidbody, on top of its 1.5-second clip.
        ball.AddComponent<Rigidbody>().isKinematic = true;

        GameObject ragdoll = new GameObject("Frank Ragdoll");
        GameObject armature = new GameObject("Armature");
        GameObject spine = new GameObject("Spine1");
        armature.transform.parent = ragdoll.transform;
        // The ragdoll's hierarchy runs Armature, then Spine1, and only Spine1 has a Rigidbody.
        spine.transform.parent = armature.transform;
        spine.AddComponent<Rigidbody>();
        // Flagged as a prefab only after its children are attached.
        ragdoll.isPrefab = true;

        GameObject sparks = new GameObject("Sparks");
        sparks.isPrefab = true;

        GameObject lightning = new GameObject("Lightning");
        lightning.transform.position = new Vector3(0, 4, 8);
        lightning.AddComponent<ParticleEmitter>();
        lightning.AddComponent<AudioSource>().clip = new AudioClip("Lightning", 1);
        // The bolt does not start by itself. It first targets Frank and has no end lights.
        LightningBolt bolt = lightning.AddComponent<LightningBolt>().Set("_autoStart", false);
        bolt.targets = new[] { frank.transform };
        bolt.endLights = new Light[0];

        GameObject lever = CutsceneActor("Switch", new Vector3(3, 1, 6), "Turn_On", "Turn_Off");
        // The switch has on and off clips but no target objects.
        Switch leverSwitch = lever.AddComponent<Switch>().Set("_targetObjects", new Transform[0]);

        GameObject talk = new GameObject("Conversations");
        GameObject director = new GameObject("Director");
        // The main talk "Lab" takes turns Frank, Diggy, Frank, Diggy. "Lab lightning" is a single
        // Frank line.
        director.AddComponent<LabDirector>()
            .Set("_conversation", CutsceneConversation(talk, camera, voice, diggy.transform, frank.transform, "Frank", "Lab", false, true, false, true))
            .Set("_lightningConversation", CutsceneConversation(talk, camera, voice, diggy.transform, frank.transform, "Frank", "Lab lightning", false))
            .Set("_frank", frank.transform)
            .Set("_frankRagdoll", ragdoll.transform)
            .Set("_monster", monster.transform)
            .Set("_diggy", diggy.transform)
            .Set("_idleAnimation", idle)
            .Set("_switchingOnAnimation", switchingOn)
            .Set("_lightning", bolt)
            .Set("_switch", leverSwitch)
            .Set("_cuffs", cuffs)
            .Set("_monsterSounds", new[] { new AudioClip("Monster 1", 2), new AudioClip("Monster 2", 2), new AudioClip("Monster 3", 2), new AudioClip("Monster 4", 2) })
            .Set("_lightingTargets", wrists)
            .Set("_lightningBall", ball.transform)
            .Set("_sparkPrefab", sparks.transform);
    }

    /// <summary>
    /// The ending: three timed cameras on the fallen monster, the shovel drops, Diggy's last animation; then
    /// "Credits" loads.
    /// </summary>
    private static void LastCutscene()
    {
        // The ending camera is the main one but has no intro clip; its AudioSource gets the
        // 3-second "Finale" clip.
        Camera camera = CutsceneCamera("Main Camera", null, 0);
        camera.GetComponent<AudioSource>().clip = new AudioClip("Finale", 3);
        GameObject monster = CutsceneActor("Monster", new Vector3(0, 0, 8), "Falling");
        GameObject monsterPath = CutsceneActor("Monster Path", monster.transform.position, "Trip");
        GameObject diggy = CutsceneActor("Diggy", new Vector3(-2, 0, 6), "Done");
        // Each of the three actors has its only clip made the default clip.
        monster.animation.clip = monster.animation.GetClip("Falling");
        monsterPath.animation.clip = monsterPath.animation.GetClip("Trip");
        diggy.animation.clip = diggy.animation.GetClip("Done");
        GameObject shovel = new GameObject("Shovel");
        shovel.transform.parent = diggy.transform;
        // The shovel is a kinematic child of Diggy.
        shovel.AddComponent<Rigidbody>().isKinematic = true;

        GameObject director = new GameObject("Director");
        // The first camera is the main one and the other two start disabled. Their timers total 4
        // + 3 + 3 = 10 seconds.
        director.AddComponent<FinishDirector>()
            .Set("_cameras", new[] { camera, CutsceneCamera("Camera 2", null, 0), CutsceneCamera("Camera 3", null, 0) })
            .Set("_cameraTimers", new[] { 4f, 3f, 3f })
            .Set("_monsterAnimation", monster.animation)
            .Set("_monsterTripAnimation", monsterPath.animation)
            .Set("_diggyAnimation", diggy.animation)
            .Set("_shovel", shovel.transform)
            .Set("_audioSource", camera.GetComponent<AudioSource>())
            .Set("_fallSound", new AudioClip("Fall", 1))
            .Set("_endSound", new AudioClip("End", 4))
            .Set("_shovelDropSound", new AudioClip("Shovel Drop", 1));
    }

    /// <summary>
    /// The first level's intro after the flyover: Tully (inside the gates, north of the respawn point) and Diggy talk
    /// twice, then Tully walks off north and is gone.
    /// </summary>
    private static ConversationController[] LevelIntro(Camera camera)
    {
        // Tully stands 3 units north of the respawn point's line, with a walking clip.
        GameObject tully = CutsceneActor("Tully", new Vector3(0, 0, 3), "Walking");
        // Facing -x, toward the respawn side.
        tully.transform.LookAt(new Vector3(-4, 0, 3));
        // The CharacterController makes Tully a mover for TriggerMessages.
        tully.AddComponent<CharacterController>();
        Transform target = new GameObject("Tully's way off").transform;
        // Six units further north of Tully.
        target.position = new Vector3(0, 0, 9);
        // Found by tag, so Cemetery must already have created its "Dialogue" source before
        // LevelIntro runs.
        AudioSource voice = GameObject.FindGameObjectWithTag("Dialogue").audio;
        GameObject talk = new GameObject("Conversations");
        // With `diggy` null, Diggy's lines go to the player. "Intro 1" runs Tully then Diggy.
        // "Intro 2" runs Diggy then Tully and also names Tully as the one who walks to the target.
        return new[]
        {
            CutsceneConversation(talk, camera, voice, null, tully.transform, "Tully", "Intro 1", false, true),
            CutsceneConversation(talk, camera, voice, null, tully.transform, "Tully", "Intro 2", true, false)
                .Set("_other", tully.transform)
                .Set("_otherMoveTarget", target)
        };
    }

    /// <summary>
    /// The "Bonus" level's finale: the trigger (tagged "CutsceneTrigger") at the coffin beyond the graves, with
    /// BonusCutscene, its cameras, lights, the coffin's lid and the ending Diggy.
    /// </summary>
    private static void BonusExtras(GameObject root)
    {
        // Put on layer 2 directly, because it does not go through CemeteryCollider.
        GameObject trigger = new GameObject("CutsceneTrigger") { tag = "CutsceneTrigger", layer = 2 };
        trigger.transform.position = new Vector3(14, 0, 0);
        Collider area = trigger.AddComponent<Collider>();
        area.isTrigger = true;
        // The box spans x 13 to 15, y 0 to 2 and z -3 to 3, between the graves at x = 6 and the
        // coffin at x = 20.
        area.bounds = new Bounds(new Vector3(14, 1, 0), new Vector3(2, 2, 6));

        GameObject coffin = new GameObject("Coffin");
        coffin.transform.position = new Vector3(20, 0, 0);
        Transform lid = new GameObject("Lid").transform;
        // The lid sits at the coffin's own origin.
        lid.parent = coffin.transform;
        lid.localPosition = Vector3.zero;
        Transform start = new GameObject("Diggy start").transform;
        // The path runs from 10 to a walk target at 17. The ending Diggy then spawns at 18, facing
        // the coffin at 20.
        start.position = new Vector3(10, 0, 0);
        Transform walk = new GameObject("Diggy walk target").transform;
        walk.position = new Vector3(17, 0, 0);
        Transform spawn = new GameObject("Diggy spawn").transform;
        spawn.position = new Vector3(18, 0, 0);
        spawn.LookAt(coffin.transform.position);

        // The ending Diggy is a prefab with a 3-second "Pushing" clip and a 4-second "Done" clip.
        GameObject endDiggy = CutsceneActor("Ending Diggy", Vector3.zero, "Pushing");
        endDiggy.animation.AddClip(new AnimationClip("Done", 4), "Done");
        endDiggy.isPrefab = true;
        // The golden shovel is a bare object; its Collectable below gets no fields set.
        GameObject shovel = new GameObject("Golden shovel");

        // Both lookups depend on Cemetery having built "Main Camera" and the "Level" object before
        // calling BonusExtras.
        trigger.AddComponent<BonusCutscene>()
            .Set("_mainCamera", GameObject.Find("Main Camera").GetComponent<Camera>())
            .Set("_outsideCamera", CutsceneCamera("Outside Camera", null, 0))
            .Set("_diggyFaceCamera", CutsceneCamera("Diggy Face Camera", null, 0))
            .Set("_treasureCamera", CutsceneCamera("Treasure Camera", null, 0))
            .Set("_diggyFaceLight", CutsceneLight("Diggy Face Light"))
            .Set("_treasureLight", CutsceneLight("Treasure Light"))
            .Set("_diggyStartTarget", start)
            .Set("_diggyWalkTarget", walk)
            .Set("_diggySpawnTarget", spawn)
            .Set("_coffinLid", lid)
            .Set("_coffinAudio", coffin.AddComponent<AudioSource>())
            .Set("_endDiggyPrefab", endDiggy.transform)
            .Set("_treasureSound", new AudioClip("Treasure", 2))
            .Set("_levelController", GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>())
            .Set("_shovel", shovel.AddComponent<Collectable>())
            .Set("_shovelIcon", new Texture2D(1, 1) { name = "golden shovel" });
        // Set after the source has been handed over; GetComponent returns the same AudioSource
        // that BonusCutscene holds.
        coffin.GetComponent<AudioSource>().clip = new AudioClip("Coffin opening", 5);
    }

    private static Light CutsceneLight(string name)
    {
        Light light = new GameObject(name).AddComponent<Light>();
        // Cutscene lights start off.
        light.enabled = false;
        return light;
    }

    /// <summary>
    /// A camera; with a name for its clip, the main one (tagged "MainCamera", with CameraFade, an AudioSource and
    /// its intro clip playing as at load); without, a disabled camera for a cut.
    /// </summary>
    private static Camera CutsceneCamera(string name, string clip, float length)
    {
        GameObject go = new GameObject(name);
        // Every cutscene camera starts at the same spot, 1.5 units up at the origin.
        go.transform.position = new Vector3(0, 1.5f, 0);
        Camera camera = go.AddComponent<Camera>();
        // Whether a camera is the main one is decided by its name, not by whether it has a clip.
        // "Main Camera" with a null clip still gets the tag, fade, source and an empty Animation.
        if (name == "Main Camera")
        {
            go.tag = "MainCamera";
            go.AddComponent<CameraFade>();
            go.AddComponent<AudioSource>();
            Animation animation = go.AddComponent<Animation>();
            if (clip != null)
            {
                animation.AddClip(new AnimationClip(clip, length), clip);
                // A named clip starts playing immediately.
                animation.Play(clip);
            }
        }
        else
        {
            // Cameras with any other name start disabled, and their clip and length are ignored.
            camera.enabled = false;
        }
        return camera;
    }

    /// <summary>
    /// A character or prop with an Animation holding blank clips of the given names.
    /// </summary>
    private static GameObject CutsceneActor(string name, Vector3 position, params string[] clips)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
        {
            // Every clip is a blank 3-second clip.
            animation.AddClip(new AnimationClip(clip, 3), clip);
        }
        return go;
    }

    private static AudioSource CutsceneSound(string name, string tag, AudioClip clip)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        AudioSource source = go.AddComponent<AudioSource>();
        // The clip may be null; the voice source in both cutscenes is built that way.
        source.clip = clip;
        return source;
    }

    /// <summary>
    /// A conversation on the holder: one voiced line for each flag (true: Diggy speaks), shown by the speaker (Diggy's
    /// lines by the player when diggy is null).
    /// </summary>
    private static ConversationController CutsceneConversation(GameObject holder, Camera camera, AudioSource voice,
        Transform diggy, Transform other, string speaker, string title, params bool[] diggyLines)
    {
        // The dialogue has one line per flag.
        ConversationLine[] lines = new ConversationLine[diggyLines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            // For example, title "Lab" with i = 0 and a false flag gives the text "[Frank, Lab.1]"
            // and a 1.5-second clip named "Lab.1".
            lines[i] = new ConversationLine
            {
                Text = "[" + (diggyLines[i] ? "Diggy" : speaker) + ", " + title + "." + (i + 1) + "]",
                Audio = new AudioClip(title + "." + (i + 1), 1.5f),
                IsDiggy = diggyLines[i]
            };
        }
        // `diggy` may be null, as in LevelIntro; it is stored as given.
        return holder.AddComponent<ConversationController>()
            .Set("_camera", camera)
            .Set("_audioSource", voice)
            .Set("_diggyTextTarget", diggy)
            .Set("_otherTextTarget", other)
            .Set("_dialogue", lines);
    }
}
