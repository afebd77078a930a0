/*
 * Drives the gameplay scene's home menu, missions, settings screen and notification layer through
 * the shared engine loop, checking screen positions, stored values and game state after set
 * amounts of time. Helpers load the scene and wait for the menu buttons to land, tap with pointer
 * input through the camera that draws the target, press keys one frame at a time, and read texts
 * back from labels and message boxes. Mission progress is driven by posting events to the event
 * tracker directly, while the mission level and quick restart go through PlayerPrefs keys that
 * later loads read. Each test starts from EngineTest's fresh state with the tutorial marked as
 * played.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Storage;
using Assets.Storage.Models;
using GameSync;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The home menu, missions, settings and notifications, played through the gameplay scene.</summary>
public class MenuTests : EngineTest
{
    public MenuTests()
    {
        // Not the first run, so missions count.
        GameStorageManager.Instance.Settings = new Settings { HasPlayedTutorial = true };
    }

    /// <summary>
    /// Looked up on each use instead of being cached, so it is the camera of whichever scene is
    /// loaded.
    /// </summary>
    static Camera GuiCamera { get { return GameObject.FindGameObjectWithTag(Tags.GUICamera).camera; } }
    static HomeGUIManager Home { get { return HomeGUIManager.Instance; } }
    /// <summary>
    /// Left to right once landed, at viewport x 0.63, 0.73, 0.83 and 0.93.
    /// </summary>
    static GameObject[] HomeButtons { get { return new[] { Home.missionsButton, Home.rankingButton, Home.storeButton, Home.settingsButton }; } }

    /// <summary>The gameplay scene, left on the home menu once its buttons have landed.</summary>
    static void LoadHome()
    {
        Load("GamePlay");
        // In 1.8 s the buttons drop from 1.1 to 0.9 of the viewport height; before that, home
        // input is ignored.
        Run(1.8f);
    }

    /// <summary>The gameplay scene a few frames on: the game manager, made on the first frame, has its missions listening.</summary>
    static void LoadRun()
    {
        Load("GamePlay");
        // 0.1 s is a few frames, well before the home buttons land.
        Run(0.1f);
    }

    static Vector3 Viewport(GameObject go, Camera camera = null)
    {
        return (camera ?? GuiCamera).WorldToViewportPoint(go.transform.position);
    }

    /// <summary>Presses and releases on the object, through the camera that draws its layer, and waits for the click.</summary>
    static void Tap(GameObject target)
    {
        // The notifications layer is drawn by its own camera, so its objects are hit through that
        // camera.
        Camera camera = target.layer == LayerMask.NameToLayer(Layers.Notifications) ? NotificationsManager.Instance.camera : GuiCamera;
        TapAt(camera.WorldToViewportPoint(target.transform.position));
    }

    static void TapAt(Vector3 viewport)
    {
        // Depth is set to 0; only x and y in pixels matter for the pointer.
        var screen = new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0);
        Input.SetPointer(screen, true);
        EngineLoop.Step();
        Input.SetPointer(screen, false);
        EngineLoop.Step();
        // A press frame and a release frame, then 0.3 s for whatever tween the click starts.
        Run(0.3f);
    }

    static void Key(KeyCode key)
    {
        Input.PressKey(key);
        // One frame, so the key press is seen in a single update.
        EngineLoop.Step();
    }

    static GameObject OpenSettings()
    {
        LoadHome();
        Tap(Home.settingsButton);
        Run(3f);
        // Returned so a test can check later that the screen was destroyed.
        return Object.FindObjectOfType<SettingsScreenController>().gameObject;
    }

    static string Label(string button)
    {
        return GameObject.Find(button).GetComponentInChildren<MultipleTextMeshLabel>().Text;
    }

    static string[] MessageBoxTexts()
    {
        // Every TextMesh under the notifications; an empty array means no box is showing.
        return NotificationsManager.Instance.GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray();
    }

    static GameObject MessageBoxOk()
    {
        return NotificationsManager.Instance.GetComponentInChildren<RoundTweenButton>().gameObject;
    }

    // Home menu

    [Fact]
    public void HomeButtonsDropInTapToPlayBlinksAndTheSettingsButtonOpensSettings()
    {
        Load("GamePlay");
        // Just after the load the buttons wait above the screen at 1.1.
        Assert.All(HomeButtons, b => Assert.Equal(1.1f, Viewport(b).y, 2));
        Run(1.8f);
        // Rounded to two decimals so tiny float differences do not fail the x check.
        Assert.Equal(new[] { 0.63f, 0.73f, 0.83f, 0.93f }, HomeButtons.Select(b => (float)Math.Round(Viewport(b).x, 2)));
        Assert.All(HomeButtons, b => Assert.Equal(0.9f, Viewport(b).y, 2));
        var tapToPlay = Home.tapToPlay.GetComponent<MultipleTextMeshLabel>();
        bool visible = tapToPlay.IsVisible;
        Run(0.5f);
        // Tap to play blinks: its visibility flips within half a second.
        Assert.NotEqual(visible, tapToPlay.IsVisible);

        Tap(Home.settingsButton);
        Run(3f);
        Assert.NotNull(Object.FindObjectOfType<SettingsScreenController>());
        Assert.Equal("Sound On", Label("ButtonSound"));
        // Opening settings lifts the home buttons back above the screen.
        Assert.All(HomeButtons, b => Assert.Equal(1.1f, Viewport(b).y, 2));
    }

    [Fact]
    public void ATapAwayFromTheButtonsStartsARun()
    {
        LoadHome();
        // (0.4, 0.4) is away from the row of buttons at height 0.9, so the tap starts a run.
        TapAt(new Vector3(0.4f, 0.4f));
        Run(0.6f);
        Assert.Equal(GameState.Play, GameManager.Instance.GameState);
        // The run hands the main camera over to its follow script.
        Assert.True(Camera.main.GetComponent<SmoothFollowCamera>().enabled);
        Assert.All(HomeButtons, b => Assert.Equal(1.1f, Viewport(b).y, 2));
    }

    [Fact]
    public void TheRankingOpenedFromTheGameOverBoardClosesBackToIt()
    {
        // The phone answers, so the ranking's sync and first page load.
        Device.Register();
        LoadHome();
        TapAt(new Vector3(0.4f, 0.4f));
        Run(5f);
        GameManager.Instance.RemainingTime = 0.05f;
        // 5 s take the run past the countdown; after the clock runs out, 6 s cover time-is-up and
        // the board sliding in.
        Run(6f);
        GameOverBoard board = GameOverManager.Instance.gameOverBoard.GetComponent<GameOverBoard>();
        Tap(board.rankingButton.gameObject);
        Run(3f);

        // Its close button sits in the corner where the HUD's pause button was during the run.
        Tap(Object.FindObjectsOfType<RoundTweenButton>().Single(b => b.name == "CloseButton" && b.transform.parent == null).gameObject);
        Run(4f);
        Assert.Null(Object.FindObjectOfType<LeaderbordsScreen>());
        // The board is back at its shown height of 0.6.
        Assert.Equal(0.6f, Viewport(board.gameObject).y, 2);
    }

    [Fact]
    public void HomeInputWaitsForTheButtonsToLandAndForMessageBoxesToClose()
    {
        Load("GamePlay");
        Run(0.5f);
        Key(KeyCode.Escape);
        TapAt(new Vector3(0.4f, 0.4f));
        // At 0.5 s the buttons are still falling, so neither Escape nor the tap is acted on.
        Run(1f);
        Assert.False(Application.quitRequested);
        Assert.Equal(GameState.MainMenu, GameManager.Instance.GameState);

        // An open box also blocks the tap that would start a run.
        NotificationsManager.Instance.MessageBox("Hello");
        TapAt(new Vector3(0.4f, 0.4f));
        Run(1f);
        Assert.Equal(GameState.MainMenu, GameManager.Instance.GameState);

        Key(KeyCode.Escape);
        // With the buttons landed, Escape asks to quit even while the box is open.
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TheQuickRestartKeyStartsARunAtOnceOnTheNextLoadOnly()
    {
        // With the key set, the load skips the menu and the key is removed once used.
        PlayerPrefs.SetFloat("TEST_RESTART", 12f);
        Load("GamePlay");
        Run(1f);
        Assert.Equal(GameState.Play, GameManager.Instance.GameState);
        Assert.False(PlayerPrefs.HasKey("TEST_RESTART"));

        LoadHome();
        // A second load finds no key and stays on the menu with the buttons landed.
        Assert.Equal(GameState.MainMenu, GameManager.Instance.GameState);
        Assert.All(HomeButtons, b => Assert.Equal(0.9f, Viewport(b).y, 2));
    }

    [Fact]
    public void AnInterstitialPlaysBeforeTheMenuOnceEnoughRunsHavePassed()
    {
        LoadHome();
        AdColonyManager ads = AdColonyManager.Instance;
        AdColony.StandInVideoAvailable = true;
        // Set to 2, the reload shows no interstitial; set to 3, the very next load plays one.
        ads.RunCountsControl = 2;
        LoadHome();
        Assert.False(ads.HasShownInterstitialAdThisSession);

        ads.RunCountsControl = 3;
        Load("GamePlay");
        // Already shown once the load's first frame has run.
        Assert.True(ads.HasShownInterstitialAdThisSession);
        Run(1.8f);
        Assert.Equal(GameState.MainMenu, GameManager.Instance.GameState);
        // After the ad the menu comes up as usual, with time scale back at 1.
        Assert.Equal(1f, Time.timeScale);
        Assert.All(HomeButtons, b => Assert.Equal(0.9f, Viewport(b).y, 2));
    }

    // Missions

    [Fact]
    public void CompletingTheLevelOneMissionsShowsThePopUpAndLevelsUp()
    {
        LoadRun();
        MissionManager missions = MissionManager.Instance;
        // The debug keys do nothing in play.
        Key(KeyCode.N);
        Key(KeyCode.C);
        // N and C pressed during play leave the coins at 0 and the level at 1.
        Assert.Equal(0, ScoreManager.Instance.totalCoinsCollected);
        Assert.Equal(1, missions.Level);
        Assert.Equal(new[] { "Open the store. ", "Score at least 100 points in a single spin. ", "Score 1350 points in a single run.  1350 points left." },
            missions.runnerMissions.Select(m => m.GetDescriptionText()));

        // One event of 1350 meets the run-score target alone; the pop-up shows only the start of
        // the description.
        EventTracker.Instance.SetEvent("PointsScored", 1350);
        Run(0.6f);
        MissionNotificationPopup popUp = Object.FindObjectOfType<MissionNotificationPopup>();
        Assert.Equal("Score 1350 points in a single ", popUp.textLabel.Text);
        // Measured through the notifications camera; the pop-up sits in the upper half.
        Assert.InRange(Viewport(popUp.gameObject, NotificationsManager.Instance.camera).y, 0.5f, 1f);

        EventTracker.Instance.SetEvent("PointsInASpin", 100);
        EventTracker.Instance.SetEvent("OpenGameStore", 1);
        Run(1.1f);
        // With all three level-one missions done, the level rises to 2 and is saved under
        // PlayerMissionLevelKey.
        Assert.Equal(2, missions.Level);
        Assert.Equal(2, PlayerPrefs.GetInt("PlayerMissionLevelKey", 0));
        Assert.Equal("Collect 200 coins in a single run.  200 coins left.", missions.runnerMissions[0].GetDescriptionText());
        // The new level's missions start unfinished.
        Assert.All(missions.runnerMissions, m => Assert.False(m.IsFinished));
    }

    [Fact]
    public void SingleEventsMustReachTheTargetAloneAndOnlyCumulativeProgressOutlivesARun()
    {
        LoadRun();
        RunnerMission spin = MissionManager.Instance.runnerMissions[1];
        EventTracker.Instance.SetEvent("PointsInASpin", 60);
        EventTracker.Instance.SetEvent("PointsInASpin", 60);
        // Two spins of 60 do not make one spin of 100: a single-event mission needs one event at
        // or above its target.
        Assert.False(spin.IsFinished);

        // Level 2 is put under the saved key that the next load reads.
        PlayerPrefs.SetInt("PlayerMissionLevelKey", 2);
        LoadRun();
        EventTracker.Instance.SetEvent("CoinsCollected", 150);
        EventTracker.Instance.SetEvent("BoxCrashed", 40);
        // 150 of the 200 coins in this run leave 50.
        Assert.Equal("Collect 200 coins in a single run.  50 coins left.", MissionManager.Instance.runnerMissions[0].GetDescriptionText());

        LoadRun();
        RunnerMission[] missions = MissionManager.Instance.runnerMissions;
        Assert.Equal("Collect 200 coins in a single run.  200 coins left.", missions[0].GetDescriptionText());
        // After the reload the single-run coins are back at 200 left, while the cumulative boxes
        // keep their 40, leaving 60.
        Assert.Equal("Break at least 100 wooden boxes in multiple runs.  60 wooden boxes left.", missions[2].GetDescriptionText());
        EventTracker.Instance.SetEvent("BoxCrashed", 60);
        // 60 more boxes make 100 across runs.
        Assert.True(missions[2].IsFinished);
    }

    [Fact]
    public void TheMissionsScreenShowsTheLevelsMissionsAndItsBackButtonLeavesAWorkingMenu()
    {
        LoadHome();
        Tap(Home.missionsButton);
        Run(3f);
        MissionScreenManager screen = MissionScreenManager.Instance;
        // The level label is x followed by the level.
        Assert.Equal("x1", screen.missionLevelText.Text);
        Assert.Equal("Open the store. ", screen.mission1.Description);

        Tap(screen.backButton.gameObject);
        Run(2.5f);
        // Back slides the board up to 1.5 and brings the home buttons down to 0.9; the settings
        // tap that follows checks the menu still responds.
        Assert.Equal(1.5f, Viewport(screen.board.gameObject).y, 2);
        Assert.All(HomeButtons, b => Assert.Equal(0.9f, Viewport(b).y, 2));
        Tap(Home.settingsButton);
        Run(3f);
        Assert.NotNull(Object.FindObjectOfType<SettingsScreenController>());
    }

    [Fact]
    public void SkippingAMissionCostsItsPriceOrOffersTheCoinPacks()
    {
        Player player = GameStorageManager.Instance.Player;
        // 2500 coins pay for one skip at 2000 and leave 500, too few for a second.
        player.Coins = 2500;
        GameStorageManager.Instance.Player = player;
        LoadHome();
        Tap(Home.missionsButton);
        Run(3f);
        MissionScreenManager screen = MissionScreenManager.Instance;
        Assert.Equal(0.5f, Viewport(screen.board.gameObject).y, 2);

        Tap(screen.mission1.buttonSkip.gameObject);
        Run(0.5f);
        // The first tap on skip only shows the price; buying takes a tap on the purchase button.
        Assert.Equal(MissionState.PriceShown, screen.mission1.State);
        // Tapped twice quickly, the second tap landing while the button collapses, the skip is bought once.
        Vector3 purchase = Viewport(screen.mission1.buttonPurchase.gameObject);
        // Pointer state for each frame: press, release, two idle frames, press again, release.
        foreach (bool down in new[] { true, false, false, false, true, false, false })
        {
            Input.SetPointer(new Vector3(purchase.x * Screen.width, purchase.y * Screen.height, 0), down);
            EngineLoop.Step();
        }
        Run(0.3f);
        Assert.Empty(MessageBoxTexts());
        // Charged once: 2500 - 2000 = 500.
        Assert.Equal(500, GameStorageManager.Instance.Player.Coins);
        Assert.True(MissionManager.Instance.runnerMissions[0].IsFinished);
        Assert.Equal(MissionState.Completed, screen.mission1.State);

        Tap(screen.mission2.buttonSkip.gameObject);
        Run(0.5f);
        Tap(screen.mission2.buttonPurchase.gameObject);
        // With 500 coins the second skip charges nothing, leaves the mission unfinished and opens
        // the not-enough-coins box.
        Assert.Equal(500, GameStorageManager.Instance.Player.Coins);
        Assert.False(MissionManager.Instance.runnerMissions[1].IsFinished);
        Assert.Equal(new[] { "Sorry! Not enough coins! Go to Store and buy more coins!" }, MessageBoxTexts());

        Tap(MessageBoxOk());
        Run(1.5f);
        // OK on that box opens the store on its coin packs.
        Assert.True(Object.FindObjectOfType<GameStoreScreen>().CoinsPacksScreenEnabled);

        // Opened from the row, the store has no close callback and closes itself; the purchase button is still there.
        GUI.Click("Close");
        EngineLoop.Step();
        // One frame after the Close click the store is gone.
        Assert.Null(Object.FindObjectOfType<GameStoreScreen>());
        Tap(screen.mission2.buttonPurchase.gameObject);
        // The row's purchase button still works and shows the box again.
        Assert.Equal(new[] { "Sorry! Not enough coins! Go to Store and buy more coins!" }, MessageBoxTexts());
    }

    // Settings

    [Fact]
    public void TheSoundToggleIsSavedAndMutes()
    {
        OpenSettings();
        Assert.True(GameStorageManager.Instance.Settings.SoundEnabled);
        // By default sound and notifications are on.
        Assert.Equal("Notifications On", Label("ButtonNotifications"));

        Tap(GameObject.Find("ButtonSound"));
        Assert.False(GameStorageManager.Instance.Settings.SoundEnabled);
        // Muting sets the listener volume to 0 as well as storing the flag.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("Sound Off", Label("ButtonSound"));
    }

    [Fact]
    public void ASoundTapRefusedDuringTheSlideInDoesNotSpoilTheNextTap()
    {
        LoadHome();
        var stored = GameStorageManager.Instance.Settings;
        stored.SoundEnabled = false;
        // Sound is stored off before the settings open.
        GameStorageManager.Instance.Settings = stored;
        Tap(Home.settingsButton);
        Run(1.8f);
        GameObject sound = GameObject.Find("ButtonSound");
        ToggleButton toggle = sound.GetComponent<ToggleButton>();
        // 1.8 s into the slide-in, the buttons still block input.
        Assert.True(toggle.blockInput);
        // Set by the screen while still locked, the button shows the stored "off".
        Assert.Equal("Sound Off", Label("ButtonSound"));
        Assert.Same(toggle.ToggledSprite, sound.GetComponent<SpriteRenderer>().sprite);
        Tap(sound);
        Assert.False(GameStorageManager.Instance.Settings.SoundEnabled);
        // The tap during the lock changes neither the stored setting nor the sprite.
        Assert.Same(toggle.ToggledSprite, sound.GetComponent<SpriteRenderer>().sprite);

        Run(2f);
        Tap(sound);
        // After the slide-in, the first tap turns sound on, so the refused tap left nothing
        // pending.
        Assert.True(GameStorageManager.Instance.Settings.SoundEnabled);
    }

    [Fact]
    public void FacebookSignsInAndOutAndCreditsPrivacyAndEscapeLeadBackHome()
    {
        GameObject settings = OpenSettings();
        Tap(GameObject.Find("ButtonFacebook"));
        Assert.True(FB.IsLoggedIn);
        // Logging in through the button also stores the user's id and name on the player.
        Assert.Equal(FB.UserId, GameStorageManager.Instance.Player.FacebookId);
        Assert.Equal(Environment.GetEnvironmentVariable("FB_STANDIN_USER_NAME") ?? "Player One", GameStorageManager.Instance.Player.Name);
        Assert.Equal("Facebook logout", Label("ButtonFacebook"));
        Tap(GameObject.Find("ButtonFacebook"));
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("Facebook login", Label("ButtonFacebook"));

        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured to see what the privacy button opens, and put back in finally
        // so later tests print as usual.
        Console.SetOut(log);
        try { Tap(GameObject.Find("ButtonPrivacy")); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL http://privacy.example/privacypolicy.html", log.ToString());

        Tap(GameObject.Find("ButtonCredits"));
        Assert.NotNull(Object.FindObjectOfType<CreditsController>());
        Key(KeyCode.Escape);
        Run(1.5f);
        Assert.Null(Object.FindObjectOfType<CreditsController>());
        Key(KeyCode.Escape);
        Run(2.5f);
        // The first Escape closes the credits; the second closes settings, destroying the object
        // OpenSettings returned, and the home buttons land again.
        Assert.True(settings == null);
        Assert.All(HomeButtons, b => Assert.Equal(0.9f, Viewport(b).y, 2));
    }

    // Notifications

    [Fact]
    public void MessageBoxesAskedForWhileAnotherIsOpenShowAfterOkEachRunningItsOwnCallbackOnce()
    {
        LoadRun();
        var oks = new System.Collections.Generic.List<string>();
        // Four boxes: the fourth reuses the first box of the pool of three.
        foreach (string text in new[] { "First", "Second", "Third", "Fourth" })
            NotificationsManager.Instance.MessageBox(text, () => oks.Add(text));
        EngineLoop.Step();
        // Only one box shows at a time, and the game is frozen while it does.
        Assert.Equal(new[] { "First" }, MessageBoxTexts());
        Assert.Equal(0f, Time.timeScale);

        Tap(MessageBoxOk());
        Run(0.6f);
        Assert.Equal(new[] { "Second" }, MessageBoxTexts());
        // IsShown stays true between boxes, and each OK runs only its own callback.
        Assert.True(NotificationsManager.IsShown);
        Assert.Equal(new[] { "First" }, oks);

        for (int i = 0; i < 3; i++)
        {
            Tap(MessageBoxOk());
            Run(0.6f);
        }
        Assert.Empty(MessageBoxTexts());
        Assert.False(NotificationsManager.IsShown);
        Assert.Equal(1f, Time.timeScale);
        // After the fourth OK nothing shows, time runs again, and every callback ran once, in
        // order.
        Assert.Equal(new[] { "First", "Second", "Third", "Fourth" }, oks);

        // A box that an OK's callback opens keeps the game frozen once the closed box has gone.
        NotificationsManager.Instance.MessageBox("Fifth", () => NotificationsManager.Instance.MessageBox("Sixth"));
        EngineLoop.Step();
        Tap(MessageBoxOk());
        Run(0.6f);
        Assert.Equal(new[] { "Sixth" }, MessageBoxTexts());
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void MusicAlreadyPlayingOnThePhoneOffersToBeginWithNoSound()
    {
        // Set only around Register and cleared at once, so no later test sees it.
        Environment.SetEnvironmentVariable("DEVICE_MUSIC_PLAYING", "1");
        try { Device.Register(); }
        finally { Environment.SetEnvironmentVariable("DEVICE_MUSIC_PLAYING", null); }
        LoadRun();
        // The load opens the warning box.
        Assert.Equal(new[] { "The system is already playing a music, your game will begin with no sound" }, MessageBoxTexts());

        Tap(MessageBoxOk());
        Assert.False(GameStorageManager.Instance.Settings.SoundEnabled);
        // OK on it turns sound off in the stored settings and in the listener.
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void MissionPopUpsSlideInOneAtATime()
    {
        LoadRun();
        NotificationsManager.Instance.NotifyMissionSuccess("First");
        // Two successes in a row: the second waits above the screen while the first shows.
        NotificationsManager.Instance.NotifyMissionSuccess("Second");
        Run(1f);
        Camera camera = NotificationsManager.Instance.camera;
        MissionNotificationPopup[] popUps = Object.FindObjectsOfType<MissionNotificationPopup>();
        GameObject first = popUps.Single(p => p.textLabel.Text == "First").gameObject;
        GameObject second = popUps.Single(p => p.textLabel.Text == "Second").gameObject;
        Assert.InRange(Viewport(first, camera).y, 0.5f, 1f);
        Assert.True(Viewport(second, camera).y > 1f);
        Assert.True(NotificationsManager.IsMissionShown);

        // After 2.5 s more the first pop-up is destroyed and the second has slid in.
        Run(2.5f);
        Assert.True(first == null);
        Assert.InRange(Viewport(second, camera).y, 0.5f, 1f);
        Assert.False(NotificationsManager.IsMissionShown);
    }

    [Fact]
    public void TheSharedMessageBoxFreezesTheGameUntilOk()
    {
        LoadRun();
        SelveFen.GUI.MessageBox.Show("Paused for a word");
        // The box opened by this call is found in the scene by the name MessageBox.
        GameObject box = GameObject.Find("MessageBox");
        Assert.Equal("Paused for a word", box.GetComponentInChildren<TextMesh>().text);
        Assert.Equal(0f, Time.timeScale);
        // 0.7 s lets it finish appearing before OK is tapped.
        Run(0.7f);

        Tap(box.GetComponentInChildren<RoundTweenButton>().gameObject);
        Run(0.5f);
        Assert.True(box == null);
        Assert.False(SelveFen.GUI.MessageBox.isShown);
        // OK destroys the box, clears isShown and sets time scale back to 1.
        Assert.Equal(1f, Time.timeScale);
    }
}
