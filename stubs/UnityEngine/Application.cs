// Stand-in for the Unity engine's Application, Debug, PlayerPrefs and Screen.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player }

    public static class Application
    {
        static string dataPath;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// This stub always reports LinuxPlayer, while Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>Set by the start and the tests; defaults to GAME_DATA_PATH, else a save/ folder beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "save");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only; this setter also makes PlayerPrefs reread
            // its file from the new folder.
            set { dataPath = value; PlayerPrefs.Reload(); }
        }
        public static void LoadLevel(string name) { EngineLoop.LoadLevel(name); }
        /// <summary>Set by Quit; the start ends when it sees it.</summary>
        public static bool quitRequested { get; internal set; }
        /// <summary>
        /// Unity closes the player here, but this stub only logs and sets quitRequested.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        /// <summary>
        /// No file is written here, unlike Unity, which saves a screenshot image.
        /// </summary>
        public static void CaptureScreenshot(string file) { Debug.Log("CaptureScreenshot " + file); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
        public static void DrawLine(Vector3 from, Vector3 to, Color color) { }
    }

    /// <summary>Kept in memory and saved as JSON in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
                return values;
            }
        }
        internal static void Reload() { values = null; }
        /// <summary>
        /// Each change is written to disk at once, where Unity writes on Save or on quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && !(v is string) ? Convert.ToSingle(v) : defaultValue; }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }
}
