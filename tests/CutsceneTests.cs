/*
 * Plays cutscenes, the weather and the lightning bolt through the test harness: each test builds
 * objects inside PlayerLoop.Build or loads a scene, advances simulated time with PlayerLoop.Run
 * and Frame, then asserts on screen text, audio, components and the loaded scene name.
 * Conversation and Bolt build a configured component and hand it back, and PlayOut drives a whole
 * scene until it moves on. Flags such as read, switched and flashed are latched with |=, so an
 * event seen in any single sample is enough. The bonus test ends by nulling GameController's
 * static instance field, so that state does not carry into later tests.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Conversations, the pub, lab and ending cutscenes, the bonus finale, weather and lights, scene helpers.
/// </summary>
public class CutsceneTests : EngineTest
{
    /// <summary>
    /// A conversation between Diggy (the Player) and Tully, who walks to the door afterwards.
    /// </summary>
    private ConversationController Conversation(AudioSource voice, params ConversationLine[] lines)
    {
        // Assigned inside the Build lambda, so it is only set once Build has run that lambda.
        ConversationController talk = null;
        PlayerLoop.Build(() =>
        {
            new GameObject("Diggy") { tag = "Player" };
            GameObject tully = new GameObject("Tully");
            tully.transform.position = new Vector3(2, 0, 5);
            tully.AddComponent<CharacterController>();
            // Walking is a one-second clip; the final-animation test checks it is still playing
            // while Tully heads for the door.
            tully.AddComponent<Animation>().AddClip(new AnimationClip("Walking", 1), "Walking");
            Transform door = new GameObject("Door").transform;
            // The door is 6 units along x from Tully at (2, 0, 5); it is passed to the controller
            // as _otherMoveTarget.
            door.position = new Vector3(8, 0, 5);
            // Set is chained, so it returns the component; fields are named by strings, which must
            // match the controller's private field names exactly.
            talk = new GameObject("Talk").AddComponent<ConversationController>()
                .Set("_camera", new GameObject("Camera").AddComponent<Camera>())
                .Set("_audioSource", voice)
                .Set("_other", tully.transform)
                .Set("_otherMoveTarget", door)
                .Set("_dialogue", lines);
        });
        // Runs one frame before returning, so the controller has had a frame before a test calls
        // Go.
        PlayerLoop.Frame();
        return talk;
    }

    private static bool Gone(string name)
    {
        // Find returns null both for an object that was destroyed and for one that never existed.
        return GameObject.Find(name) == null;
    }

    [Fact]
    public void ConversationVoicesEachLineByItsSpeakerThenTheOtherWalksOff()
    {
        AudioSource voice = new GameObject("Voice").AddComponent<AudioSource>();
        AudioClip hello = new AudioClip("Hello", 1), evening = new AudioClip("Evening", 1);
        ConversationController talk = Conversation(voice,
            new ConversationLine { Text = "Hello, Tully.", Audio = hello, IsDiggy = true },
            new ConversationLine { Text = "Evening, Diggy.", Audio = evening });
        int completed = 0;
        talk.ConversationComplete += () => completed++;
        talk.Go();
        PlayerLoop.Run(0.5f);
        // At 0.5 s the first line shows; Diggy's line is panned to -0.6.
        Assert.Equal(("Hello, Tully.", hello, -0.6f), (Screen(), voice.clip, voice.pan));
        PlayerLoop.Run(1.2f);
        // At 1.7 s the second, Tully's, line shows, panned to the other side at 0.6.
        Assert.Equal(("Evening, Diggy.", evening, 0.6f), (Screen(), voice.clip, voice.pan));
        PlayerLoop.Run(1);
        // At 2.7 s completion fired exactly once, the text is cleared and the pan is back to 0,
        // while Tully is still on his way out.
        Assert.Equal((1, "", 0f, false), (completed, Screen(), voice.pan, Gone("Tully")));
        // By 7.7 s Tully has covered the 6 units to the door and is removed.
        PlayerLoop.Run(5);
        Assert.True(Gone("Tully"));
    }

    [Fact]
    public void ConversationWithoutAudioSourceCompletesAndSkips()
    {
        ConversationController talk = Conversation(null, new ConversationLine { Text = "Four words per line" });
        int completed = 0;
        talk.ConversationComplete += () => completed++;
        talk.Go();
        // Runs 0.2 + 5 × 0.35 + 0.1 = 2.05 s, a time within which a silent line must finish.
        PlayerLoop.Run(0.2f + 5 * 0.35f + 0.1f);
        Assert.Equal(1, completed);
        talk = Conversation(null, new ConversationLine { Text = "Skipped" });
        talk.Go();
        talk.Skip();
        PlayerLoop.Frame();
        // After Skip and one frame the text is empty and Other compares equal to null because
        // Tully was removed.
        Assert.Equal(("", true), (Screen(), talk.Other == null));
    }

    [Fact]
    public void ConversationWaitingForTheFinalAnimationCompletesOnceTheOtherHasWalkedOffAndPlayedIt()
    {
        ConversationController talk = Conversation(null, new ConversationLine { Text = "Off I go" });
        Animation tully = talk.Other.animation;
        tully.AddClip(new AnimationClip("Waving", 1), "Waving");
        // Asks for completion to wait until the Waving clip has played once Tully has walked off.
        talk.Set("_finalAnimation", tully.GetClip("Waving")).Set("_waitForFinalAnimation", true);
        int completed = 0;
        talk.ConversationComplete += () => completed++;
        talk.Go();
        PlayerLoop.Run(2.5f);
        // At 2.5 s Tully is still walking and completion has not fired.
        Assert.Equal((0, true), (completed, tully.IsPlaying("Walking")));
        PlayerLoop.Run(2.5f);
        // At 5 s he is waving at the door; completion still waits.
        Assert.Equal((0, true), (completed, tully.IsPlaying("Waving")));
        PlayerLoop.Run(1);
        // At 6 s the wave has finished, completion fires once and Tully is gone.
        Assert.Equal((1, true), (completed, Gone("Tully")));
    }

    /// <summary>
    /// Runs the scene a second at a time until another loads (at most the seconds given), calling look each second.
    /// </summary>
    private static void PlayOut(string scene, float seconds, System.Action look)
    {
        // seconds is a float, so 90 allows 90 iterations; the loop stops as soon as another scene
        // loads, and look runs before each second, never after the last one.
        for (int i = 0; i < seconds && Application.loadedLevelName == scene; i++)
        {
            look();
            PlayerLoop.Run(1);
        }
    }

    [Fact]
    public void PubChainsItsConversationsThenTheBookFallsAndDiggyReadsIntoTheFirstLevel()
    {
        Load("Pub");
        string seen = "";
        bool read = false;
        PlayOut("Pub", 90, () =>
        {
            // Concatenates each second's screen text, so consecutive lines appear joined, as in
            // "[Diggy, Pub 1.1][Tully, Pub 1.2]".
            seen += Screen();
            read |= GameObject.Find("Open Book") != null && GameObject.Find("Diggy").animation.IsPlaying("ReadingBook");
        });
        Assert.Contains("[Diggy, Pub 1.1][Tully, Pub 1.2]", seen);
        Assert.Contains("[Diggy, Pub 14.2]", seen);
        Assert.True(read);
        Assert.Equal("01. Digging 101", Application.loadedLevelName);
    }

    [Fact]
    public void LabShocksTheMonsterFreeIntoPentergram()
    {
        Load("Lab");
        bool switched = false, frankThrown = false;
        PlayOut("Lab", 60, () =>
        {
            // Only counts when the switch is on while the bolt has particles out at the same
            // moment.
            switched |= Object.FindObjectOfType<Switch>().IsOn && Object.FindObjectOfType<LightningBolt>().particleEmitter.particleCount > 0;
            // Frank must be gone and his ragdoll clone present in the same sample.
            frankThrown |= Gone("Frank") && GameObject.Find("Frank Ragdoll(Clone)") != null;
        });
        Assert.Equal((true, true, "18. Pentergram"), (switched, frankThrown, Application.loadedLevelName));
    }

    [Fact]
    public void EndingCutsBetweenCamerasAndDropsTheShovelIntoTheCredits()
    {
        Load("LastCutscene");
        // Camera 2 has taken over by 5.5 s.
        PlayerLoop.Run(5.5f);
        Assert.True(GameObject.Find("Camera 2").GetComponent<Camera>().enabled);
        PlayerLoop.Run(5.5f);
        // By 11 s the shovel has been dropped and no longer has a parent.
        Assert.Null(GameObject.Find("Shovel").transform.parent);
        PlayOut("LastCutscene", 30, () => { });
        Assert.Equal("Credits", Application.loadedLevelName);
    }

    [Theory]
    [InlineData("Pub", "Back", "01. Digging 101")]
    [InlineData("Lab", "Accept", "18. Pentergram")]
    [InlineData("LastCutscene", "Back", "Credits")]
    public void CutsceneSkips(string scene, string button, string next)
    {
        Load(scene);
        // Waits a second before pressing, then allows 2.5 s for the next scene to load; the Lab
        // skips with Accept, the others with Back.
        PlayerLoop.Run(1);
        Input.Press(button);
        PlayerLoop.Run(2.5f);
        Assert.Equal(next, Application.loadedLevelName);
    }

    /// <summary>
    /// Through the host's levels: "02. Level 2" is foggy, its rain comes after 20 s with a flash and thunder, and the
    /// lamp by the gates and Diggy's lantern flicker; in "03. Level 3" the first grave's first stroke starts the rain.
    /// </summary>
    [Fact]
    public void LevelsRainAfterADelayOrFromADugGraveAndLightsFlickerInTheFog()
    {
        Load("02. Level 2");
        PlayerLoop.Frame();
        WeatherController weather = GameObject.FindGameObjectWithTag("Level").GetComponent<WeatherController>();
        // Fog density is checked after one frame, before any rain has started.
        Assert.Equal((0.02f, false), (RenderSettings.fogDensity, weather.IsRaining));
        PlayerLoop.Run(19f);
        Assert.False(weather.IsRaining);
        Light lamp = Object.FindObjectOfType<FlickerLight>().GetComponent<Light>(), lantern = Object.FindObjectOfType<FlickerLantern>().GetComponent<Light>();
        bool flashed = false, lampOn = false, lampOff = false, lanternOn = false, lanternOff = false;
        // Samples 300 frames after the 19 s mark; each light must be seen both on and off at least
        // once.
        for (int frame = 0; frame < 300; frame++)
        {
            PlayerLoop.Frame();
            flashed |= weather.LightningLight.GetComponent<Light>().enabled;
            lampOn |= lamp.enabled;
            lampOff |= !lamp.enabled;
            lanternOn |= lantern.enabled;
            lanternOff |= !lantern.enabled;
        }
        Assert.Equal((true, true, true, true, true, true), (weather.Rain.gameObject.activeSelf, flashed, lampOn, lampOff, lanternOn, lanternOff));

        StartLevel("03. Level 3");
        weather = GameObject.FindGameObjectWithTag("Level").GetComponent<WeatherController>();
        // Reaching the grave alone does not start rain; two seconds of digging does.
        WalkTo("Grave 1");
        Assert.False(weather.IsRaining);
        HoldAction(2f);
        Assert.True(weather.IsRaining);
    }

    /// <summary>
    /// A bolt from the origin to a target 10 units along x, striking for 0.5 s every 1 s.
    /// </summary>
    private static LightningBolt Bolt()
    {
        LightningBolt bolt = null;
        PlayerLoop.Build(() =>
        {
            GameObject go = new GameObject("Bolt");
            go.AddComponent<ParticleEmitter>();
            go.AddComponent<AudioSource>().clip = new AudioClip("Crackle", 1);
            bolt = go.AddComponent<LightningBolt>();
            // Setting min equal to max makes the timing fixed: a strike every second, lasting half
            // a second.
            bolt.MinInterval = bolt.MaxInterval = 1;
            bolt.MinDuration = bolt.MaxDuration = 0.5f;
            // Ten zigs, matching the ten particles the arc test expects.
            bolt.zigs = 10;
            bolt.targets = new[] { new GameObject("Target").transform };
            bolt.targets[0].position = new Vector3(10, 0, 0);
            bolt.endLights = new Light[0];
        });
        return bolt;
    }

    [Fact]
    public void LightningBoltStrikesANoisyArcToItsTarget()
    {
        LightningBolt bolt = Bolt();
        int started = 0, finished = 0;
        bolt.StartingStriking += () => started++;
        bolt.FinishedStriking += () => finished++;
        PlayerLoop.Run(0.2f);
        Particle[] arc = bolt.particleEmitter.particles;
        // At 0.2 s the arc has ten particles, the first at the bolt's origin, and the crackle is
        // playing.
        Assert.Equal((10, Vector3.zero, true), (arc.Length, arc[0].position, bolt.audio.isPlaying));
        // At least one point lies strictly between the ends and off the x axis, so the arc is not
        // a straight line.
        Assert.Contains(arc, p => p.position.y != 0 && p.position.x > 0 && p.position.x < 10);
        PlayerLoop.Run(0.5f);
        // At 0.7 s the first strike has both started and finished, with no particles left.
        Assert.Equal((1, 1, 0), (started, finished, bolt.particleEmitter.particleCount));
    }

    /// <summary>
    /// A target slot emptied in the middle of a strike (as the monster that the conductor's bolt strikes is destroyed when
    /// it trips) puts out its end light.
    /// </summary>
    [Fact]
    public void LightningBoltPutsOutTheEndLightOfATargetGoneMidStrike()
    {
        LightningBolt bolt = Bolt();
        Light end = new GameObject("End light").AddComponent<Light>();
        bolt.endLights = new[] { end };
        PlayerLoop.Run(0.2f);
        Assert.True(end.enabled);
        // Emptied at 0.2 s, while the 0.5 s strike is still under way.
        bolt.targets[0] = null;
        PlayerLoop.Run(0.2f);
        Assert.False(end.enabled);
        // The light must go out without any exception reaching the log.
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void LightningBoltBegunAgainKeepsOneStrikeChain()
    {
        LightningBolt bolt = Bolt();
        int strikes = 0;
        bolt.StartingStriking += () => strikes++;
        PlayerLoop.Run(0.7f);
        // Begin is called again at 0.7 s, after the first strike has ended.
        bolt.Begin();
        PlayerLoop.Run(5.5f);
        // One strike before the second Begin plus four in the 5.5 s after it; a second running
        // chain would push the count higher.
        Assert.Equal(1 + 4, strikes);
    }

    [Fact]
    public void TheLevelMergesItsWallsAndTheWayInCostsMoreToCross()
    {
        Load("01. Digging 101");
        PlayerLoop.Frame();
        Assert.Contains("Log: 2 Walls object meshes combined", Debug.Lines);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Walls"));
        // The path runs from Spawn to the object tagged Respawn, with no callback.
        Pathfinding.Path walkIn = new Pathfinding.Path(GameObject.Find("Spawn").transform.position, GameObject.FindGameObjectWithTag("Respawn").transform.position, null);
        AstarPath.StartPath(walkIn);
        // The node penalties along it must total 800, written as 2 × 400.
        Assert.Equal(2 * 400, System.Linq.Enumerable.Sum(walkIn.path, n => (int)n.penalty));
    }

    [Fact]
    public void BonusFinaleAwardsTheGoldenShovelKeptAfterQuittingFromTheSelector()
    {
        GameController.CreateNewGame(0);
        // All eighteen levels are saved with their secret treasure collected.
        for (int i = 1; i <= 18; i++)
        {
            GameController.SaveLevel(new LevelProgress { SceneName = "Level " + i, SecretTreasureCollected = true });
        }
        Load("Bonus");
        Input.Press("Back");
        PlayerLoop.Run(1);
        // Pressing Back and waiting a second leaves the level started.
        Assert.True(LevelController.Started);
        // Calls the player's trigger handler directly with the cutscene trigger's collider.
        GameObject.FindGameObjectWithTag("Player").SendMessage("OnTriggerEnter", GameObject.FindGameObjectWithTag("CutsceneTrigger").GetComponent<Collider>());
        string seen = "";
        PlayOut("Bonus", 30, () => seen += Screen());
        Assert.Contains("the golden shovel.", seen);
        // The finale returns to the level selector with the golden shovel recorded.
        Assert.Equal(("LevelSelector", true), (Application.loadedLevelName, GameController.CollectedGoldenShovel));
        // Resumes slot 0 so that ShovelSwapper sees the saved golden shovel.
        GameController.ResumeGame(0);
        Material gold = new Material(Shader.Find("Gold"));
        SkinnedMeshRenderer shovel = null;
        PlayerLoop.Build(() =>
        {
            shovel = new GameObject("Shovel").AddComponent<SkinnedMeshRenderer>();
            shovel.gameObject.AddComponent<ShovelSwapper>().Set("_shovel", shovel).Set("_shovelGold", gold);
        });
        PlayerLoop.Frame();
        Assert.Same(gold, shovel.sharedMaterial);
        // Clears the static instance so the saved game does not carry into later tests.
        typeof(GameController).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }
}
