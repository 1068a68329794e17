// The host's scenes: the cemetery's enemies, and the boss in "18. Pentergram".
// The guard's territory lies south of the respawn point (walk "Horizontal 1" from it); the other ghosts keep to the
// corners. In the boss level the monster starts in the south-east and the graves at x = 6 and x = 14 lie in its path;
// its checkpoint, which shows the boss's lives, lies at z = -8 beside the respawn point.
using UnityEngine;

public static partial class Scenes
{
    private static void AddEnemies(GameObject root, string level)
    {
        GameObject noises = new GameObject("Ghost noises");
        noises.AddComponent<AudioSource>().loop = true;
        GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>().Set("_ghostNoises", noises.AddComponent<GhostNoises>()
            .Set("_notes", new[] { new AudioClip("Ghost note 1", 4f), new AudioClip("Ghost note 2", 4f), new AudioClip("Ghost note 3", 4f) }));
        if (level == "18. Pentergram")
        {
            Boss();
            return;
        }

        Collider territory = new GameObject("Guard territory") { tag = "EnemyTerritory" }.AddComponent<Collider>();
        territory.transform.position = new Vector3(2f, 0f, -20f);
        territory.gameObject.layer = 2;
        territory.isTrigger = true;
        territory.bounds = new Bounds(new Vector3(2f, 2f, -20f), new Vector3(16f, 4f, 10f));
        EnemyGhost<SoldierAI>("Guard", new Vector3(-4f, 0f, -20f), "Marching", "Idle")
            .Set("_patrolPointsRoot", EnemyPoints("Guard patrol", new Vector3(-4f, 0f, -20f), new Vector3(8f, 0f, -20f)))
            .Set("_target", new GameObject("Guard target").transform)
            .Set("_territories", new[] { territory })
            .Set("_haltSound", new AudioClip("Halt", 1f))
            .Set("_lookingSound", new AudioClip("Looking", 1f))
            .Set("_marchingSound", new AudioClip("Marching", 2f))
            .Set("_runningSound", new AudioClip("Running", 2f));

        EnemyGhost<BrideAI>("Bride", new Vector3(20f, 0f, -27f), "Bride walk", "Bride attack")
            .Set("_patrolPointsRoot", EnemyPoints("Bride patrol", new Vector3(20f, 0f, -27f), new Vector3(36f, 0f, -27f)))
            .Set("_target", new GameObject("Bride target").transform)
            .Set("_walkingAnimation", new AnimationClip("Bride walk", 1f))
            .Set("_attackingAnimation", new AnimationClip("Bride attack", 1f))
            .Set("_screamSound", new AudioClip("Scream", 2f))
            .Set("_patrollingSound", new AudioClip("Sobbing", 4f))
            .GetComponent<Enemy>().Set("_viewDistance", 10f);

        Transform anchor = new GameObject("Lost soul anchor").transform;
        anchor.position = new Vector3(36f, 0f, 27f);
        EnemyGhost<LostSoulAI>("Lost soul", anchor.position, "Soul idle", "Soul attack")
            .Set("_target", EnemyPoint("Lost soul target", anchor.position))
            .Set("_anchor", anchor)
            .Set("_startAsleep", true)
            .Set("_idleAnimation", new AnimationClip("Soul idle", 1f))
            .Set("_attackAnimation", new AnimationClip("Soul attack", 1f));

        EnemyGhost<CroneAI>("Crone", new Vector3(-36f, 0f, -27f), "Crone idle", "Crone attack")
            .Set("_target", EnemyPoint("Crone target", new Vector3(-36f, 0f, -27f)))
            .Set("_idleAnimation", new AnimationClip("Crone idle", 1f))
            .Set("_attackingAnimation", new AnimationClip("Crone attack", 1f))
            .GetComponent<AIPath>().speed = 1.5f;

        Transform behind = EnemyPoint("Innocent target", new Vector3(-36f, 0f, 27f));
        InnocentAI innocent = EnemyGhost<InnocentAI>("Innocent", behind.position, "Innocent idle", "Innocent backing")
            .Set("_target", behind)
            .Set("_idleAnimation", new AnimationClip("Innocent idle", 1f))
            .Set("_backingAwayAnimation", new AnimationClip("Innocent backing", 1f))
            .Set("_whimperingSound", new AudioClip("Whimpering", 3f))
            .Set("_scaredSound", new AudioClip("Scared", 3f))
            .Set("_screamingSound", new AudioClip("Screaming", 3f));
        innocent.GetComponent<Enemy>().Set("_viewDistance", 8f);
        innocent.GetComponent<AIPath>().target = behind;
        innocent.GetComponent<AIPath>().turningSpeed = 0f;
    }

