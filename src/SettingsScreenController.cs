/*
 * Drives an animated settings menu for sound, notifications, Facebook login, credits and privacy.
 * Start spawns five buttons off screen, labels them and hooks their click handlers. MoveRight then
 * slides the buttons in one after another and fades each label in as its slide ends. Stored
 * settings and player data are read into the toggles shortly after, and clicks write them back
 * through the storage manager or the sync manager. Credits and closing share backClicked, which
 * either restores the menu or slides it out and calls the registered close callback.
 */
using UnityEngine;
using Facebook.MiniJSON;
using System.Collections.Generic;
using GameSync;
using iBoxDB.LocalServer;

/// <summary>
/// Settings screen controller
/// </summary>
public class SettingsScreenController : MonoBehaviour
{
    /// <summary>
    /// Opened in the platform browser by privacyClicked.
    /// </summary>
    private const string privacyURL = "http://privacy.example/privacypolicy.html";

    // Buttons
    public GameObject ButtonSound;
    /// <summary>
    /// Each public prefab field pairs with a private instance made in Start, and the instance is
    /// what gets moved, locked and listened to.
    /// </summary>
    private GameObject btnSound;

    public GameObject ButtonNotifications;
    private GameObject btnNotifications;

    public GameObject ButtonFacebook;
    private GameObject btnFacebook;

    public GameObject ButtonCredits;
    private GameObject btnCredits;

    public GameObject ButtonPrivacy;
    private GameObject btnPrivacy;

    public GameObject ButtonHome;
    private GameObject btnHome;

    public GameObject FadeObject;
    private GameObject fadeObject;
    public GameObject Credits;
    private GameObject credits;

    /// <summary>
    /// Overwritten in Start with the world x at 20% of the GUI camera viewport width, so an
    /// inspector value does not survive.
    /// </summary>
    public float buttonsX;
    private GameObject guiCamera;
    private MultipleTextMeshLabel labelSound;
    private MultipleTextMeshLabel labelNotifications;
    private MultipleTextMeshLabel labelFacebook;
    private MultipleTextMeshLabel labelCredits;
    private MultipleTextMeshLabel labelPrivacy;
    private ToggleButton toggleSound;
    private ToggleButton toggleNotifications;
    private SpriteButton spriteBtnFacebook;
    /// <summary>
    /// World point at viewport (-1, -1), a full viewport width left of the screen; its x is where
    /// the menu buttons park.
    /// </summary>
    private Vector3 offScreen;
    public GameObject BackButton;
    private GameObject backButton;
    /// <summary>
    /// True while the credits object is on screen; it decides whether back returns to the menu or
    /// closes the screen.
    /// </summary>
    private bool showingCredits;
    private bool lockInput;
    /// <summary>
    /// homeButtonX and homeButtonY are the resting spot at viewport (0.94, 0.9). The initial pair
    /// sits at y 1.1, just above the top edge, where the home button starts before it drops in.
    /// </summary>
    private float homeButtonX;
    private float homeButtonY;
    private float initialhomeButtonX;
    private float initialhomeButtonY;

    // Callback para fechar a janela
    private System.Action<GameObject> _onCloseCallback;

    /// <summary>
    /// The setter pushes the flag into the blockInput of each listed button, so it may only be set
    /// after Start has created them. The home button is not covered. The getter also gates Escape
    /// in Update.
    /// </summary>
    private bool LockInput
    {
        get
        {
            return lockInput;
        }
        set
        {
            lockInput = value;
            btnSound.GetComponent<ToggleButton>().blockInput = lockInput;
            btnNotifications.GetComponent<ToggleButton>().blockInput = lockInput;
            btnFacebook.GetComponent<SpriteButton>().blockInput = lockInput;
            btnCredits.GetComponent<SpriteButton>().blockInput = lockInput;
            btnPrivacy.GetComponent<SpriteButton>().blockInput = lockInput;
            backButton.GetComponent<SpriteButton>().blockInput = lockInput;
        }
    }

