/*
 * Rewards a rolling maneuver that ends with a landing on a platform. Start and tumble-cancel come
 * from RollingManeuver. Cancel also fires when LandedOutsidePlatform is recent. Finish needs both
 * the rolling finish condition and a recent LandedOnPlatform event. Until then the maneuver keeps
 * running. The payout uses the full level multiplier rather than the reduced one.
 */
using UnityEngine;

public class LandingOnPlatformManeuver : RollingManeuver
{
    public bool landingOnPlatformAfterManeuver = false;
    public float PointsByJump = 60.0f;

    public bool goodMovementWithoutLanding = true;

    public LandingOnPlatformManeuver()
        : base()
    {
    }

    public override void SetupManeuver()
    {
        base.SetupManeuver();
        ManeuverName = "Landing on Platform";
        maneuverDescription = ManeuverName;
    }

    protected override bool IdentifyManeuverCancel()
    {
        // A landing outside a platform within the last 3 frames cancels the whole maneuver.
        return base.IdentifyManeuverCancel() ||
            EventTracker.Instance.IsEventActivated(Constants.Events.LandedOutsidePlatform, 3.0f);
    }

    protected override bool IdentifyManeuverFinish()
    {
        // Stored in a field so CalculatePoints, called right after a successful finish, sees the
        // same landing result.
        landingOnPlatformAfterManeuver = EventTracker.Instance.IsEventActivated(Constants.Events.LandedOnPlatform, 1.0f);
        return base.IdentifyManeuverFinish() && landingOnPlatformAfterManeuver;
    }

    protected override int CalculatePoints(bool playAudio = true)
    {
        if (!landingOnPlatformAfterManeuver)
        {
            return 0;
        }
        // For example, a level multiplier of 2 gives floor(2 × 60) = 120 points.
        return Mathf.FloorToInt(MissionManager.Instance.GetLevelMultiplier() * PointsByJump);
    }
}
