// Stand-in for the Anti-Cheat Toolkit (Code Stage), namespace CodeStage.AntiCheat.ObscuredTypes: ObscuredInt behaves as
// a plain int; ObscuredPrefs hands every call on to the engine's PlayerPrefs (bools kept as 1/0 ints).
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : System.IEquatable<ObscuredInt>
    {
        private readonly int m_Value;

        private ObscuredInt(int value)
        {
            m_Value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.m_Value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.m_Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.m_Value - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return m_Value == other.m_Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return m_Value.GetHashCode();
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }

    public static class ObscuredPrefs
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
