/*
 * Vector3 helpers: viewport-to-world through the GUI-tagged camera, looked up on every call, and a
 * copy with z replaced.
 */
using UnityEngine;

public static class VectorUtilsExtensions  
{
    public static Vector3 FromViewportToWorld(this Vector3 v)
    {
        return GameObject.FindGameObjectWithTag(Tags.GUICamera).GetComponent<Camera>().ViewportToWorldPoint (v);
    }

    public static Vector3 SetZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }
}
