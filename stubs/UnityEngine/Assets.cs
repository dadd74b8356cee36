// Stand-in for Unity's engine: asset types. Nothing is drawn or played: textures, sprites, sounds,
// materials and fonts are blank placeholders with their sizes; text assets hold the file's text.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        // Nothing is rendered: what is read from the screen is black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < m_Width && ty < m_Height) m_Pixels[ty * m_Width + tx] = new Color32(0, 0, 0, 255);
                }
            }
        }

        public void Apply() { }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!PngSize(data, out w, out h)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color32[w * h];
            return true;
        }

        internal static bool PngSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        // A real PNG (RGBA, 8 bits) of the texture's pixels.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, m_Width);
            WriteInt(ihdr, 4, m_Height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // A baseline JPEG that keeps each 8x8 block's mean colour (the DC terms only): what is
        // read from the screen here is flat, so nothing else is lost.
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            var jpg = new MemoryStream();
            Action<int> u8 = v => jpg.WriteByte((byte)v);
            Action<int> u16 = v => { u8(v >> 8); u8(v & 0xFF); };
            u16(0xFFD8);
            u16(0xFFE0); u16(16); foreach (char c in "JFIF\0") u8(c); u8(1); u8(1); u8(0); u16(1); u16(1); u8(0); u8(0);
            u16(0xFFDB); u16(67); u8(0); for (int i = 0; i < 64; i++) u8(1);
            u16(0xFFC0); u16(17); u8(8); u16(m_Height); u16(m_Width); u8(3);
            for (int c = 1; c <= 3; c++) { u8(c); u8(0x11); u8(0); }
            byte[] dcBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
            u16(0xFFC4); u16(3 + 16 + 12); u8(0x00); foreach (byte b in dcBits) u8(b); for (int v = 0; v < 12; v++) u8(v);
            u16(0xFFC4); u16(3 + 16 + 1); u8(0x10); u8(1); for (int i = 1; i < 16; i++) u8(0); u8(0);
            u16(0xFFDA); u16(12); u8(3); for (int c = 1; c <= 3; c++) { u8(c); u8(0x00); } u8(0); u8(63); u8(0);

            // Codes of the DC table above, by category.
            var codes = new int[12];
            var lengths = new int[12];
            int code = 0, k = 0;
            for (int len = 1; len <= 16; len++)
            {
                for (int n = 0; n < dcBits[len - 1]; n++) { codes[k] = code++; lengths[k++] = len; }
                code <<= 1;
            }
            int bitBuffer = 0, bitCount = 0;
            Action<int, int> put = (value, count) =>
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    bitBuffer = (bitBuffer << 1) | ((value >> i) & 1);
                    if (++bitCount == 8)
                    {
                        u8(bitBuffer);
                        if (bitBuffer == 0xFF) u8(0);
                        bitBuffer = 0;
                        bitCount = 0;
                    }
                }
            };
            var previous = new int[3];
            for (int by = 0; by < (m_Height + 7) / 8; by++)
            {
                for (int bx = 0; bx < (m_Width + 7) / 8; bx++)
                {
                    var sum = new double[3];
                    for (int y = 0; y < 8; y++)
                    {
                        for (int x = 0; x < 8; x++)
                        {
                            int px = Math.Min(bx * 8 + x, m_Width - 1), py = m_Height - 1 - Math.Min(by * 8 + y, m_Height - 1);
                            Color32 p = m_Pixels[py * m_Width + px];
                            sum[0] += 0.299 * p.r + 0.587 * p.g + 0.114 * p.b;
                            sum[1] += 128 - 0.168736 * p.r - 0.331264 * p.g + 0.5 * p.b;
                            sum[2] += 128 + 0.5 * p.r - 0.418688 * p.g - 0.081312 * p.b;
                        }
                    }
                    for (int c = 0; c < 3; c++)
                    {
                        int dc = (int)Math.Round((sum[c] / 64.0 - 128.0) * 8.0);
                        int diff = dc - previous[c];
                        previous[c] = dc;
                        int magnitude = Math.Abs(diff), category = 0;
                        while (magnitude >> category != 0) category++;
                        put(codes[category], lengths[category]);
                        if (category > 0) put(diff < 0 ? diff - 1 : diff, category);
                        put(0, 1);
                    }
                }
            }
            if (bitCount > 0) put(0x7F, 8 - bitCount);
            u16(0xFFD9);
            return jpg.ToArray();
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] head = Encoding.ASCII.GetBytes(type);
            s.Write(head, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head), data) ^ 0xFFFFFFFFu;
            var c = new byte[4];
            WriteInt(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }
        public bool isPowerOfTwo { get; set; }

        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public sealed class Font : Object
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Keys = new Keyframe[0];

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = value ?? new Keyframe[0]; }
        }

        public int length { get { return m_Keys.Length; } }

        // Hermite interpolation between the keys around the time; clamped outside them.
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < m_Keys.Length - 1; i++)
            {
                Keyframe a = m_Keys[i], b = m_Keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt;
                if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
                float t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return last.value;
        }
    }
}
