// Stand-in for the image files that Unity's texture encoders and screen capture write (Unity
// engine): the stand-in draws nothing, so an image is black; it is written as a PNG of the image's
// size, also where a JPEG is asked for (the game only writes the bytes to a file that it shares).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>Writes the black image of the given size as PNG bytes.</summary>
    internal static class ImageEncoder
    {
        /// <summary>A black 8-bit RGB PNG.</summary>
        internal static byte[] BlackPng(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                {
                    // Each row: filter type 0, then black pixels.
                    var row = new byte[width * 3 + 1];
                    for (var y = 0; y < height; y++) z.Write(row, 0, row.Length);
                }
                compressed = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new byte[13];
                BigEndian(width).CopyTo(header, 0);
                BigEndian(height).CopyTo(header, 4);
                header[8] = 8; // bit depth
                header[9] = 2; // RGB
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            var crc = 0xFFFFFFFFu;
            foreach (var b in typeBytes) crc = Crc(crc, b);
            foreach (var b in data) crc = Crc(crc, b);
            s.Write(BigEndian((int)(crc ^ 0xFFFFFFFFu)), 0, 4);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }
}