	/// <summary>
	/// Order matters here. The buttons must exist before labels and handlers are touched, and the
	/// closing MoveRight sets LockInput, which reaches every button including backButton.
	/// </summary>
	void Start ()
	{
		guiCamera = GameObject.FindGameObjectWithTag (Tags.GUICamera);
        buttonsX = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.2f, 0.0f)).x;
        offScreen = guiCamera.camera.ViewportToWorldPoint(new Vector3(-1f, -1f));

        // Buttons stack at viewport heights 0.8, 0.65, 0.5, 0.35 and 0.2 but start at the
        // off-screen x.
        btnSound = SelveFenUtils.InstantiatePrefab(ButtonSound, new Vector3(offScreen.x, guiCamera.camera.ViewportToWorldPoint(new Vector3(0f, 0.8f)).y), gameObject.transform);
        btnNotifications = SelveFenUtils.InstantiatePrefab(ButtonNotifications, new Vector3(offScreen.x, guiCamera.camera.ViewportToWorldPoint(new Vector3(0f, 0.65f)).y), gameObject.transform);
        btnFacebook = SelveFenUtils.InstantiatePrefab(ButtonFacebook, new Vector3(offScreen.x, guiCamera.camera.ViewportToWorldPoint(new Vector3(0f, 0.5f)).y), gameObject.transform);
        btnCredits = SelveFenUtils.InstantiatePrefab(ButtonCredits, new Vector3(offScreen.x, guiCamera.camera.ViewportToWorldPoint(new Vector3(0f, 0.35f)).y), gameObject.transform);
        btnPrivacy = SelveFenUtils.InstantiatePrefab(ButtonPrivacy, new Vector3(offScreen.x, guiCamera.camera.ViewportToWorldPoint(new Vector3(0f, 0.2f)).y), gameObject.transform);

        labelSound = btnSound.GetComponentInChildren<MultipleTextMeshLabel>();
        labelNotifications = btnNotifications.GetComponentInChildren<MultipleTextMeshLabel>();
        labelFacebook = btnFacebook.GetComponentInChildren<MultipleTextMeshLabel>();
        labelCredits = btnCredits.GetComponentInChildren<MultipleTextMeshLabel>();
        labelPrivacy = btnPrivacy.GetComponentInChildren<MultipleTextMeshLabel>();
        // Default texts; ChangeButtonsImage corrects them from storage 0.3 s after MoveRight
        // starts.
        labelSound.Text = "Sound On";
        labelNotifications.Text = "Notifications On";
        labelFacebook.Text = "Facebook login";
        labelCredits.Text = "Credits";
        labelPrivacy.Text = "Privacy";

        toggleSound = btnSound.GetComponent<ToggleButton>();
        toggleSound.onClickedHandler += soundClicked;

        toggleNotifications = btnNotifications.GetComponent<ToggleButton>();
        toggleNotifications.onClickedHandler += notificationsClicked;

        spriteBtnFacebook = btnFacebook.GetComponent<SpriteButton>();
        spriteBtnFacebook.onClickedHandler += facebookClicked;

        btnCredits.GetComponent<SpriteButton>().onClickedHandler += creditsClicked;
        btnPrivacy.GetComponent<SpriteButton>().onClickedHandler += privacyClicked;

        Vector3 _screenPoint;

        // Labels start invisible and fade in as each button's slide completes.
        labelSound.Alpha = labelNotifications.Alpha = labelFacebook.Alpha = labelCredits.Alpha = labelPrivacy.Alpha = 0f;

        _screenPoint = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.94f, 0.9f, 1.0f));
        homeButtonX = _screenPoint.x;
        homeButtonY = _screenPoint.y;

        _screenPoint = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.94f, 1.1f, 1.0f));
        initialhomeButtonX = _screenPoint.x;
        initialhomeButtonY = _screenPoint.y;

        backButton = SelveFenUtils.InstantiatePrefab(BackButton, new Vector3(homeButtonX, homeButtonY, 0.0f), transform);
        backButton.GetComponent<SpriteButton>().onClickedHandler += backClicked;
        // Hidden until credits are shown.
        backButton.SetActive(false);

        btnHome = SelveFenUtils.InstantiatePrefab(ButtonHome, new Vector3(initialhomeButtonX, initialhomeButtonY, 0.0f), transform);
        btnHome.transform.position = new Vector3(btnHome.transform.position.x, btnHome.transform.position.y, 0.0f);
        btnHome.GetComponent<SpriteButton>().onClickedHandler += backClicked;

        showingCredits = false;
        MoveRight();
	}
	
	/// <summary>
	/// Toggled means off: a stored SoundEnabled of true gives IsToggled false and the text Sound
	/// On. Only the logged-in case rewrites the Facebook label; the logged-out text comes from
	/// Start or facebookClicked.
	/// </summary>
	private void ChangeButtonsImage()
	{
        toggleSound.IsToggled = !Assets.Storage.GameStorageManager.Instance.Settings.SoundEnabled;
		ChangeSoundText();

        toggleNotifications.IsToggled = !Assets.Storage.GameStorageManager.Instance.Player.NotificationEnabled;
		ChangeNotificationsText();
		if (FB.IsLoggedIn) {
			labelFacebook.Text = "Facebook logout";
		}
	}

	private void ChangeSoundText()
	{
		if (toggleSound.IsToggled) {
			labelSound.Text = "Sound Off";        			
        } else {
			labelSound.Text = "Sound On";        			
        }
    }

    private void ChangeNotificationsText()
    {
        if (toggleNotifications.IsToggled) {
			labelNotifications.Text = "Notifications Off";        			
        } else {
			labelNotifications.Text = "Notifications On";        			
        }
    }

    /// <summary>
    /// LeanTween calls this with the label passed through setOnCompleteParam. The privacy slide
    /// ends last, at 0.4 s delay plus 0.6 s, so its arrival is what unlocks input.
    /// </summary>
    private void fadeIn(object label)
    {
        if (label == labelPrivacy)
        {
            LockInput = false;
        }
        (label as MultipleTextMeshLabel).Fade(0f, 1f, 0.3f);
    }

    private void fadeOut(object label)
    {
        (label as MultipleTextMeshLabel).Fade(1f, 0f, 0.3f);
    }

    /// <summary>
    /// Spawned centered, half a viewport below the bottom edge; backClicked destroys it.
    /// </summary>
    private void ShowCredits()
    {
        credits = SelveFenUtils.InstantiatePrefab(Credits, guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, -0.5f)), transform);
    }
	
	private void Update()
	{
        // Escape acts as back only while input is unlocked, so it is ignored during the entry
        // slide.
        if (!LockInput && Input.GetKeyDown(KeyCode.Escape))
        {
            backClicked();
        }
	}

    /// <summary>
    /// Slides each button to buttonsX over 0.6 s with delays stepping by 0.1 s, a top-to-bottom
    /// cascade that finishes at 1.0 s. setUseEstimatedTime makes the slides follow real time rather
    /// than the scaled game clock.
    /// </summary>
    private void MoveRight()
    {
        LockInput = true;
        LeanTween.move(btnSound, new Vector2(buttonsX, btnSound.transform.position.y), 0.6f).setDelay(.0f).setEase(LeanTweenType.easeOutCubic).setUseEstimatedTime(true).setOnComplete(fadeIn).setOnCompleteParam(labelSound);
        LeanTween.move(btnNotifications, new Vector2(buttonsX, btnNotifications.transform.position.y), 0.6f).setEase(LeanTweenType.easeOutCubic).setDelay(.1f).setUseEstimatedTime(true).setOnComplete(fadeIn).setOnCompleteParam(labelNotifications);
        LeanTween.move(btnFacebook, new Vector2(buttonsX, btnFacebook.transform.position.y), 0.6f).setDelay(.2f).setEase(LeanTweenType.easeOutCubic).setUseEstimatedTime(true).setOnComplete(fadeIn).setOnCompleteParam(labelFacebook);
        LeanTween.move(btnCredits, new Vector2(buttonsX, btnCredits.transform.position.y), 0.6f).setDelay(.3f).setEase(LeanTweenType.easeOutCubic).setUseEstimatedTime(true).setOnComplete(fadeIn).setOnCompleteParam(labelCredits);
        LeanTween.move(btnPrivacy, new Vector2(buttonsX, btnPrivacy.transform.position.y), 0.6f).setDelay(.4f).setEase(LeanTweenType.easeOutCubic).setUseEstimatedTime(true).setOnComplete(fadeIn).setOnCompleteParam(labelPrivacy);

        // The home button drops from above the screen to its resting spot with an elastic ease.
        LeanTween.move(btnHome, new Vector3(homeButtonX, homeButtonY), 1f).setEase(LeanTweenType.easeOutElastic);

        Invoke("ChangeButtonsImage", .3f);
    }

    /// <summary>
    /// Mirrors MoveRight with an ease-in, but labels fade out at once instead of after each slide,
    /// and LockInput is left to the callers.
    /// </summary>
    private void MoveLeft()
    {
        LeanTween.move(btnSound, new Vector2(offScreen.x, btnSound.transform.position.y), 0.6f).setDelay(.0f).setEase(LeanTweenType.easeInCubic).setUseEstimatedTime(true);
        fadeOut(labelSound);
        LeanTween.move(btnNotifications, new Vector2(offScreen.x, btnNotifications.transform.position.y), 0.6f).setEase(LeanTweenType.easeInCubic).setDelay(.1f).setUseEstimatedTime(true);
        fadeOut(labelNotifications);
        LeanTween.move(btnFacebook, new Vector2(offScreen.x, btnFacebook.transform.position.y), 0.6f).setDelay(.2f).setEase(LeanTweenType.easeInCubic).setUseEstimatedTime(true);
        fadeOut(labelFacebook);
        LeanTween.move(btnCredits, new Vector2(offScreen.x, btnCredits.transform.position.y), 0.6f).setDelay(.3f).setEase(LeanTweenType.easeInCubic).setUseEstimatedTime(true);
        fadeOut(labelCredits);
        LeanTween.move(btnPrivacy, new Vector2(offScreen.x, btnPrivacy.transform.position.y), 0.6f).setDelay(.4f).setEase(LeanTweenType.easeInCubic).setUseEstimatedTime(true);
        fadeOut(labelPrivacy);
    }

    /// <summary>
    /// Scale is snapped to 0.5, the size PopButtonUp grows to, so the shrink starts from the shown
    /// size; the object is deactivated only when the shrink ends.
    /// </summary>
    private void PopButtonDown(GameObject go)
    {
        go.transform.localScale = new Vector3(0.5f, 0.5f);
        LeanTween.scale(go, Vector3.zero, 0.5f).setUseEstimatedTime(true).setEase(LeanTweenType.easeInExpo).setOnComplete(() => {
            go.SetActive(false);
        });
    }

    /// <summary>
    /// The 0.5 s delay matches PopButtonDown's shrink, so one button appears as the other vanishes.
    /// </summary>
    private void PopButtonUp(GameObject go)
    {
        go.SetActive(true);
        go.transform.localScale = Vector3.zero;
        LeanTween.scale(go, new Vector3(.5f, .5f), 0.5f).setUseEstimatedTime(true).setEase(LeanTweenType.easeOutExpo).setDelay(.5f);
    }

	/// <summary>
	/// Stores SoundEnabled as the inverse of IsToggled, the same mapping ChangeButtonsImage reads
	/// back.
	/// </summary>
	private void soundClicked()
    {
        Assets.Storage.Models.Settings settings = Assets.Storage.GameStorageManager.Instance.Settings;
        settings.SoundEnabled = !toggleSound.IsToggled;
        // Reassigning the property writes the changed settings back through the storage manager.
        Assets.Storage.GameStorageManager.Instance.Settings = settings;

        GameManager.Instance.MuteOrUnmuteSound();
        ChangeSoundText();
	}

	private void facebookClicked()
	{
		// Logged in: log out at once and reset the label. Otherwise dim the screen and lock input
		// until the login callback runs.
		if(FB.IsLoggedIn) {
			FB.Logout();
			labelFacebook.Text = "Facebook login";
		}
        else {
			guiCamera.GetComponentInChildren<FadeSprite>().FadeIn();
            LockInput = true;
			// The callback runs on success and failure alike. It always undims, refreshes the
			// labels and unlocks before it checks the result.
			FB.Login("publish_actions,user_games_activity,friends_games_activity", delegate(FBResult result) {
				guiCamera.GetComponentInChildren<FadeSprite>().FadeOut();
                ChangeButtonsImage();
                LockInput = false;

				if(string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn) {
					// After a good login, the /me request supplies the display name, and the
					// player record is synced with that name and the Facebook user id.
					FB.API("/me", Facebook.HttpMethod.GET,
						   delegate (FBResult playerDataResult) {
							if (string.IsNullOrEmpty(playerDataResult.Error) && !string.IsNullOrEmpty(playerDataResult.Text)) {
                                Assets.Storage.Models.Player player = Assets.Storage.GameStorageManager.Instance.Player;
                                var playerDataDict = Json.Deserialize(playerDataResult.Text) as Dictionary<string, object>;
                                player.Name = (playerDataDict["name"] as string);
                                player.FacebookId = FB.UserId;
                                UpdatePlayerData(player);
                            }
						   });
				}
				else {
					NotificationsManager.Instance.MessageBox("Facebook login could not be completed. Please, check your internet connection and try again.");
				}
			});
		}
	}

	private void UpdatePlayerData(Assets.Storage.Models.Player player)
	{
        GameSyncManager.Instance.UpdatePlayer(player);
	}

	/// <summary>
	/// Same inverse mapping as sound, but the player record is pushed through GameSyncManager.
	/// </summary>
	private void notificationsClicked()
	{
        Assets.Storage.Models.Player player = Assets.Storage.GameStorageManager.Instance.Player;
        player.NotificationEnabled = !toggleNotifications.IsToggled;
        UpdatePlayerData(player);
		ChangeNotificationsText();
	}

	private void creditsClicked()
	{
        // Keeps a second click from spawning another credits object.
        if (showingCredits) return;
        MoveLeft();
        ShowCredits();
        showingCredits = true;

        // Swaps the home button for the back button, so the next back returns to the menu instead
        // of closing.
        PopButtonDown(btnHome);
        PopButtonUp(backButton);
	}

	/// <summary>
	/// Shared by the back button, the home button and Escape.
	/// </summary>
	private void backClicked()
	{
		if (showingCredits) {
            showingCredits = false;
			Destroy(credits);
            MoveRight();
            PopButtonDown(backButton);
            PopButtonUp(btnHome);
		}
		else {
            // Input stays locked from here on while the menu slides out. After 0.5 s, when the
            // home button's shrink ends, the close callback fires.
            LockInput = true;
            MoveLeft();
            PopButtonDown(btnHome);
            Invoke("showHomeScreen", 0.5f);
		}
	}

    private void privacyClicked()
    {
        Application.OpenURL(privacyURL);
    }

    /// <summary>
    /// Called by name through Invoke; it does nothing if no callback was registered.
    /// </summary>
    private void showHomeScreen()
    {
        if (_onCloseCallback != null)
        {
            _onCloseCallback(gameObject);
        }
    }

    public void RegisterCloseCallback(System.Action<GameObject> callback)
    {
        // A null argument is ignored, so a registered callback cannot be cleared this way; a later
        // non-null one replaces it.
        if (callback != null)
        {
            _onCloseCallback = callback;
        }
    }
}
