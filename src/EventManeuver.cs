/*
 * Scores a bonus that stacks for as long as a named event keeps firing. SetupManeuver(string)
 * binds the event key and resets the multiplier. The maneuver starts when EventTracker reports the
 * event and cancels when the player tumbles. While it runs, each finish check that sees the event
 * again raises the multiplier by one. It ends after a hard time cap, or after a shorter one once
 * no maneuver texts remain on screen. The points awarded are simply the current multiplier.
 */
using UnityEngine;

public class EventManeuver : ScoringManeuver
{
    /// <summary>
    /// Seconds after the start after which the maneuver may finish, but only once
    /// ManeuverTextStackController holds no texts.
    /// </summary>
    protected float MaxTime = 3.0f;
    /// <summary>
    /// Hard cap in seconds: past this the maneuver finishes even while texts are still shown.
    /// </summary>
    protected float MaxManeuverTime = 10f;
    /// <summary>
    /// Starting score, copied into currentPointsMultipler on setup and on every start.
    /// </summary>
    protected int PointsMultiplierByEvent = 2;

    protected int currentPointsMultipler = 0;
    protected float maneuverStartTime;

    protected string _eventName = string.Empty;

    public EventManeuver()
    {
    }

    public virtual void SetupManeuver(string eventName)
    {
        base.SetupManeuver();
        _eventName = eventName;
        currentPointsMultipler = PointsMultiplierByEvent;
    }

    protected override bool IdentifyManeuverStart()
    {
        return EventTracker.Instance.IsEventActivated(_eventName, 1);
    }

    protected override bool IdentifyManeuverCancel()
    {
        return _playerController.isTumbling;
    }

    protected override bool IdentifyManeuverFinish()
    {
        bool maxTimePassed = (Time.time - maneuverStartTime) > MaxTime;
        bool maxManeuvertTimePassed = (Time.time - maneuverStartTime) > MaxManeuverTime;
        bool pendingManeuvers = ManeuverTextStackController.GetNumberOfManeuvers() > 0;

        // Each repeat of the event bumps the score. For example, a start at 2 followed by two more
        // ramp jumps gives 4 points at finish.
        if (EventTracker.Instance.IsEventActivated(_eventName, 0))
        {
            OnNewEvent();
        }
        // For example, at 4 s with texts still fading the maneuver keeps running, while at 11 s it
        // finishes regardless.
        return maxManeuvertTimePassed || (maxTimePassed && !(pendingManeuvers));
    }

    protected override void OnManeuverStart()
    {
        maneuverStartTime = Time.time;
        currentPointsMultipler = PointsMultiplierByEvent;
        base.OnManeuverStart();
    }

    protected override void OnManeuverCancel()
    {
        base.OnManeuverCancel();
        currentPointsMultipler = 0;
    }

    protected override void OnManeuverFinish()
    {
        base.OnManeuverFinish();
        currentPointsMultipler = 0;
    }

    private void OnNewEvent()
    {
        currentPointsMultipler++;
    }

    protected override int CalculatePoints(bool playAudio = true)
    {
        // The multiplier is returned as is, with no level scaling, so the payout equals the number
        // of stacked events plus the base.
        return currentPointsMultipler;
    }
}