    /// <summary>
    /// A ghost tagged "Enemy" (layer 2, that of character controllers): its brain, Enemy with the named clips, AIPath,
    /// and a "Body" child whose trigger kills the player and whose renderer fades.
    /// </summary>
    private static T EnemyGhost<T>(string name, Vector3 position, params string[] clips) where T : MonoBehaviour
    {
        GameObject ghost = new GameObject(name) { tag = "Enemy", layer = 2 };
        ghost.transform.position = position;
        ghost.AddComponent<CharacterController>().bounds = new Bounds(position + Vector3.up, new Vector3(1f, 2f, 1f));
        ghost.AddComponent<AudioSource>().loop = true;
        Animation animation = ghost.AddComponent<Animation>();
        foreach (string clip in clips)
        {
            animation.AddClip(new AnimationClip(clip, 1f), clip);
        }
        ghost.AddComponent<Enemy>().Set("_animation", animation);
        Transform body = CemeteryChild(ghost, "Body", position);
        body.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Ghost"));
        CemeteryCollider(body.gameObject, new Vector3(1f, 2f, 1f), true);
        return ghost.AddComponent<T>();
    }

    /// <summary>
    /// A root with a child at each patrol point.
    /// </summary>
    private static Transform EnemyPoints(string name, params Vector3[] points)
    {
        GameObject parent = new GameObject(name);
        foreach (Vector3 p in points)
        {
            CemeteryChild(parent, name + " point", p);
        }
        return parent.transform;
    }

    private static Transform EnemyPoint(string name, Vector3 position)
    {
        Transform point = new GameObject(name).transform;
        point.position = position;
        return point;
    }

    /// <summary>
    /// The boss: the monster ("Monster"), the "BossController" with the monster and ragdoll prefabs, the posing copy
    /// and the lightning, two more graves in the monster's path, two conductor graves and the checkpoint.
    /// </summary>
    private static void Boss()
    {
        GameObject checkpoint = new GameObject("Checkpoint");
        checkpoint.transform.position = new Vector3(-4f, 0f, -8f);
        CemeteryCollider(checkpoint, new Vector3(2f, 4f, 2f), true);
        checkpoint.AddComponent<Checkpoint>();

        GameObject posing = new GameObject("Monster posing copy");
        EnemyModel(posing);
        GameObject ragdoll = new GameObject("Monster ragdoll") { isPrefab = true };
        CemeteryChild(CemeteryChild(ragdoll, "Armature", Vector3.zero).gameObject, "Spine1", Vector3.zero).gameObject.AddComponent<Rigidbody>();

        LightningBolt lightning = EnemyLightning("Boss lightning", new Vector3(0f, 40f, 0f), null);
        GameObject boss = new GameObject("BossController") { tag = "BossController" };
        boss.AddComponent<BossController>()
            .Set("_levelController", GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>())
            .Set("_monsterTarget", new GameObject("Monster target").transform)
            .Set("_monsterPrefab", EnemyMonster(true).transform)
            .Set("_ragdollPrefab", ragdoll.transform)
            .Set("_tempPrefab", posing.transform)
            .Set("_getUpFrontAnimation", new AnimationClip("Get up front", 2f))
            .Set("_getUpBackAnimation", new AnimationClip("Get up back", 2f))
            .Set("_lightning", lightning);

        GameObject monster = EnemyMonster(false);
        monster.GetComponent<MonsterAI>().Set("_walkSpeed", 1.5f);
        monster.transform.position = new Vector3(38f, 0f, -28f);
        monster.GetComponent<CharacterController>().bounds = new Bounds(monster.transform.position + Vector3.up, new Vector3(1.5f, 2f, 1.5f));

        CemeteryGrave("Grave 4", new Vector3(14f, 0f, -4f));
        CemeteryGrave("Grave 5", new Vector3(14f, 0f, 4f));
        EnemyConductor("Conductor 1", new Vector3(20f, 0f, -12f), lightning);
        EnemyConductor("Conductor 2", new Vector3(20f, 0f, 12f), lightning);
    }

