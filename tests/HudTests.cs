/*
 * Drives the gameplay scene frame by frame through EngineTest's loop to check the run's HUD, the
 * consumable offers, pausing and game over. Each test puts settings and store items into storage
 * before loading the scene, starts a run through the home menu, and moves time on with Run, so the
 * assertions depend on seconds passed. Taps go through pointer input: a press and a release at the
 * object's screen point, found through the camera that draws its layer. The clock is made to run
 * out by shrinking RemainingTime instead of waiting for the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Storage;
using Assets.Storage.Models;
using FacebookGames.Models;
using UnityEngine;
using Xunit;
using ItemType = GameStore.GameStoreManager.StoreItemType;
using Object = UnityEngine.Object;

/// <summary>The in-run HUD, the consumables offered in a run, the pause screen and game over.</summary>
public class HudTests : EngineTest
{
    /// <summary>The gameplay scene; the player holds the items.</summary>
    static void LoadGamePlay(bool tutorialPlayed, params ItemType[] items)
    {
        // Set before Load so the scene starts with them; the tutorial flag decides whether the run
        // hides the HUD and offers nothing.
        GameStorageManager.Instance.Settings = new Settings { HasPlayedTutorial = tutorialPlayed, SoundEnabled = true };
        // Each listed type adds one item, so a type passed twice is held twice, as Count shows.
        foreach (ItemType type in items) GameStorageManager.Instance.AddStoreItem(new StoreItem { Type = (int)type });
        Load("GamePlay");
    }

    /// <summary>
    /// Tutorial already played, so the HUD and the offers are shown.
    /// </summary>
    static void LoadGamePlay(params ItemType[] items) { LoadGamePlay(true, items); }

    /// <summary>A run started by the home menu: the HUD shown, the countdown running.</summary>
    static void BeginRun()
    {
        HomeGUIManager.Instance.StartGame();
        // 0.8 s shows the HUD while the countdown is still running, which is when head start and
        // double score are offered.
        Run(0.8f);
    }

    /// <summary>A run begun and its countdown over: the clock runs.</summary>
    static void StartRun()
    {
        BeginRun();
        // 5 s more outlasts the countdown of five numbers and go, so the run clock is ticking when
        // this returns.
        Run(5f);
    }

    /// <summary>Lets the clock run out; the wait text ends with game over or the continue offer.</summary>
    static void RunOutOfTime()
    {
        // With a sliver of time left the clock hits zero within a few frames; the 3 s cover the
        // time-is-up text.
        GameManager.Instance.RemainingTime = 0.05f;
        Run(3f);
    }

    /// <summary>
    /// Presses and releases on the object through the camera that draws its layer, then lets the click go through
    /// (for 0.4 s, or until the frame the condition holds).
    /// </summary>
    static void Tap(Component target, Func<bool> until = null)
    {
        // Objects on the notifications layer are drawn by the notifications manager's own camera
        // and everything else by the GUI camera, so the point found matches what is on screen.
        Camera camera = target.gameObject.layer == LayerMask.NameToLayer(Layers.Notifications) ? NotificationsManager.Instance.camera : GameObject.FindGameObjectWithTag(Tags.GUICamera).camera;
        Vector3 v = camera.WorldToViewportPoint(target.transform.position);
        // Viewport to pixels, e.g. viewport (0.5, 0.6) on a 1000x800 screen gives pixel (500,
        // 480); depth is kept.
        var screen = new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        Input.SetPointer(screen, true);
        EngineLoop.Step();
        Input.SetPointer(screen, false);
        // At most 13 frames after the release; a given condition stops the wait early, e.g. on the
        // frame the loading screen has loaded, before later frames can move past it.
        for (int i = 0; i < 13 && (until == null || !until()); i++) EngineLoop.Step();
    }

    static bool LoadingScreenLoaded() { return Application.loadedLevelName == "LoadingScreen"; }

    /// <summary>
    /// Height in the GUI camera's viewport: 0 is the bottom, 1 the top, and above 1 is off screen.
    /// Boards count as shown at 0.6 and as gone above 1.
    /// </summary>
    static float ViewportY(Component c)
    {
        return GameObject.FindGameObjectWithTag(Tags.GUICamera).camera.WorldToViewportPoint(c.transform.position).y;
    }

    static int Count(ItemType type) { return GameStorageManager.Instance.GetTotalItemCount(type); }

    /// <summary>
    /// Every offer button alive in the scene; empty when no offer is shown.
    /// </summary>
    static ConsumableButtonController[] Offers() { return Object.FindObjectsOfType<ConsumableButtonController>(); }

    [Fact]
    public void ClockRunningOutShowsTimeIsUpThenTheGameOverBoard()
    {
        LoadGamePlay();
        StartRun();
        HUDManager hud = HUDManager.Instance;
        Assert.Equal("15", hud.clockLabel.Text);
        GameManager.Instance.RemainingTime = 2f;
        Run(1.1f);
        // 2 s minus 1.1 s leaves 0.9 s, shown as "1", so the label rounds up to whole seconds.
        Assert.Equal("1", hud.clockLabel.Text);

        Run(1.1f);
        // Another 1.1 s empties the clock; time scale 0 freezes play while the time-is-up text
        // shows.
        Assert.Equal(0f, Time.timeScale);
        WaitTextController wait = Object.FindObjectOfType<WaitTextController>();
        Assert.Equal("time_is_up", wait.GetComponent<SpriteRenderer>().sprite.name);

        Run(3f);
        // Unity's == treats a destroyed object as null, so this checks that the wait text has been
        // destroyed.
        Assert.True(wait == null);
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
        // Precision 2 compares to two decimals: the board has slid in to 0.6 of the screen height.
        Assert.Equal(0.6f, ViewportY(GameOverManager.Instance.gameOverBoard.transform), 2);
    }

    [Fact]
    public void CountdownShowsFiveToOneThenGoAndGoes()
    {
        LoadGamePlay();
        GameObject countdown = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/StartCountdown"));
        // Made directly under the GUI camera rather than by a run, so the countdown is checked on
        // its own.
        countdown.transform.parent = GameObject.FindGameObjectWithTag(Tags.GUICamera).transform;
        var shown = new List<string>();
        // 180 frames is only a cap; the loop ends once the countdown destroys itself.
        for (int i = 0; i < 180 && countdown != null; i++)
        {
            EngineLoop.Step();
            // The last child is the number currently showing; Distinct below keeps the order in
            // which each first appeared.
            if (countdown != null) shown.Add(countdown.transform.GetChild(countdown.transform.childCount - 1).name);
        }
        Assert.Equal(new[] { "countdown_5", "countdown_4", "countdown_3", "countdown_2", "countdown_1", "go" }, shown.Distinct());
        Assert.True(countdown == null);
    }

    [Fact]
    public void CollectedPowerUpShowsItsClockAndIcon()
    {
        LoadGamePlay();
        StartRun();
        GameManager.Instance.RemainingTime = 60f;
        // The head start's coin run in place of the level: no bomb ends the run before the clock does.
        LevelChunksManager.Instance.RemoveChunksAndAddHeadStart();
        HUDManager hud = HUDManager.Instance;
        // Child 1 of the power-up clock is its icon; the same renderer changes sprite from one
        // power-up to the next.
        SpriteRenderer icon = hud.powerUpsClock.transform.GetChild(1).GetComponent<SpriteRenderer>();

        // The handler gets a bare object with only a name and a tag, and the tag picks the
        // power-up.
        PowerUpsManager.Instance.OnPlayerCollectPowerUp(new GameObject("FrozenClock") { tag = Tags.PowerUps_FrozenClock });
        Assert.True(hud.powerUpsClock.gameObject.activeSelf);
        Assert.True(hud.frozen.activeSelf);
        Assert.Equal("hud_powerup_time_freeze", icon.sprite.name);

        Run(5f);
        PowerUpsManager.Instance.OnPlayerCollectPowerUp(new GameObject("DoubleCoins") { tag = Tags.PowerUps_DoubleCoins });
        // Double coins collected while frozen turn the frozen overlay off and swap the icon.
        Assert.False(hud.frozen.activeSelf);
        Assert.Equal("hud_powerup_double_coins", icon.sprite.name);
    }

    [Fact]
    public void ContinueWithAStoredSecondChanceRestartsTheRunOncePerRun()
    {
        LoadGamePlay(ItemType.SecondChanceConsumable, ItemType.SecondChanceConsumable);
        StartRun();
        HUDManager hud = HUDManager.Instance;
        // Two second chances are held, so both the lives badge and the offer show x2.
        Assert.Equal("x2", hud.livesText.text);
        Assert.True(hud.lives.activeSelf);

        RunOutOfTime();
        ConsumableButtonController offer = Offers().Single();
        Assert.Equal("Continue x2", offer.countText.text);
        // Tapping continue spends one item, sets time scale 1 and the play state, and gives the
        // clock back its 15 s, 14 to 15 after the half second of ticking.
        Tap(offer.button);
        Run(0.5f);

        Assert.True(offer == null);
        Assert.Equal((1f, GameState.Play), (Time.timeScale, GameManager.Instance.GameState));
        Assert.InRange(GameManager.Instance.RemainingTime, 14f, 15f);
        Assert.Equal(1, Count(ItemType.SecondChanceConsumable));
        // The lives badge goes once the continue is used.
        Assert.False(hud.lives.activeSelf);

        // One continue a run, though one is still held.
        RunOutOfTime();
        Assert.Empty(Offers());
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
    }

    [Fact]
    public void HeadStartAndDoubleScoreAreOfferedWhileTheCountdownRunsAndUsedOneAtATime()
    {
        LoadGamePlay(ItemType.PointsMultiplierConsumable, ItemType.PointsMultiplierConsumable, ItemType.HeadStartConsumable);
        BeginRun();
        ConsumableButtonController[] offers = Offers();
        // The order FindObjectsOfType returns is not relied on, so labels are sorted first; each
        // shows how many are held.
        Assert.Equal(new[] { "Head Start x1", "Points Multiplier x2" }, offers.Select(o => o.countText.text).OrderBy(t => t));
        ConsumableButtonController headStart = offers.Single(o => o.countText.text.StartsWith("Head"));
        ConsumableButtonController doubleScore = offers.Single(o => o != headStart);

        Tap(headStart.button);
        // The head start tap sets its static flag and leaves double score off; each offer acts
        // only for its own item.
        Assert.True(HomeGUIManager.useHeadStart);
        Assert.False(CollectiblesManager.Instance.IsUsing2xScore);
        Tap(doubleScore.button);
        Assert.True(CollectiblesManager.Instance.IsUsing2xScore);
        // Each tap spends one: head start goes from 1 to 0 and the multiplier from 2 to 1.
        Assert.Equal((0, 1), (Count(ItemType.HeadStartConsumable), Count(ItemType.PointsMultiplierConsumable)));
        Run(0.3f);
        // Once both are used, the offers are gone within 0.3 s.
        Assert.Empty(Offers());
    }

    [Fact]
    public void OffersNotTakenInTimeGoAndSpendNothing()
    {
        LoadGamePlay(ItemType.HeadStartConsumable, ItemType.SecondChanceConsumable);
        StartRun();
        // StartRun waits past the countdown, so head start is no longer offered.
        Assert.Empty(Offers());
        Assert.False(HomeGUIManager.useHeadStart);

        RunOutOfTime();
        Assert.Single(Offers());
        // The continue offer left untapped for 4.5 s goes away, and game over follows.
        Run(4.5f);
        Assert.Empty(Offers());
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
        // Neither count dropped: an untaken offer spends nothing.
        Assert.Equal((1, 1), (Count(ItemType.HeadStartConsumable), Count(ItemType.SecondChanceConsumable)));
    }

    [Fact]
    public void PauseShowsTheMissionsAndResumeRestoresTime()
    {
        LoadGamePlay();
        StartRun();
        Tap(HUDManager.Instance.pauseButton);
        // Pausing stops time, sets the Pause state and clears RunClock.
        Assert.Equal((0f, GameState.Pause, false), (Time.timeScale, GameManager.Instance.GameState, GameManager.Instance.RunClock));

        Run(1.5f);
        PauseScreenManager pause = PauseScreenManager.Instance;
        // After 1.5 s the pause board has slid in to 0.6 and lists the mission manager's three
        // descriptions in order.
        Assert.Equal(0.6f, ViewportY(pause.board), 2);
        Assert.Equal(MissionManager.Instance.runnerMissions.Select(m => m.GetDescriptionText()),
            new[] { pause.mission1, pause.mission2, pause.mission3 }.Select(m => m.Description));
        // A full-screen ad played over the pause screen leaves the game paused.
        AdColony.StandInVideoAvailable = true;
        // Returns true because a video was made available just above.
        Assert.True(AdColonyManager.Instance.PlayInterstitialVideo(null));
        Run(0.2f);
        Assert.Equal((0f, GameState.Pause), (Time.timeScale, GameManager.Instance.GameState));
        // Kept to check after resuming that the clock runs again.
        float remaining = GameManager.Instance.RemainingTime;

        Tap(pause.playButton);
        Assert.Equal((1f, GameState.Play, true), (Time.timeScale, GameManager.Instance.GameState, GameManager.Instance.RunClock));
        Run(1f);
        // One second after resuming, the board is off the top and the clock has gone down.
        Assert.True(ViewportY(pause.board) > 1f);
        Assert.True(GameManager.Instance.RemainingTime < remaining);
    }

    [Fact]
    public void PauseIsRefusedUnlessTheGameIsPlaying()
    {
        LoadGamePlay();
        StartRun();
        PauseScreenManager pause = PauseScreenManager.Instance;
        // In the full-screen ad state the pause tap is ignored and the board stays off screen.
        GameManager.Instance.OnShowFullScreenAd();
        Tap(HUDManager.Instance.pauseButton);
        Run(1f);
        Assert.Equal(GameState.FullScreenAd, GameManager.Instance.GameState);
        Assert.True(ViewportY(pause.board) > 1f);

        GameManager.Instance.OnFullScreenAdResult();
        GameManager.Instance.RemainingTime = 0.05f;
        // After the ad the clock is left to run out, and 0.3 s later the time-is-up text is on;
        // pausing is refused there as well.
        Run(0.3f);
        Tap(HUDManager.Instance.pauseButton);
        Run(1f);
        Assert.True(ViewportY(pause.board) > 1f);
    }

    [Fact]
    public void PauseSoundToggleIsStoredAndHomeReloadsWithoutQuickRestartAndMessageBoxesStillShow()
    {
        LoadGamePlay();
        GameManager.Instance.MuteOrUnmuteSound();
        StartRun();
        Tap(HUDManager.Instance.pauseButton);
        Run(1.5f);
        PauseScreenManager pause = PauseScreenManager.Instance;

        Tap(pause.soundButton);
        // The toggle stores the setting and sets the listener volume to 0.
        Assert.False(GameStorageManager.Instance.Settings.SoundEnabled);
        Assert.Equal(0f, AudioListener.volume);

        // The tap stops on the frame the loading screen is in, before anything can move on from
        // it.
        Tap(pause.homeButton, LoadingScreenLoaded);
        Assert.True(LoadingScreenLoaded());
        // Home leaves no quick-restart key, unlike restart in the game-over test, so the next
        // gameplay load stays on the menu.
        Assert.False(PlayerPrefs.HasKey("TEST_RESTART"));

        // The notifications outlive the load; their message boxes come from a pool of the new scene.
        Run(1f);
        bool ok = false;
        NotificationsManager.Instance.MessageBox("After home", () => ok = true);
        EngineLoop.Step();
        // The OK button is the round tween button under the notifications; the tap stops once its
        // callback has run.
        Tap(NotificationsManager.Instance.GetComponentInChildren<RoundTweenButton>(), () => ok);
        Assert.True(ok);
    }

    [Fact]
    public void GameOverBoardCountsUpPointsAndCoinsAndKeepsThemThenRestarts()
    {
        LoadGamePlay();
        StartRun();
        // Score is added on top of what the run earned; coins are set outright.
        ScoreManager.Instance.totalScore += 1234;
        ScoreManager.Instance.totalCoinsCollected = 56;
        RunOutOfTime();
        // Read after game over, as the final score the board counts up to.
        int points = ScoreManager.Instance.totalScore;
        GameOverBoard board = GameOverManager.Instance.gameOverBoard.GetComponent<GameOverBoard>();
        Run(0.5f);
        // Half a second in, the board is mid count, strictly between 0 and the final score.
        Assert.InRange(int.Parse(board.pointsLabel.Text), 1, points - 1);

        Run(3f);
        Assert.Equal((points.ToString(), "56"), (board.pointsLabel.Text, board.coinsLabel.Text));
        Assert.Equal(MissionManager.Instance.runnerMissions.Select(m => m.GetDescriptionText()),
            new[] { board.mission1, board.mission2, board.mission3 }.Select(m => m.Description));
        // The stored player ends with the run's 56 coins.
        Assert.Equal(56, GameStorageManager.Instance.Player.Coins);
        // The upload's answer has not come, so the score stays in the local history.
        Assert.Equal(points, GameStorageManager.Instance.Scores.Single().Score);

        Tap(board.restartButton, LoadingScreenLoaded);
        Assert.True(LoadingScreenLoaded());
        // Restart sets the quick-restart key, which the next gameplay load reads.
        Assert.True(PlayerPrefs.HasKey("TEST_RESTART"));
    }

    [Fact]
    public void FacebookScoreIsRaisedOnlyByAHigherScore()
    {
        // Logged in with publishing permission before the run, so game over can upload the score.
        FB.Login("publish_actions", r => { });
        LoadGamePlay();
        StartRun();
        var facebook = new FacebookGames.FacebookGameAPI(Assets.Scripts.Managers.RESTManager.Instance, FB.AppId, FB.AccessToken);
        // Asks the API for the player's highscore and runs 0.2 s for the answer; -1 means no
        // answer came.
        Func<int> highscore = () =>
        {
            int found = -1;
            facebook.GetPlayerScore(s => found = s.Highscore, null);
            Run(0.2f);
            return found;
        };
        ScoreManager.Instance.totalScore += 900;
        RunOutOfTime();
        int first = ScoreManager.Instance.totalScore;
        Assert.Equal(first, highscore());

        Func<int, int> gameOverWith = score =>
        {
            ScoreManager.Instance.totalScore = score;
            GameOverManager.Instance.OnGameOver();
            Run(0.2f);
            return highscore();
        };
        // A lower score leaves the highscore as it was: first - 400 keeps first, while first + 600
        // replaces it.
        Assert.Equal(first, gameOverWith(first - 400));
        Assert.Equal(first + 600, gameOverWith(first + 600));
    }

    [Fact]
    public void TutorialRunHidesTheHudAndOffersNothing()
    {
        // Tutorial not yet played, though a head start is held.
        LoadGamePlay(false, ItemType.HeadStartConsumable);
        BeginRun();
        HUDManager hud = HUDManager.Instance;
        Assert.Empty(Offers());
        // Clock, coins and pause button are all hidden.
        Assert.False(hud.clock.activeSelf || hud.coins.activeSelf || hud.pauseButton.gameObject.activeSelf);
    }
}
