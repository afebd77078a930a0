/*
 * Stacking bonus tied to the JumpThroughRingSpeed event, with a base of 3 instead of 2.
 */
using UnityEngine;

public class SpeedRingManeuver : EventManeuver
{
    public SpeedRingManeuver()
	{
	}

    public override void SetupManeuver()
    {
        base.SetupManeuver(Constants.Events.JumpThroughRingSpeed);
        ManeuverName = "Speed Ring Bonus";
        maneuverDescription = ManeuverName;
        // Set after base setup, which has already copied 2 into the running multiplier;
        // OnManeuverStart copies the base again, so each run starts at 3.
        PointsMultiplierByEvent = 3;
    }
}
