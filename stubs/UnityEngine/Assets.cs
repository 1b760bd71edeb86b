// Stand-in for the engine's assets (engine stand-in): blank placeholders with a name; nothing is drawn or heard.
// A TextAsset holds its text; a Texture2D knows its size and writes and reads PNG bytes; a Material keeps the
// vectors set on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Font : Object
    {
        static Action<Font> rebuilt;

        // Raised when a font texture is rebuilt; no font texture is built here.
        public static event Action<Font> textureRebuilt
        {
            add { rebuilt += value; }
            remove { rebuilt -= value; }
        }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class TextAsset : Object
    {
        [SerializeField]
        string m_Text = "";

        TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    // A blank clip: no samples.
    public class AudioClip : Object
    {
        public int samples
        {
            get { return 0; }
        }

        public int frequency
        {
            get { return 0; }
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Material : Object
    {
        // Kept as two lists so Instantiate copies them.
        [SerializeField]
        List<string> m_VectorNames = new List<string>();
        [SerializeField]
        List<Vector4> m_Vectors = new List<Vector4>();

        public void SetVector(string name, Vector4 value)
        {
            int i = m_VectorNames.IndexOf(name);
            if (i < 0)
            {
                m_VectorNames.Add(name);
                m_Vectors.Add(value);
            }
            else
                m_Vectors[i] = value;
        }

        // A vector never set reads as zero.
        public Vector4 GetVector(string name)
        {
            int i = m_VectorNames.IndexOf(name);
            return i < 0 ? new Vector4(0f, 0f, 0f, 0f) : m_Vectors[i];
        }
    }

    public class Texture : Object
    {
        [SerializeField]
        internal int m_Width;
        [SerializeField]
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        // The PNG last loaded, while the pixels are still the ones it holds.
        byte[] loaded;

        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        // Reads the size from PNG data and keeps the image; other data is refused and changes nothing.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature))
                return false;
            m_Width = ReadInt(data, 16);
            m_Height = ReadInt(data, 20);
            loaded = (byte[])data.Clone();
            return true;
        }

        // The loaded PNG, or a PNG of this size whose pixels are all clear (nothing is drawn here).
        public byte[] EncodeToPNG()
        {
            if (loaded != null)
                return (byte[])loaded.Clone();
            MemoryStream png = new MemoryStream();
            png.Write(PngSignature, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, m_Width);
            WriteInt(header, 4, m_Height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + 4 * m_Width];
                for (int y = 0; y < m_Height; y++)
                    z.Write(row, 0, row.Length);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads the screen, where nothing is drawn: the pixels become clear.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            loaded = null;
        }

        public void Apply()
        {
        }

        static int ReadInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
                head[4 + i] = (byte)type[i];
            uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] b, int start, int count)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = start; i < start + count; i++)
                crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class Sprite : Object
    {
        [SerializeField]
        Texture2D m_Texture;
        [SerializeField]
        internal Rect m_Rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }
}
