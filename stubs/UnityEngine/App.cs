// Stand-in for the engine's (UnityEngine) application services: Application, Debug, Random, PlayerPrefs, Resources, Screen, Input, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
namespace UnityEngine
{
    /// <summary>
    /// Application services are backed by the local process: settings go to a text file under
    /// persistentDataPath, text resources are read from a Resources folder beside the binary, and
    /// keys are fed in through PressKey, while platform, screen and quality values are fixed.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
        Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed false here, while Unity reports whether the build is unaltered.
        /// </summary>
        public static bool genuine => false;
        public static bool genuineCheckAvailable => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("STANDIN_DATA");
                // With STANDIN_DATA unset or empty, a .standin-data folder in the user profile is
                // used, and the folder is created on every read.
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".standin-data");
                Directory.CreateDirectory(d);
                return d;
            }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.Name == "") return SystemLanguage.English;
                var n = c.TwoLetterISOLanguageName == "zh" ? (c.Name.Contains("Hant") || c.Name.EndsWith("TW") ? "ChineseTraditional" : "ChineseSimplified") : c.Parent.EnglishName.Split(' ')[0];
                if (c.Parent.Name == "") n = c.EnglishName.Split(' ')[0];
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// No level is loaded, unlike Unity; the operation only turns done during the next
        /// Engine.Step.
        /// </summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.later.Add(() => op.done = true);
            return op;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        public float progress => done ? 1 : 0;
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static void Log(object m) => Console.WriteLine(m ?? "Null");
        public static void LogWarning(object m) => Console.WriteLine("Warning: " + (m ?? "Null"));
        public static void LogError(object m) => Console.WriteLine("Error: " + (m ?? "Null"));
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Random
    {
        static System.Random r = Environment.GetEnvironmentVariable("STANDIN_SEED") is string s && int.TryParse(s, out int n) ? new System.Random(n) : new System.Random();
        public static int Range(int min, int max) => max <= min ? min : r.Next(min, max);
        public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
        public static float value => (float)r.NextDouble();
    }

    /// <summary>
    /// Each Set and DeleteKey rewrites the whole file at once, one tab-separated line per key
    /// holding a type letter, the escaped key and the escaped value, unlike Unity, which writes to
    /// disk on Save or at quit.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> d;
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, object> D
        {
            get
            {
                if (d != null) return d;
                d = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file))
                    {
                        var p = line.Split('\t');
                        if (p.Length < 3) continue;
                        var k = Un(p[1]); var v = Un(p[2]);
                        d[k] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return d;
            }
        }
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Un(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else b.Append(s[i]);
            return b.ToString();
        }
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) => D.TryGetValue(key, out var v) && v is string s ? s : def;
        public static int GetInt(string key, int def) => D.TryGetValue(key, out var v) && v is int i ? i : def;
        public static float GetFloat(string key, float def) => D.TryGetValue(key, out var v) && v is float f ? f : def;
        public static void SetString(string key, string value) { D[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { D[key] = value; Save(); }
        public static void SetFloat(string key, float value) { D[key] = value; Save(); }
        public static void DeleteKey(string key) { D.Remove(key); Save(); }
        public static void Save()
        {
            if (d == null) return;
            File.WriteAllLines(file, d.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Esc(kv.Key) + "\t" +
                Esc(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
    }

    public class TextAsset : Object
    {
        byte[] data;
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public string text => WWW.Text(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> reg = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Only files in a Resources folder beside the binary are found, matched by name without
        /// extension and ignoring case; each comes back as a cached TextAsset, whereas Unity loads
        /// assets of any type.
        /// </summary>
        public static Object Load(string path)
        {
            if (reg.TryGetValue(path, out var o)) return o;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var f = Directory.GetFiles(dir).OrderBy(x => x).FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase));
            if (f == null) return null;
            return reg[path] = new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f));
        }
        public static Object Load(string path, Type type) { var o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// A fixed list at 60 Hz, not the display's real modes.
        /// </summary>
        public static Resolution[] resolutions => new[] { (800, 600), (1024, 768), (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }
            .Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int rate) => SetResolution(w, h, full);
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int l) => level = Mathf.Clamp(l, 0, names.Length - 1);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, JoystickButton0 = 330, JoystickButton1
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        /// <summary>
        /// Not part of Unity: a key pressed here reads as down for exactly the next frame, because
        /// Step calls NextFrame at its start.
        /// </summary>
        public static void PressKey(KeyCode k) => next.Add(k);
        internal static void NextFrame() { down.Clear(); down.UnionWith(next); next.Clear(); }
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static Vector3 acceleration => Vector3.zero;
        public static Vector3 mousePosition { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
        public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
