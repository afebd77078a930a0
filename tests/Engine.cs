using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new start: a fresh engine with the start's scene table, its own data folder, and
/// the game's static state (its singletons) as a program starting anew has it.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        NewStart();
        Application.persistentDataPath = DataPath;
        Scenes.Register();
    }

    // The game's static fields as a program starting anew has them, read before any test ran.
    static readonly (FieldInfo field, object value)[] fresh = typeof(GameManager).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToArray();

    static void NewStart()
    {
        EngineLoop.Reset();
        foreach (var (field, value) in fresh) field.SetValue(null, value);
        FB.Logout();
        AdColony.StandInVideoAvailable = false;
        Prime31.IAP.PaidOrderId = null;
    }

    protected static void Load(string scene)
    {
        Application.LoadLevel(scene);
        EngineLoop.Step();
    }

    /// <summary>Runs frames for that many seconds of unscaled time.</summary>
    protected static void Run(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds / EngineLoop.FrameStep);
        for (int i = 0; i < frames; i++) EngineLoop.Step();
    }

    public void Dispose()
    {
        NewStart();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
