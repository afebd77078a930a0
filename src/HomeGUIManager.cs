/*
 * Runs the home menu. Awake turns the inspector prefabs into scene instances, places the four
 * buttons just above the top of the GUI camera's view, and (unless an interstitial ad plays first)
 * slides them into a row while input stays blocked. Update unblocks input once about 1.6 s of menu
 * time has passed, and it also handles the tap-to-play hit test and the Escape key. A tap or a
 * button click starts HideHomeButtons, which slides the buttons back up with staggered delays and
 * runs one callback when the last button leaves. That callback either starts a run or pans the
 * main camera 4 units to open a sub-screen. Each sub-screen's close callback pans the camera back
 * and plays the show animation again. Input blocking is shared: the BlockInput property pushes the
 * flag to every button, while Update writes only the backing field.
 */
using UnityEngine;
using System.Collections;

public class HomeGUIManager : TimeScaleIndependentUpdate {

    #region Members

    /// <summary>
    /// These start as prefab references from the inspector and are replaced by their instances in
    /// Awake, so every later use refers to scene objects.
    /// </summary>
    public GameObject missionsButton;
    public GameObject rankingButton;
    public GameObject storeButton;
    public GameObject settingsButton;
    public GameObject tapToPlay;
    public GameObject selveFenLogo;

	private MultipleTextMeshLabel	_tapToPlayLabel;
    private BoxCollider2D _tapToPlayCollider;
    /// <summary>
    /// Counts seconds while in MainMenu. It is reset and armed (countTimer) by ShowHomeButtons, and
    /// past 1.6 s Update fires OnHomeAnimationComplete once. The longest show tween ends at 0.6 s
    /// delay + 0.9 s = 1.5 s, so the unlock comes after it.
    /// </summary>
    private float timerToUnlockButtons = 0f;
    private bool countTimer = false;

    /// <summary>
    /// Set by each Awake, so the most recently loaded menu wins; it is never cleared here.
    /// </summary>
    public static HomeGUIManager Instance = null;

    /// <summary>
    /// Viewport x of each button, spaced 0.1 apart. Paired with initialY 1.1 (10% above the top
    /// edge, off screen) or finalY 0.9 (inside the view).
    /// </summary>
    private const float missionsX = 0.63f;
    private const float rankingX = 0.73f;
    private const float storeX = 0.83f;
    private const float settingsX = 0.93f;

    // Ends Gameobject's animations
    private const float initialY = 1.1f;
    private const float finalY = 0.9f;
    
    /// <summary>
    /// Update writes this field directly during its tap test so that the buttons' own blockInput is
    /// left untouched; the property below is used whenever the buttons must follow.
    /// </summary>
    private bool _blockInput;

    private Rect _buttonsArea;

    private GameObject settingsScreen;
    private GameObject guiCamera;
    private bool hideTapToPlay = false;

    /// <summary>
    /// Set outside this class. The countdown coroutine reads it once and clears it, so a head start
    /// applies to a single run.
    /// </summary>
    public static bool useHeadStart = false;

    /// <summary>
    /// Only the presence of this PlayerPrefs key matters. When it is found, the next home screen
    /// skips the menu and starts a run, and the key is deleted so this happens once.
    /// </summary>
    private string Restart_Time_Key = "TEST_RESTART";

    private const float bonusValue = 400f;

    enum CameraPosition {
        Up,
        Center,
        Down
    }
    /// <summary>
    /// Records which of three stops the main camera is at; MoveCameraUp and MoveCameraDown step it
    /// and choose their audio event from it.
    /// </summary>
    private CameraPosition _cameraPosition;

    /// <summary>
    /// Assigning pushes the same value to every button that exists, so they ignore clicks exactly
    /// while the menu does.
    /// </summary>
    private bool BlockInput {
        set {
            _blockInput = value;
			if (missionsButton != null) {
				missionsButton.GetComponent<SpriteButton>().blockInput = _blockInput;
			}
			if (rankingButton != null) {
				rankingButton.GetComponent<SpriteButton>().blockInput = _blockInput;
			}
			if (storeButton != null) {
				storeButton.GetComponent<SpriteButton>().blockInput = _blockInput;
			}
			if (settingsButton != null) {
				settingsButton.GetComponent<SpriteButton>().blockInput = _blockInput;
			}
        }
        get {return _blockInput;}
    }

