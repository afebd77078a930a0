/*
 * Detects clean jumps over ramps from the downward raycast passed to HitPlayerDown. A ramp hit
 * starts tracking and remembers the ramp. While tracking, a hit point more than 0.8 units below
 * the player counts as a bad touch, and so does OnBadTouchdown. The first non-ramp hit or empty
 * ray finishes the jump. Unless it was spoiled, the finish activates JumpOverRamp and sets
 * JumpOverRamp and RampExit to 1. RampJumpManeuver polls the activated JumpOverRamp event.
 */
using UnityEngine;

public class JumpOverRampTracker : ObjectTracker
{
    private bool isOverRamp = false;
    private bool badTouchedOnRamp = false;
    private GameObject lastRamp;

    public JumpOverRampTracker(Transform player)
        : base(player)
    {
    }


    public override void HitPlayerDown(RaycastHit2D hit2D)
    {
        if (hit2D.collider == null)
        {
            FinishOverRamp();
            return;
        }
        // The same ramp cannot start twice in a row; while it is tracked, hitting it again goes on
        // tracking it.
        if (hit2D.collider.gameObject.CompareTag(Tags.Obstacle_Ramp)
            && (isOverRamp || hit2D.collider.gameObject != lastRamp))
        {
            StartOverRamp(hit2D);
        }
        else
        {
            FinishOverRamp();
        }
    }

    private void StartOverRamp(RaycastHit2D hit2D)
    {
        if (!isOverRamp)
        {
            Debug.Log("Start OverIsland: - ");
            isOverRamp = true;
            badTouchedOnRamp = false;
            lastRamp = hit2D.collider.gameObject;
        }
        else if ( player.position.y - hit2D.point.y > 0.8f)
        {
            badTouchedOnRamp = true;
        }

    }

    private void FinishOverRamp()
    {
        // Unlike the island tracker there is no distance check: the first frame off the ramp ends
        // the jump.
        if (isOverRamp)
        {
            if (!badTouchedOnRamp)
            {
                Debug.Log("JumpOverRamp!");
                EventTracker.Instance.ActivateEvent(Constants.Events.JumpOverRamp);
                EventTracker.Instance.SetEvent(Constants.Events.JumpOverRamp, 1);
                EventTracker.Instance.SetEvent(Constants.Events.RampExit, 1);
            }
            else
            {
                Debug.Log("Not JumpOverRamp!");
            }
            // lastRamp is kept after finishing, which is what lets HitPlayerDown refuse an
            // immediate restart on the same ramp.
            isOverRamp = false;
            badTouchedOnRamp = false;
        }
    }

    public override void OnBadTouchdown()
    {
        badTouchedOnRamp = true;
    }
}
