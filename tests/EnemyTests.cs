using System.Reflection;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// J29-J34: the enemies' senses and roster, guards, bride, lost souls, crone and innocents, on a 40x40 grid
/// around the origin with the player and the enemy controller; J35: the boss fight in the host's "18. Pentergram".
/// </summary>
public class EnemyTests : EngineTest
{
    private EnemyController _controller;
    private GameObject _player;

    private static void Static(string field, object value)
    {
        typeof(LevelController).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    /// <summary>The grid, the enemy controller and the player, as a level has them once it started.</summary>
    private void World(float x, float z)
    {
        Static("_safeZones", new SafeZone[0]);
        Static("_isPaused", false);
        Static("_dead", false);
        Static("_levelCompleted", false);
        Static("_walkableConstraint", new NNConstraint { constrainDistance = false });
        new GameObject("Pathfinding") { tag = "Pathfinding" }.AddComponent<AstarPath>().graphs = new NavGraph[] { new GridGraph { width = 40, depth = 40 } };
        _controller = new GameObject("EnemyController") { tag = "EnemyController" }.AddComponent<EnemyController>();
        _player = new GameObject("Diggy") { tag = "Player" };
        _player.AddComponent<DiggyController>().enabled = false;
        _player.AddComponent<TheBadTouch>().Set("_hitPoints", new[] { _player.transform }).enabled = false;
        Move(x, z);
    }

    private void Move(float x, float z)
    {
        _player.transform.position = new Vector3(x, 0f, z);
    }

    private static Transform Point(string name, float x, float z, Transform parent = null)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        t.position = new Vector3(x, 0f, z);
        return t;
    }

    /// <summary>An enemy tagged "Enemy" with its brain, Enemy, AIPath, AudioSource and the named clips.</summary>
    private static T Ghost<T>(float x, float z, params string[] clips) where T : MonoBehaviour
    {
        GameObject go = Point(typeof(T).Name, x, z).gameObject;
        go.tag = "Enemy";
        go.AddComponent<CharacterController>();
        go.AddComponent<AudioSource>();
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
        {
            animation.AddClip(new AnimationClip(clip, 1f), clip);
        }
        go.AddComponent<Enemy>().Set("_animation", animation);
        return go.AddComponent<T>();
    }

    private static AnimationClip Clip(string name)
    {
        return new AnimationClip(name, 1f);
    }

    private float Distance(Component enemy)
    {
        return Vector3.Distance(enemy.transform.position, _player.transform.position);
    }

    [Theory]
    [InlineData(0f, 8f, false, false, true, false)]
    [InlineData(0f, -8f, false, false, false, false)]
    [InlineData(0f, 8f, true, false, false, false)]
    [InlineData(0f, 18f, false, false, false, false)]
    [InlineData(0f, -3f, false, true, false, true)]
    public void EnemySeesAndHearsThePlayer(float x, float z, bool wall, bool moving, bool sees, bool hears)
    {
        Enemy enemy = null;
        PlayerLoop.Build(() =>
        {
            World(x, z);
            enemy = Ghost<Enemy>(0f, 0f).Set("_viewDistance", 15f);
            if (wall)
            {
                new GameObject("Wall").AddComponent<Collider>().bounds = new Bounds(new Vector3(0f, 1f, 4f), new Vector3(40f, 4f, 1f));
            }
        });
        _player.GetComponent<DiggyController>().Set("_isMoving", moving);
        PlayerLoop.Frame();
        _controller.WakeUpAllEnemies();
        PlayerLoop.Frame();
        Assert.Equal((sees, hears), (enemy.CheckIfInLineOfSight(false), enemy.CheckIfInProximity(false)));
        Assert.Equal(!wall, enemy.IsInAccessableArea(_player.transform));
    }

