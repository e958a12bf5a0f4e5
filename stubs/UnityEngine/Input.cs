// Stand-in for the Unity engine: time, input, screen, application, saved prefs, log, immediate GUI and waits.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public enum KeyCode { Space, Escape }

    public static class Time {
        public static float time;
    }

    // The host sets the keys held and the axes before each frame.
    public static class Input {
        public static HashSet<string> keys = new HashSet<string>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> before = new HashSet<string>();

        public static bool GetKey(string name) { return keys.Contains(name); }
        public static bool GetKeyDown(string name) { return keys.Contains(name) && !before.Contains(name); }
        public static bool GetKeyUp(string name) { return !keys.Contains(name) && before.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString().ToLower()); }
        public static bool GetKeyUp(KeyCode key) { return GetKeyUp(key.ToString().ToLower()); }

        public static float GetAxis(string name) {
            float value;
            axes.TryGetValue(name, out value);
            return value;
        }
    }

    public static class Screen {
        /// <summary>
        /// A fixed size here, unlike Unity, where these give the actual screen or window.
        /// </summary>
        public static int width = 1024, height = 768;
    }

    public static class Application {
        public static Dictionary<string, Action> levels = new Dictionary<string, Action>(); // build steps, registered by the host
        public static bool quit;
        internal static string level;

        public static void LoadLevel(string name) { level = name; }
        public static void Quit() { quit = true; }
    }

    // Kept in a small file in the current folder.
    public static class PlayerPrefs {
        private const string file = "PlayerPrefs.txt";
        private static Dictionary<string, int> prefs;

        private static Dictionary<string, int> Prefs {
            get {
                if(prefs == null) {
                    prefs = new Dictionary<string, int>();
                    if(File.Exists(file))
                        foreach(string line in File.ReadAllLines(file))
                            prefs[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
                }
                return prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        /// <summary>
        /// A key never set throws KeyNotFoundException here, unlike Unity, which returns 0.
        /// </summary>
        public static int GetInt(string key) { return Prefs[key]; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }

        public static void Save() {
            List<string> lines = new List<string>();
            foreach(KeyValuePair<string, int> pref in Prefs)
                lines.Add(pref.Key + "=" + pref.Value);
            File.WriteAllLines(file, lines);
        }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        internal static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    // What OnGUI drew in the last frame is kept as lines: a box its text, a button its label in brackets, a toggle its state and label.
    public static class GUI {
        public static List<string> lines = new List<string>();
        public static string click; // set by the host: this frame's first button or toggle whose label starts with it is clicked

        public static void Box(Rect position, string text) { lines.Add(text); }
        public static bool Button(Rect position, string text) { return Press("[" + text + "]", text); }

        internal static bool Press(string line, string label) {
            lines.Add(line);
            bool clicked = click != null && label.StartsWith(click);
            if(clicked)
                click = null;
            return clicked;
        }
    }

    public static class GUILayout {
        public static void Box(string text) { GUI.lines.Add(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press("[" + text + "]", text); }
        public static bool Toggle(bool value, string text) { return GUI.Press((value ? "[x] " : "[ ] ") + text, text) ? !value : value; }
        /// <summary>
        /// The height is ignored here; Unity's GUILayout lays out by it.
        /// </summary>
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public class GUILayoutOption { }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
