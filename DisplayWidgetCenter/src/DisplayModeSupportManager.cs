/*
 * Loads per-product-line display mode capability lists from JSON files, narrows them with
 * per-model capability settings, and caches them by model name for later mode lookups.
 * GetGeneralDisplayModeSupportSettings picks the file through GetModeCapFilePath and deserializes
 * it. It then applies UpdateDisplayModeSupportStatusByDeviceCapabilityConfig and stores the result
 * in DeviceCapDictionary. The lookup methods read only from that static cache, so a model has to
 * be loaded before GetAllModeCapabilityByModelName or GetSpecificModeCapability can return
 * anything but null. Every public entry point catches its own exceptions, logs them and returns a
 * default value instead of throwing.
 */
using System;
using System.Collections.Generic;

using System.Windows.Controls;
using System.Windows.Documents;

using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Static container that holds all state in the shared DeviceCapDictionary, keyed by model
    /// name. Loading writes it, ClearDeviceCapDictionary empties it, and the getters only read it.
    /// Only element [0] of each cached list is ever consulted by the code here.
    /// </summary>
    public class DisplayModeSupportManager
    {
        // Modelname : All Mode
        public static Dictionary<string, List<MainData>> DeviceCapDictionary = new Dictionary<string, List<MainData>>();


        /// <summary>
        /// Root object of one entry in the capability JSON array; System.Text.Json matches these
        /// property names case-sensitively by default.
        /// </summary>
        public class MainData
        {
            public FileInfo FileInfo { get; set; }
            public List<ModeCapability> ModeCapabilities { get; set; }
        }

        /// <summary>
        /// Inside this class the name FileInfo resolves to this nested type rather than
        /// System.IO.FileInfo, so code here that needs the file-system type must fully qualify it.
        /// </summary>
        public class FileInfo
        {
            public string Series { get; set; }
            public string Version { get; set; }
        }

        /// <summary>
        /// Every setting is a string, so under default System.Text.Json options the JSON must hold
        /// quoted values; a bare number for any field makes deserialization throw. The value "na"
        /// is what the override step writes to mark a setting as unavailable for a model.
        /// </summary>
        public class ModeCapability
        {
            public string ModeIndex { get; set; }
            public string ModeName { get; set; }
            public string DefaultMode { get; set; }

            public string Brightness { get; set; }
            public string Contrast { get; set; }
            public string Saturation { get; set; }
            public string Hue { get; set; }
            public string OverDrive { get; set; }
            public string ShadowBoost { get; set; }
            public string Sharpness { get; set; }
            public string ASCR { get; set; }

            public string Gamma { get; set; }
            public string BlueLightFilter { get; set; }
            public string ColorTemperature { get; set; }

            public string RedGain { get; set; }
            public string GreenGain { get; set; }
            public string BlueGain { get; set; }
            public string RedOffset { get; set; }
            public string GreenOffset { get; set; }
            public string BlueOffset { get; set; }

            public string SixAxisSaturationR { get; set; }
            public string SixAxisSaturationG { get; set; }
            public string SixAxisSaturationB { get; set; }
            public string SixAxisSaturationC { get; set; }
            public string SixAxisSaturationM { get; set; }
            public string SixAxisSaturationY { get; set; }

            public string DynamicDimming { get; set; }

            public string Rotation { get; set; }

            public string InputRange { get; set; }
            public string BlackSignal { get; set; }
            public string BlackBacklight { get; set; }
        }

        /// <summary>
        /// Returns an empty list when the file can't be read or parsed, because the exception is
        /// caught after output still holds its initial empty list. If the JSON text is literally
        /// null, Deserialize returns null, the Count check throws, and the method returns that
        /// null.
        /// </summary>
        public static List<MainData> GetGeneralDisplayModeSupportSettings(string modelName)
        {
            var output = new List<MainData>();
            try
            {
                // The product line derived from the model name selects which file is read, so
                // every model of one line starts from the same capability list before per-model
                // overrides.
                output = JsonSerializer.Deserialize<List<MainData>>(File.ReadAllText(GetModeCapFilePath(Utils.GetProductLine(modelName))));
                // An empty array is returned as-is but is neither overridden nor cached, so later
                // lookups for this model still return null.
                if (output.Count > 0)
                {
                    UpdateDisplayModeSupportStatusByDeviceCapabilityConfig(modelName, output);
                    // Overrides are applied before caching, and the same list instance is both
                    // stored and returned, so any later edit by a caller also changes the cached
                    // data.
                    AddDeviceData(modelName, output);
                }

            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadDisplayMode] Error: {ex.ToString()}");
            }
            return output;
        }

        /// <summary>
        /// Maps a product line to a file name without extension inside an AppConfig folder under
        /// the current working directory, so the result depends on the process's working directory
        /// rather than the executable's location.
        /// </summary>
        private static string GetModeCapFilePath(ProductLine productLine)
        {
            // The folder is created when absent, which means a first run produces an empty
            // AppConfig folder and the subsequent read fails and is logged.
            var folderPath = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "AppConfig");
            var filePath = string.Empty;
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Any product line other than these four leaves filePath as string.Empty.
            switch (productLine)
            {
                case ProductLine.Gaming:
                    filePath = System.IO.Path.Combine(folderPath, "DisplayModeCapability_Gaming");
                    break;
                case ProductLine.MainStream:
                    filePath = System.IO.Path.Combine(folderPath, "DisplayModeCapability_MainStream");
                    break;
                case ProductLine.Portable:
                    filePath = System.IO.Path.Combine(folderPath, "DisplayModeCapability_Portable");
                    break;
                case ProductLine.ProArt:
                    filePath = System.IO.Path.Combine(folderPath, "DisplayModeCapability_ProArt");
                    break;
            }
            var file = File.Exists(filePath);

            return filePath;
        }

        /// <summary>
        /// Empties the cache so that every model must be loaded again through
        /// GetGeneralDisplayModeSupportSettings before lookups succeed.
        /// </summary>
        public static void ClearDeviceCapDictionary()
        {
            if (DeviceCapDictionary.Count > 0)
            {
                DeviceCapDictionary.Clear();
            }
        }

        /// <summary>
        /// Indexer assignment replaces any list already cached under the same model name instead of
        /// throwing on duplicates.
        /// </summary>
        public static void AddDeviceData(string modelName, List<MainData> allModeCap)
        {
            DeviceCapDictionary[modelName] = allModeCap;
        }

        /// <summary>
        /// Forces a setting to "na" in every mode of the first MainData whenever a capability
        /// config entry for this model marks it "na". It only ever writes "na" and never restores a
        /// value. Comparisons are ordinal and case-sensitive, so "NA" has no effect. If an
        /// exception is thrown, changes made before it remain, and the rest are skipped and logged.
        /// </summary>
        public static void UpdateDisplayModeSupportStatusByDeviceCapabilityConfig(string modeName, List<MainData> displayModeList)
        {
            try
            {
                // All entries whose ModelName equals the argument are applied in turn, so
                // duplicates combine. If one entry marks Brightness "na" and another marks Gamma
                // "na", both fields end up "na".
                foreach (CapabilityConfigManager capItem in CapabilityConfigManager.AllCapConfigList)
                {
                    if (capItem.ModelName != modeName)
                    {
                        continue;
                    }
                    
                    // Each block below follows the same pattern for one field name; a field added
                    // to ModeCapability is not overridden until a matching block is added here.
                    if (capItem.Brightness == "na")
                    {
                        // Only displayModeList[0] is changed; any further MainData entries in the
                        // file keep their original values.
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Brightness = "na";
                        }
                    }
                    if (capItem.Contrast == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Contrast = "na";
                        }
                    }
                    if (capItem.Saturation == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Saturation = "na";
                        }
                    }
                    if (capItem.Hue == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Hue = "na";
                        }
                    }
                    if (capItem.OverDrive == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.OverDrive = "na";
                        }
                    }
                    if (capItem.ShadowBoost == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.ShadowBoost = "na";
                        }
                    }
                    if (capItem.Sharpness == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Sharpness = "na";
                        }
                    }
                    if (capItem.ASCR == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.ASCR = "na";
                        } 
                    }
                    if (capItem.Gamma == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Gamma = "na";
                        }
                    }
                    if (capItem.BlueLightFilter == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.BlueLightFilter = "na";
                        }
                    }
                    if (capItem.ColorTemperature == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.ColorTemperature = "na";
                        }
                    }
                    if (capItem.RedGain == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.RedGain = "na";
                        }
                    }
                    if (capItem.GreenGain == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.GreenGain = "na";
                        }
                    }
                    if (capItem.BlueGain == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.BlueGain = "na";
                        }
                    }
                    if (capItem.RedOffset == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.RedOffset = "na";
                        }
                    }
                    if (capItem.GreenOffset == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.GreenOffset = "na";
                        }
                    }
                    if (capItem.BlueOffset == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.BlueOffset = "na";
                        }
                    }
                    if (capItem.SixAxisSaturationR == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.SixAxisSaturationR = "na";
                        }
                    }
                    if (capItem.SixAxisSaturationG == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.SixAxisSaturationG = "na";
                        }
                    }
                    if (capItem.SixAxisSaturationB == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.SixAxisSaturationB = "na";
                        }
                    }
                    if (capItem.SixAxisSaturationC == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.SixAxisSaturationC = "na";
                        }
                    }
                    if (capItem.SixAxisSaturationM == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.SixAxisSaturationM = "na";
                        }
                    }
                    if (capItem.SixAxisSaturationY == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.SixAxisSaturationY = "na";
                        }
                    }
                    if (capItem.DynamicDimming == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.DynamicDimming = "na";
                        }
                    }
                    if (capItem.Rotation == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.Rotation = "na";
                        }
                    }
                    if (capItem.InputRange == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.InputRange = "na";
                        }
                    }
                    if (capItem.BlackSignal == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.BlackSignal = "na";
                        }
                    }
                    if (capItem.BlackBacklight == "na")
                    {
                        foreach (var mode in displayModeList[0].ModeCapabilities)
                        {
                            mode.BlackBacklight = "na";
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UpdateDisplayModeSupportStatusByDeviceCapabilityConfig] Error: {ex.ToString()}");
            }

            
           
        }

        /// <summary>
        /// Returns the cached list object itself, or null when the model was never loaded, was
        /// loaded from an empty file, or the cache was cleared.
        /// </summary>
        public static List<MainData> GetAllModeCapabilityByModelName(string modelName)
        {
            try
            {
                // The field is initialized at declaration and only cleared elsewhere, so this
                // branch is reached only if other code assigns null to it.
                if (DeviceCapDictionary == null)
                {
                    return null;
                }
                if (DeviceCapDictionary.TryGetValue(modelName, out var value))
                {
                    Log.Information($"[DisplayWidgetCenter::GetModeCapabilityByModelName] Get All Mode Capability List: {modelName}");
                    return value;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetAllModeCapabilityByModelName] Error: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Dispatches by product line because the two branches compare mode indexes in different
        /// formats: ProArt uses hexadecimal strings, and the other lines use parsed integers. Any
        /// other product line yields null. Utils.GetProductLine may run up to four times per call.
        /// </summary>
        public static ModeCapability GetSpecificModeCapability(string modelName, uint modeIndex)
        {
            try
            {
                if (DeviceCapDictionary == null)
                {
                    return null;
                }
                if (Utils.GetProductLine(modelName) == ProductLine.ProArt)
                {
                    return GetProArtSpecificModeCapability(modelName, modeIndex);
                }
                else if (Utils.GetProductLine(modelName) == ProductLine.Gaming ||
                    Utils.GetProductLine(modelName) == ProductLine.MainStream ||
                    Utils.GetProductLine(modelName) == ProductLine.Portable)
                {
                    return GetNonProArtSpecificModeCapability(modelName, modeIndex);
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetSpecificModeCapability] Error: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Returns the first mode in the cached list whose ModeIndex string exactly equals the hex
        /// text of modeIndex, or null if the model isn't cached or no mode matches.
        /// </summary>
        private static ModeCapability GetProArtSpecificModeCapability(string modelName, uint modeIndex)
        {
            try
            {
                // Matching is an exact string comparison, so the JSON must write indexes as
                // uppercase hex with at least four digits. For example, 10 becomes "000A", and "A"
                // or "000a" would never match.
                string modeIndexString = ConvertUintToString(modeIndex);

                if (DeviceCapDictionary.TryGetValue(modelName, out var value))
                {
                    // Throws when the cached list is empty, and the catch turns that into a null
                    // result; this can't occur through the loader, which never caches an empty
                    // list.
                    foreach (var mode in value[0].ModeCapabilities)
                    {
                        if (modeIndexString == mode.ModeIndex)
                        {
                            Log.Information($"[DisplayWidgetCenter::GetProArtSpecificModeCapability] Get One Mode Capability: {modelName}");
                            return mode;
                        }
                    }
                }
                return null;
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetProArtSpecificModeCapability] Error: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Returns the first mode whose ModeIndex, read as a decimal integer, equals modeIndex,
        /// after remapping 10 to 3. A request for 10 therefore returns the mode whose ModeIndex is
        /// "3".
        /// </summary>
        private static ModeCapability GetNonProArtSpecificModeCapability(string modelName, uint modeIndex)
        {
            try
            {
                // Mapping MPRT Off Index : 10 -> Off : 3
                if (modeIndex == 10u)
                {
                    modeIndex = 3u;
                }

                // An unloaded model falls through to null without any log entry, unlike a parse
                // failure, which is logged as an error.
                if (DeviceCapDictionary.TryGetValue(modelName, out var value))
                {
                    foreach (var mode in value[0].ModeCapabilities)
                    {
                        // int.Parse runs on each mode in order until one matches, so a null or
                        // non-numeric ModeIndex before the wanted entry throws and ends the search
                        // with null. The int and uint operands are both widened to long, so a
                        // negative ModeIndex simply never matches.
                        if (int.Parse(mode.ModeIndex) == modeIndex)
                        {
                            Log.Information($"[DisplayWidgetCenter::GetNonProArtSpecificModeCapability] Get One Mode Capability: {modelName}");
                            return mode;
                        }
                    }
                }
                return null;
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetNonProArtSpecificModeCapability] Error: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Formats the index as uppercase hexadecimal padded to at least four digits. For example,
        /// 255 gives "00FF", 4095 gives "0FFF" and 70000 gives "11170".
        /// </summary>
        private static string ConvertUintToString(uint value)
        {
            // 4095 is 0xFFF, the largest value with fewer than four hex digits, so only values up
            // to it take the zero-padded branch.
            if (value <= 4095)
            {
                return value.ToString("X4");
            }
            else
            {
                return value.ToString("X");
            }
        }
    }
}
