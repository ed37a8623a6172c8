using System;
using System.IO;

namespace supervisionUI
{
    /// <summary>Appends time-stamped lines to the program's log file.</summary>
    public static class Logger
    {
        private static readonly object fileLock = new object();

        public static void Log(string message, LogLevel level, string method = "")
        {
            lock (fileLock)
                File.AppendAllText("SupervisionLog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + level + " " + method + ": " + message + Environment.NewLine);
        }
    }
}
