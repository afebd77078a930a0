// Stand-in for the Unity engine's Camera: orthographic maths from position, orthographicSize and Screen.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Converts viewport and screen points with orthographic maths only, using position,
    /// orthographicSize and the screen's aspect. Unity uses the camera's full projection and its
    /// rect, so perspective cameras and cameras with a custom rect give other points here.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get
            {
                return EngineLoop.AllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize, w = h * aspect;
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * w, p.y + (v.y - 0.5f) * 2f * h, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            float h = orthographicSize, w = h * aspect;
            Vector3 p = transform.position;
            return new Vector3((world.x - p.x) / (2f * w) + 0.5f, (world.y - p.y) / (2f * h) + 0.5f, world.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
    }
}
