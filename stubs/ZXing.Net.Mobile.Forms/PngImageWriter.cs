// Part of the stand-in for ZXing.Net.Mobile.Forms: a small PNG writer for the barcode images its
// image view shows (8-bit RGB, no filtering, zlib-compressed); the server stand-in draws its code
// images with it too.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZXing.Common;

namespace StandIn.Imaging
{
    /// <summary>
    /// Encodes pixels as PNG bytes. WriteCode turns a ZXing bit matrix into RGB bytes, black for
    /// set modules and white otherwise, and hands them to WriteRgb. WriteRgb writes the signature,
    /// an IHDR chunk for 8-bit truecolour, one zlib-compressed IDAT chunk and an empty IEND. Each
    /// chunk gets a big-endian length and a table-driven CRC-32 over its type and data.
    /// </summary>
    internal static class PngImageWriter
    {
        private static readonly byte[] Signature = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };

        private static readonly uint[] CrcTable = CreateCrcTable();

        /// <summary>
        /// Encodes a code drawn by ZXing: black modules on white.
        /// </summary>
        public static byte[] WriteCode(BitMatrix matrix)
        {
            var rgb = new byte[matrix.Width * matrix.Height * 3];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    byte shade = matrix[x, y] ? (byte)0 : (byte)255;
                    int offset = (y * matrix.Width + x) * 3;
                    rgb[offset] = shade;
                    rgb[offset + 1] = shade;
                    rgb[offset + 2] = shade;
                }
            }

            return WriteRgb(matrix.Width, matrix.Height, rgb);
        }

        /// <summary>
        /// Encodes an image given as <paramref name="width"/> × <paramref name="height"/> pixels of
        /// three bytes each (red, green, blue), rows from top to bottom.
        /// </summary>
        public static byte[] WriteRgb(int width, int height, byte[] rgb)
        {
            if (width <= 0 || height <= 0 || rgb == null || rgb.Length < width * height * 3)
            {
                throw new ArgumentException("The pixels do not fill the image.");
            }

            using (var output = new MemoryStream())
            {
                output.Write(Signature, 0, Signature.Length);

                var header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8;
                header[9] = 2;
                WriteChunk(output, "IHDR", header);

                using (var compressed = new MemoryStream())
                {
                    using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                    {
                        for (int row = 0; row < height; row++)
                        {
                            // Each row opens with filter type 0 (None), so its raw bytes follow
                            // unchanged.
                            zlib.WriteByte(0);
                            zlib.Write(rgb, row * width * 3, width * 3);
                        }
                    }

                    WriteChunk(output, "IDAT", compressed.ToArray());
                }

                WriteChunk(output, "IEND", Array.Empty<byte>());
                return output.ToArray();
            }
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            output.Write(length, 0, 4);

            var typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, data.Length);

            uint crc = 0xFFFFFFFF;
            crc = UpdateCrc(crc, typeBytes);
            crc = UpdateCrc(crc, data);
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc ^ 0xFFFFFFFF);
            output.Write(crcBytes, 0, 4);
        }

        private static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (var value in data)
            {
                crc = CrcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
            }

            return crc;
        }

        private static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint entry = 0; entry < 256; entry++)
            {
                uint value = entry;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 1) != 0 ? 0xEDB88320 ^ (value >> 1) : value >> 1;
                }

                table[entry] = value;
            }

            return table;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