    /// <summary>
    /// The monster (a scene object or the prefab it gets up as): MonsterAI, AIPath, a "Body" trigger that kills the
    /// player and the "monster" model with its clips and bones.
    /// </summary>
    private static GameObject EnemyMonster(bool prefab)
    {
        GameObject monster = new GameObject("Monster") { tag = "Monster", layer = 2, isPrefab = prefab };
        monster.AddComponent<CharacterController>().bounds = new Bounds(Vector3.up, new Vector3(1.5f, 2f, 1.5f));
        monster.AddComponent<AudioSource>().loop = true;
        AIPath path = monster.AddComponent<AIPath>();
        path.endReachedDistance = 0.5f;
        Animation animation = EnemyModel(monster);
        CemeteryCollider(CemeteryChild(monster, "Body", Vector3.zero).gameObject, new Vector3(1.5f, 3f, 1.5f), true);
        monster.AddComponent<MonsterAI>()
            .Set("_walkingAnimation", animation.GetClip("Monster walk"))
            .Set("_chargingAnimation", animation.GetClip("Monster charge"))
            .Set("_recoveringAnimation", animation.GetClip("Monster recover"))
            .Set("_rechargingAnimation", animation.GetClip("Monster recharge"))
            .Set("_walkingSound", new AudioClip("Monster steps", 2f))
            .Set("_chargingSound", new AudioClip("Monster charging", 2f))
            .Set("_startingChargeSound", new AudioClip("Monster roar", 2f))
            .Set("_rechargingSound", new AudioClip("Monster recharging", 2f))
            .Set("_deathSound", new AudioClip("Monster fall", 2f))
            .Set("_grumbleSound", new AudioClip("Monster grumble", 2f));
        return monster;
    }

    /// <summary>
    /// The "monster" model with its clips and the bone the get-up follows.
    /// </summary>
    private static Animation EnemyModel(GameObject monster)
    {
        Transform model = CemeteryChild(monster, "monster", monster.transform.position);
        CemeteryChild(CemeteryChild(model.gameObject, "Armature", model.position).gameObject, "Spine1", model.position + Vector3.up);
        Animation animation = model.gameObject.AddComponent<Animation>();
        foreach (string clip in new[] { "Monster walk", "Monster charge", "Monster recover", "Monster recharge", "Get up front", "Get up back" })
        {
            animation.AddClip(new AnimationClip(clip, clip.StartsWith("Get up") ? 2f : 1f), clip);
        }
        return animation;
    }

    /// <summary>
    /// A lightning bolt that waits to be begun: its emitter, sound, one target and end light.
    /// </summary>
    private static LightningBolt EnemyLightning(string name, Vector3 position, LightningBolt parent)
    {
        GameObject bolt = new GameObject(name);
        bolt.transform.position = position;
        bolt.AddComponent<ParticleEmitter>();
        bolt.AddComponent<AudioSource>().clip = new AudioClip("Lightning crackle", 1f);
        Light end = CemeteryChild(bolt, name + " end light", position).gameObject.AddComponent<Light>();
        end.enabled = false;
        LightningBolt lightning = bolt.AddComponent<LightningBolt>().Set("_autoStart", false).Set("_matchParent", false).Set("_parent", parent);
        lightning.targets = new[] { CemeteryChild(bolt, name + " target", new Vector3(position.x, 0f, position.z)) };
        lightning.endLights = new[] { end };
        lightning.zigs = 10;
        return lightning;
    }

    /// <summary>
    /// A conductor grave: its lightning target and bolt (fired by the boss lightning) charge a monster in range.
    /// </summary>
    private static void EnemyConductor(string name, Vector3 position, LightningBolt parent)
    {
        GraveProperties grave = CemeteryGrave(name, position).Set("_type", GraveType.Conductor);
        grave.gameObject.AddComponent<AudioSource>().clip = new AudioClip("Conductor hum", 2f);
        LightningBolt bolt = EnemyLightning(name + " lightning", position + new Vector3(0f, 6f, 0f), parent);
        grave.gameObject.AddComponent<Conductor>()
            .Set("_enemyController", GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>())
            .Set("_lightningTarget", bolt.targets[0])
            .Set("_lightningBolt", bolt)
            .Set("_range", 5f);
    }
}
