/*
 * Circle data, a radius and center offset, that CollectibleBaseController tests collectibles
 * against.
 */
using UnityEngine;

public class CollectibleTargetController : MonoBehaviour
{
    public float radius;
    public Vector2 center;

    [HideInInspector]
    public bool isEnabled;

    void Awake()
    {
        isEnabled = true;
    }
}
