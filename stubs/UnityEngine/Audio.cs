// Stand-in for the Unity engine's AudioListener: no sound here; the volume set is kept.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
