// Test helpers: a fresh engine for each test, with its own data folder, and the host's scenes.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: resets the engine, points the data folder at a new temporary folder, sets isEditor so
/// that a quit does not end the run, and builds scenes with the host's table.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "grave-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = DataPath;
        Application.isEditor = true;
        PlayerLoop.SceneBuilder = Scenes.Build;
        UnityEngine.Random.InitState(1);
        // The game's settings and progress live in a static singleton: each test starts from a fresh one.
        typeof(GameController).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// A private field of a game object's script, read as Unity's inspector would.
    /// </summary>
    protected static T Field<T>(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new ArgumentException(name);
    }

    /// <summary>
    /// Presses each key for a frame; Down/Up/Left/Right hold the axis for a frame and let it go for one.
    /// </summary>
    protected static void Keys(string keys)
    {
        foreach (string key in keys.Split(' '))
        {
            string axis = key == "Down" || key == "Up" ? "Vertical" : key == "Left" || key == "Right" ? "Horizontal" : null;
            if (axis == null)
            {
                Input.Press(key);
            }
            else
            {
                Input.SetAxis(axis, key == "Down" || key == "Left" ? -1f : 1f);
                PlayerLoop.Frame();
                Input.SetAxis(axis, 0f);
            }
            PlayerLoop.Frame();
        }
    }

    /// <summary>
    /// Diggy in the level now played.
    /// </summary>
    protected static Transform Player
    {
        get { return GameObject.FindGameObjectWithTag("Player").transform; }
    }

    /// <summary>
    /// Walks Diggy with the axes to the spot at the offset from the named object (two units west of it by default):
    /// along z, then along x, the last stretch eastward so that he stops facing east.
    /// </summary>
    protected static void WalkTo(string name, float x = -2f, float z = 0f)
    {
        Vector3 spot = GameObject.Find(name).transform.position + new Vector3(x, 0f, z);
        Leg("Horizontal", -spot.z);
        Leg("Vertical", Mathf.Min(Player.position.x, spot.x - 2f));
        Leg("Vertical", spot.x);
    }

    /// <summary>
    /// Holds the axis ("Vertical" runs along x, "Horizontal" along -z) until Diggy would coast onto or just past the
    /// coordinate, then lets it go and lets him stop.
    /// </summary>
    private static void Leg(string axis, float to)
    {
        Func<float> left = () => to - (axis == "Vertical" ? Player.position.x : -Player.position.z);
        float sign = Math.Sign(left());
        if (left() * sign < 0.3f)
        {
            return;
        }
        Input.SetAxis(axis, sign);
        for (int frame = 0; frame < 600 && left() * sign > 0.3f; frame++)
        {
            PlayerLoop.Frame();
        }
        Input.SetAxis(axis, 0f);
        PlayerLoop.Run(0.5f);
    }

    /// <summary>
    /// Holds Action for the seconds, then lets it go for a frame.
    /// </summary>
    protected static void HoldAction(float seconds)
    {
        Input.Hold("Action");
        PlayerLoop.Run(seconds);
        Input.Release("Action");
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Builds a scene of the host's table, as a load would, and runs its first frame.
    /// </summary>
    protected void Load(string scene)
    {
        Application.LoadLevel(scene);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Loads the level and skips its flyover and intro with Action.
    /// </summary>
    protected void StartLevel(string level = "01. Digging 101")
    {
        Load(level);
        PlayerLoop.Frame();
        Input.Press("Action");
        PlayerLoop.Run(2.5f);
    }

    protected static string Screen()
    {
        return string.Join(" | ", GUIRecorder.Lines);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
