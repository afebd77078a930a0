/*
 * Runs the missions board. ShowScreen drops the board in from above the GUI camera's view,
 * OnBoardShowComplete pops the three mission rows in one after another, and OnShowMissionsComplete
 * slides the back button (main menu) or the close button (other states) into place.
 * OnShowBackButtonComplete then unlocks input. Leaving runs the other way: HideBackButtons removes
 * the button, its callback calls HideScreen, and HideScreen lifts the board off screen and
 * collapses the rows. lockInput and _activeAnimations are shared across these steps, and the hide
 * steps cancel listed tweens before starting their own. Update refreshes completed missions and
 * the level label every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionScreenManager : MonoBehaviour, IScreenManager
{
  // Button positioning relative to the gui camera.
  private const float backButtonX = 0.93f, 
                      backButtonInitialY = 1.1f, backButtonFinalY = 0.9f;

  // Statics
  private static MissionScreenManager _instance = null;
  /// <summary>
  /// Assigned in Awake, so it holds the last instance that awoke and is null before that.
  /// </summary>
  public static MissionScreenManager Instance {
    get { return _instance; }
  }

  [Header("GUI Camera")]
  public Camera guiCamera;

  [Header("Board.")]
  public SpriteRenderer board;

  [Header("Screen buttons.")]
  public RoundTweenButton backButton;
  public RoundTweenButton closeButton;

  [Header("MissionItemController objects.")]
  public MissionItemController mission1;
  public MissionItemController mission2, mission3;
  public MultipleTextMeshLabel missionLevelText;

  private StoreTransform _boardStartTransform, _homeButtonStartTransform,
    _settingsButtonStartTransform, _playButtonStartTransform, _mission1StartTransform,
    _mission2StartTransform, _mission3StartTransform;
  /// <summary>
  /// True throughout the transitions and only cleared in OnShowBackButtonComplete; while it is set,
  /// Update ignores Escape.
  /// </summary>
  private bool lockInput = false;

  /// <summary>
  /// Tweens owned by the current transition, kept so that StopAllAnimations can cancel them.
  /// </summary>
  private List<LTDescr> _activeAnimations = new List<LTDescr>();

  /// <summary>
  /// When set, leaving plays the close animation and invokes this once with null, then clears it.
  /// When null, the back button reloads the home scene instead.
  /// </summary>
  public System.Action<GameObject> backCallback = null;

  void Awake() {
    _instance = this;
    // Setup buttons callbacks.
    setupButtonsCallbacks();
    // Save start transforms.
    saveStartTransforms();
    // Hide buttons.
    backButton.enabled = false;
    // Both buttons stay disabled until the show sequence finishes.
    closeButton.enabled = false;
    // Move board outside the screen.
    board.gameObject.transform.position = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0f));
  }

  void Update() {
    MissionManager.Instance.VerifyCompletedMissions();
    // Example: level 3 displays as "x3".
    missionLevelText.Text = "x" + MissionManager.Instance.Level;
    // Escape goes through ExitScreen rather than OnBackButtonClicked, so it never reloads the
    // scene, even when backCallback is null.
    if (!lockInput && Input.GetKeyDown(KeyCode.Escape)) {
      ExitScreen();
    }
  }

  public void ShowScreen() {
    float animationDelay = 0.0f;
    // Coming from the main menu, the board drop waits 0.7 s; otherwise it starts at once.
    if (GameManager.Instance.GameState == GameState.MainMenu) {
      animationDelay = 0.7f;
    }
    HideButtonsAndMissions();
    lockInput = true;
    // ViewportToWorldPoint takes z as the distance from the camera; the board ends at the centre
    // of the GUI view.
    Vector3 finalBoardPosition = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 2.0f));
    LeanTween.move(board.gameObject, finalBoardPosition, 0.35f).setEase(LeanTweenType.easeOutBounce)
      .setDelay(animationDelay).setUseEstimatedTime(true)
      .setOnComplete(OnBoardShowComplete);
    Invoke("PlayShowBoardSound", 0.7f);
    // Update mission descriptions.
    mission1.UpdateDescription();
    mission2.UpdateDescription();
    mission3.UpdateDescription();
  }

  void PlayShowBoardSound() {
    MasterAudio.FireCustomEvent("OnShowWoodenBoard");
  }

  void HideButtonsAndMissions() {
    // The rows and back button are collapsed so later steps can grow them in. The close button is
    // not scaled, because it moves in instead.
    mission1.gameObject.transform.localScale = Vector3.zero;
    mission2.gameObject.transform.localScale = Vector3.zero;
    mission3.gameObject.transform.localScale = Vector3.zero;
    backButton.gameObject.transform.localScale = Vector3.zero;
  }

  void OnBoardShowComplete() {
    if (_activeAnimations != null) {
      _activeAnimations.Clear();
    }
    else {
      _activeAnimations = new List<LTDescr>();
    }

    // Each row starts at 1.5 times a stored scale and bounces down, with delays of 0, 0.1 and 0.2
    // s. Only the third tween carries the completion callback, so the button step waits for the
    // last row, about 0.4 s after this call.
    _activeAnimations.Add(
      LeanTween.scale(mission1.gameObject, _mission1StartTransform.localScale, 0.2f)
        .setFrom(_mission1StartTransform.localScale * 1.5f)
        .setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true)
    );
    _activeAnimations.Add(
      LeanTween.scale(mission2.gameObject, _mission2StartTransform.localScale, 0.2f)
        .setEase(LeanTweenType.easeOutBounce)
        .setFrom(_mission1StartTransform.localScale * 1.5f)
        .setUseEstimatedTime(true).setDelay(0.1f)
    );
    _activeAnimations.Add(
      LeanTween.scale(mission3.gameObject, _mission3StartTransform.localScale, 0.2f)
        .setEase(LeanTweenType.easeOutBounce)
        .setFrom(_mission1StartTransform.localScale * 1.5f)
        .setUseEstimatedTime(true)
        .setDelay(0.2f).setOnComplete(OnShowMissionsComplete)
    );
  }

  void OnShowMissionsComplete() {
    _activeAnimations.Clear();
    if (GameManager.Instance.GameState == GameState.MainMenu) {
      // HideButtonsAndMissions left the back button at zero scale, so it is restored before moving
      // it in.
      backButton.transform.localScale = _homeButtonStartTransform.localScale;
      // Move back button into screen.
      Vector3 newPosition = backButton.transform.position;
      // The target is viewport (0.93, 0.9), keeping the button's current z for the conversion and
      // then flattening z to 0.
      newPosition = guiCamera.ViewportToWorldPoint(
        new Vector3(backButtonX, backButtonFinalY, newPosition.z));
      newPosition.z = 0;
      _activeAnimations.Add(
        LeanTween.move(backButton.gameObject, newPosition, 0.2f).setEase(LeanTweenType.easeOutBounce)
          .setUseEstimatedTime(true).setOnComplete(OnShowBackButtonComplete)
      );
    }
    else {
      // Move close button into screen.
      Vector3 newPosition = closeButton.transform.position;
      newPosition = guiCamera.ViewportToWorldPoint(
        new Vector3(backButtonX, backButtonFinalY, newPosition.z));
      newPosition.z = 0;
      _activeAnimations.Add(
        LeanTween.move(closeButton.gameObject, newPosition, 0.2f).setEase(LeanTweenType.easeOutBounce)
          .setUseEstimatedTime(true).setOnComplete(OnShowBackButtonComplete)
      );
    }
  }

  /// <summary>
  /// On the main menu, the back button shrinks to zero; otherwise the close button slides back up
  /// to y 1.1. Both paths end in OnHideBackButtonComplete and then HideScreen.
  /// </summary>
  void HideBackButtons() {
    lockInput = true;
    StopAllAnimations();
    _activeAnimations.Clear();
    backButton.blockInput = true;
    closeButton.blockInput = true;
    if (GameManager.Instance.GameState == GameState.MainMenu) {
      _activeAnimations.Add(
        LeanTween.scale(backButton.gameObject, Vector3.zero, 0.1f).setUseEstimatedTime(true)
          .setEase(LeanTweenType.easeInExpo).setOnComplete(OnHideBackButtonComplete)
      );
    }
    else {
      // Move close button out of screen.
      Vector3 newPosition = closeButton.transform.position;
      newPosition = guiCamera.ViewportToWorldPoint(
        new Vector3(backButtonX, backButtonInitialY, newPosition.z));
      newPosition.z = 0;
      _activeAnimations.Add(
        LeanTween.move(closeButton.gameObject, newPosition, 0.1f).setEase(LeanTweenType.easeOutBounce)
          .setUseEstimatedTime(true).setOnComplete(OnHideBackButtonComplete)
      );
    }
  }

  /// <summary>
  /// The only place that clears lockInput and enables the buttons, so input stays locked until a
  /// show sequence reaches this point.
  /// </summary>
  void OnShowBackButtonComplete() {
    lockInput = false;
    backButton.enabled = true;
    closeButton.enabled = true;
    backButton.blockInput = false;
    closeButton.blockInput = false;
  }

  void OnHideBackButtonComplete() {
    HideScreen();
  }

  /// <summary>
  /// Cancels every listed tween; callers clear the list afterwards.
  /// </summary>
  void StopAllAnimations() {
    if (_activeAnimations != null) {
      for (int i = 0; i < _activeAnimations.Count; i++) {
        _activeAnimations[i].cancel();
      }
    }
  }

  /// <summary>
  /// Moves the board to viewport (0.5, 1.5), above the view, and collapses the rows when that 0.5 s
  /// tween ends. lockInput stays set until the next show completes.
  /// </summary>
  public void HideScreen() {
    lockInput = true;
    StopAllAnimations();
    _activeAnimations.Clear();
    backButton.enabled = false;
    closeButton.enabled = false;
    Vector3 position = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0));
    _activeAnimations.Add(
      LeanTween.move(board.gameObject, position, 0.5f).setEase(LeanTweenType.easeOutExpo)
        .setUseEstimatedTime(true).setOnComplete(HideButtonsAndMissions)
    );
  }

  void saveStartTransforms() {
    // Saves this object's transform rather than the board's; only loadStartTransforms reads it.
    _boardStartTransform = this.transform.SaveLocal();
    Vector3 newPosition = backButton.transform.position;
    // Both buttons are placed at the hidden spot above the view before saving, so the saved home
    // transform is that off-screen position, shared by the back and close buttons.
    newPosition = guiCamera.ViewportToWorldPoint(new Vector3(backButtonX, backButtonInitialY, newPosition.z));
    newPosition.z = 0;
    backButton.transform.position = newPosition;
    closeButton.transform.position = newPosition;
    _homeButtonStartTransform = backButton.transform.SaveLocal();
    _mission1StartTransform = mission1.transform.SaveLocal();
    _mission2StartTransform = mission2.transform.SaveLocal();
    _mission3StartTransform = mission3.transform.SaveLocal();
  }

  void loadStartTransforms() {
    this.transform.LoadLocal(_boardStartTransform);
    backButton.transform.LoadLocal(_homeButtonStartTransform);
    // The close button is restored from the back button's saved transform, because both share one
    // start spot.
    closeButton.transform.LoadLocal(_homeButtonStartTransform);
    mission1.transform.LoadLocal(_mission1StartTransform);
    mission2.transform.LoadLocal(_mission2StartTransform);
    mission3.transform.LoadLocal(_mission3StartTransform);
  }

  private void setupButtonsCallbacks() {
    backButton.onClickedHandler += OnBackButtonClicked;
    closeButton.onClickedHandler += OnBackButtonClicked;
  }

  void OnBackButtonClicked() {
    lockInput = true;
    StopAllAnimations();
    _activeAnimations.Clear();
    if (backCallback == null) {
      // Go back to MainMenu.
      HomeGUIManager.ReloadScene();
    }
    else {
      // Play close animation.
      ExitScreen();
    }
  }

  /// <summary>
  /// HideBackButtons starts the exit animation, but the callback runs right away rather than after
  /// the animation ends.
  /// </summary>
  void ExitScreen() {
    lockInput = true;
    HideBackButtons();
    if (backCallback != null) {
      backCallback(null);
      backCallback = null;
    }
  }
}
