/*
 * Pixel and view arithmetic of the edit screen. Pixel buffers are 32-bit BGRA rows of width * 4
 * bytes; colour changes touch B, G and R and keep alpha.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;

namespace UtilityModule
{
    public static class ImageUtility
    {
        /// <summary>
        /// Fallback reader through System.Drawing; leaves pixelData null when the file can't be read.
        /// </summary>
        public static void GetSafePixelData(string filePath, out byte[] pixelData, out int stride)
        {
            pixelData = null;
            stride = 0;
            try
            {
                using (var bitmap = new Bitmap(filePath))
                {
                    var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    try
                    {
                        stride = bitmap.Width * 4;
                        pixelData = new byte[stride * bitmap.Height];
                        for (int y = 0; y < bitmap.Height; y++)
                            Marshal.Copy(data.Scan0 + y * data.Stride, pixelData, y * stride, stride);
                    }
                    finally
                    {
                        bitmap.UnlockBits(data);
                    }
                }
            }
            catch (Exception ex)
            {
                LogModule.Log.Error(ex);
                pixelData = null;
                stride = 0;
            }
        }

        /// <summary>
        /// A positive distance zooms in by the factor up to the maximum, otherwise zooms out by it.
        /// </summary>
        public static double GetScale(double currentScale, double distance, double factor, double maxScale)
        {
            return distance > 0 ? Math.Min(currentScale * factor, maxScale) : currentScale / factor;
        }

        /// <summary>
        /// Image point at the canvas center, in unscaled image units, for an image drawn at left/top
        /// with the given scale; the inverse of left = (canvasW - imageW * scale) / 2 + centerX * scale.
        /// </summary>
        public static void GetMouseMoveFromCenter(double scale, double canvasW, double canvasH, double imageW, double imageH,
                                                  double left, double top, out double centerX, out double centerY)
        {
            centerX = (left - (canvasW - imageW * scale) / 2) / scale;
            centerY = (top - (canvasH - imageH * scale) / 2) / scale;
        }

        /// <summary>
        /// Drag offsets: up raises brightness (center) and right raises contrast (width), by the
        /// factor for every 10 pixels. False when the mouse has not moved.
        /// </summary>
        public static bool GetBirghtnessContrastLevel(Point start, Point current, double bFactor, double cFactor,
                                                      out double windowWidth, out double windowCenter)
        {
            windowCenter = (start.Y - current.Y) / 10 * bFactor;
            windowWidth = (current.X - start.X) / 10 * cFactor;
            return windowCenter != 0 || windowWidth != 0;
        }

        /// <summary>
        /// Mouse position in unscaled image units for an image drawn at left/top.
        /// </summary>
        public static Point RelativePosition(Point mouse, double scale, double left, double top)
        {
            return new Point((mouse.X - left) / scale, (mouse.Y - top) / scale);
        }

        public static Bitmap ConvertToBitmap(BitmapSource source)
        {
            var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            var bitmap = new Bitmap(converted.PixelWidth, converted.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                              ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                converted.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// Brightness is added after contrast, which scales around mid-grey by
        /// 259 (c + 255) / (255 (259 - c)); results are clamped to 0..255.
        /// </summary>
        public static void ApplyBrightnessContrastColor(int brightness, int contrast, byte[] data)
        {
            if (brightness == 0 && contrast == 0) return;

            double factor = 259.0 * (contrast + 255) / (255.0 * (259 - contrast));
            byte[] table = new byte[256];
            for (int i = 0; i < 256; i++)
                table[i] = Clamp(factor * (i - 128) + 128 + brightness);

            for (int i = 0; i + 3 < data.Length; i += 4)
            {
                data[i] = table[data[i]];
                data[i + 1] = table[data[i + 1]];
                data[i + 2] = table[data[i + 2]];
            }
        }

        public static void ApplyInvertColor(byte[] data)
        {
            for (int i = 0; i + 3 < data.Length; i += 4)
            {
                data[i] = (byte)(255 - data[i]);
                data[i + 1] = (byte)(255 - data[i + 1]);
                data[i + 2] = (byte)(255 - data[i + 2]);
            }
        }

        /// <summary>
        /// Laplacian sharpen: each inner pixel gains level / 2 times its difference from its four
        /// neighbours; border pixels and alpha are copied.
        /// </summary>
        public static void ApplySharpen(byte[] source, ref byte[] target, int width, int height, int level)
        {
            if (target == null || target.Length != source.Length)
                target = new byte[source.Length];
            Buffer.BlockCopy(source, 0, target, 0, source.Length);

            double amount = level * 0.5;
            int stride = width * 4;
            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    int i = y * stride + x * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        int p = i + c;
                        double edge = 4 * source[p] - source[p - 4] - source[p + 4] - source[p - stride] - source[p + stride];
                        target[p] = Clamp(source[p] + amount * edge);
                    }
                }
            }
        }

        private static byte Clamp(double value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : Math.Round(value));
        }
    }
}
