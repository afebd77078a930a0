/*
 * Stacking bonus tied to the JumpOverRamp event, with EventManeuver's default base of 2. When it
 * scores, it records the points under PointsInASpinAfterRampJump instead of calling the base hook.
 */
using UnityEngine;

public class RampJumpManeuver : EventManeuver
{
    public RampJumpManeuver()
    {
    }

    public override void SetupManeuver()
    {
        // Binds the event key and resets the multiplier before the name is set, so the label text
        // uses the name below.
        base.SetupManeuver(Constants.Events.JumpOverRamp);
        ManeuverName = "Ramp Jump Bonus";
        maneuverDescription = ManeuverName;
    }

    public override void OnScorePoints(int points)
    {
        Debug.LogWarning("RampJumpManeuver: OnScorePoints: " + points);
        EventTracker.Instance.SetEvent(Constants.Events.PointsInASpinAfterRampJump, points);
    }
}
