/*
 * Builds a mouse cursor from a bitmap: the bitmap is written as PNG into an in-memory .cur file
 * whose hot spot is the bitmap center, moved down by the given correction.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace UtilityModule
{
    public static class CursorHelper
    {
        public static Cursor CreateCursor(BitmapSource bitmap, int yCorrection)
        {
            byte[] png;
            using (var ms = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(ms);
                png = ms.ToArray();
            }

            int width = Math.Min(bitmap.PixelWidth, 256);
            int height = Math.Min(bitmap.PixelHeight, 256);
            var cur = new MemoryStream();
            var writer = new BinaryWriter(cur);
            // Header: reserved, type 2 (cursor), one image.
            writer.Write((ushort)0);
            writer.Write((ushort)2);
            writer.Write((ushort)1);
            // Entry: size (0 means 256), no palette, hot spot, data length and offset.
            writer.Write((byte)(width == 256 ? 0 : width));
            writer.Write((byte)(height == 256 ? 0 : height));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((ushort)(width / 2));
            writer.Write((ushort)Math.Max(0, Math.Min(height - 1, height / 2 + yCorrection)));
            writer.Write((uint)png.Length);
            writer.Write((uint)22);
            writer.Write(png);
            writer.Flush();
            cur.Position = 0;
            return new Cursor(cur);
        }
    }
}
