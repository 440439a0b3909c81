/*
 * Each call adds a line with local time to milliseconds, ERROR and the message, then the
 * exception's ToString; the static lock keeps calls from different threads of this process from
 * interleaving.
 */
using System;
using System.IO;

namespace solvivio.gripper.infrastructure.log
{
    /// <summary>
    /// Appends errors to a log file in the program's folder.
    /// </summary>
    public static class Logger
    {
        static readonly object padlock = new object();

        public static void Error(string message, Exception exception)
        {
            lock (padlock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "solvivio.gripper.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " ERROR " + message + Environment.NewLine + exception + Environment.NewLine);
            }
        }
    }
}
