using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The ghosts of the host's "01. Digging 101", woken by digging up its first grave: their senses and roster,
/// the guard, bride, lost soul, crone and innocent; the boss fight in the host's "18. Pentergram".
/// </summary>
public class EnemyTests : EngineTest
{
    /// <summary>Digs up the first grave, whose key opens the gates; the desecration wakes the ghosts.</summary>
    private static void Desecrate()
    {
        WalkTo("Grave 1");
        HoldAction(6f);
    }

    /// <summary>The Enemy of the named ghost, once the ghosts are awake.</summary>
    private static Enemy Ghost(string name)
    {
        return GameObject.Find(name).GetComponent<Enemy>();
    }

    /// <summary>Whether Diggy was killed (his object is gone until he respawns).</summary>
    private static bool Dead
    {
        get { return GameObject.FindGameObjectWithTag("Player") == null; }
    }

    /// <summary>
    /// The ghosts hide at the load, fade in at the desecration and go back to sleep when Diggy leaves by the exit.
    /// </summary>
    [Fact]
    public void GhostsHideAtLoadWakeAtTheDesecrationAndSleepAtTheExit()
    {
        StartLevel();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Desecrate();
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Enemy").Length);
        Assert.InRange(GameObject.Find("Guard").transform.Find("Body").renderer.material.color.a, 0.6f, 0.62f);
        Input.SetAxis("Vertical", -1f);
        PlayerLoop.Run(4.5f);
        Input.SetAxis("Vertical", 0f);
        PlayerLoop.Run(2.5f);
        Assert.Contains("Cemetery Cleared", Screen());
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
    }

    /// <summary>
    /// The sleeping lost soul, which faces north, does not see Diggy behind it; ahead of it, it sees and chases
    /// him (the chase noise plays) until he stands in the lit beacon's safe area. Nearness: the crone and the innocent.
    /// </summary>
    [Fact]
    public void GhostsChaseWhatTheySeeAheadButNotIntoASafeZone()
    {
        StartLevel();
        Desecrate();
        WalkTo("Beacon 2");
        HoldAction(2f);
        Enemy soul = Ghost("Lost soul");
        WalkTo("Lost soul", -16f, -3f);
        Assert.False(soul.IsChasing);
        WalkTo("Lost soul", -16f, 0.5f);
        Assert.True(soul.IsChasing && soul.IsInLineOfSight);
        Assert.True(GameObject.Find("Ghost noises").audio.isPlaying);
        WalkTo("Beacon 2", 2f, 2.5f);
        Assert.False(soul.IsChasing || Dead);
    }

    /// <summary>
    /// The guard patrols, halts Diggy who walks into its territory and runs him down, then looks around and
    /// marches on.
    /// </summary>
    [Fact]
    public void GuardPatrolsRunsDownDiggyInItsTerritorySearchesAndMarchesOn()
    {
        StartLevel();
        Desecrate();
        AudioSource guard = GameObject.Find("Guard").audio;
        float x = guard.transform.position.x;
        PlayerLoop.Run(1f);
        Assert.NotEqual(x, guard.transform.position.x);
        Input.SetAxis("Horizontal", 1f);
        for (int i = 0; i < 150 && guard.lastOneShot == null; i++)
        {
            PlayerLoop.Frame();
        }
        Input.SetAxis("Horizontal", 0f);
        Assert.Equal(("Halt", "Running"), (guard.lastOneShot.name, guard.clip.name));
        PlayerLoop.Run(1f);
        Assert.True(Dead);
        Assert.Equal("Looking", guard.lastOneShot.name);
        PlayerLoop.Run(1.5f);
        Assert.Equal("Marching", guard.clip.name);
    }

    /// <summary>
    /// The patrolling bride screams when she sees Diggy and runs him down.
    /// </summary>
    [Fact]
    public void BrideScreamsAndRunsDownDiggy()
    {
        StartLevel();
        Desecrate();
        WalkTo("Grave 1", 22f, -12f);
        Enemy bride = Ghost("Bride");
        Input.SetAxis("Horizontal", 1f);
        for (int i = 0; i < 150 && !bride.IsChasing; i++)
        {
            PlayerLoop.Frame();
        }
        Input.SetAxis("Horizontal", 0f);
        Assert.Equal("Scream", bride.audio.clip.name);
        PlayerLoop.Run(2f);
        Assert.True(Dead);
    }

