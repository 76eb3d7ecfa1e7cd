using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Local record of which monitors (model and serial number) were found registered, and
    /// whether that was checked online in this run of the program. Kept in
    /// UserConfig\ProductRegRecorder.json under the program's ProgramData folder. The flags are
    /// the strings "True" and "False", as DisplayManager writes them.
    /// </summary>
    public class ProductRegistrationRecorder
    {
        public string ModelName { get; set; }
        public string SN { get; set; }
        public string IsRegistered { get; set; }
        public string IsStatusChecked { get; set; }

        private static string GetFilePath()
        {
            string folderPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return Path.Combine(folderPath, "ProductRegRecorder.json");
        }

        private static void SaveRegRecorder(List<ProductRegistrationRecorder> regList)
        {
            try
            {
                File.WriteAllText(GetFilePath(), JsonSerializer.Serialize(regList));
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SaveRegRecorder] Error: {ex}");
            }
        }

        /// <summary>
        /// The stored records, or an empty list when there are none or the file cannot be read.
        /// </summary>
        public static List<ProductRegistrationRecorder> LoadRegRecorder()
        {
            try
            {
                string filePath = GetFilePath();
                if (File.Exists(filePath))
                {
                    return JsonSerializer.Deserialize<List<ProductRegistrationRecorder>>(File.ReadAllText(filePath)) ?? new List<ProductRegistrationRecorder>();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadRegRecorder] Error: {ex}");
            }
            return new List<ProductRegistrationRecorder>();
        }

        /// <summary>
        /// Marks every record unchecked, so the next product-list update asks the service again
        /// about each monitor not recorded as registered.
        /// </summary>
        public static void ResetRecorderCheckStatus(List<ProductRegistrationRecorder> regList)
        {
            foreach (var reg in regList)
            {
                reg.IsStatusChecked = "False";
            }
            SaveRegRecorder(regList);
        }

        public bool IsRegInRegList(List<ProductRegistrationRecorder> regList, string modelName, string serialNumber)
        {
            return regList.Any(reg => reg.ModelName == modelName && reg.SN == serialNumber);
        }

        public void AddRegToList(List<ProductRegistrationRecorder> regList, string modelName, string serialNumber, string isRegistered, string isStatusChecked)
        {
            regList.Add(new ProductRegistrationRecorder { ModelName = modelName, SN = serialNumber, IsRegistered = isRegistered, IsStatusChecked = isStatusChecked });
            SaveRegRecorder(regList);
        }

        public void UpdateRegList(List<ProductRegistrationRecorder> regList, string modelName, string serialNumber, string isRegistered, string isStatusChecked)
        {
            foreach (var reg in regList.Where(reg => reg.ModelName == modelName && reg.SN == serialNumber))
            {
                reg.IsRegistered = isRegistered;
                reg.IsStatusChecked = isStatusChecked;
            }
            SaveRegRecorder(regList);
        }
    }
}
