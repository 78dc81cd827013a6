/*
 * Static helpers, most of them extension methods. Loose values, such as parsed JSON, are converted
 * with fallback defaults. Others read members by reflection, find child objects and recolour UI
 * trees, parse hex colours, convert Unix timestamps, and run named countdowns. The Load*
 * converters use the invariant culture, so results do not depend on the device locale. Timers are
 * shared across callers through one static dictionary keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace ElneRo
{
    /// <summary>
    /// The game's helpers: value conversion, UI look-ups, colours, timestamps and countdown timers.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// DebugLog prints only while this is true.
        /// </summary>
        public static bool IsDebug = false;

        // 倒數計時: key -> 結束時間 (Time.realtimeSinceStartup)
        private static Dictionary<string, float> m_TimerDict = new Dictionary<string, float>();

        #region Debug
        public static void DebugLog(object message)
        {
            if (IsDebug)
            {
                Debug.Log(message);
            }
        }
        #endregion

        #region Value
        public static bool StringCheck(this string value)
        {
            // True for any non-empty string, including whitespace only.
            return !string.IsNullOrEmpty(value);
        }

        public static string LoadString(this object value, string defaultValue = "")
        {
            if (value == null)
            {
                return defaultValue;
            }
            // The invariant culture keeps 1.5 as "1.5" on devices whose locale uses a comma.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int LoadInt(this object value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            // Non-string convertibles go through double and truncate toward zero: 2.9f gives 2 and
            // -2.9 gives -2. A convertible that can't become a double, such as a DateTime, throws
            // inside and returns defaultValue.
            if (value is IConvertible && !(value is string))
            {
                try { return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture); }
                catch { return defaultValue; }
            }
            int result;
            // Strings are parsed exactly as integers first, then as floats and truncated: "3.7"
            // gives 3, and "abc" gives defaultValue.
            if (int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            double number;
            if (double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return (int)number;
            }
            return defaultValue;
        }

        public static long LoadLong(this object value, long defaultValue = 0L)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value is IConvertible && !(value is string))
            {
                try { return (long)Convert.ToDouble(value, CultureInfo.InvariantCulture); }
                catch { return defaultValue; }
            }
            long result;
            // Long strings get an exact integer parse before the floating-point fallback below.
            if (long.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            double number;
            if (double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return (long)number;
            }
            return defaultValue;
        }

        public static float LoadFloat(this object value, float defaultValue = 0f)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value is IConvertible && !(value is string))
            {
                // Converts straight to float; true becomes 1 and false 0.
                try { return Convert.ToSingle(value, CultureInfo.InvariantCulture); }
                catch { return defaultValue; }
            }
            float result;
            // The Float style accepts exponents and signs, so "1e3" gives 1000.
            if (float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static bool LoadBool(this object value, bool defaultValue = false)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value is bool)
            {
                // A boxed bool is returned without going through text.
                return (bool)value;
            }
            string text = value.ToString();
            bool result;
            // Accepts "true" or "False" in any case, then integer text: "0" gives false, "2" gives
            // true, and "yes" gives defaultValue.
            if (bool.TryParse(text, out result))
            {
                return result;
            }
            int number;
            if (int.TryParse(text, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        /// <summary>
        /// 取得物件欄位(或屬性)的值
        /// </summary>
        public static T GetValue<T>(this object target, string fieldName)
        {
            if (target == null || fieldName == null)
            {
                return default(T);
            }
            Type type = target.GetType();
            object value = null;
            // Fields are checked before properties, for instance members only, public or not;
            // static members are not found.
            FieldInfo field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
            {
                value = field.GetValue(target);
            }
            else
            {
                PropertyInfo property = type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (property == null)
                {
                    return default(T);
                }
                value = property.GetValue(target, null);
            }
            if (value == null)
            {
                return default(T);
            }
            // An exact match is returned as is. Otherwise Convert.ChangeType converts it, so an
            // int field read as long gives 5L and a string "12" read as int gives 12; a failed
            // conversion throws.
            if (value is T)
            {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public static void MoveItemAtIndexToFront<T>(List<T> list, int index)
        {
            // An index of 0 or out of range leaves the list unchanged. For example, [a, b, c] with
            // index 2 becomes [c, a, b].
            if (index <= 0 || index >= list.Count)
            {
                return;
            }
            T item = list[index];
            list.RemoveAt(index);
            list.Insert(0, item);
        }
        #endregion

        #region GameObject
        /// <summary>
        /// 取得子物件 (路徑)
        /// </summary>
        public static GameObject GetGameObject(this GameObject gameObject, string name)
        {
            if (gameObject == null)
            {
                return null;
            }
            // Transform.Find takes a slash-separated path such as "Panel/Button" and searches
            // below this object only.
            Transform target = gameObject.transform.Find(name);
            return target != null ? target.gameObject : null;
        }

        /// <summary>
        /// 取得子物件 (路徑) 上的元件
        /// </summary>
        public static T GetComponent<T>(this GameObject gameObject, string componentName)
        {
            GameObject target = GetGameObject(gameObject, componentName);
            // A missing child gives default(T), which is null for components.
            return target != null ? target.GetComponent<T>() : default(T);
        }

        /// <summary>
        /// 設定物件與子物件的透明度 (ignoreList內名稱的物件除外)
        /// </summary>
        public static void SetAlpha(this Transform tran, float alpha = 0f, List<string> ignoreList = null)
        {
            // An ignored name stops the recursion there, so that object's whole subtree keeps its
            // colours.
            if (tran == null || (ignoreList != null && ignoreList.Contains(tran.name)))
            {
                return;
            }
            // Every Graphic on the object keeps its RGB and takes the new alpha; the default of 0
            // makes the tree invisible.
            foreach (Graphic graphic in tran.GetComponents<Graphic>())
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
            foreach (Transform child in tran)
            {
                SetAlpha(child, alpha, ignoreList);
            }
        }

        /// <summary>
        /// 設定物件與子物件的顏色 (ignoreList內名稱的物件除外)
        /// </summary>
        public static void SetColor(this Transform tran, Color color, List<string> ignoreList = null)
        {
            if (tran == null || (ignoreList != null && ignoreList.Contains(tran.name)))
            {
                return;
            }
            foreach (Graphic graphic in tran.GetComponents<Graphic>())
            {
                // Unlike SetAlpha, this replaces the full colour, alpha included.
                graphic.color = color;
            }
            foreach (Transform child in tran)
            {
                SetColor(child, color, ignoreList);
            }
        }

        /// <summary>
        /// "#RRGGBB", "RRGGBBAA"... 轉成顏色
        /// </summary>
        public static Color HexToColor(this string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Color.white;
            }
            // Leading '#' and surrounding whitespace are removed, then two-character pairs are
            // read at offsets 0, 2, 4 and 6.
            hex = hex.Trim().TrimStart('#');
            byte r = ParseHexByte(hex, 0);
            byte g = ParseHexByte(hex, 2);
            byte b = ParseHexByte(hex, 4);
            // Alpha is read only from 8 or more characters: "#FF8000" gives (1, 0.502, 0, 1),
            // since 0x80 is 128 and 128/255 ≈ 0.502.
            byte a = hex.Length >= 8 ? ParseHexByte(hex, 6) : (byte)255;
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        private static byte ParseHexByte(string hex, int index)
        {
            if (hex.Length < index + 2)
            {
                // A short or invalid pair reads as 0, so "#FFF" gives R 255 with G and B both 0.
                return 0;
            }
            byte value;
            return byte.TryParse(hex.Substring(index, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : (byte)0;
        }
        #endregion

        #region Time
        /// <summary>
        /// 目前的UTC時間戳記 (秒)
        /// </summary>
        public static long GetUtcTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// 時間轉時間戳記 (秒)
        /// </summary>
        public static long GetTimestamp(this DateTime time)
        {
            // A Local or Unspecified DateTime is converted using the device's UTC offset; a Utc
            // one is used as is.
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        /// <summary>
        /// 時間戳記轉本地時間
        /// </summary>
        public static DateTime ReturnTimestamp(this long timestamp)
        {
            // Converted to the device's current time zone; ReturnUtcTimestamp below keeps UTC.
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        }

        public static DateTime ReturnTimestamp(this int timestamp)
        {
            return ReturnTimestamp((long)timestamp);
        }

        /// <summary>
        /// 時間戳記轉UTC時間
        /// </summary>
        public static DateTime ReturnUtcTimestamp(this long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        public static DateTime ReturnUtcTimestamp(this int timestamp)
        {
            return ReturnUtcTimestamp((long)timestamp);
        }

        public static DateTime GetUtcDateTime()
        {
            return DateTime.UtcNow;
        }

        public static TimeSpan GetCountdownTimeSpan(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// 開始key的倒數計時 (秒)
        /// </summary>
        public static void ScheduleTimer(string key, float seconds)
        {
            // Stores the end time in realtimeSinceStartup, which ignores Time.timeScale and the
            // battle pause. Scheduling the same key again replaces its end time.
            m_TimerDict[key] = Time.realtimeSinceStartup + seconds;
        }

        /// <summary>
        /// key的倒數計時剩下的秒數, 沒有計時則為-1
        /// </summary>
        public static float GetTimerInterval(string key)
        {
            float endTime;
            if (key == null || !m_TimerDict.TryGetValue(key, out endTime))
            {
                return -1f;
            }
            // An expired timer returns 0; only an unknown key returns -1. Scheduled for 10 s at
            // 100, it returns 6 at 104 and 0 at 112.
            return Mathf.Max(0f, endTime - Time.realtimeSinceStartup);
        }
        #endregion

        #region Network
        /// <summary>
        /// WWW回應的HTTP狀態碼
        /// </summary>
        public static int GetResponseCode(WWW www)
        {
            string status;
            // The status line stored under "STATUS", such as "HTTP/1.1 404 Not Found", is split on
            // spaces and its second part gives 404. A missing header or an unparsable code returns
            // 0.
            if (www == null || www.responseHeaders == null || !www.responseHeaders.TryGetValue("STATUS", out status))
            {
                return 0;
            }
            string[] parts = status.Split(' ');
            int code;
            return parts.Length > 1 && int.TryParse(parts[1], out code) ? code : 0;
        }
        #endregion
    }
}
