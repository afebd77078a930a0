/*
 * Checks the test scene's HUD and game-over labels and its restart, the score label's counting
 * rate, the deserialization binder and the colon split helpers. Labels returns only label texts,
 * in draw order, so the assertions compare exact sequences.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The test scene's HUD and the helpers no scene holds, each through its own code.</summary>
public class TestSceneTests : EngineTest
{
    static string[] Labels() { return GUI.Drawn.Where(d => d.kind == "label").Select(d => d.text).ToArray(); }

    [Fact]
    public void TestSceneHudDrawsTheRunAndTheGameOverAndRestartReloadsTheScene()
    {
        Load("GamePlay");
        TestSceneGUIManager hud = TestSceneGUIManager.Instance;
        EngineLoop.Step();
        ScoreManager.Instance.totalScore = 120;
        ScoreManager.Instance.totalBonusScore = 30;

        hud.GUIState = TestSceneGUIManager.TestGUIState.ShowHUD;
        hud.ConsoleMessage = "Chunk loaded";
        EngineLoop.Step();
        // The HUD score of 150 is totalScore plus the bonus (120 + 30), while the game-over final
        // score shows 120 alone.
        Assert.Equal(new[] { "Time: " + GameManager.Instance.RemainingTime.ToString("F1"), "Distance: 0", "Coins: 0", "Score: 150", "Chunk loaded" }, Labels());

        hud.GUIState = TestSceneGUIManager.TestGUIState.ShowGameOver;
        EngineLoop.Step();
        Assert.Equal(new[] { "Time's Up!", "Distance travelled: 0", "Coins collected: 0", "Final score: 120" }, Labels());

        GUI.Click("Restart");
        EngineLoop.Step();
        // Restart leaves the scene for the LoadingScreen level.
        Assert.Equal("LoadingScreen", Application.loadedLevelName);
    }

    [Fact]
    public void SpriteScoreLabelCountsFiftyPointsASecond()
    {
        var label = new GameObject("Score").AddComponent<SpriteScoreLabel>();
        Run(3.1f);
        // After 3.1 s the label reads 150, not 155, so points arrive in whole-second steps of
        // fifty.
        Assert.Equal(150, label.Score);
    }

    [Fact]
    public void BinderResolvesATypeNameFromAnotherBuildAgainstTheRunningAssembly()
    {
        var binder = new VersionDeserializationBinder();
        // The assembly version in the name differs from the running one, yet the type resolves by
        // its name in the running assembly.
        Assert.Equal(typeof(GameElementData), binder.BindToType("Assembly-CSharp, Version=0.9.0.0, Culture=neutral, PublicKeyToken=null", "GameElementData"));
    }

    [Fact]
    public void SplitAndConcatAllAreInversesOverColons()
    {
        // Split cuts at each colon, and ConcatAll joins the parts back with colons into the same
        // string.
        string[] parts = StringSplittedExtensions.Split("coins:120:magnet");
        Assert.Equal(new[] { "coins", "120", "magnet" }, parts);
        Assert.Equal("coins:120:magnet", parts.ConcatAll());
    }
}
