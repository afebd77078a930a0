using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.Storage.Models;
using Assets.Storage;
using FacebookGames;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The ranking screen's friends tab: the player, with a global best of 3000, and friends who signed in to Facebook before.</summary>
public class FriendsTests : EngineTest
{
    public FriendsTests()
    {
        Device.Register();
        new GameObject("GUI Camera") { tag = Tags.GUICamera }.AddComponent<Camera>();
        GameStorageManager.Instance.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 3000 });
    }

    /// <summary>Another user signs in to Facebook, posts a score and signs out.</summary>
    static void FriendPosts(string id, string name, int score)
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", id);
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_NAME", name);
        FB.Login(FacebookGameAPI.ApplicationPermissions, r => { });
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", null);
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_NAME", null);
        new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken).UpdateScore(score, null, null);
        EngineLoop.Run(0.5f);
        FB.Logout();
    }

    /// <summary>Opens the ranking screen and taps its FRIENDS tab, which signs the player in.</summary>
    static GameObject OpenFriendsTab()
    {
        GameObject screen = SelveFenUtils.NewGameObject("Leaderboards", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
        screen.AddComponent<LeaderbordsScreen>();
        EngineLoop.Run(0.5f);
        Tap(Drawn("FRIENDS"));
        return screen;
    }

    /// <summary>The game service's tables as its stand-in keeps them.</summary>
    JToken Service() { return JToken.Parse(File.ReadAllText(Path.Combine(DataPath, "azure-mobile-services.json"))); }

    static Rect Drawn(string text) { return GUI.Drawn.First(d => d.text == text).rect; }

    /// <summary>The Facebook button drawn on the row with that name.</summary>
    static string ButtonOf(string name) { return GUI.Drawn.First(d => d.text.EndsWith("_bt") && d.rect.y == Drawn(name).y).text; }

    /// <summary>Touches at a GUI point (pixels from the top left), lifts the finger and waits.</summary>
    static void Tap(Rect button)
    {
        Input.SetPointer(new Vector3(button.center.x, Screen.height - button.center.y), true);
        EngineLoop.Step();
        Input.SetPointer(new Vector3(button.center.x, Screen.height - button.center.y), false);
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void TheOwnRowSharesAndAFriendIsChallengedOnceAndStaysChallenged()
    {
        FriendPosts("1001", "Ana Pal", 2400);
        GameObject screen = OpenFriendsTab();
        Assert.Equal(("facebook_bt", "challenger_bt"), (ButtonOf("PLAYER ONE"), ButtonOf("ANA PAL")));

        Tap(Drawn("challenger_bt"));
        Tap(Drawn("challenged_bt"));

        Assert.Equal("1001", Assert.Single(GameStorageManager.Instance.Challenges).FacebookId);
        Assert.Equal("1001", (string)Assert.Single(Service()["Challenges"])["FacebookId"]);
        // A later visit finds the challenge stored.
        UnityEngine.Object.Destroy(screen);
        OpenFriendsTab();
        Assert.Equal("challenged_bt", ButtonOf("ANA PAL"));
    }

    [Fact]
    public void TheGlobalRowKeepsTheScorePushedToFacebook()
    {
        OpenFriendsTab();

        Tap(Drawn("GLOBAL"));

        Assert.Contains(GUI.Drawn, d => d.text == "3000" && d.rect.y > 200);
        // Not sent back to the service as a Facebook score above the row's.
        Assert.Single(Service()["Scores"]);
    }
}
