// Stand-in for Unity (UnityEngine): not the engine; textures keep their pixels in memory, sprites their rect, movies their play state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        int m_w, m_h;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            name = ""; this.format = format; m_w = width; m_h = height; m_pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }
        public override int width { get { return m_w; } set { throw new Exception("Texture2D width is read-only; use Resize."); } }
        public override int height { get { return m_h; } set { throw new Exception("Texture2D height is read-only; use Resize."); } }

        /// <summary>
        /// Coordinates outside the texture are silently dropped in this stub. Unity clamps or
        /// repeats them by the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_w && y < m_h) m_pixels[y * m_w + x] = c; }
        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            m_pixels = (Color[])colors.Clone();
        }
        // Uploads to the GPU in Unity; the pixels here are already the texture.
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// The pixels come back as all-zero colours (transparent black) at the new size. In Unity
        /// their content after Resize is undefined.
        /// </summary>
        public bool Resize(int width, int height) { m_w = width; m_h = height; m_pixels = new Color[width * height]; return true; }

        // Copies from the screen. Nothing draws into it here, so it holds what the main camera clears it to.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Camera cam = Camera.main;
            Color screen = cam != null ? cam.backgroundColor : Color.black;
            screen.a = 1f;
            // Only the size of source is used here; its x and y are ignored. Pixels that fall past
            // the texture's edge are dropped by SetPixel.
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, screen);
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => JpegEncoder.Encode(m_pixels, m_w, m_h, quality);

        internal override Object CloneAsset() { var c = (Texture2D)base.CloneAsset(); c.m_pixels = (Color[])m_pixels.Clone(); return c; }
    }

    public class MovieTexture : Texture
    {
        float m_start;
        bool m_playing;
        // Stub-only: Unity reads these from the imported movie file.
        public MovieTexture() { name = ""; }
        public MovieTexture(float duration, AudioClip audioClip = null) : this() { this.duration = duration; this.audioClip = audioClip; }

        public float duration { get; private set; }
        public AudioClip audioClip { get; private set; }
        public bool loop { get; set; }
        // A playing movie stops by itself after its duration (unscaled time) unless it loops.
        public bool isPlaying
        {
            get
            {
                if (m_playing && !loop && Time.unscaledTime - m_start >= duration) m_playing = false;
                return m_playing;
            }
        }
        public void Play() { if (!m_playing) m_start = Time.unscaledTime; m_playing = true; }
        public void Stop() { m_playing = false; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds((rect.size / 2f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);

        // pivot is given relative to the rect (0..1) and kept in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = "" };
    }

    // Baseline JPEG (YCbCr 4:4:4, IJG quality scaling, Huffman tables built for each image).
    static class JpegEncoder
    {
        static readonly int[] LumQ = {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
        static readonly int[] ChrQ = {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

        static int[] ZigZag()
        {
            var zz = new int[64]; int k = 0;
            for (int s = 0; s < 15; s++)
                if (s % 2 == 0) for (int y = Math.Min(s, 7); y >= Math.Max(0, s - 7); y--) zz[k++] = y * 8 + s - y;
                else for (int y = Math.Max(0, s - 7); y <= Math.Min(s, 7); y++) zz[k++] = y * 8 + s - y;
            return zz;
        }

        public static byte[] Encode(Color[] px, int w, int h, int quality)
        {
            if (w <= 0 || h <= 0) throw new ArgumentException("Texture has no pixels");
            quality = Mathf.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            int[] zz = ZigZag();
            var q = new int[2][];
            for (int t = 0; t < 2; t++) { q[t] = new int[64]; for (int i = 0; i < 64; i++) q[t][i] = Mathf.Clamp(((t == 0 ? LumQ : ChrQ)[i] * scale + 50) / 100, 1, 255); }
            var cos = new double[8, 8];
            for (int x = 0; x < 8; x++) for (int u = 0; u < 8; u++) cos[x, u] = Math.Cos((2 * x + 1) * u * Math.PI / 16) * (u == 0 ? Math.Sqrt(0.5) : 1.0);

            // Pass 1: quantized coefficients (zigzag order) of every block, components interleaved.
            int bw = (w + 7) / 8, bh = (h + 7) / 8;
            var blocks = new List<int[]>();
            var blk = new double[3][]; for (int c = 0; c < 3; c++) blk[c] = new double[64];
            for (int by = 0; by < bh; by++)
                for (int bx = 0; bx < bw; bx++)
                {
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                        {
                            int sx = Math.Min(bx * 8 + x, w - 1), sy = h - 1 - Math.Min(by * 8 + y, h - 1); // JPEG rows run top-down
                            Color c = px[sy * w + sx];
                            double r = Mathf.Clamp01(c.r) * 255, g = Mathf.Clamp01(c.g) * 255, b = Mathf.Clamp01(c.b) * 255;
                            blk[0][y * 8 + x] = 0.299 * r + 0.587 * g + 0.114 * b - 128;
                            blk[1][y * 8 + x] = -0.168736 * r - 0.331264 * g + 0.5 * b;
                            blk[2][y * 8 + x] = 0.5 * r - 0.418688 * g - 0.081312 * b;
                        }
                    for (int c = 0; c < 3; c++)
                    {
                        var coef = new int[64];
                        for (int v = 0; v < 8; v++)
                            for (int u = 0; u < 8; u++)
                            {
                                double s = 0;
                                for (int y = 0; y < 8; y++) for (int x = 0; x < 8; x++) s += blk[c][y * 8 + x] * cos[x, u] * cos[y, v];
                                coef[v * 8 + u] = (int)Math.Round(s / 4 / q[c == 0 ? 0 : 1][v * 8 + u]);
                            }
                        var z = new int[64]; for (int i = 0; i < 64; i++) z[i] = coef[zz[i]];
                        blocks.Add(z);
                    }
                }

            // Pass 2: symbol statistics, tables, then the entropy-coded scan.
            var freq = new long[4][]; for (int i = 0; i < 4; i++) freq[i] = new long[257];
            Walk(blocks, (t, sym, bits, n) => freq[t][sym]++);
            var size = new int[4][]; var code = new int[4][]; var dht = new List<byte>();
            for (int t = 0; t < 4; t++)
            {
                byte[] counts; List<int> vals;
                BuildTable(freq[t], out counts, out vals);
                size[t] = new int[256]; code[t] = new int[256];
                int cd = 0, k = 0;
                for (int len = 1; len <= 16; len++) { for (int i = 0; i < counts[len - 1]; i++, k++) { size[t][vals[k]] = len; code[t][vals[k]] = cd++; } cd <<= 1; }
                dht.Add((byte)((t % 2 == 0 ? 0x00 : 0x10) | t / 2)); dht.AddRange(counts); foreach (var v in vals) dht.Add((byte)v);
            }

            var o = new MemoryStream();
            o.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }, 0, 20);
            Seg(o, 0xDB, Concat(new byte[] { 0 }, Zig(q[0], zz), new byte[] { 1 }, Zig(q[1], zz)));
            Seg(o, 0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            Seg(o, 0xC4, dht.ToArray());
            Seg(o, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
            int acc = 0, nbits = 0;
            Action<int, int> put = (value, n) =>
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    acc = (acc << 1) | ((value >> i) & 1);
                    if (++nbits == 8) { o.WriteByte((byte)acc); if (acc == 0xFF) o.WriteByte(0); acc = 0; nbits = 0; }
                }
            };
            Walk(blocks, (t, sym, bits, n) => { put(code[t][sym], size[t][sym]); if (n > 0) put(bits, n); });
            if (nbits > 0) put(0x7F, 8 - nbits);
            o.WriteByte(0xFF); o.WriteByte(0xD9);
            return o.ToArray();
        }

        // Visits every Huffman symbol: table (0 luma DC, 1 luma AC, 2 chroma DC, 3 chroma AC), symbol, extra bits and their count.
        static void Walk(List<int[]> blocks, Action<int, int, int, int> emit)
        {
            var pred = new int[3];
            for (int b = 0; b < blocks.Count; b++)
            {
                int c = b % 3, t = c == 0 ? 0 : 2; int[] z = blocks[b];
                int diff = z[0] - pred[c]; pred[c] = z[0];
                int n = Bits(diff); emit(t, n, diff < 0 ? diff - 1 & ((1 << n) - 1) : diff, n);
                int run = 0;
                for (int i = 1; i < 64; i++)
                {
                    if (z[i] == 0) { run++; continue; }
                    while (run > 15) { emit(t + 1, 0xF0, 0, 0); run -= 16; }
                    n = Bits(z[i]);
                    emit(t + 1, (run << 4) | n, z[i] < 0 ? z[i] - 1 & ((1 << n) - 1) : z[i], n);
                    run = 0;
                }
                if (run > 0) emit(t + 1, 0, 0, 0);
            }
        }
        static int Bits(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }

        // Code lengths from frequencies, limited to 16 bits (JPEG Annex K.2/K.3); symbol 256 reserves the all-ones code.
        static void BuildTable(long[] f0, out byte[] counts, out List<int> vals)
        {
            var f = (long[])f0.Clone(); f[256] = 1;
            var cs = new int[257]; var other = new int[257];
            for (int i = 0; i < 257; i++) other[i] = -1;
            while (true)
            {
                int v1 = -1, v2 = -1;
                for (int i = 0; i < 257; i++) if (f[i] > 0 && (v1 < 0 || f[i] <= f[v1])) v1 = i;
                for (int i = 0; i < 257; i++) if (f[i] > 0 && i != v1 && (v2 < 0 || f[i] <= f[v2])) v2 = i;
                if (v2 < 0) break;
                f[v1] += f[v2]; f[v2] = 0;
                int k = v1; cs[k]++; while (other[k] >= 0) { k = other[k]; cs[k]++; }
                other[k] = v2;
                k = v2; cs[k]++; while (other[k] >= 0) { k = other[k]; cs[k]++; }
            }
            var bits = new int[300];
            for (int i = 0; i < 257; i++) if (cs[i] > 0) bits[cs[i]]++;
            for (int i = 299; i > 16; i--)
                while (bits[i] > 0)
                {
                    int j = i - 2; while (bits[j] == 0) j--;
                    bits[i] -= 2; bits[i - 1]++; bits[j + 1] += 2; bits[j]--;
                }
            int top = 16; while (bits[top] == 0) top--;
            bits[top]--;
            counts = new byte[16]; for (int i = 1; i <= 16; i++) counts[i - 1] = (byte)bits[i];
            vals = new List<int>();
            for (int len = 1; len < 300; len++) for (int i = 0; i < 256; i++) if (cs[i] == len) vals.Add(i);
        }

        static byte[] Zig(int[] q, int[] zz) { var r = new byte[64]; for (int i = 0; i < 64; i++) r[i] = (byte)q[zz[i]]; return r; }
        static byte[] Concat(params byte[][] parts) { var l = new List<byte>(); foreach (var p in parts) l.AddRange(p); return l.ToArray(); }
        static void Seg(Stream o, int marker, byte[] data)
        {
            o.WriteByte(0xFF); o.WriteByte((byte)marker); o.WriteByte((byte)((data.Length + 2) >> 8)); o.WriteByte((byte)(data.Length + 2)); o.Write(data, 0, data.Length);
        }
    }
}
