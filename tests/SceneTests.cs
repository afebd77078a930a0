/*
 * Loads the Splash and LoadingScreen scenes and checks what each places and when it hands over to
 * GamePlay.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests : EngineTest
{
    [Fact]
    public void SplashPlacesFiveCloudsThenLoadsGamePlayAfterTwoSeconds()
    {
        Load("Splash");
        var clouds = Enumerable.Range(1, 5).Select(i => GameObject.Find("cloud" + i)).ToArray();
        Assert.All(clouds, c => Assert.NotNull(c.GetComponent<SpriteRenderer>().sprite));
        // The clouds sit at viewport x 0.2 to 1 in steps of 0.2, compared within 1e-4 by FloatEq.
        Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f }, clouds.Select(c => Camera.main.WorldToViewportPoint(c.transform.position).x), new FloatEq());

        // The scene is still Splash at 1.9 s and GamePlay by 2.1 s.
        Run(1.9f);
        Assert.Equal("Splash", Application.loadedLevelName);
        Run(0.2f);
        Assert.Equal("GamePlay", Application.loadedLevelName);
        Assert.Null(GameObject.Find("cloud1"));
    }

    [Fact]
    public void LoadingScreenDestroysLeftoverManagersAndLoadsGamePlay()
    {
        var kept = new GameObject("GameManager") { tag = Tags.GameManager };
        // The GameManager survives the scene load, then the loading screen destroys it within 0.3
        // s after GamePlay loads.
        Object.DontDestroyOnLoad(kept);
        Load("LoadingScreen");
        Assert.NotNull(GameObject.Find("LoadingScreenContent"));
        EngineLoop.Step();
        Assert.Equal("GamePlay", Application.loadedLevelName);
        Assert.True(kept != null);
        Run(0.3f);
        Assert.True(kept == null);
    }

    class FloatEq : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4f; }
        /// <summary>
        /// A constant hash leaves equality within the tolerance, not the exact value, to decide.
        /// </summary>
        public int GetHashCode(float f) { return 0; }
    }
}
