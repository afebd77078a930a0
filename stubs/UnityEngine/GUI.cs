// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIUtility, Matrix4x4):
// nothing is drawn; what a frame's OnGUI draws is recorded (GUI.Drawn) so the start can show it, and a
// button clicked by the start (GUI.Click) answers true once in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Nothing is drawn, so the GUI matrix is only a value the game stores and restores.</summary>
    public struct Matrix4x4 { }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public static GUIStyle none { get { return new GUIStyle(); } }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUIUtility
    {
        /// <summary>Nothing is drawn, so there is nothing to turn.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }

    public static class GUI
    {
        static List<(string kind, string text, Rect rect)> drawn = new List<(string, string, Rect)>();
        static readonly HashSet<string> clicks = new HashSet<string>();
        static readonly Stack<(Rect view, Vector2 shift)> scrolls = new Stack<(Rect, Vector2)>();

        /// <summary>Stand-in only: what the last frame's OnGUI drew, in screen pixels from the top left.</summary>
        public static IReadOnlyList<(string kind, string text, Rect rect)> Drawn { get { return drawn; } }
        /// <summary>Stand-in only: the next frame's button with this text returns true once.</summary>
        public static void Click(string text) { clicks.Add(text); }

        public static Matrix4x4 matrix { get; set; }

        internal static void Begin() { drawn = new List<(string, string, Rect)>(); scrolls.Clear(); GUILayout.Reset(); }
        internal static void EndFrame() { clicks.Clear(); }

        /// <summary>Records a drawn thing, moved by the scroll views it is in and left out where they clip it.</summary>
        internal static void Record(string kind, string text, Rect rect)
        {
            foreach (var (view, shift) in scrolls)
            {
                rect = new Rect(rect.x + shift.x, rect.y + shift.y, rect.width, rect.height);
                if (rect.xMax < view.xMin || rect.xMin > view.xMax || rect.yMax < view.yMin || rect.yMin > view.yMax) return;
            }
            drawn.Add((kind, text, rect));
        }
        internal static bool Clicked(string text) { return clicks.Remove(text); }

        public static void Label(Rect position, string text, GUIStyle style) { Record("label", text, position); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { Record("texture", image == null ? "" : image.name, position); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DrawTexture(position, image, scaleMode, alphaBlend); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            Rect view = position;
            foreach (var (_, shift) in scrolls) view = new Rect(view.x + shift.x, view.y + shift.y, view.width, view.height);
            scrolls.Push((view, new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y)));
            return scrollPosition;
        }
        public static void EndScrollView(bool handleScrollWheel) { scrolls.Pop(); }
    }

    /// <summary>Lays things out one after another, down a column or along a row, at rough text sizes.</summary>
    public static class GUILayout
    {
        class Group { public Vector2 start, cursor; public bool row; public float across; }
        static readonly Stack<Group> groups = new Stack<Group>();
        const float Gap = 4f, LineHeight = 22f, CharWidth = 9f;

        static Rect Next(float width, float height)
        {
            if (groups.Count == 0) groups.Push(new Group());
            Group g = groups.Peek();
            var r = new Rect(g.cursor.x, g.cursor.y, width, height);
            if (g.row) { g.cursor.x += width + Gap; g.across = Mathf.Max(g.across, height); }
            else { g.cursor.y += height + Gap; g.across = Mathf.Max(g.across, width); }
            return r;
        }

        static void Begin(bool row)
        {
            Vector2 at = groups.Count == 0 ? Vector2.zero : groups.Peek().cursor;
            groups.Push(new Group { start = at, cursor = at, row = row });
        }
        static void End()
        {
            Group g = groups.Pop();
            if (g.row) Next(g.cursor.x - g.start.x, g.across); else Next(g.across, g.cursor.y - g.start.y);
        }

        public static void BeginArea(Rect screenRect) { var at = new Vector2(screenRect.x, screenRect.y); groups.Push(new Group { start = at, cursor = at }); }
        public static void EndArea() { groups.Pop(); }
        public static void BeginHorizontal(string style) { Begin(true); }
        public static void EndHorizontal() { End(); }
        public static void BeginVertical(string style) { Begin(false); }
        public static void EndVertical() { End(); }

        public static void Label(string text) { GUI.Record("label", text, Next(text.Length * CharWidth, LineHeight)); }
        public static bool Button(string text)
        {
            GUI.Record("button", text, Next(text.Length * CharWidth + 2 * Gap, LineHeight));
            return GUI.Clicked(text);
        }

        internal static void Reset() { groups.Clear(); }
    }
}
