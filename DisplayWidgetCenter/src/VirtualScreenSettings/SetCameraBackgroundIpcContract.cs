/*
 * Builds the camera background command. Mode is required, and any mode other than "Off" must come
 * with a file name, which is then added to the JSON payload.
 */
using DisplayIpc;
using Newtonsoft.Json.Linq;
using System;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal static class SetCameraBackgroundIpcContract
    {
        public const string MethodName = "SetCameraBackground";
        public const string OffMode = "Off";

        public static AirVisionCommand CreateCommand(string mode, string fileName = null)
        {
            if (string.IsNullOrWhiteSpace(mode))
            {
                throw new ArgumentException("Camera background mode cannot be empty.", nameof(mode));
            }

            var payload = new JObject
            {
                ["Mode"] = mode
            };
            // This is an ordinal match, so only the exact text "Off" skips the file name, and a
            // file name passed along with "Off" is dropped.
            if (!string.Equals(mode, OffMode, StringComparison.Ordinal))
            {
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    throw new ArgumentException(
                        "Camera background file name is required for mode: " + mode,
                        nameof(fileName));
                }

                payload["FileName"] = fileName;
            }

            return new AirVisionCommand
            {
                Method = MethodName,
                Param = payload.ToString(Newtonsoft.Json.Formatting.None)
            };
        }
    }
}
