// The host's scenes: the cemetery's switches, gates, coffins, beacons, headstone camera, book, zoom zone, see-through object.
// North of the respawn point (x = -4, "Horizontal -1"): a switch (z = 6) for the gate west of it, two switches (z = 10
// and 13) for the combination gate west of them, a stone coffin (z = 19) holding the key of the locked gate (z = 25)
// and a ghost (risen on Hard);
// east of that gate ("Vertical 1"): two beacons (x = 4 and 12) and a zoom zone (x = 22); west of it ("Vertical -1"): two
// trees (x = -13 and -18) that fade while they hide Diggy from the camera, a sign with a help page (x = -24) and a
// book stand with a 3D book (x = -30). The graves' own cameras and looking lights (Cemetery) serve Look.
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    private static void AddProps(GameObject root, string level)
    {
        // Diggy's pushing and torch-lighting animations.
        LevelController levelController = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
        Animation diggy = ((Transform)typeof(LevelController).GetField("_playerPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(levelController)).animation;
        diggy.AddClip(new AnimationClip("Pushing", 3f), "Pushing");
        diggy.AddClip(new AnimationClip("LightingTorch", 2.5f), "LightingTorch");

        // A switch and the gate it opens.
        PropSwitch<Switch>("Switch", new Vector3(-4f, 0f, 6f), PropGate<SwitchTarget>("Switch gate", "SwitchGate", new Vector3(-10f, 0f, 6f)));

        // Two switches that open their gate when both are on.
        Transform combinationGate = PropGate<MultiSwitchTarget>("Combination gate", "SwitchGate", new Vector3(-10f, 0f, 12f));
        combinationGate.GetComponent<MultiSwitchTarget>().Set("_requiredStates", new[] { true, true });
        PropSwitch<MultiSwitch>("Switch 0", new Vector3(-4f, 0f, 10f), combinationGate).Set("_id", 0);
        PropSwitch<MultiSwitch>("Switch 1", new Vector3(-4f, 0f, 13f), combinationGate).Set("_id", 1);

        // A stone coffin holding the key of the locked gate, and the ghost that rises from it (on Hard).
        Collectable key = CemeteryCollectable("Crypt key", Collectable.CollectableType.Key, false, true);
        GameObject coffin = new GameObject("Stone coffin") { tag = "Grave", layer = 12 };
        coffin.transform.position = new Vector3(-4f, 0f, 19f);
        CemeteryCollider(coffin, new Vector3(3f, 2f, 2f), true);
        coffin.AddComponent<AudioSource>().clip = new AudioClip("Stone grinding", 2f);
        Transform lid = CemeteryChild(coffin, "Lid", coffin.transform.position);
        Transform light = CemeteryLook(coffin);
        Transform ghost = EnemyGhost<LostSoulAI>("Coffin ghost", coffin.transform.position, "Soul idle", "Soul attack")
            .Set("_target", new GameObject("Coffin ghost target").transform)
            .Set("_anchor", EnemyPoint("Coffin ghost anchor", coffin.transform.position))
            .Set("_idleAnimation", new AnimationClip("Soul idle", 1f))
            .Set("_attackAnimation", new AnimationClip("Soul attack", 1f))
            .transform;
        ghost.gameObject.isPrefab = true;
        coffin.AddComponent<GraveProperties>()
            .Set("_contents", new System.Collections.Generic.List<Collectable> { key })
            .Set("_spawnGhost", ghost)
            .Set("_type", GraveType.StoneCoffin)
            .Set("_lookingSpotlight", light);
        coffin.AddComponent<OpenStoneCoffin>()
            .Set("_lid", lid)
            .Set("_treasureFoundSound", new AudioClip("Treasure found", 1f));
        Transform lockedGate = PropGate<KeyTarget>("Crypt gate", "LockedGate", new Vector3(-4f, 0f, 25f));
        lockedGate.GetComponent<AudioSource>().clip = new AudioClip("Unlock", 1f);
        lockedGate.GetComponent<KeyTarget>()
            .Set("_openAnimation", lockedGate.animation.GetClip("Open"))
            .Set("_key", key)
            .Set("_triggerMusic", TriggerMusic.Maybe);

        // Two beacons, each with its torch.
        PropBeacon("Beacon 1", new Vector3(4f, 0f, 25f));
        PropBeacon("Beacon 2", new Vector3(12f, 0f, 25f));

        // A sign whose help shows when Diggy comes near, and a book stand whose 3D book opens the same way.
        Transform sign = new GameObject("Sign").transform;
        sign.position = new Vector3(-24f, 0f, 25f);
        sign.gameObject.AddComponent<ShowBook>()
            .Set("_trigger", sign)
            .Set("_triggerDistance", 3f)
            .Set("_background", CemeteryTexture("Help"));
        Transform stand = new GameObject("Book stand").transform;
        stand.position = new Vector3(-30f, 0f, 25f);
        Book(stand.gameObject, "Help page")
            .Set("_triggeredByObject", true)
            .Set("_triggers", new[] { stand })
            .Set("_triggerDistance", 3f);

        // A zoom zone: the camera pulls back to 40 inside it.
        GameObject zone = new GameObject("Zoom zone") { tag = "ZoomZone" };
        zone.transform.position = new Vector3(22f, 0f, 25f);
        CemeteryCollider(zone, new Vector3(8f, 4f, 8f), true);
        zone.AddComponent<ZoomZone>().Set("_distance", 40f).Set("_height", 40f);

        // Two trees side by side that fade while they hide Diggy from the main camera.
        GameObject.FindGameObjectWithTag("MainCamera").AddComponent<TransparencyController>().Set("_shader", Shader.Find("Transparent/Diffuse"));
        for (int i = 0; i < 2; i++)
        {
            GameObject tree = new GameObject("Tree " + (i + 1));
            tree.transform.position = new Vector3(-13f - 5f * i, 0f, 25f);
            CemeteryCollider(tree, new Vector3(2f, 6f, 6f), false);
            tree.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
            tree.AddComponent<TransparencyObject>();
        }
    }

    /// <summary>
    /// A gate of the target type (SwitchTarget, MultiSwitchTarget or KeyTarget) with its trigger, sounds and two-second
    /// "Open" and "Close" animations.
    /// </summary>
    private static Transform PropGate<T>(string name, string tag, Vector3 position) where T : MonoBehaviour
    {
        GameObject gate = new GameObject(name) { tag = tag };
        gate.transform.position = position;
        CemeteryCollider(gate, new Vector3(4f, 4f, 2f), true);
        gate.AddComponent<AudioSource>();
        Animation animation = gate.AddComponent<Animation>();
        animation.AddClip(new AnimationClip("Open", 2f), "Open");
        animation.AddClip(new AnimationClip("Close", 2f), "Close");
        T target = gate.AddComponent<T>();
        if (!(target is KeyTarget))
        {
            target.Set("_OnAnimation", animation.GetClip("Open"))
                .Set("_OffAnimation", animation.GetClip("Close"))
                .Set("_OnSound", new AudioClip("Gate opening", 2f))
                .Set("_OffSound", new AudioClip("Gate closing", 2f));
        }
        target.Set("_lockedSound", new AudioClip("Gate locked", 1f));
        return gate.transform;
    }

    /// <summary>
    /// A lever of the switch type that works the gate.
    /// </summary>
    private static T PropSwitch<T>(string name, Vector3 position, Transform gate) where T : Switch
    {
        GameObject lever = new GameObject(name) { tag = "Switch" };
        lever.transform.position = position;
        CemeteryCollider(lever, new Vector3(2f, 2f, 2f), true);
        Animation animation = lever.AddComponent<Animation>();
        animation.AddClip(new AnimationClip("Turn_On", 0.5f), "Turn_On");
        animation.AddClip(new AnimationClip("Turn_Off", 0.5f), "Turn_Off");
        return lever.AddComponent<T>()
            .Set("_targetObjects", new[] { gate })
            .Set("_sound", new AudioClip("Lever", 0.5f))
            .Set("_stuckSound", new AudioClip("Lever stuck", 0.5f));
    }

    /// <summary>
    /// An unlit beacon: its trigger, the area it keeps safe when lit (layer 2, or 14 when lit) and its torch.
    /// </summary>
    private static void PropBeacon(string name, Vector3 position)
    {
        GameObject beacon = new GameObject(name) { tag = "SafeZone" };
        beacon.transform.position = position;
        beacon.transform.LookAt(position - Vector3.right);
        CemeteryCollider(beacon, new Vector3(6f, 4f, 6f), true).bounds = new Bounds(position, new Vector3(6f, 4f, 6f));
        beacon.AddComponent<AudioSource>().clip = new AudioClip("Beacon fire", 5f);
        Transform area = CemeteryChild(beacon, "Safe area", position);
        area.gameObject.layer = 2;
        area.gameObject.AddComponent<Collider>().bounds = new Bounds(position + new Vector3(0f, 2f, 0f), new Vector3(8f, 4f, 8f));
        Transform flame = CemeteryChild(beacon, "Torch", position + new Vector3(0f, 4f, 0f));
        flame.gameObject.AddComponent<ParticleSystem>();
        flame.gameObject.AddComponent<MatchParentRotation>();
        TorchLight torch = flame.gameObject.AddComponent<TorchLight>()
            .Set("_flame", flame.GetComponent<ParticleSystem>())
            .Set("_light", flame.gameObject.AddComponent<Light>());
        beacon.AddComponent<SafeZone>()
            .Set("_enabledSound", new AudioClip("Beacon lit", 1f))
            .Set("_torches", new[] { torch })
            .Set("_area", area);
    }
}
