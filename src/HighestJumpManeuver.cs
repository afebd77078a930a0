/*
 * Awards a flat bonus for rolling while the player's local height is at or above highestY. Cancel
 * and finish come from RollingManeuver. The payout is floor(reduced level multiplier ×
 * PointsByJump), so a multiplier of 1.5 gives 75.
 */
using UnityEngine;

public class HighestJumpManeuver : RollingManeuver
{
    public float highestY = 2.8f;
    public float PointsByJump = 50.0f;


    public HighestJumpManeuver()
    {
    }

    public override void SetupManeuver()
    {
        base.SetupManeuver();
        ManeuverName = "Highest Jump";
        maneuverDescription = ManeuverName;
    }

    protected override bool IdentifyManeuverStart()
    {
        // Local position, so the height is measured relative to the player's parent transform.
        return this._playerController.isRolling &&
            this._playerController.gameObject.transform.localPosition.y >= highestY;
    }

    protected override int CalculatePoints(bool playAudio = true)
    {
        return Mathf.FloorToInt(MissionManager.Instance.GetReducedLevelMultiplier() * PointsByJump);
    }

}
