/*
 * Writes the per-user DirectX GPU preference for one executable under
 * HKCU\Software\Microsoft\DirectX\UserGpuPreferences. EnsurePreference checks that the path is
 * absolute and that the preference is 1 or 2. It then merges a GpuPreference entry into the
 * existing semicolon-separated value while keeping the other entries, and writes only when the
 * merged text differs. Every outcome, registry exceptions included, is returned as a result object
 * instead of being thrown. DescribeForLog turns that object into one log line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Failure results always carry GpuPreference 0, an empty FinalValue and a non-blank Error.
    /// </summary>
    internal sealed class VirtualScreenGpuPreferenceUpdateResult
    {
        public bool Success { get; set; }
        public bool Changed { get; set; }
        public int GpuPreference { get; set; }
        public string FinalValue { get; set; }
        public string Error { get; set; }

        public static VirtualScreenGpuPreferenceUpdateResult CreateFailure(string error)
        {
            return new VirtualScreenGpuPreferenceUpdateResult
            {
                Success = false,
                Changed = false,
                GpuPreference = 0,
                FinalValue = string.Empty,
                Error = string.IsNullOrWhiteSpace(error) ? "Unknown GPU preference update error." : error
            };
        }
    }

    internal static class VirtualScreenGpuPreferenceManager
    {
        private const string UserGpuPreferencesRegistryPath = @"Software\Microsoft\DirectX\UserGpuPreferences";
        private const string GpuPreferenceToken = "GpuPreference";

        public static VirtualScreenGpuPreferenceUpdateResult EnsurePreference(string executablePath, int gpuPreference)
        {
            if (string.IsNullOrWhiteSpace(executablePath))
            {
                return VirtualScreenGpuPreferenceUpdateResult.CreateFailure("Executable path is empty.");
            }

            if (!Path.IsPathRooted(executablePath))
            {
                return VirtualScreenGpuPreferenceUpdateResult.CreateFailure(
                    "Executable path must be absolute: " + executablePath);
            }

            // Only the resolver client's two constants, 1 and 2, are accepted. Any other number, 0
            // included, fails before the registry is touched.
            if (gpuPreference != VirtualScreenGpuResolverClient.MinimumPowerGpuPreference &&
                gpuPreference != VirtualScreenGpuResolverClient.HighPerformanceGpuPreference)
            {
                return VirtualScreenGpuPreferenceUpdateResult.CreateFailure(
                    "Unsupported GPU preference value: " + gpuPreference.ToString());
            }

            try
            {
                // CreateSubKey opens the key for writing, or creates it when it is absent.
                using (var key = Registry.CurrentUser.CreateSubKey(UserGpuPreferencesRegistryPath))
                {
                    if (key == null)
                    {
                        return VirtualScreenGpuPreferenceUpdateResult.CreateFailure(
                            "Failed to open HKCU\\" + UserGpuPreferencesRegistryPath + ".");
                    }

                    // The value name is the full executable path. A value of a non-string kind
                    // reads as null here, is treated as absent, and is rewritten as a string.
                    var existingValue = key.GetValue(executablePath) as string;
                    var updatedValue = BuildRegistryValue(existingValue, gpuPreference);
                    if (existingValue == null)
                    {
                        existingValue = string.Empty;
                    }

                    // The comparison is ordinal, so a difference in case or spacing still counts
                    // as a change. For example, "gpupreference=2;" is rewritten as
                    // "GpuPreference=2;" and Changed is true.
                    var changed = !string.Equals(
                        existingValue,
                        updatedValue,
                        StringComparison.Ordinal);
                    if (changed)
                    {
                        key.SetValue(executablePath, updatedValue, RegistryValueKind.String);
                    }

                    return new VirtualScreenGpuPreferenceUpdateResult
                    {
                        Success = true,
                        Changed = changed,
                        GpuPreference = gpuPreference,
                        FinalValue = updatedValue,
                        Error = string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                return VirtualScreenGpuPreferenceUpdateResult.CreateFailure(
                    "Failed to update HKCU\\" + UserGpuPreferencesRegistryPath +
                    " for " + executablePath + ": " + ex.Message);
            }
        }

        public static string DescribeForLog(VirtualScreenGpuPreferenceUpdateResult result)
        {
            if (result == null)
            {
                return "GPU preference update result: <null>";
            }

            if (!result.Success)
            {
                return "GPU preference update failed: " + result.Error;
            }

            return
                "gpuPreference=" + result.GpuPreference.ToString() +
                " (" + VirtualScreenGpuResolverClient.FormatGpuPreferenceForLog(result.GpuPreference) + ")" +
                ", changed=" + result.Changed.ToString() +
                ", finalValue=" + SafeValue(result.FinalValue);
        }

        /// <summary>
        /// Existing entries keep their order, and each GpuPreference entry is replaced. If none is
        /// found, one is added at the front. For example, "A=1; GpuPreference=1;" with preference 2
        /// gives "A=1;GpuPreference=2;", and null with preference 2 gives "GpuPreference=2;".
        /// </summary>
        private static string BuildRegistryValue(string existingValue, int gpuPreference)
        {
            var segments = new List<string>();
            var foundGpuPreference = false;
            var rawSegments = (existingValue ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var rawSegment in rawSegments)
            {
                var segment = rawSegment.Trim();
                if (string.IsNullOrWhiteSpace(segment))
                {
                    continue;
                }

                var separatorIndex = segment.IndexOf('=');
                // A segment with no '=' or with '=' first is kept as it stands, trimmed, and is
                // never treated as the preference token.
                if (separatorIndex <= 0)
                {
                    segments.Add(segment);
                    continue;
                }

                var key = segment.Substring(0, separatorIndex).Trim();
                var value = segment.Substring(separatorIndex + 1).Trim();
                // The key is matched case-insensitively but always written back in the token's own
                // casing. If the key appears twice, both entries get the new value.
                if (string.Equals(key, GpuPreferenceToken, StringComparison.OrdinalIgnoreCase))
                {
                    segments.Add(GpuPreferenceToken + "=" + gpuPreference.ToString());
                    foundGpuPreference = true;
                }
                else
                {
                    segments.Add(key + "=" + value);
                }
            }

            if (!foundGpuPreference)
            {
                segments.Insert(0, GpuPreferenceToken + "=" + gpuPreference.ToString());
            }

            // The joined text always ends with a semicolon, even when it holds only the
            // GpuPreference entry.
            return string.Join(";", EnumerableExtensionsLike(segments)) + ";";
        }

        private static IEnumerable<string> EnumerableExtensionsLike(IEnumerable<string> values)
        {
            foreach (var value in values)
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    yield return value;
                }
            }
        }

        private static string SafeValue(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "<empty>" : value;
        }
    }
}
