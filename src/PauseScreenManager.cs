/*
 * Runs the pause board: ShowPauseScreen drops the board from above the view, its completion scales
 * the four buttons in one after another, and the play button's completion unlocks input and pops
 * the three missions in. HidePauseScreen locks input first, slides the board back up and zeroes
 * the scales when it arrives. Button clicks are queued through InputManager, and each handler
 * checks canButtonBePressed again when it runs. Update refreshes the mission level text every
 * frame and blocks all buttons while a notification is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Storage;
using Assets.Storage.Models;

//	Classe que controla a tela de Pause, mostrando valores na tela e controlando os botões.

public class PauseScreenManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance stays null until this component has woken and then points to the
    /// last one that did.
    /// </summary>
    static PauseScreenManager _instance;
    public static PauseScreenManager Instance
    {
        get { return _instance; }
    }

    [Header("GUI Camera")]
    public Camera guiCamera;

    [Header("Board.")]
    public SpriteRenderer board;

    [Header("Screen buttons.")]
    public RoundTweenButton homeButton;
    public RoundTweenButton retryButton;
    public RoundTweenButton playButton;
    public ToggleButton soundButton;

    [Header("MissionItemController objects.")]
    public MissionItemController mission1;
    public MissionItemController mission2;
    public MissionItemController mission3;

    public MultipleTextMeshLabel missionLevelText;


    /// <summary>
    /// Captured in Awake before ShowPauseScreen shrinks anything to zero, so the scale-in tweens
    /// have the authored local scales as their targets.
    /// </summary>
    StoreTransform _boardStartTransform;
    StoreTransform _homeButtonStartTransform;
    StoreTransform _retryButtonStartTransform;
    StoreTransform _playButtonStartTransform;
    StoreTransform _soundButtonStartTransform;
    StoreTransform _mission1StartTransform;
    StoreTransform _mission2StartTransform;
    StoreTransform _mission3StartTransform;

    /// <summary>
    /// Holds the mission pop-in tweens so button handlers can cancel them; the list is created by
    /// the first OnPlayButtonShowComplete and reused after that.
    /// </summary>
    List<LTDescr> _activeAnimations;

    /// <summary>
    /// Set by retry; while true, canButtonBePressed refuses every button, so taps queued during the
    /// scene reload do nothing; ShowPauseScreen clears it.
    /// </summary>
    bool hasPressedRestart = false;
    /// <summary>
    /// Escape only resumes once the whole intro chain has finished, and it is turned off again as
    /// soon as the screen starts hiding.
    /// </summary>
    bool canUseBackKey = false;

    /// <summary>
    /// PlayerPrefs key under which a retry stores Time.time.
    /// </summary>
    string Restart_Time_Key = "TEST_RESTART";

    /// <summary>
    /// Buttons start disabled, which stops their Update and so their click detection, until the
    /// board has landed.
    /// </summary>
    void Awake()
    {
        _instance = this;

        SetupButtonsCallbacks();
        SaveStartTransforms();

        homeButton.enabled = false;
        retryButton.enabled = false;
        playButton.enabled = false;
        soundButton.enabled = false;

        // Animations fix.
        board.gameObject.transform.position = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0f));
    }

    void Update()
    {
        // For example, level 3 shows as "x3".
        MissionManager.Instance.VerifyCompletedMissions();
        missionLevelText.Text = "x" + MissionManager.Instance.Level;

        // Applied every frame, so the buttons follow the notification state as soon as it changes.
        blockButtonsInput(NotificationsManager.IsShown);

        if (canUseBackKey && Input.GetKeyDown (KeyCode.Escape))
        {
            OnPlayButtonClicked ();
        }
    }

    public void ShowPauseScreen()
    {
        // Calls FadeIn on every component of this object and its children that defines it.
        BroadcastMessage ("FadeIn");

        // Escape stays off until OnPlayButtonShowComplete turns it back on.
        canUseBackKey = false;
        // A toggled sound button means sound is off; OnSoundButtonClicked uses the same inverted
        // mapping.
        soundButton.IsToggled = !GameStorageManager.Instance.Settings.SoundEnabled;
        HideButtonsAndMissions();

        Vector3 boardFinishPos = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.6f, 2f));
        // Estimated time lets the board move regardless of Time.timeScale; it lands at 60% of
        // viewport height.
        LeanTween.move(board.gameObject, boardFinishPos, 0.35f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true).setOnComplete(OnBoardShowComplete);

        MasterAudio.FireCustomEvent("OnShowWoodenBoard");

        ScoreManager.Instance.SyncEvents();
        mission1.UpdateDescription();
        mission2.UpdateDescription();
        mission3.UpdateDescription();

        hasPressedRestart = false;
    }

    void HideButtonsAndMissions()
    {
        mission1.gameObject.transform.localScale = Vector3.zero;
        mission2.gameObject.transform.localScale = Vector3.zero;
        mission3.gameObject.transform.localScale = Vector3.zero;

        homeButton.gameObject.transform.localScale = Vector3.zero;
        retryButton.gameObject.transform.localScale = Vector3.zero;
        playButton.gameObject.transform.localScale = Vector3.zero;
        soundButton.gameObject.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Start delays of 0, 0.1, 0.2 and 0.3 s with 0.2 s each, so the play button finishes last, 0.5
    /// s after the board lands, and its completion unlocks input.
    /// </summary>
    void OnBoardShowComplete()
    {
        // Buttons animation.
        LeanTween.scale(soundButton.gameObject, _soundButtonStartTransform.localScale, 0.2f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true);
        LeanTween.scale(homeButton.gameObject, _homeButtonStartTransform.localScale, 0.2f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true).setDelay(0.1f);
        LeanTween.scale(retryButton.gameObject, _retryButtonStartTransform.localScale, 0.2f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true).setDelay(0.2f);
        LeanTween.scale(playButton.gameObject, _playButtonStartTransform.localScale, 0.2f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true).setDelay(0.3f).setOnComplete(OnPlayButtonShowComplete);
    }

    void OnPlayButtonShowComplete()
    {
        canUseBackKey = true;
        homeButton.enabled = true;
        retryButton.enabled = true;
        playButton.enabled = true;
        soundButton.enabled = true;

        // Missions animation.
        if (_activeAnimations != null)
        {
            _activeAnimations.Clear();
        }
        else
        {
            _activeAnimations = new List<LTDescr>();
        }

        // Each mission shrinks from 1.5 times its saved scale down to that scale, starting at 0,
        // 0.1 and 0.2 s.
        _activeAnimations.Add (LeanTween.scale(mission1.gameObject, _mission1StartTransform.localScale, 0.2f).setFrom(_mission1StartTransform.localScale * 1.5f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true));
		_activeAnimations.Add (LeanTween.scale(mission2.gameObject, _mission2StartTransform.localScale, 0.2f).setEase(LeanTweenType.easeOutBounce).setFrom(_mission2StartTransform.localScale * 1.5f).setUseEstimatedTime(true).setDelay(0.1f));
		_activeAnimations.Add (LeanTween.scale(mission3.gameObject, _mission3StartTransform.localScale, 0.2f).setEase(LeanTweenType.easeOutBounce).setFrom(_mission3StartTransform.localScale * 1.5f).setUseEstimatedTime(true).setDelay(0.2f));
    }

	/// <summary>
	/// Called by every button handler so an action never leaves a mission frozen mid-tween.
	/// </summary>
	void StopAllAnimations()
	{
		for(int i = 0; i < _activeAnimations.Count; i++)
		{
			_activeAnimations[i].cancel();
		}
	}

    /// <summary>
    /// Input is locked before the board moves, so nothing can fire during the 0.5 s slide back to
    /// 1.5 viewport heights.
    /// </summary>
    public void HidePauseScreen()
    {
        canUseBackKey = false;

        homeButton.enabled = false;
        retryButton.enabled = false;
        playButton.enabled = false;
        soundButton.enabled = false;

        BroadcastMessage ("FadeOut");

        Vector3 boardFinishPos = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0f));
        LeanTween.move(board.gameObject, boardFinishPos, 0.5f).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true).setOnComplete(HideButtonsAndMissions);
    }

    void SaveStartTransforms()
    {
        _boardStartTransform = transform.SaveLocal();
        _homeButtonStartTransform = homeButton.transform.SaveLocal();
        _retryButtonStartTransform = retryButton.transform.SaveLocal();
        _playButtonStartTransform = playButton.transform.SaveLocal();
        _soundButtonStartTransform = soundButton.transform.SaveLocal();
        _mission1StartTransform = mission1.transform.SaveLocal();
        _mission2StartTransform = mission2.transform.SaveLocal();
        _mission3StartTransform = mission3.transform.SaveLocal();
    }

    /// <summary>
    /// Restores the local transforms recorded by SaveStartTransforms, for the same objects.
    /// </summary>
    void LoadStartTransforms()
    {
        transform.LoadLocal(_boardStartTransform);
        homeButton.transform.LoadLocal(_homeButtonStartTransform);
        retryButton.transform.LoadLocal(_retryButtonStartTransform);
        playButton.transform.LoadLocal(_playButtonStartTransform);
        soundButton.transform.LoadLocal(_soundButtonStartTransform);
        mission1.transform.LoadLocal(_mission1StartTransform);
        mission2.transform.LoadLocal(_mission2StartTransform);
        mission3.transform.LoadLocal(_mission3StartTransform);
    }

    /// <summary>
    /// Clicks only enqueue the action; InputManager runs it later, which is why each handler checks
    /// canButtonBePressed itself.
    /// </summary>
    void SetupButtonsCallbacks()
    {
		homeButton.onClickedHandler += delegate {
            InputManager.Instance.AddInputAction(OnHomeButtonClicked);
        };

        retryButton.onClickedHandler += delegate {
            InputManager.Instance.AddInputAction(OnRetryButtonClicked);
        };

        playButton.onClickedHandler += delegate {
            InputManager.Instance.AddInputAction(OnPlayButtonClicked);
        };

		soundButton.onClickedHandler += delegate {
            InputManager.Instance.AddInputAction(OnSoundButtonClicked);
        };
    }

    void OnHomeButtonClicked()
    {
        if (canButtonBePressed ())
        {
            StopAllAnimations ();
            HomeGUIManager.ReloadScene ();
        }
    }

    /// <summary>
    /// The flag is set before the reload so later queued presses are refused.
    /// </summary>
    void OnRetryButtonClicked()
    {
        if (canButtonBePressed ())
        {
            StopAllAnimations ();
            hasPressedRestart = true;

            Debug.Log ("OnRestartPressed");
            PlayerPrefs.SetFloat(Restart_Time_Key, Time.time);

            HomeGUIManager.ReloadScene ();
        }
    }

    void OnPlayButtonClicked()
    {
        if (canButtonBePressed ())
        {
            StopAllAnimations();
            // The screen starts hiding before the game resumes.
            HidePauseScreen();
            GameManager.Instance.ResumeGame();
        }
    }

    /// <summary>
    /// With blockInput set, each SpriteButton's Update returns early, so no clicks are detected.
    /// </summary>
    void blockButtonsInput(bool block)
    {
        homeButton.blockInput = block;
        retryButton.blockInput = block;
        playButton.blockInput = block;
        soundButton.blockInput = block;

        if (block)
        {
            mission1.BlockInput ();
            mission2.BlockInput ();
            mission3.BlockInput ();
        }
        else
        {
            mission1.UnblockInput ();
            mission2.UnblockInput ();
            mission3.UnblockInput ();
        }
    }

    bool canButtonBePressed()
    {
        return !NotificationsManager.IsShown && !hasPressedRestart;
    }

    void OnSoundButtonClicked()
    {
        if (canButtonBePressed ())
        {
            StopAllAnimations ();
            // The mission tweens were just cancelled, so the missions are snapped to their final
            // scales.
            mission1.transform.localScale = _mission1StartTransform.localScale;
            mission2.transform.localScale = _mission2StartTransform.localScale;
            mission3.transform.localScale = _mission3StartTransform.localScale;
            // Read, changed and assigned back, so the change goes through the Settings setter.
            var settings = GameStorageManager.Instance.Settings;
            settings.SoundEnabled = !soundButton.IsToggled;
            GameStorageManager.Instance.Settings = settings;

            GameManager.Instance.MuteOrUnmuteSound();
        }
    }
}
