/*
 * Drives one mission row on the missions board: it shows the mission text, switches between three
 * visual states and lets the player pay coins to skip the mission. The State setter is the hub:
 * Default shows the skip button, a skip click moves to PriceShown (skip shrinks away, purchase
 * grows in), and a paid purchase moves to Completed. Awake must run before any state change
 * because it captures the start transforms that the setter scales back to. UpdateDescription pulls
 * the text and finished flag from MissionManager.runnerMissions at missionNumber, and Update
 * re-blocks or unblocks the buttons every frame.
 */
using UnityEngine;
using Assets.Storage;

public class MissionItemController : MonoBehaviour
{
  /// <summary>
  /// Index into MissionManager.Instance.runnerMissions; it must be valid there or both the purchase
  /// and the description lookups throw.
  /// </summary>
  public int missionNumber = 0;

  /// <summary>
  /// Set by ShowGameStoreScreen so that the delayed ShowCoinsPacksScreen can reach the store; stays
  /// null until a store has been opened.
  /// </summary>
  private GameObject gameStoreScreenObject = null;

  public Color missionCompleteTextColor, missionDefaultTextColor;
  public GameObject bgDefault, bgCompleted, iconCompleted;
  public SpriteButton buttonSkip, buttonPurchase;
  public TextMesh missionText;
  public MultipleTextMeshLabel missionPrice;
  public float maxWidth;

  /// <summary>
  /// Created in Awake; setting Description to a different text before Awake reaches a null
  /// _textSize.
  /// </summary>
  private TextSize _textSize;
  /// <summary>
  /// Local transforms captured in Awake; every state either restores these scales or collapses them
  /// to x = 0.
  /// </summary>
  private StoreTransform _skipButtonStoredTransform, _purchaseButtonStoredTransform,
    _iconCompletedStoredTransform;
  
  private MissionState _state;
  public string Description {
    get {
      return missionText.text;
    }
    set {
      // Refits only when the text actually changes, so repeated UpdateDescription calls with the
      // same text do no fitting.
      if (missionText.text != value) {
        missionText.text = value;
        _textSize.FitToWidth(maxWidth);
      }
    }
  }

  public string SkipPrice {
    get {
      return missionPrice.Text;
    }
    set {
      missionPrice.Text = value;
    }
  }

  public MissionState State {
    get {
      return _state;
    }
    set {
      _state = value;
      // Both buttons are blocked, and the skip button is hidden at once. The purchase button
      // squashes over 0.2 s and is then deactivated by HidePurchaseButton. The icon grows after a
      // 0.2 s delay, so it starts as the purchase button disappears.
      if (_state == MissionState.Completed) {
        // Show graphics.
        bgDefault.SetActive(false);
        bgCompleted.SetActive(true);
        // Disable controls.
        buttonSkip.blockInput = true;
        buttonPurchase.blockInput = true;
        // Disable the skip button.
        buttonSkip.gameObject.SetActive(false);
        // Animate the purchase button.
        Vector3 endScale = _purchaseButtonStoredTransform.localScale;
        // Zeroing only x gives a sideways squash; y and z keep their stored values.
        endScale.x = 0;
        LeanTween.scale(buttonPurchase.gameObject, endScale, 0.2f)
          .setUseEstimatedTime(true)
          .setEase(LeanTweenType.easeOutExpo)
          .setOnComplete(HidePurchaseButton);
        // Change text color.
        missionText.color = missionCompleteTextColor;
        // Animate the completed icon.
        SetObjectVisibility(iconCompleted, true);
        // The icon grows from whatever scale it holds; the other two states leave it at x = 0, so
        // it widens out from a line.
        LeanTween.scale(iconCompleted, _iconCompletedStoredTransform.localScale, 0.2f)
          .setUseEstimatedTime(true)
          .setEase(LeanTweenType.easeOutExpo)
          .setDelay(0.2f);
      }
      else if (_state == MissionState.PriceShown) {
        // Show graphics.
        bgDefault.SetActive(true);
        bgCompleted.SetActive(false);
        // Enable controls.
        buttonSkip.blockInput = true;
        buttonPurchase.blockInput = false;
        // Animate the skip button.
        Vector3 endScale = _skipButtonStoredTransform.localScale;
        endScale.x = 0;
        LeanTween.scale(buttonSkip.gameObject, endScale, 0.2f)
          .setUseEstimatedTime(true)
          .setEase(LeanTweenType.easeOutExpo)
          .setOnComplete(HideSkipButton);
        // Animate the purchase button.
        SetObjectVisibility(buttonPurchase.gameObject, true);
        // The 0.2 s delay matches the skip shrink, so the purchase button grows only once the skip
        // button is gone.
        LeanTween.scale(buttonPurchase.gameObject, _purchaseButtonStoredTransform.localScale, 0.2f)
          .setDelay(0.2f)
          .setOnComplete(OnShowPriceAnimationFinished)
          .setUseEstimatedTime(true)
          .setEase(LeanTweenType.easeOutExpo);
        // Change text color.
        missionText.color = missionDefaultTextColor;
        // Hide the completed icon.
        endScale = _iconCompletedStoredTransform.localScale;
        endScale.x = 0;
        // Reset instantly to the collapsed scale so that a later Completed transition can grow it
        // again.
        iconCompleted.transform.localScale = endScale;
        SetObjectVisibility(iconCompleted, false);
      }
      else {
        // Show graphics.
        bgDefault.SetActive(true);
        // Default state, also applied from Awake: everything is set instantly with no tween. Skip
        // is restored to full scale and active, and purchase is collapsed, hidden and blocked.
        bgCompleted.SetActive(false);
        // Enable controls.
        SetObjectVisibility(buttonSkip.gameObject, true);
        buttonSkip.blockInput = false;
        buttonSkip.transform.localScale = _skipButtonStoredTransform.localScale;
        SetObjectVisibility(buttonPurchase.gameObject, false);
        buttonPurchase.blockInput = true;
        Vector3 endScale = _purchaseButtonStoredTransform.localScale;
        endScale.x = 0;
        buttonPurchase.transform.localScale = endScale;
        // Change text color.
        missionText.color = missionDefaultTextColor;
        // Hide the completed icon.
        endScale = _iconCompletedStoredTransform.localScale;
        endScale.x = 0;
        iconCompleted.transform.localScale = endScale;
        SetObjectVisibility(iconCompleted, false);
      }
    }
  }

