using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with the start's scene table and its own data folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = DataPath;
        Scenes.Register();
    }

    protected static void Load(string scene)
    {
        Application.LoadLevel(scene);
        EngineLoop.Step();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
