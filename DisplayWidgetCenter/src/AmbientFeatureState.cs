using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Last reported on/off state of a monitor's ambient-light and rapid-rendering features, one
    /// entry per serial number, kept in UserConfig\AmbientFeatureState.json under the program's
    /// ProgramData folder. A state of -1 means it was never reported.
    /// </summary>
    public class AmbientFeatureState
    {
        public string SerialNumber { get; set; }
        public string ModelName { get; set; }

        public int AmbientBrightnessState { get; set; } = -1;
        public DateTime? AmbientBrightnessStateChangedUtc { get; set; }
        public string VCPSourceAmbientBrightness { get; set; }

        public int AmbientColorTempState { get; set; } = -1;
        public DateTime? AmbientColorTempStateChangedUtc { get; set; }
        public string VCPSourceAmbientColorTemp { get; set; }

        public int RapidRenderingState { get; set; } = -1;
        public DateTime? RapidRenderingStateChangedUtc { get; set; }

        private static string GetFilePath()
        {
            string folderPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return Path.Combine(folderPath, "AmbientFeatureState.json");
        }

        /// <summary>
        /// The stored entries; an empty list when there is no file yet, null when it cannot be read.
        /// </summary>
        public static List<AmbientFeatureState> LoadAmbientFeatureStateData()
        {
            try
            {
                string filePath = GetFilePath();
                if (!File.Exists(filePath))
                {
                    return new List<AmbientFeatureState>();
                }
                return JsonSerializer.Deserialize<List<AmbientFeatureState>>(File.ReadAllText(filePath));
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadAmbientFeatureStateData] Error: {ex}");
                return null;
            }
        }

        public static void SaveAmbientFeatureStateData(List<AmbientFeatureState> stateList)
        {
            try
            {
                File.WriteAllText(GetFilePath(), JsonSerializer.Serialize(stateList));
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SaveAmbientFeatureStateData] Error: {ex}");
            }
        }

        /// <summary>
        /// The entry for serialNumber, or a new unreported one added to the list. The model name is
        /// refreshed either way.
        /// </summary>
        public static AmbientFeatureState FindOrCreateBySerialNumber(List<AmbientFeatureState> stateList, string serialNumber, string modelName)
        {
            AmbientFeatureState state = stateList.FirstOrDefault(item => item.SerialNumber == serialNumber);
            if (state == null)
            {
                state = new AmbientFeatureState { SerialNumber = serialNumber };
                stateList.Add(state);
            }
            state.ModelName = modelName;
            return state;
        }
    }
}
