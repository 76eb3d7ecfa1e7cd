/*
 * Moves monitor settings between a connected display and a compact JSON document using VCP reads
 * and writes. Export walks the code list for a product line, reads each code with retries, and
 * serializes the supported codes as hex-key to decimal-string pairs, together with the model name.
 * Import runs in three steps: ParseJsonAndGetValues filters a JSON document down to one product
 * line's codes, ImportVCPSettingsFromDictionary writes them with per-code skip rules and read-back
 * checks, and ReImportBLFInteractiveSettingsFromDictionary then rewrites 0x10 and 0x1A. The
 * isColorTempUser field carries state from the main import to the re-import, so both must run in
 * that order on the same instance. Most failures are logged and absorbed, and only a few
 * conditions end a pass early.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Besides the settings properties, an instance owns one VCPAPI helper and the isColorTempUser
    /// flag, so the import and re-import passes should share an instance.
    /// </summary>
    public class ImportExportManager
    {
        public int Index { get; set; } = 0;

        public string ModelName { get; set; }
        public ProductLine ProductLine { get; set; }

        public uint DisplayMode { get; set; }

        public double Brightness { get; set; }

        public double Contrast { get; set; }

        public double OD { get; set; }
        
        public double BlueFilter { get; set; }
        
        public uint ShadowBoost { get; set; }

        public double Saturation { get; set; }

        public double Hue { get; set; }

        public bool ASCR { get; set; }

        public uint ColorTemp { get; set; }

        public double RedGain { get; set; }

        public double GreenGain { get; set; }

        public double BlueGain { get; set; }

        public uint Orient { get; set; }

        public double Sharpness { get; set; }

        public uint InputRange { get; set; }

        public uint Gamma { get; set; }

        public double RedOffset { get; set; }

        public double GreenOffset { get; set; }

        public double BlueOffset { get; set; }

        public double Signal { get; set; }

        public uint BackLight { get; set; }

        /// <summary>
        /// This one helper performs every read and write in the class, including the brightness
        /// read that checks whether the monitor still answers after repeated failures.
        /// </summary>
        private VCPAPI vcpAPI = new VCPAPI();

        /// <summary>
        /// Set while importing code 0x14 and read later to decide whether the R/G/B gains
        /// (0x16/0x18/0x1A) are written, both in the main import and in the re-import of 0x1A.
        /// </summary>
        public bool isColorTempUser = false;
        /// <summary>
        /// Each code list sets the order in which codes are read on export. Through
        /// ParseJsonAndGetValues it also sets the insertion order of the dictionary that import
        /// walks. Every list places 0x14 before 0x16/0x18/0x1A, so the user-mode flag is set before
        /// the gains are reached when the dictionary is enumerated in insertion order.
        /// </summary>
        private readonly uint[] gamingVCPCodes = new uint[]
        {
                0xDC, 0xCB, 0xE2, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x49, 0x59, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x5F,
                0x62, 0x72, 0x87, 0x8A, 0x59, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x90, 0x9B, 0x9C, 0x9D, 0x9E, 0x9F, 0xA0, 0xC5,
                0xCC, 0xE0, 0xE1, 0xE5, 0xEE, 0xF8, 0xF9, 0xFC, 0xE3, 0xEA, 0xFD, 0x4B
        };

        private readonly uint[] mainstreamVCPCodes = { 0xDC, 0xE2, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x59, 0x5A, 0x5B, 0x5D, 0x62, 0x72, 0x87, 0x8A
            , 0x90, 0xB3, 0xCC, 0xD5, 0xE0, 0xE1, 0xE5, 0xED, 0xEE, 0xF8, 0xF9, 0xFC, 0xE3, 0xEA, 0xFD};

        private readonly uint[] portableVCPCodes = { 0xDC, 0xE2, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x5F, 0x72, 0x87, 0x8A, 0x90, 0x5F, 0x62
            , 0xCC, 0xE0, 0xE1, 0xE5, 0xEE, 0xFC, 0xE3, 0xEA, 0xFD};

        private readonly uint[] proartVCPCodes = { 0xE3, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x62, 0x6B, 0x6C, 0x6E, 0x70, 0x72, 0x87, 0x8A, 0x90, 0xCC, 0xE0, 
            0xE1, 0xE4, 0xE5, 0xEA, 0xF2, 0xF9, 0xFC, 0xFD };

        /// <summary>
        /// These lists are chosen when forProfile is true. They currently hold the same codes as
        /// the lists above, but they are separate arrays, so editing one set leaves the other
        /// unchanged.
        /// </summary>
        private readonly uint[] gamingVCPCodes_Profile = new uint[]
        {
                0xDC, 0xCB, 0xE2, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x49, 0x59, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x5F,
                0x62, 0x72, 0x87, 0x8A, 0x59, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x90, 0x9B, 0x9C, 0x9D, 0x9E, 0x9F, 0xA0, 0xC5,
                0xCC, 0xE0, 0xE1, 0xE5, 0xEE, 0xF8, 0xF9, 0xFC, 0xE3, 0xEA, 0xFD, 0x4B
        };

        private readonly uint[] mainstreamVCPCodes_Profile = { 0xDC, 0xE2, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x59, 0x5A, 0x5B, 0x5D, 0x62, 0x72, 0x87, 0x8A
            , 0x90, 0xB3, 0xCC, 0xD5, 0xE0, 0xE1, 0xE5, 0xED, 0xEE, 0xF8, 0xF9, 0xFC, 0xE3, 0xEA, 0xFD};

        private readonly uint[] portableVCPCodes_Profile = { 0xDC, 0xE2, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x5F, 0x72, 0x87, 0x8A, 0x90, 0x5F, 0x62
            , 0xCC, 0xE0, 0xE1, 0xE5, 0xEE, 0xFC, 0xE3, 0xEA, 0xFD};

        private readonly uint[] proartVCPCodes_Profile = { 0xE3, 0x14, 0xE6, 0x10, 0x12, 0x16, 0x18, 0x1A, 0x62, 0x6B, 0x6C, 0x6E, 0x70, 0x72, 0x87, 0x8A, 0x90, 0xCC, 0xE0, 
            0xE1, 0xE4, 0xE5, 0xEA, 0xF2, 0xF9, 0xFC, 0xFD };

        // 解析JSON並獲取DisplayMode的值（僅解析，不設定）
        public uint ParseJsonAndGetDisplayMode(string jsonString)
        {
            // Malformed JSON, a missing vcp object, a missing key and a non-numeric value all
            // return 0, so a caller cannot tell these cases apart from a stored mode of 0.
            try
            {
                ImportExportJsonData data = JsonSerializer.Deserialize<ImportExportJsonData>(jsonString);

                // 檢查 vcp 是否為 null
                if (data?.vcp == null)
                {
                    return 0;
                }

                // 安全獲取DisplayMode: Gaming機種用DC, Proart機種用E3
                string displayModeCode = Utils.GetProductLine(data.ModelName) == ProductLine.ProArt ? "E3" : "DC";
                
                // The product line comes from the model name inside the JSON, not from the
                // connected monitor. Keys match case-sensitively, in the uppercase two-digit hex
                // the export writes. Example: {"ModelName":"…","vcp":{"DC":"3"}} for a non-ProArt
                // model yields 3, while a key of "dc" or a value of "3.0" yields 0.
                if (data.vcp.TryGetValue(displayModeCode, out string value) && uint.TryParse(value, out uint displayMode))
                {
                    return displayMode;
                }

                return 0;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ParseJsonAndGetDisplayMode] Error: " + ex.ToString());
                return 0;
            }
        }

        // 解析JSON並根據型號獲取對應的屬性值
        public Dictionary<string, string> ParseJsonAndGetValues(string jsonString, ProductLine productLine, bool forProfile = false)
        {
            try
            {
                Dictionary<string, string> parsedValues = new Dictionary<string, string>();

                // If the JSON is the literal null, the vcp check below throws, and the catch
                // returns null. That is the same result as a missing vcp object.
                ImportExportJsonData data = JsonSerializer.Deserialize<ImportExportJsonData>(jsonString);
                // forProfile selects the _Profile lists, and any other product line falls back to
                // the gaming list.
                uint[] vcpCodes = GetVCPCodesByProductLine(productLine, forProfile);

                // 檢查 vcp 是否為 null
                if (data.vcp == null)
                {
                    return null;
                }

                // Only codes in the product line's list are kept. Extra keys in the JSON are
                // dropped silently, and codes the JSON lacks are logged. A code listed twice
                // simply overwrites the same entry. The result can be empty, which the import
                // treats as nothing to write.
                foreach (uint vcpCode in vcpCodes)
                {
                    // "X2" gives uppercase two-digit hex, so 0x4B becomes "4B" and 0xDC becomes
                    // "DC", matching the keys the export writes.
                    string codeHex = vcpCode.ToString("X2");
                    
                    // 安全檢查：檢查Dictionary中是否存在該vcpCode
                    if (data.vcp.ContainsKey(codeHex))
                    {
                        // 直接返回字符串值，避免解析錯誤
                        string vcpValue = data.vcp[codeHex];
                        // Values are copied as strings without validation. Conversion happens
                        // during import, where a bad value fails only its own entry.
                        parsedValues[codeHex] = vcpValue;
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::ParseJsonAndGetValues] Code 0x" + codeHex + " Value not exist.");
                    }
                }

                return parsedValues;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ParseJsonAndGetValues] Error: " + ex.ToString());
                return null;
            }
        }

        // 根據product line獲取GetVCPData，並回傳JSON格式
        public async Task<string> GetVCPDataAndModeSettingsAsJson(IntPtr hMonitor, string modelName, ImportExportManager settings, ProductLine productLine, bool forProfile = false)
        {
            try
            {
                // These loop variables are reset for every code except errorVCPCount, which
                // therefore counts consecutive failed codes across the whole loop.
                int retryCount = 0;
                uint currentValue = 0;
                uint maxValue = 0;
                bool success = false;
                uint errorVCPCount = 0;

                uint[] vcpCodes = GetVCPCodesByProductLine(productLine, forProfile);
                Dictionary<string, string> vcpValues = new Dictionary<string, string>();

                foreach (uint vcpCode in vcpCodes)
                {
                    retryCount = 0;
                    currentValue = 0;
                    maxValue = 0;
                    success = false;
                    // Each code gets up to 3 read attempts, with the configured monitor delay
                    // after each failed attempt.
                    while (retryCount < 3)
                    {
                        if (vcpAPI.GetVCPCodeBasic(hMonitor, vcpCode, ref currentValue, ref maxValue))
                        {
                            success = true;
                            break;
                        }
                        else
                        {
                            // The last Win32 error after the failed read decides whether to retry,
                            // give up on this code, or abort the export.
                            uint get_vcp_error = (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();

                            Log.Information("[DisplayWidgetCenter::GetVCPDataAsJson] GetVCP Error:" + vcpCode.ToString() + " ,Error: " + get_vcp_error.ToString());

                            // This error ends the retries for this code at once. The code then
                            // counts as a failure below.
                            if (get_vcp_error == 0xC0262584)
                            {
                                break;
                            }
                            
                            // Error 31 abandons the whole export. The empty string it returns is
                            // the same as every other failure result, so a caller sees only
                            // success or failure.
                            if (get_vcp_error == 31)
                            {
                                return "";
                            }
                            
                            // Waits the configured monitor delay before the next attempt.
                            await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                            retryCount++;
                        }                                              
                    }

                    if (success)
                    {
                        errorVCPCount = 0;
                        // A maximum of 254 or 0 is treated as unsupported, and the code is left
                        // out of the JSON. A later import therefore logs that code as missing
                        // instead of writing it.
                        if (maxValue != 254 && maxValue != 0)
                        {
                            string codeHex = vcpCode.ToString("X2");

                            // Values are stored as decimal strings keyed by hex. For example, code
                            // 0x10 with a current value of 50 becomes "10":"50".
                            vcpValues[codeHex] = currentValue.ToString();
                            Log.Information("[DisplayWidgetCenter::GetVCPDataAsJson] " + string.Format("Code: 0x{0}, CurrentValue: {1}, MaxValue: {2}", codeHex, currentValue, maxValue));
                        }
                        else
                        {
                            Log.Information("[DisplayWidgetCenter::GetVCPDataAsJson] Not Support: " + string.Format("Code: 0x{0:X2}, CurrentValue: {1}, MaxValue: {2} ignored", vcpCode, currentValue, maxValue));
                        }
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::GetVCPDataAsJson] " + string.Format("Code 0x{0:X2} Retry 3 times fail。", vcpCode));

                        // After the sixth consecutive failed code, a brightness read checks
                        // whether the monitor still answers. If it does, the count restarts and
                        // reading goes on; otherwise the export returns an empty string.
                        errorVCPCount++;
                        if (errorVCPCount > 5)
                        {
                            if (vcpAPI.GetBrightness(hMonitor, ref currentValue, ref maxValue))
                            {
                                errorVCPCount = 0;
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::GetVCPDataAsJson] DDCCCI Error, Error VCP Count over 5 times !");
                                return "";
                            }
                        }
                    }
                    // The pause follows every code, whether it succeeded or not, so a full export
                    // takes at least the list length times the delay.
                    await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                }

                // 構建簡潔的JSON
                var exportData = new
                {
                    ModelName = modelName,
                    vcp = vcpValues
                };

                // Anonymous-type property names are written as they stand. The output is a single
                // line of the form {"ModelName":"…","vcp":{"DC":"3",…}}, the shape that
                // ImportExportJsonData reads back.
                var options = new JsonSerializerOptions
                {
                    WriteIndented = false
                };

                return JsonSerializer.Serialize(exportData, options);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetVCPDataAndModeSettingsAsJson] Error: " + ex.ToString());
                // Any exception yields an empty string, the same as the abort paths above.
                return "";
            }
        }

        /// <summary>
        /// Ace and any unlisted product line use the gaming list.
        /// </summary>
        private uint[] GetVCPCodesByProductLine(ProductLine productLine, bool forProfile = false)
        {
            if (forProfile)
            {
                return GetProfileVCPCodesByProductLine(productLine);
            }

            switch (productLine)
            {
                case ProductLine.Gaming:
                    return gamingVCPCodes;
                case ProductLine.MainStream:
                    return mainstreamVCPCodes;
                case ProductLine.Portable:
                    return portableVCPCodes;
                case ProductLine.ProArt:
                    return proartVCPCodes;
                case ProductLine.Ace:
                    return gamingVCPCodes;
                default:
                    return gamingVCPCodes;
            }
        }

        /// <summary>
        /// Maps product lines to the profile lists in the same way.
        /// </summary>
        private uint[] GetProfileVCPCodesByProductLine(ProductLine productLine)
        {
            switch (productLine)
            {
                case ProductLine.Gaming:
                    return gamingVCPCodes_Profile;
                case ProductLine.MainStream:
                    return mainstreamVCPCodes_Profile;
                case ProductLine.Portable:
                    return portableVCPCodes_Profile;
                case ProductLine.ProArt:
                    return proartVCPCodes_Profile;
                case ProductLine.Ace:
                    return gamingVCPCodes_Profile;
                default:
                    return gamingVCPCodes;
            }
        }


        // 從解析後的Dictionary導入VCP設定（重構版本）
        public async Task<bool> ImportVCPSettingsFromDictionary(IntPtr hMonitor, Dictionary<string, string> parsedValues, ProductLine productLine)
        {
            // Counts consecutive failed entries, and every successful entry resets it.
            int error_vcp_count = 0;

            // Writes 0 to 0xE3 and 0xEA before any entry, on every product line, and ignores the
            // results. Later entries for these codes are compared against that state.
            vcpAPI.SetVCPCodeBasic(hMonitor, 0xE3, 0);
            vcpAPI.SetVCPCodeBasic(hMonitor, 0xEA, 0);

            // Each entry passes through the special-code checks below in order. Once a check sets
            // shouldSkip, the remaining checks and the normal write are bypassed, and success then
            // feeds the failure count.
            foreach (var kvp in parsedValues)
            {
                try
                {
                    bool success = false;
                    bool shouldSkip = false;

                    // Keys parse as hex and values as decimal. A bad key or value throws, is
                    // logged by the catch at the bottom, and skips only this entry without
                    // changing error_vcp_count.
                    uint code = Convert.ToUInt32(kvp.Key, 16);
                    uint value = Convert.ToUInt32(kvp.Value);
                    bool vcpWritten = false;

                    // ========== Special Code Handling（特殊代碼處理） ==========

                    // 0xE6 Blue Light Filter = 0: Skip if already set
                    if (code == 0xE6 && value == 0)
                    {
                        // A 0 for 0xE6 is skipped if the monitor already reads 0. A failed read
                        // also leaves ReadCurrentValue at 0, which counts as already set. Any
                        // non-zero value, or a read-back that differs, goes on to the normal
                        // write.
                        uint ReadCurrentValue = 0, ReadMaxValue = 0;
                        vcpAPI.GetBlueLightFilter(hMonitor, ref ReadCurrentValue, ref ReadMaxValue);
                        if (ReadCurrentValue == value)
                        {
                            success = true;
                            shouldSkip = true;
                        }
                    }

                    // 0xE2 Existing value: Skip
                    if (!shouldSkip && code == 0xE2)
                    {
                        // The entry is skipped when the current 0xE2 value already equals the
                        // target. A failed read leaves 0, so a target of 0 is also skipped in that
                        // case.
                        uint ReadCurrentValue = 0, ReadMaxValue = 0;
                        vcpAPI.GetVCPCodeBasic(hMonitor, code, ref ReadCurrentValue, ref ReadMaxValue);
                        Log.Information("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] " + string.Format("0xE2 ReadBack: {0}, Target: {1}", ReadCurrentValue, value));

                        if (ReadCurrentValue == value)
                        {
                            success = true;
                            shouldSkip = true;
                        }
                    }

                    // 0xE3/0xEA Handling
                    if (!shouldSkip && productLine != ProductLine.ProArt)
                    {
                        // On non-ProArt lines, a value of 0xFE means leave the code as it is.
                        // Otherwise the code is read after 100 ms and written only if it differs.
                        // shouldSkip stays false after that write, so the normal path below writes
                        // the same value again.
                        if (code == 0xE3 || code == 0xEA)
                        {
                            // Ignore
                            if (value == 0xFE)
                            {
                                success = true;
                                shouldSkip = true;
                            }
                            else
                            {
                                await Task.Delay(100);                                

                                uint ReadCurrentValue = 0, ReadMaxValue = 0;
                                if (vcpAPI.GetVCPCodeBasic(hMonitor, code, ref ReadCurrentValue, ref ReadMaxValue) && ReadCurrentValue == value)
                                {
                                    success = true;
                                    shouldSkip = true;
                                }
                                else
                                {
                                    success = vcpAPI.SetVCPCodeBasic(hMonitor, code, value);
                                    vcpWritten = true;
                                }
                            }
                        }
                    }

                    // ProArt 0xE3 和 non-ProArt 0xDC Ignore
                    if (!shouldSkip && ((productLine == ProductLine.ProArt && code == 0xE3) || (productLine != ProductLine.ProArt && code == 0xDC)))
                    {
                        // The display-mode code (0xE3 on ProArt, 0xDC elsewhere) is not written by
                        // this loop and is reported as success.
                        success = true;
                        shouldSkip = true;
                    }

                    // 紀錄是否為 User Mode
                    if (!shouldSkip && code == 0x14)
                    {
                        // Only a 0x14 value of 11 on a non-ProArt line sets the flag, and any
                        // other 0x14 clears it. If the dictionary has no 0x14, the flag keeps
                        // whatever an earlier import left, which is false on a new instance.
                        isColorTempUser = (value == 11 && productLine != ProductLine.ProArt);
                    }

                    // 非 User Mode: 跳過 R/G/B Gain (0x16/0x18/0x1A)
                    if (!shouldSkip && (code == 0x16 || code == 0x18 || code == 0x1A))
                    {
                        // ProArt always writes its gains. A skipped gain counts as success, so it
                        // does not raise the failure count.
                        if (!isColorTempUser && productLine != ProductLine.ProArt)
                        {
                            success = true;
                            shouldSkip = true;                            
                        }
                    }

                    // ========== Normal Handling ==========

                    // Ace: 依偏移量調整 R/G/B Gain
                    if (!shouldSkip && productLine == ProductLine.Ace && (code == 0x16 || code == 0x18 || code == 0x1a))
                    {
                        // For Ace, the two bytes of the imported value give a relative change that
                        // is applied to the monitor's current high byte. Example: value 0x3237 has
                        // high byte 50 and low byte 55, so the offset is +5. A current high byte
                        // of 60 becomes 65, clamped to 0–100 and written as a plain number.
                        uint SlaveBytes = (value >> 8) & 0xFF;
                        if (SlaveBytes != 0)
                        {
                            int offset = ((int)value & 0xFF) - (int)SlaveBytes;
                            uint ReadCurrentValue = 0, ReadMaxValue = 0;
                            vcpAPI.GetVCPCodeBasic(hMonitor, code, ref ReadCurrentValue, ref ReadMaxValue);
                            int newValue = ((int)(ReadCurrentValue >> 8) & 0xFF) + offset;
                            uint clampedValue = (uint)Math.Min(100, Math.Max(0, newValue));

                            vcpWritten = true;
                            success = vcpAPI.SetVCPCodeBasic(hMonitor, code, clampedValue);                                
                            shouldSkip = true;
                        }
                    }

                    if (!shouldSkip)
                    {
                        // Codes that VCPAPI marks as split-byte carry two byte values in one
                        // number, and only one half is written. The high byte is written, still
                        // shifted into place, when it is non-zero; otherwise the low byte is
                        // written. Example: 0x0500 writes 0x0500, and 0x0007 writes 7.
                        if (VCPAPI.IsSplitByteVCPCode(code))
                        {
                            vcpWritten = true;
                            uint SlaveBytes = (value >> 8) & 0xFF;
                            uint MasterBytes = value & 0xFF;
                            
                            if (SlaveBytes != 0)
                            {
                                success = vcpAPI.SetVCPCodeBasic(hMonitor, code, SlaveBytes << 8);
                            }
                            else
                            {
                                success = vcpAPI.SetVCPCodeBasic(hMonitor, code, MasterBytes);
                            }
                        }
                        else
                        {
                            vcpWritten = true;
                            // Error 31 on a plain write ends the import with false at once. Other
                            // write failures only count toward error_vcp_count.
                            success = vcpAPI.SetVCPCodeBasic(hMonitor, code, value);
                            if (!success)
                            {
                                uint error_code = (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                Log.Information("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] SetVCP Error:" + error_code.ToString());
                                if (error_code == 31)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    // 模式切換後確認寫入結果
                    if (((productLine != ProductLine.ProArt && code == 0xDC) ||
                        (productLine != ProductLine.ProArt && code == 0xE2) ||
                        (productLine == ProductLine.ProArt && code == 0xE3)) && vcpWritten)
                    {
                        // Up to 10 back-to-back read-backs are made with no delay between them. A
                        // match stops the loop early, and a tenth miss only logs a warning. This
                        // check does not change success.
                        for (int i = 1; i <= 10; i++)
                        {
                            uint readBack = 0, readMax = 0;
                            if (vcpAPI.GetVCPCodeBasic(hMonitor, code, ref readBack, ref readMax))
                            {
                                if (readBack == value)
                                {
                                    Log.Information("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] " +
                                        $"VCP 0x{code:X2} write confirmed, written: {value}, readBack: {readBack}");
                                    break;
                                }
                            }
                            if (i == 10)
                            {
                                // last check fail，readBack 仍不匹配
                                Log.Warning("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] " +
                                    $"VCP 0x{code:X2} mode switch not confirmed after 250ms (expected {value}, got {readBack})");
                            }
                        }
                    }
                    else if (vcpWritten)
                    {
                        // Split-byte codes compare only the half that was written: mask 0xFF00
                        // when the high byte is non-zero, else 0x00FF. Other codes compare all
                        // bits. Example: a value of 0x0500 read back as 0x0532 counts as a match.
                        bool isSplitByteCode = VCPAPI.IsSplitByteVCPCode(code);
                        uint splitBytePhysical = (value >> 8) & 0xFF;
                        uint compareMask = isSplitByteCode ? (splitBytePhysical != 0 ? 0xFF00u : 0x00FFu) : 0xFFFFFFFFu;

                        uint readBack = 0, readMax = 0;
                        if (!vcpAPI.GetVCPCodeBasic(hMonitor, code, ref readBack, ref readMax) || (readBack & compareMask) != (value & compareMask))
                        {
                            // Each retry waits, rewrites the same half the first write used, waits
                            // again and reads back. The waits are 100 ms for retries 1–5, 200 ms
                            // for retry 8, and 500 ms for retries 6, 7, 9 and 10.
                            for (int retry = 1; retry <= 10; retry++)
                            {
                                Log.Information("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] " + string.Format("VCP 0x{0:X2} readback mismatch (expected {1}, got {2}), retry {3}/10", code, value, readBack, retry));
                                if (retry <= 5)
                                {
                                    await Task.Delay(100);
                                }
                                else if (retry == 8)
                                {
                                    await Task.Delay(200);
                                }
                                else
                                {
                                    await Task.Delay(500);
                                }
                                
                                if (isSplitByteCode)
                                {
                                    vcpAPI.SetVCPCodeBasic(hMonitor, code, splitBytePhysical != 0 ? splitBytePhysical << 8 : (value & 0xFF));
                                }
                                else
                                {
                                    vcpAPI.SetVCPCodeBasic(hMonitor, code, value);
                                }
                                
                                readBack = 0; readMax = 0;
                                
                                // Code 0xCB gets post-write waits of 1, 2 or 3 seconds on the same
                                // schedule. All ten retries for 0xCB add up to 2.7 s plus 19 s,
                                // about 22 seconds.
                                if (code == 0xCB)
                                {
                                    if (retry <= 5)
                                    {
                                        await Task.Delay(1000);
                                    }
                                    else if (retry == 8)
                                    {
                                        await Task.Delay(2000);
                                    }
                                    else
                                    {
                                        await Task.Delay(3000);
                                    }
                                }
                                else if (retry <= 5)
                                {
                                    await Task.Delay(100);
                                }
                                else if (retry == 8)
                                {
                                    await Task.Delay(200);
                                }
                                else
                                {
                                    await Task.Delay(500);
                                }
                                
                                // A failed read leaves readBack at 0, which matches only if the
                                // masked target is also 0.
                                vcpAPI.GetVCPCodeBasic(hMonitor, code, ref readBack, ref readMax);
                                if ((readBack & compareMask) == (value & compareMask))
                                {
                                    break;
                                }
                            }
                            
                            // This is only a warning. The entry's success still reflects the first
                            // write.
                            if ((readBack & compareMask) != (value & compareMask))
                            {
                                Log.Warning("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] " + string.Format("VCP 0x{0:X2} still mismatch after 10 retries (expected {1}, got {2})", code, value, readBack));
                            }
                        }
                    }

                    // ========== Result Handling ==========

                    if (success)
                    {
                        Log.Information("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] Set Code 0x" + kvp.Key + " Value to " + kvp.Value + " success");
                        error_vcp_count = 0;
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] Set Code 0x" + kvp.Key + " Value to " + kvp.Value + " fail");

                        error_vcp_count++;
                        // After more than five consecutive failures, brightness is probed as in
                        // the export. continue simply moves on to the next entry, while a failed
                        // probe ends the import with false.
                        if (error_vcp_count > 5)
                        {
                            uint ReadCurrentValue = 0, ReadMaxValue = 0;
                            if (vcpAPI.GetBrightness(hMonitor, ref ReadCurrentValue, ref ReadMaxValue))
                            {
                                error_vcp_count = 0;
                                continue;
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::GetVCPDataAsJson] DDCCCI Error");
                                return false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::ImportVCPSettingsFromDictionary] Error: " + ex.ToString());
                }
            }
            // True means the pass reached the end, not that every code was written or verified.
            return true;
        }

        // 重導後操作按鈕值
        public async Task<bool> ReImportBLFInteractiveSettingsFromDictionary(IntPtr hMonitor, Dictionary<string, string> parsedValues, ProductLine productLine)
        {
            // Only the 0x10 and 0x1A entries are acted on, and all others pass through untouched.
            // The 0x1A rule reads isColorTempUser, so this method must follow
            // ImportVCPSettingsFromDictionary on the same instance.
            foreach (var kvp in parsedValues)
            {
                try
                {
                    bool success = false;
                    UInt32 code = Convert.ToUInt32(kvp.Key, 16);
                    UInt32 value = Convert.ToUInt32(kvp.Value);

                    if (code == 0x10 || code == 0x1a)
                    {
                        // Makes up to 6 write attempts, waiting the configured monitor delay
                        // before each retry. Error 31 returns false immediately, and other errors
                        // are retried.
                        for (int icount=0; icount<=5; icount++)
                        {
                            if (icount > 0)
                            {
                                await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                            }

                            // 不設定 User Custom Color Temp
                            if (code == 0x1a && !isColorTempUser && productLine != ProductLine.ProArt)
                            {
                                // A skipped 0x1A counts as success, matching the gain rule in the
                                // main import.
                                success = true;
                                break;
                            }

                            success = vcpAPI.SetVCPCodeBasic(hMonitor, code, value);
                            if (success)
                            {
                                break;
                            }
                            else
                            {
                                uint error_code = (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                Log.Information("[DisplayWidgetCenter::ReImportBLFInteractiveSettingsFromDictionary] SetVCP Error:" + error_code.ToString());
                                if (error_code == 31)
                                {
                                    return false;
                                }
                            }
                        }

                        // Pauses 100 ms after each handled code, including skipped ones.
                        await Task.Delay(100);

                        if (success)
                        {
                            Log.Information("[DisplayWidgetCenter::ReImportBLFInteractiveSettingsFromDictionary] Set Code 0x" + kvp.Key + " Value to " + kvp.Value + " success");
                        }
                        else
                        {
                            Log.Information("[DisplayWidgetCenter::ReImportBLFInteractiveSettingsFromDictionary] Set Code 0x" + kvp.Key + " Value to " + kvp.Value + " fail");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::ReImportBLFInteractiveSettingsFromDictionary] Error: " + ex.ToString());
                }
            }
            // Returns true whether or not the writes succeeded. Failures and exceptions are only
            // logged.
            return true;
        }
    }
}