    [Fact]
    public void GhostsHideAtLoadWakeSpawnAndSleep()
    {
        Transform body = null;
        GhostNoises noises = null;
        Transform prefab = null;
        PlayerLoop.Build(() =>
        {
            World(0f, 0f);
            new GameObject("Music") { tag = "Music" }.AddComponent<MusicController>();
            GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            camera.AddComponent<Notification>();
            noises = new GameObject("GhostNoises").AddComponent<GhostNoises>().Set("_notes", new[] { new AudioClip("note0", 3f), new AudioClip("note1", 3f), new AudioClip("note2", 3f) });
            noises.gameObject.AddComponent<AudioSource>();
            _controller.Set("_ghostNoises", noises).Set("_minSpawnDistance", 10);
            body = Point("Body", 5f, 5f, Ghost<Enemy>(5f, 5f).transform);
            body.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
            prefab = Ghost<Enemy>(0f, 0f).transform;
            prefab.gameObject.isPrefab = true;
        });
        PlayerLoop.Frame();
        Assert.False(body.parent.gameObject.activeSelf || body.gameObject.activeSelf);

        _controller.WakeUpAllEnemies();
        PlayerLoop.Run(2.5f);
        Assert.True(body.gameObject.activeInHierarchy);
        Assert.InRange(body.renderer.material.color.a, 0.6f, 0.62f);

        _controller.SpawnGhost(prefab, _player.transform);
        PlayerLoop.Frame();
        Assert.Contains("Another ghost has risen", Screen());
        GameObject spawned = Field<System.Collections.Generic.List<GameObject>>(_controller, "_enemies")[1];
        Assert.True(Distance(spawned.transform) >= 10f);

        Enemy chaser = body.parent.GetComponent<Enemy>();
        chaser.IsChasing = true;
        chaser.LastSpotted = Time.time;
        PlayerLoop.Frame();
        Assert.Equal("note1", noises.audio.clip.name);

        _controller.SleepAllEnemies();
        PlayerLoop.Run(2.5f);
        Assert.False(body.parent.gameObject.activeSelf || body.gameObject.activeSelf);
    }
    [Fact]
    public void GuardPatrolsChasesInItsTerritorySearchesAndReturns()
    {
        SoldierAI guard = null;
        AudioClip halt = new AudioClip("halt", 1f), looking = new AudioClip("looking", 1f), marching = new AudioClip("marching", 9f);
        PlayerLoop.Build(() =>
        {
            World(0f, 19f);
            Transform patrol = Point("Patrol", 0f, 0f);
            Point("A", 0f, -5f, patrol);
            Point("B", 0f, -16f, patrol);
            Collider territory = new GameObject("Territory").AddComponent<Collider>();
            territory.gameObject.layer = 2;
            territory.isTrigger = true;
            territory.bounds = new Bounds(new Vector3(0f, 0f, 5f), new Vector3(10f, 4f, 10f));
            guard = Ghost<SoldierAI>(0f, -10f, "Marching", "Idle").Set("_patrolPointsRoot", patrol).Set("_target", Point("Marker", 0f, 0f))
                .Set("_territories", new[] { territory }).Set("_haltSound", halt).Set("_lookingSound", looking).Set("_marchingSound", marching);
        });
        PlayerLoop.Frame();
        _controller.WakeUpAllEnemies();
        PlayerLoop.Run(1f);
        Assert.InRange(guard.transform.position.z, -8f, -6f);

        Move(0f, 3f);
        PlayerLoop.Run(0.1f);
        Assert.Same(halt, guard.audio.lastOneShot);
        PlayerLoop.Run(1.5f);
        Assert.True(Distance(guard) < 0.5f);

        Move(0f, 19f);
        PlayerLoop.Run(0.1f);
        Assert.Same(looking, guard.audio.lastOneShot);
        Vector3 searched = guard.transform.position;
        PlayerLoop.Run(0.5f);
        Assert.Equal(searched, guard.transform.position);
        PlayerLoop.Run(1.5f);
        Assert.Same(marching, guard.audio.clip);
        Assert.True(guard.transform.position.z < searched.z - 2f);
    }

    [Fact]
    public void BrideScreamsAtMostEveryTwoSeconds()
    {
        BrideAI bride = null;
        AudioClip scream = new AudioClip("scream", 1f);
        PlayerLoop.Build(() =>
        {
            World(19f, 19f);
            Transform patrol = Point("Patrol", 0f, 0f);
            Point("A", -5f, -10f, patrol);
            Point("B", 5f, -10f, patrol);
            bride = Ghost<BrideAI>(0f, -10f, "Walk", "Attack").Set("_patrolPointsRoot", patrol).Set("_target", Point("Marker", 0f, 0f))
                .Set("_walkingAnimation", Clip("Walk")).Set("_attackingAnimation", Clip("Attack")).Set("_screamSound", scream).Set("_patrollingSound", new AudioClip("moan", 9f));
        });
        _player.GetComponent<DiggyController>().Set("_isMoving", true);
        PlayerLoop.Frame();
        _controller.WakeUpAllEnemies();
        PlayerLoop.Run(2.5f);
        for (int i = 0; i < 3; i++)
        {
            Move(bride.transform.position.x, bride.transform.position.z + 3f);
            PlayerLoop.Run(0.1f);
            Assert.True(bride.GetComponent<Enemy>().IsChasing);
            Assert.Equal(i != 1, bride.audio.clip == scream);
            Move(19f, 19f);
            PlayerLoop.Run(i == 0 ? 1f : 2f);
            Assert.False(bride.GetComponent<Enemy>().IsChasing);
        }
    }

