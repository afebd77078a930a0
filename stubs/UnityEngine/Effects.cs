// Stand-in for the Unity engine's effects: nothing is drawn; the state set is kept to be read back.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float emissionRate { get; set; } = 10f;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }
}
