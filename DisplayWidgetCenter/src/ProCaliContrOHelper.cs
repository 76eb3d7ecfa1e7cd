/*
 * Describes one calibration run as string settings, turns the non-empty ones into a command line,
 * and starts the calibration tool with it on a worker thread, finishing only when the tool exits.
 * IsCalibrationToolProcessing is a separate check by process name that reads none of the settings,
 * so callers can test for a running tool before starting another.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Launches the ProArtCaliContrO calibration tool with the settings ColorCalibrationManager
    /// copies onto it, passed as "-Name value" arguments, and waits for it to exit.
    /// </summary>
    public class ProCaliContrOHelper
    {
        /// <summary>
        /// Every setting is passed verbatim as text, so callers format numbers themselves, and a
        /// null or empty value drops its flag entirely.
        /// </summary>
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public string Index { get; set; }
        public string PresetMode { get; set; }
        public string Gamut { get; set; }
        public string Luminance { get; set; }
        public string ColorTemperatureX { get; set; }
        public string ColorTemperatureY { get; set; }
        public string EOTFGamma { get; set; }
        public string OutputICMPath { get; set; }
        public string OutputReportPath { get; set; }

        public bool IsCalibrationToolProcessing()
        {
            // Matches the process name, which carries no .exe extension, ignoring case, across all
            // running processes.
            return Process.GetProcesses().Any(p => p.ProcessName.Equals("ProArtCaliContrO", StringComparison.OrdinalIgnoreCase));
        }

        public string BuildArguments()
        {
            (string, string)[] args =
            {
                ("ModelName", ModelName), ("SerialNumber", SerialNumber), ("Index", Index),
                ("PresetMode", PresetMode), ("Gamut", Gamut), ("Luminance", Luminance),
                ("ColorTemperatureX", ColorTemperatureX), ("ColorTemperatureY", ColorTemperatureY),
                ("EOTFGamma", EOTFGamma), ("OutputICMPath", OutputICMPath), ("OutputReportPath", OutputReportPath)
            };
            // Keeps the fixed array order and wraps each value in quotes so spaces survive; e.g.
            // ModelName "PA32" with Gamut empty and the rest null yields -ModelName "PA32".
            return string.Join(" ", args.Where(a => !string.IsNullOrEmpty(a.Item2)).Select(a => $"-{a.Item1} \"{a.Item2}\""));
        }

        /// <summary>
        /// Never throws; failures are only logged. Completes after the tool has exited.
        /// </summary>
        public async Task TaskToCallProArtCaliContrO(string exePath)
        {
            try
            {
                // A missing executable ends the call silently, with nothing logged.
                if (!File.Exists(exePath)) return;
                await Task.Run(() =>
                {
                    var startInfo = new ProcessStartInfo(exePath, BuildArguments())
                    {
                        UseShellExecute = false,
                        WorkingDirectory = Path.GetDirectoryName(exePath)
                    };
                    // Start can return null, leaving nothing to wait on; the using disposes the
                    // process object once the tool exits.
                    using (Process process = Process.Start(startInfo))
                        process?.WaitForExit();
                });
            }
            catch (Exception ex)
            {
                Log.Error("[ProCaliContrOHelper::TaskToCallProArtCaliContrO] Error: " + ex.ToString());
            }
        }
    }
}
