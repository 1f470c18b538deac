/*
 * Plain text log shared by every part: each call appends one time-stamped line to a file named
 * after the day in the Log folder beside the program.
 */
using System;
using System.IO;

namespace LogModule
{
    public static class Log
    {
        static readonly object _lock = new object();

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Error(Exception ex)
        {
            Write("ERROR", ex == null ? string.Empty : ex.ToString());
        }

        static void Write(string level, string message)
        {
            try
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Log");
                lock (_lock)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        string.Format("{0:HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine));
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
