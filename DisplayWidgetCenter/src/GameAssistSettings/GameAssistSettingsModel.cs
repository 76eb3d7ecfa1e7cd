using System;
using System.IO;
using Newtonsoft.Json;
using Serilog;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// The game-assist choices the user makes on the head-tracking page, kept as JSON in the
    /// user's config folder. A missing or unreadable file gives the defaults.
    /// </summary>
    public sealed class GameAssistSettingsModel
    {
        /// <summary>The file Load and Save use.</summary>
        public static string FilePath { get; set; } = Path.Combine(CommonPathProvider.UserConfigFolderPath, "GameAssistSettings.json");

        public bool IMUEnabled { get; set; }

        public bool RecenterHotkeyEnabled { get; set; }

        public bool FreeTrackEnabled { get; set; }

        public bool AdtUdpOutputEnabled { get; set; }

        public int AdtUdpOutputPort { get; set; } = 4242;

        /// <summary>Index into the FreeTrack axes Pitch, Roll, Yaw.</summary>
        public int SelectedFTAxisIndex { get; set; }

        /// <summary>Sensitivity per FreeTrack axis (Pitch, Roll, Yaw); 1 leaves the axis as is.</summary>
        public float[] FreeTrackSensitivity { get; set; } = { 1f, 1f, 1f };

        public bool[] FreeTrackInvert { get; set; } = new bool[3];

        public static GameAssistSettingsModel Load()
        {
            var model = new GameAssistSettingsModel();
            try
            {
                if (File.Exists(FilePath))
                    model = JsonConvert.DeserializeObject<GameAssistSettingsModel>(File.ReadAllText(FilePath)) ?? model;
            }
            catch (Exception ex)
            {
                Log.Warning("[GameAssistSettingsModel] Could not read {Path}, using defaults: {msg}", FilePath, ex.Message);
                model = new GameAssistSettingsModel();
            }

            // The page indexes both arrays by SelectedFTAxisIndex, so they keep three slots.
            if (model.FreeTrackSensitivity == null || model.FreeTrackSensitivity.Length != 3)
                model.FreeTrackSensitivity = new[] { 1f, 1f, 1f };
            if (model.FreeTrackInvert == null || model.FreeTrackInvert.Length != 3)
                model.FreeTrackInvert = new bool[3];
            if (model.SelectedFTAxisIndex < 0 || model.SelectedFTAxisIndex > 2)
                model.SelectedFTAxisIndex = 0;
            return model;
        }

        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
            }
            catch (Exception ex)
            {
                Log.Error("[GameAssistSettingsModel::Save] " + ex);
            }
        }
    }
}