    private bool HideTapToPlay {
        get { return hideTapToPlay; }
        // The collider is re-enabled on every assignment. Setting false shows the label and
        // schedules blinkTap after 1 s; setting true hides it, and blinkTap then ends its chain.
        set {
            hideTapToPlay = value;

            if (!_tapToPlayCollider.enabled) {
                _tapToPlayCollider.enabled = true;
            }

            if (hideTapToPlay) {
                _tapToPlayLabel.SetVisible(false);
            } else {
                _tapToPlayLabel.SetVisible(true);
                Invoke("blinkTap", 1f);
            }
        }
    }

    #endregion

    //##################################### MONOBEHAVIOUR METHODS #####################################

    #region MonoBehaviour

    protected override void Awake() {
        // Set before anything else so that code reached from the calls below can already use
        // Instance.
        Instance = this;

        //Instantiate prefabs
		missionsButton = Instantiate(missionsButton) as GameObject;
        rankingButton = Instantiate(rankingButton) as GameObject;
        storeButton = Instantiate(storeButton) as GameObject;
        settingsButton = Instantiate(settingsButton) as GameObject;
        tapToPlay = Instantiate(tapToPlay) as GameObject;
        selveFenLogo = Instantiate(selveFenLogo) as GameObject;

		// Taken from the instance, not the prefab. The HideTapToPlay setter and the tap test in
		// Update both depend on these two references.
		_tapToPlayLabel = tapToPlay.GetComponent<MultipleTextMeshLabel>();
        _tapToPlayCollider = tapToPlay.GetComponent<BoxCollider2D>();

		// Assign button callbacks
		missionsButton.GetComponent<SpriteButton>().onClickedHandler += onMissionBtnClicked;
		rankingButton.GetComponent<SpriteButton>().onClickedHandler += onRankingBtnClicked;
		storeButton.GetComponent<SpriteButton>().onClickedHandler += onStoreBtnClicked;
		settingsButton.GetComponent<SpriteButton>().onClickedHandler += onSettingsBtnClicked;

        // Button layout uses this GUI camera's viewport, while the menu pans move Camera.main.
        guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
        _cameraPosition = CameraPosition.Center;

        MasterAudio.FireCustomEvent("OnMainScreen");

        // Must come before ShowHomeButtons: the show tweens start from the positions and the zero
        // logo alpha that SetUpScreen sets.
        SetUpScreen();

        AdColonyManager.Instance.Configure();

        // An ad is attempted only when one is available and the run count has reached the minimum.
        // If playback starts, Awake stops here and OnInterstitialVideoFinished makes the
        // menu-or-restart choice later. If it fails to start, execution falls through.
        if (AdColonyManager.Instance.HasInterstitialAdAvailable
            && AdColonyManager.Instance.RunCountsControl >= AdColonyManager.Instance.MinRunCountToShowInterstitial) {
            if (AdColonyManager.Instance.PlayInterstitialVideo(OnInterstitialVideoFinished)) {
                return;
            }
        }

        // Restart path: the buttons are still at initialY from SetUpScreen, so StartGame's hide
        // tweens barely move them, and hideToPlay runs after 0.38 + 0.35 = 0.73 s.
        if (!PlayerPrefs.HasKey(Restart_Time_Key)) {
            ShowHomeButtons();
            Invoke("StartMenuMusic", 0.15f);
        } else {
            PlayerPrefs.DeleteKey(Restart_Time_Key);
            HideTapToPlay = true;
            BlockInput = true;
            StartGame();
        }
    }

    /// <summary>
    /// Repeats the tail of Awake, so the menu-or-restart choice is made only after the ad closes.
    /// </summary>
    private void OnInterstitialVideoFinished() {
        if (!PlayerPrefs.HasKey(Restart_Time_Key)) {
            ShowHomeButtons();
            Invoke("StartMenuMusic", 0.15f);
        } else {
            PlayerPrefs.DeleteKey(Restart_Time_Key);
            HideTapToPlay = true;
            BlockInput = true;
            StartGame();
        }
    }

    private void StartMenuMusic(){
        MasterAudio.FireCustomEvent("OnMainScreenMusic");
    }

