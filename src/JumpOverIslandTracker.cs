/*
 * Detects clean jumps over islands from the downward raycast that the player feeds into
 * HitPlayerDown. A hit on an island tag starts tracking and remembers that island. Any other hit
 * or no hit tries to finish. Finishing waits until the player is more than 2 units past the
 * island's x, or until the island object is gone. If nothing marked the jump as touched, it raises
 * JumpOverSandBanks for islands whose name contains "Short" and JumpOverIsland otherwise.
 * Collisions with the island or a bad touchdown mark the jump as touched; that withholds the event
 * but the tracking state still resets.
 */
using UnityEngine;
using System;

public class JumpOverIslandTracker : ObjectTracker
{
    private bool isJumpOverIsland = false;
    private bool touchedIsland = false;
    private GameObject lastIsland = null;

    public JumpOverIslandTracker(Transform player)
        : base(player)
    {
    }

    public override void HitPlayerDown(RaycastHit2D hit2D)
    {
        if (hit2D.collider == null)
        {
            FinishJumpOverIsland();
        }
        else if (hit2D.collider.gameObject.CompareTag(Tags.Obstacle_Island))
        {
            StartJumpOverIsland(hit2D);
        }
        else
        {
            FinishJumpOverIsland();
        }
    }

    private void StartJumpOverIsland(RaycastHit2D hit2D)
    {
        // Further island hits while a jump is tracked keep the first island, so a second island
        // under the player is not tracked separately.
        if (!isJumpOverIsland)
        {
            isJumpOverIsland = true;
            touchedIsland = false;
            lastIsland = hit2D.collider.gameObject;
        }
    }

    private void FinishJumpOverIsland()
    {
        if (isJumpOverIsland)
        {
            // For example, with the island at x = 10 and the player at 11.5, nothing resets and
            // tracking continues until the player passes x = 12.
            if (lastIsland == null
                ||  (player.position.x - lastIsland.transform.position.x) > 2)
            {
                if (!touchedIsland)
                {
                    if (lastIsland != null && lastIsland.name.Contains("Short"))
                    {
                        EventTracker.Instance.SetEvent(Constants.Events.JumpOverSandBanks, 1);
                    }
                    else
                    {
                        EventTracker.Instance.SetEvent(Constants.Events.JumpOverIsland, 1);
                        // Only the full-island case is also activated, which is what
                        // SpinningOverIslandManeuver polls; sand banks are only set.
                        EventTracker.Instance.ActivateEvent(Constants.Events.JumpOverIsland);
                    }
                }
                lastIsland = null;
                isJumpOverIsland = false;
                touchedIsland = false;
            }
        }
    }

    public override void OnPlayerCollidedWithIsland()
    {
        touchedIsland = true;
    }
    public override void OnBadTouchdown()
    {
        touchedIsland = true;
    }
}
