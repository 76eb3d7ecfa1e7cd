/*
 * Builds and reads the JSON wire payloads for switching to a mode profile in one request.
 * CreateCommand checks the request ID and that at least one setting is given. It then writes only
 * the given settings into a versioned JSON object and wraps that as the command's string
 * parameter. TryParseResponse and TryExtractRequestId read inbound envelopes by their RequestId
 * key, and the result shapes are bound from the envelope's Result object by property name.
 */
using DisplayIpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// DTO shapes for the mode-profile apply request and its result.
    /// Strings are used for enum-like fields (Wallpaper).
    /// </summary>
    internal sealed class ApplyModeProfileCommand
    {
        /// <summary>
        /// Raw JSON text that is copied into the payload without re-parsing, so it must already be
        /// valid JSON.
        /// </summary>
        public string? LayoutJson { get; set; }
        public string? Wallpaper { get; set; }
        /// <summary>
        /// Sent only when Wallpaper is set to something other than "Off"; on its own it does not
        /// count as a field to apply.
        /// </summary>
        public string? WallpaperFileName { get; set; }
        public bool? CursorFollow { get; set; }
        public bool? EdgeCrossing { get; set; }
        public bool? LowPowerMode { get; set; }
    }

    internal sealed class ApplyModeProfileLayoutResult
    {
        public bool Succeeded { get; set; }
        public string? FailureStage { get; set; }
        public int? NativeErrorCode { get; set; }
        public string? Detail { get; set; }
    }

    internal sealed class ApplyModeProfileResult
    {
        public bool Succeeded { get; set; }
        public string? AbortedAtStage { get; set; }
        public string? Detail { get; set; }
        public ApplyModeProfileLayoutResult? Layout { get; set; }
        public bool? Wallpaper { get; set; }
        public bool? CursorFollow { get; set; }
        public bool? EdgeCrossing { get; set; }
        public bool? LowPowerMode { get; set; }
    }

    /// <summary>
    /// Wire contract for the one-call mode-profile switch.
    /// </summary>
    internal static class ApplyModeProfileIpcContract
    {
        public const string MethodName = "ApplyModeProfile";
        private const int Version1 = 1;

        public static AirVisionCommand CreateCommand(string requestId, ApplyModeProfileCommand command)
        {
            if (string.IsNullOrWhiteSpace(requestId))
            {
                throw new ArgumentException("RequestId cannot be empty.", nameof(requestId));
            }

            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // WallpaperFileName is left out of this check, so a command that sets only a file name
            // is rejected.
            if (string.IsNullOrWhiteSpace(command.LayoutJson) &&
                command.Wallpaper == null &&
                command.CursorFollow == null &&
                command.EdgeCrossing == null &&
                command.LowPowerMode == null)
            {
                throw new ArgumentException("ApplyModeProfile command has no fields to apply.", nameof(command));
            }

            // Version and RequestId always come first, and each later key is added only when its
            // field was given, so an unset field is absent rather than null. Example: Wallpaper
            // "Off" plus CursorFollow true gives
            // {"Version":1,"RequestId":"r1","Wallpaper":"Off","CursorFollow":true}.
            var payload = new JObject
            {
                ["Version"] = Version1,
                ["RequestId"] = requestId
            };
            if (!string.IsNullOrWhiteSpace(command.LayoutJson))
            {
                // JRaw emits the text verbatim, so the layout goes out as a nested JSON value
                // rather than a quoted string.
                payload["Layout"] = new JRaw(command.LayoutJson!);
            }

            if (command.Wallpaper != null)
            {
                payload["Wallpaper"] = command.Wallpaper;
                // The comparison is ordinal, so "off" or "OFF" count as real modes and then need a
                // file name.
                if (!string.Equals(command.Wallpaper, "Off", StringComparison.Ordinal))
                {
                    if (string.IsNullOrWhiteSpace(command.WallpaperFileName))
                    {
                        throw new ArgumentException(
                            "WallpaperFileName is required for Wallpaper mode: " + command.Wallpaper,
                            nameof(command));
                    }

                    payload["WallpaperFileName"] = command.WallpaperFileName;
                }
            }

            if (command.CursorFollow.HasValue)
            {
                payload["CursorFollow"] = command.CursorFollow.Value;
            }

            if (command.EdgeCrossing.HasValue)
            {
                payload["EdgeCrossing"] = command.EdgeCrossing.Value;
            }

            if (command.LowPowerMode.HasValue)
            {
                payload["LowPowerMode"] = command.LowPowerMode.Value;
            }

            return new AirVisionCommand
            {
                Method = MethodName,
                Param = payload.ToString(Formatting.None)
            };
        }

        /// <summary>
        /// Returns true only when the envelope parses and has both a non-empty RequestId and a
        /// Result object. On blank or malformed input both outputs are null.
        /// </summary>
        public static bool TryParseResponse(
            string? param,
            out string requestId,
            out ApplyModeProfileResult result)
        {
            requestId = null!;
            result = null!;
            if (string.IsNullOrWhiteSpace(param))
            {
                return false;
            }

            try
            {
                var envelope = JObject.Parse(param);
                requestId = envelope.Value<string>("RequestId");
                // A missing Result key leaves result null, so the method returns false.
                result = envelope["Result"]?.ToObject<ApplyModeProfileResult>();
                return !string.IsNullOrEmpty(requestId) && result != null;
            }
            catch (JsonException)
            {
                // JsonException covers both parse errors and binding errors from ToObject, so any
                // bad shape ends up here.
                requestId = null;
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Reads only the RequestId from an inbound IPC progress/result payload.
        /// </summary>
        public static string? TryExtractRequestId(string? param)
        {
            if (string.IsNullOrWhiteSpace(param))
            {
                return null;
            }

            try
            {
                // Value<string> returns null when the key is absent, so a well-formed payload
                // without RequestId also yields null.
                return JObject.Parse(param!).Value<string>("RequestId");
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
