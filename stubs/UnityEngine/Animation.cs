// Stand-in for the Unity engine's Animator: no clips play; parameters are kept to be read back, and a
// trigger takes the animator to the state of that name ("Base.<trigger>") from the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int nameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> triggers = new Dictionary<string, int>();
        string state = "";

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { Settle(); return triggers.ContainsKey(name) || (bools.TryGetValue(name, out bool b) && b); }
        public void SetTrigger(string name) { triggers[name] = Time.frameCount; }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Settle(); return new AnimatorStateInfo { nameHash = StringToHash(state) }; }

        /// <summary>Turned off, it goes back to its default state and drops its pending triggers.</summary>
        void OnDisable() { state = ""; triggers.Clear(); }

        /// <summary>Triggers set in an earlier frame are used up: the latest one names the state.</summary>
        void Settle()
        {
            int latest = -1;
            foreach (var t in new List<KeyValuePair<string, int>>(triggers))
            {
                if (t.Value >= Time.frameCount) continue;
                if (t.Value >= latest) { latest = t.Value; state = "Base." + t.Key; }
                triggers.Remove(t.Key);
            }
        }

        /// <summary>A stable hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }
    }
}