    /// <summary>
    /// Toggles the label every 0.5 s. The chain stops when HideTapToPlay becomes true or the label
    /// is gone, and the setter restarts it.
    /// </summary>
    void blinkTap() {
        if (HideTapToPlay) return;

        if (_tapToPlayLabel != null) {
            _tapToPlayLabel.SetVisible(!_tapToPlayLabel.IsVisible);
            Invoke("blinkTap", 0.5f);
        }
    }

    /// <summary>
    /// Nothing below runs outside MainMenu, so once hideToPlay sets the Play state, menu input and
    /// the unlock timer stop.
    /// </summary>
    protected override void Update() {
        base.Update();
        if (GameManager.Instance.GameState == GameState.MainMenu) {
            if (timerToUnlockButtons > 1.6f && countTimer) {
                countTimer = false;
                OnHomeAnimationComplete();
            } else {
                timerToUnlockButtons+= 1 * Time.deltaTime;
            }
            
            // Android exit button
            if (Input.GetKeyDown(KeyCode.Escape) && !BlockInput) {
                Application.Quit();
            }

            // input check
            if (!BlockInput && Input.GetMouseButtonDown(0) && !NotificationsManager.IsShown) {
                _blockInput = true;
                // The screen point has z 0 and is narrowed to a Vector2 for the 2D collider test.
                Vector2 worldPointMousePosition = guiCamera.camera.ScreenToWorldPoint(Input.mousePosition);
                if (_tapToPlayCollider.OverlapPoint(worldPointMousePosition)) {
                    StartGame();
                } else {
                    _blockInput = false;
                }
            }
        }
    }

    #endregion

    //##################################### PRIVATE METHODS #####################################

    #region Private Methods

    public void StartGame() {
        // Settings (0.38) has the strictly largest delay, so hideToPlay rides on its tween and
        // runs at 0.38 + 0.35 = 0.73 s after the click.
        HideHomeButtons(
            0f,
            0.15f,
            0.26f,
            0.38f,
            hideToPlay
        );
    }

