/*
 * Writes timestamped INFO or ERROR lines, to the console in interactive mode or to a timestamped
 * file in the temp folder in silent mode. Initialize must run first; until then Log writes to the
 * console only, because the file path is null.
 */
using System;
using System.IO;

namespace ICCProfileInstaller
{
    public static class Logger
    {
        private static string logFilePath;
        private static bool isSilentMode;
        /// <summary>
        /// Guards only the file append, so concurrent Log calls don't interleave writes to the
        /// file.
        /// </summary>
        private static readonly object lockObject = new object();

        public static void Initialize(bool silentMode)
        {
            isSilentMode = silentMode;
            if (isSilentMode)
            {
                // In silent mode, log to a temporary file
                logFilePath = Path.Combine(Path.GetTempPath(), $"ICCProfileInstaller_Log_{DateTime.Now:yyyyMMdd_HHmmss}.txt");
                // The path is set above first, so this message becomes the file's first line.
                Log("Logger initialized in silent mode.", false);
            }
            else
            {
                Log("Logger initialized in interactive mode.", false);
            }
        }

        public static void Log(string message, bool isError)
        {
            string logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{(isError ? "ERROR" : "INFO")}] {message}";

            if (!isSilentMode)
            {
                // In interactive mode, write to console
                if (isError)
                {
                    Console.Error.WriteLine(logMessage);
                }
                else
                {
                    Console.WriteLine(logMessage);
                }
            }

            // Write to the log file when one is set
            if (logFilePath != null)
            {
                // In interactive mode logFilePath stays null, so this branch is skipped.
                lock (lockObject)
                {
                    try
                    {
                        File.AppendAllText(logFilePath, logMessage + Environment.NewLine);
                    }
                    catch (Exception ex)
                    {
                        // If logging to file fails, try to write to console as a last resort
                        if (!isSilentMode)
                        {
                            // In silent mode a failed write is dropped silently.
                            Console.Error.WriteLine($"Error writing to log file: {ex.Message}");
                        }
                    }
                }
            }
        }
    }
}