    [Fact]
    public void LostSoulSleepsChasesAndWandersNearItsNewAnchor()
    {
        LostSoulAI soul = null;
        Transform anchor = null;
        PlayerLoop.Build(() =>
        {
            World(0f, -15f);
            anchor = Point("Anchor", 0f, 0f);
            soul = Ghost<LostSoulAI>(0f, 0f, "Idle", "Attack").Set("_target", Point("Marker", 0f, 0f)).Set("_anchor", anchor).Set("_startAsleep", true)
                .Set("_maxNodesDistance", 5).Set("_idleAnimation", Clip("Idle")).Set("_attackAnimation", Clip("Attack"));
        });
        PlayerLoop.Frame();
        _controller.WakeUpAllEnemies();
        PlayerLoop.Run(1f);
        Assert.Equal(Vector3.zero, soul.transform.position);

        Move(0f, 8f);
        PlayerLoop.Run(2f);
        Assert.True(Distance(soul) < 0.5f);

        Move(0f, -19f);
        PlayerLoop.Run(0.1f);
        Assert.Equal(8f, anchor.position.z, 0);
        for (int i = 0; i < 10; i++)
        {
            PlayerLoop.Run(1f);
            Assert.True(Vector3.Distance(soul.transform.position, anchor.position) < 7.5f);
        }
        Assert.False(soul.GetComponent<Enemy>().IsChasing);
    }

    [Fact]
    public void CroneFollowsTheLastSightingWhileAnyEnemySeesThePlayer()
    {
        CroneAI crone = null;
        PlayerLoop.Build(() =>
        {
            World(10f, 0f);
            crone = Ghost<CroneAI>(-10f, -10f, "Idle", "Attack").Set("_target", Point("Marker", -10f, -10f)).Set("_idleAnimation", Clip("Idle")).Set("_attackingAnimation", Clip("Attack"));
            Ghost<InnocentAI>(10f, -8f, "Idle", "Back").Set("_target", Point("Behind", 0f, 0f)).Set("_idleAnimation", Clip("Idle")).Set("_backingAwayAnimation", Clip("Back"));
        });
        PlayerLoop.Frame();
        _controller.WakeUpAllEnemies();
        PlayerLoop.Run(2f);
        Assert.True(crone.transform.position.x > -6f && crone.GetComponent<Enemy>().IsChasing);

        Move(-19f, 19f);
        PlayerLoop.Run(2f);
        Assert.True(crone.GetComponent<Enemy>().IsChasing);
        PlayerLoop.Run(2f);
        Vector3 stopped = crone.transform.position;
        PlayerLoop.Run(1f);
        Assert.Equal(stopped, crone.transform.position);
        Assert.Equal(new Vector3(10f, 0f, 0f), crone.GetComponent<AIPath>().target.position);
    }

    [Fact]
    public void InnocentBacksAwayScreamsAndCallsTheGhosts()
    {
        InnocentAI innocent = null;
        SoldierAI guard = null;
        AudioClip scream = new AudioClip("scream", 1f), whimper = new AudioClip("whimper", 1f);
        PlayerLoop.Build(() =>
        {
            World(0f, 3f);
            innocent = Ghost<InnocentAI>(0f, 0f, "Idle", "Back").Set("_target", Point("Behind", 0f, 0f)).Set("_idleAnimation", Clip("Idle")).Set("_backingAwayAnimation", Clip("Back"))
                .Set("_screamingSound", scream).Set("_whimperingSound", whimper).Set("_scaredSound", new AudioClip("scared", 1f));
            innocent.GetComponent<AIPath>().turningSpeed = 0f;
            innocent.GetComponent<AIPath>().target = Field<Transform>(innocent, "_target");
            Transform patrol = Point("Patrol", 0f, 0f);
            Point("A", 10f, -10f, patrol);
            guard = Ghost<SoldierAI>(10f, -10f, "Marching", "Idle").Set("_patrolPointsRoot", patrol).Set("_target", Point("Marker", 0f, 0f)).Set("_territories", new Collider[0]);
        });
        PlayerLoop.Frame();
        _controller.WakeUpAllEnemies();
        PlayerLoop.Run(1f);
        Assert.True(innocent.transform.position.z < -0.5f);
        Assert.Same(scream, innocent.audio.clip);
        Assert.True(guard.GetComponent<Enemy>().InnocentCalling && guard.GetComponent<Enemy>().IsChasing);
        Assert.True(Distance(guard) < 14f - 5f);

        Move(0f, 19f);
        PlayerLoop.Run(0.1f);
        Assert.Same(whimper, innocent.audio.clip);
        Assert.False(guard.GetComponent<Enemy>().InnocentCalling);
    }

