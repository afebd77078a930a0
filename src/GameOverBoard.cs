/*
 * Runs the game-over board's show sequence. First the board drops from above the GUI camera's
 * view. Then the score and coin labels bounce to the centre and count up from zero, move back to
 * their prefab places, and the coin glow sweeps before the three mission items pop in. Each stage
 * starts the next from a LeanTween completion callback, so ShowBoard only starts the first move.
 * The buttons pop in alongside the labels and stay disabled until their last tween ends. Awake
 * captures every animated part's transform; the hide and reset steps set scales to zero, and the
 * show steps grow the parts back to those stored scales.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Storage.Models;
using FacebookGames;
using Assets.Storage;
using FacebookGames.Models;
using System.Xml.Serialization;
using GameStore;
using Bitrave;

public class GameOverBoard : MonoBehaviour
{
    private const string DEBUG_TAG = "GameOverBoard => ";
    
	/// <summary>
	/// Camera for the viewport-to-world conversions that park the board above the view (y = 1.5)
	/// and drop it into place (y = 0.6).
	/// </summary>
	[Header("GUI Camera")]
	public Camera guiCamera;

    [Header("Screen buttons.")]
	public RoundTweenButton homeButton;
	public RoundTweenButton rankingButton;
	public RoundTweenButton facebookButton;
	public RoundTweenButton restartButton;

    [Header("Labels")]
    public MultipleTextMeshLabel pointsLabel;
    public MultipleTextMeshLabel coinsLabel;

    /// <summary>
    /// Its material's _MaskTex offset is swept by AnimateShiningCoin to make the shine.
    /// </summary>
    [Header("Coin icon glow effect.")]
    public GameObject coinGlowObject;
    public GameObject coinIcon;

    [Header("MissionItemController objects.")]
    public MissionItemController mission1;
    public MissionItemController mission2;
    public MissionItemController mission3;
    public TextMesh missionTitle; 

    /// <summary>
    /// World-space targets the coin icon and labels fly to and scale to while the totals count up;
    /// AnimateLabelsToSide later sends them back to the stored start transforms.
    /// </summary>
    [Header("Points animation reference")]
	public GameObject coinIconStartReference; 
	public GameObject cointsLabelStartReference;
	public GameObject pointsLabelStartReference;

	//Positions to store initial values of components in prefab

	StoreTransform _homeButtonStartTransform;
	StoreTransform _rankingButtonStartTransform;
	StoreTransform _facebookButtonStartTransform;
	StoreTransform _restartButtonStartTransform;
    StoreTransform _coinIconStartTransform;
    StoreTransform _coinsLabelStartTransform;
    StoreTransform _pointsLabelStartTransform;
    StoreTransform _mission1StartTransform;
    StoreTransform _mission2StartTransform;
    StoreTransform _mission3StartTransform;

    /// <summary>
    /// Mission item tweens of the latest show or hide pass, kept so CancelMissionItemsAnimations
    /// can stop them before the board is shown again.
    /// </summary>
    List<LTDescr> _activeAnimations;
    /// <summary>
    /// Looping title pulse, kept so HideMissions can cancel it; otherwise it would keep running on
    /// a hidden title.
    /// </summary>
    LTDescr _missionTitleAnimation;
    Material _coinGlowMaterial;
    /// <summary>
    /// Set on the first restart press so the scene is reloaded only once; it also suppresses the
    /// login-failure message from a pending login.
    /// </summary>
    bool hasPressedRestart = false;
    /// <summary>
    /// True only from the end of the button pop-in until the next ShowBoard or ShowRanking, so
    /// Escape cannot act mid-animation.
    /// </summary>
    bool canUseBackKey = false;
    /// <summary>
    /// PlayerPrefs key that OnRestartPressed writes the restart time under.
    /// </summary>
    readonly string Restart_Time_Key = "TEST_RESTART";

    void Awake()
    {
        // Parks the board half a viewport above the top edge so it starts out of sight until
        // ShowBoard moves it down.
        transform.position = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0f));

        SaveStartTransforms();
        SetupButtonsCallbacks();

        // Reading renderer.material gives this renderer its own material instance, so the offset
        // changes below touch only this glow.
        _coinGlowMaterial = coinGlowObject.renderer.material;
    }

    void AutomaticStartGame()
	{
		HomeGUIManager.Instance.StartGame();
	}

    void SaveStartTransforms()
    {
        _homeButtonStartTransform = homeButton.transform.SaveLocal();
        _rankingButtonStartTransform = rankingButton.transform.SaveLocal();
        _facebookButtonStartTransform = facebookButton.transform.SaveLocal();
        _restartButtonStartTransform = restartButton.transform.SaveLocal();

        _coinsLabelStartTransform = coinsLabel.gameObject.transform.SaveLocal();
        _pointsLabelStartTransform = pointsLabel.gameObject.transform.SaveLocal();

        _coinIconStartTransform = coinIcon.transform.SaveLocal();

        _mission1StartTransform = mission1.transform.SaveLocal();
        _mission2StartTransform = mission2.transform.SaveLocal();
        _mission3StartTransform = mission3.transform.SaveLocal();
    }

	/// <summary>
	/// Disabling and zero scale are undone only in AnimateButtons and OnAnimateButtonsComplete.
	/// </summary>
	void HideButtons()
	{
        homeButton.enabled = false;
        rankingButton.enabled = false;
        facebookButton.enabled = false;
        restartButton.enabled = false;

		homeButton.transform.localScale = Vector3.zero;
		rankingButton.transform.localScale = Vector3.zero;
		facebookButton.transform.localScale = Vector3.zero;
		restartButton.transform.localScale = Vector3.zero;
	}

    void BlockButtons()
    {
        homeButton.blockInput = true;
        rankingButton.blockInput = true;
        facebookButton.blockInput = true;
        restartButton.blockInput = true;
    }

    void UnBlockButtons()
    {
        homeButton.blockInput = false;
        rankingButton.blockInput = false;
        facebookButton.blockInput = false;
        restartButton.blockInput = false;
    }

    void HideMissions()
    {
        missionTitle.gameObject.SetActive(false);
        // Stops the looping level-up pulse of an earlier showing.
        if (_missionTitleAnimation != null)
            _missionTitleAnimation.cancel();
        mission1.gameObject.transform.localScale = Vector3.zero;
        mission2.gameObject.transform.localScale = Vector3.zero;
        mission3.gameObject.transform.localScale = Vector3.zero;
    }

	/// <summary>
	/// Shrinks the labels and coin icon and shows "0", so the count-up starts from nothing. If both
	/// totals are zero, the text stays "0".
	/// </summary>
	void ResetLabels()
	{
		pointsLabel.gameObject.transform.localScale = Vector3.zero;
		pointsLabel.Text = "0";

		coinsLabel.gameObject.transform.localScale = Vector3.zero;
		coinsLabel.Text = "0";

		coinIcon.gameObject.transform.localScale = Vector3.zero;
	}

	void SetupButtonsCallbacks()
	{
        homeButton.onClickedHandler += OnHomePressed;
        rankingButton.onClickedHandler += OnRankingPressed;
        facebookButton.onClickedHandler += OnFacebookPressed;
		restartButton.onClickedHandler += OnRestartPressed;
	}

	/// <summary>
	/// Can run again after the ranking screen closes, so every piece is first put back into its
	/// hidden state.
	/// </summary>
	public void ShowBoard()
	{
        canUseBackKey = false;

        // Delayed mission tweens from an earlier pass could otherwise grow the items again after
        // HideMissions shrinks them.
        CancelMissionItemsAnimations();

        // Descriptions are refreshed while the items are still hidden, before their pop-in.
        UpdateMissions();
        BlockMissions();

        HideButtons ();
		HideMissions ();
		ResetLabels ();

		//Relocate board
		Vector3 startPosition = new Vector3(0.5f, 0.6f, 2.0f).FromViewportToWorld();
		startPosition.z = transform.position.z;
		Vector3 endPosition = guiCamera.ViewportToWorldPoint (new Vector3 (0.5f, 0.6f, 2.0f));

        // Estimated (real) time keeps this and the other tweens moving even if the game's time
        // scale is zero at game over.
        LeanTween.move(gameObject, endPosition, 0.35f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true)
            .setOnComplete(OnShowBoardCompleted);

        MasterAudio.FireCustomEvent("OnShowWoodenBoard");

        // Each mission item's width limit is set to 1.5 before FitToWidth sizes its content to it.
        mission1.maxWidth = 1.5f;
        mission2.maxWidth = 1.5f;
        mission3.maxWidth = 1.5f;

        mission1.FitToWidth();
        mission2.FitToWidth();
        mission3.FitToWidth();
    }

    /// <summary>
    /// Labels and buttons start together here; the mission items come only later, through the label
    /// chain.
    /// </summary>
    void OnShowBoardCompleted()
    {
        AnimateLabelsToCenter();
        AnimateButtons();
    }

    void UpdateMissions()
    {
        mission1.UpdateDescription();
        mission2.UpdateDescription();
        mission3.UpdateDescription();
    }

    void BlockMissions()
    {
        mission1.BlockInput();
        mission2.BlockInput();
        mission3.BlockInput();
    }

    void UnblockMissions()
    {
        mission1.UnblockInput();
        mission2.UnblockInput();
        mission3.UnblockInput();

        UnBlockButtons();
    }

    /// <summary>
    /// Grows the items from 1.5x down to their stored scale over 0.5 s each. The delays are 0.1,
    /// 0.5 and 0.9 s, so the third ends at about 1.4 s and then unblocks missions and buttons.
    /// </summary>
    void AnimateMissionItems()
    {
        if (_activeAnimations != null)
        {
            _activeAnimations.Clear();
        }
        else
        {
            _activeAnimations = new List<LTDescr>();
        }

        _activeAnimations.Add( LeanTween.scale(mission1.gameObject, _mission1StartTransform.localScale, 0.5f)
                .setFrom(_mission1StartTransform.localScale * 1.5f)
                .setEase(LeanTweenType.easeOutBounce)
                .setUseEstimatedTime(true)
                .setDelay(0.1f)
            );

        _activeAnimations.Add(LeanTween.scale(mission2.gameObject, _mission2StartTransform.localScale, 0.5f)
                .setEase(LeanTweenType.easeOutBounce)
                .setFrom(_mission2StartTransform.localScale * 1.5f)
                .setUseEstimatedTime(true)
                .setDelay(0.5f)
            );

        _activeAnimations.Add(LeanTween.scale(mission3.gameObject, _mission3StartTransform.localScale, 0.5f)
                .setEase(LeanTweenType.easeOutBounce)
                .setFrom(_mission3StartTransform.localScale * 1.5f)
                .setUseEstimatedTime(true)
                .setDelay(0.9f)
                .setOnComplete(UnblockMissions)
            );

        // The level-up title pulses only when all three missions are Completed.
        if (mission1.State == MissionState.Completed && mission2.State == MissionState.Completed && mission3.State == MissionState.Completed)
        {
            AnimateMissionLevelUp();
        }
    }

    /// <summary>
    /// Only cancels; the list is cleared by the next show or hide pass.
    /// </summary>
    void CancelMissionItemsAnimations()
    {
        if (_activeAnimations == null)
            return;

        foreach (LTDescr animation in _activeAnimations)
        {
            animation.cancel();
        }
    }

    /// <summary>
    /// Reverse of the pop-in: each item shrinks from 1.5x to zero over 0.2 s, staggered by 0.1 s
    /// after baseDelay. With baseDelay 0.5 the last ends at 0.9 s and then starts AnimateButtons.
    /// </summary>
    void AnimateMissionItemsHide(float baseDelay = 0f)
    {
        if (_activeAnimations != null)
        {
            _activeAnimations.Clear();
        }
        else
        {
            _activeAnimations = new List<LTDescr>();
        }

        _activeAnimations.Add(LeanTween.scale(mission1.gameObject, Vector3.zero, 0.2f)
                .setEase(LeanTweenType.easeOutBounce)
                .setFrom(_mission1StartTransform.localScale * 1.5f)
                .setUseEstimatedTime(true)
                .setDelay(baseDelay)
            );

        _activeAnimations.Add(LeanTween.scale(mission2.gameObject, Vector3.zero, 0.2f)
                .setEase(LeanTweenType.easeOutBounce)
                .setFrom(_mission2StartTransform.localScale * 1.5f)
                .setUseEstimatedTime(true)
                .setDelay(baseDelay + 0.1f)
            );

        _activeAnimations.Add(LeanTween.scale(mission3.gameObject, Vector3.zero, 0.2f)
                .setEase(LeanTweenType.easeOutBounce)
                .setFrom(_mission3StartTransform.localScale * 1.5f)
                .setUseEstimatedTime(true)
                .setDelay(baseDelay + 0.2f)
                .setOnComplete(AnimateButtons)
            );
    }


    void Update()
    {
        // Runs every frame, before the back-key check, so an open notification blocks the buttons
        // and missions even during animations. It also overwrites any block state set elsewhere on
        // the next frame.
        blockButtonsInput(NotificationsManager.IsShown);

        if (!canUseBackKey)
            return;

        // Escape acts like the home button once the buttons are ready.
        if (Input.GetKeyDown(KeyCode.Escape))
            OnHomePressed();
    }

    /// <summary>
    /// Restores each button's stored scale over 0.2 s with delays 0, 0.2, 0.3 and 0.4 s. The
    /// restart button ends last at 0.6 s and enables all four.
    /// </summary>
    void AnimateButtons()
	{
        LeanTween.scale(homeButton.gameObject, _homeButtonStartTransform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        LeanTween.scale(rankingButton.gameObject, _rankingButtonStartTransform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true)
            .setDelay(0.2f);

        LeanTween.scale(facebookButton.gameObject, _facebookButtonStartTransform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true)
            .setDelay(0.3f);

        LeanTween.scale(restartButton.gameObject, _restartButtonStartTransform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true)
            .setDelay(0.4f)
            .setOnComplete(OnAnimateButtonsComplete);
	}

    void OnAnimateButtonsComplete()
    {
        homeButton.enabled = true;
        rankingButton.enabled = true;
        facebookButton.enabled = true;
        restartButton.enabled = true;

        canUseBackKey = true;
    }

	/// <summary>
	/// Flies the icon and labels to the reference objects over 0.2 s. The rest of the chain hangs
	/// off the coin count-up, so when both totals are zero the labels stay centred and the mission
	/// items never appear.
	/// </summary>
	void AnimateLabelsToCenter()
	{
        LeanTween.move(coinIcon, coinIconStartReference.transform.position, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        LeanTween.scale(coinIcon, coinIconStartReference.transform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);
        

		LeanTween.move(coinsLabel.gameObject, cointsLabelStartReference.transform.position, 0.2f)
			.setEase(LeanTweenType.easeOutBounce)
			.setUseEstimatedTime(true);

        LeanTween.scale(coinsLabel.gameObject, cointsLabelStartReference.transform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);


        LeanTween.move(pointsLabel.gameObject, pointsLabelStartReference.transform.position, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        LeanTween.scale(pointsLabel.gameObject, pointsLabelStartReference.transform.localScale, 0.2f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        if (ScoreManager.Instance.totalCoinsCollected > 0 ||
            ScoreManager.Instance.totalScore > 0)
        {  
            MasterAudio.FireCustomEvent("OnCalculateScoreStart");
  
            // Both totals count from 0 over 1 s; only the coin count's completion continues the
            // chain.
            LeanTween.value(gameObject, AnimatePointsValue, 0f, ScoreManager.Instance.totalScore, 1f)
                .setUseEstimatedTime(true)
                .setOnComplete(OnCompleteScoreAnimation);

            LeanTween.value(gameObject, AnimateCoinsValue, 0f, ScoreManager.Instance.totalCoinsCollected, 1f)
                .setUseEstimatedTime(true)
                .setOnComplete(AnimateLabelsToSide);
        }

    }

	/// <summary>
	/// Each target adds the parent's current world position to the stored start position, so the
	/// parts return relative to wherever the board now sits. The 0.8 s moves end as the shine's 0.8
	/// s delay runs out.
	/// </summary>
	void AnimateLabelsToSide()
	{
		//Animate the coin icon label to the left
		LeanTween.move(coinIcon, _coinIconStartTransform.position + coinIcon.transform.parent.position, 0.8f)
			.setEase(LeanTweenType.easeOutBounce)
			.setUseEstimatedTime(true);

        LeanTween.scale(coinIcon, _coinIconStartTransform.localScale, 0.8f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);


        LeanTween.move(coinsLabel.gameObject, _coinsLabelStartTransform.position + coinsLabel.gameObject.transform.parent.position, 0.8f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        LeanTween.scale(coinsLabel.gameObject, _coinsLabelStartTransform.localScale, 0.8f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);


        LeanTween.move(pointsLabel.gameObject, _pointsLabelStartTransform.position + pointsLabel.gameObject.transform.parent.position, 0.8f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        LeanTween.scale(pointsLabel.gameObject, _pointsLabelStartTransform.localScale, 0.8f)
            .setEase(LeanTweenType.easeOutBounce)
            .setUseEstimatedTime(true);

        if (ScoreManager.Instance.totalCoinsCollected > 0 ||
            ScoreManager.Instance.totalScore > 0)
        {  
            //Animate Shining Effect
            LeanTween.value(gameObject, AnimateShiningCoin, 0.5f, -0.5f, 0.7f)
                .setUseEstimatedTime(true)
                .setDelay(0.8f)
                .setOnComplete(AnimateMissionItems);

        }      
	}

    void AnimateMissionLevelUp()
    {
        missionTitle.gameObject.SetActive(true);

        // Pulses the title alpha between 1 and 0, one second each way, until the title is hidden.
        _missionTitleAnimation = LeanTween.value(gameObject, AnimateMissionLevelUpColor, 1f, 0f, 1f)
            .setLoopPingPong()
            .setUseEstimatedTime(true);
    }

    void AnimatePointsValue(float value)
    {
        // The tween passes floats; truncation turns 1234.7 into "1234", and the final value equals
        // the total.
        pointsLabel.Text = ((int)value).ToString();
    }

    void AnimateCoinsValue(float value)
    {
        coinsLabel.Text = ((int)value).ToString();
    }

    void AnimateShiningCoin(float frameValue)
    {
        _coinGlowMaterial.SetTextureOffset("_MaskTex", new Vector2(0f, frameValue));
    }

    void AnimateMissionLevelUpColor(float opacity)
    {
        // Only alpha changes; the title is drawn white at the given opacity.
        missionTitle.color = new Color(1f, 1f, 1f, opacity);
    }

    /// <summary>
    /// Reached from the home button or from Escape once canUseBackKey is set.
    /// </summary>
    void OnHomePressed()
	{
        HomeGUIManager.ReloadScene();
	}

    /// <summary>
    /// Clears the board's contents at once, then moves it back above the view over 0.35 s after the
    /// delay, calling onHidden when the move ends.
    /// </summary>
    public void HideBoard(System.Action onHidden = null, float delay = 0f)
    {
        HideButtons ();
        HideMissions ();
        ResetLabels ();

        Vector3 endPosition = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 2f));

        LeanTween.move(gameObject, endPosition, 0.35f)
            .setEase(LeanTweenType.easeOutBounce)
            .setDelay(delay)
            .setUseEstimatedTime(true)
            .setOnComplete(onHidden);

        MasterAudio.FireCustomEvent("OnShowWoodenBoard");
    }

    void OnRankingPressed()
    {
        // The board leaves after 1 s and opens the ranking screen only once it is out of sight.
        HideBoard(ShowRanking, 1f);

    }

    void ShowRanking()
    {
        // Escape stays off while the ranking screen is up; ShowBoard re-enables it later through
        // the button pop-in.
        canUseBackKey = false;

        var ranking = SelveFenUtils.NewGameObject("Leaderboards", Tags.Untagged,
            SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
        ranking.AddComponent<LeaderbordsScreen>();
        // Placed at the main camera's view centre with z forced to 0.
        var leaderbordPosition = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
        leaderbordPosition.z = 0;
        ranking.transform.position = leaderbordPosition;
        ranking.GetComponent<LeaderbordsScreen>().RegisterCloseCallback(OnRankingScreenClosed);
    }

    /// <summary>
    /// Closing the ranking screen destroys it and runs the full show sequence again.
    /// </summary>
    void OnRankingScreenClosed(GameObject go)
    {
        GameObject.Destroy(go);
        ShowBoard();
    }

    void OnFacebookPressed()
    {
        // Score and player are captured when the button is pressed, not when the delayed login or
        // request returns.
        int score = ScoreManager.Instance.totalScore;
        var player = GameStorageManager.Instance.Player;
        // Fetches the user's profile. On success it stores the name and id on the player, opens a
        // share feed dialog with the score, and assigns the player back to storage; on failure it
        // shows a connection message.
        System.Action callback = delegate {
            FB.API ("/me", Facebook.HttpMethod.GET, delegate(FBResult result) {
                if (string.IsNullOrEmpty (result.Error) && !string.IsNullOrEmpty (result.Text)) {
                    // Expects the reply to be a JSON object with a "name" entry.
                    Dictionary<string, object> dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
                    player.Name = dict ["name"] as string;
                    player.FacebookId = FB.UserId;
                    var facebook = new FacebookGameAPI(
                        Assets.Scripts.Managers.RESTManager.Instance, FB.AppId, FB.AccessToken);

                    const string PLAY_URL = "http://game-site.example";
                    const string IMG_URL = "http://game-site.example/share.jpg";
                    facebook.OpenFeedDialog (PLAY_URL, IMG_URL, "SelveFen Infinity", 
                    string.Format("{0} scored {1}", player.Name, score));

                    GameStorageManager.Instance.Player = player;
                } else {
                    NotificationsManager.Instance.MessageBox("Facebook data could not be loaded. Please, check your internet connection and try again.");
                }
            });
        };

        // A logged-in user goes straight to the request; otherwise login must succeed first.
        if (FB.IsLoggedIn)
        {
            callback();
        }
        else
        {
            FB.Login("publish_actions,user_games_activity,friends_games_activity", delegate(FBResult result) {
                if (string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn)
                {
                    callback();
                }
                else if (!hasPressedRestart)
                {
                    NotificationsManager.Instance.MessageBox("Facebook login could not be completed. Please, check your internet connection and try again.");
                }
            });
        }
    }

    void OnRestartPressed()
	{
        // Stores the current Time.time under Restart_Time_Key before reloading.
        if (!hasPressedRestart)
        {
            hasPressedRestart = true;
            PlayerPrefs.SetFloat(Restart_Time_Key, Time.time);
            HomeGUIManager.ReloadScene();
        }
	}

    void OnCompleteScoreAnimation()
    {
        MasterAudio.FireCustomEvent("OnCalculateScoreEnd");
    }

    void facebookCallback(FBResult result)
    {
    }

	IEnumerator TakeScreenshot (int score)
    {
        // Waits for the end of the frame so ReadPixels captures the fully rendered frame.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        // RGB24 without mipmaps, sized to the whole screen; the PNG is posted as "image" with the
        // score as the message.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        tex.Apply();
        byte[] screenshot = tex.EncodeToPNG();
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "InteractiveConsole.png");
        wwwForm.AddField("message", "Score " + score.ToString());
        FB.API("me/photos", Facebook.HttpMethod.POST, facebookCallback, wwwForm);
    }

    /// <summary>
    /// Applies one block state to all four buttons and all three mission items.
    /// </summary>
    void blockButtonsInput(bool block)
    {
        homeButton.blockInput = block;
        rankingButton.blockInput = block;
        facebookButton.blockInput = block;
        restartButton.blockInput = block;

        if (block)
        {
            mission1.BlockInput();
            mission2.BlockInput();
            mission3.BlockInput();
        }
        else
        {
            mission1.UnblockInput();
            mission2.UnblockInput();
            mission3.UnblockInput();
        }
    }
}
