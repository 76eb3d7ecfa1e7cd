/*
 * Keeps a list of device records (name, series number, upload date) as a JSON array in
 * UserConfig/DeviceInfo.json. LoadDeviceInfoData makes sure the file exists and holds a list
 * before it deserializes it with Newtonsoft.Json. SaveDeviceInfoData serializes with
 * System.Text.Json and overwrites the whole file. AddDeviceInfo appends a record and saves, and
 * CheckIfDeviceExists looks up a record by name and series number. Both serializers map the three
 * public properties by name, so a record written by one is read back by the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Serilog;
using System.Diagnostics.PerformanceData;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The same type is both the stored record and the holder of the store operations; the instance
    /// methods do not read the instance's own properties.
    /// </summary>
    public class DeviceInfoHelper
    {
        public string DeviceName { get; set; }
        public string SeriesNumber { get; set; }
        public string UploadDate { get; set; }

        /// <summary>
        /// A parameterless constructor that Newtonsoft.Json can use to create each record while
        /// deserializing.
        /// </summary>
        public DeviceInfoHelper()
        {
        }
        public DeviceInfoHelper(string devicename, string seriesnumber, string uploaddate)
        {
            DeviceName = devicename;
            SeriesNumber = seriesnumber;
            UploadDate = uploaddate;
        }

        /// <summary>
        /// The path is built from the process working directory, not the executable's location, so
        /// it changes with the directory the process was started from. The UserConfig directory is
        /// created on every call if missing, but the JSON file itself is not.
        /// </summary>
        static string GetDeviceInfoFilePath()
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            string configDirectory = Path.Combine(currentDirectory, "UserConfig");
            String filePath = Path.Combine(configDirectory, "DeviceInfo.json");

            // Ensure the directory exists
            if (!Directory.Exists(configDirectory))
            { Directory.CreateDirectory(configDirectory); }
            return filePath;
        }

        /// <summary>
        /// Saving an empty list writes "[]", which deserializes to an empty list rather than null.
        /// </summary>
        private static List<DeviceInfoHelper> CreateDeviceInfoFile()
        {
            List<DeviceInfoHelper> deviceInfoList = new List<DeviceInfoHelper>();
            //如果沒有就創建json檔
            SaveDeviceInfoData(deviceInfoList);
            return deviceInfoList;
        }

        /// <summary>
        ///  Load DeviceInfo From JSON
        /// </summary>
        /// <returns></returns>
        public static List<DeviceInfoHelper> LoadDeviceInfoData()
        {
            // Any exception, whether from I/O or malformed JSON, is logged and turned into a null
            // return, so callers must check for null. CheckIfDeviceExists already treats null as
            // "not found".
            try
            {
                //宣告
                List<DeviceInfoHelper> deviceInfoList = new List<DeviceInfoHelper>();

                //取得路徑
                string filePath = GetDeviceInfoFilePath();
                // Creating the file first means ReadAllText below finds it. If that save fails, it
                // only logs, and the read then throws into the catch.
                if (!File.Exists(filePath))
                { CreateDeviceInfoFile();  }

                string jsonString = File.ReadAllText(filePath);
                // Saving a null list writes the text null, which would deserialize to a null list.
                // Only that exact text is reset to "[]".
                if (jsonString == "null")
                {
                    //重新設定檔案
                    if (File.Exists(filePath))
                    { File.Delete(filePath); }
                    CreateDeviceInfoFile();
                    jsonString = File.ReadAllText(filePath);
                }

                //導入設定資訊內容
                return JsonConvert.DeserializeObject<List<DeviceInfoHelper>>(jsonString);
            }
            // DeviceInfo.json 讀取失敗時回傳 null
            catch (Exception ex)
            { Log.Error("[DisplayWidgetCenter::LoadDeviceInfoData] Error: " + ex.ToString());  return null; }
        }

        /// <summary>
        ///  Save DeviceInfo To JSON
        /// </summary>
        /// <param name="deviceInfoList"></param>
        public static void SaveDeviceInfoData(List<DeviceInfoHelper> deviceInfoList)
        {
            // Errors are only logged. The caller gets no signal, and the file can then differ from
            // the list in memory.
            try
            {
                // 獲取路徑
                string filePath = GetDeviceInfoFilePath();

                //序列化為JSON字符串
                string jsonString = System.Text.Json.JsonSerializer.Serialize(deviceInfoList);

                // 将JSON字符串写入文件
                File.WriteAllText(filePath, jsonString);
            }
            catch (Exception ex)
            { Log.Error("[DisplayWidgetCenter::SaveDeviceInfoData] Error: " + ex.ToString()); }
        }

        /// <summary>
        /// Mutates and returns the same list it was given, and rewrites the whole file on each
        /// call. Duplicates are not rejected; CheckIfDeviceExists is the separate test for that. A
        /// null list throws here.
        /// </summary>
        public List<DeviceInfoHelper> AddDeviceInfo(List<DeviceInfoHelper> deviceInfoList, string devicename, string seriesnumber, string uploaddate)
        {
            deviceInfoList.Add(new DeviceInfoHelper(devicename, seriesnumber, uploaddate));
            DeviceInfoHelper.SaveDeviceInfoData(deviceInfoList);
            return deviceInfoList;
        }

        /// <summary>
        /// Both name and series number must match, using case-sensitive ordinal string equality;
        /// the upload date is ignored. For example, ("A","1") and ("A","2") count as different
        /// devices.
        /// </summary>
        public bool CheckIfDeviceExists(List<DeviceInfoHelper> deviceInfoList, string deviceName,string seriesnumber)
        {
            if (deviceInfoList == null)
            {
                return false;
            }

            foreach (DeviceInfoHelper deviceInfo in deviceInfoList)
            {
                if (deviceInfo.DeviceName == deviceName && deviceInfo.SeriesNumber == seriesnumber)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
