// Stand-in for the Unity engine (not Unity's code): Application, Screen, PlayerPrefs (kept in a file), Debug, Time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage { English, French, Japanese, Unknown }

    public static class Application
    {
        static string s_DataPath, s_PersistentDataPath;

        /// UNITY_DATA_PATH, else the first folder named data found walking up from the current folder (then from the program's folder).
        public static string dataPath
        {
            get
            {
                if (s_DataPath != null) return s_DataPath;
                string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return s_DataPath = Path.GetFullPath(env);
                return s_DataPath = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory)
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
            }
        }

        static string FindUp(string from)
        {
            for (var dir = new DirectoryInfo(from); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "data");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        /// UNITY_PERSISTENT_DATA_PATH, else .save beside the data folder; created if missing.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath != null) return s_PersistentDataPath;
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                string path = !string.IsNullOrEmpty(env) ? Path.GetFullPath(env)
                    : Path.Combine(Path.GetDirectoryName(dataPath.TrimEnd(Path.DirectorySeparatorChar)), ".save");
                Directory.CreateDirectory(path);
                return s_PersistentDataPath = path;
            }
        }

        /// <summary>
        /// Always English in this stub, whereas Unity reports the language the device is set to.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        internal static void Reset() { s_DataPath = s_PersistentDataPath = null; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width, height and dpi are fixed values in this stub, whereas Unity reports the actual
        /// screen or window the player runs on.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 480f; } }
    }

    public static class Time
    {
        internal static double s_Time;
        static float s_DeltaTime;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }

        internal static void Advance(float dt) { s_DeltaTime = dt; s_Time += dt; }
        internal static void Reset() { s_Time = 0; s_DeltaTime = 0f; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        internal static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    /// Preferences kept in PlayerPrefs.txt under persistentDataPath: read on first use, written on every change.
    /// One line a key: type letter (i, f, s), tab, key, tab, value; backslash escapes keep any character.
    public static class PlayerPrefs
    {
        static Dictionary<string, KeyValuePair<char, string>> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, KeyValuePair<char, string>>();
                string path = FilePath;
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1)
                            s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                    }
                return s_Values;
            }
        }

        internal static void Forget() { s_Values = null; }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
                sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            string path = FilePath, tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, path, true);
        }

        static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\') sb.Append("\\\\");
                else if (c < 0x20 || c == 0x7F || char.IsSurrogate(c)) sb.Append("\\u").Append(((int)c).ToString("X4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length && s[i + 1] == '\\') { sb.Append('\\'); i++; }
                else if (s[i] == '\\' && i + 5 < s.Length && s[i + 1] == 'u')
                {
                    sb.Append((char)int.Parse(s.Substring(i + 2, 4), NumberStyles.HexNumber));
                    i += 5;
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out var v) && v.Key == type ? v.Value : null;
        }

        static void Set(string key, char type, string value)
        {
            Values[key] = new KeyValuePair<char, string>(type, value);
            // The file is rewritten on every set in this stub, whereas Unity keeps changes in
            // memory and writes them to disk on PlayerPrefs.Save or when the application quits.
            Write();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
    }
}
