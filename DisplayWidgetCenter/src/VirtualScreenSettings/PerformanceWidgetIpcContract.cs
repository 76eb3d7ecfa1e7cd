/*
 * Builds the commands that turn the performance widget on or off, set its placement, and show or
 * hide a placement preview. Placement and preview both pass through ValidatePlacement before any
 * JSON is written, so an invalid placement throws instead of being sent. The enable command
 * carries a bare "1" or "0" rather than JSON.
 */
using DisplayIpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// Immutable widget placement contract.
    /// </summary>
    internal sealed class PerformanceWidgetPlacement
    {
        public const double DefaultScale = 1.0;

        public PerformanceWidgetPlacement(double x, double y, double scale = DefaultScale)
        {
            X = x;
            Y = y;
            Scale = scale;
        }

        public double X { get; }
        public double Y { get; }
        public double Scale { get; }

        /// <summary>
        /// Used in validation error messages to show all three values.
        /// </summary>
        public override string ToString()
        {
            return $"({X}, {Y}, scale {Scale})";
        }
    }

    internal static class PerformanceWidgetIpcContract
    {
        public const string SetEnabledMethodName = "SetWidgetEnabled";
        public const string SetPlacementMethodName = "SetWidgetPlacement";
        public const string SetPreviewMethodName = "SetWidgetPreview";
        /// <summary>
        /// These bounds are inclusive in ValidatePlacement, so a scale of exactly 0.1 or 5.0 is
        /// accepted.
        /// </summary>
        private const double MinScale = 0.1;
        private const double MaxScale = 5.0;

        public static AirVisionCommand CreateSetEnabledCommand(bool enabled)
        {
            // Param is plain text here, not a JSON object as in the other two commands.
            return new AirVisionCommand
            {
                Method = SetEnabledMethodName,
                Param = enabled ? "1" : "0"
            };
        }

        public static AirVisionCommand CreateSetPlacementCommand(
            PerformanceWidgetPlacement placement)
        {
            if (placement == null)
            {
                throw new ArgumentNullException(nameof(placement));
            }

            ValidatePlacement(placement);

            var payload = new JObject
            {
                ["X"] = placement.X,
                ["Y"] = placement.Y,
                ["Scale"] = placement.Scale
            };

            return new AirVisionCommand
            {
                Method = SetPlacementMethodName,
                Param = payload.ToString(Formatting.None)
            };
        }

        public static AirVisionCommand CreateSetPreviewCommand(
            PerformanceWidgetPlacement? placement)
        {
            // A null placement produces only {"Enabled":false} with no coordinates; otherwise
            // Enabled is true and X, Y and Scale are added.
            var payload = new JObject();
            if (placement == null)
            {
                payload["Enabled"] = false;
            }
            else
            {
                ValidatePlacement(placement);
                payload["Enabled"] = true;
                payload["X"] = placement.X;
                payload["Y"] = placement.Y;
                payload["Scale"] = placement.Scale;
            }

            return new AirVisionCommand
            {
                Method = SetPreviewMethodName,
                Param = payload.ToString(Formatting.None)
            };
        }

        /// <summary>
        /// X and Y only need to be finite. Scale has no separate infinity test because positive
        /// infinity fails the upper bound and negative infinity fails the lower one. NaN needs its
        /// own check since every comparison with NaN is false.
        /// </summary>
        private static void ValidatePlacement(PerformanceWidgetPlacement placement)
        {
            if (double.IsNaN(placement.X) ||
                double.IsInfinity(placement.X) ||
                double.IsNaN(placement.Y) ||
                double.IsInfinity(placement.Y))
            {
                throw new ArgumentException(
                    "Widget placement must be finite: " + placement,
                    nameof(placement));
            }

            if (double.IsNaN(placement.Scale) ||
                placement.Scale < MinScale ||
                placement.Scale > MaxScale)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(placement),
                    "Widget scale must be within 0.1 ~ 5.0: " + placement.Scale);
            }
        }
    }
}
