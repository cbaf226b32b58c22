// Stand-in for the engine's Screen and ScreenCapture (UnityEngine): a fixed headless screen, screenshots as blank PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);

        // Writes a blank (black, opaque) PNG of the screen size times superSize.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Math.Max(1, superSize);
            int w = Screen.width * scale, h = Screen.height * scale;
            var dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // The file is written at once and holds no rendered pixels. Unity writes the rendered
            // frame only after the frame ends, so its file does not exist straight after the call.
            using var file = File.Create(filename);
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)w);
            WriteBE(ihdr, 4, (uint)h);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 2;  // colour type RGB
            WriteChunk(file, "IHDR", ihdr);
            var raw = new byte[(1 + w * 3) * h]; // each row: filter byte 0, then black pixels
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw);
                WriteChunk(file, "IDAT", ms.ToArray());
            }
            WriteChunk(file, "IEND", Array.Empty<byte>());
        }

        static void WriteBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteBE(len, 0, (uint)data.Length);
            s.Write(len);
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes);
            s.Write(data);
            uint crc = Crc(typeBytes, 0xFFFFFFFFu);
            crc = Crc(data, crc) ^ 0xFFFFFFFFu;
            var c = new byte[4];
            WriteBE(c, 0, crc);
            s.Write(c);
        }

        static uint Crc(byte[] data, uint crc)
        {
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
