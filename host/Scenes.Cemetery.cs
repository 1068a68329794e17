// The host's scenes: one plain cemetery for every level of the levels file.
// The follow camera looks along +x, so "Vertical 1" walks toward +x and "Horizontal 1" toward -z. The player is
// spawned at x = -24 outside the gates (x = -12) and walked in to the respawn point (x = -4); the graves lie at
// x = 6 and the exit outside the gates at x = -20.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// A plain cemetery for the level: the level controller, the player, graves, gates and exit; then the props
    /// (AddProps) and enemies (AddEnemies) of the other parts.
    /// </summary>
    private static void Cemetery(string level)
    {
        // Root object of the scene; AddProps, AddEnemies and BonusExtras all receive it at the end
        // of this method.
        GameObject root = new GameObject("Cemetery");
        // Only this one TriggerMessages is added, and its Update scans every collider in the
        // scene. The triggers built below (gates, exit, graves, the way in, the bonus cutscene
        // trigger) get their enter, stay and exit messages through it.
        root.AddComponent<TriggerMessages>();

        // Sound sources found by tag.
        GameObject music = new GameObject("Music") { tag = "Music" };
        // The music source is set not to loop. MusicController gets one music clip and two ambient
        // clips; each Set call returns the component, so the calls chain.
        music.AddComponent<AudioSource>().loop = false;
        music.AddComponent<MusicController>()
            .Set("_music", new[] { new AudioClip("Music", 60f) })
            .Set("_ambient", new[] { new AudioClip("Ambient 1", 60f), new AudioClip("Ambient 2", 60f) });
        // Kept in a variable because the SoundEffectController further down is handed this same
        // source.
        GameObject effects = new GameObject("SoundEffects") { tag = "SoundEffects" };
        AudioSource effectsSource = effects.AddComponent<AudioSource>();
        // LevelIntro looks up this "Dialogue" tag with FindGameObjectWithTag. It is called inside
        // the LevelController setup below, so this object has to exist before that point.
        new GameObject("Dialogue") { tag = "Dialogue" }.AddComponent<AudioSource>();
        // Enemies are told to keep at least 10 units away when spawning; AddEnemies runs after
        // this object exists.
        new GameObject("EnemyController") { tag = "EnemyController" }.AddComponent<EnemyController>()
            .Set("_ghostSpawnedSound", new AudioClip("Ghost spawned", 1f))
            .Set("_minSpawnDistance", 10);

        // The main camera, placed where the follow camera puts it at the respawn point.
        GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        // Set 30 units behind the respawn point along x and 30 units up. The look direction is
        // (30, -30, 0), so the camera faces +x, pitched down 45 degrees.
        mainCamera.transform.position = new Vector3(-34f, 30f, 0f);
        // The look target is the respawn point at (-4, 0, 0) below.
        mainCamera.transform.LookAt(new Vector3(-4f, 0f, 0f));
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<AudioSource>();
        // Menu receives this CameraFade later through GetComponent, so it has to be added here.
        mainCamera.AddComponent<CameraFade>();
        mainCamera.AddComponent<Notification>();
        mainCamera.AddComponent<ShowFoundTreasure>();

        // The flyover: three nodes, the last one the end point (moved to the main camera's pose at start).
        GameObject flyover = new GameObject("FlyoverCamera") { tag = "FlyoverCamera" };
        // Kept for the LevelController's `_flyoverCamera`.
        Camera flyoverCamera = flyover.AddComponent<Camera>();
        GameObject spline = new GameObject("Flyover nodes");
        Transform end = null;
        // The third position, (-34, 30, 0), is the same as the main camera's position above, so
        // the flyover ends on the main camera's pose.
        foreach (Vector3 p in new[] { new Vector3(30f, 25f, -30f), new Vector3(0f, 35f, 0f), new Vector3(-34f, 30f, 0f) })
        {
            // After the loop, `end` holds the last node created. That node becomes the
            // LevelController's `_flyoverEndPoint`.
            end = new GameObject("Node").transform;
            // Each node is parented under the spline root, which is what SplineController is given
            // as `_splineRoot`.
            end.parent = spline.transform;
            end.position = p;
        }
        // Kept for the LevelController's `_flyoverController`. The flight is set to last 6
        // seconds.
        SplineController flyoverController = flyover.AddComponent<SplineController>()
            .Set("_splineRoot", spline)
            .Set("_duration", 6f);

        // The ground: one terrain of two surfaces (grass, then gravel from x = 0 on).
        GameObject ground = new GameObject("Terrain");
        // With the 100-unit size below, the terrain spans x and z from -50 to 50, centred on the
        // origin.
        ground.transform.position = new Vector3(-50f, 0f, -50f);
        TerrainData terrainData = new TerrainData { size = new Vector3(100f, 10f, 100f) };
        // A 2 x 2 alphamap: each sample covers a 50 x 50 unit quarter of the terrain.
        terrainData.alphamapResolution = 2;
        // Indexed [z, x, layer]: two rows, two columns and two surface layers, all starting at
        // weight 0.
        float[,,] splat = new float[2, 2, 2];
        for (int z = 0; z < 2; z++)
        {
            // In every row, the x = 0 column (world x from -50 to 0) is fully layer 0, grass.
            splat[z, 0, 0] = 1f;
            // The x = 1 column (world x from 0 to 50) is fully layer 1, gravel. This order matches
            // index 0 grass and 1 gravel in the SurfaceController arrays below.
            splat[z, 1, 1] = 1f;
        }
        terrainData.SetAlphamaps(0, 0, splat);
        // The terrain data is complete before the Terrain component is given it.
        ground.AddComponent<Terrain>().terrainData = terrainData;

        // Points, gates and exit.
        Transform spawn = new GameObject("Spawn", typeof(Waypoint)).transform;
        // Outside the gates (x = -12), facing +x toward the origin.
        spawn.position = new Vector3(-24f, 0f, 0f);
        spawn.LookAt(new Vector3(0f, 0f, 0f));
        // Tagged "Respawn" as well as being passed to the LevelController.
        Transform respawn = new GameObject("Respawn", typeof(Waypoint)) { tag = "Respawn" }.transform;
        respawn.position = new Vector3(-4f, 0f, 0f);
        // Faces the first grave at x = 6.
        respawn.LookAt(new Vector3(6f, 0f, 0f));

        // Tagged "Gates" as well as being passed to the LevelController as `_mainGates`.
        GameObject gates = new GameObject("Gates") { tag = "Gates" };
        gates.transform.position = new Vector3(-12f, 0f, 0f);
        // A trigger box at the gates spanning x -13 to -11, y 0 to 4 and z -5 to 5. It starts
        // disabled.
        CemeteryCollider(gates, new Vector3(2f, 4f, 10f), true).enabled = false;
        // Undoes the layer 2 that CemeteryCollider just set for a trigger. The gates stay on layer
        // 0, which the grid graph's collision mask below still includes.
        gates.layer = 0;
        gates.AddComponent<AudioSource>();
        Animation gatesAnimation = gates.AddComponent<Animation>();
        gatesAnimation.AddClip(new AnimationClip("Gates opening", 2f), "Gates opening");
        gatesAnimation.AddClip(new AnimationClip("Gates closing", 2f), "Gates closing");
        // The opening clip is the animation's default clip.
        gatesAnimation.clip = gatesAnimation.GetClip("Gates opening");
        // The same clip objects are fetched back from the Animation, so MainGates holds the
        // instances the Animation owns.
        MainGates mainGates = gates.AddComponent<MainGates>()
            .Set("_openingSound", new AudioClip("Gates opening", 2f))
            .Set("_closingSound", new AudioClip("Gates closing", 2f))
            .Set("_lockedSound", new AudioClip("Gates locked", 1f))
            .Set("_openingAnimation", gatesAnimation.GetClip("Gates opening"))
            .Set("_closingAnimation", gatesAnimation.GetClip("Gates closing"));

        // The exit sits outside the gates, between the spawn point (-24) and the gates (-12).
        GameObject exit = new GameObject("Exit");
        exit.transform.position = new Vector3(-20f, 0f, 0f);
        // The exit's trigger box starts disabled and, unlike the gates, stays on layer 2.
        CemeteryCollider(exit, new Vector3(2f, 4f, 10f), true).enabled = false;
        exit.AddComponent<Exit>()
            .Set("_endSound", new AudioClip("Level end", 3f))
            .Set("_awardIcon", CemeteryTexture("award"))
            .Set("_secretTreasureIcon", CemeteryTexture("lost key"))
            .Set("_easyIcon", CemeteryTexture("Easy crown"))
            .Set("_mediumIcon", CemeteryTexture("Normal crown"))
            .Set("_hardIcon", CemeteryTexture("Hard crown"));

        // Collectables: the needed key and a treasure in the first grave, a map piece in each other grave, the
        // assembled map, and a piece of junk that the level puts into a random grave.
        Collectable key = CemeteryCollectable("Gate key", Collectable.CollectableType.Key, true, true);
        // Only the key above is created with `needed` true; this treasure and every later
        // collectable pass false.
        Collectable ring = CemeteryCollectable("Gold ring", Collectable.CollectableType.Treasure, false, true);
        Collectable piece1 = CemeteryCollectable("Map piece 1", Collectable.CollectableType.MapPiece, false, true);
        Collectable piece2 = CemeteryCollectable("Map piece 2", Collectable.CollectableType.MapPiece, false, true);
        // Typed MapPiece like the two pieces, but it goes into no grave; it is the
        // LevelController's `_completedMap`.
        Collectable map = CemeteryCollectable("Treasure map", Collectable.CollectableType.MapPiece, false, true);
        // The only collectable built with `isFixed` false. Its result is not kept here.
        CemeteryCollectable("Old boot", Collectable.CollectableType.Junk, false, false);
        // Given to the SecretTreasureController below rather than to a grave.
        Collectable lostKey = CemeteryCollectable("Lost key", Collectable.CollectableType.SecretTreasure, false, true);
        // Holds the key and the ring. `_triggerRain` is true only for "03. Level 3"; for every
        // other level it is false.
        CemeteryGrave("Grave 1", new Vector3(6f, 0f, 0f), key, ring).Set("_triggerMusic", TriggerMusic.Always).Set("_triggerRain", level == "03. Level 3");
        // Eight units to the +z side of the first grave.
        CemeteryGrave("Grave 2", new Vector3(6f, 0f, 8f), piece1);
        // Eight units to the -z side, so the three graves form a row at x = 6.
        CemeteryGrave("Grave 3", new Vector3(6f, 0f, -8f), piece2);

        // The level: controller, weather, menu, HUD, inventory, sounds, surfaces, zooms and the secret treasure.
        // It rains from the start in the boss level, after a delay and in fog in the second level, and from the first
        // stroke into the first grave in the third level.
        GameObject rain = new GameObject("Rain") { tag = "Rain" };
        // The rain sound's clip is set to loop.
        AudioSource rainSound = rain.AddComponent<AudioSource>();
        rainSound.clip = new AudioClip("Rain", 60f);
        rainSound.loop = true;
        // Active at build only in "18. Pentergram"; in every other level the rain object starts
        // inactive.
        rain.SetActive(level == "18. Pentergram");
        GameObject lightning = new GameObject("Lightning");
        // The lightning light starts disabled. WeatherController is given this Light further down.
        lightning.AddComponent<Light>().enabled = false;
        lightning.AddComponent<ShadowVolumeSource>();

        // In the second level's fog the lamp by the gates and Diggy's lantern flicker.
        Transform player = CemeteryPlayer();
        // Only "02. Level 2" gets the flickering lamp and lantern, matching the fog setting given
        // to WeatherController.
        if (level == "02. Level 2")
        {
            // The lamp is a child of the gates at (-12, 3, 6). Each AddComponent returns the new
            // component, and `.gameObject` steps back to the lamp, so one object ends up with both
            // the Light and the FlickerLight.
            CemeteryChild(gates, "Lamp", new Vector3(-12f, 3f, 6f)).gameObject.AddComponent<Light>().gameObject.AddComponent<FlickerLight>().Set("_enabled", true);
            // Relies on the path CemeteryPlayer builds: a "Hand" child holding a "Lantern" child.
            Transform lantern = player.Find("Hand/Lantern");
            // The lantern already has a Light from CemeteryPlayer; FlickerLantern is pointed at
            // that same light.
            lantern.gameObject.AddComponent<FlickerLantern>().Set("_enabled", true).Set("_light", lantern.GetComponent<Light>());
        }

        // Tagged "Level"; BonusExtras finds the LevelController through this tag.
        GameObject levelObject = new GameObject("Level") { tag = "Level" };
        levelObject.AddComponent<AudioSource>();
        // The intro conversations exist only for "01. Digging 101"; every other level gets an
        // empty array. LevelIntro relies on the "Dialogue" object created above.
        LevelController levelController = levelObject.AddComponent<LevelController>()
            .Set("_audioListener", new GameObject("Audio listener").transform)
            .Set("_playerPrefab", player)
            .Set("_spawnPoint", spawn)
            .Set("_respawnPoint", respawn)
            .Set("_mainGates", mainGates)
            .Set("_exit", exit.transform)
            .Set("_mainCamera", mainCamera.GetComponent<Camera>())
            .Set("_flyoverController", flyoverController)
            .Set("_flyoverCamera", flyoverCamera)
            .Set("_flyoverEndPoint", end)
            .Set("_ambiantColour", new Color(0.2f, 0.2f, 0.3f))
            .Set("_skybox", new Material(Shader.Find("Skybox")))
            .Set("_completedMap", map)
            .Set("_desecratedSound", new AudioClip("Desecrated", 2f))
            .Set("_completedSound", new AudioClip("Completed", 2f))
            .Set("_gameOverSound", new AudioClip("Game over", 3f))
            .Set("_delayMusic", 2f)
            .Set("_conversations", level == "01. Digging 101" ? LevelIntro(mainCamera.GetComponent<Camera>()) : new ConversationController[0])
            .Set("_torches", new TorchLight[0])
            .Set("_tullyTips", new[] { "Dig up the key to open the gates." });
        // Only the "Bonus" level gets a bonus book. Its holder is a plain scene object, unlike the
        // handbook prefab below.
        if (level == "Bonus")
        {
            levelController
                .Set("_bonusBook", Book(new GameObject("Bonus book"), "Bonus page"))
                .Set("_bonusLockedSound", new AudioClip("Bonus locked", 1f));
        }
        // In "02. Level 2" the rain is delayed and there is fog; the 20-second delay is set for
        // every level.
        levelObject.AddComponent<WeatherController>()
            .Set("_rain", rain.transform)
            .Set("_rainEmitter", rain.AddComponent<ParticleEmitter>())
            .Set("_splashEmitter", CemeteryChild(rain, "Splashes", Vector3.zero).gameObject.AddComponent<ParticleEmitter>())
            .Set("_fogClounds", new GameObject("Fog clouds").AddComponent<ParticleSystem>())
            .Set("_lightningColour", new Color(0.8f, 0.8f, 1f))
            .Set("_lightningLight", lightning.GetComponent<Light>())
            .Set("_thunderSound", new AudioClip("Thunder", 3f))
            .Set("_thunderSoundLong", new AudioClip("Thunder long", 6f))
            .Set("_delayedStart", level == "02. Level 2")
            .Set("_delaySeconds", 20f)
            .Set("_fog", level == "02. Level 2");
        // The handbook holder is flagged as a prefab. Book returns the Show3DBook, so `.transform`
        // yields the holder's transform.
        levelObject.AddComponent<Menu>()
            .Set("_selectedIcon", CemeteryTexture(">"))
            .Set("_bookControllerPrefab", Book(new GameObject("Handbook") { isPrefab = true }, "Page").Set("_onlyShowOnce", false).transform)
            .Set("_bookParent", mainCamera.transform)
            .Set("_cameraFade", mainCamera.GetComponent<CameraFade>())
            .Set("_audioSource", levelObject.GetComponent<AudioSource>())
            .Set("_moveSound", new AudioClip("Menu move", 0.2f));
        levelObject.AddComponent<HUD>()
            .Set("_lifeIcon", CemeteryTexture("life"))
            .Set("_noLifeIcon", CemeteryTexture("no life"))
            .Set("_timeIcon", CemeteryTexture("clock"))
            .Set("_monsterLife", CemeteryTexture("monster life"))
            .Set("_monsterNoLife", CemeteryTexture("monster no life"))
            .Set("_monsterCharging", new Texture[] { CemeteryTexture("charging") });
        levelObject.AddComponent<Inventory>()
            .Set("_background", CemeteryTexture("inventory"))
            .Set("_tick", CemeteryTexture("tick"))
            .Set("_levelController", levelController);
        // The final `.enabled = false` applies to the component returned by the chain, so the
        // sound effects start switched off.
        levelObject.AddComponent<SoundEffectController>()
            .Set("_audioSource", effectsSource)
            .Set("_soundEffects", new[] { new AudioClip("Owl", 2f), new AudioClip("Wolf", 3f) })
            .enabled = false;
        // Each array holds two entries, index 0 grass and 1 gravel, matching the terrain's two
        // layers. For example, on gravel the dirt particles are on and the leaf particles off.
        levelObject.AddComponent<SurfaceController>()
            .Set("_walkingSounds", new[] { new AudioClip("Grass walk", 1f), new AudioClip("Gravel walk", 1f) })
            .Set("_runningSounds", new[] { new AudioClip("Grass run", 1f), new AudioClip("Gravel run", 1f) })
            .Set("_wetWalkingSounds", new[] { new AudioClip("Wet grass walk", 1f), new AudioClip("Wet gravel walk", 1f) })
            .Set("_wetRunningSounds", new[] { new AudioClip("Wet grass run", 1f), new AudioClip("Wet gravel run", 1f) })
            .Set("_dirtParticles", new[] { false, true })
            .Set("_leafParticles", new[] { true, false })
            .Set("_splashParticles", new[] { true, true });
        levelObject.AddComponent<ZoomZoneController>();

        GameObject secret = new GameObject("Secret treasure");
        // The secret treasure object is parented under the level object.
        secret.transform.parent = levelObject.transform;
        GameObject spots = new GameObject("Secret spots");
        // The two candidate spots lie beyond the graves at x = 20, 12 units to either side in z.
        foreach (Vector3 p in new[] { new Vector3(20f, 0f, 12f), new Vector3(20f, 0f, -12f) })
        {
            Transform spot = new GameObject("Spot").transform;
            spot.parent = spots.transform;
            spot.position = p;
        }
        // SecretTreasureController gets the lost key as its contents, the spot prefab, and the
        // root whose children are the candidate spots.
        secret.AddComponent<SecretTreasureController>()
            .Set("_contents", lostKey)
            .Set("_secretTreasurePrefab", CemeterySecretSpot())
            .Set("_possibleLocationsRoot", spots.transform);

        // Pathfinding over the cemetery; the player's layer 8, triggers' 2 and graves' 12 do not block.
        GameObject pathfinding = new GameObject("Pathfinding") { tag = "Pathfinding" };
        // Tagged "Pathfinding" as well.
        AstarPath astar = pathfinding.AddComponent<AstarPath>();
        // An 80 x 60 grid of 1-unit nodes centred on the origin covers x -40 to 40 and z -30 to
        // 30. The mask is every layer except 2, 8 and 12: (4 | 256 | 4096) = 4356, then inverted.
        astar.graphs = new NavGraph[] { new GridGraph { center = new Vector3(0f, 0f, 0f), width = 80, depth = 60, nodeSize = 1f, collisionMask = ~((1 << 2) | (1 << 8) | (1 << 12)) } };

        // The way in, from outside the gates to the first grave (x = -16 to 10, z = -2 to 2): a "Bounds" area that paths
        // avoid but can cross.
        pathfinding.AddComponent<PathfinderRouting>();
        // Paths look for this "Bounds" tag.
        GameObject bounds = new GameObject("Way in") { tag = "Bounds" };
        bounds.transform.position = new Vector3(-3f, 0f, 0f);
        // Centred at x = -3 with a width of 26, it spans x -16 to 10, z -2 to 2 and y 0 to 4. As a
        // trigger it moves to layer 2, which the grid ignores.
        CemeteryCollider(bounds, new Vector3(26f, 4f, 4f), true);

        // The walls either side of the gates, merged into one mesh.
        foreach (float z in new[] { -17.5f, 17.5f })
        {
            // Each wall carries the "Walls" tag that CombineTags is given below.
            GameObject wall = new GameObject("Wall") { tag = "Walls" };
            // The walls meet the gates' x. Their z of ±17.5 lies outside the gates' trigger, which
            // only reaches z ±5.
            wall.transform.position = new Vector3(-12f, 0f, z);
            // The mesh is new and empty.
            wall.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            wall.AddComponent<MeshRenderer>();
        }
        // The combiner object is named "Walls" but is not tagged, so it does not match its own
        // tag.
        new GameObject("Walls").AddComponent<CombineTags>().Set("_tag", "Walls");

        // Props and enemies are added only after everything above exists. The "Bonus" extras come
        // last because BonusExtras looks up "Main Camera" and the "Level" tag.
        AddProps(root, level);
        AddEnemies(root, level);
        if (level == "Bonus") BonusExtras(root);
    }

    /// <summary>
    /// A box collider of the size around the object's position (a trigger on the Ignore Raycast layer).
    /// </summary>
    private static Collider CemeteryCollider(GameObject go, Vector3 size, bool trigger)
    {
        // Every box made here is a plain Collider whose bounds are set directly.
        Collider collider = go.AddComponent<Collider>();
        collider.isTrigger = trigger;
        // The box is raised by half its height so it sits on the ground. For example, gates at
        // (-12, 0, 0) with size (2, 4, 10) give a centre of (-12, 2, 0), spanning y 0 to 4.
        collider.bounds = new Bounds(go.transform.position + new Vector3(0f, size.y * 0.5f, 0f), size);
        // Only triggers still on layer 0 move to layer 2. An object given a layer earlier, such as
        // a grave on 12, keeps it.
        if (trigger && go.layer == 0)
        {
            go.layer = 2;
        }
        return collider;
    }

    private static Texture2D CemeteryTexture(string name)
    {
        // A 1 x 1 texture that carries only the given name.
        return new Texture2D(1, 1) { name = name };
    }

    private static Collectable CemeteryCollectable(string name, Collectable.CollectableType type, bool needed, bool isFixed)
    {
        // Tagged "Collectable".
        GameObject go = new GameObject(name) { tag = "Collectable" };
        // The name doubles as the texture name and the description, and every collectable is worth
        // 10.
        return go.AddComponent<Collectable>()
            .Set("_name", name)
            .Set("_texture", CemeteryTexture(name))
            .Set("_description", name)
            .Set("_value", 10f)
            .Set("_needed", needed)
            .Set("_type", type)
            .Set("_fixed", isFixed);
    }

    /// <summary>
    /// A grave (layer 12) whose trigger box lies in front of its headstone, with its ground, cover, headstone, the
    /// light for looking at it and a grave camera.
    /// </summary>
    private static GraveProperties CemeteryGrave(string name, Vector3 position, params Collectable[] contents)
    {
        // Graves are on layer 12, which the grid graph's mask leaves out.
        GameObject grave = new GameObject(name) { tag = "Grave", layer = 12 };
        grave.transform.position = position;
        // A 3 x 2 x 2 trigger centred on the grave position, spanning x ±1.5 around it. The grave
        // is already on layer 12, so CemeteryCollider keeps that layer.
        CemeteryCollider(grave, new Vector3(3f, 2f, 2f), true);
        CemeteryGround(grave, position);
        CemeteryChild(grave, "Cover", position).gameObject.AddComponent<MeshRenderer>();
        // The headstone is 2 units further along +x than the grave.
        Transform headstone = CemeteryChild(grave, "Tombstone", position + new Vector3(2f, 0f, 0f));
        // Layer 15 is not excluded from the grid graph, so the headstone's solid box counts for
        // pathfinding.
        headstone.gameObject.layer = 15;
        headstone.gameObject.AddComponent<Tombstone>();
        // A solid 0.5-unit-thick box spanning x from 1.75 to 2.25 past the grave position, just
        // outside the grave's trigger.
        CemeteryCollider(headstone.gameObject, new Vector3(0.5f, 2f, 2f), false);
        // The contents list is copied from the params array, so graves called with no collectables
        // get an empty list.
        return grave.AddComponent<GraveProperties>()
            .Set("_contents", new List<Collectable>(contents))
            .Set("_lookingSpotlight", CemeteryLook(grave));
    }

    /// <summary>
    /// The grave's ground, which sinks and darkens as it is dug.
    /// </summary>
    private static void CemeteryGround(GameObject grave, Vector3 position)
    {
        // The ground child sits exactly at the grave's position.
        Transform ground = CemeteryChild(grave, "Ground", position);
        ground.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
        Animation animation = ground.gameObject.AddComponent<Animation>();
        // The clip is made the default clip and is also registered under its name, so it can be
        // played either way.
        animation.clip = new AnimationClip("Ground digging", 1f);
        animation.AddClip(animation.clip, "Ground digging");
    }

    /// <summary>
    /// The light for looking at the grave, and the grave camera beside it.
    /// </summary>
    private static Transform CemeteryLook(GameObject grave)
    {
        Vector3 position = grave.transform.position;
        // The light is 3 units toward -x and 3 units up from the grave.
        Transform look = CemeteryChild(grave, "Looking light", position + new Vector3(-3f, 3f, 0f));
        // The light, its shadow source and its Bob all start disabled.
        look.gameObject.AddComponent<Light>().enabled = false;
        look.gameObject.AddComponent<ShadowVolumeSource>().enabled = false;
        look.gameObject.AddComponent<Bob>().enabled = false;
        // The grave camera is 3 units toward -x and 2 units up, and starts disabled. It is not
        // returned, so it is reached only as a child of the grave.
        CemeteryChild(grave, "Grave camera", position + new Vector3(-3f, 2f, 0f)).gameObject.AddComponent<Camera>().enabled = false;
        // Only the light is returned; it becomes the grave's `_lookingSpotlight`.
        return look;
    }

    private static Transform CemeteryChild(GameObject parent, string name, Vector3 position)
    {
        Transform child = new GameObject(name).transform;
        // The parent is set first, then the world position.
        child.parent = parent.transform;
        child.position = position;
        return child;
    }

    /// <summary>
    /// The player prefab: Diggy with his controller, animations, footsteps, lantern in hand, camera, digging
    /// meter, intro autopilot and death.
    /// </summary>
    private static Transform CemeteryPlayer()
    {
        // Layer 8 is one of the layers the grid graph ignores. The object is flagged as a prefab,
        // matching its use as `_playerPrefab`.
        GameObject player = new GameObject("Diggy") { tag = "Player", layer = 8, isPrefab = true };
        Animation animation = player.AddComponent<Animation>();
        foreach (string clip in new[] { "Idle", "Walk", "Run", "Crouch_Idle", "Crouch_Walk" })
        {
            // Only these five movement clips loop; the three digging clips below use their default
            // wrap mode.
            animation.AddClip(new AnimationClip(clip, 1f) { wrapMode = WrapMode.Loop }, clip);
        }
        // The three digging clips last 1.2 s, 1 s and 1.6 s.
        animation.AddClip(new AnimationClip("Starting_Digging", 1.2f), "Starting_Digging");
        animation.AddClip(new AnimationClip("Digging", 1f), "Digging");
        animation.AddClip(new AnimationClip("Stopping_Digging", 1.6f), "Stopping_Digging");
        player.AddComponent<AudioSource>().clip = new AudioClip("Footsteps", 0.5f);
        CharacterController controller = player.AddComponent<CharacterController>();
        // A 1 x 2 x 1 box spanning y 0 to 2 around the origin, where the prefab is built.
        controller.bounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
        GameObject particles = new GameObject("Particles");
        // One "Particles" child ends up with four ParticleSystems: three for DiggyController and
        // one for DigGrave.
        particles.transform.parent = player.transform;
        player.AddComponent<DiggyController>()
            .Set("_idleAnimation", animation.GetClip("Idle"))
            .Set("_walkAnimation", animation.GetClip("Walk"))
            .Set("_runAnimation", animation.GetClip("Run"))
            .Set("_crouchIdleAnimation", animation.GetClip("Crouch_Idle"))
            .Set("_crouchWalkAnimation", animation.GetClip("Crouch_Walk"))
            .Set("_leafParticles", particles.AddComponent<ParticleSystem>())
            .Set("_dirtParticles", particles.AddComponent<ParticleSystem>())
            .Set("_splashParticles", particles.AddComponent<ParticleSystem>());

        Transform hand = new GameObject("Hand").transform;
        hand.parent = player.transform;
        // The hand is offset to the right, at chest height and slightly forward; both the lantern
        // and the shovel hang from it.
        hand.localPosition = new Vector3(0.4f, 1f, 0.3f);
        GameObject lantern = new GameObject("Lantern");
        lantern.transform.parent = hand;
        // The lantern sits at the hand's own origin.
        lantern.transform.localPosition = Vector3.zero;
        lantern.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Lantern"));
        // The same light and shadow source are handed to Lantern. Level 2 later gives the same
        // light to FlickerLantern.
        Light light = lantern.AddComponent<Light>();
        ShadowVolumeSource shadow = lantern.AddComponent<ShadowVolumeSource>();
        lantern.AddComponent<Lantern>()
            .Set("_jiggle", true)
            .Set("_light", light)
            .Set("_shadowCaster", shadow);

        GameObject shovel = new GameObject("Shovel");
        shovel.transform.parent = hand;
        // The shovel renderer is a SkinnedMeshRenderer on the "Shovel" child. The two materials
        // differ only by name.
        player.AddComponent<ShovelSwapper>()
            .Set("_shovel", shovel.AddComponent<SkinnedMeshRenderer>())
            .Set("_shovelNormal", new Material(Shader.Find("Diffuse")) { name = "Shovel" })
            .Set("_shovelGold", new Material(Shader.Find("Diffuse")) { name = "Golden shovel" });

        GameObject camera = new GameObject("Player camera");
        camera.transform.parent = player.transform;
        // The player's own camera starts disabled.
        camera.AddComponent<Camera>().enabled = false;
        // The ragdoll and the death camera are separate prefab objects, not children of the
        // player.
        GameObject ragDoll = new GameObject("Diggy ragdoll") { isPrefab = true };
        ragDoll.AddComponent<ShadowVolumeSource>();
        GameObject deathCamera = new GameObject("Death camera") { isPrefab = true };
        deathCamera.AddComponent<Camera>();

        player.AddComponent<Interact>();
        player.AddComponent<DigGrave>()
            .Set("_diggingParticles", particles.AddComponent<ParticleSystem>())
            .Set("_diggingSound", new AudioClip("Dig", 0.5f))
            .Set("_treasureFoundSound", new AudioClip("Treasure found", 1f))
            .Set("_lostKeyFoundSound", new AudioClip("Lost key found", 1f))
            .Set("_brainDamagedSound", new AudioClip("Brain damaged", 1f))
            .Set("_lantern", lantern.transform);
        player.AddComponent<DiggingMeter>()
            .Set("_progressBar", CemeteryTexture("meter"))
            .Set("_graveIcon", CemeteryTexture("grave"))
            .Set("_skullIcon", CemeteryTexture("skull"));
        player.AddComponent<DiggyCamera>();
        // The autopilot starts with both movement and path searching off.
        DiggyAIPath autoPilot = player.AddComponent<DiggyAIPath>();
        autoPilot.canMove = false;
        autoPilot.canSearch = false;
        // The hit points are the player's root and the hand that holds the lantern and shovel.
        player.AddComponent<TheBadTouch>()
            .Set("_deathSound", new AudioClip("Death", 2f))
            .Set("_ragDoll", ragDoll.transform)
            .Set("_deathCamera", deathCamera.transform)
            .Set("_lantern", lantern.transform)
            .Set("_hitPoints", new[] { player.transform, hand });
        return player.transform;
    }

    /// <summary>
    /// A 3D book on the holder: the book prefab with its "Pages" and its coming and going clips, two pages, the sounds.
    /// </summary>
    private static Show3DBook Book(GameObject holder, string page)
    {
        // The Animation is added through the constructor's component list and then read back
        // through `book.animation`.
        GameObject book = new GameObject("Book", typeof(Animation)) { isPrefab = true };
        book.animation.AddClip(new AnimationClip("BookTowardsCamera", 1f), "BookTowardsCamera");
        book.animation.AddClip(new AnimationClip("BookGoAway", 1f), "BookGoAway");
        // The "Pages" child sits at the origin with a Decal material.
        CemeteryChild(book, "Pages", Vector3.zero).gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Decal"));
        // Two page textures are made from the page prefix, for example "Bonus page 1" and "Bonus
        // page 2".
        return holder.AddComponent<Show3DBook>()
            .Set("_bookPrefab", book.transform)
            .Set("_pages", new Texture[] { CemeteryTexture(page + " 1"), CemeteryTexture(page + " 2") })
            .Set("_pageForwardSound", new AudioClip("Page forward", 0.5f))
            .Set("_pageBackwardSound", new AudioClip("Page back", 0.5f))
            .Set("_bookCloseSound", new AudioClip("Book close", 0.5f));
    }

    /// <summary>
    /// The secret spot prefab: a grave of the SecretTreasure type tagged "SecretSpot", with its trail markers.
    /// </summary>
    private static GameObject CemeterySecretSpot()
    {
        // Tagged "SecretSpot" on grave layer 12 and flagged as a prefab. Its trigger is built by
        // hand below rather than through CemeteryCollider, so its layer stays 12.
        GameObject spot = new GameObject("Secret spot") { tag = "SecretSpot", layer = 12, isPrefab = true };
        Collider collider = spot.AddComponent<Collider>();
        collider.isTrigger = true;
        // The same 3 x 2 x 2 box as a grave's, centred 1 unit up because the prefab sits at the
        // origin.
        collider.bounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(3f, 2f, 2f));
        // The dig ground is placed at the origin to match the prefab.
        CemeteryGround(spot, Vector3.zero);
        spot.AddComponent<GraveProperties>()
            .Set("_contents", new List<Collectable>())
            .Set("_type", GraveType.SecretTreasure)
            .Set("_isSecretSpot", true);
        // The spot gets its own Seeker alongside SecretTreasure.
        spot.AddComponent<Seeker>();
        spot.AddComponent<SecretTreasure>()
            .Set("_marker", new GameObject("Marker") { isPrefab = true })
            .Set("_markerFinish", new GameObject("Marker finish") { isPrefab = true });
        return spot;
    }
}

