/*
 * Keeps a per-display record of model, serial, firmware version and capability string, persisted
 * as a JSON array in a UserConfig folder under the shared program-data path. LoadCapabilityData
 * reads the list, creating a one-entry file when none exists. Callers then query the list in
 * memory by model name plus serial number, and pass it back to the add and update methods, which
 * change it and rewrite the whole file through SaveCapabilityData. Every path goes through
 * GetCapabilityFilePath, which first moves an older file from the working directory into the new
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Serilog;

namespace DisplayWidgetCenter;

/// <summary>
/// One instance is one list entry; the lookup and persistence members take the list as a parameter
/// instead of keeping it in fields.
/// </summary>
public class CapabilityManager
{
    /// <summary>
    /// Set to the list's Count at insertion time, so it matches the entry's position only while
    /// entries are appended and never removed.
    /// </summary>
    public int Index { get; set; }
    public string? ModelName { get; set; }
    public string? FWVersion { get; set; }
    public string? SeriesNumber { get; set; }
    public string? CapabilityString { get; set; }

    public CapabilityManager()
    {
    }

    public CapabilityManager(int index, string? modelname, string? fwversion, string? seriesnumber, string? capabilitystring)
    {
        Index = index;
        ModelName = modelname;
        FWVersion = fwversion;
        SeriesNumber = seriesnumber;
        CapabilityString = capabilitystring;
    }

    /// <summary>
    /// Returns the new-location path even when that file does not exist yet or the migration
    /// failed, leaving the caller to create it.
    /// </summary>
    private static string GetCapabilityFilePath()
    {
        // The old config file
        string oldFilePath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"), "CapabilityData.json");
        string newFolderPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
        string newFilePath = Path.Combine(newFolderPath, "CapabilityData.json");

        // If the folder cannot be created, the error is only logged, and a later read or write of
        // the file fails in the caller.
        if(!Directory.Exists(newFolderPath))
        {
            try
            {
                Directory.CreateDirectory(newFolderPath);
            }
            catch(Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::{nameof(GetCapabilityFilePath)}] CreateDirectory Error: " + ex.ToString());
            }
        }

        // If the config file is already in the new folder, use it
        if(File.Exists(newFilePath))
        {
            return newFilePath;
        }

        // If file at old path exists while not in new path, copy it to the new path
        if(File.Exists(oldFilePath))
        {
            // Runs only when the new file is absent, so the overwrite flag never replaces existing
            // data in the new folder; the old file stays where it is.
            try
            {
                File.Copy(oldFilePath, newFilePath, true);
            }
            catch(Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::{nameof(GetCapabilityFilePath)}] Copy Error: " + ex.ToString());
            }
        }

        // Return the file path in the new folder
        return newFilePath;
    }

    /// <summary>
    /// Seeds the file with one placeholder entry whose fields hold literal labels, so a real
    /// display only matches it if its model and serial equal those labels.
    /// </summary>
    private static List<CapabilityManager> CreateCapabilityFile()
    {
        var tempCapabilityList = new List<CapabilityManager>()
        {
            new CapabilityManager(0, "ModelName", "FWVersion", "SeriesNumber", "Capability"),
        };
        SaveCapabilityData(tempCapabilityList);
        return tempCapabilityList;
    }

    /// <summary>
    /// Returns the deserialized list, or null when reading, creating or parsing fails, so callers
    /// must handle null as well as an empty list.
    /// </summary>
    public static List<CapabilityManager> LoadCapabilityData()
    {
        try
        {
            var capabilityList = new List<CapabilityManager>();
            string filePath = GetCapabilityFilePath();
            // A missing file is replaced by the placeholder file before reading, so a first run
            // yields a one-entry list instead of an error.
            if(!File.Exists(filePath))
            {
                CreateCapabilityFile();
            }
            string jsonString = File.ReadAllText(filePath);
            // Serializing a null list writes the JSON literal null; that content is replaced with
            // the placeholder file rather than deserialized to a null list.
            if(jsonString == "null")
            {
                if(File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                CreateCapabilityFile();
                jsonString = File.ReadAllText(filePath);
            }
            capabilityList = JsonSerializer.Deserialize<List<CapabilityManager>>(jsonString);
            return capabilityList;

        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(LoadCapabilityData)}] Error: " + e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Rewrites the whole file from the given list each time, so the last caller to save wins;
    /// failures are logged and not reported to the caller.
    /// </summary>
    public static void SaveCapabilityData(List<CapabilityManager> capabilityList)
    {
        try
        {
            string filePath = GetCapabilityFilePath();
            string jsonString = JsonSerializer.Serialize(capabilityList);
            File.WriteAllText(filePath, jsonString);
        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(SaveCapabilityData)}] Error: " + e.ToString());
            return;
        }
    }

    /// <summary>
    /// Returns true if any entry with the same model and serial has a different firmware string,
    /// and false when no entry matches, so an unknown display never counts as changed; check
    /// IsModelInCapList first.
    /// </summary>
    public bool IsFWVersionChanged(List<CapabilityManager> capabilityList, string modelName, string fwversion, string seriesNumber)
    {
        try
        {
            foreach(var device in capabilityList)
            {
                if(device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                {
                    if(device.FWVersion != fwversion)
                    {
                        return true;
                    }
                }
            }
            return false;

        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(IsFWVersionChanged)}] Error: " + e.ToString());
            return false;
        }
    }

    /// <summary>
    /// Matching uses exact, case-sensitive string equality on model name and serial number;
    /// firmware is ignored.
    /// </summary>
    public static bool IsModelInCapList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber)
    {
        try
        {
            foreach(var device in capabilityList)
            {

                if(device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                {
                    return true;
                }
            }
            return false;

        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(IsModelInCapList)}] Error: " + e.ToString());
            return false;
        }
    }

    /// <summary>
    /// Returns a new builder over the first matching entry's capability string, or null when
    /// nothing matches or the list is null.
    /// </summary>
    public static StringBuilder GetCapabilityStringFromList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber)
    {
        try
        {
            foreach(var device in capabilityList)
            {
                if(device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                {
                    return new StringBuilder(device.CapabilityString);
                }
            }
            return null;

        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(GetCapabilityStringFromList)}] Error: " + e.ToString());
            return null;
        }
    }

    public static string GetFWVersionFromList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber)
    {
        try
        {
            foreach(var device in capabilityList)
            {
                if(device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                {
                    // A matching entry with a null firmware value throws here; the catch below
                    // logs it and the method returns null.
                    return device.FWVersion.ToString();
                }
            }
            return null;

        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(GetFWVersionFromList)}] Error: " + e.ToString());
            return null;
        }
    }

    public List<CapabilityManager> AddDeviceCapabilityToList(List<CapabilityManager> capabilityList,
                                                             string modelName, string fwversion,
                                                             string seriesNumber, string capabilityString)
    {
        try
        {
            // Appends without checking for an existing entry, so adding the same display twice
            // leaves duplicates; with only the placeholder present the new entry gets Index 1.
            capabilityList.Add(new CapabilityManager(capabilityList.Count, modelName, fwversion, seriesNumber, capabilityString));
            SaveCapabilityData(capabilityList);
            return capabilityList;
        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(AddDeviceCapabilityToList)}] Error: " + e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Updates every entry matching model and serial, not just the first, and saves even when
    /// nothing matched.
    /// </summary>
    public List<CapabilityManager> UpdateDeviceFWVersionAndCapabilityToList(List<CapabilityManager> capabilityList, string modelName, string fwversion, string seriesNumber, string capabilityString)
    {
        try
        {
            foreach(var device in capabilityList)
            {
                if(device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                {
                    device.FWVersion = fwversion;
                    device.CapabilityString = capabilityString;
                }
            }
            SaveCapabilityData(capabilityList);
            return capabilityList;
        }
        catch(Exception e)
        {
            Log.Error("[DisplayWidgetCenter::UpdateDeviceCapabilityToList] Error: " + e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Parameter order differs from the combined update above: serial number comes before firmware
    /// version here.
    /// </summary>
    public List<CapabilityManager> UpdateDeviceFWVersionToList(List<CapabilityManager> capabilityList, string modelName, string seriesNumber, string fwversion)
    {
        try
        {
            foreach(var device in capabilityList)
            {
                if(device.ModelName == modelName && device.SeriesNumber == seriesNumber)
                {
                    device.FWVersion = fwversion;
                }
            }
            SaveCapabilityData(capabilityList);
            return capabilityList;
        }
        catch(Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::{nameof(UpdateDeviceFWVersionToList)}] Error: " + e.ToString());
            return null;
        }
    }
}
