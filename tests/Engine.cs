// Test helpers: a fresh engine for each test, with its own data folder, and the host's scenes.
using System;
using System.IO;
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
    }

    /// <summary>
    /// Builds a scene of the host's table, as a load would, and runs its first frame.
    /// </summary>
    protected void Load(string scene)
    {
        Application.LoadLevel(scene);
        PlayerLoop.Frame();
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