    private static Transform Monster
    {
        get { return GameObject.FindGameObjectWithTag("Monster").transform; }
    }

    private static BossController Boss
    {
        get { return GameObject.FindGameObjectWithTag("BossController").GetComponent<BossController>(); }
    }

    /// <summary>Loads the boss level with a fresh game, skips the intro and runs until the monster walks.</summary>
    private void StartBossLevel()
    {
        typeof(GameController).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Load("18. Pentergram");
        PlayerLoop.Frame();
        Input.Press("Action");
        PlayerLoop.Run(2.5f);
    }

    /// <summary>Digs the grave from its west side, then steps 10 units back west.</summary>
    private static void Dig(string grave)
    {
        Transform player = GameObject.FindGameObjectWithTag("Player").transform;
        player.position = GameObject.Find(grave).transform.position + new Vector3(-2f, 0f, 0f);
        player.rotation = Quaternion.LookRotation(Vector3.right);
        PlayerLoop.Frame();
        Input.Hold("Action");
        PlayerLoop.Run(6f);
        Input.Release("Action");
        PlayerLoop.Frame();
        player.position += new Vector3(-10f, 0f, 0f);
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
        StartBossLevel();
        Vector3 start = Monster.position;
        PlayerLoop.Run(3f);
        Assert.True(Monster.position.x < start.x - 3f);

        string[] graves = { "Grave 4", "Grave 5", "Grave 1", "Grave 2" };
        for (int i = 0; i < 4; i++)
        {
            Monster.position = new Vector3(-38f, 0f, 28f);
            Dig(graves[i]);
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
            while (Boss.Ragdoll != null)
            {
                PlayerLoop.Frame();
            }
            Assert.Equal(fell, Monster.eulerAngles.y, 0);
            PlayerLoop.Run(5f);
            Assert.Equal(MonsterAI.EnemyState.Following, Monster.GetComponent<MonsterAI>().State);
            if (i > 0)
            {
                continue;
            }
            Monster.position = new Vector3(20f, 0f, -10f);
            Thunder();
            PlayerLoop.Frame();
            Assert.Equal((3, MonsterAI.EnemyState.Recharging), (Boss.Lives, Monster.GetComponent<MonsterAI>().State));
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
        StartBossLevel();
        GameObject.FindGameObjectWithTag("Player").transform.position = GameObject.Find("Checkpoint").transform.position;
        PlayerLoop.Frame();
        Dig("Grave 4");
        Light lightning = GameObject.FindGameObjectWithTag("Level").GetComponent<WeatherController>().LightningLight.GetComponent<Light>();
        bool flashed = false;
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
            flashed |= lightning.enabled;
        }
        Assert.Equal((true, MonsterAI.EnemyState.Recharging), (flashed, Monster.GetComponent<MonsterAI>().State));
        Assert.Contains("[monster life] | [monster life] | [charging]", Screen());
    }

    /// <summary>
    /// The undug graves of type Grave are the monster's remaining chances (LevelController.GraveDug counted Tomb
    /// graves, which cannot be dug: the first dig then said there were too few).
    /// </summary>
    [Fact]
    public void TooFewGravesLeftForTheMonsterReloadTheLevel()
    {
        StartBossLevel();
        foreach (string grave in new[] { "Grave 1", "Grave 2", "Grave 3" })
        {
            GameObject.Find(grave).GetComponent<GraveProperties>().HasBeenDug = true;
        }
        Monster.position = new Vector3(38f, 0f, -28f);
        Dig("Grave 4");
        Assert.Contains("Not enough graves left", Screen());
        PlayerLoop.Run(12f);
        Assert.False(GameObject.Find("Grave 1").GetComponent<GraveProperties>().HasBeenDug);
    }
}
