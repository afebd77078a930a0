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
    public static void Main()
    {
        Scenes.Register();
        Application.LoadLevel("Splash");
        EngineLoop.Step();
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
            case "wait": EngineLoop.Run(Number(words[1])); break;
            case "show": Console.Write(Show()); break;
            case "quit": return false;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return true;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>What is on screen, each with its viewport position so a tap can be aimed.</summary>
    public static string Show()
    {
        var text = new System.Text.StringBuilder();
        text.AppendLine("scene " + Application.loadedLevelName);
        Camera cam = Camera.main;
        foreach (SpriteRenderer s in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && s.transform.parent == null))
            text.AppendLine("sprite " + s.name + " " + Viewport(cam, s.transform.position));
        return text.ToString();
    }

    static string Viewport(Camera cam, Vector3 world)
    {
        if (cam == null) return "";
        Vector3 v = cam.WorldToViewportPoint(world);
        return string.Format(CultureInfo.InvariantCulture, "at {0:0.00} {1:0.00}", v.x, v.y);
    }
}
