/*
 * Adds distance score every frame and counts a milestone each time the player passes the next
 * multiple of 100 in x. Distance scoring happens inside IdentifyManeuverStart, so it runs on every
 * frame that the maneuver is not started. The maneuver finishes on the frame right after it
 * starts. Finishing moves the milestone 100 further on, and cancelling never happens. No label is
 * shown.
 */
using UnityEngine;

public class ReachingMilestone : ScoringManeuver 
{
    private float lastXPos;
    private float nextMilestone = 100.0f;

    public ReachingMilestone() : base()
	{
	}

    public override void SetupManeuver()
    {
        base.SetupManeuver();
        lastXPos = _playerController.gameObject.transform.position.x;
        isShowingText = false;
    }

    protected override bool IdentifyManeuverStart()
	{
        // For example, at Level 2 the threshold is 0.5. A 0.7 move adds floor(2 × 0.7) = 1 point,
        // while a 0.4 move adds nothing and keeps accumulating, because lastXPos only advances
        // when points are added.
        float minimumForwardMotion = 1.0f / MissionManager.Instance.Level;
        if (_playerController.gameObject.transform.position.x - lastXPos > minimumForwardMotion)
        {
            int scorePoints = Mathf.FloorToInt(MissionManager.Instance.Level * (_playerController.gameObject.transform.position.x - lastXPos));
            lastXPos = _playerController.gameObject.transform.position.x;
            ScoreManager.Instance.totalScore += scorePoints;
        }
        // nextMilestone advances by 100 on each finish, so the maneuver counts once per milestone.
        _isStarted = (_playerController.gameObject.transform.position.x > nextMilestone);
		return _isStarted;
	}

    protected override bool IdentifyManeuverCancel()
    {
        return false;
    }

	protected override bool IdentifyManeuverFinish()
	{

		// Always true, so every milestone finishes, and is reported, one frame after it starts.
		return true;
	}

	protected override void OnManeuverCancel()
	{
		
	}

	protected override void OnManeuverFinish()
	{
		this._isStarted = false;
		nextMilestone += 100.0f;
	}
}
