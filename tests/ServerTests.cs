using System;
using System.IO;
using System.Linq;
using Assets.Leaderboards;
using Assets.Scripts.Library;
using Assets.Scripts.Managers;
using Assets.Scripts.Storage.Models;
using Assets.Storage;
using Assets.Storage.Models;
using Bitrave.Azure;
using FacebookGames;
using FacebookGames.Models;
using GameSync;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's server sync, ranking screen and Facebook games API, answered by the service and Graph stand-ins.</summary>
public class ServerTests : EngineTest
{
    readonly ServerHandler server = new ServerHandler();

    public ServerTests()
    {
        Device.Register();
    }

    /// <summary>Runs frames until the call has answered.</summary>
    static T Await<T>(Action<Action<T>> call)
    {
        T result = default(T);
        bool done = false;
        call(r => { result = r; done = true; });
        for (int i = 0; i < 30 && !done; i++) EngineLoop.Step();
        Assert.True(done);
        return result;
    }

    int NewPlayer(string userId, int score, DateTime date)
    {
        int id = Await<AzureResponse<JToken>>(cb => server.GetPlayerProfile(userId, "device-" + userId, cb)).ResponseData.Value<int>("Id");
        Assert.Equal(AzureResponseStatus.OK, Await<AzureResponseStatus>(cb => server.UpdatePlayerScore(id, score, 1, date, cb)));
        return id;
    }

    RankingData[] Ranking(RankingMode mode) { return Await<RankingData[]>(cb => server.GetRanking(mode, 1, LeaderbordsScreen.TabData.RowsToFetch, cb)); }

    /// <summary>Opens the ranking screen as the home menu and the game over board do, under a GUI camera.</summary>
    static void OpenRankingScreen()
    {
        new GameObject("GUI Camera") { tag = Tags.GUICamera }.AddComponent<Camera>();
        SelveFenUtils.NewGameObject("Leaderboards", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray).AddComponent<LeaderbordsScreen>();
        Run(0.5f);
    }

    /// <summary>Position, name and score of the first row shown in the list (each is drawn twice, shadow and colour).</summary>
    static string[] FirstRow()
    {
        var rows = GUI.Drawn.Where(d => d.kind == "label" && d.rect.y > 200).ToArray();
        return rows.Where(d => d.rect.y < rows.Min(r => r.rect.y) + 10).Select(d => d.text).Distinct().ToArray();
    }

    static Rect Drawn(string text) { return GUI.Drawn.First(d => d.text == text).rect; }

    /// <summary>Touches at a GUI point (pixels from the top left) and lifts the finger.</summary>
    static void Tap(Vector2 point)
    {
        Input.SetPointer(new Vector3(point.x, Screen.height - point.y), true);
        EngineLoop.Step();
        Input.SetPointer(new Vector3(point.x, Screen.height - point.y), false);
        Run(0.5f);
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
        Run(0.5f);
        FB.Logout();
    }

    /// <summary>The Facebook button drawn on the row with that name.</summary>
    static string ButtonOf(string name) { return GUI.Drawn.First(d => d.text.EndsWith("_bt") && d.rect.y == Drawn(name).y).text; }

    /// <summary>The game service's tables as its stand-in keeps them.</summary>
    JToken Service() { return JToken.Parse(File.ReadAllText(Path.Combine(DataPath, "azure-mobile-services.json"))); }

    static void Sync()
    {
        bool synced = false;
        GameSyncManager.Instance.SyncPlayer(() => synced = true);
        Run(0.5f);
        Assert.True(synced);
    }

