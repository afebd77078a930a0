/*
 * A spin that pays a flat bonus only if a JumpOverIsland event was seen while it lasted. Start,
 * cancel and finish follow RollingManeuver. The island flag is cleared on start and latched during
 * finish checks. Points are floor(Level × 10) when the flag is set and 0 otherwise.
 */
using UnityEngine;

public class SpinningOverIslandManeuver : RollingManeuver
{
    public bool jumpOverIsland = false;
    public float PointsByJump = 10.0f;

    public SpinningOverIslandManeuver()
        : base()
    {
    }

    public override void SetupManeuver()
    {
        base.SetupManeuver();
        ManeuverName = "Spinning Over Island";
        maneuverDescription = ManeuverName;
    }

    protected override void OnManeuverStart()
    {
        base.OnManeuverStart();
        jumpOverIsland = false;
    }

    protected override bool IdentifyManeuverFinish()
    {
        // Once seen, the flag is kept for the rest of the spin, even after the event is no longer
        // recent.
        if (!jumpOverIsland)
        {
            jumpOverIsland = EventTracker.Instance.IsEventActivated(Constants.Events.JumpOverIsland, 1.0f);
        }
        return base.IdentifyManeuverFinish();
    }

    protected override int CalculatePoints(bool playAudio = true)
    {
        if (jumpOverIsland)
        {
            // For example, Level 3 gives floor(3 × 10) = 30, independent of spin distance.
            return Mathf.FloorToInt(MissionManager.Instance.Level * PointsByJump);
        }
        return 0;
    }
}
