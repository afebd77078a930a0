// Stand-in for the Unity engine's GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps components in a list with the Transform first. Each non-asset object registers with
    /// EngineLoop, which also receives activation changes and added components. Unlike Unity,
    /// RequireComponent is not acted on when a component is added. Find matches the whole name only
    /// and takes no path. The tag searches return nothing for an undefined tag, where Unity throws.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad, isAsset;
        bool _activeSelf = true;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform();
            transform.go = this;
            components.Add(transform);
            if (!asset) EngineLoop.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy) EngineLoop.ActiveChanged(this, activeInHierarchy);
        }
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (!isAsset) EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(t.IsInstanceOfType); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy && !g.isAsset) return;
            list.AddRange(g.components.OfType<T>());
            foreach (Transform child in g.transform.children.ToList()) Collect(child.gameObject, includeInactive, list);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public void SendMessage(string m) { Send(m, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string m, object v) { Send(m, v, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string m, SendMessageOptions o) { Send(m, null, false, o); }
        public void SendMessage(string m, object v, SendMessageOptions o) { Send(m, v, true, o); }
        public void BroadcastMessage(string m) { Broadcast(m, null, false, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string m, object v) { Broadcast(m, v, true, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string m, SendMessageOptions o) { Broadcast(m, null, false, o); }
        public void BroadcastMessage(string m, object v, SendMessageOptions o) { Broadcast(m, v, true, o); }
        public void SendMessageUpwards(string m, object v, SendMessageOptions o) { Upwards(m, v, true, o); }

        bool Deliver(string m, object v, bool withArg)
        {
            bool any = false;
            if (!activeInHierarchy) return false;
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) any |= Messages.Call(c, m, v, withArg);
            return any;
        }
        void Send(string m, object v, bool withArg, SendMessageOptions o)
        {
            if (!Deliver(m, v, withArg) && o == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + m + " has no receiver!");
        }
        void Broadcast(string m, object v, bool withArg, SendMessageOptions o)
        {
            bool any = false;
            foreach (GameObject g in GetComponentsInChildren<Transform>().Select(t => t.gameObject)) any |= g.Deliver(m, v, withArg);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + m + " has no receiver!");
        }
        void Upwards(string m, object v, bool withArg, SendMessageOptions o)
        {
            bool any = false;
            for (Transform t = transform; t != null; t = t.parent) any |= t.gameObject.Deliver(m, v, withArg);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + m + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    /// <summary>Finds a type by its name in the loaded game and stand-in assemblies.</summary>
    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();
        internal static Type Find(string name)
        {
            if (cache.TryGetValue(name, out Type t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            if (t == null) throw new ArgumentException("No type named " + name);
            return cache[name] = t;
        }
    }
}
