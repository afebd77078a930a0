using UnityEngine;

/// <summary>
/// Awards score and resets the countdown once, when the player comes within half a unit
/// horizontally. The state resets each time the object is taken from the pool.
/// </summary>
public class CheckpointController : MonoBehaviour
{
    public float  timeBonus                         ;
	
    private bool  _triggered                        ;
    private GameObject _player                      ;
    private GameObject _indicator                   ;

    /// <summary>
    /// Load reference to the Player Controller
    /// </summary>
    private void Awake ()
	{
		_player    = GameManager.Instance.GetPlayer();
		_triggered = false;
		
		//load camera indicator.
        GameObject indicatorPrefab = Resources.Load("Prefabs/GUI/HUD/CheckpointIndicator") as GameObject;
        _indicator = SelveFenUtils.InstantiatePrefab(indicatorPrefab, Vector3.zero, null); 
	}
    
    /// <summary>
    /// check if player is passing by.
    /// </summary>
    private void Update ()
    {
        if (!_triggered && _player != null)
        {
			if(Mathf.Abs(_player.transform.position.x - transform.position.x) <= 0.5f)
			{
				_triggered = true;
                if (!GameManager.Instance.isOnTutorial)
                {
                    EventTracker.Instance.SetEvent("RideThroughCheckpoint", 1);

                    // Score scales with the time left. For example, 4 s left with a multiplier of
                    // 1.5 gives floor(4*50*1.5) = 300.
                    int maneuverScore = Mathf.FloorToInt(GameManager.Instance.RemainingTime * 50 * MissionManager.Instance.GetReducedLevelMultiplier());
                    // The text shows what was paid: twice as much while the 2x score is in use.
                    int score = ScoreManager.Instance.totalScore;
                    ScoreManager.Instance.totalScore += maneuverScore;
                    maneuverScore = ScoreManager.Instance.totalScore - score;

                    ManeuverTextController.CreateManeuverText("Checkpoint", maneuverScore).FinishManeuver(3);
                }

				// The timer is reset in the tutorial too; only scoring and tracking are skipped
				// there.
				GameManager.Instance.RemainingTime = timeBonus;

				//Play Commentator feedback
				MasterAudio.FireCustomEvent("OnCommentatorIncentive");
				
				//Play checkpoint SFX
				MasterAudio.FireCustomEvent("OnCheckpoint");
				
				//Notify children checkpoints
				BroadcastMessage("OnCheckpointTriggered");
			}
        }
    }
	
	private void OnPoolObject()
	{
		// The checkpoint is marked triggered while pooled so Update awards nothing.
		_triggered = true;
		_indicator.SendMessage("UnregisterTargetTransform", transform);
	}
	
	private void OnUnpoolObject()
	{
		_triggered = false;
		// This hands the shared HUD indicator this checkpoint as its target.
		_indicator.SendMessage("SetTargetTransform", transform);
	}
}
