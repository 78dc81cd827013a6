// Part of the stand-in of the Unity engine: Color, Color32 and ColorUtility.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public float this[int index]
        {
            get { return index == 0 ? r : index == 1 ? g : index == 2 ? b : index == 3 ? a : throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!"); }
            set
            {
                if (index == 0) r = value;
                else if (index == 1) g = value;
                else if (index == 2) b = value;
                else if (index == 3) a = value;
                else throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
            }
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
        public static Color operator *(Color a, float f) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
        public static Color operator *(float f, Color a) { return a * f; }
        public static Color operator /(Color a, float f) { return new Color(a.r / f, a.g / f, a.b / f, a.a / f); }
        /// <summary>
        /// Components compare exactly here; Unity's Color == compares as Vector4, where colours
        /// whose difference has a squared length below 1e-10 count as equal.
        /// </summary>
        public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        /// <summary>
        /// Built on the exact == above, so a NaN component makes a colour unequal to itself;
        /// Unity's Color.Equals compares fields with float.Equals, where NaN equals NaN.
        /// </summary>
        public bool Equals(Color other) { return this == other; }
        public override bool Equals(object other) { return other is Color c && this == c; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        static byte ToByte(float f) { return (byte)Mathf.Round(Mathf.Clamp01(f) * 255f); }

        public static implicit operator Color32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        public bool Equals(Color32 other) { return r == other.r && g == other.g && b == other.b && a == other.a; }
        public override bool Equals(object other) { return other is Color32 c && Equals(c); }
        public override int GetHashCode() { return (r << 24) | (g << 16) | (b << 8) | a; }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public static class ColorUtility
    {
        static readonly string[] s_Names = { "red", "cyan", "blue", "darkblue", "lightblue", "purple", "yellow", "lime", "fuchsia", "white", "silver", "grey", "black", "orange", "brown", "maroon", "green", "olive", "navy", "teal", "aqua", "magenta" };
        static readonly string[] s_Hex = { "FF0000", "00FFFF", "0000FF", "0000A0", "ADD8E6", "800080", "FFFF00", "00FF00", "FF00FF", "FFFFFF", "C0C0C0", "808080", "000000", "FFA500", "A52A2A", "800000", "008000", "808000", "000080", "008080", "00FFFF", "FF00FF" };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
                return false;
            string s = htmlString;
            if (s[0] != '#')
            {
                int i = Array.IndexOf(s_Names, s.ToLowerInvariant());
                if (i < 0)
                    return false;
                s = "#" + s_Hex[i];
            }
            s = s.Substring(1);
            if (s.Length == 3 || s.Length == 4)
            {
                string e = "";
                foreach (char ch in s)
                    e += new string(ch, 2);
                s = e;
            }
            if (s.Length != 6 && s.Length != 8)
                return false;
            if (!uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                return false;
            if (s.Length == 6)
                v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
