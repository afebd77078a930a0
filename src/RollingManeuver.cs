/*
 * Scores spins: a roll begun during a double jump, paid by the horizontal distance covered. The
 * maneuver starts when the player is rolling and double jumping, and records its start x. It
 * cancels on tumbling and finishes once the roll has ended and the player can jump again. Points
 * are ceil(PointsPerSecondOnDoubleJump × distance) plus a tier bonus, scaled by the reduced level
 * multiplier. The tier thresholds are Good, Great, Awesome and Legendary distances. Subclasses
 * reuse this calculation with different factors, thresholds and start rules.
 */
using UnityEngine;
using System;
using iBoxDB.LocalServer;

public class RollingManeuver : ScoringManeuver
{
    /// <summary>
    /// Start x of the current spin; the distance is always measured from here to the current x.
    /// </summary>
    public float _maneuverStartPosX = 0.0f;

    /// <summary>
    /// Multiplied by horizontal distance covered, not by time.
    /// </summary>
    public float PointsPerSecondOnDoubleJump = 1.5f;
    public float BaseDoubleJumpTouchdownBonus = 5.0f;
    /// <summary>
    /// Spins shorter than this score nothing; those between this and GoodDistance get only the
    /// distance points.
    /// </summary>
    protected float MinDistance = 2.5f;
    protected float GoodDistance = 9.0f;
    protected float GreatDistance = 18.0f;
    protected float AwesomeDistance = 32.0f;
    protected float LegendaryDistance = 50.0f;
    public String trickLevelDescription = string.Empty;

    public RollingManeuver() : base()
	{
	}

    public override void SetupManeuver()
    {
        // Set before base setup; subclasses that set their own priority do so after calling this
        // method.
        maneuverPriority = 1;
        base.SetupManeuver();
        ManeuverName = "Spinning";
        maneuverDescription = ManeuverName;
    }

    protected override bool IdentifyManeuverStart()
	{
		return _playerController.isRolling && _playerController.isDoubleJumping;
	}

    protected override bool IdentifyManeuverCancel()
    {
        return this._playerController.isTumbling;
    }

	protected override bool IdentifyManeuverFinish()
	{
		// _isStarted is always true when Update calls this, so the check adds nothing within the
		// normal loop.
		return !_playerController.isRolling && _playerController.canJump && _isStarted;
	}

	protected override void OnManeuverStart()
	{
		base.OnManeuverStart();
        this._maneuverStartPosX = _playerController.gameObject.transform.position.x;
	}

	protected override void OnManeuverCancel()
	{
		base.OnManeuverCancel();
		
		this._maneuverStartPosX = 0;
	}

    public override void OnScorePoints( int points )
	{
        base.OnScorePoints(points);

        // Publishes the awarded points under PointsInASpin for event-based consumers.
        EventTracker.Instance.SetEvent(Constants.Events.PointsInASpin, points);
    }



    protected override int CalculatePoints(bool playAudio = true)
    {
        float spinningDistance = _playerController.gameObject.transform.position.x - this._maneuverStartPosX;
        float points = 0;
        maneuverDescription = ManeuverName;

        // For example, 20 units give ceil(1.5 × 20) = 30 base points.
        points += Mathf.Ceil(PointsPerSecondOnDoubleJump * spinningDistance);

        trickLevelDescription = string.Empty;
        // Tiers are checked from highest to lowest, so only one bonus applies. For example, 20
        // units fall in Great and add 5 × 2 = 10, giving 40.
        if (spinningDistance >= LegendaryDistance)
        {
            trickLevelDescription = "Legendary ";
            points += BaseDoubleJumpTouchdownBonus * 4.0f;
            // Per-frame previews pass false, so the commentator events and touchdown counters fire
            // only on the real finish.
            if (playAudio)
            {
                MasterAudio.FireCustomEvent("OnCommentatorLegendaryTrick");
                ScoreManager.Instance.totalLegendaryTouchdowns++;
            }
        }
        else if (spinningDistance >= AwesomeDistance)
        {
            trickLevelDescription = "Awesome ";
            points += BaseDoubleJumpTouchdownBonus * 3.0f;
            if (playAudio)
            {
                MasterAudio.FireCustomEvent("OnCommentatorAwesomeTrick");
                ScoreManager.Instance.totalAwesomeTouchdowns++;
            }
        }
        else if (spinningDistance >= GreatDistance)
        {
            trickLevelDescription = "Great ";
            points += BaseDoubleJumpTouchdownBonus * 2.0f;
            if (playAudio)
            {
                MasterAudio.FireCustomEvent("OnCommentatorGreatTrick");
                ScoreManager.Instance.totalGreatTouchdowns++;
            }
        }
        else if (spinningDistance >= GoodDistance)
        {
            trickLevelDescription = "Good ";
            points += BaseDoubleJumpTouchdownBonus;
            if (playAudio)
            {
                MasterAudio.FireCustomEvent("OnCommentatorGoodTrick");
                ScoreManager.Instance.totalGoodTouchdowns++;
            }
        }
        else if (spinningDistance < MinDistance)
        {
            points = 0;
        }
        maneuverDescription = ManeuverName;
        // For example, 40 × 1.2 = 48 points; the result is rounded up, so fractions always favour
        // the player.
        points = points * MissionManager.Instance.GetReducedLevelMultiplier();
        return Mathf.CeilToInt(points);
    }
}
