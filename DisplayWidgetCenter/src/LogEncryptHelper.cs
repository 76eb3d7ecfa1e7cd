/*
 * Sets up the global Serilog logger to write to the console and to an encrypted EncryptedLogs.log
 * file under a given folder, at Information or Debug level. Each setup first rolls an oversized
 * log into an oldLog subfolder. It then records the level tag that CustomLogSink stamps on every
 * line, and finally replaces Log.Logger.
 */
using Serilog;
using Serilog.Core;
using System;
using System.IO;

namespace DisplayWidgetCenter
{
    public class LogEncryptHelper
    {
        /// <summary>
        /// The level tag written into each line by CustomLogSink; it reflects the last setup call,
        /// not each event's own level.
        /// </summary>
        public static string LogMode = "INF";

        public static void SetupInformationLog(string logPath)
        {
            LogCreateAndRolling(logPath);

            LogMode = "INF";

            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.Console()
                .WriteTo.Sink(new CustomLogSink(Path.Combine(logPath, "EncryptedLogs.log")))
                .CreateLogger();

            
            DateTime localTime = DateTime.Now;
            Log.Information("[DisplayWidgetCenter::SetupInformationLog] -------------- App Start: " + localTime.ToString() + "---------------");
        }

        public static void SetupDebugLog(string logPath)
        {
            LogCreateAndRolling(logPath);

            LogMode = "DBG";

            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Console()
                .WriteTo.Sink(new CustomLogSink(Path.Combine(logPath, "EncryptedLogs.log")))
                .CreateLogger();


            DateTime localTime = DateTime.Now;
            Log.Information("[DisplayWidgetCenter::SetupDebugLog] -------------- App Debug Start: " + localTime.ToString() + "---------------");
        }

        private static void LogCreateAndRolling(string logPath)
        {
            try
            {
                string logFullFilePath = Path.Combine(logPath, "EncryptedLogs.log");

                string oldLogPath = Path.Combine(logPath, "oldLog");

                if (File.Exists(logFullFilePath))
                {
                    FileInfo testfile = new FileInfo(logFullFilePath);
                    // Converts bytes to mebibytes: a file of 6291456 bytes gives 6.0, which
                    // exceeds 5.0 and is rolled.
                    double testfilesize = testfile.Length / (1024.0 * 1024.0);

                    if (testfilesize > 5.0)
                    {
                        if (!Directory.Exists(oldLogPath))
                        {
                            Directory.CreateDirectory(oldLogPath);
                        }
                        else
                        {
                            // Emptying oldLog first keeps at most one archived log; the current
                            // file is then moved in under a time-stamped name.
                            DirectoryInfo dirinfo = new DirectoryInfo(oldLogPath);
                            foreach (FileInfo file in dirinfo.GetFiles())
                            {
                                file.Delete();
                            }
                        }

                        string newFileName = "EncryptedLogs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
                        string newPath = Path.Combine(oldLogPath, newFileName);

                        File.Move(logFullFilePath, newPath);
                        // This runs before the setup method replaces Log.Logger, so the message
                        // goes to whichever logger was active before.
                        Log.Debug("[DisplayWidgetCenter::LogCreateAndRolling] Log File over 5MB, delete old one and rename, move: " +  newPath);
                    }
                }
                else
                {
                    // The log file is absent, so this makes sure its folder exists for the sink's
                    // first append; it does nothing when the folder is already there.
                    Directory.CreateDirectory(logPath);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