/// <summary>
/// The physics engine's trigger messages: each frame, before the scripts' Update, every CharacterController
/// (or collider with a Rigidbody) whose bounds meet the bounds of an enabled trigger, or of any collider when it
/// is a trigger itself, gets OnTriggerEnter, then OnTriggerStay while they meet, then OnTriggerExit; the trigger's
/// object gets the same with the mover's collider.
/// </summary>
public class TriggerMessages : MonoBehaviour
{
    /// <summary>
    /// The (mover, other) pairs found overlapping in the previous Update. Comparing against this
    /// set is how Enter, Stay and Exit are told apart.
    /// </summary>
    private HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

    private void Update()
    {
        // A snapshot of all colliders taken once, so both loops below work on the same list.
        List<Collider> colliders = new List<Collider>();
        foreach (Object o in FindObjectsOfType(typeof(Collider)))
        {
            colliders.Add((Collider)o);
        }
        HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
        foreach (Collider mover in colliders)
        {
            // Only enabled colliders count as movers, and only if they are a CharacterController
            // or have an attached Rigidbody.
            if (!mover.enabled || !(mover is CharacterController || mover.attachedRigidbody != null))
            {
                continue;
            }
            foreach (Collider other in colliders)
            {
                // The pair must differ and `other` must be enabled. At least one of the two must
                // be a trigger, `other` must have a nonzero size, and the two must belong to
                // different root objects, so parts of one hierarchy never trigger each other.
                // Finally, the boxes must overlap.
                if (other != mover && other.enabled && (other.isTrigger || mover.isTrigger) && other.bounds.size != Vector3.zero
                    && other.transform.root != mover.transform.root && other.bounds.Intersects(mover.bounds))
                {
                    now.Add((mover, other));
                }
            }
        }
        foreach ((Collider mover, Collider other) in now)
        {
            // A pair already present last frame gets Stay; a new pair gets Enter.
            Send(mover, other, _touching.Contains((mover, other)) ? "OnTriggerStay" : "OnTriggerEnter");
        }
        foreach ((Collider mover, Collider other) in _touching)
        {
            // Pairs that stopped overlapping get Exit, unless either collider has become null.
            if (!now.Contains((mover, other)) && mover != null && other != null)
            {
                Send(mover, other, "OnTriggerExit");
            }
        }
        // Replaced only after both passes, so the Exit pass still compares against the previous
        // frame's pairs.
        _touching = now;
    }

    /// <summary>
    /// Every message goes to both objects, each given the other's collider.
    /// </summary>
    private static void Send(Collider mover, Collider other, string message)
    {
        if (mover != null && other != null)
        {
            // With DontRequireReceiver, objects that lack a handler are passed over without an
            // error.
            mover.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            other.gameObject.SendMessage(message, mover, SendMessageOptions.DontRequireReceiver);
        }
    }
}