    /// <summary>
    /// The lost soul sleeps by its anchor until it sees Diggy, runs him down, then wanders near where the chase
    /// ended.
    /// </summary>
    [Fact]
    public void LostSoulSleepsChasesAndWandersNearItsNewAnchor()
    {
        StartLevel();
        Desecrate();
        Transform soul = GameObject.Find("Lost soul").transform;
        Assert.Equal(new Vector3(36f, 0f, 27f), soul.position);
        WalkTo("Lost soul", -18f, 0.5f);
        Assert.True(soul.GetComponent<Enemy>().IsChasing);
        PlayerLoop.Run(3f);
        Assert.True(Dead);
        Transform anchor = GameObject.Find("Lost soul anchor").transform;
        Assert.True(Vector3.Distance(anchor.position, new Vector3(18f, 0f, 27.5f)) < 1.5f);
        float farthest = 0f;
        for (int i = 0; i < 10; i++)
        {
            PlayerLoop.Run(1f);
            farthest = Mathf.Max(farthest, Vector3.Distance(soul.position, anchor.position));
        }
        Assert.InRange(farthest, 1f, 15f);
        Assert.False(soul.GetComponent<Enemy>().IsChasing);
    }

    /// <summary>
    /// The crone, which hears Diggy run near it, follows him to where he was last sensed and stops three seconds
    /// after.
    /// </summary>
    [Fact]
    public void CroneFollowsTheLastSightingAndStops()
    {
        StartLevel();
        Desecrate();
        WalkTo("Crone", 4f, 19f);
        Enemy crone = Ghost("Crone");
        Input.SetAxis("Horizontal", 1f);
        for (int i = 0; i < 150 && !crone.IsChasing; i++)
        {
            PlayerLoop.Frame();
        }
        Input.SetAxis("Horizontal", -1f);
        PlayerLoop.Run(1f);
        Input.SetAxis("Horizontal", 0f);
        Vector3 sensed = GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>().LastSightedPosition;
        Assert.Equal(sensed, crone.GetComponent<AIPath>().target.position);
        PlayerLoop.Run(1.5f);
        Assert.True(crone.IsChasing);
        PlayerLoop.Run(1.5f);
        Vector3 stopped = crone.transform.position;
        PlayerLoop.Run(1f);
        Assert.Equal(stopped, crone.transform.position);
        Assert.False(crone.IsChasing || Dead);
    }

    /// <summary>
    /// The innocent backs away from Diggy, screams and calls the ghosts to him (the crone sets off too), and
    /// whimpers once he is out of its sight.
    /// </summary>
    [Fact]
    public void InnocentBacksAwayScreamsAndCallsTheGhosts()
    {
        StartLevel();
        Desecrate();
        Transform innocent = GameObject.Find("Innocent").transform;
        Enemy guard = Ghost("Guard");
        WalkTo("Innocent", 3f, 2f);
        Assert.Equal("Screaming", innocent.audio.clip.name);
        Assert.NotEqual(new Vector3(-36f, 0f, 27f), innocent.position);
        Assert.True(guard.InnocentCalling && guard.IsChasing && Ghost("Crone").IsChasing);
        float distance = Vector3.Distance(guard.transform.position, Player.position);
        PlayerLoop.Run(1f);
        Assert.True(Vector3.Distance(guard.transform.position, Player.position) < distance - 5f);
        WalkTo("Sign", 10f, 4f);
        Assert.Equal("Whimpering", innocent.audio.clip.name);
        Assert.False(guard.InnocentCalling);
    }

    private static Transform Monster
    {
        get { return GameObject.FindGameObjectWithTag("Monster").transform; }
    }

    private static BossController Boss
    {
        get { return GameObject.FindGameObjectWithTag("BossController").GetComponent<BossController>(); }
    }

