// Stand-in for the image files that Unity's texture encoders and screen capture write (Unity
// engine): a real PNG (RGB) of the pixels, or a real baseline grey-scale JPEG that keeps the mean
// brightness of each 8x8 block. The stand-in draws nothing, so a rendered image is black.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>Encodes pixels (rows from the bottom up, as Unity keeps them; null: black) as PNG or JPEG bytes.</summary>
    internal static class ImageEncoder
    {
        /// <summary>An 8-bit RGB PNG.</summary>
        internal static byte[] Png(int width, int height, Color[] pixels)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            var raw = new byte[(width * 3 + 1) * height];
            if (pixels != null && pixels.Length == width * height)
            {
                for (var y = 0; y < height; y++)
                {
                    var row = (height - 1 - y) * (width * 3 + 1) + 1;
                    for (var x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        raw[row + x * 3] = c.r;
                        raw[row + x * 3 + 1] = c.g;
                        raw[row + x * 3 + 2] = c.b;
                    }
                }
            }
            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new List<byte>();
                header.AddRange(BigEndian(width));
                header.AddRange(BigEndian(height));
                header.AddRange(new byte[] { 8, 2, 0, 0, 0 });
                WriteChunk(png, "IHDR", header.ToArray());
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        /// <summary>
        /// A baseline grey-scale JPEG in which each 8x8 block holds only its DC value: the block's
        /// mean brightness (quantized by 8, so the coefficient is the mean minus 128).
        /// </summary>
        internal static byte[] Jpg(int width, int height, Color[] pixels)
        {
            width = Math.Max(1, Math.Min(65535, width));
            height = Math.Max(1, Math.Min(65535, height));
            if (pixels != null && pixels.Length != width * height) pixels = null;
            using (var ms = new MemoryStream())
            {
                ms.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
                // Quantization table 0: 8 for the DC value, 1 for the rest.
                var dqt = new byte[65];
                for (var i = 1; i < 65; i++) dqt[i] = 1;
                dqt[1] = 8;
                WriteSegment(ms, 0xDB, dqt);
                // Frame: 8-bit precision, one component, no subsampling, table 0.
                WriteSegment(ms, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 });
                // The standard luminance Huffman tables for the DC and AC values.
                var dcht = new List<byte> { 0x00 };
                dcht.AddRange(new byte[] { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 });
                dcht.AddRange(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 });
                WriteSegment(ms, 0xC4, dcht.ToArray());
                var acht = new List<byte> { 0x10 };
                acht.AddRange(new byte[] { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7D });
                acht.AddRange(AcValues);
                WriteSegment(ms, 0xC4, acht.ToArray());
                WriteSegment(ms, 0xDA, new byte[] { 1, 1, 0x00, 0, 63, 0 });
                var bits = new BitWriter(ms);
                var previous = 0;
                for (var by = 0; by < (height + 7) / 8; by++)
                {
                    for (var bx = 0; bx < (width + 7) / 8; bx++)
                    {
                        var dc = BlockMean(pixels, width, height, bx, by) - 128;
                        WriteDc(bits, dc - previous);
                        previous = dc;
                        bits.Write(0xA, 4); // end of block ("1010")
                    }
                }
                bits.Flush();
                ms.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
                return ms.ToArray();
            }
        }

        // Mean brightness (0..255) of an 8x8 block counted from the top; edge pixels repeat past the border.
        private static int BlockMean(Color[] pixels, int width, int height, int bx, int by)
        {
            if (pixels == null) return 0;
            var sum = 0f;
            for (var y = 0; y < 8; y++)
            {
                var row = height - 1 - Math.Min(height - 1, by * 8 + y);
                for (var x = 0; x < 8; x++)
                {
                    var c = pixels[row * width + Math.Min(width - 1, bx * 8 + x)];
                    sum += Mathf.Clamp01(0.299f * c.r + 0.587f * c.g + 0.114f * c.b);
                }
            }
            return Mathf.RoundToInt(sum / 64f * 255f);
        }

        // The DC difference: its size category by the standard table, then its bits.
        private static void WriteDc(BitWriter bits, int diff)
        {
            var size = 0;
            for (var m = Math.Abs(diff); m > 0; m >>= 1) size++;
            bits.Write(DcCodes[size], DcLengths[size]);
            if (size > 0) bits.Write(diff >= 0 ? diff : diff + (1 << size) - 1, size);
        }

        private static readonly int[] DcCodes = { 0x0, 0x2, 0x3, 0x4, 0x5, 0x6, 0xE, 0x1E, 0x3E, 0x7E, 0xFE, 0x1FE };
        private static readonly int[] DcLengths = { 2, 3, 3, 3, 3, 3, 4, 5, 6, 7, 8, 9 };

        private static readonly byte[] AcValues =
        {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
            0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xA1, 0x08, 0x23, 0x42, 0xB1, 0xC1, 0x15, 0x52, 0xD1, 0xF0,
            0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0A, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2A, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3A, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
            0x4A, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5A, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
            0x6A, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7A, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8A, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9A, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6, 0xA7,
            0xA8, 0xA9, 0xAA, 0xB2, 0xB3, 0xB4, 0xB5, 0xB6, 0xB7, 0xB8, 0xB9, 0xBA, 0xC2, 0xC3, 0xC4, 0xC5,
            0xC6, 0xC7, 0xC8, 0xC9, 0xCA, 0xD2, 0xD3, 0xD4, 0xD5, 0xD6, 0xD7, 0xD8, 0xD9, 0xDA, 0xE1, 0xE2,
            0xE3, 0xE4, 0xE5, 0xE6, 0xE7, 0xE8, 0xE9, 0xEA, 0xF1, 0xF2, 0xF3, 0xF4, 0xF5, 0xF6, 0xF7, 0xF8,
            0xF9, 0xFA
        };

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

        private static void WriteSegment(Stream s, byte marker, byte[] data)
        {
            var length = data.Length + 2;
            s.Write(new byte[] { 0xFF, marker, (byte)(length >> 8), (byte)length }, 0, 4);
            s.Write(data, 0, data.Length);
        }

        /// <summary>Writes the entropy-coded bits, stuffing a zero byte after each 0xFF.</summary>
        private sealed class BitWriter
        {
            private readonly Stream _stream;
            private int _buffer;
            private int _count;

            internal BitWriter(Stream stream) { _stream = stream; }

            internal void Write(int value, int length)
            {
                for (var i = length - 1; i >= 0; i--)
                {
                    _buffer = (_buffer << 1) | ((value >> i) & 1);
                    if (++_count == 8) Emit();
                }
            }

            internal void Flush()
            {
                while (_count != 0) Write(1, 1);
            }

            private void Emit()
            {
                _stream.WriteByte((byte)_buffer);
                if (_buffer == 0xFF) _stream.WriteByte(0);
                _buffer = 0;
                _count = 0;
            }
        }
    }
}
