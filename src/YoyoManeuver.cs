/*
 * Scores an underwater spin only after a dip, surface, dip sequence within one roll. It starts
 * like UnderWaterSpinningManeuver and overrides its factors and priority. OnManeuverUpdate moves a
 * 0–3 step counter forward as the water state changes. CalculatePoints pays the rolling formula
 * only once the counter reaches 3.
 */
using UnityEngine;

public class YoyoManeuver : UnderWaterSpinningManeuver
{
    /// <summary>
    /// 0 = fresh, 1 = under water, 2 = surfaced, 3 = under water again; it never moves backward
    /// during a run.
    /// </summary>
    private int underWaterCount;

    public YoyoManeuver()
    {
    }

    public override void SetupManeuver()
    {
        base.SetupManeuver();
        maneuverPriority = 4;
        PointsPerSecondOnDoubleJump = 0.1f;
        BaseDoubleJumpTouchdownBonus = 2f;
        ManeuverName = "Yoyo Maneuver";
        isShowingText = false;
    }

    protected override void OnManeuverStart()
    {
        base.OnManeuverStart();
        underWaterCount = 0;
    }

    protected override void OnManeuverUpdate()
    {
        base.OnManeuverUpdate();
        // The start already requires being under water, so the first update normally moves the
        // counter to 1.
        if (this._playerController.isUnderWater  && underWaterCount == 0)
        {
            underWaterCount = 1;
        }
        else if (!_playerController.isUnderWater  && underWaterCount == 1)
        {
            underWaterCount = 2;
        }
        else if (_playerController.isUnderWater && underWaterCount == 2)
        {
            underWaterCount = 3;
        }
    }

    protected override void OnManeuverCancel()
    {
        base.OnManeuverCancel();
        underWaterCount = 0;
    }

    protected override int CalculatePoints(bool playAudio = true)
    {
        if (underWaterCount < 3)
        {
            return 0;
        }
        else
        {
            // Audio is forced off, so a yoyo finish never fires commentator events or touchdown
            // counters, even on the real finish.
            return base.CalculatePoints(false);
        }
    }
}