    /// <summary>Raises the weather's thunder, which the boss controller answers with its lightning.</summary>
    private static void Thunder()
    {
        WeatherController weather = GameObject.FindGameObjectWithTag("Level").GetComponent<WeatherController>();
        ((System.Delegate)typeof(WeatherController).GetField("Thunder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(weather)).DynamicInvoke();
    }

    /// <summary>
    /// Also shows MonsterAI.Start running after BossController.Start called SetWalkingAnimation (and after the flyover
    /// turned the main camera off): the boss never heard the thunder and the monster could not charge.
    /// </summary>
    [Fact]
    public void MonsterFollowsTripsInDugGravesRechargesAndFallsForTheLastTime()
    {
        StartLevel("18. Pentergram");
        // The rain's own thunder is put off: Thunder() below raises it when the monster stands by a conductor.
        GameObject.FindGameObjectWithTag("Level").GetComponent<WeatherController>().ThunderAndLightning = false;
        Vector3 start = Monster.position;
        PlayerLoop.Run(3f);
        Assert.True(Monster.position.x < start.x - 3f);

        string[] graves = { "Grave 4", "Grave 5", "Grave 1", "Grave 2" };
        for (int i = 0; i < 4; i++)
        {
            Monster.position = new Vector3(38f, 0f, 0f);
            WalkTo(graves[i]);
            Monster.position = new Vector3(38f, 0f, 0f);
            HoldAction(5f);
            Assert.Equal(MonsterAI.EnemyState.Charging, Monster.GetComponent<MonsterAI>().State);
            if (i == 3)
            {
                PlayerLoop.Run(8f);
                break;
            }
            for (int frame = 0; frame < 300 && Boss.Ragdoll == null; frame++)
            {
                PlayerLoop.Frame();
            }
            Assert.Equal(new[] { 2, 2, 1 }[i], Boss.Lives);
            // Grave 1 lies in the way in, a "Bounds" area: the monster trips in it all the same.
            Assert.True(i != 2 || GameObject.FindGameObjectWithTag("Bounds").collider.bounds.Contains(Boss.Ragdoll.position));
            // The monster gets up facing the way it fell (BossController.cs:162 took quaternion parts as degrees).
            float fell = Boss.Ragdoll.Find("Armature/Spine1").eulerAngles.y;
            WalkTo(graves[i], -12f);
            while (Boss.Ragdoll != null)
            {
                PlayerLoop.Frame();
            }
            Assert.Equal(fell, Monster.eulerAngles.y, 0);
            PlayerLoop.Run(3f);
            Assert.Equal(MonsterAI.EnemyState.Following, Monster.GetComponent<MonsterAI>().State);
            if (i > 0)
            {
                continue;
            }
            Monster.position = new Vector3(20f, 0f, -10f);
            Thunder();
            PlayerLoop.Frame();
            Assert.Equal((3, MonsterAI.EnemyState.Recharging, false), (Boss.Lives, Monster.GetComponent<MonsterAI>().State, Monster.audio.isPlaying));
            PlayerLoop.Run(0.6f);
            Assert.Equal(MonsterAI.EnemyState.Following, Monster.GetComponent<MonsterAI>().State);
        }
        Assert.Equal("LastCutscene", Application.loadedLevelName);
        Assert.Contains(GameController.LevelProgresses, p => p.SceneName == "18. Pentergram");
    }

    /// <summary>
    /// It rains in "18. Pentergram" from the start: the weather's own thunder begins the boss's lightning, which strikes
    /// the conductor by which the tripped monster stands, and the monster gets a life back on the HUD.
    /// </summary>
    [Fact]
    public void ThunderInTheRainRechargesTheMonsterByAConductor()
    {
        StartLevel("18. Pentergram");
        WalkTo("Checkpoint", 0f);
        WalkTo("Grave 4");
        Monster.position = new Vector3(38f, 0f, 0f);
        HoldAction(5f);
        WalkTo("Grave 4", -12f);
        for (int frame = 0; frame < 3000 && (frame <= 240 || Boss.Lives < 3); frame++)
        {
            if (frame == 240)
            {
                Assert.Contains("[monster life] | [monster life] | [monster no life]", Screen());
            }
            if (frame >= 240)
            {
                Monster.position = new Vector3(20f, 0f, 9f);
            }
            PlayerLoop.Frame();
        }
        Assert.Equal(MonsterAI.EnemyState.Recharging, Monster.GetComponent<MonsterAI>().State);
        Assert.Contains("[monster life] | [monster life] | [charging]", Screen());
    }

    /// <summary>
    /// The undug graves of type Grave are the monster's remaining chances (LevelController.GraveDug counted Tomb
    /// graves, which cannot be dug: the first dig then said there were too few).
    /// </summary>
    [Fact]
    public void TooFewGravesLeftForTheMonsterReloadTheLevel()
    {
        StartLevel("18. Pentergram");
        foreach (string grave in new[] { "Grave 1", "Grave 2", "Grave 3" })
        {
            GameObject.Find(grave).GetComponent<GraveProperties>().HasBeenDug = true;
        }
        Monster.position = new Vector3(38f, 0f, -28f);
        WalkTo("Grave 4");
        HoldAction(6f);
        Assert.Contains("Not enough graves left", Screen());
        PlayerLoop.Run(12f);
        Assert.False(GameObject.Find("Grave 1").GetComponent<GraveProperties>().HasBeenDug);
    }
}