    /// <summary>
    /// Resets the main menu
    /// </summary>
    private void SetUpScreen () {
        // Move images up
        missionsButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(missionsX, initialY, 1f));
        // Each button goes to viewport y 1.1, just above the top edge, at 1 world unit in front of
        // the GUI camera; ShowHomeButtons slides them down from here.
        rankingButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(rankingX, initialY, 1f));
        storeButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(storeX, initialY, 1f));
        settingsButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(settingsX, initialY, 1f));

        tapToPlay.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.25f, 1f));
        // The logo is placed in world space, not through the viewport like the buttons.
        selveFenLogo.transform.position = Vector3.up * 0.7f;

        // White tint with alpha 0, so the fade in ShowHomeButtons starts from invisible.
        selveFenLogo.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 0f));

        // Shows the label and starts its blink chain for the new menu.
        HideTapToPlay = false;

        missionsButton.transform.localScale = settingsButton.transform.localScale = storeButton.transform.localScale = rankingButton.transform.localScale = new Vector3(0.5f, 0.5f);

        _buttonsArea = new Rect(_tapToPlayCollider.bounds.min.x, _tapToPlayCollider.bounds.min.y, _tapToPlayCollider.bounds.extents.x, _tapToPlayCollider.bounds.extents.y);
    }

    private void ShowHomeButtons() {
        tapToPlay.SetActive(true);
        // Turns back on the renderers that HideButtons switched off after the previous hide.
        missionsButton.renderer.enabled = true;
        rankingButton.renderer.enabled = true;
        storeButton.renderer.enabled = true;
        settingsButton.renderer.enabled = true;

        // Move objects down
        LeanTween.value(selveFenLogo, AnimateLogoAlpha, 0f, 1f, 0.25f).setUseEstimatedTime(true).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnLogoShown);
        // Elastic ease overshoots and settles over 1 s. Estimated time is LeanTween's clock that
        // is not scaled by Time.timeScale. The other three buttons start 0.2 s apart and end by
        // 1.5 s.
        LeanTween.move(missionsButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(missionsX, finalY, 1f)), 1f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true);
        LeanTween.move(rankingButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(rankingX, finalY, 1f)), 1f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.2f);
        LeanTween.move(storeButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(storeX, finalY, 1f)), 1f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.4f);
        LeanTween.move(settingsButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(settingsX, finalY, 1f)), 0.9f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.6f);

        // Rearms the unlock in Update. Input stays blocked until more than 1.6 s later, when
        // OnHomeAnimationComplete releases it.
        timerToUnlockButtons = 0f;
        countTimer = true;
		BlockInput = true;
    }

    /// <summary>
    /// Receives the tweened value 0..1 and changes only alpha, keeping a white tint.
    /// </summary>
    private void AnimateLogoAlpha(float value) {
        selveFenLogo.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, value));
    }

    /// <summary>
    /// Runs when the 0.25 s logo fade-in ends.
    /// </summary>
    private void OnLogoShown() {
        MasterAudio.FireCustomEvent("OnCommentatorSelveFen");
    }

    /// <summary>
    /// The callback goes to the button whose delay is strictly largest, so it fires after the last
    /// button has left the screen. If two delays tie for the largest, no button gets it and the
    /// callback never runs. The buttons are kept, to be shown again.
    /// </summary>
    private void HideHomeButtons(float delay1, float delay2, float delay3, float delay4, System.Action callback) {
        // Blocks the buttons and stops the blink chain at once, so no second click or tap can
        // start another hide while these tweens run.
        tapToPlay.SetActive(false);
        BlockInput = true;
        HideTapToPlay = true;

        // Fades the logo out over 0.25 s, with no completion callback.
        LeanTween.value(selveFenLogo, AnimateLogoAlpha, 1f, 0f, 0.25f).setUseEstimatedTime(true).setEase(LeanTweenType.easeOutCubic);

        System.Action startMissionScreen = null;
        System.Action startRankingScreen = null;
        System.Action startStoreScreen = null;
        System.Action startSettingsScreen = null;

        // Example: the mission click passes 0.45, 0, 0.15, 0.26. Only the first delay beats all
        // three others, so hideToMissions runs when the missions tween ends, 0.45 + 0.35 = 0.80 s
        // after the click.
        if (delay1 > delay2 && delay1 > delay3 && delay1 > delay4) {
            startMissionScreen = callback;
        }

        if (delay2 > delay1 && delay2 > delay3 && delay2 > delay4) {
            startRankingScreen = callback;
        }

        if (delay3 > delay1 && delay3 > delay2 && delay3 > delay4) {
            startStoreScreen = callback;
        }

        if (delay4 > delay3 && delay4 > delay2 && delay4 > delay1) {
            startSettingsScreen = callback;
        }
        // Each tween lasts 0.35 s with a back-swing ease toward y 1.1. A button that did not get
        // the callback is given a null completion handler.
        LeanTween.move(missionsButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(missionsX, initialY, 1f)), 0.35f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true).setDelay(delay1).setOnComplete(startMissionScreen).setDestroyOnComplete(false);
        LeanTween.move(rankingButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(rankingX, initialY, 1f)), 0.35f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true).setDelay(delay2).setOnComplete(startRankingScreen).setDestroyOnComplete(false);
        LeanTween.move(storeButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(storeX, initialY, 1f)), 0.35f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true).setDelay(delay3).setOnComplete(startStoreScreen).setDestroyOnComplete(false);
        LeanTween.move(settingsButton, guiCamera.camera.ViewportToWorldPoint(new Vector3(settingsX, initialY, 1f)), 0.35f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true).setDelay(delay4).setOnComplete(startSettingsScreen).setDestroyOnComplete(false);
    }

    /// <summary>
    /// Only the renderers are switched off; the objects stay active above the screen at their
    /// hidden positions.
    /// </summary>
    private void HideButtons() {
        missionsButton.renderer.enabled = false;
        rankingButton.renderer.enabled = false;
        storeButton.renderer.enabled = false;
        settingsButton.renderer.enabled = false;
    }

    private void hideToPlay() {
        // The state changes first, so Update and every button handler stop treating input as menu
        // input.
        GameManager.Instance.GameState = GameState.Play;
        HideButtons();
        GameObject mainCamera = Camera.main.gameObject;
        SmoothFollowCamera SmoothFCScript = mainCamera.GetComponent<SmoothFollowCamera>();
        SmoothFCScript.enabled = true;
        SmoothFCScript.followTarget = GameObject.FindGameObjectWithTag(Tags.Player_Camera_Target);
        HUDManager.Instance.StartHUD();
        // The HUD is started and then hidden again for the tutorial.
        if (GameManager.Instance.isOnTutorial) {
            TutorialManager.Instance.StartTutorial();
            HUDManager.Instance.HideHUD();
        }
        MasterAudio.FireCustomEvent("OnGameStart");

        // The countdown prefab is parented to the GUI camera, so it shows in that camera's space.
        GameObject instance = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/StartCountdown")) as GameObject;
        instance.transform.parent = guiCamera.transform;

        BlockInput = true;
        StartCoroutine(BlockPlayerInputDuringCountdown());

        // Counts runs for the interstitial gate that Awake checks.
        AdColonyManager.Instance.RunCountsControl ++;
    }

    /// <summary>
    /// Waits until countdown is finished
    /// </summary>
    IEnumerator BlockPlayerInputDuringCountdown() {
        // The player ignores input for 5 s of scaled time while the countdown shows. After that
        // the head start, if requested, replaces the loaded chunks and sets the remaining time to
        // 25. The clock runs only outside the tutorial.
        GameManager.Instance.InitialCountdown = true;
        GameManager.Instance.GetPlayer().SendMessage("BlockPlayerInput");
        yield return new WaitForSeconds(5f);
        GameManager.Instance.InitialCountdown = false;
        GameManager.Instance.GetPlayer().SendMessage("EnablePlayerInput");
        if(useHeadStart)
        {
            useHeadStart = false;
            GameManager.Instance.GetPlayer().SendMessage("BeginHeadStartSpeed");
            GameManager.Instance.GetPlayer().transform.parent.BroadcastMessage("ShowTrail");
            LevelChunksManager.Instance.RemoveChunksAndAddHeadStart();
            GameManager.Instance.RemainingTime = 25f;
        }
        if (!GameManager.Instance.isOnTutorial)
        {
            GameManager.Instance.RunClock = true;
        }
    }

    private void hideToMissions() {
        // Unlike the other targets, the mission screen opens at once, while the camera pan is
        // still running.
        HideButtons();

        MoveCameraUp(); // Needed in order to display new screen correctly
		MissionScreenManager.Instance.ShowScreen();
        MissionScreenManager.Instance.backCallback = CallbackScreensClosed;
    }

    private void hideToRankings() {
        HideButtons();
        // Rankings and settings pan up and the store pans down; each screen is built in the pan's
        // completion callback, 0.7 s later.
        MoveCameraUp(ShowRankingScreen);
    }

    private void hideToStore() {
        HideButtons();
        MoveCameraDown(ShowGameStoreScreen);
    }

    private void hideToSettings() {
        HideButtons();
        MoveCameraUp(() => {
            GameObject settingsScreenPrefab = Resources.Load<GameObject>("Prefabs/GUI/SettingsScreen/SettingsScreen");
            GameObject settingsInstance = SelveFenUtils.InstantiatePrefab(settingsScreenPrefab, Vector3.zero, guiCamera.camera.transform);
            settingsInstance.GetComponent<SettingsScreenController>().RegisterCloseCallback(CallbackScreensClosed);
        });
    }

    /// <summary>
    /// Each click handler gives its own button the 0.45 s delay, so the clicked button leaves last
    /// and carries the callback. The MainMenu check drops clicks made after a run has begun.
    /// </summary>
    private void onMissionBtnClicked() {
        if (GameManager.Instance.GameState == GameState.MainMenu) {
            HideHomeButtons(
                0.45f,
                0f,
                0.15f,
                0.26f,
                hideToMissions
            );
        }
    }

    private void onRankingBtnClicked() {
        if (GameManager.Instance.GameState == GameState.MainMenu) {
            HideHomeButtons(
                0f,
                0.45f,
                0.15f,
                0.26f,
                hideToRankings
            );
        }
    }

    private void onStoreBtnClicked() {
		if (GameManager.Instance.GameState == GameState.MainMenu) {
			HideHomeButtons(
                0.26f,
                0.15f,
                0.45f,
                0f,
                hideToStore
            );
		}
	}

    private void onSettingsBtnClicked() {
        if (GameManager.Instance.GameState == GameState.MainMenu) {
            HideHomeButtons(
                0.26f,
                0.15f,
                0f,
                0.45f,
                hideToSettings
            );
        }
    }

    private void MoveCameraUp(System.Action callback = null) {
		
		// Moves relative to the camera's current position, so each call shifts it by another 4
		// units.
		LTDescr descr = LeanTween.move (Camera.main.gameObject, new Vector2 (Camera.main.transform.position.x, Camera.main.transform.position.y + 4f), 0.7f);
		descr.setEase (LeanTweenType.easeInExpo);

		if (callback != null) {
			descr.setOnComplete (callback);
		}
        // From Down it returns to Center, otherwise it records Up. A call from Up records Up
        // again, though the camera still moves.
        if (_cameraPosition == CameraPosition.Down) {
            _cameraPosition = CameraPosition.Center;
            MasterAudio.FireCustomEvent("OnMenuCameraDown");
        } else {
            _cameraPosition = CameraPosition.Up;
            MasterAudio.FireCustomEvent("OnMenuCameraUp");
        }
	}
    
	private void MoveCameraDown(System.Action callback = null) {

        LTDescr descr = LeanTween.move (Camera.main.gameObject, new Vector2 (Camera.main.transform.position.x, Camera.main.transform.position.y - 4f), 0.7f);
		descr.setEase (LeanTweenType.easeInExpo);
		
		if (callback != null) {
			descr.setOnComplete (callback);
		}

        // The event fired is named for the stop being left or reached away from Center. Center to
        // Down fires OnMenuCameraDown, and Up to Center also fires OnMenuCameraUp.
        if (_cameraPosition == CameraPosition.Up) {
            _cameraPosition = CameraPosition.Center;
            MasterAudio.FireCustomEvent("OnMenuCameraUp");
        } else {
            _cameraPosition = CameraPosition.Down;
            MasterAudio.FireCustomEvent("OnMenuCameraDown");
        }
    }

	/// <summary>
	/// Destroys LeanTween's host object and resets its global state before the scene change, so no
	/// tween from this scene runs on after it.
	/// </summary>
	public static void ReloadScene() {
        // Destroy misc gameObjects
        Destroy(GameObject.Find("~LeanTween"));
		LeanTween.reset();
		
		Application.LoadLevel("LoadingScreen");
	}

    private void ShowRankingScreen () {
        BlockInput = true;
        // Instantiate and set up ranking
        GameObject rankingScreen = SelveFenUtils.NewGameObject("Leaderboards", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
        rankingScreen.AddComponent<LeaderbordsScreen>();
        Vector3 pos = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f));
        pos.z = 0;
        rankingScreen.transform.position = pos;

        rankingScreen.GetComponent<LeaderbordsScreen>().RegisterCloseCallback(CallbackScreensClosed);
    }

	private void ShowGameStoreScreen () {
		BlockInput = true;
		// Instatiate and set up Game Store
		GameObject storeScreen = SelveFenUtils.NewGameObject("GameStore", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
		storeScreen.AddComponent<GameStoreScreen>();
        // Parented before positioning, so the world position set below is kept under the camera.
        storeScreen.transform.parent = guiCamera.camera.transform;
		Vector3 pos = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f));
		pos.z = 0;
		storeScreen.transform.position = pos;
		
        storeScreen.GetComponent<GameStoreScreen>().RegisterCloseCallback(CallbackScreensClosed);
        EventTracker.Instance.SetEvent("OpenGameStore", 1f);
	}

    /// <summary>
    /// Back to home menu
    /// </summary>
    private void CallbackScreensClosed(GameObject go ) {
        
        // Screens may pass the closing object, or null when they remove themselves.
        if( go != null ){
            Destroy( go );
        }
        // The pan direction comes from the main camera's y: above 0 pans down, and 0 or below pans
        // up. For example, after the store's downward pan it goes back up. Rebuilding and showing
        // the buttons waits for the pan to finish.
        if(GameObject.FindGameObjectWithTag(Tags.MainCamera).transform.position.y > 0 ){
            MoveCameraDown(() => {
                SetUpScreen();
                ShowHomeButtons();
            });
        }else{
            MoveCameraUp(() => {
                SetUpScreen();
                ShowHomeButtons();
            });
        }
    }

    private void OnHomeAnimationComplete(){
        // Snaps each button to its final spot in case an elastic tween has not fully settled.
        BlockInput = false;
        missionsButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(missionsX, finalY, 1f));
        rankingButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(rankingX, finalY, 1f));
        storeButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(storeX, finalY, 1f));
        settingsButton.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(settingsX, finalY, 1f));
    }
    #endregion
}
