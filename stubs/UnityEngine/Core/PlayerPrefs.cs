// Part of the stand-in of the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Holds preferences as tagged strings in one JSON file under the persistent data path, read on
    /// first use after Reset, instead of Unity's store for each platform.
    /// </summary>
    public class PlayerPrefsException : System.Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        // key -> "i:123", "f:1.5" or "s:text"
        static Dictionary<string, string> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reset() { s_Values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_Values;
                }
                return s_Values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Each change is written to disk at once, whereas Unity writes on Save or when the
            // application quits.
            Save();
        }

        static string Get(string key, char kind)
        {
            return Values.TryGetValue(key, out string v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
