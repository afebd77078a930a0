/*
 * A persistent overlay with its own orthographic camera on the Notifications layer. It shows
 * mission-success popups and modal message boxes. NotifyMissionSuccess queues a description,
 * Update turns one queued description into a popup per frame, and each popup slides in from above,
 * holds, slides out and is destroyed before the next queued one starts. A message box freezes
 * Time.timeScale, and boxes requested while one is open wait in _messageBoxQueue and open one
 * after another as each is clicked. The tweens use estimated time so they keep running while the
 * game is frozen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class NotificationsManager : MonoBehaviour {
	
	private static NotificationsManager _instance;
	
	private GameObject _popupPrefab;
	
	private static Camera _notificationsCamera;
	
	/// <summary>
	/// Popups created while an animation is running wait here until the current one is destroyed.
	/// </summary>
	private Queue<GameObject> _popupQueue;
	
	private GameObject _messageBox;
	
	private System.Action _okButtonClicked;
	
	private Queue<MessageBoxStruct> _messageBoxQueue;

	/// <summary>
	/// Static, so the flag and IsShownChanged belong to the class rather than to an object.
	/// </summary>
	private static bool isShown;
	
	public static event Action IsShownChanged;
	
	private FadeSprite fade;

	/// <summary>
	/// Filled by NotifyMissionSuccess and drained one entry per frame in Update.
	/// </summary>
	private Queue<string> _messageBoxStringQueue = new Queue<string>();

	public static NotificationsManager Instance {
		get {
			Instantiate();
			
			return _instance;
		}
	}
	
	public static void Instantiate() {
		// Unity's object test also treats a destroyed instance as missing, so a new object is
		// built.
		if(!_instance) {
			GameObject go = SelveFenUtils.NewGameObject("NotificationsManager", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
			
			go.layer = LayerMask.NameToLayer(Layers.Notifications);
			// Puts the camera 20 units in front of the z = 0 plane, where popups are placed.
			go.transform.position = Vector3.forward * -20;
			go.AddComponent<Camera>();
			go.AddComponent<GUILayerManager>();
			go.AddComponent<NotificationsManager>();
			_instance = go.GetComponent<NotificationsManager>();
		}
	}

	public static bool IsShown {
		get {
			return isShown;
		}
		private set {
			// IsShownChanged fires only when the value really changes.
			if(isShown != value) {
				isShown = value;
				if(IsShownChanged != null) {
					IsShownChanged();
				}
			}
		}
	}
	
	public static bool IsMissionShown {
		get {
			// Counts only popups still waiting; the one currently animating is no longer in the
			// queue.
			return Instance._popupQueue != null && Instance._popupQueue.Count > 0;
		}
	}
	
	private LTDescr _currentAnimation;
	
	private GUILayerManager _guiLayerManager;
	
	void Awake() {
		DontDestroyOnLoad(this);
		_instance = this;
		_notificationsCamera = GetComponent<Camera>();
		_notificationsCamera.orthographic = true;
		_notificationsCamera.orthographicSize = 2f;
		// Depth 1 renders after cameras with lower depth, so notifications draw on top.
		_notificationsCamera.depth = 1;
		
		_popupPrefab = Resources.Load("Prefabs/GUI/MissionNotificationPopUp") as GameObject;
		_popupQueue = new Queue<GameObject>();
		
		// Null means no popup is animating; CreateMissionSuccessBox uses this to choose between
		// playing and queuing.
		_currentAnimation = null;
		_guiLayerManager = GetComponent<GUILayerManager>();
		_guiLayerManager.SetLayerMask(Layers.Notifications);
		_messageBoxQueue = new Queue<MessageBoxStruct>();
	}
	void Start()
	{
		// Clears nothing, so this camera draws over whatever the other cameras rendered.
		_notificationsCamera.clearFlags = CameraClearFlags.Nothing;
		_notificationsCamera.cullingMask = SelveFenUtils.LayerMaskFromLayerName(Layers.Notifications);

		GameObject fadePrefab = Resources.Load("Prefabs/GUI/Fade") as GameObject;
		// Centres the fade on the GUI camera's view and parents it here, so it lasts as long as
		// this object.
		GameObject fadeGO = SelveFenUtils.InstantiatePrefab(fadePrefab, GUICameraManager.GUICamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f)), this.transform);
		fadeGO.layer = this.gameObject.layer;
		fadeGO.renderer.sortingLayerName = Layers.Notifications;
		fade = fadeGO.GetComponent<FadeSprite>();
	}

	public void NotifyMissionSuccess(string missionDescription) {
		this._messageBoxStringQueue.Enqueue(missionDescription);
	}

	void CreateMissionSuccessBox(string missionDescription) {
		GameObject popUp = SelveFenUtils.InstantiatePrefab(_popupPrefab, Vector3.zero, null);

		// A viewport y of 1.5 is half a screen above the top edge, so the popup starts out of
		// view.
		Vector3 offPosition = _notificationsCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0));
		offPosition.z = 0;
		
		popUp.transform.position = offPosition;
		popUp.SendMessage("SetDescription", missionDescription);
		
		if(_currentAnimation != null) {
			_popupQueue.Enqueue(popUp);
		} else {
			PlayPopupAnimation(popUp);
		}
	}
	
	private void PlayPopupAnimation(GameObject popup) {
		float popupHeight = ((SpriteRenderer)popup.renderer).sprite.bounds.extents.y;
		float screenPadding = 10;
		float screenHeight = _notificationsCamera.ScreenToWorldPoint(Vector3.up * (_notificationsCamera.pixelHeight - screenPadding)).y;
		float onPositionY = screenHeight - popupHeight;
		
		Vector3 onPosition = popup.transform.position;
		onPosition.y = onPositionY;
		
		// Each stage passes the popup on to the next: slide in for 0.5 s, a 2 s scale tween, slide
		// out for 0.5 s, then destroy.
		_currentAnimation = LeanTween.move(popup, onPosition, 0.5f).setEase(LeanTweenType.easeOutQuart).setUseEstimatedTime(true).setOnComplete(OnShowAnimationFinished).setOnCompleteParam(popup);
		MasterAudio.FireCustomEvent("OnShowNotificationPopUp");
	}
	
	private void OnShowAnimationFinished(object popupObject) {
		GameObject popup = popupObject as GameObject;
		// This 2 s tween is the pause between sliding in and sliding out.
		_currentAnimation = LeanTween.scale(popup, Vector3.one, 2f).setUseEstimatedTime(true).setOnComplete(HackDelayAnimationFinished).setOnCompleteParam(popup);
	}
	
	private void HackDelayAnimationFinished(object popupObject) {
		GameObject popup = popupObject as GameObject;
		
		Vector3 offPosition = _notificationsCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 0));
		offPosition.z = 0;
		
		_currentAnimation = LeanTween.move(popup, offPosition, 0.5f).setEase(LeanTweenType.easeInQuart).setUseEstimatedTime(true).setOnComplete(OnCurrentAnimationFinished).setOnCompleteParam(popup);
	}
	
	private void OnCurrentAnimationFinished(object popupObject) {
		Destroy(popupObject as GameObject);
		// Cleared before taking the next popup; a popup created later plays at once.
		_currentAnimation = null;
		if(_popupQueue.Count > 0)
		{
			PlayPopupAnimation(_popupQueue.Dequeue());
		}
	}
	


	public void MessageBox(string message, System.Action okButtonClicked = null) {
		// Opens the box immediately when none is shown; otherwise its message and callback wait
		// their turn.
		if(!IsShown) {
			CreateMessageBox(message, okButtonClicked);
		} else {
			_messageBoxQueue.Enqueue(new MessageBoxStruct() { callback = okButtonClicked, message = message });
		}
	}
	
	private void CreateMessageBox(string message, System.Action callback) {
		IsShown = true;
		
		// The pool lookup can return null when no pool for this prefab exists yet.
		_messageBox = GameElementsPoolManager.Instance.GetObjectOfPrefabType("MessageBox", transform, Vector3.zero);
		// The pool manager belongs to the scene, so each level load takes the pool with it.
		if(_messageBox == null) {
			GameElementsPoolManager.Instance.CreatePool("Prefabs/GUI/MessageBox", 3);
			_messageBox = GameElementsPoolManager.Instance.GetObjectOfPrefabType("MessageBox", transform, Vector3.zero);
		}
		// Centre of this notifications camera's view.
		_messageBox.transform.position = this.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.5f));
		_messageBox.transform.parent = this.transform;
		_messageBox.layer = LayerMask.NameToLayer(Layers.Notifications);
		_messageBox.transform.localScale = Vector3.one;
		
		TextMesh label = _messageBox.GetComponentInChildren<TextMesh>();
		label.text = message;
		TextSize size = new TextSize(label);
		
		// The view is 4 units tall (orthographicSize 2), and the label is fitted to 2 world units
		// wide.
		size.FitToWidth(2f);
		
		// The click is queued with InputManager rather than handled inside the button callback.
		_messageBox.GetComponentInChildren<RoundTweenButton>().onClickedHandler = delegate() {
			InputManager.Instance.AddInputAction(() => {
				// Reads the _messageBox field when the action runs, so it acts on whichever box is
				// current at that time.
				onClicked(_messageBox);
			});
		};
		
		_okButtonClicked = callback;

		FadeIn();
		
		// Freezes the game; onClicked restores it when the last box closes.
		Time.timeScale = 0;
		        		
		MasterAudio.FireCustomEvent("OnShowNotificationPopUp");
	}
	
	private void onClicked(GameObject messageBox) {
		// With nothing queued the box closes; otherwise it is swapped for the next queued box.
		if(_messageBoxQueue.Count == 0) {
			Debug.LogWarning("onClicked - close");
			// Cleared before the callback runs, so a callback that calls MessageBox opens its box
			// directly.
			IsShown = false;
			LeanTween.scale(messageBox, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutCubic).setUseEstimatedTime(true).setOnComplete(() => {
				GameElementsPoolManager.Instance.PoolObject(messageBox, true);
				// Game over and pause keep the game frozen after the box closes, as does a box the
				// callback opened.
				if (!IsShown && GameManager.Instance.GameState != GameState.GameOver && GameManager.Instance.GameState != GameState.Pause) {
					Time.timeScale = 1f;
				}				
				if (!IsShown) {
					FadeOut();
				}
			});
			
			// Runs at once, before the scale-out finishes. If the callback opens a box, IsShown is
			// true again when the tween completes, and time stays frozen and the fade stays in.
			if(_okButtonClicked != null) {
				_okButtonClicked();
			}
			
		} else {
			Debug.LogWarning("onClicked - Get next");

			// Dequeued before the callback runs, so a box the callback requests lines up behind
			// the remaining ones.
			MessageBoxStruct mbs = _messageBoxQueue.Dequeue();
			if(_okButtonClicked != null) {
				_okButtonClicked();
			}
			LeanTween.scale(messageBox, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutCubic).setUseEstimatedTime(true).setOnComplete(delegate() {
				GameElementsPoolManager.Instance.PoolObject(messageBox, true);
				// The next box opens only after the old one is pooled; IsShown stays true, so no
				// fade-out happens in between.
				CreateMessageBox(mbs.message, mbs.callback);
			});
		}
	}

	public void Update()
	{
		// Unity's null test is true once the box object is destroyed; with nothing queued, the
		// shown flag is reset.
		if(_messageBox == null && _messageBoxQueue.Count == 0)
		{
			IsShown = false;
		}
		if(this._messageBoxStringQueue.Count > 0)
		{
			// At most one popup is created per frame.
			this.CreateMissionSuccessBox(this._messageBoxStringQueue.Dequeue());
		}
	}
	
	public void FadeIn()
	{
		// fade is assigned in Start, so FadeIn and FadeOut need Start to have run.
		this.fade.FadeIn();
	}

	public void FadeOut()
	{
		this.fade.FadeOut();
	}


}