  /// <summary>
  /// This overwrites any value set in the inspector with 0.9.
  /// </summary>
  void Awake() {
    // Configure max width.
    maxWidth = 0.9f;
    // Configure text fit.
    _textSize = new TextSize(missionText);
    // Setup button callbacks.
    buttonSkip.onClickedHandler += () => {
      // Clicks are not handled here directly; they are queued on InputManager, which runs
      // OnSkipButtonClicked or OnPurchaseButtonClicked later.
      InputManager.Instance.AddInputAction(OnSkipButtonClicked);
    };
    buttonPurchase.onClickedHandler += () => {
      InputManager.Instance.AddInputAction(OnPurchaseButtonClicked);
    };
    // Save start transform.
    _skipButtonStoredTransform = buttonSkip.transform.SaveLocal();
    _purchaseButtonStoredTransform = buttonPurchase.transform.SaveLocal();
    _iconCompletedStoredTransform = iconCompleted.transform.SaveLocal();
    // Set mission state to default.
    State = MissionState.Default;
  }

  public void BlockInput() {
    buttonSkip.blockInput = true;
    buttonPurchase.blockInput = true;
  }

  public void UnblockInput() {
    buttonSkip.blockInput = false;
    buttonPurchase.blockInput = false;
  }

  void OnSkipButtonClicked() {
    State = MissionState.PriceShown;
  }

  void OnShowPriceAnimationFinished() {
    // Nothing to do here.
  }

  void OnPurchaseButtonClicked() {
    // Example: with 150 coins and a SkipPrice of 100, the player keeps 50, the mission is skipped
    // and the row turns Completed. With 80 coins, a message box offers the store instead.
    var runnerMission = MissionManager.Instance.runnerMissions[missionNumber];
    var player = GameStorageManager.Instance.Player;
    var price = runnerMission.SkipPrice;
    if (player.Coins >= price) {
      // Withdraw coins from the user wallet.
      player.Coins -= price;
      // The reduced coin count is written back through the Player setter.
      GameStorageManager.Instance.Player = player;
      // Skip mission.
      runnerMission.SkipAction();
      // Completed blocks both buttons, and Update leaves them blocked from then on.
      State = MissionState.Completed;
    }
    else {
      NotificationsManager.Instance.MessageBox(
        "Sorry! Not enough coins! Go to Store and buy more coins!",
        ShowGameStoreScreen
      );
    }
  }

  void ShowGameStoreScreen() {
    GameObject gameStoreObject =
      SelveFenUtils.NewGameObject("GameStore", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
    gameStoreObject.AddComponent<GameStoreScreen>();
    gameStoreObject.transform.parent = GameObject.FindGameObjectWithTag(Tags.GUICamera).transform;
    // The store is parented under the GUI camera but placed at the centre of the main camera's
    // viewport, with z flattened to 0.
    Vector3 centerPoint = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
    centerPoint.z = 0;
    gameStoreObject.transform.position = centerPoint;
    // The coin packs screen is switched on one second later; the assignment below runs before
    // that, so ShowCoinsPacksScreen finds the object.
    Invoke("ShowCoinsPacksScreen", 1.0f);
    gameStoreScreenObject = gameStoreObject;
  }

  void ShowCoinsPacksScreen() {
    if (gameStoreScreenObject != null) {
      gameStoreScreenObject.GetComponent<GameStoreScreen>().CoinsPacksScreenEnabled = true;
    }
  }

  void SetObjectVisibility(GameObject go, bool visible) {
    // Calls SetActive only when the hierarchy state differs from the requested one.
    if (go.activeInHierarchy != visible) {
      go.SetActive(visible);
    }
  }

  void HidePurchaseButton() {
    SetObjectVisibility(buttonPurchase.gameObject, false);
  }

  void HideSkipButton() {
    SetObjectVisibility(buttonSkip.gameObject, false);
  }

  // Use this for initialization
  void Start () {
    Description = "Fique sem bater por 5 minutos.";
  }
	
  // Update is called once per frame
  void Update () {
    if (NotificationsManager.IsShown) {
      // While a notification is shown, both buttons are blocked every frame; otherwise both are
      // unblocked, except on a completed row, whose buttons stay blocked.
      BlockInput();
    }
    else if (_state != MissionState.Completed) {
      UnblockInput();
    }
  }

  /// <summary>
  /// MissionScreenManager.ShowScreen calls this for each row. An unfinished mission always returns
  /// to Default, which drops a PriceShown row back to the skip button.
  /// </summary>
  public void UpdateDescription() {
    var runnerMission = MissionManager.Instance.runnerMissions[missionNumber];
    Description = runnerMission.GetDescriptionText();
    if (runnerMission.IsFinished) {
      State = MissionState.Completed;
    }
    else {
      State = MissionState.Default;
    }
  }

  /// <summary>
  /// UpdateDescription already fits when the text changes; this call fits again even when the text
  /// is unchanged.
  /// </summary>
  public void FitToWidth() {
    UpdateDescription();
    _textSize.FitToWidth(maxWidth);
  }
}
