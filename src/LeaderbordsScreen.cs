/*
 * Shows a leaderboard screen with four tabs: global, monthly, weekly and Facebook friends. Each
 * tab keeps its own player list, scroll state and server row window. Update maps the selected tab
 * index onto CurrentTab every frame, and the CurrentTab setter starts a load through
 * updateTabData. That load fetches rankings from the game server or friend scores from Facebook
 * and appends them to the tab. OnGUI draws only the rows in view, and scroll-edge callbacks move
 * the row window and load more. UpdatePlayerScore keeps the global score and the Facebook high
 * score in step by pushing the higher one to the other side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Assets.Leaderboards.UI;
using System.Linq;
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using Assets.Leaderboards;
using Bitrave.Azure;
using Facebook;
using Facebook.MiniJSON;
using FacebookGames;
using FacebookGames.Models;
using GameSync;
using Assets.Storage.Models;
using Assets.Storage;
using Assets.Scripts.Storage.Models;

/// <summary>
/// Awake builds the Facebook client and the back button, and Start loads textures and tabs
/// afterwards. From then on, Update handles input and tab switching, and OnGUI draws the screen.
/// </summary>
public class LeaderbordsScreen : MonoBehaviour {
    const String DEBUG_TAG = "LeaderbordsScreen => ";

    /// <summary>
    /// Which button a row shows in its right-hand column and what a tap on it does. None shows no
    /// button and lets the score column move right. ShareScore marks the player's own row.
    /// Challenger can send a challenge. Challenged waits until the challenge interval has passed.
    /// </summary>
    public enum FacebookAction {
        None,
        ShareScore,
        Challenger,
        Challenged
    }

    /// <summary>
    /// The order matters: values 1 to 12 index leaguesTextures at value minus 1, so Sapphire uses
    /// slot 0 and Pug slot 11. None means no badge, which is the only case where a photo can be
    /// drawn instead.
    /// </summary>
    public enum League {
        None,
        Sapphire,
        Platine,
        Gold, 
        Silver, 
        Bronze, 
        Cooper, 
        Iron, 
        Jalremex, 
        Wolfhound, 
        Husky, 
        Beagle, 
        Pug 
    }

    /// <summary>
    /// One drawn row. Position is the rank shown on screen, while RowNumber is the server row used
    /// for sorting and paging. Color tints the raised text, and it is white for the local player.
    /// </summary>
    public class PlayerData {
        public League League;
        public Texture2D Photo;
        public string Name;
        public int Position;
        public int Score;
        public string FacebookId;
        /// <summary>
        /// Set before a photo request so that drawing, which runs every frame, does not ask for the
        /// same photo again. It is cleared only on failure, so a failed photo is retried on a later
        /// frame.
        /// </summary>
        public bool IsLoadingPhoto;
        public FacebookAction FacebookAction;
        public int RowNumber;
        public Color Color;
    }

    /// <summary>
    /// Per-tab state. MinimumRow and MaximumRow are the server row window for the next fetch. When
    /// they are equal, updateTabData treats the tab as having nothing to fetch.
    /// </summary>
    public class TabData {
        /// <summary>
        /// Page size for scroll-driven fetches.
        /// </summary>
        public const int RowsToFetch = 50;

        public readonly List<PlayerData> Players;
        public readonly ScrollViewer ScrollViewer;
        public PlayerData CurrentPlayer;
        /// <summary>
        /// True while a request for this tab is in flight. During that time updateTabData refuses
        /// to start another request and the scroll callbacks do nothing. Tab switches and row
        /// buttons are ignored, the back button blocks input, and the loading view is drawn.
        /// </summary>
        public bool IsLoading;

        /// <summary>
        /// Starting at 1 to 50 makes the first ranged fetch of a tab ask for the top 50 rows.
        /// </summary>
        public int MinimumRow = 1;
        public int MaximumRow = TabData.RowsToFetch;

        /// <summary>
        /// Each tab gets its own vertical ScrollViewer starting at offset zero, so switching tabs
        /// keeps each list's scroll position.
        /// </summary>
        public TabData() {
            this.Players = new List<PlayerData>();
            this.ScrollViewer = new ScrollViewer();
            this.ScrollViewer.Mode = ScrollViewer.ScrollViewerMode.Vertically;
            this.ScrollViewer.ContentsOffset = Vector2.zero;
            this.ScrollViewer.MaximumScrollVelocity = 100f;
        }
    }

    // REST & FACEBOOK
    private GameSync.ServerHandler serverHandler;
    /// <summary>
    /// Null until the user has a Facebook session. The Facebook tab and photo loading need it, and
    /// UpdatePlayerScore does nothing without it.
    /// </summary>
    private FacebookGames.FacebookGameAPI facebook;

    // TEXTURES
    private Texture2D backgroundLayerTexture;
    private Texture2D backgroundTexture;
    private Texture2D rankingTitleTexture;
    /// <summary>
    /// One tab-bar image per tab, indexed by rankingModeIndex, so the bar art shows which tab is
    /// selected.
    /// </summary>
    private Texture2D[] rankingModeTextures;
    private Texture2D playerComponentBackgroundTexture;
    /// <summary>
    /// Twelve badges, one for each League value except None.
    /// </summary>
    private Texture2D[] leaguesTextures;
    private Texture2D shareButtonTexture;
    private Texture2D challengerButtonTexture;
    private Texture2D challengedButtonTexture;

    // VIEWS
    private LoadingView loadingView;

    // RANKING DATA
    private int rankingModeIndex;
    /// <summary>
    /// Screen rect of the list. OnGUI recomputes it, and Update reads it for scroll bounds and
    /// touch hit tests.
    /// </summary>
    private Rect scrollableArea;
    /// <summary>
    /// A single style changed before every label, so each draw must set any font size, alignment or
    /// color it relies on.
    /// </summary>
    private GUIStyle textStyle;

    // FACEBOOK
    private const String globalRankingTitleLabel = "GLOBAL";
    private const String monthlyRankingTitleLabel = "MONTHLY";
    private const String weeklyRankingTitleLabel = "WEEKLY";
    private const String facebookRankingTitleLabel = "FRIENDS";

    /// <summary>
    /// Copy of OnGUI's scale for use in Update. It stays 0 until the first OnGUI call, so until
    /// then a row's size is just the 10 px margin.
    /// </summary>
    protected float BackgroundScale;
    /// <summary>
    /// Keeps the Facebook login prompt from opening on every frame while the Facebook tab stays
    /// selected. It is reset whenever CurrentTab changes to another tab.
    /// </summary>
    private bool askedOnceToLoginFacebook;
    /// <summary>
    /// Lets only one score reconciliation run at a time. Every callback path of UpdatePlayerScore
    /// clears it.
    /// </summary>
    private bool isUpdatingPlayerScore;

    // CLOSE SCREEN
    private bool closeButtonPressed;
    /// <summary>
    /// Receives this GameObject when the screen closes.
    /// </summary>
    private Action<GameObject> onCloseCallback;
    /// <summary>
    /// Cancelled on a repeated close press.
    /// </summary>
    private LTDescr closeAnimation;
    /// <summary>
    /// Viewport positions of the back button: it starts above the top edge at y 1.1, slides to 0.9,
    /// and sits at x 0.93 near the right edge.
    /// </summary>
    private const float finalY = 0.9f;
    private const float initialY = 1.1f;
    private const float homeButtonX = 0.93f;

    // TABS
    private TabData globalRankingTab;
    private TabData monthlyRankingTab;
    private TabData weeklyRankingTab;
    private TabData facebookRankingTab;

    /// <summary>
    /// Update assigns this every frame from rankingModeIndex, so an unchanged value must return
    /// early. Assigning null makes the next frame's assignment count as a change, which reloads the
    /// tab.
    /// </summary>
    public TabData CurrentTab {
        get {
            return this.currentTab;
        }

        set {
            // Without a Facebook client the tab is never stored as current, so each frame's
            // assignment lands here again and reruns the login step in updateTabData.
            // askedOnceToLoginFacebook keeps that from prompting more than once.
            if (value == this.facebookRankingTab && facebook == null) {
                this.currentTab = null;
                this.updateTabData(this.facebookRankingTab);
                return;
            }

            if (this.currentTab == value) {
                return;
            }

            this.currentTab = value;
            
            // Leaving the Facebook tab and coming back allows the login prompt to open once more.
            this.askedOnceToLoginFacebook = false;

            // Every real tab change triggers a load attempt. updateTabData returns early when the
            // window is closed or the tab is already loading.
            this.updateTabData(this.currentTab);
        }
    }

    private TabData currentTab;

    /// <summary>
    /// Tab label areas in the unscaled pixels of the tab-bar image. updateTabsLabelBoundingBox
    /// scales and offsets them every frame into the rects below, which serve both label drawing and
    /// touch hit tests.
    /// </summary>
    private readonly Rect globalTabBoundingBox = new Rect(12, 21, 247, 78);
    private readonly Rect monthlyTabBoundingBox = new Rect(234, 20, 249, 76);
    private readonly Rect weeklyTabBoundingBox = new Rect(459, 16, 247, 75);
    private readonly Rect facebookTabBoundingBox = new Rect(683, 13, 247, 78);
    private Rect scaledGlobalTabBoundingBox = new Rect();
    private Rect scaledMonthlyTabBoundingBox = new Rect();
    private Rect scaledWeeklyTabBoundingBox = new Rect();
    private Rect scaledFacebookTabBoundingBox = new Rect();

    // TAB
    private readonly Color activatedTabColor = new Color(250 / 255f, 199 / 255f, 149 / 255f);
    private readonly Color deactivatedTabColor = new Color(224 / 255f, 138 / 255f, 94 / 255f);

    // PLAYERS
    private readonly Color playerDataColor = new Color(239 / 255f, 182 / 255f, 125 / 255f);
    /// <summary>
    /// Fill behind a friend's photo, drawn through the shared 1x1 texture.
    /// </summary>
    private readonly Color photoSquareColor = new Color(242 / 255f, 185 / 255f, 132 / 255f);

    /// <summary>
    /// Last screen size seen by OnGUI; a change moves the back button horizontally.
    /// </summary>
    int currentScreenWidth;
    int currentScreenHeight;

    // GUI
    private GameObject backButtonGameObject;
    private SpriteButton backSpriteButton;
    /// <summary>
    /// Restored when a notification closes, since the button is scaled to zero while one is shown.
    /// </summary>
    private Vector3 defaultBackSpriteButtonLocalScale;

    // Use this for initialization
    void Start() {
        // Runs after Awake, so the back button already exists by now. Everything OnGUI and Update
        // read is loaded here.
        this.serverHandler = new ServerHandler();
        
        // BACKGROUND
        this.backgroundLayerTexture = new Texture2D(1, 1);
        // A 1x1 black texture at 40% opacity that dims whatever area it is stretched over. Rows
        // recolor it for photo squares, which is why OnGUI sets this color again every frame.
        var shadowsColor = Color.black;
        shadowsColor.a = 0.4f;
        this.backgroundLayerTexture.SetPixel(0, 0, shadowsColor);
        this.backgroundLayerTexture.Apply();

        // RANKING
        this.rankingModeIndex = 0;
        this.backgroundTexture = Resources.Load("Sprites/bg_ranking") as Texture2D;
        this.rankingTitleTexture = Resources.Load("Sprites/ranking_title") as Texture2D;
        // Four entries, matching rankingModeIndex values 0 to 3.
        this.rankingModeTextures = new Texture2D[4];
        this.rankingModeTextures[0] = Resources.Load("Sprites/barra_superior_ranking_01") as Texture2D;
        this.rankingModeTextures[1] = Resources.Load("Sprites/barra_superior_ranking_02") as Texture2D;
        this.rankingModeTextures[2] = Resources.Load("Sprites/barra_superior_ranking_03") as Texture2D;
        this.rankingModeTextures[3] = Resources.Load("Sprites/barra_superior_ranking_04") as Texture2D;

        // PLAYER
        this.playerComponentBackgroundTexture = Resources.Load("Sprites/bg_lista_ranking") as Texture2D;
        
        // LEAGUES
        this.leaguesTextures = new Texture2D[12];
        // Slot order follows League values 1 to 12.
        this.leaguesTextures[0] = Resources.Load("Sprites/sapphire") as Texture2D;
        this.leaguesTextures[1] = Resources.Load("Sprites/platine") as Texture2D;
        this.leaguesTextures[2] = Resources.Load("Sprites/gold") as Texture2D;
        this.leaguesTextures[3] = Resources.Load("Sprites/silver") as Texture2D;
        this.leaguesTextures[4] = Resources.Load("Sprites/bronze") as Texture2D;
        this.leaguesTextures[5] = Resources.Load("Sprites/cooper") as Texture2D;
        this.leaguesTextures[6] = Resources.Load("Sprites/iron") as Texture2D;
        this.leaguesTextures[7] = Resources.Load("Sprites/jalremex") as Texture2D;
        this.leaguesTextures[8] = Resources.Load("Sprites/wolfhound") as Texture2D;
        this.leaguesTextures[9] = Resources.Load("Sprites/husky") as Texture2D;
        this.leaguesTextures[10] = Resources.Load("Sprites/beagle") as Texture2D;
        this.leaguesTextures[11] = Resources.Load("Sprites/pug") as Texture2D;

        this.shareButtonTexture = Resources.Load("Sprites/facebook_bt") as Texture2D;
        this.challengerButtonTexture = Resources.Load("Sprites/challenger_bt") as Texture2D;
        this.challengedButtonTexture = Resources.Load("Sprites/challenged_bt") as Texture2D;

        // TEXT
        this.textStyle = new GUIStyle();
        // The single font used for every label on this screen.
        this.textStyle.font = (Font)Resources.Load("Fonts/TrueType/KOMTITA", typeof(Font));

        // TABS
        this.globalRankingTab = new TabData();
        this.monthlyRankingTab = new TabData();
        this.weeklyRankingTab = new TabData();
        this.facebookRankingTab = new TabData();

        // Only the three server-ranked tabs page on scroll. The Facebook tab gets no edge
        // callbacks, so its friend list is loaded once in full.
        this.globalRankingTab.ScrollViewer.MinimumOffsetReached = this.onScrollViewerMinimumOffsetReached;
        this.globalRankingTab.ScrollViewer.MaximumOffsetReached = this.onScrollViewerMaximumOffsetReached;

        this.monthlyRankingTab.ScrollViewer.MinimumOffsetReached = this.onScrollViewerMinimumOffsetReached;
        this.monthlyRankingTab.ScrollViewer.MaximumOffsetReached = this.onScrollViewerMaximumOffsetReached;

        this.weeklyRankingTab.ScrollViewer.MinimumOffsetReached = this.onScrollViewerMinimumOffsetReached;
        this.weeklyRankingTab.ScrollViewer.MaximumOffsetReached = this.onScrollViewerMaximumOffsetReached;

        // LOADING
        loadingView = new LoadingView();

        // FACEBOOK
        this.askedOnceToLoginFacebook = false;
    }

    void Awake() {
        // Keeps the device screen awake while this screen is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // Removed again in ExitScreen. The handler hides the back button while a notification is
        // up.
        NotificationsManager.IsShownChanged += OnNotificationManagerShownChanged;
        
        // FACEBOOK
        if (FB.IsLoggedIn) {
            // An existing session gives a client at once, so the Facebook tab can load without a
            // login prompt.
            this.facebook = new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken);
        }

        // Initialised with an empty callback; nothing here waits for it to finish.
        FB.Init(() => {});
        
        // GUI
        this.CreateHomeButton();
        
    }

    private void CreateHomeButton() {

        // A new button starts in the open state, so its first press runs the full close path.
        this.closeButtonPressed = false;


        Camera guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera).camera;

        GameObject idleHomeScreenButtonPrefab;
        
        // Outside play the screen gets a close button; during play it gets a home button.
        if (GameManager.Instance.GameState != GameState.Play) {
            idleHomeScreenButtonPrefab = Resources.Load("Prefabs/GUI/CloseButton") as GameObject;
        } else {
            idleHomeScreenButtonPrefab = Resources.Load("Prefabs/GUI/HomeScreen/ButtonHome") as GameObject;
        }
        
        backButtonGameObject = SelveFenUtils.InstantiatePrefab(idleHomeScreenButtonPrefab, Vector3.zero, null);
        
        backSpriteButton = backButtonGameObject.GetComponent<SpriteButton>();
        // Placed above the top of the view at y 1.1, so it starts out of sight.
        backSpriteButton.transform.position = guiCamera.ViewportToWorldPoint(new Vector3(LeaderbordsScreen.homeButtonX, LeaderbordsScreen.initialY, 1));

        defaultBackSpriteButtonLocalScale = backSpriteButton.transform.localScale;
        
        // Slides down to y 0.9 over one second with an elastic ease. Estimated time makes the
        // tween run on real time rather than scaled game time.
        LeanTween.move(backSpriteButton.gameObject, guiCamera.ViewportToWorldPoint(new Vector3(LeaderbordsScreen.homeButtonX, LeaderbordsScreen.finalY, 1)), 1)
            .setEase(LeanTweenType.easeOutElastic)
            .setUseEstimatedTime(true);

        // Both this button and the Escape key in Update end up in ExitScreen.
        backSpriteButton.onClickedHandler += delegate() {
            this.ExitScreen();
        };
    }

    /// <summary>
    /// Unsubscribes first, so the notification handler no longer touches the back button that
    /// OnCloseButtonPressed destroys.
    /// </summary>
    private void ExitScreen() {
        NotificationsManager.IsShownChanged -= OnNotificationManagerShownChanged;
        
        this.OnCloseButtonPressed();
    }

    /// <summary>
    /// Copies the row's name and the logged-in Facebook user id into the stored player and hands it
    /// to GameSyncManager to send.
    /// </summary>
    private void updatePlayerData(PlayerData playerData) {
        Player player = GameStorageManager.Instance.Player;
        player.Name = playerData.Name;
        player.FacebookId = FB.UserId;
        GameSyncManager.Instance.UpdatePlayer(player);
    }

    /// <summary>
    /// Brings the global score and the Facebook high score into line by pushing the higher one to
    /// the other side. For example, with a global score of 1200 and a Facebook score of 900,
    /// Facebook is updated to 1200 and the friend list is cleared. With 900 and 1200 the other way
    /// round, the server gets 1200 and the global list is reset.
    /// </summary>
    private void UpdatePlayerScore() {
        PlayerData globalPlayerData = this.globalRankingTab.CurrentPlayer;
        // It needs the local player's global row, which only getPlayerRanking sets, as well as a
        // Facebook client.
        if (globalPlayerData != null && this.facebook != null && !this.isUpdatingPlayerScore) {
            this.isUpdatingPlayerScore = true;

            // Captured now, so the callback compares against the score as it was when the request
            // was made.
            int globalPlayerScore = globalPlayerData.Score;

            this.facebook.GetPlayerScore(delegate(Score facebookPlayerScore) {
                // Global is higher, so Facebook is updated.
                if (globalPlayerScore > facebookPlayerScore.Highscore) {
                    this.facebookRankingTab.IsLoading = true;

                    // UPDATE FACEBOOK SCORE
                    this.facebook.UpdateScore(globalPlayerScore, delegate() {
                        this.facebookRankingTab.IsLoading = false;
                        this.isUpdatingPlayerScore = false;

                        // Clearing the list makes the next updateTabData fetch friends again.
                        // Nulling CurrentTab while the Facebook tab is shown makes Update's next
                        // assignment count as a change, which triggers that reload.
                        this.facebookRankingTab.Players.Clear();
                        if (this.CurrentTab == this.facebookRankingTab)
                            this.CurrentTab = null;
                    }, delegate(FacebookGameAPI.ErrorType errorType) {
                        this.facebookRankingTab.IsLoading = false;
                        this.isUpdatingPlayerScore = false;
                    });
                } else if (facebookPlayerScore.Highscore > globalPlayerScore) {
                    Player player = GameStorageManager.Instance.Player;

                    this.globalRankingTab.IsLoading = true;
                    this.serverHandler.UpdatePlayerScore(player.Id, facebookPlayerScore.Highscore, player.Level, delegate(AzureResponseStatus responseStatus) {
                        this.globalRankingTab.IsLoading = false;
                        this.isUpdatingPlayerScore = false;
                        if (responseStatus == AzureResponseStatus.Success) {
                            // The cached row shows the new score at once. The list is then emptied
                            // and the window set to 1..0, which are unequal, so updateTabData will
                            // fetch again.
                            globalPlayerData.Score = facebookPlayerScore.Highscore;
                            this.globalRankingTab.Players.Clear();
                            this.globalRankingTab.MinimumRow = 1;
                            this.globalRankingTab.MaximumRow = 0;
                            if (this.CurrentTab == this.globalRankingTab)
                                this.CurrentTab = null;
                        }
                    });
                } else {
                    // Equal scores need no update.
                    this.isUpdatingPlayerScore = false;
                }
            }, delegate(FacebookGameAPI.ErrorType errorType) {
                this.isUpdatingPlayerScore = false;
            });
        }
    }

    /// <summary>
    /// Starts the load for one tab and returns right away. Results arrive in callbacks that append
    /// rows and clear IsLoading. For server tabs the callbacks also set MaximumRow to MinimumRow,
    /// so nothing more loads until a scroll edge opens the window again. Null tabs and tabs that
    /// are already loading are ignored.
    /// </summary>
    private void updateTabData(TabData tab) {
        if (tab == null || tab.IsLoading) {
            return;
        }

        if (tab == this.globalRankingTab) {
            // Refreshes the local player's row name from storage, since the name may have changed
            // after the row was fetched.
            if (this.globalRankingTab.CurrentPlayer != null)
                this.globalRankingTab.CurrentPlayer.Name = GameStorageManager.Instance.Player.Name;

            // UPDATE SCORE
            this.UpdatePlayerScore();
            
            // Equal bounds mean the last page is loaded and no scroll edge has asked for more.
            if (this.globalRankingTab.MinimumRow == this.globalRankingTab.MaximumRow)
                return;

            this.globalRankingTab.IsLoading = true;


            // SYNC
            Player player = GameStorageManager.Instance.Player;

            // Asks for the ranking around the player's own id rather than a row range. This is the
            // only path that sets globalRankingTab.CurrentPlayer, which UpdatePlayerScore needs.
            Action getPlayerRanking = delegate {
                this.serverHandler.GetRanking(RankingMode.Global, player.Id, delegate(RankingData[] players) {
                    this.globalRankingTab.IsLoading = false;
                    
                    // Read again, because a sync may have replaced the stored player.
                    player = GameStorageManager.Instance.Player;
                    
                    if (players != null && players.Length > 0) {
                        foreach (RankingData playerData in players) {
                            // The server's league value is formatted as text and parsed back, so
                            // it must be a League name or number; for example, both 3 and Gold
                            // give Gold.
                            League league = (League)System.Enum.Parse(typeof(League), String.Format("{0}", playerData.League));
                            
                            PlayerData playerInfo = new PlayerData {
                                League = league,
                                Score = playerData.Score,
                                Name = playerData.Name,
                                Position = playerData.Position,
                                RowNumber = playerData.RowNumber,
                                Color = player.Id == playerData.Player ? Color.white : this.playerDataColor
                            };
                            
                            this.globalRankingTab.Players.Add(playerInfo);
                            
                            // Marks the local player's row, so UpdatePlayerScore can read its
                            // score.
                            if (player.Id == playerData.Player) {
                                this.globalRankingTab.CurrentPlayer = playerInfo;
                            }
                        }
                        
                        // Closes the window, so the next fetch needs a scroll edge to open it.
                        this.globalRankingTab.MaximumRow = this.globalRankingTab.MinimumRow;
                        
                        // Runs again now that CurrentPlayer is known.
                        this.UpdatePlayerScore();
                    } else if (this.closeButtonPressed == false) {
                        if (player.Id == 0) {
                            NotificationsManager.Instance.MessageBox("Global ranking could not be loaded. Please, check your internet connection and try again.");
                        } else {
                            NotificationsManager.Instance.MessageBox("Global ranking could not be loaded. Please, check your internet connection and try again.");
                        }
                    }
                });
            };

            // Fetches rows MinimumRow to MaximumRow, for example 51 to 101 after scrolling to the
            // bottom.
            Action getFullRanking = delegate() {
                this.serverHandler.GetRanking(RankingMode.Global,
                                              this.globalRankingTab.MinimumRow, this.globalRankingTab.MaximumRow,
                                              delegate(RankingData[] players) {
                    this.globalRankingTab.IsLoading = false;

                    if (players != null) {

                        // Read again so the local player's row is tinted white even if a sync
                        // changed the id.
                        player = GameStorageManager.Instance.Player;

                        foreach (RankingData playerData in players) {
                            League league = (League)System.Enum.Parse(typeof(League), String.Format("{0}", playerData.League));
                            this.globalRankingTab.Players.Add(new PlayerData {
                                League = league,
                                Score = playerData.Score,
                                Name = playerData.Name,
                                Position = playerData.Position,
                                RowNumber = playerData.RowNumber,
                                Color = player.Id == playerData.Player ? Color.white : this.playerDataColor
                            });
                        }
                        // A page fetched upward arrives after the rows already shown, so sorting
                        // by RowNumber restores the order. For example, rows 51 to 100 loaded
                        // first and rows 1 to 50 appended end up as 1 to 100.
                        this.globalRankingTab.Players.Sort((PlayerData p1, PlayerData p2) => {
                            if (p1.RowNumber == p2.RowNumber) return 0;
                            if (p1.RowNumber < p2.RowNumber) return -1;
                            return 1;
                        });
                        this.globalRankingTab.MaximumRow = this.globalRankingTab.MinimumRow;
                    } else {
                        // Warns only when nothing is on screen; a failed extra page of a filled
                        // list stays silent.
                        if (this.globalRankingTab.Players.Count == 0) {
                            NotificationsManager.Instance.MessageBox("Global ranking could not be loaded. Please, check your internet connection and try again.");
                        }
                    }
                });
            };

            // First load: a player with no server id is synced first. If the id is still 0 after
            // that, the top rows are fetched instead of the player's own part of the ranking.
            if (this.globalRankingTab.Players.Count == 0) {
                Action syncHandler = delegate {
                    player = GameStorageManager.Instance.Player;
                    if (player.Id == 0) {
                        // GET ALL RECORDS
                        getFullRanking();
                    } else {
                        // GET MY RECORD
                        getPlayerRanking();
                    }
                };

                // An id of 0 means the player has no server record yet.
                if (player.Id == 0) {
                    // WAIT FOR SYNC
                    GameSyncManager.Instance.SyncPlayer(syncHandler);
                } else {
                    syncHandler();
                }
            } else {
                // GET ALL RECORDS
                getFullRanking();
            }

        } else if (tab == this.monthlyRankingTab) {
            if (this.monthlyRankingTab.CurrentPlayer != null)
                this.monthlyRankingTab.CurrentPlayer.Name = GameStorageManager.Instance.Player.Name;

            // Equal bounds mean there is nothing new to fetch for this tab.
            if (this.monthlyRankingTab.MinimumRow == this.monthlyRankingTab.MaximumRow)
                return;

            this.monthlyRankingTab.IsLoading = true;

            Player player = GameStorageManager.Instance.Player;

            // Monthly fetches send a row range together with the player's id and mark whichever
            // returned row belongs to the player.
            Action getFullRanking = delegate {
                player = GameStorageManager.Instance.Player;

                this.serverHandler.GetRanking(RankingMode.Monthly, this.monthlyRankingTab.MinimumRow, this.monthlyRankingTab.MaximumRow, player.Id,
                                              delegate(RankingData[] players) {
                    this.monthlyRankingTab.IsLoading = false;
                    if (players != null && players.Length > 0) {
                        foreach (RankingData playerData in players) {
                            League league = (League)System.Enum.Parse(typeof(League), String.Format("{0}", playerData.League));

                            PlayerData playerInfo = new PlayerData {
                                League = league,
                                Score = playerData.Score,
                                Name = playerData.Name,
                                Position = playerData.Position,
                                RowNumber = playerData.RowNumber,
                                Color = player.Id == playerData.Player ? Color.white : this.playerDataColor
                            };

                            this.monthlyRankingTab.Players.Add(playerInfo);

                            if (player.Id == playerData.Player) {
                                this.monthlyRankingTab.CurrentPlayer = playerInfo;
                            }
                        }
                        // Puts rows fetched while scrolling up back into RowNumber order.
                        this.monthlyRankingTab.Players.Sort((PlayerData p1, PlayerData p2) => {
                            if (p1.RowNumber == p2.RowNumber) return 0;
                            if (p1.RowNumber < p2.RowNumber) return -1;
                            return 1;
                        });
                        this.monthlyRankingTab.MaximumRow = this.monthlyRankingTab.MinimumRow;
                    } else {
                        // Warns only if the list is still empty and the screen is open.
                        if (monthlyRankingTab.Players.Count == 0 && !this.closeButtonPressed) {
                            if (player.Id == 0) {
                                NotificationsManager.Instance.MessageBox("Monthly ranking could not be loaded. Please, check your internet connection and try again.");
                            } else {
                                NotificationsManager.Instance.MessageBox("Monthly ranking could not be loaded. Please, check your internet connection and try again.");
                            }
                        }
                    }
                });
            };

            // With no server id yet, the fetch waits until the player sync completes.
            if (player.Id == 0) {
                // SYNCHRONIZED PLAYER
                GameSyncManager.Instance.SyncPlayer(getFullRanking);
            } else {
                getFullRanking();
            }
        } else if (tab == this.weeklyRankingTab) {
            if (this.weeklyRankingTab.CurrentPlayer != null)
                this.weeklyRankingTab.CurrentPlayer.Name = GameStorageManager.Instance.Player.Name;

            if (this.weeklyRankingTab.MinimumRow == this.weeklyRankingTab.MaximumRow)
                return;

            this.weeklyRankingTab.IsLoading = true;

            Player player = GameStorageManager.Instance.Player;

            Action getFullRanking = delegate {
                player = GameStorageManager.Instance.Player;
                
                this.serverHandler.GetRanking(RankingMode.Weekly, this.weeklyRankingTab.MinimumRow, this.weeklyRankingTab.MaximumRow, player.Id,
                                              delegate(RankingData[] players) {
                    this.weeklyRankingTab.IsLoading = false;
                    if (players != null && players.Length > 0) {
                        foreach (RankingData playerData in players) {
                            League league = (League)System.Enum.Parse(typeof(League), String.Format("{0}", playerData.League));

                            PlayerData playerInfo = new PlayerData {
                                League = league,
                                Score = playerData.Score,
                                Name = playerData.Name,
                                Position = playerData.Position,
                                RowNumber = playerData.RowNumber,
                                Color = player.Id == playerData.Player ? Color.white : this.playerDataColor
                            };

                            this.weeklyRankingTab.Players.Add(playerInfo);
                            
                            if (player.Id == playerData.Player) {
                                this.weeklyRankingTab.CurrentPlayer = playerInfo;
                            }
                        }
                        this.weeklyRankingTab.Players.Sort((PlayerData p1, PlayerData p2) => {
                            if (p1.RowNumber == p2.RowNumber) return 0;
                            if (p1.RowNumber < p2.RowNumber) return -1;
                            return 1;
                        });
                        // Closes the window until a scroll edge opens it again.
                        this.weeklyRankingTab.MaximumRow = this.weeklyRankingTab.MinimumRow;
                    } else {
                        if (this.weeklyRankingTab.Players.Count == 0 && !this.closeButtonPressed) {
                            if (player.Id == 0) {
                                NotificationsManager.Instance.MessageBox("Weekly ranking could not be loaded. Please, check your internet connection and try again.");
                            } else {
                                NotificationsManager.Instance.MessageBox("Weekly ranking could not be loaded. Please, check your internet connection and try again.");
                            }
                        }
                    }
                });
            };

            if (player.Id == 0) {
                // SYNCHRONIZED PLAYER
                GameSyncManager.Instance.SyncPlayer(getFullRanking);
            } else {
                getFullRanking();
            }
        } else if (tab == this.facebookRankingTab) {
            // No client yet. An existing session gives one, and the load continues below.
            // Otherwise login is prompted at most once and the method returns; the load then
            // happens on a later frame, once the setter sees a client.
            if (this.facebook == null) {
                this.facebookRankingTab.IsLoading = true;

                // LOGIN FACEBOOK
                if (FB.IsLoggedIn) {
                    this.facebookRankingTab.IsLoading = false;
                    this.facebook = new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken);
                } else {
                    if (!this.askedOnceToLoginFacebook) {
                        this.askedOnceToLoginFacebook = true;
                        // Requests these permissions; on success the client is built from the new
                        // token.
                        FB.Login("publish_actions,user_games_activity,friends_games_activity", delegate (FBResult result) {
                            this.facebookRankingTab.IsLoading = false;
                            if (String.IsNullOrEmpty(result.Error) && FB.IsLoggedIn) {

                                this.facebook = new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken);

                            } else {
                                // No message box appears once the screen has been closed.
                                if (this.closeButtonPressed == false)
                                    NotificationsManager.Instance.MessageBox("Facebook login could not be completed. Please, check your internet connection and try again.");
                            }
                        });
                    } else {
                        // Already prompted once, so this frame does nothing but stop loading.
                        this.facebookRankingTab.IsLoading = false;
                    }

                    return;
                }
            }

            // Friends are already loaded, so only the scores are reconciled.
            if (this.facebookRankingTab.Players.Count() > 0) {
                // UPDATE SCORE
                this.UpdatePlayerScore();
                
                return;
            }

            this.facebookRankingTab.IsLoading = true;
            // Loads every friend's score at once; this tab has no row paging.
            this.facebook.GetPlayerFriendsScore(delegate(IEnumerable<Score> players) {

                // UPDATE SCORE
                this.UpdatePlayerScore();

                this.facebookRankingTab.IsLoading = false;
                // Stored challenges decide which friends are shown as already challenged.
                Challenge[] challenges = GameStorageManager.Instance.Challenges;
                foreach (var player in players) {
                    // Friend rows get a league from their high score. Whenever that league is not
                    // None, drawing shows the badge instead of the photo.
                    League league = Assets.Scripts.Library.LibraryManager.Instance.GetLeagueForScore(player.Highscore);
                    this.facebookRankingTab.Players.Add(new PlayerData {
                        FacebookId = player.PlayerId,
                        League = league,
                        Name = player.Name,
                        Score = player.Highscore,
                        // The player's own row shares; a friend already challenged stays so until updateFacebookAction frees it.
                        FacebookAction = player.PlayerId == FB.UserId ? FacebookAction.ShareScore
                            : challenges.Any(c => player.PlayerId.Equals(c.FacebookId)) ? FacebookAction.Challenged : FacebookAction.Challenger,
                        Color = this.playerDataColor
                        });
                }

                // Sorted by score, highest first, then numbered from 1: scores 500, 300 and 100
                // become positions 1, 2 and 3. Equal scores compare as equal, so their relative
                // order is whatever List.Sort leaves.
                this.facebookRankingTab.Players.Sort((PlayerData p1, PlayerData p2) => {
                    if (p1.Score == p2.Score) return 0;
                    if (p1.Score > p2.Score) return -1;
                    return 1;
                });

                int position = 1;
                foreach (var player in this.facebookRankingTab.Players) {
                    player.Position = position;
                    position++;
                };

            }, delegate(FacebookGameAPI.ErrorType errorType) {
                // The loading flag is always cleared, but the error is shown only when there are
                // no rows and the screen is still open.
                this.facebookRankingTab.IsLoading = false;
                if (this.facebookRankingTab.Players.Count == 0 && !this.closeButtonPressed) {
                    NotificationsManager.Instance.MessageBox("Your facebook friends could not be loaded. Please, check your internet connection and try again.");
                }
            });
        }
    }

    /// <summary>
    /// Turns Challenged rows back into Challenger once their stored challenge is at least
    /// Challenge.MininumChallengeInterval old, and removes that challenge from storage. A
    /// Challenged row with no stored challenge stays Challenged.
    /// </summary>
    private void updateFacebookAction() {
        Challenge[] challenges = GameStorageManager.Instance.Challenges;
        foreach (PlayerData player in this.facebookRankingTab.Players) {
            if (player.FacebookAction == FacebookAction.Challenged) {
                Challenge challenge = challenges.Where((Challenge c) => {
                    return c.FacebookId.Equals(player.FacebookId);
                }).FirstOrDefault();

                // The age is measured from the stored challenge date to the local time now.
                if (challenge != null && DateTime.Now - challenge.Date >= Challenge.MininumChallengeInterval) {
                    GameStorageManager.Instance.RemoveChallenge(challenge);
                    player.FacebookAction = FacebookAction.Challenger;
                }
            }
        }
    }

    /// <summary>
    /// Maps each tab's rect from image pixels to screen pixels with x = bar x + box x * scale, and
    /// scales width and height the same way. For example, a bar at x 90 with scale 0.5 puts the
    /// monthly box at 90 + 117 = 207 with width 124.5.
    /// </summary>
    private void updateTabsLabelBoundingBox(Rect tabsRect, float tabsScale) {
        // GLOBAL TAB
        this.scaledGlobalTabBoundingBox.width = this.globalTabBoundingBox.width * tabsScale;
        this.scaledGlobalTabBoundingBox.height = this.globalTabBoundingBox.height * tabsScale;
        this.scaledGlobalTabBoundingBox.x = tabsRect.x + this.globalTabBoundingBox.x * tabsScale;
        this.scaledGlobalTabBoundingBox.y = tabsRect.y + this.globalTabBoundingBox.y * tabsScale;

        // MONTHLY TAB
        this.scaledMonthlyTabBoundingBox.width = this.monthlyTabBoundingBox.width * tabsScale;
        this.scaledMonthlyTabBoundingBox.height = this.monthlyTabBoundingBox.height * tabsScale;
        this.scaledMonthlyTabBoundingBox.x = tabsRect.x + this.monthlyTabBoundingBox.x * tabsScale;
        this.scaledMonthlyTabBoundingBox.y = tabsRect.y + this.monthlyTabBoundingBox.y * tabsScale;

        // WEEKLY TAB
        this.scaledWeeklyTabBoundingBox.width = this.weeklyTabBoundingBox.width * tabsScale;
        this.scaledWeeklyTabBoundingBox.height = this.weeklyTabBoundingBox.height * tabsScale;
        this.scaledWeeklyTabBoundingBox.x = tabsRect.x + this.weeklyTabBoundingBox.x * tabsScale;
        this.scaledWeeklyTabBoundingBox.y = tabsRect.y + this.weeklyTabBoundingBox.y * tabsScale;

        // FACEBOOK TAB
        this.scaledFacebookTabBoundingBox.width = this.facebookTabBoundingBox.width * tabsScale;
        this.scaledFacebookTabBoundingBox.height = this.facebookTabBoundingBox.height * tabsScale;
        this.scaledFacebookTabBoundingBox.x = tabsRect.x + this.facebookTabBoundingBox.x * tabsScale;
        this.scaledFacebookTabBoundingBox.y = tabsRect.y + this.facebookTabBoundingBox.y * tabsScale;
    }

    /// <summary>
    /// Lays out everything from the current screen size on each call. It then draws the background,
    /// the tab bar, the shadowed tab labels, the title and the current tab's visible rows.
    /// </summary>
    void OnGUI() {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        
        // On a 1000x600 screen this gives padding 100 and height 420, so bgRect is (100, 140, 800,
        // 420), ending 40 px above the bottom.
        float horizontalPadding = 0.1f * screenWidth;
        float height = 0.7f * screenHeight;

        // After a resize only x is recomputed; y is left to the slide-in tween.
        if (screenWidth != this.currentScreenWidth || screenHeight != this.currentScreenHeight) {
            this.currentScreenWidth = screenWidth;
            this.currentScreenHeight = screenHeight;

            Camera guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera).camera;
            Vector3 backButtonWorldPosition = guiCamera.ViewportToWorldPoint(new Vector3(LeaderbordsScreen.homeButtonX, LeaderbordsScreen.finalY, 1));
            Vector3 backButtonPosition = this.backSpriteButton.transform.position;
            this.backSpriteButton.transform.position = new Vector3(backButtonWorldPosition.x,
                                                                   backButtonPosition.y,
                                                                   backButtonPosition.z);
        }

        // Nothing is drawn while a notification is shown, and Update ignores input during that
        // time too.
        if (NotificationsManager.IsShown) {
            return;
        }

        Rect bgRect = new Rect(horizontalPadding,
                               screenHeight - height - 40,
                               screenWidth - horizontalPadding * 2,
                               height);
        
        // Drawn background width divided by the texture's width; every size on screen scales by
        // this value.
        float proportion = bgRect.width * 1f / this.backgroundTexture.width;
        this.BackgroundScale = proportion;
        
        float scale = proportion;

        Texture2D rankingModeTexture = this.rankingModeTextures[this.rankingModeIndex];
        // The tab bar sits on top of the background, overlapping it by 74% of its own scaled
        // height.
        Rect rankingModesRect = new Rect(bgRect.x * 0.99f,
                                         bgRect.y - rankingModeTexture.height * scale * 0.74f,
                                         rankingModeTexture.width * scale,
                                         rankingModeTexture.height * scale);
        this.updateTabsLabelBoundingBox(rankingModesRect, scale);

        // Title at 30% of the background scale, centred over it and 25 px from the top.
        float titleScale = proportion * 0.3f;
        Rect titleRect = new Rect(bgRect.center.x - this.rankingTitleTexture.width * titleScale / 2,
                                  25,
                                  this.rankingTitleTexture.width * titleScale,
                                  this.rankingTitleTexture.height * titleScale);

        float topOffset = 0.25f;
        float horizontalOffset = 0.40f;
        float leftOffset = 0.75f;
        float bottomOffset = 0.35f;
        // The list area uses bgRect's x and y as offsets. With bgRect (100, 140, 800, 420) this
        // gives x 135, y 175, width 725 and height 364.
        scrollableArea = new Rect(bgRect.x + bgRect.x * bottomOffset,
                                  bgRect.y + bgRect.y * topOffset,
                                  bgRect.width - bgRect.x * leftOffset,
                                  bgRect.height - bgRect.y * horizontalOffset);

        // Restores the shadow color every frame, because photo squares recolor this shared
        // texture.
        Color shadowsColor = Color.black;
        shadowsColor.a = 0.4f;
        this.backgroundLayerTexture.SetPixel(0, 0, shadowsColor);
        this.backgroundLayerTexture.Apply();

        GUI.DrawTexture(bgRect, this.backgroundTexture, ScaleMode.StretchToFill, true, 0);
        GUI.DrawTexture(rankingModesRect, rankingModeTexture, ScaleMode.StretchToFill, true, 0);

        // GLOBAL
        this.textStyle.fontSize = (int)Math.Ceiling((25 * proportion));
        this.textStyle.alignment = TextAnchor.LowerCenter;
        this.textStyle.fontStyle = FontStyle.Bold;
        this.textStyle.normal.textColor = Color.black;
        // Each label is drawn twice: first in black, then 3 px higher in its own color, giving a
        // drop shadow. The shifted rect stays stored until updateTabsLabelBoundingBox rebuilds it
        // next frame, so the shift does not build up, and Update's hit tests use the raised rect.
        GUI.Label(this.scaledGlobalTabBoundingBox, globalRankingTitleLabel, textStyle);

        this.scaledGlobalTabBoundingBox = new Rect(this.scaledGlobalTabBoundingBox.x,
                                                   this.scaledGlobalTabBoundingBox.y - 3,
                                                   this.scaledGlobalTabBoundingBox.width,
                                                   this.scaledGlobalTabBoundingBox.height);
        // The selected tab's label uses the light color and the others use the darker one.
        this.textStyle.normal.textColor = this.rankingModeIndex == 0 ? this.activatedTabColor : this.deactivatedTabColor;
        GUI.Label(this.scaledGlobalTabBoundingBox, globalRankingTitleLabel, textStyle);

        // MONTHLY
        this.textStyle.normal.textColor = Color.black;
        GUI.Label(this.scaledMonthlyTabBoundingBox, monthlyRankingTitleLabel, textStyle);

        this.scaledMonthlyTabBoundingBox = new Rect(this.scaledMonthlyTabBoundingBox.x,
                                                    this.scaledMonthlyTabBoundingBox.y - 3,
                                                    this.scaledMonthlyTabBoundingBox.width,
                                                    this.scaledMonthlyTabBoundingBox.height);
        this.textStyle.normal.textColor = this.rankingModeIndex == 1 ? this.activatedTabColor : this.deactivatedTabColor;
        GUI.Label(this.scaledMonthlyTabBoundingBox, monthlyRankingTitleLabel, textStyle);
        
        // WEEKLY
        this.textStyle.normal.textColor = Color.black;
        GUI.Label(this.scaledWeeklyTabBoundingBox, weeklyRankingTitleLabel, textStyle);
        
        this.scaledWeeklyTabBoundingBox = new Rect(this.scaledWeeklyTabBoundingBox.x,
                                                   this.scaledWeeklyTabBoundingBox.y - 3,
                                                   this.scaledWeeklyTabBoundingBox.width,
                                                   this.scaledWeeklyTabBoundingBox.height);
        this.textStyle.normal.textColor = this.rankingModeIndex == 2 ? this.activatedTabColor : this.deactivatedTabColor;
        GUI.Label(this.scaledWeeklyTabBoundingBox, weeklyRankingTitleLabel, textStyle);

        // FACEBOOK
        this.textStyle.normal.textColor = Color.black;
        GUI.Label(this.scaledFacebookTabBoundingBox, facebookRankingTitleLabel, textStyle);
        
        this.scaledFacebookTabBoundingBox = new Rect(this.scaledFacebookTabBoundingBox.x,
                                                     this.scaledFacebookTabBoundingBox.y - 3,
                                                     this.scaledFacebookTabBoundingBox.width,
                                                     this.scaledFacebookTabBoundingBox.height);
        this.textStyle.normal.textColor = this.rankingModeIndex == 3 ? this.activatedTabColor : this.deactivatedTabColor;
        GUI.Label(this.scaledFacebookTabBoundingBox, facebookRankingTitleLabel, textStyle);
        
        GUI.DrawTexture(titleRect, this.rankingTitleTexture, ScaleMode.ScaleToFit, true, 0);

        if (this.CurrentTab != null) {
            List<PlayerData> players = this.CurrentTab.Players;
            ScrollViewer scrollViewer = this.CurrentTab.ScrollViewer;

            // Rows are drawn in content coordinates inside the scroll view. The ScrollViewer
            // supplies the visible box, the offset and the total size.
            GUI.BeginScrollView(scrollViewer.BoundingBox,
                                scrollViewer.ContentsOffset,
                                scrollViewer.ContentsSize,
                                GUIStyle.none, GUIStyle.none);
            
            this.drawScrollViewerContents(scrollViewer,
                                          players,
                                          proportion);
            
            GUI.EndScrollView(false);

            // While loading, the back button ignores input and the loading view covers the list.
            if (this.CurrentTab.IsLoading) {
                this.backSpriteButton.blockInput = true;
                this.loadingView.OnGUI();
            } else {
                this.backSpriteButton.blockInput = false;
            }
        }
    }

    /// <summary>
    /// A fixed 10 px gap between rows that does not scale.
    /// </summary>
    float playerItemMargin() {
        return 10f;
    }

    /// <summary>
    /// Height of one row's background at the given scale.
    /// </summary>
    float playerItemBackgroundSize(float scale) {
        return this.playerComponentBackgroundTexture.height * scale;
    }

    /// <summary>
    /// Distance from one row's top to the next; drawing, touch tests and content size all use it.
    /// </summary>
    float playerItemSize(float scale) {
        return this.playerItemBackgroundSize(scale) + this.playerItemMargin();
    }

    /// <summary>
    /// The right fifth of the row. Drawing and touch testing both use it, so they always agree.
    /// </summary>
    Rect playerFacebookButtonRect(float y, float height){
        return new Rect(this.scrollableArea.width * 80 / 100, 
                        y,
                        this.scrollableArea.width * 20 / 100, 
                        height);
    }

    /// <summary>
    /// Draws only the rows in view. Example: with a row size of 60, an offset y of 130 and a box
    /// height of 364, the first row is row 2 at y 120 and 7 rows fit a page. Rows 2 to 9 are drawn,
    /// or fewer if the list is shorter.
    /// </summary>
    void drawScrollViewerContents(ScrollViewer scrollViewer, List<PlayerData> players, float scale) {
        float startY = 0f;
        float itemWidth = this.scrollableArea.width;
        float itemHeight = this.playerItemBackgroundSize(scale);
        int firstItemY = 0;
        int itemCount = players.Count;
        int numberOfItemsPerPage = itemCount;
        float itemSize = this.playerItemSize(scale);

        this.textStyle.fontSize = (int)Math.Ceiling((30 * scale));
        this.textStyle.normal.textColor = this.playerDataColor;
        this.textStyle.fontStyle = FontStyle.Bold;
        this.textStyle.wordWrap = false;

        numberOfItemsPerPage = (int)Math.Ceiling(scrollViewer.BoundingBox.height / itemSize);
        Vector2 contentOffset = scrollViewer.ContentsOffset;
        firstItemY = (int)Math.Floor(contentOffset.y / itemSize);
        startY = itemSize * firstItemY;

        // A negative offset, from pulling above the top, gives a negative first row, and nothing
        // is drawn for that frame.
        if (firstItemY < 0) {
            // NO PLAYER DATA TO BE SHOWN
            return;
        }

        for (int i = firstItemY; i <= firstItemY + numberOfItemsPerPage && i < itemCount; i ++) {
            PlayerData player = players[i];
            
            // BACKGROUND
            Rect background = new Rect(0,
                                       startY,
                                       itemWidth,
                                       itemHeight);
            GUI.DrawTexture(background, this.playerComponentBackgroundTexture, ScaleMode.ScaleToFit, true, 0);
            this.textStyle.alignment = TextAnchor.MiddleLeft;

            // BLOCK OR PHOTO
            if (player.League != League.None) {
                Rect leagueRect = new Rect(0,
                                           startY,
                                           this.scrollableArea.width * 10 / 100,
                                           itemHeight);
                GUI.DrawTexture(leagueRect, this.leaguesTextures[player.League.GetHashCode() - 1], ScaleMode.ScaleToFit, true, 0);
            } else if (player.Photo != null) {
                // PHOTO SQUARE
                // The shared 1x1 texture is recolored here for the photo square. OnGUI sets it
                // back to the shadow color each frame before it is used again.
                this.backgroundLayerTexture.SetPixel(0, 0, this.photoSquareColor);
                // Inset 4 px on each side, the photo leaves a frame of this color around it.
                this.backgroundLayerTexture.Apply();
                Rect photoSquareRect = new Rect(0,
                                                startY,
                                                itemHeight,
                                                itemHeight);
                GUI.DrawTexture(photoSquareRect, this.backgroundLayerTexture, ScaleMode.StretchToFill, false, 1);

                Rect photoRect = new Rect(photoSquareRect.x + 4,
                                          photoSquareRect.y + 4,
                                          photoSquareRect.width - 8,
                                          photoSquareRect.height - 8);
                GUI.DrawTexture(photoRect, player.Photo, ScaleMode.ScaleToFit, true, 0);
            } else if (!String.IsNullOrEmpty(player.FacebookId) && !player.IsLoadingPhoto) {
                player.IsLoadingPhoto = true;

                // LOAD PHOTO FROM FACEBOOK
                this.facebook.GetPlayerPhoto(player.FacebookId, FacebookGameAPI.PictureType.Square, delegate(Texture2D texture) {
                    player.Photo = texture;
                }, delegate(FacebookGameAPI.ErrorType error) {
                    player.IsLoadingPhoto = false;
                }, 200, 200);
            }

            // POSITION
            Rect positionRect = new Rect(this.scrollableArea.width * 10 / 100,
                                         startY,
                                         this.scrollableArea.width * 15 / 100,
                                         itemHeight);
            this.textStyle.normal.textColor = Color.black;
            GUI.Label(positionRect ,player.Position.ToString(), textStyle);

            positionRect = new Rect(positionRect.x,
                                    positionRect.y - 3,
                                    positionRect.width,
                                    positionRect.height);
            this.textStyle.normal.textColor = player.Color;
            GUI.Label(positionRect, player.Position.ToString(), textStyle);

            // NAME
            Rect nameRect = new Rect(this.scrollableArea.width * 28 / 100,
                                     startY,
                                     this.scrollableArea.width * 50 / 100,
                                     itemHeight);
            this.textStyle.normal.textColor = Color.black;
            // Names are drawn in upper case, with the same black-then-raised shadow as the other
            // labels.
            GUI.Label(nameRect, player.Name.ToUpper(), textStyle);

            nameRect = new Rect(nameRect.x,
                                nameRect.y - 3,
                                nameRect.width,
                                nameRect.height);
            this.textStyle.normal.textColor = player.Color;
            GUI.Label(nameRect, player.Name.ToUpper(), textStyle);

            // FACEBOOK
            Rect facebookButtonRect = this.playerFacebookButtonRect(startY, itemHeight);
            switch (player.FacebookAction) {
            case FacebookAction.ShareScore:
                GUI.DrawTexture(facebookButtonRect, this.shareButtonTexture, ScaleMode.ScaleToFit, true, 0);
                break;
            case FacebookAction.Challenger:
                GUI.DrawTexture(facebookButtonRect, this.challengerButtonTexture, ScaleMode.ScaleToFit, true, 0);
                break;
            case FacebookAction.Challenged:
                GUI.DrawTexture(facebookButtonRect, this.challengedButtonTexture, ScaleMode.ScaleToFit, true, 0);
                break;
            }

            // With no button the score sits at 60% to 93%. With one, it sits at 47% to 80%, so it
            // ends where the button begins.
            int scorePercentWidth = (player.FacebookAction == FacebookAction.None) ? 60 : 47;

            // SCORE
            this.textStyle.alignment = TextAnchor.MiddleRight;
            Rect scoreRect = new Rect(this.scrollableArea.width * scorePercentWidth / 100,
                                      startY,
                                      this.scrollableArea.width * 33 / 100,
                                      itemHeight);
            this.textStyle.normal.textColor = Color.black;
            GUI.Label(scoreRect, player.Score.ToString(), textStyle);
            
            scoreRect = new Rect(scoreRect.x,
                                 scoreRect.y - 3,
                                 scoreRect.width,
                                 scoreRect.height);
            this.textStyle.normal.textColor = player.Color;
            GUI.Label(scoreRect, player.Score.ToString(), textStyle);

            // UPDATE
            startY += itemSize;
        }
    }

    /// <summary>
    /// Repeats the drawing's row math to find which row's button a touch hit, then runs that row's
    /// action. It returns true when an action ran. The touch must be in GUI coordinates, with y
    /// counted from the top.
    /// </summary>
    bool checkIfAnyPlayerButtonIsPressed(ScrollViewer scrollViewer, List<PlayerData> players, Vector2 touch, float scale) {
        // Touches outside the list are ignored before any row math.
        if (!this.scrollableArea.Contains(touch)) {
            return false;
        }

        float startY = 0f;
        float itemHeight = this.playerItemBackgroundSize(scale);
        int firstItemY = 0;
        int itemCount = players.Count;
        int numberOfItemsPerPage = itemCount;
        float itemSize = this.playerItemSize(scale);
        Vector2 point;

        numberOfItemsPerPage = (int)Math.Ceiling(scrollViewer.BoundingBox.height / itemSize);
        Vector2 contentOffset = scrollViewer.ContentsOffset;
        firstItemY = (int)Math.Floor(contentOffset.y / itemSize);
        startY = itemSize * firstItemY;

        // Converts the screen touch into content coordinates, the same space the row rects use.
        point = scrollViewer.Map(touch) + scrollViewer.ContentsOffset;

        if (firstItemY < 0) {
            // NO PLAYER DATA TO BE SHOWN
            return false;
        }

        for (int i = firstItemY; i <= firstItemY + numberOfItemsPerPage && i < itemCount; i ++) {
            Rect facebookButtonRect = this.playerFacebookButtonRect(startY, itemHeight);
            if (facebookButtonRect.Contains(point)) {
                PlayerData playerData = players[i];
                switch (playerData.FacebookAction) {

                case FacebookAction.ShareScore:
                    // Blocks input and shows the loading view until /me answers. On success the
                    // reply's name is stored, the row is renamed and a feed dialog opens.
                    this.CurrentTab.IsLoading = true;
                    FB.API("/me", HttpMethod.GET, delegate(FBResult result) {
                        this.CurrentTab.IsLoading = false;
                        if (String.IsNullOrEmpty(result.Error) && !String.IsNullOrEmpty(result.Text)) {
                            Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(result.Text);
                            Player me = GameStorageManager.Instance.Player;
                            me.Name = json["name"] as string;
                            me.FacebookId = FB.UserId;

                            playerData.Name = me.Name;

                            FacebookGameAPI feedApi = new FacebookGameAPI(RESTManager.Instance, FB.AppId, FB.AccessToken);

                            feedApi.OpenFeedDialog("http://share.example",
                                                   "http://share.example/share.jpg",
                                                   "SelveFen Infinity",
                                                   String.Format("{0} scored {1}", playerData.Name, playerData.Score));

                            // The updated name and Facebook id are saved back as the stored
                            // player.
                            GameStorageManager.Instance.Player = me;

                        } else {
                            NotificationsManager.Instance.MessageBox("Facebook data could not be loaded. Please, check your internet connection and try again.");
                        }
                    });
                    break;

                case FacebookAction.Challenger:
                    Player player = GameStorageManager.Instance.Player;
                    // The challenge is marked and stored locally right away, without waiting for
                    // the server reply.
                    this.serverHandler.ChallengePlayer(player.Name, playerData.FacebookId, delegate(AzureResponseStatus response) {
                        // NOTHING TO DO
                    });
                    playerData.FacebookAction = FacebookAction.Challenged;
                    GameStorageManager.Instance.AddChallenge(playerData.FacebookId);
                    break;

                // A pending challenge gives no action and no sound.
                case FacebookAction.Challenged:
                    // SENDING CHALLENGE...
                    return false;
                }

                // Plays the button sound only after an action ran.
                MasterAudio.FireCustomEvent("OnButtonPressed");

                return true;
            }

            startY += itemSize;
        }
        return false;
    }

    // Update is called once per frame
    void Update() {
        // While the screen is closed or a notification is open, there is no input, no tab
        // switching and no scrolling.
        if (this.closeButtonPressed || NotificationsManager.IsShown) {
            return;
        }

        // Escape closes the screen the same way the back button does.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            this.ExitScreen();
            return;
        }
        
        // Reapplied every frame. The setter ignores an unchanged tab, so a load starts only when
        // the index changes or CurrentTab has been nulled.
        switch (rankingModeIndex) {
        case 0:
            this.CurrentTab = this.globalRankingTab;
            break;
        case 1:
            this.CurrentTab = this.monthlyRankingTab;
            break;
        case 2:
            this.CurrentTab = this.weeklyRankingTab;
            break;
        case 3:
            this.CurrentTab = this.facebookRankingTab;
            break;
        }

        Touch[] touches = Input.touches;
        Vector3 touchPosition = Vector3.zero;
        bool touchedScreen = false;
        bool isLoading = this.CurrentTab != null && this.CurrentTab.IsLoading;

        // Only a single-finger touch in its first frame counts; two or more fingers are ignored.
        if (touches.Length == 1) {
            touchedScreen = touches[0].phase == TouchPhase.Began;
            touchPosition = touches[0].position;
        } 

        if (touchedScreen) {
            // Touch y counts from the bottom and GUI y from the top, so it is flipped to match the
            // rects.
            Vector2 position = new Vector2(touchPosition.x, Screen.height - touchPosition.y);

            // Row buttons exist only on the Facebook tab, and they are ignored while it loads.
            if (this.facebookRankingTab.Equals(this.CurrentTab) && !isLoading) {
                checkIfAnyPlayerButtonIsPressed(this.CurrentTab.ScrollViewer, this.CurrentTab.Players, position, this.BackgroundScale);
            }
            
            if (this.scaledGlobalTabBoundingBox.Contains(position)) {
                // Tab switches wait until the current tab finishes loading.
                if (!isLoading) {
                    this.rankingModeIndex = 0;
                    MasterAudio.FireCustomEvent("OnButtonPressed");
                }
            } else if (this.scaledMonthlyTabBoundingBox.Contains(position)) {
                if (!isLoading) {
                    this.rankingModeIndex = 1;
                    MasterAudio.FireCustomEvent("OnButtonPressed");
                }
            } else if (this.scaledWeeklyTabBoundingBox.Contains(position)) {
                if (!isLoading) {
                    this.rankingModeIndex = 2;
                    MasterAudio.FireCustomEvent("OnButtonPressed");
                }
            } else if (this.scaledFacebookTabBoundingBox.Contains(position)) {
                if (!isLoading) {
                    this.rankingModeIndex = 3;
                    MasterAudio.FireCustomEvent("OnButtonPressed");
                }
                // Touching the Facebook label frees expired challenges, even while a tab is
                // loading.
                this.updateFacebookAction();
            };
        }

        // Content height is row size times row count, so 50 rows at 60 px gives 3000.
        if (this.CurrentTab != null && !isLoading) {
            this.CurrentTab.ScrollViewer.BoundingBox = this.scrollableArea;
            this.CurrentTab.ScrollViewer.ContentsSize = new Rect(0, 0, this.scrollableArea.width, this.playerItemSize(this.BackgroundScale) * this.CurrentTab.Players.Count);
            this.CurrentTab.ScrollViewer.Update();
        }
    }

    /// <summary>
    /// The first call marks the screen closed, destroys the back button and passes this GameObject
    /// to the close callback. Later calls only cancel a pending close animation and schedule the
    /// button to be destroyed after half a second.
    /// </summary>
    private void OnCloseButtonPressed() {
        if (!this.closeButtonPressed) {
            this.closeButtonPressed = true;
            Destroy(this.backButtonGameObject);

            if (this.onCloseCallback != null) {
                this.onCloseCallback(this.gameObject);
            }
        } else {
            if (this.closeAnimation != null) {
                this.closeAnimation.cancel();
                this.closeAnimation = null;
            }

            if (this.backButtonGameObject != null) {
                Destroy(this.backButtonGameObject, 0.5f);
            }
        }
    }

    /// <summary>
    /// Registers the close callback.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void RegisterCloseCallback(Action<GameObject> callback) {
        // Null is ignored, so an earlier callback stays registered.
        if (callback != null) {
            this.onCloseCallback = callback;
        }
    }

    // SCROLLVIEWER
    private void onScrollViewerMinimumOffsetReached() {
        // Top edge: asks for up to 50 rows above the first loaded row. A first row of 51 gives the
        // window 0 to 50 and a fetch. A first row of 1 clamps the maximum to 1, which equals that
        // row, so the window closes at 1..1 and nothing loads.
        if (this.CurrentTab != null && !this.CurrentTab.IsLoading) {
            int count = this.CurrentTab.Players.Count;
            if (count > 0) {
                this.CurrentTab.MaximumRow = (int)this.clamp(this.CurrentTab.Players[0].RowNumber - 1, 1, float.MaxValue);
                this.CurrentTab.MinimumRow = (int)this.clamp(this.CurrentTab.MaximumRow - TabData.RowsToFetch, 0, float.MaxValue);
                
                if (this.CurrentTab.MaximumRow != this.CurrentTab.Players[0].RowNumber) {
                    this.updateTabData(this.CurrentTab);
                } else {
                    this.CurrentTab.MinimumRow = this.CurrentTab.MaximumRow;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Bottom edge: asks for the rows after the last loaded one. A last row of 50 gives the window
    /// 51 to 101.
    /// </summary>
    private void onScrollViewerMaximumOffsetReached() {
        if (this.CurrentTab != null && !this.CurrentTab.IsLoading) {
            int count = this.CurrentTab.Players.Count;
            if (count > 0) {
                this.CurrentTab.MinimumRow = (int)this.clamp(this.CurrentTab.Players[count - 1].RowNumber + 1, 0, float.MaxValue);
                // The lower clamp keeps the maximum at 50 or more.
                this.CurrentTab.MaximumRow = (int)this.clamp(this.CurrentTab.MinimumRow + TabData.RowsToFetch, TabData.RowsToFetch, float.MaxValue);

                this.updateTabData(this.CurrentTab);
            }
        }
    }

    /// <summary>
    /// The upper bound is applied first, so the minimum wins when the bounds cross.
    /// </summary>
    private float clamp(float value, float minimum, float maximum) {
        value = value > maximum ? maximum : value;
        value = value < minimum ? minimum : value;

        return value;
    }
    
    /// <summary>
    /// Hides the back button by scaling it to zero while a notification is shown, and restores its
    /// saved scale afterwards.
    /// </summary>
    private void OnNotificationManagerShownChanged() {
        if (NotificationsManager.IsShown) {
            this.backSpriteButton.transform.localScale = Vector3.zero;
        } else {
            this.backSpriteButton.transform.localScale = this.defaultBackSpriteButtonLocalScale;
        }
    }
}
