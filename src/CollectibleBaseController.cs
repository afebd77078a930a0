/*
 * Collects by circle overlap. Each Update compares this object's circle (position plus center,
 * with radius) against every registered target's circle, and calls the overridable OnCollected for
 * each overlap. Once collected is set, further updates skip all checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectibleBaseController : MonoBehaviour
{
    public float radius;
    public Vector2 center;

    protected bool collected;

    protected List<CollectibleTargetController> targets = new List<CollectibleTargetController>();

    protected virtual void Update()
    {
        if ( collected || targets.Count == 0 )
            return;

        // collected is checked only before the loop, so if it turns true mid-loop the remaining
        // targets are still tested this frame.
        for( int i = 0; i < targets.Count; i++ )
        {
            Vector2 targetCenter         = targets[i].transform.position;
            Vector2 controllerCenter     = transform.position;

            // Squared values avoid a square root. For example, radii 0.3 and 0.5 sum to 0.8, so an
            // overlap needs a squared distance of at most 0.64. Converting to Vector2 drops z.
            float   distanceSquared      = ( targetCenter + targets[i].center - ( controllerCenter + center ) ).sqrMagnitude;
            float   radiusSum            = radius + targets[i].radius;
            float   radiusSumSquared     = radiusSum * radiusSum;
            
            if ( distanceSquared <= radiusSumSquared )
            {
                OnCollected( targets[i] );
            }
        }
    }

    protected virtual void OnCollected( CollectibleTargetController other )
    {
        collected = true;
    }
}
