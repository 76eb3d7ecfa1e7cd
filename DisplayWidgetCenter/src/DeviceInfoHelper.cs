/*
 * Keeps a list of device records, each a name, a series number and an upload date, as a JSON array
 * in DeviceInfo.json under the shared ProgramData UserConfig folder. Every operation first
 * resolves that path. Resolving creates the folder if needed, and copies a DeviceInfo.json from
 * the working directory's UserConfig folder when the shared file is missing. Loading writes an
 * empty array when no file exists and rebuilds a file that holds just null. Reads go through
 * Newtonsoft.Json and writes through System.Text.Json. The check and add methods work on a list
 * the caller has already loaded, and adding saves the whole list at once.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace DisplayWidgetCenter
{
    public class DeviceInfoHelper
    {
        /// <summary>
        /// These three properties are what each record stores, and their names are the JSON keys
        /// that both serializers read and write.
        /// </summary>
        public string DeviceName { get; set; }
        public string SeriesNumber { get; set; }
        public string UploadDate { get; set; }

        /// <summary>
        /// The parameterless constructor gives the deserializer an empty record to fill through the
        /// setters.
        /// </summary>
        public DeviceInfoHelper()
        {
        }
        public DeviceInfoHelper(string devicename, string seriesnumber, string uploaddate)
        {
            this.DeviceName = devicename;
            this.SeriesNumber = seriesnumber;
            this.UploadDate = uploaddate;
        }

        /// <summary>
        /// Returns the ProgramData path whether or not the folder creation or the copy succeeded,
        /// so callers test for the file themselves.
        /// </summary>
        private static string GetDeviceInfoFilePath()
        {
            // The working-directory file is only a source for the copy into ProgramData and is
            // never read directly.
            string path = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"), "DeviceInfo.json");

            // 获取公共 DeviceInfo.json 的路径
            var commonUserConfigFolder = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string commonActivatedPath = Path.Combine(commonUserConfigFolder, "DeviceInfo.json");

            // 确保 ProgramData 下的目录存在
            if (!Directory.Exists(commonUserConfigFolder))
            {
                try
                {
                    Directory.CreateDirectory(commonUserConfigFolder);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetUserConfigFilePath] CreateDirectory Error: {ex.ToString()}");
                }
            }

            // 如果 ProgramData 下已经有 DeviceInfo.json，直接返回该路径
            if (File.Exists(commonActivatedPath))
            {
                return commonActivatedPath;
            }

            // 如果 Programdata 下没有、但当前路径下有 DeviceInfo.json，复制到 Programdata 并返回该路径
            if (File.Exists(path))
            {
                try
                {
                    File.Copy(path, commonActivatedPath, true);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetUserConfigFilePath] Copy Error: {ex.ToString()}");
                }
            }

            return commonActivatedPath;
        }

        /// <summary>
        /// An empty list serializes as [], so the new file loads back as an empty list rather than
        /// null.
        /// </summary>
        private static List<DeviceInfoHelper> CreateDeviceInfoFile()
        {
            var deviceInfoList = new List<DeviceInfoHelper>();
            SaveDeviceInfoData(deviceInfoList);
            return deviceInfoList;
        }
        /// <summary>
        /// Path resolution copies the working-directory file whenever the shared one is missing, so
        /// a later load can bring a deleted file back from there.
        /// </summary>
        public static void DeleteDeviceInfoFile()
        {
            try
            {
                string path = GetDeviceInfoFilePath();
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DeleteDeviceInfoFile] Error: {ex.ToString()}");
            }
        }

        public static List<DeviceInfoHelper> LoadDeviceInfoData()
        {
            try
            {
                var deviceInfoList = new List<DeviceInfoHelper>();
                string path = GetDeviceInfoFilePath();
                if (!File.Exists(path))
                {
                    // The returned list is ignored, and the new file is read back below like any
                    // other.
                    CreateDeviceInfoFile();
                }

                string json = File.ReadAllText(path);
                // A file holding only the literal null, as written when SaveDeviceInfoData is
                // given a null list, is replaced by an empty array, so this path returns an empty
                // list.
                if (json == "null")
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    CreateDeviceInfoFile();
                    json = File.ReadAllText(path);
                }

                return JsonConvert.DeserializeObject<List<DeviceInfoHelper>>(json);
            }
            catch (Exception ex)
            {
                // Any read or parse failure yields null, so callers must handle null as well as an
                // empty list.
                Log.Error($"[DisplayWidgetCenter::LoadDeviceInfoData] Error: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Overwrites the whole file with the given list. Failures are only logged, so the caller
        /// cannot tell that the save did not happen.
        /// </summary>
        public static void SaveDeviceInfoData(List<DeviceInfoHelper> deviceInfoList)
        {
            try
            {
                string path = GetDeviceInfoFilePath();
                // 将对象编码成字符串

                string encodedString = System.Text.Json.JsonSerializer.Serialize(deviceInfoList);

                // 将编码后的字符串写入文件

                File.WriteAllText(path, encodedString);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SaveDeviceInfoData] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Adds without checking for duplicates, changing the caller's list in place and then
        /// saving it. The list must not be null.
        /// </summary>
        public List<DeviceInfoHelper> AddDeviceInfo(List<DeviceInfoHelper> deviceInfoList, string devicename, string seriesnumber, string uploaddate)
        {
            deviceInfoList.Add(new DeviceInfoHelper(devicename, seriesnumber, uploaddate));
            SaveDeviceInfoData(deviceInfoList);
            return deviceInfoList;
        }

        /// <summary>
        /// A match needs both the name and the series number to be equal by ordinal string
        /// comparison. The upload date is ignored, and a null list counts as no match.
        /// </summary>
        public bool CheckIfDeviceExists(List<DeviceInfoHelper> deviceInfoList, string deviceName, string seriesnumber)
        {
            if (deviceInfoList == null)
            {
                return false;
            }
            foreach (var deviceInfo in deviceInfoList)
            {
                if (deviceInfo.DeviceName == deviceName && deviceInfo.SeriesNumber == seriesnumber)
                {
                    return true; // 发现匹配的设备
                }
            }
            return false; // 未找到匹配的设备
        }

    }
}
