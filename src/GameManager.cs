using UnityEngine;

public class GameManager : MonoBehaviour {

	private GameObject _player;
	private SpriteRenderer _playerRenderer;
	private Collider2D _playerDefaultCollider;

	private float _remainingTime;

	public bool isOnTutorial = false;

	private GameState _preAdState;
	private int intCount;

	public bool usedContinue;
   
	private static GameManager _instance = null;
	public static GameManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject();
				go.AddComponent<GameManager>();
				go.AddComponent<MissionManager>();
				
				go.name = "GameManager";
				go.tag = Tags.GameManager;
				
				_instance = go.GetComponent<GameManager>();
			}
			return _instance;
		}
	}

	public GameObject GetPlayer()
	{
		return this._player;
	}

	public SpriteRenderer GetPlayerRenderer()
	{
		return this._playerRenderer;
	}

	public Collider2D GetPlayerDefaultCollider()
	{
		return this._playerDefaultCollider;
	}

	public float RemainingTime
	{
		get
		{
			return this._remainingTime;
		}
		set
		{
			this._remainingTime = value;
			if(this._remainingTime < 0)
			{
				this._remainingTime = 0;
			}
		}
	}

	public bool RunClock { get; set; }
	public bool InitialCountdown { get; set; }
	public float ClockPrecision { get; private set; }
	public float StartingTime { get; set; }
	public GameState GameState { get; set; }

	void Awake() {
		_instance = this;

		this._player = GameObject.FindGameObjectWithTag(Tags.Player_Controller);
		
		GameObject ps = GameObject.FindGameObjectWithTag(Tags.Player_Sprite);
		
		if(ps)
		{
			this._playerRenderer = ps.renderer as SpriteRenderer;
		}
		
		GameObject pdc = GameObject.FindGameObjectWithTag(Tags.Player_DefaultCollider);
		
		if(pdc)
		{
			this._playerDefaultCollider = pdc.collider2D;
		}
	
		PowerUpsManager.Instance.LoadData();

		GameState = GameState.MainMenu;

		isOnTutorial = !Assets.Storage.GameStorageManager.Instance.Settings.HasPlayedTutorial;

		if(LevelEditorGlobals.IsInEditor) {
			isOnTutorial = false;
		}
		else {
			LevelEditorGlobals.FreezeTime = false;
		}

		if(isOnTutorial)
		{
			gameObject.AddComponent<TutorialManager>();
		}
		
		EventTracker.Instance.ClearObservers();
	}

	
	// Use this for initialization
	void Start () {
		RunClock = false;
		ClockPrecision = 0.1f;
		StartingTime = 15f;
		usedContinue = false;

		LevelChunksManager.Instance.PreloadGameElements();
		if(isOnTutorial == true)
		{
			StartingTime = 15f;
			LevelChunksManager.Instance.StartGeneratingTutorial();
		}
		else {
			LevelChunksManager.Instance.StartGeneratingRandomly();
		}

		Time.timeScale = 1;

		RemainingTime = StartingTime;

		InvokeRepeating("CountDownTick", ClockPrecision, ClockPrecision);

		MuteOrUnmuteSound();
		SetNotificationsOnFirstTime();
		MuteGameAccordingToSystemMediaPlayer();
		Assets.PushNotification.AndroidPushNotification.GetMusicIsActive();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.P)) {
			NotificationsManager.Instance
				.MessageBox ("teste " + intCount, null);
			intCount++;
		}
	}

	public void PauseGame() {
		
		MasterAudio.FireCustomEvent("OnPauseGame");

		Time.timeScale = 0;

		if(this.GameState != GameState.FullScreenAd) {
			this.GameState = GameState.Pause;
			RunClock = false;
		}
	}
	
	public void ResumeGame() {
		MasterAudio.FireCustomEvent("OnResumeGame");

		Time.timeScale = 1;

		if(this.GameState != GameState.FullScreenAd) {
			this.GameState = GameState.Play;
	
			if(PowerUpsManager.Instance.GetCurrentActivePowerUpTag() != Tags.PowerUps_FrozenClock)
			{
				if(isOnTutorial == false || (isOnTutorial == true && TutorialManager.Instance.TutorialState >= TutorialStateEnum.Time))
				{	
					if(!InitialCountdown) {
						this.RunClock = true;
					}
				}
			}
		}
	}
	
	void CountDownTick() {
		if(RunClock == false || LevelEditorGlobals.FreezeTime){
			return;
		}

		if(RemainingTime <= 0)
		{
			GameOverWithTimesUp();
		}
		else
		{
			RemainingTime -= ClockPrecision;
		}
	}

	void GameOverWithTimesUp() {
		MasterAudio.FireCustomEvent("OnTimeUp");
		RemainingTime = 0;
		PauseGame();
		HUDManager.Instance.ShowWaitText(ShowGameOver);
	}

	void GameOverWithDeathByBomb() {
		PauseGame();
		HUDManager.Instance.ShowGameOverText(ShowGameOver);
	}

	void ShowGameOver()
	{
		ScoreManager.Instance.SyncEvents();

		if (this.usedContinue == true || 
			Assets.Storage.GameStorageManager.Instance.GetTotalItemCount(
				GameStore.GameStoreManager.StoreItemType.SecondChanceConsumable) <= 0) {
			GameOverManager.Instance.OnGameOver ();
			return;
		}
		GameOverManager.Instance.ShowContinueButton ();
		MasterAudio.FireCustomEvent("OnContinueShow");
	}

	public void RestartGameUsingContinue() {
		this.GameState = GameState.Play;

		RemainingTime = StartingTime;
		
		if(PowerUpsManager.Instance.GetCurrentActivePowerUpTag() != Tags.PowerUps_FrozenClock) {
			RunClock = true;
		}
		
		Time.timeScale = 1;

		HUDManager.Instance.DeleteContinueIfNeeded();

		MasterAudio.FireCustomEvent("OnResumeGame");
		MasterAudio.FireCustomEvent("OnContinueUse");
		
		GetPlayerRenderer().material.SetColor("_Color", Color.white);
		
		GetPlayer().BroadcastMessage("RestartGameUsingContinue");
	}

	// Checks the current status of audio and mutes or unmutes the sound
	public void MuteOrUnmuteSound()
	{
		Assets.Storage.Models.Settings settings = Assets.Storage.GameStorageManager.Instance.Settings;
		
		// First audio check, always set audio active
		if(!PlayerPrefs.HasKey("AudioInit")) {
			PlayerPrefs.SetInt("AudioInit", 1);

			settings.SoundEnabled = true;
			Assets.Storage.GameStorageManager.Instance.Settings = settings;
		}
		else {
			if(settings.SoundEnabled) {
				AudioListener.volume = 1;
				MasterAudio.StopBus("[VOICE OVER]");
			}
			else {
				AudioListener.volume = 0;
			}
		}
	}

	public void SetSound(bool soundOn) {
		Assets.Storage.Models.Settings settings = Assets.Storage.GameStorageManager.Instance.Settings;
		settings.SoundEnabled = soundOn;
		Assets.Storage.GameStorageManager.Instance.Settings = settings;

		if(soundOn) {
			AudioListener.volume = 1;
			MasterAudio.StopBus("[VOICE OVER]");
		}
		else {
			AudioListener.volume = 0;
		}
	}

	public void MuteGameAccordingToSystemMediaPlayer()
	{
#if UNITY_ANDROID
		Assets.PushNotification.AndroidPushNotification.MusicIsActiveReceived = delegate(bool isPlaying)
		{			
			Assets.PushNotification.AndroidPushNotification.MusicIsActiveReceived = null;

			if(isPlaying) {
				NotificationsManager.Instance
				.MessageBox("The system is already playing a music, your game will begin with no sound",
				            delegate() 
				            {
								SetSound(false);
							});
			}
		};
#endif
	}

	// Initialize notifications
	public void SetNotificationsOnFirstTime()
	{
		// First notification check, always set notifications active
		if(!PlayerPrefs.HasKey("NotificationsInit")) {
			PlayerPrefs.SetInt("NotificationsInit", 1);

			Assets.Storage.Models.Player player = Assets.Storage.GameStorageManager.Instance.Player;
			player.NotificationEnabled = true;
			Assets.Storage.GameStorageManager.Instance.Player = player;
		}
	}

	/*----------------------------------------------------*/
	// Game Flow Events

	public void OnShowFullScreenAd() {
		_preAdState = this.GameState;
		this.GameState = GameState.FullScreenAd;
		PauseGame();
	}

	public void OnFullScreenAdResult() {
		MasterAudio.FireCustomEvent("OnPauseGame");
		if(this._preAdState != GameState.Pause) {
			ResumeGame();
		}
		this.GameState = this._preAdState;
	}
}
