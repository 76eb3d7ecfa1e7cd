/*
 * Locates an installed calibration executable through a registry install path, records its path
 * and file version in static fields, and can launch it and wait for it to exit. The constructor
 * fills the static fields in order, path first, because the version lookup depends on AppPath. A
 * launch passes from the public async entry point to a preparation step, which runs the blocking
 * launch on a thread-pool thread. The launch step starts the executable only when its path matches
 * the recorded AppPath, and it logs the executable's output and error lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Serilog;

namespace DisplayWidgetCenter
{
    public class BRIVERIAProArtCalibrationHelper
    {
        /// <summary>
        /// Static state shared by all instances and set by the constructor; AppPath and
        /// AppFolderPath stay empty unless the executable was found.
        /// </summary>
        public static bool IsAppExist = false;
        public static string AppPath = "";
        public static string AppFolderPath = "";

        public static string AppVersion = "0.0.0.0";

        /// <summary>
        /// Order matters: the version lookup reads AppPath, which the status call sets only when
        /// the executable exists.
        /// </summary>
        public BRIVERIAProArtCalibrationHelper()
        {
            IsAppExist = GetBriveriaProArtCalibrationStatusAndAppPath();
            AppVersion = GetBriveriaProArtCalibrationAppVersion();
        }

        public static string GetBriveriaProArtCalibrationAppVersion()
        {
            try
            {
                if(AppPath == null || AppPath == "")
                {
                    return "0.0.0.0";
                }
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(BRIVERIAProArtCalibrationHelper.AppPath);
                String fileVersion = versionInfo.FileVersion;
                String productVersion = versionInfo.ProductVersion;

                return fileVersion;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetBriveriaProArtCalibrationAppVersion] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns true and sets both static paths only when the registry gives an install folder
        /// and the executable is present there. On false, the static paths keep whatever they held
        /// before.
        /// </summary>
        public static bool GetBriveriaProArtCalibrationStatusAndAppPath()
        {
            try
            {
                string briveriaProArtCalibrationInstallationPath = GetBriveriaProArtCalibrationInstallPath();

                if (briveriaProArtCalibrationInstallationPath == null)
                {
                    return false;
                }

                string briveriaProArtCalibrationFilePath = Path.Combine(briveriaProArtCalibrationInstallationPath, "ProArtCalibration.exe");

                if (File.Exists(briveriaProArtCalibrationFilePath))
                {
                    AppPath = briveriaProArtCalibrationFilePath;
                    AppFolderPath = briveriaProArtCalibrationInstallationPath;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetBriveriaProArtCalibrationStatusAndAppPath] Error: " + ex.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Reads the install path value under the local machine hive and returns it as a string. It
        /// returns null when the key or value is missing or the read throws, and logs each of these
        /// cases.
        /// </summary>
        private static string GetBriveriaProArtCalibrationInstallPath()
        {
            try
            {
                string installPath = null;
                string registryPath = @"SOFTWARE\BRIVERIA\BriveriaProArtCalibration";
                string keyName = "InstallPath";

                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    if (localMachine != null)
                    {
                        using (RegistryKey subKey = localMachine.OpenSubKey(registryPath))
                        {
                            if (subKey != null)
                            {
                                object value = subKey.GetValue(keyName);
                                if (value != null)
                                {
                                    installPath = value.ToString();
                                    Log.Information("[DisplayWidgetCenter::GetBriveriaProArtCalibrationInstallPath] Install Path: " + installPath);
                                }
                                else
                                {
                                    Log.Information("[DisplayWidgetCenter::GetBriveriaProArtCalibrationInstallPath] Can't find Value");
                                }
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::GetBriveriaProArtCalibrationInstallPath] Can't find RegistryKey Path");
                            }
                        }
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::GetBriveriaProArtCalibrationInstallPath] Unable to access RegistryKey");
                    }
                }
                return installPath;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetBriveriaProArtCalibrationInstallPath] Error: " + ex.ToString());
                return null;
            }

        }

        /// <summary>
        /// ProcessName has no .exe extension, so the match is on the bare name, ignoring case; any
        /// running process with that name counts.
        /// </summary>
        public bool IsBRIVERIAProArtCalibrationProcessing()
        {
            return Process.GetProcesses().Any(p => p.ProcessName.Equals("ProArtCalibration", StringComparison.OrdinalIgnoreCase));
        }

        

        /// <summary>
        /// Awaits the whole launch, so the returned task completes after the app exits or the
        /// launch is skipped. Exceptions are logged, not rethrown.
        /// </summary>
        public async Task TaskToCallBRIVERIAProArtCalibration(string exePath)
        {
            try
            {
                await PrepareBRIVERIAProArtCalibration(exePath);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::TaskToCallBRIVERIAProArtCalibration] Error: " + ex.ToString());
            }
        }

        async Task PrepareBRIVERIAProArtCalibration(string exePath)
        {
            try
            {
                // A missing file ends the call quietly, without logging.
                if (!File.Exists(exePath))
                {
                    return;
                }
                // The launch blocks until the process exits, so it runs on a thread-pool thread;
                // its true or false result is discarded.
                _ = await Task.Run(() =>
                {
                    try
                    {
                        BRIVERIAProArtCalibrationProcess(exePath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::PrepareBRIVERIAProArtCalibration] Error: " + ex.ToString());
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::PrepareBRIVERIAProArtCalibration] Error: " + ex.ToString());
            }
        }

        private void BRIVERIAProArtCalibrationProcess(string exePath)
        {
            try
            {
                // Only the recorded path may be launched. The comparison ignores case, so a
                // differently cased spelling of the same path passes.
                if (exePath.ToLower() != BRIVERIAProArtCalibrationHelper.AppPath.ToLower())
                {
                    Log.Information("[DisplayWidgetCenter::BRIVERIAProArtCalibrationProcess] Error: Invalid installer path");
                    return;
                }
                // Create the process start info
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = exePath,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = BRIVERIAProArtCalibrationHelper.AppFolderPath
                };

                // Start the process
                using (Process process = new Process())
                {
                    // UseShellExecute must be false for the streams to be redirected, and the
                    // working directory is the install folder read from the registry.
                    process.StartInfo = startInfo;

                    // Create events to handle the output and error streams
                    process.OutputDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                        {
                            Log.Information("[DisplayWidgetCenter::BRIVERIAProArtCalibrationProcess] OutputData: " + e.Data.ToString());
                        }
                    };

                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                        {
                            Log.Information("[DisplayWidgetCenter::BRIVERIAProArtCalibrationProcess] ErrorData: " + e.Data.ToString());
                        }
                    };

                    // Start the process
                    process.Start();

                    // Begin asynchronous reading of output and error streams
                    process.BeginOutputReadLine();
                    // The read calls must follow Start, and the handlers are attached before it so
                    // early lines are not missed. Both streams are read asynchronously so neither
                    // pipe fills and stalls the child process.
                    process.BeginErrorReadLine();

                    // Wait for the process to exit
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Any failure to start or wait is logged here, so the caller's task still
                // completes normally.
                Log.Error("[DisplayWidgetCenter::BRIVERIAProArtCalibrationProcess] Error: " + ex.ToString());
            }
        }
    }
}
