/*
 * Small helpers of the edit screen: enum lists, file names beside a given file, and the fit axis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UtilityModule
{
    public static class CommonUtility
    {
        public static List<T> GetAllEnums<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// Same folder and extension, the suffix added to the name, e.g. a.jpg and LastSave give
        /// aLastSave.jpg, or a_LastSave.jpg with the separator.
        /// </summary>
        public static string AddSuffixFromPath(string path, string suffix, bool withSeparator)
        {
            string name = Path.GetFileNameWithoutExtension(path) + (withSeparator ? "_" : string.Empty) + suffix;
            return Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, name + Path.GetExtension(path));
        }

        /// <summary>
        /// a.jpg and raw give a_raw.jpg beside it.
        /// </summary>
        public static string GetNextFileName(string path, string suffix)
        {
            return AddSuffixFromPath(path, suffix, true);
        }

        /// <summary>
        /// a.jpg and 3 give a_3.jpg beside it.
        /// </summary>
        public static string GetNextFileName(string path, uint count)
        {
            return AddSuffixFromPath(path, count.ToString(), true);
        }

        /// <summary>
        /// Scale that fits the image inside the canvas. True when the height limits it, so the image
        /// fills the canvas height and is centered horizontally.
        /// </summary>
        public static bool IsFitToHorizontal(double canvasW, double canvasH, double imageW, double imageH, out double scale)
        {
            double scaleW = canvasW / imageW;
            double scaleH = canvasH / imageH;
            scale = Math.Min(scaleW, scaleH);
            return scaleH <= scaleW;
        }
    }

    public static class OverlayUtility
    {
        /// <summary>
        /// Turns clockwise (to the right) by adding the step, counter-clockwise by subtracting it.
        /// </summary>
        public static double FineRotateAngle(double angle, bool toRight, double step)
        {
            return toRight ? angle + step : angle - step;
        }
    }

    public static class ExtensionUtility
    {
        public static void Subtract(ref System.Windows.Point point, System.Windows.Point other)
        {
            point = new System.Windows.Point(point.X - other.X, point.Y - other.Y);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
