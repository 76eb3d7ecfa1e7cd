/*
 * Keeps a per-monitor cache of firmware version and capability string in a JSON file in a
 * UserConfig folder under the current working directory. Each CapabilityManager instance is one
 * record, and the list of records is what gets loaded, searched, changed and written back. Callers
 * load the list once with LoadCapabilityData and query it with lookups keyed on model name plus
 * series number. They pass the same list to the add or update methods, which change it in place
 * and immediately rewrite the whole file. Errors are logged and returned as false or null rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace DisplayWidgetCenter
{
    public class CapabilityManager
    {
        /// <summary>
        /// Position assigned when the record is added: AddDeviceCapabilityToList sets it to the
        /// list's count before insertion. No lookup here uses it as a key.
        /// </summary>
        public int Index { get; set; }
        public string? ModelName { get; set; }
        public string? FWVersion { get; set; }
        public string? SeriesNumber { get; set; }
        public string? CapabilityString { get; set; }

        /// <summary>
        /// Parameterless constructor that JsonSerializer uses to build records when reading the
        /// file, filling the public settable properties afterwards.
        /// </summary>
        public CapabilityManager()
        {
        }
        
        public CapabilityManager(int index, string? modelname, string? fwversion, string? seriesnumber, string capabilitystring)
        {
            Index = index;
            ModelName = modelname;
            FWVersion = fwversion;
            SeriesNumber = seriesnumber;
            CapabilityString = capabilitystring;
        }

        /// <summary>
        /// Resolves the path against the process's current working directory, not the executable's
        /// folder. It creates the UserConfig folder on demand so a later read or write does not
        /// fail on a missing directory. The file itself is not created here.
        /// </summary>
        private static string GetCapabilityFilePath()
        {
            string folderPath = Path.Combine(Directory.GetCurrentDirectory(), "UserConfig");
            string filePath = Path.Combine(folderPath, "CapabilityData.json");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return filePath;
        }

        /// <summary>
        /// Seeds a new file with a single placeholder record at index 0 and writes it out.
        /// LoadCapabilityData ignores the returned list and rereads the file instead.
        /// </summary>
        private static List<CapabilityManager> CreateCapabilityFile()
        {
            List<CapabilityManager> capabilityList = new List<CapabilityManager>
            {
                new CapabilityManager(0, "ModelName", "FWVersion", "SeriesNumber", "Capability"),
            };
            SaveCapabilityData(capabilityList);
            return capabilityList;
        }

        public static List<CapabilityManager> ?LoadCapabilityData()
        {
            try
            {
                List<CapabilityManager> capabilityList = new List<CapabilityManager> { };
                string filePath = GetCapabilityFilePath();
                if (!File.Exists(filePath))
                {
                    CreateCapabilityFile();
                }
                string jsonString = File.ReadAllText(filePath);
                // A file holding the literal JSON null, which is what serializing a null list
                // produces, would deserialize to null. It is therefore deleted and replaced by the
                // placeholder file before parsing.
                if (jsonString == "null")
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    CreateCapabilityFile();
                    jsonString = File.ReadAllText(filePath);
                }
                // Any read or parse failure, including malformed JSON, lands in the catch and
                // returns null. Callers must check for null before passing the list to the other
                // methods.
                return JsonSerializer.Deserialize<List<CapabilityManager>>(jsonString);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::LoadCapabilityData] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Serializes the whole list and overwrites the file each time. Failures are only logged,
        /// so the add and update methods cannot tell whether the write succeeded.
        /// </summary>
        public static void SaveCapabilityData(List<CapabilityManager> capabilityList)
        {
            try
            {
                string filePath = GetCapabilityFilePath();
                string json = JsonSerializer.Serialize(capabilityList);
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SaveCapabilityData] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns true only when a record with the same model name and series number holds a
        /// different firmware string. An unknown device also yields false, so IsModelInCapList is
        /// needed to tell the two cases apart. All comparisons are exact, case-sensitive string
        /// equality.
        /// </summary>
        public bool IsFWVersionChanged(List<CapabilityManager> capabilityList, string modelName, string fwversion, string seriesNumber)
        {
            try
            {
                foreach (var device in capabilityList)
                {
                    if (device.ModelName == modelName && device.SeriesNumber == seriesNumber && device.FWVersion != fwversion)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsFWVersionChanged] Error: " + ex.ToString());
                return false;
            }
        }

        public bool IsModelInCapList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber)
        {
            try
            {
                foreach (var device in capabilityList)
                {
                    if (device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsModelInCapList] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the first matching record's capability string wrapped in a new StringBuilder, or
        /// null when no record matches.
        /// </summary>
        public StringBuilder? GetCapabilityStringFromList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber)
        {
            try
            {
                foreach (var device in capabilityList)
                {
                    if (device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                    {
                        return new StringBuilder(device.CapabilityString);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetCapabilityStringFromList] Error: " + ex.ToString());
                return null;
            }
        }

        public string? GetFWVersionFromList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber)
        {
            try
            {
                foreach (var device in capabilityList)
                {
                    if (device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                    {
                        // A matching record whose FWVersion is null throws here and reaches the
                        // catch, giving the same null result as no match.
                        return device.FWVersion.ToString();
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetFWVersionFromList] Error: " + ex.ToString());
                return null;
            }
        }

        public List<CapabilityManager>? AddDeviceCapabilityToList(List<CapabilityManager> capabilityList, string modelName, string fwversion, string seriesNumber, string capabilityString)
        {
            try
            {
                // Appends without checking for an existing record with the same key, so duplicates
                // can build up. The index is the count before adding: a list holding only the
                // placeholder gives the new record index 1.
                capabilityList.Add(new CapabilityManager(capabilityList.Count, modelName, fwversion, seriesNumber, capabilityString));
                SaveCapabilityData(capabilityList);
                return capabilityList;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AddDeviceCapabilityToList] Error: " + ex.ToString());
                return null;
            }
        }

        public List<CapabilityManager>? UpdateDeviceFWVersionAndCapabilityToList(List<CapabilityManager> capabilityList, string modelName, string fwversion, string seriesNumber, string capabilityString)
        {
            try
            {
                // Every record matching the key is updated, not only the first. The file is
                // rewritten even when nothing matched.
                foreach (var device in capabilityList)
                {
                    if (device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                    {
                        device.FWVersion = fwversion;
                        device.CapabilityString = capabilityString;
                    }
                }
                SaveCapabilityData(capabilityList);
                return capabilityList;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::UpdateDeviceCapabilityToList] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Takes seriesNumber before fwversion, unlike UpdateDeviceFWVersionAndCapabilityToList, so
        /// arguments must follow this order. It otherwise behaves the same but leaves
        /// CapabilityString unchanged.
        /// </summary>
        public List<CapabilityManager>? UpdateDeviceFWVersionToList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber, string fwversion)
        {
            try
            {
                foreach (var device in capabilityList)
                {
                    if (device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                    {
                        device.FWVersion = fwversion;
                    }
                }
                SaveCapabilityData(capabilityList);
                return capabilityList;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::UpdateDeviceFWVersionToList] Error: " + ex.ToString());
                return null;
            }
        }

    }
}
