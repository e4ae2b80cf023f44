// Stand-in for GFILoggingUtils, the product's logging library: lines go to <module>.log in the program's folder.
using System;
using System.IO;

namespace GFILoggingUtils
{
    public static class GFILog
    {
        static string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "module.log");
        static readonly object sync = new object();

        public static void InitializeLogging(string moduleName, string component)
        {
            logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, moduleName + ".log");
        }

        public static void LogInfo(string format, params object[] args) { Write("INFO", format, args); }
        public static void LogWarning(string format, params object[] args) { Write("WARN", format, args); }
        public static void LogError(string format, params object[] args) { Write("ERROR", format, args); }

        static void Write(string level, string format, object[] args)
        {
            lock (sync)
                File.AppendAllText(logPath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, string.Format(format, args), Environment.NewLine));
        }
    }
}
