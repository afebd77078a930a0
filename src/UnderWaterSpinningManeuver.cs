using UnityEngine;

/// <summary>
/// Starts on any roll under water, without needing a double jump. The lower MinDistance means nearly
/// any distance scores.
/// </summary>
public class UnderWaterSpinningManeuver : RollingManeuver
{
    public UnderWaterSpinningManeuver() : base()
	{
	}

    public override void SetupManeuver()
    {
        base.SetupManeuver();
        maneuverPriority = 2;
        PointsPerSecondOnDoubleJump = 1f;
        BaseDoubleJumpTouchdownBonus = 1.5f;
        ManeuverName = "Underwater Spinning";
        MinDistance = 0.1f;
        isShowingText = false;
    }
    protected override bool IdentifyManeuverStart()
	{
		return this._playerController.isUnderWater && this._playerController.isRolling;
	}

}
