// Part of the stand-in of the Unity engine: asset types (TextAsset, Texture, Texture2D, Sprite, AudioClip); art is blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    // A blank texture of the given size: pixels are kept (RGBA), PNG encoding is real.
    public sealed class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored in this stub: only the base level is kept, while Unity would build a
        /// mip chain for it.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain) { }

        void Resize(int w, int h)
        {
            m_Width = Math.Max(w, 0);
            m_Height = Math.Max(h, 0);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Resize(width, height); this.format = format; return true; }

        // Nothing is drawn here, so the screen read is blank: the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>
        /// Does nothing here, unlike Unity, which uploads the set pixels to the GPU; nothing is
        /// drawn here, so there is no copy to update.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>
        /// makeNoLongerReadable is ignored here and the pixels stay readable, while Unity would
        /// drop the CPU copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        internal byte[] EncodePng()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
                raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)m_Width);
            WriteBE(ihdr, 4, (uint)m_Height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBE(len, 0, (uint)data.Length);
            s.Write(len);
            byte[] td = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, td, 0);
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td);
            byte[] crc = new byte[4];
            WriteBE(crc, 0, Crc32(td));
            s.Write(crc);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        // Reads the size from a PNG or JPEG header; the pixels stay blank.
        internal bool LoadImageData(byte[] data)
        {
            if (data == null || data.Length < 24)
                return false;
            if (data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
            {
                Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                        return true;
                    }
                    i += 2 + len;
                }
                return true;
            }
            return false;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) { return tex.EncodePng(); }

        public static bool LoadImage(this Texture2D tex, byte[] data) { return tex.LoadImageData(data); }

        /// <summary>
        /// markNonReadable is ignored in this stub, unlike Unity, where true frees the readable
        /// pixel copy after loading.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) { return tex.LoadImageData(data); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        internal Sprite() { }

        internal static Sprite Blank(string name)
        {
            Texture2D tex = new Texture2D(4, 4) { name = name };
            return new Sprite { name = name, texture = tex, rect = new Rect(0f, 0f, 4f, 4f), pivot = new Vector2(2f, 2f) };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    // A silent clip.
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        /// <summary>
        /// Loads nothing and gives true, and loadState below always reads Loaded; in Unity, loading
        /// can still be pending or can fail.
        /// </summary>
        public bool LoadAudioData() { return true; }

        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
    }
}
