/*
 * Finds the GPU adapter for the primary display by running the helper VirtualScreenGpuResolver.exe
 * from the application folder with "--primary". The helper gets a 5 second limit, and its trimmed
 * standard output is parsed as a JSON result. Launch, timeout and empty-output failures are
 * returned as failure objects carrying error text. A success is accepted only when the reported
 * preference is 1 or 2. The preference manager reuses the two preference constants and the log
 * formatter.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Its properties are filled from the resolver's JSON by Newtonsoft.Json name matching. A
    /// failure always ends with GpuPreference 0.
    /// </summary>
    internal sealed class VirtualScreenGpuResolutionResult
    {
        public bool Success { get; set; }
        public string DisplayName { get; set; }
        public string AdapterLuid { get; set; }
        public string AdapterDescription { get; set; }
        public int VendorId { get; set; }
        public int DeviceId { get; set; }
        public int GpuPreference { get; set; }
        public string PreferenceSource { get; set; }
        public string Error { get; set; }

        public static VirtualScreenGpuResolutionResult CreateFailure(string error)
        {
            return new VirtualScreenGpuResolutionResult
            {
                Success = false,
                GpuPreference = 0,
                Error = string.IsNullOrWhiteSpace(error) ? "Unknown GPU resolver error." : error
            };
        }
    }

    internal static class VirtualScreenGpuResolverClient
    {
        /// <summary>
        /// These two values are the only preferences that the resolver result and the registry
        /// writer accept. 0 marks a failed result.
        /// </summary>
        public const int MinimumPowerGpuPreference = 1;
        public const int HighPerformanceGpuPreference = 2;
        internal const string ResolverExecutableName = "VirtualScreenGpuResolver.exe";
        private const int ResolverTimeoutMs = 5000;

        public static VirtualScreenGpuResolutionResult ResolvePrimaryDisplayAdapter()
        {
            // The whole resolver exchange is one synchronous call that blocks for up to
            // ResolverTimeoutMs.
            var invocation = ExecuteResolver("--primary");
            if (!invocation.Success)
            {
                return VirtualScreenGpuResolutionResult.CreateFailure(invocation.Error);
            }

            // Stdout is already non-blank at this point. A JSON literal null still yields null,
            // which the next check handles.
            var result = DeserializePayload<VirtualScreenGpuResolutionResult>(invocation.Stdout);
            if (result == null)
            {
                return VirtualScreenGpuResolutionResult.CreateFailure(
                    "GPU resolver returned an empty JSON payload. Stdout=" + Sanitize(invocation.Stdout));
            }

            if (!result.Success)
            {
                // A failure the resolver reports without an error message gets the sanitized
                // stderr as its Error.
                if (string.IsNullOrWhiteSpace(result.Error))
                {
                    result.Error = "GPU resolver failed. Stderr=" + Sanitize(invocation.Stderr);
                }

                result.GpuPreference = 0;
                return result;
            }

            // A payload that reports success with any other classification, such as 0, becomes a
            // failure object that includes the raw stdout.
            if (result.GpuPreference != MinimumPowerGpuPreference &&
                result.GpuPreference != HighPerformanceGpuPreference)
            {
                return VirtualScreenGpuResolutionResult.CreateFailure(
                    "GPU resolver returned an invalid GPU preference classification. Stdout=" + Sanitize(invocation.Stdout));
            }

            // On success Error is never null, only empty or the resolver's own text.
            result.Error = string.IsNullOrWhiteSpace(result.Error) ? string.Empty : result.Error;
            return result;
        }

        public static string DescribeForLog(VirtualScreenGpuResolutionResult result)
        {
            if (result == null)
            {
                return "GPU resolver result: <null>";
            }

            if (!result.Success)
            {
                return "GPU resolver failed: " + result.Error;
            }

            return
                "display=" + SafeValue(result.DisplayName) +
                ", adapterDescription=" + SafeValue(result.AdapterDescription) +
                ", vendorId=" + result.VendorId.ToString() +
                ", deviceId=" + result.DeviceId.ToString() +
                ", adapterLuid=" + SafeValue(result.AdapterLuid) +
                ", gpuPreference=" + result.GpuPreference.ToString() +
                " (" + FormatGpuPreferenceForLog(result.GpuPreference) + ")" +
                ", preferenceSource=" + SafeValue(result.PreferenceSource);
        }

        public static string FormatGpuPreferenceForLog(int gpuPreference)
        {
            switch (gpuPreference)
            {
                case MinimumPowerGpuPreference:
                    return "minimum-power";
                case HighPerformanceGpuPreference:
                    return "high-performance";
                default:
                    return "unknown";
            }
        }

        private static string GetResolverExecutablePath()
        {
            // When the application folder is blank, the AppDomain base directory is used, so the
            // helper is expected to sit next to the running program.
            var driverFolderPath = CommonPathProvider.AppFolderPath;
            if (string.IsNullOrWhiteSpace(driverFolderPath))
            {
                driverFolderPath = AppDomain.CurrentDomain.BaseDirectory;
            }

            return Path.Combine(driverFolderPath, ResolverExecutableName);
        }

        private static ResolverInvocationResult ExecuteResolver(string arguments)
        {
            var executablePath = GetResolverExecutablePath();
            if (!File.Exists(executablePath))
            {
                return ResolverInvocationResult.CreateFailure(
                    "GPU resolver executable was not found: " + executablePath);
            }

            // Redirecting standard output and standard error requires UseShellExecute to be false.
            var startInfo = new ProcessStartInfo
            {
                FileName = executablePath,
                Arguments = arguments,
                WorkingDirectory = Path.GetDirectoryName(executablePath) ?? CommonPathProvider.AppFolderPath,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            try
            {
                using (var process = new Process())
                {
                    process.StartInfo = startInfo;
                    if (!process.Start())
                    {
                        return ResolverInvocationResult.CreateFailure("GPU resolver process could not be started.");
                    }

                    // On timeout the process is killed. Any error from Kill, such as the process
                    // exiting in the meantime, is ignored, and a timeout failure is returned.
                    if (!process.WaitForExit(ResolverTimeoutMs))
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch
                        {
                        }

                        return ResolverInvocationResult.CreateFailure(
                            "GPU resolver timed out after " + ResolverTimeoutMs.ToString() + "ms.");
                    }

                    // Both streams are read only after the process has exited within the limit.
                    var stdout = process.StandardOutput.ReadToEnd();
                    var stderr = process.StandardError.ReadToEnd();
                    if (stdout == null)
                    {
                        stdout = string.Empty;
                    }

                    var cleanStdout = stdout.Trim();
                    // Output that is only whitespace counts as no output, and stderr is attached
                    // to the message instead.
                    if (string.IsNullOrWhiteSpace(cleanStdout))
                    {
                        return ResolverInvocationResult.CreateFailure(
                            "GPU resolver returned no JSON output. Stderr=" + Sanitize(stderr));
                    }

                    return ResolverInvocationResult.CreateSuccess(cleanStdout, stderr);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ExecuteResolver] Error: " + ex?.ToString());
                return ResolverInvocationResult.CreateFailure("GPU resolver execution failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Blank input gives null without calling the JSON parser.
        /// </summary>
        private static T DeserializePayload<T>(string payload) where T : class
        {
            var normalized = (payload ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(normalized))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<T>(normalized);
        }

        /// <summary>
        /// Carriage returns and line feeds are escaped, so multi-line resolver output stays on one
        /// log line. Blank text becomes "&lt;empty&gt;".
        /// </summary>
        private static string Sanitize(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "<empty>";
            }

            return value.Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string SafeValue(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "<empty>" : value;
        }

        /// <summary>
        /// Holds the raw outcome of one resolver run. Stdout and Stderr are never null: a success
        /// keeps the trimmed stdout, and a failure keeps both empty.
        /// </summary>
        private sealed class ResolverInvocationResult
        {
            public bool Success { get; private set; }
            public string Stdout { get; private set; }
            public string Stderr { get; private set; }
            public string Error { get; private set; }

            public static ResolverInvocationResult CreateSuccess(string stdout, string stderr)
            {
                return new ResolverInvocationResult
                {
                    Success = true,
                    Stdout = stdout ?? string.Empty,
                    Stderr = stderr ?? string.Empty,
                    Error = string.Empty
                };
            }

            public static ResolverInvocationResult CreateFailure(string error)
            {
                return new ResolverInvocationResult
                {
                    Success = false,
                    Stdout = string.Empty,
                    Stderr = string.Empty,
                    Error = error ?? "Unknown resolver invocation error."
                };
            }
        }
    }
}