    [Fact]
    public void SyncKeepsLocalLevelAndCoinsAndUploadsQueuedScoresIntoTheGlobalRanking()
    {
        var storage = GameStorageManager.Instance;
        storage.Player = new Player { Name = "Player", Level = 4, Coins = 250, UserId = "", DeviceId = "", FacebookId = "" };
        storage.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 1200 });
        storage.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 800 });

        Sync();

        Player player = storage.Player;
        Assert.NotEqual(0, player.Id);
        Assert.Equal((4, 250, "player.one@example.com", "device-0001"), (player.Level, player.Coins, player.UserId, player.DeviceId));
        Assert.Empty(storage.Scores);
        RankingData row = Assert.Single(Ranking(RankingMode.Global));
        Assert.Equal((player.Id, 1200), (row.Player, row.Score));
        // The push token follows the profile sync.
        Assert.Contains(AndroidJavaClass.Calls, c => c.method == "getChannelUri");
    }

    [Fact]
    public void RankingScreenListsThePageAroundThePlayersRowLoadsEarlierRowsOnScrollAndSwitchesTabs()
    {
        for (int i = 1; i < 80; i++) NewPlayer("user" + i, 100 * i, i == 79 ? DateTime.Now.AddDays(-40) : DateTime.Now);
        GameStorageManager.Instance.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 2050 });

        // The unsynced player is synced first, the queued 2050 makes row 60, and the page starts 25 rows above it.
        OpenRankingScreen();
        Assert.Equal(new[] { "35", "PLAYER 45", "4500" }, FirstRow());
        // The tabs and the rows' texts lie on the screen.
        Assert.All(GUI.Drawn.Where(d => d.kind == "label" && d.rect.y < 300), d => Assert.True(new Rect(0, 0, Screen.width, Screen.height).Contains(d.rect.center), d.text));

        // A drag down at the top of the list asks for the rows before the first one loaded.
        foreach (float y in new[] { 300f, 330f, 360f })
        {
            Input.SetPointer(new Vector3(600, Screen.height - y), true);
            EngineLoop.Step();
        }
        Input.SetPointer(new Vector3(600, Screen.height - 360), false);
        Run(0.5f);
        Assert.Equal(new[] { "1", "PLAYER 79", "7900" }, FirstRow());

        // Player 79's best is 40 days old: not in this week's ranking.
        Tap(Drawn("WEEKLY").center);
        Assert.Equal(new[] { "1", "PLAYER 78", "7800" }, FirstRow());
    }

    [Fact]
    public void QueuedScoresAreDeletedOnlyAfterTheServiceTookThem()
    {
        var storage = GameStorageManager.Instance;
        foreach (int score in new[] { 100, 200, 300 }) storage.AddScore(new ScoreHistory { Date = DateTime.Now, Score = score });
        GameSyncManager.Instance.SyncPlayer(null);
        for (int i = 0; i < 30 && storage.Scores.Length == 3; i++) EngineLoop.Step();

        // The service loses its data, so it refuses the next score: an unknown player.
        File.Delete(Path.Combine(DataPath, "azure-mobile-services.json"));
        Run(0.5f);

        Assert.Equal(new[] { 200, 300 }, storage.Scores.Select(s => s.Score));
    }

    [Fact]
    public void PlayerUpdateIsStoredAtOnceAndRenamesTheServerRow()
    {
        GameStorageManager.Instance.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 700 });
        Sync();
        Player player = GameStorageManager.Instance.Player;
        player.Name = "Ana";

        GameSyncManager.Instance.UpdatePlayer(player);

        Assert.Equal("Ana", GameStorageManager.Instance.Player.Name);
        Assert.Equal("Ana", Assert.Single(Ranking(RankingMode.Global)).Name);
    }

    [Fact]
    public void FriendsTabSignsInRaisesTheFacebookScoreToTheGlobalBestListsFriendsAndSharesARow()
    {
        GameStorageManager.Instance.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 3000 });
        OpenRankingScreen();

        Tap(Drawn("FRIENDS").center);

        // The global best beat the Facebook score (none), so it was posted and the friends fetched again, highest first.
        Assert.Equal(new[] { "1", "PLAYER ONE", "3000" }, FirstRow());
        Assert.Contains(GUI.Drawn, d => d.text == LibraryManager.Instance.GetLeagueForScore(3000).ToString().ToLower());
        Tap(Drawn("facebook_bt").center);
        Assert.Equal(("Player One", FB.UserId), (GameStorageManager.Instance.Player.Name, GameStorageManager.Instance.Player.FacebookId));

        // The global row keeps the score pushed to Facebook, and it is not sent back to the service.
        Tap(Drawn("GLOBAL").center);
        Assert.Equal("3000", FirstRow().Last());
        Assert.Single(Service()["Scores"]);
    }

    [Fact]
    public void OnTheFriendsTabTheOwnRowSharesAndAFriendIsChallengedOnceAndStaysChallenged()
    {
        FriendPosts("1001", "Ana Pal", 2400);
        GameStorageManager.Instance.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 3000 });
        OpenRankingScreen();
        Tap(Drawn("FRIENDS").center);
        Assert.Equal(("facebook_bt", "challenger_bt"), (ButtonOf("PLAYER ONE"), ButtonOf("ANA PAL")));

        Tap(Drawn("challenger_bt").center);
        Tap(Drawn("challenged_bt").center);

        Assert.Equal("1001", Assert.Single(GameStorageManager.Instance.Challenges).FacebookId);
        Assert.Equal("1001", (string)Assert.Single(Service()["Challenges"])["FacebookId"]);
        // A later visit finds the challenge stored.
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<LeaderbordsScreen>().gameObject);
        OpenRankingScreen();
        Tap(Drawn("FRIENDS").center);
        Assert.Equal("challenged_bt", ButtonOf("ANA PAL"));
    }

    [Fact]
    public void AHigherFacebookScoreIsSentToTheServerAndTheGlobalListReloaded()
    {
        FB.Login(FacebookGameAPI.ApplicationPermissions, r => { });
        var facebook = new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken);
        Await<bool>(cb => facebook.UpdateScore(5000, () => cb(true), e => cb(false)));
        GameStorageManager.Instance.AddScore(new ScoreHistory { Date = DateTime.Now, Score = 3000 });

        OpenRankingScreen();

        Assert.Equal(new[] { "1", "PLAYER 1", "5000" }, FirstRow());
    }

    [Fact]
    public void FacebookErrorsReachTheErrorCallbackByTheirCode()
    {
        FB.Login(FacebookGameAPI.ApplicationPermissions, r => { });
        var facebook = new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken);
        const string achievement = "http://game-site.example/achievements/first";
        Assert.True(Await<bool>(cb => facebook.PublishPlayerAchievement(achievement, () => cb(true), e => cb(false))));

        Assert.Equal(FacebookGameAPI.ErrorType.UserAlreadyEarnedAchievement, Await<FacebookGameAPI.ErrorType>(cb => facebook.PublishPlayerAchievement(achievement, null, cb)));
        FB.Logout();
        Assert.Equal(FacebookGameAPI.ErrorType.TokenExpired, Await<FacebookGameAPI.ErrorType>(cb => facebook.GetPlayerScore(null, cb)));
        Assert.Equal(FacebookGameAPI.ErrorType.TokenExpired, Await<FacebookGameAPI.ErrorType>(cb => facebook.UpdateScore(10, null, cb)));
    }
}
