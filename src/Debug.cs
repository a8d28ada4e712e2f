namespace NordeNex
{
    /// <summary>
    /// The project's logger. Inside the namespace it takes the place of the engine's Debug, and
    /// prints through it. A message is formatted only when args are given, so text holding braces
    /// prints as it is.
    /// </summary>
    public static class Debug
    {
        public static void Log(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        // Prints only when enabled, so each class can keep its own logging switch.
        public static void Log(bool enabled, string format, params object[] args)
        {
            if (enabled)
            {
                UnityEngine.Debug.Log(Format(format, args));
            }
        }

        public static void LogWarning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void LogError(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(format, args);
        }
    }
}
