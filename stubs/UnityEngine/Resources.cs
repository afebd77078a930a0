// Stand-in for the Unity engine's Resources: TextAssets from Resources/**.xml|.txt, prefabs from
// Resources/**.prefab (XML, one GameObject element per object), blank placeholders for art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string[] files = Index.TryGetValue(path.ToLowerInvariant(), out string[] found) ? found : new string[0];
            string prefab = files.FirstOrDefault(f => f.EndsWith(".prefab"));
            if ((type == null || type == typeof(GameObject) || type == typeof(Object)) && prefab != null) return Cached(prefab, () => PrefabFile.Read(prefab));
            string text = files.FirstOrDefault(f => f.EndsWith(".xml") || f.EndsWith(".txt"));
            if ((type == null || type == typeof(TextAsset)) && text != null) return Cached(text, () => ReadText(text));
            // When no file matches, Unity returns null for any type. This stub, given no type,
            // treats a path outside Prefabs/ as a texture, and for a texture, sprite, font or
            // material type it returns a new blank object named after the path's last part instead
            // of null.
            if (type == null) type = path.StartsWith("Prefabs/", StringComparison.OrdinalIgnoreCase) ? null : typeof(Texture2D);
            return type != null && IsArt(type) ? Placeholder(type, Path.GetFileName(path)) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string folder = path.ToLowerInvariant().TrimEnd('/') + "/";
            return Index.Keys.Where(k => k.StartsWith(folder)).OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => Load(k, type == typeof(Object) ? null : type)).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }

        // Unity's resource paths ignore case: every file under Resources/ by its lower-case path without extension.
        static Dictionary<string, string[]> index;
        static Dictionary<string, string[]> Index
        {
            get
            {
                if (index == null)
                    index = (Directory.Exists(Root) ? Directory.GetFiles(Root, "*", SearchOption.AllDirectories) : new string[0])
                        .GroupBy(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/').ToLowerInvariant())
                        .ToDictionary(g => g.Key, g => g.ToArray());
                return index;
            }
        }

        static Object Cached(string file, Func<Object> read)
        {
            if (!loaded.TryGetValue(file, out Object o) || o == null) loaded[file] = o = read();
            return o;
        }
        static TextAsset ReadText(string file) { return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) }; }
        internal static bool IsArt(Type t) { return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(Font) || t == typeof(Material); }
        /// <summary>
        /// Art has no content here: the object is created empty with its default values, such as a
        /// 1024 x 128 texture, where Unity would load the asset's pixels, glyphs or shader.
        /// </summary>
        internal static Object Placeholder(Type t, string name)
        {
            var o = (Object)Activator.CreateInstance(t);
            o.name = name;
            return o;
        }
    }

    /// <summary>Reads a prefab file: one GameObject element per object, other elements are components.</summary>
    internal static class PrefabFile
    {
        internal static GameObject Read(string file)
        {
            XElement root = XDocument.Load(file).Root;
            var pending = new List<(Component c, XElement e)>();
            GameObject go = Build(root, null, pending);
            foreach (var (c, e) in pending)
                foreach (XAttribute a in e.Attributes()) Set(c, a.Name.LocalName, a.Value, go);
            return go;
        }

        static GameObject Build(XElement e, Transform parent, List<(Component, XElement)> pending)
        {
            var go = new GameObject((string)e.Attribute("name") ?? "GameObject", true);
            if (parent != null) go.transform.SetParent(parent, false);
            go.tag = (string)e.Attribute("tag") ?? "Untagged";
            if (e.Attribute("layer") != null) go.layer = LayerMask.NameToLayer((string)e.Attribute("layer"));
            if ((string)e.Attribute("active") == "false") go.SetActive(false);
            if (e.Attribute("position") != null) go.transform.localPosition = (Vector3)Parse(typeof(Vector3), (string)e.Attribute("position"), null);
            if (e.Attribute("localScale") != null) go.transform.localScale = (Vector3)Parse(typeof(Vector3), (string)e.Attribute("localScale"), null);
            foreach (XElement child in e.Elements())
            {
                if (child.Name.LocalName == "GameObject") Build(child, go.transform, pending);
                else pending.Add((go.AddComponent(TypeFinder.Find(child.Name.LocalName)), child));
            }
            return go;
        }

        static void Set(Component c, string member, string value, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Parse(f.FieldType, value, root)); return; }
                PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Parse(p.PropertyType, value, root)); return; }
            }
            throw new ArgumentException(c.GetType().Name + " has no member " + member);
        }

        internal static object Parse(Type type, string value, GameObject root)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
            {
                float[] n = value.Split(',').Select(s => float.Parse(s, inv)).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
                return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            }
            if (type.IsPrimitive) return Convert.ChangeType(value, type, inv);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object[] items = Resources.IsArt(element) && int.TryParse(value, out int count)
                    ? Enumerable.Range(0, count).Select(i => Resources.Placeholder(element, element.Name + i)).ToArray<object>()
                    : value.Split(';').Where(s => s.Length > 0).Select(s => Parse(element, s, root)).ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (Resources.IsArt(type)) return Resources.Placeholder(type, value);
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                GameObject target;
                if (value.StartsWith("res:")) target = Resources.Load<GameObject>(value.Substring(4));
                else if (value == "" || value == ".") target = root;
                else target = root.transform.Find(value)?.gameObject;
                if (target == null) throw new ArgumentException("No object at " + value);
                return type == typeof(GameObject) ? (object)target : target.GetComponent(type);
            }
            throw new ArgumentException("Cannot read a " + type.Name + " from a prefab file");
        }
    }
}
