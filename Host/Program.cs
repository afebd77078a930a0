using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: plays the part of Unity's player. Fills the scene table, loads "Splash", then reads one
/// command a line from standard input (see README.md).
/// </summary>
public static class Program
{
    static string shownLevel;

    public static void Main()
    {
        Scenes.Register();
        Device.Register();
        Application.LoadLevel("Splash");
        Frame();
        Console.Write(Show());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Command(line.Trim())) break;
        }
    }

    /// <summary>Runs one command; false when it is quit.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                int frames = Mathf.RoundToInt(Number(words[1]) / EngineLoop.FrameStep);
                for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
                break;
            case "tap": Pointer(words, true); Pointer(words, false); break;
            case "press": Pointer(words, true); break;
            case "release": Input.SetPointer(Input.mousePosition, false); Frame(); break;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Frame(); break;
            case "click": GUI.Click(rest); Frame(); break;
            case "show": Console.Write(Show()); break;
            case "quit": return false;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return true;
    }

    static void Pointer(string[] words, bool pressed)
    {
        Input.SetPointer(new Vector3(Number(words[1]) * Screen.width, Number(words[2]) * Screen.height, 0), pressed);
        Frame();
    }

    /// <summary>Runs a frame and tells when it loaded a scene.</summary>
    static void Frame()
    {
        EngineLoop.Step();
        if (Application.loadedLevelName != shownLevel)
        {
            shownLevel = Application.loadedLevelName;
            Console.WriteLine("scene " + shownLevel);
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>What is on screen, each with its viewport position so a tap can be aimed.</summary>
    public static string Show()
    {
        var text = new System.Text.StringBuilder();
        foreach (SpriteRenderer s in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && s.transform.parent == null && s.GetComponent<SpriteButton>() == null))
            Line(text, "sprite " + s.name, s.transform);
        foreach (SpriteButton b in UnityEngine.Object.FindObjectsOfType<SpriteButton>())
            Line(text, "button " + b.name + " (" + b.GetComponent<SpriteRenderer>().sprite?.name + ")", b.transform);
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.text.Trim().Length > 0))
            Line(text, "text \"" + t.text.Replace("\n", " ") + "\"", t.transform);
        foreach (var d in GUI.Drawn.Where(d => d.kind != "texture"))
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "gui {0} \"{1}\" at {2:0.00} {3:0.00}", d.kind, d.text,
                (d.rect.x + d.rect.width / 2) / Screen.width, 1 - (d.rect.y + d.rect.height / 2) / Screen.height));
        return text.ToString();
    }

    static void Line(System.Text.StringBuilder text, string what, Transform t)
    {
        // Hidden, or faded out through its material's colour (the home menu's logo).
        if (t.renderer != null && (!t.renderer.enabled || t.renderer.material.color.a == 0)) return;
        string at = Viewport(t);
        if (at != null) text.AppendLine(what + at);
    }

    /// <summary>The viewport position through the camera that draws the object's layer; null when off screen.</summary>
    static string Viewport(Transform t)
    {
        Camera cam = UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.enabled && (c.cullingMask & (1 << t.gameObject.layer)) != 0)
            .OrderByDescending(c => c.depth).FirstOrDefault() ?? Camera.main;
        if (cam == null) return "";
        Vector3 v = cam.WorldToViewportPoint(t.position);
        if (v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1) return null;
        return string.Format(CultureInfo.InvariantCulture, " at {0:0.00} {1:0.00}", v.x, v.y);
    }
}
