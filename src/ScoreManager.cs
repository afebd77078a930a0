/*
 * Keeps the run's score, coins, distance and touchdown totals, and turns score and coin gains into
 * mission events. The setters work out the change against the stored value and buffer it in
 * eventsToBeSynced; starting one second after Start, SyncEvents sends the buffer to EventTracker
 * every half second and empties it. ReceiveEvent toggles the power-up flags that decide which
 * extra events a gain raises, and resets the no-stumble coin streak. Start needs the object tagged
 * Player_Controller that Awake looks up.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour, IEventObserver {
	
	private static ScoreManager _instance = null;
	public static ScoreManager Instance {
		get {
			if(_instance == null) {
				var go = new GameObject();
				go.AddComponent<ScoreManager>();
				go.name = "ScoreManager";
			}
			
			return _instance;
		}
	}
	/// <summary>
	/// Unity runs this constructor inside AddComponent, so the getter finds _instance set right
	/// after adding the component.
	/// </summary>
	private ScoreManager() { _instance = this; }
	
	public int totalDistanceTravelled { get; set; }
	private int _totalCoinsCollected;
	public int totalCoinsCollected {
		get {
			return _totalCoinsCollected;
		}
		set {
			// Negative when the total goes down.
			int diffCoins = value - _totalCoinsCollected;

			// During the tutorial no events are raised. TutorialManager zeroes the totals before
			// clearing isOnTutorial, so that reset raises nothing.
			if (!GameManager.Instance.isOnTutorial)
			{
				this.AddEvent("CoinsCollected", diffCoins);

				if(_doubleCoinActive)
				{
					this.AddEvent("CoinsCollectedWhileDoubleCoinsIsActive", diffCoins);
				}
				
				if(_magnetCoinActive)
				{
					this.AddEvent("CoinsCollectedWhileMagnetIsActive", diffCoins);
				}
				
				// A running streak, sent as SingleEvent so its buffered value is replaced rather
				// than summed.
				totalCoinsWithoutStumbling += diffCoins;
				this.AddEvent("CoinsCollectedWithoutStumbling", totalCoinsWithoutStumbling, MissionType.SingleEvent);
			}
			
			_totalCoinsCollected = value;
		}
	}

	private bool _doubleCoinActive = false;
	
	private int _totalScore;
	public int totalScore {
		get {
			return _totalScore;
		}
		set {
			// Every gain is paid twice while the 2x score consumable is in use.
			if (value > _totalScore && CollectiblesManager.Instance.IsUsing2xScore)
			{
				// Doubles the gain: going from 100 to 150 stores 200.
				value += value - _totalScore;
			}
			if (!GameManager.Instance.isOnTutorial)
			{
				int diffScore = value - _totalScore;
				// Only gains raise events; a decrease lowers the total silently.
				if(diffScore > 0)
				{
					this.AddEvent("PointsScored", diffScore);

					if(_timeFreezeActive)
					{
						this.AddEvent("PointsScoredWhileTimeFreezeIsActive", diffScore);
					}
				}

			}
			_totalScore = value;
			
			// Clamped so the total never goes below zero.
			if(_totalScore<0)
			{
				_totalScore = 0;
			}
		}
	}
	
	public int totalBonusScore { get; set; }
	public int totalBadTouchdowns { get; set; }
	public int totalGoodTouchdowns { get; set; }
	public int totalGreatTouchdowns { get; set; }
	public int totalAwesomeTouchdowns { get; set; }
	public int totalLegendaryTouchdowns { get; set; }
	
	private float _playerPositionReference;
	private Transform _playerTransform;
	private Dictionary<string, int> eventsToBeSynced = new Dictionary<string, int>();

	void Awake()
	{
		GameObject player = GameObject.FindGameObjectWithTag(Tags.Player_Controller);
		if(player)
		{
			_playerTransform = player.transform;	
		}
	}
	                         
	void Start () {
		// Distance is measured from the player's x position at Start.
		_playerPositionReference = _playerTransform.position.x;
		EventTracker.Instance.AddObserver(this);
		InvokeRepeating("SyncEvents",1.0f, 0.5f);
	}
	
	void FixedUpdate() {		
		if (LevelEditorGlobals.IsInEditMode) {
			return;
		}
		
		// Only progress past the start counts, floored: from 3.2 to 15.9 gives 12.
		if (_playerTransform.position.x > _playerPositionReference) {
			totalDistanceTravelled = Mathf.FloorToInt(_playerTransform.position.x - _playerPositionReference);
		}
	}
	
	private int totalCoinsWithoutStumbling = 0;
	private bool _magnetCoinActive = false;
	private bool _timeFreezeActive = false;

	public void ReceiveEvent(string eventName, float eventValue) {
		if(eventName == "DoubleCoinActive") {
			_doubleCoinActive = true;
		}
		else if(eventName == "DoubleCoinDeactivated") {
			_doubleCoinActive = false;
		}
		else if(eventName == Constants.Events.StumblingMovement) {
			totalCoinsWithoutStumbling = 0;
			// Sent straight to the tracker, bypassing the half-second buffer.
			EventTracker.Instance.SetEvent("CoinsCollectedWithoutStumbling",totalCoinsWithoutStumbling);
		}
		else if(eventName == "MagnetActive") {
			_magnetCoinActive = true;
		}
		else if(eventName == Constants.Events.MagnetDeactivated) {
			_magnetCoinActive = false;
		}
		else if(eventName == Constants.Events.TimeFreezeActive){
			_timeFreezeActive = true;
	}
		else if(eventName == Constants.Events.TimeFreezeDeactivated){
			_timeFreezeActive = false;
		}
	}


	private void AddEvent(string eventName, int eventValue, MissionType missionType = MissionType.Cumulative)
	{
		// Cumulative values add to what is pending, so gains of 5 and 3 between syncs send 8.
		// SingleEvent overwrites the pending value.
		if(missionType != MissionType.SingleEvent)
		{
			int pendingValue;
			if(eventsToBeSynced.TryGetValue(eventName, out pendingValue))
			{
				eventsToBeSynced[eventName] = pendingValue + eventValue;
			}
			else
			{
				eventsToBeSynced[eventName] = eventValue;
			}
		}
		else
		{
			eventsToBeSynced[eventName] = eventValue;
		}

	}

	public void SyncEvents()
	{
		// Loops over a copy and clears the original first, so values added while sending go into
		// the next sync instead of the dictionary being enumerated.
		Dictionary<string, int> tmpEventsToBeSynced = new Dictionary<string, int>(eventsToBeSynced);
		eventsToBeSynced.Clear();
		foreach( string eventName in tmpEventsToBeSynced.Keys)
		{
			EventTracker.Instance.SetEvent(eventName, tmpEventsToBeSynced[eventName]);
		}
	}
}
