using System;
using System.IO;
using Newtonsoft.Json;
using Serilog;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// Tuning of the ADT pipeline, read once when the IMU service initialises: the head-tracking
    /// rate asked of the SDK, prediction, poll interval, axis remap and the Accela filter. A
    /// missing or unreadable file gives the defaults.
    /// </summary>
    public sealed class GameAssistAdtConfig
    {
        public static string FilePath { get; set; } = Path.Combine(CommonPathProvider.UserConfigFolderPath, "GameAssistAdtConfig.json");

        public int HeadTrackingFrequencyHz { get; set; } = 120;

        public double PredictionMs { get; set; } = 19.0;

        public int PredictorSampleCount { get; set; } = 4;

        public int PollIntervalUs { get; set; } = 8333;

        public GameAssistAxisRemapSettings AxisRemap { get; set; } = new GameAssistAxisRemapSettings();

        public GameAssistAccelaSettings Accela { get; set; } = new GameAssistAccelaSettings();

        public static GameAssistAdtConfig Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return JsonConvert.DeserializeObject<GameAssistAdtConfig>(File.ReadAllText(FilePath)) ?? new GameAssistAdtConfig();
            }
            catch (Exception ex)
            {
                Log.Warning("[GameAssistAdtConfig] Could not read {Path}, using defaults: {msg}", FilePath, ex.Message);
            }
            return new GameAssistAdtConfig();
        }
    }

    /// <summary>
    /// For each output slot (X, Y, Z, Pitch, Roll, Yaw), which input slot feeds it and whether it
    /// is on. By default each slot takes its own axis and only rotation is on.
    /// </summary>
    public sealed class GameAssistAxisRemapSettings
    {
        public int[] SourceAxis { get; set; } = { 0, 1, 2, 3, 4, 5 };

        public bool[] Enabled { get; set; } = { false, false, false, true, true, true };

        /// <summary>
        /// Arrays that are missing or not six long go back to the defaults; a source outside 0–5
        /// maps the slot to itself.
        /// </summary>
        public void Normalize()
        {
            if (SourceAxis == null || SourceAxis.Length != 6)
                SourceAxis = new[] { 0, 1, 2, 3, 4, 5 };
            if (Enabled == null || Enabled.Length != 6)
                Enabled = new[] { false, false, false, true, true, true };
            for (var i = 0; i < 6; i++)
                if (SourceAxis[i] < 0 || SourceAxis[i] > 5)
                    SourceAxis[i] = i;
        }
    }

    /// <summary>
    /// The Accela filter's smoothing and deadzone per slot (X, Y, Z, Pitch, Roll, Yaw).
    /// </summary>
    public sealed class GameAssistAccelaSettings
    {
        public float[] Smoothing { get; set; } = { 1f, 1f, 1f, 1.5f, 1.5f, 1.5f };

        public float[] Deadzone { get; set; } = { 0.1f, 0.1f, 0.1f, 0.03f, 0.03f, 0.03f };

        /// <summary>
        /// Arrays that are missing or not six long go back to the defaults; negative values
        /// become 0.
        /// </summary>
        public void Normalize()
        {
            if (Smoothing == null || Smoothing.Length != 6)
                Smoothing = new[] { 1f, 1f, 1f, 1.5f, 1.5f, 1.5f };
            if (Deadzone == null || Deadzone.Length != 6)
                Deadzone = new[] { 0.1f, 0.1f, 0.1f, 0.03f, 0.03f, 0.03f };
            for (var i = 0; i < 6; i++)
            {
                Smoothing[i] = Math.Max(0f, Smoothing[i]);
                Deadzone[i] = Math.Max(0f, Deadzone[i]);
            }
        }
    }
}
