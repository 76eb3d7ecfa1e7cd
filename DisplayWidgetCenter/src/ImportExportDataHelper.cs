using System.Text.Json.Serialization;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using Serilog;
using System.IO;
using System.IO.Pipes;
using static DisplayWidgetCenter.LanguageManager;
using System.Windows.Interop;
using Microsoft.Win32;

namespace DisplayWidgetCenter
{
    public class ImportExportDataHelper
    {
        public ImportExportDataHelper()
        {
        }

        /// <summary>
        /// A missing file, the literal text null, or any read or parse error all yield a new empty
        /// manager, so callers cannot tell them apart.
        /// </summary>
        public static ImportExportManager LoadUserModeSettingsFromFile(string filePath)
        {
            ImportExportManager userSetList = new ImportExportManager();
            try
            {
                // 檢查檔案是否存在
                if (!File.Exists(filePath))
                {
                    return userSetList;
                }

                // 讀取現有檔案內容
                string json = File.ReadAllText(filePath);
                if (json == "null")
                {
                    return userSetList;
                }

                // 返回此user mode json檔
                userSetList = System.Text.Json.JsonSerializer.Deserialize<ImportExportManager>(json);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LoadUserModeSettingsFromFile] Error: " + ex.ToString());
            }
            return userSetList;
        }

        /// <summary>
        /// Returns null both when the user cancels and when the dialog fails.
        /// </summary>
        public static string? GetUserSelectFilePath()
        {
            try
            {
                // 創建打開文件對話框
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*"  // 設置文件過濾器
                };

                // 顯示對話框
                // 如果用戶選擇了一個檔案
                if (openFileDialog.ShowDialog() == true)
                {
                    // 獲取選中的文件路徑
                    return openFileDialog.FileName;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetUserSelectFilePath] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Asks for a file to import. Null when the user cancels (key null) or when the file is not
        /// an export of this program (key names the message to show).
        /// </summary>
        public static string? GetUserSelectFilePath(out string? userSelectedKey)
        {
            userSelectedKey = null;
            string? filePath = GetUserSelectFilePath();
            if (filePath != null && !IsExportFile(ReadJsonFromFile(filePath)))
            {
                Log.Warning("[DisplayWidgetCenter::GetUserSelectFilePath] Not an export file: " + filePath);
                userSelectedKey = "ImportFileInvalid_String";
                return null;
            }
            return filePath;
        }

        /// <summary>
        /// An export is a JSON object naming its model: {"ModelName":..., "vcp":{...}} or the older
        /// list of settings (ImportExportManager's fields).
        /// </summary>
        public static bool IsExportFile(string? json)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(json ?? "");
                return document.RootElement.ValueKind == JsonValueKind.Object &&
                       document.RootElement.TryGetProperty("ModelName", out JsonElement model) &&
                       model.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(model.GetString());
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Called by ProfileNamesHelper when a model's saved profiles change. AppSyncPage shows the
        /// names, but reloads them each time its tab opens, so there is nobody to tell.
        /// </summary>
        public static void RaiseProfileCatalogChanged(string modelName)
        {
        }

        /// <summary>
        /// Keeps an imported file among the model's profiles (ProfileNamesHelper's folder), under
        /// the file's own name (.dwcp stays .dwcp, anything else becomes .json), replacing a profile
        /// of that name. Errors are logged only.
        /// </summary>
        public static void SaveImportedFileToProgramData(string json, string sourceFilePath, string modelName)
        {
            try
            {
                string folderPath = ProfileNamesHelper.GetDisplayProfileFolderPath(modelName);
                Directory.CreateDirectory(folderPath);
                string extension = string.Equals(Path.GetExtension(sourceFilePath), ".dwcp", StringComparison.OrdinalIgnoreCase) ? ".dwcp" : ".json";
                string profileName = ProfileNamesHelper.ToSafeFolderName(Path.GetFileNameWithoutExtension(sourceFilePath), "Imported");
                File.WriteAllText(Path.Combine(folderPath, profileName + extension), json);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SaveImportedFileToProgramData] Error: " + ex.ToString());
            }
        }

        public static string? ExportJsonToUserSelectFile(string modelName, string mode)
        {
            // Only asks for a destination; nothing is written here. The suggested name joins model
            // and mode, e.g. "ModelA" and "Standard" give ModelA_Standard.json.
            try
            {
                // 創建保存文件對話框
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*", // 過濾器
                    FileName = modelName + "_" + mode + ".json" // user可預設檔名
                };

                // 顯示對話框
                if (saveFileDialog.ShowDialog() == true)
                {
                    // 獲取user選擇的路徑
                    return saveFileDialog.FileName;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExportJsonToUserSelectFile] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Replaces any existing file. Errors are logged only, so the caller gets no sign that the
        /// write failed.
        /// </summary>
        public static void SaveJsonToFile(string modeSetJson, string filePath, string modelName, string displayMode)
        {
            // 寫入 JSON 檔
            try
            {
                // 寫入預設情境的目前設定值
                File.WriteAllText(filePath, modeSetJson);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SaveUserModeSettingsToFile] Error: " + ex.ToString());
            }
        }

        //以檔案路徑讀取檔案
        public static string? ReadJsonFromFile(string filePath)
        {
            // Returns null on any read failure, for example a missing or locked file.
            try
            {
                return File.ReadAllText(filePath);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ReadJsonFromFile] Error: " + ex.ToString());
                return null;
            }
        }
    }

    /// <summary>
    /// 顯示器與軟體匯入匯出相關資料結構
    /// </summary>
    public class ImportExportJsonData
    {
        public int Index { get; set; }
        public string? ModelName { get; set; }
        public int ProductLine { get; set; }
        public int DisplayMode { get; set; }

        /// <summary>
        /// The dictionary is stored under the JSON key "vcp"; the other properties use their
        /// declared names.
        /// </summary>
        [JsonPropertyName("vcp")]
        public Dictionary<string, string>? vcp { get; set; }
    }
}
