using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace NordeNex
{
    public enum TelemetryCategory
    {
        Menu,
        Gameplay
    }

    /// <summary>
    /// Logs play events with their category to the console, and to telemetry.log in the
    /// persistent data folder when EnableLoggingToFile is set.
    /// </summary>
    public static class Telemetry
    {
        public static bool EnableLoggingToFile;

        const string logFileName = "telemetry.log";

        public static void LogEvent(TelemetryCategory category, string format, params object[] args)
        {
            string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
            Write(string.Format("[Telemetry][{0}] {1}", category, text));
        }

        public static void LogSeparator(TelemetryCategory category, string title)
        {
            Write(string.Format("[Telemetry][{0}] ===== {1} =====", category, title));
        }

        static void Write(string line)
        {
            UnityEngine.Debug.Log(line);
            if (!EnableLoggingToFile)
            {
                return;
            }

            string folder = Application.persistentDataPath;
            Directory.CreateDirectory(folder);
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            File.AppendAllText(Path.Combine(folder, logFileName), timestamp + " " + line + Environment.NewLine);
        }
    }
}
