/*
 * Holds the player's mission level, saved in PlayerPrefs, and the missions running for that level.
 * Awake reads the level and fills runnerMissions from a fixed catalog filtered by level. Start
 * subscribes to EventTracker and checks once a second whether every running mission is finished;
 * if so, the level goes up and the missions are rebuilt. Incoming events go to unfinished missions
 * except during the tutorial. Awake has to run before any event or check, because runnerMissions
 * is created there.
 */
using UnityEngine;

public class MissionManager : MonoBehaviour, IEventObserver {

	public RunnerMission[] runnerMissions;
	public bool debugMode = false;
	public int Level = 1;
	/// <summary>
	/// The catalog covers levels 1 to 10. Reaching 11 means all of them are done, and
	/// InitializeMissions then reuses the level 10 missions.
	/// </summary>
	private int maxLevel = 11;
	private int loadedMissionLevel = 1;
	private string PlayerMissionLevelKey = "PlayerMissionLevelKey";

	static MissionManager _instance = null;
	public static MissionManager Instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		_instance = this;

		// Sized to the running-mission count; InitializeMissions fills the entries.
		runnerMissions = new RunnerMission[Constants.MaxNumberRunningMissions];
		MissionEvent.Setup();

		// On first launch no key exists, so play starts at level 1.
		Level = PlayerPrefs.GetInt(PlayerMissionLevelKey, 1);
		loadedMissionLevel = Level;
		InitializeMissions();
	}

	public float GetLevelMultiplier(){
		return Level;
	}
	/// <summary>
	/// Adds 0.8 per level above 1: level 1 gives 1, level 5 gives 4.2, level 11 gives 9.
	/// </summary>
	public float GetReducedLevelMultiplier(){
		return 1f + 0.8f * (Instance.Level - 1);
	}

	void InitializeMissions() {

		MissionDescription[] missions = null;
		// The catalog has no level 11 entries, so level 10 missions are loaded instead.
		if(Level  == maxLevel){
			missions = LoadMissionsFrom ( maxLevel - 1 );
		}else{
			missions = LoadMissionsFrom ( Level );
		}

		// Each slot gets a new RunnerMission, so changing level discards progress on the previous
		// missions.
		for(int i = 0; i < Constants.MaxNumberRunningMissions && i < missions.Length; i++)
		{
			runnerMissions[i] = new RunnerMission(missions[i]);
		}
	}

	void Start() {
		EventTracker.Instance.AddObserver(this);
		// First check after one second, then every second.
		InvokeRepeating("VerifyCompletedMissions", 1.0f, 1.0f);
	}

	
	void Update () {
		// Debug keys work only with debugMode on. M resets progress, N skips a level, and S and C
		// add score or coins through the setters, so those gains also count toward missions.
		if(!debugMode) return;
		if(Input.GetKeyDown(KeyCode.M))
		{
			// DeleteAll clears every PlayerPrefs key, not only the mission level.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt(PlayerMissionLevelKey, 1);
			Level = 1;
			InitializeMissions();
		}
		else if(Input.GetKeyDown(KeyCode.N)){
			CompleteMissionsToNextLevel ();
		}
		else if(Input.GetKeyDown(KeyCode.S))
		{
			ScoreManager.Instance.totalScore += 10000;
		}
		else if(Input.GetKeyDown (KeyCode.C))
		{
			ScoreManager.Instance.totalCoinsCollected += 1000;
		}

	}
	public void VerifyCompletedMissions(){
		// Stays true only if every running mission is finished; a single unfinished one blocks the
		// level-up.
		bool check = true;
		for(int i=0;i<Constants.MaxNumberRunningMissions;i++){
			check = check && runnerMissions[i].IsFinished;
		}
		if (check) {
			CompleteMissionsToNextLevel ();
		}
	}
	void CompleteMissionsToNextLevel(){
		if (Level >= maxLevel) {//if all of the ones up there are completed, repeats the last one
			return;
		}
		Level++;
		// Saved at once, so the new level survives a restart.
		PlayerPrefs.SetInt(PlayerMissionLevelKey, Level);
		InitializeMissions();
	}

	MissionDescription[] LoadMissionsFrom(int level)
	{
		// Fixed catalog of three missions for each of levels 1 to 10, at indices 0 to 29. The
		// array must hold at least 30 entries.
		MissionDescription[] missions = new MissionDescription[Constants.TotalNumberMissions];
		missions[0] = MissionFactory.Level(1).Tracking("OpenGameStore").CreateMission();
		missions[1] = MissionFactory.Level(1).Tracking("PointsInASpin").Target(100).CreateMission();
		missions[2] = MissionFactory.Level(1).Tracking("PointsScored").Target(1350).CreateMission();
		
		missions[3] = MissionFactory.Level(2).Tracking("CoinsCollected").Target(200).CreateMission();
		missions[4] = MissionFactory.Level(2).Tracking("HeadStartUsed").CreateMission();
		missions[5] = MissionFactory.Level(2).Tracking("BoxCrashed").Target(100).InMultipleRuns().CreateMission();
		
		missions[6] = MissionFactory.Level(3).Tracking("RideThroughCheckpoint").Target(10).CreateMission();
		missions[7] = MissionFactory.Level(3).Tracking("PointsInASpin").Target(500).CreateMission();
		missions[8] = MissionFactory.Level(3).Tracking("CoinsCollectedWhileMagnetIsActive").Target(75).CreateMission();
		
		missions[9] = MissionFactory.Level(4).Tracking("JumpThroughRingSpeed").Target(5).CreateMission();
		missions[10] = MissionFactory.Level(4).Tracking("GreatUnderwaterYoyoSpinning").CreateMission();
		missions[11] = MissionFactory.Level(4).Tracking("PointsScored").Target(7000).CreateMission();
		
		missions[12] = MissionFactory.Level(5).Tracking("LegendarySpinTrick").CreateMission();
		missions[13] = MissionFactory.Level(5).Tracking("CoinsCollectedWhileDoubleCoinsIsActive").Target(75).CreateMission();
		missions[14] = MissionFactory.Level(5).Tracking("JumpOverSandBanks").Target(125).InMultipleRuns().CreateMission();
		
		missions[15] = MissionFactory.Level(6).Tracking("PointsScoredWhileTimeFreezeIsActive").Target(350).CreateMission();
		missions[16] = MissionFactory.Level(6).Tracking("CoinsCollectedWithoutStumbling").Target(50).CreateMission();
		missions[17] = MissionFactory.Level(6).Tracking("CoinsCollected").Target(2000).InMultipleRuns().CreateMission();
		
		missions[18] = MissionFactory.Level(7).Tracking("LegendaryUnderwaterYoyoSpinning").CreateMission();
		missions[19] = MissionFactory.Level(7).Tracking("PointsScored").Target(10000).CreateMission();
		missions[20] = MissionFactory.Level(7).Tracking("PointsScored").Target(50000).InMultipleRuns().CreateMission();
		
		missions[21] = MissionFactory.Level(8).Tracking("CoinsCollected").Target(400).CreateMission();
		missions[22] = MissionFactory.Level(8).Tracking("PointsInASpin").Target(5000).CreateMission();
		missions[23] = MissionFactory.Level(8).Tracking("RideThroughCheckpoint").Target(20).CreateMission();
		
		missions[24] = MissionFactory.Level(9).Tracking("BoxCrashed").Target(20).CreateMission();
		missions[25] = MissionFactory.Level(9).Tracking("CoinsCollected").Target(700).CreateMission();
		missions[26] = MissionFactory.Level(9).Tracking("LegendaryUnderwaterYoyoSpinning").Target(3).CreateMission();
		
		missions[27] = MissionFactory.Level(10).Tracking("UseAContinue").CreateMission();
		missions[28] = MissionFactory.Level(10).Tracking("PointsScored").Target(100000).InMultipleRuns().CreateMission();
		missions[29] = MissionFactory.Level(10).Tracking("CoinsCollected").Target(10000).CreateMission();
		
		// The catalog has three entries per level, so count reaches at most three. Matches keep
		// their catalog order.
		MissionDescription[] result = new MissionDescription[Constants.MaxNumberRunningMissions];
		
		int count = 0;
		for (int i = 0; i < missions.Length; i++)
		{
			if(missions[i].difficultLevel == level)
			{
				result[count] = missions[i];
				count++;
			}
		}
		
		return result;
	}
	
	public void ReceiveEvent(string eventName, float eventValue) {
		// Events raised during the tutorial never count toward missions.
		if(GameManager.Instance.isOnTutorial)
		{
			return;
		}

		for(int i=0; i<Constants.MaxNumberRunningMissions; i++) {
			// Finished missions receive no further events.
			if(!runnerMissions[i].IsFinished) {
				runnerMissions[i].ReceiveEvent(eventName, eventValue);
			}
		}
	}
}
