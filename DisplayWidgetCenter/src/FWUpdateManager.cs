/*
 * Decides for each connected device whether a firmware update should be offered, and stores the
 * answer in shared static state. The three check methods follow one pattern. They load the saved
 * per-device update records and reuse a matching record when its stored newer version beats the
 * current one and its remind date parses. Otherwise they ask the server through
 * GetFWUpgradeInformationAsync or GetGlassesFWUpgradeInformationAsync. New records are merged into
 * the loaded list by model name and serial number and saved back. Display and glasses results go
 * into the parallel DeviceInfo lists, HID results go into HIDDeviceVariables, and
 * CheckIsShowFWUpgradeIcon reads the DeviceInfo flags.
 */
using DisplayWidgetCenter;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Keeps no per-device results of its own. Every result is written to static DeviceInfo and
    /// HIDDeviceVariables members, so calls made through different instances act on the same data.
    /// </summary>
    public class FWUpdateManager
    {
        public static bool IsForceR1FWCheck = false;

        /// <summary>
        /// Used only by GetSelfCalDeviceMCUFWVersion to read the MCU firmware version of the
        /// present monitor.
        /// </summary>
        private VCPAPI vcpAPI = new VCPAPI();

        /// <summary>
        /// Returns true as soon as any device index has its flag set. An empty HasNewFWVersion list
        /// yields false. It only reads the flags, so it reflects whichever check last wrote them.
        /// </summary>
        public static bool CheckIsShowFWUpgradeIcon()
        {
            foreach (var hasNewVersion in DeviceInfo.HasNewFWVersion)
            {
                if (hasNewVersion)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the four DeviceInfo result lists with one entry per ModelName index, so they
        /// can be read with the same index as ModelName and SerialNumber. Light bars and glasses
        /// get the default entry here: false and nulls. CheckGlassesNewFWVersionAsync writes into
        /// existing slots by index, so it depends on these lists having been built.
        /// </summary>
        public async Task CheckDisplayNewFWVersionAsync()
        {
            try
            {
                // Without internet the method returns before clearing anything, so the previous
                // results stay in DeviceInfo.
                if (!DisplayFWUpdateManager.IsInternetReady)
                {
                    return;
                }

                String upgradeUrl = null;
                String newVersion = null;
                String newMCUVersion = null;
                Boolean isNewFW = false;

                // Clearing once before the loop keeps the lists aligned, because each loop pass
                // appends exactly one item to each list.
                DeviceInfo.UpgradeUrl.Clear();
                DeviceInfo.HasNewFWVersion.Clear();
                DeviceInfo.NewFWVersion.Clear();
                DeviceInfo.NewMCUVersion.Clear();

                var capabilityDatas = new List<CapabilityManager>();
                var displayFWInformations = new List<DisplayFWUpdateManager>();
                // Saved records from earlier checks. An empty list sends every eligible device
                // straight to the server query.
                var FWUpdateSettings = DisplayFWUpdateManager.LoadFWUpdateSettings();

                capabilityDatas.Clear();
                capabilityDatas = CapabilityManager.LoadCapabilityData();

                // Only the date part is compared, so a remind date becomes active from the start
                // of that local day.
                DateTime dateNow = DateTime.Now.Date;

                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    // Reset for every device so that a skipped or unmatched device does not
                    // inherit the previous device's URL, versions or flag.
                    upgradeUrl = null;
                    isNewFW = false;
                    newVersion = null;
                    newMCUVersion = null;

                    // Light bars and glasses skip the lookup entirely but still reach the appends
                    // below, so they keep their index slot.
                    if (Utils.GetProductLine(DeviceInfo.ModelName[i]) != ProductLine.LightBar &&
                        Utils.GetProductLine(DeviceInfo.ModelName[i]) != ProductLine.Glasses)
                    {
                        if (FWUpdateSettings.Count == 0)
                        {
                            // Passing the current count as the index numbers records by their
                            // position in the new-record list, not by device index.
                            var fwInfo = await GetFWUpgradeInformationAsync(displayFWInformations.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i]);
                            if (fwInfo != null)
                            {
                                displayFWInformations.Add(fwInfo);
                            }
                        }
                        else
                        {
                            Boolean isFoundData = false;
                            DisplayFWUpdateManager displayFWUpdateManager = new DisplayFWUpdateManager();

                            //Find Device Data
                            foreach (var item in FWUpdateSettings)
                            {
                                // Only the first record with both the same model name and the same
                                // serial number is used. Another unit of the same model does not
                                // match.
                                if (item.ModelName == DeviceInfo.ModelName[i] && item.SeriesNumber == DeviceInfo.SerialNumber[i])
                                {
                                    isFoundData = true;

                                    displayFWUpdateManager = item;

                                    break;  // 找到匹配的項目後跳出迴圈
                                }
                            }

                            if (isFoundData)
                            {
                                var currentVersion = CapabilityManager.GetFWVersionFromList(capabilityDatas, displayFWUpdateManager.ModelName, displayFWUpdateManager.SeriesNumber);

                                // The saved record is reused only if the device reports a current
                                // version, both versions parse as integers, the saved version is
                                // strictly higher and the remind date parses. Example: current
                                // "103" with saved "105" and a valid date reuses the record.
                                // Current "105" with saved "105", or any non-numeric version,
                                // falls to the else branch and queries the server again.
                                if (currentVersion != null &&
                                    int.TryParse(currentVersion, out int currentNumericVersion) &&
                                    int.TryParse(displayFWUpdateManager.NewFWVersion, out int newNumericVersion) &&
                                    newNumericVersion > currentNumericVersion &&
                                    DateTime.TryParse(displayFWUpdateManager.RemindDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime remindDate))
                                {
                                    // The URL and versions are filled in, but the flag turns true
                                    // only once today reaches the remind date. Example: a record
                                    // made with a delay of 3 days stays hidden on the check day
                                    // and the two days after, then shows from the third day on.
                                    isNewFW = dateNow.Date >= remindDate.Date;
                                    upgradeUrl = DisplayFWUpdateManager.GetFullUrl(displayFWUpdateManager.ModelName, displayFWUpdateManager.NewFWVersion, displayFWUpdateManager.NewMCUVersion);
                                    newVersion = displayFWUpdateManager.NewFWVersion;
                                    newMCUVersion = displayFWUpdateManager.NewMCUVersion;
                                }
                                else
                                {
                                    // A fresh query only replaces the saved record. This device's
                                    // flag and URL stay false and null for this pass, so the new
                                    // data takes effect on a later check that reuses the record.
                                    var fwInfo = await GetFWUpgradeInformationAsync(displayFWInformations.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i]);
                                    if (fwInfo != null)
                                    {
                                        displayFWInformations.Add(fwInfo);
                                    }
                                }
                            }
                            else
                            {
                                var fwInfo = await GetFWUpgradeInformationAsync(displayFWInformations.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i]);
                                if (fwInfo != null)
                                {
                                    displayFWInformations.Add(fwInfo);
                                }
                            }
                        }
                    }

                    // One append per list per device, whichever branch ran.
                    DeviceInfo.HasNewFWVersion.Add(isNewFW);
                    DeviceInfo.UpgradeUrl.Add(upgradeUrl);
                    DeviceInfo.NewFWVersion.Add(newVersion);
                    DeviceInfo.NewMCUVersion.Add(newMCUVersion);
                }

                if (displayFWInformations.Count > 0)
                {
                    // Only records from server queries are merged. Reused records already live in
                    // FWUpdateSettings and are saved back unchanged with the rest.
                    MergeLists(FWUpdateSettings, displayFWInformations);
                    DisplayFWUpdateManager.SaveFWUpdateSettings(FWUpdateSettings);
                }

                Log.Information("[DisplayWidgetCenter::CheckDisplayHasNewFWVersion] CheckDone !!");
            }
            catch (Exception ex)
            {
                // Any exception ends the whole check and is only logged, so the returned task
                // still completes normally.
                Log.Error("[DisplayWidgetCenter::CheckDisplayHasNewFWVersion] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Check new firmware version for a HID device
        /// </summary>
        public async Task CheckHIDDeviceNewFWVersionAsync(string modelName, string serialNumber)
        {
            // Applies the same decision rule as the display check to the single device named by
            // the arguments. The result goes into HIDDeviceVariables instead of the DeviceInfo
            // lists, and no MCU version is kept for it.
            try
            {
                if (!DisplayFWUpdateManager.IsInternetReady)
                {
                    return;
                }

                String newUrl = null;
                String newVersion = null;
                Boolean isNewFW = false;

                var capabilityDatas = new List<CapabilityManager>();
                var displayFWInformations = new List<DisplayFWUpdateManager>();
                var FWUpdateSettings = DisplayFWUpdateManager.LoadFWUpdateSettings();

                capabilityDatas.Clear();
                capabilityDatas = CapabilityManager.LoadCapabilityData();

                DateTime dateNow = DateTime.Now.Date;

                if (FWUpdateSettings.Count == 0)
                {
                    var fwInfo = await GetFWUpgradeInformationAsync(displayFWInformations.Count, modelName, serialNumber);
                    if (fwInfo != null)
                        displayFWInformations.Add(fwInfo);
                }
                else
                {
                    bool isFoundData = false;
                    var displayFWUpdateManager = new DisplayFWUpdateManager();

                    // Find Device Data
                    foreach (var item in FWUpdateSettings)
                    {
                        if (item.ModelName == modelName && item.SeriesNumber == serialNumber)
                        {
                            isFoundData = true;
                            displayFWUpdateManager = item;
                            break;
                        }
                    }

                    if (isFoundData)
                    {
                        var currentVersion = CapabilityManager.GetFWVersionFromList(
                            capabilityDatas,
                            displayFWUpdateManager.ModelName,
                            displayFWUpdateManager.SeriesNumber
                        );

                        // Same reuse test as the display check: integer versions, a strictly newer
                        // saved version and a parseable remind date, with the current version
                        // taken from capability data.
                        if (currentVersion != null &&
                            int.TryParse(currentVersion, out int currentNumericVersion) &&
                            int.TryParse(displayFWUpdateManager.NewFWVersion, out int newNumericVersion) &&
                            newNumericVersion > currentNumericVersion &&
                            DateTime.TryParse(displayFWUpdateManager.RemindDate, System.Globalization.CultureInfo.InvariantCulture,
                                System.Globalization.DateTimeStyles.None, out DateTime remindDate))
                        {
                            isNewFW = dateNow.Date >= remindDate.Date;
                            newUrl = DisplayFWUpdateManager.GetFullUrl(displayFWUpdateManager.ModelName, displayFWUpdateManager.NewFWVersion, displayFWUpdateManager.NewMCUVersion);

                            newVersion = displayFWUpdateManager.NewFWVersion;
                        }
                        else
                        {
                            // As with displays, a fresh query only refreshes the saved record. The
                            // flag, URL and version for this call stay false and null.
                            var fwInfo = await GetFWUpgradeInformationAsync(displayFWInformations.Count, modelName, serialNumber);
                            if (fwInfo != null)
                                displayFWInformations.Add(fwInfo);
                        }
                    }
                    else
                    {
                        var fwInfo = await GetFWUpgradeInformationAsync(displayFWInformations.Count, modelName, serialNumber);
                        if (fwInfo != null)
                            displayFWInformations.Add(fwInfo);
                    }
                }

                //set global variables 
                HIDDeviceVariables.IsNewFW = isNewFW;
                // These fields are overwritten on every call that gets past the internet check. A
                // device whose record could not be reused therefore clears any earlier HID result.
                HIDDeviceVariables.Url = newUrl;
                HIDDeviceVariables.NewFWVersion = newVersion;

                if (displayFWInformations.Count > 0)
                {
                    MergeLists(FWUpdateSettings, displayFWInformations);
                    DisplayFWUpdateManager.SaveFWUpdateSettings(FWUpdateSettings);
                }

                Log.Information("[DisplayWidgetCenter::CheckDeviceNewFWVersion] CheckDone !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckDeviceNewFWVersion] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Checks every glasses model in DeviceInfo against the firmware version passed by the
        /// caller, not against capability data, so all matching glasses are compared with the same
        /// currentFWVersion. The optional dockFWVersion is forwarded as the MCU version to the
        /// server lookup.
        /// </summary>
        public async Task CheckGlassesNewFWVersionAsync(string currentFWVersion, string dockFWVersion = "")
        {
            try
            {
                if (!DisplayFWUpdateManager.IsInternetReady)
                {
                    return;
                }

                string newUrl = null;
                string newVersion = null;
                string newMCUVersion = null;
                bool isNewFW = false;

                var capabilityDatas = new List<CapabilityManager>();
                var displayFWInformations = new List<DisplayFWUpdateManager>();
                var FWUpdateSettings = DisplayFWUpdateManager.LoadFWUpdateSettings();

                capabilityDatas.Clear();
                capabilityDatas = CapabilityManager.LoadCapabilityData();

                DateTime dateNow = DateTime.Now.Date;

                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    // Devices that are not glasses are skipped without touching their slots,
                    // leaving the values the display check wrote.
                    if (!DisplayFWUpdateManager.IsGlassesModelForFwUpdate(DeviceInfo.ModelName[i]))
                    {
                        continue;
                    }

                    newUrl = null;
                    isNewFW = false;
                    newVersion = null;
                    newMCUVersion = null;

                    if (FWUpdateSettings.Count == 0)
                    {
                        var fwInfo = await GetGlassesFWUpgradeInformationAsync(displayFWInformations.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i], currentFWVersion, dockFWVersion);
                        if (fwInfo != null)
                        {
                            displayFWInformations.Add(fwInfo);
                        }
                    }
                    else
                    {
                        bool isFoundData = false;
                        DisplayFWUpdateManager displayFWUpdateManager = new DisplayFWUpdateManager();

                        foreach (var item in FWUpdateSettings)
                        {
                            if (item.ModelName == DeviceInfo.ModelName[i] && item.SeriesNumber == DeviceInfo.SerialNumber[i])
                            {
                                isFoundData = true;
                                displayFWUpdateManager = item;
                                break;
                            }
                        }

                        if (isFoundData)
                        {
                            // Same reuse rule as the display check, except that the current
                            // version is the caller's currentFWVersion. A null or non-numeric
                            // value always forces a server query.
                            if (currentFWVersion != null &&
                                int.TryParse(currentFWVersion, out int currentFWNumericVersion) &&
                                int.TryParse(displayFWUpdateManager.NewFWVersion, out int newFWNumericVersion) &&
                                newFWNumericVersion > currentFWNumericVersion &&
                                DateTime.TryParse(displayFWUpdateManager.RemindDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime remindDate))
                            {
                                isNewFW = dateNow.Date >= remindDate.Date;
                                newUrl = DisplayFWUpdateManager.GetFullUrl(displayFWUpdateManager.ModelName, displayFWUpdateManager.NewFWVersion, displayFWUpdateManager.NewMCUVersion);
                                newVersion = displayFWUpdateManager.NewFWVersion;
                                newMCUVersion = displayFWUpdateManager.NewMCUVersion;
                            }
                            else
                            {
                                var fwInfo = await GetGlassesFWUpgradeInformationAsync(displayFWInformations.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i], currentFWVersion, dockFWVersion);
                                if (fwInfo != null)
                                {
                                    displayFWInformations.Add(fwInfo);
                                }
                            }
                        }
                        else
                        {
                            var fwInfo = await GetGlassesFWUpgradeInformationAsync(displayFWInformations.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i], currentFWVersion, dockFWVersion);
                            if (fwInfo != null)
                            {
                                displayFWInformations.Add(fwInfo);
                            }
                        }
                    }

                    // The result slots are written by index. If HasNewFWVersion now has fewer
                    // entries than the current index, the loop stops instead of writing past the
                    // end, and records gathered so far are still merged and saved below.
                    if (i >= DeviceInfo.HasNewFWVersion.Count)
                    {
                        Log.Warning("[DisplayWidgetCenter::CheckGlassesNewFWVersion] Device list changed during check, abort at index " + i);
                        break;
                    }

                    // Glasses overwrite their existing slot rather than appending, so these lists
                    // must already hold an entry at index i.
                    DeviceInfo.HasNewFWVersion[i] = isNewFW;
                    DeviceInfo.UpgradeUrl[i] = newUrl;
                    DeviceInfo.NewFWVersion[i] = newVersion;
                    DeviceInfo.NewMCUVersion[i] = newMCUVersion;
                }

                if (displayFWInformations.Count > 0)
                {
                    MergeLists(FWUpdateSettings, displayFWInformations);
                    DisplayFWUpdateManager.SaveFWUpdateSettings(FWUpdateSettings);
                }

                Log.Information("[DisplayWidgetCenter::CheckGlassesNewFWVersion] CheckDone !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckGlassesNewFWVersion] Error: " + ex.ToString());
            }
        }

        #region General Method
        /// <summary>
        /// Builds a new saved record for one device. It returns null when no current version is
        /// known, no update file is found, or anything throws. The remind date comes from the
        /// rolling upgrade rule applied to the serial number suffix, and the offered versions come
        /// from the CDN values read after the file check.
        /// </summary>
        private async Task<DisplayFWUpdateManager> GetFWUpgradeInformationAsync(int index, String modelName, String serialNumber)
        {
            try
            {
                String findUrl = null;
                String mcuFWVersion = "";

                var capabilityDatas = new List<CapabilityManager>();

                capabilityDatas.Clear();
                // Capability data is loaded again here rather than passed in, so each call sees
                // the data as stored at that moment.
                capabilityDatas = CapabilityManager.LoadCapabilityData();

                var displayFWUpdateManager = new DisplayFWUpdateManager();

                var fwVersion = CapabilityManager.GetFWVersionFromList(capabilityDatas, modelName, serialNumber);

                // A device with no reported version is dropped unless its model name contains
                // "mca" in any letter case. Those models take their version from
                // HIDDeviceVariables below.
                if (fwVersion == null && !modelName.ToLower().Contains("mca"))
                {
                    return null;
                }

                if (modelName.ToLower().Contains("mca"))
                {
                    string version = HIDDeviceVariables.FWVersion;
                    // Keeps only the trailing run of digits. Example: "V1.23" reversed is "32.1V",
                    // TakeWhile keeps "32", and reversing again gives "23". A version ending in a
                    // non-digit gives an empty string, and a null FWVersion throws and returns
                    // null through the catch.
                    string resultString = new string(version.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());

                    fwVersion = resultString;
                }

                //Check MCU FW version for self-calibration devices
                if (Utils.IsSelfCalibrationDevice(modelName))
                {
                    // mcuFWVersion stays empty for other devices and when the read fails, and the
                    // MCU fields below treat empty as no MCU version.
                    mcuFWVersion = GetSelfCalDeviceMCUFWVersion();
                }

                // A null URL means no update file was found for this model and version
                // combination, so no record is created.
                findUrl = await DisplayFWUpdateManager.CheckIsFileExist(modelName, fwVersion, mcuFWVersion);

                if (findUrl == null)
                {
                    return null;
                }

                // 依 serialNumber 字串的末四位計算可升級天數
                int delayDaysByRollingUpgradeRule = DisplayFWUpdateManager.GetDelayDaysByRollingUpgradeRule(GetLastFourDigits(serialNumber));

                // Both dates are stored as invariant yyyy-MM-dd strings, which the reuse test
                // parses back with the invariant culture. Example: a delay of 0 makes the remind
                // date equal the check date, so a later check on the same day that reuses the
                // record can offer the update.
                DateTime checkDate = DateTime.Now.Date;
                DateTime remindDate = checkDate.AddDays(delayDaysByRollingUpgradeRule);

                Log.Information("[DisplayWidgetCenter::GetFWUpgradeInformation] UpgradeUrl: " + findUrl);
                Log.Information("[DisplayWidgetCenter::GetFWUpgradeInformation] Delay to: " + remindDate.ToString("yyyy-MM-dd"));

                int cdnFW;
                int cdnMcu;
                // Both CDN values are copied inside one lock on CdnStateLock, so they are taken
                // together rather than in two separate reads. The lock is not held while the
                // record is filled in.
                lock (DisplayFWUpdateManager.CdnStateLock)
                {
                    cdnFW = DisplayFWUpdateManager.CDNNewVersion;
                    cdnMcu = DisplayFWUpdateManager.CDNNewMCUVersion;
                }

                // Index is the record's position in the caller's new-record list. MergeLists does
                // not copy it onto an existing record.
                displayFWUpdateManager.Index = index;
                displayFWUpdateManager.ModelName = modelName;
                displayFWUpdateManager.SeriesNumber = serialNumber;
                displayFWUpdateManager.FWVersion = fwVersion;
                displayFWUpdateManager.NewFWVersion = cdnFW.ToString();
                displayFWUpdateManager.CheckDate = checkDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                displayFWUpdateManager.RemindDate = remindDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                displayFWUpdateManager.IsNewFile = false;
                // The MCU fields are filled only when the global self-calibration flag is set and
                // a non-empty MCU version was read. Otherwise both are empty strings.
                if (DisplayVariables.IsSelfCalDevice && mcuFWVersion != "")
                {
                    displayFWUpdateManager.MCUVersion = mcuFWVersion;
                    displayFWUpdateManager.NewMCUVersion = cdnMcu.ToString();
                }
                else
                {
                    displayFWUpdateManager.MCUVersion = "";
                    displayFWUpdateManager.NewMCUVersion = "";
                }

                if (displayFWUpdateManager != null)
                {
                    // Every record built here sends one rollout count event, so each repeated
                    // server query for the same device is counted again.
                    SendGradualRolloutEvent(displayFWUpdateManager);
                }

                return displayFWUpdateManager;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetFWUpgradeInformation] Error: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Glasses variant of the lookup. The current and dock versions come from the caller
        /// instead of capability data, and the MCU fields are filled whenever a dock version is
        /// present.
        /// </summary>
        private async Task<DisplayFWUpdateManager> GetGlassesFWUpgradeInformationAsync(int index, String modelName, String serialNumber, String fwVersion, String dockFWVersion)
        {
            try
            {
                String mcuFWVersion = dockFWVersion ?? "";
                // An R1 in any letter case needs a dock version. Without one, no lookup is made
                // and null is returned.
                if (modelName.ToUpperInvariant() == "R1" && mcuFWVersion == "")
                {
                    return null;
                }

                // Uses the group-aware file check with fixed numeric arguments. As in the other
                // lookup, a null URL means no record.
                String findUrl = await DisplayFWUpdateManager.CheckIsFileExistGroupAware(
                    modelName, fwVersion, mcuFWVersion, 100, 1, 10, 20);

                if (findUrl == null)
                {
                    return null;
                }

                // 依 serialNumber 字串的末四位計算可升級天數
                int delayDaysByRollingUpgradeRule = DisplayFWUpdateManager.GetDelayDaysByRollingUpgradeRule(GetLastFourDigits(serialNumber));

                DateTime checkDate = DateTime.Now.Date;
                DateTime remindDate = checkDate.AddDays(delayDaysByRollingUpgradeRule);

                Log.Information("[DisplayWidgetCenter::GetGlassesFWUpgradeInformation] UpgradeUrl: " + findUrl);
                Log.Information("[DisplayWidgetCenter::GetGlassesFWUpgradeInformation] Delay to: " + remindDate.ToString("yyyy-MM-dd"));

                var displayFWUpdateManager = new DisplayFWUpdateManager();

                int cdnFW;
                int cdnMcu;
                lock (DisplayFWUpdateManager.CdnStateLock)
                {
                    cdnFW = DisplayFWUpdateManager.CDNNewVersion;
                    cdnMcu = DisplayFWUpdateManager.CDNNewMCUVersion;
                }

                displayFWUpdateManager.Index = index;
                displayFWUpdateManager.ModelName = modelName;
                displayFWUpdateManager.SeriesNumber = serialNumber;
                displayFWUpdateManager.FWVersion = fwVersion;
                displayFWUpdateManager.NewFWVersion = cdnFW.ToString();
                displayFWUpdateManager.CheckDate = checkDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                displayFWUpdateManager.RemindDate = remindDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                displayFWUpdateManager.IsNewFile = false;
                if (mcuFWVersion != "")
                {
                    displayFWUpdateManager.MCUVersion = mcuFWVersion;
                    displayFWUpdateManager.NewMCUVersion = cdnMcu.ToString();
                }
                else
                {
                    displayFWUpdateManager.MCUVersion = "";
                    displayFWUpdateManager.NewMCUVersion = "";
                }

                if (displayFWUpdateManager != null)
                {
                    SendGradualRolloutEvent(displayFWUpdateManager);
                }

                return displayFWUpdateManager;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetGlassesFWUpgradeInformation] Error: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Reports one gradual-rollout count per built record under a monthly date type, tagged
        /// with the model name, the record's check date and the delay-days string.
        /// </summary>
        private void SendGradualRolloutEvent(DisplayFWUpdateManager modelInfo)
        {
            string delayDayString = DisplayFWUpdateManager.GetDelayDaysString();

            Log.Information("[DisplayWidgetCenter::SetGradualRolloutEvent] Series: " + CloudEventName.CloudEventSeries + " ,ModelName: " + modelInfo.ModelName + " ,CheckDate: " + modelInfo.CheckDate + " ,DelayDay: " + delayDayString);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, modelInfo.ModelName,
                "Gradual rollout", modelInfo.CheckDate, delayDayString, 1);
        }

        /// <summary>
        /// Supplies the serial number suffix for the rolling upgrade rule. Example: "AB12345678"
        /// gives "5678". A string shorter than four characters gives "9", and a null input throws
        /// inside the try and also gives "9".
        /// </summary>
        private string GetLastFourDigits(string input)
        {
            try
            {
                if (input.Length >= 4)
                {
                    return input.Substring(input.Length - 4);
                }

                Log.Information("[DisplayWidgetCenter::GetLastFourDigits] Return Default Value: 9");
                return "9";
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetLastFourDigits] Error: " + ex);
                return "9";
            }
        }

        /// <summary>
        /// Reads the MCU version over VCP from MainWindow.PresentMonitor, not from a device chosen
        /// by model name. A value of 254 in either field is treated as a failed read and gives an
        /// empty string. Otherwise only the minor value is returned as the version.
        /// </summary>
        private string GetSelfCalDeviceMCUFWVersion()
        {
            try
            {
                uint major = 0;
                uint minor = 0;

                vcpAPI.GetMCUFWVersion(MainWindow.PresentMonitor.ptr, ref minor, ref major);

                if (minor == 254 || major == 254)
                {
                    return "";
                }

                return (minor).ToString();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetSelfCalDeviceMCUFWVersion] Error: " + ex);
                return "";
            }
        }

        /// <summary>
        /// Updates matched records in place and appends the rest, matching on model name plus
        /// serial number. Every field except Index is copied, so an existing record keeps its
        /// original Index. If newDataList held two records for the same device, the first would be
        /// appended and the second would then overwrite it.
        /// </summary>
        private void MergeLists(List<DisplayFWUpdateManager> updateList, List<DisplayFWUpdateManager> newDataList)
        {
            foreach (var newItem in newDataList)
            {
                var existingItem = updateList.FirstOrDefault(item1 => item1.ModelName == newItem.ModelName && item1.SeriesNumber == newItem.SeriesNumber);
                if (existingItem != null)
                {
                    existingItem.FWVersion = newItem.FWVersion;
                    existingItem.NewFWVersion = newItem.NewFWVersion;
                    existingItem.MCUVersion = newItem.MCUVersion;
                    existingItem.NewMCUVersion = newItem.NewMCUVersion;
                    existingItem.CheckDate = newItem.CheckDate;
                    existingItem.RemindDate = newItem.RemindDate;
                    existingItem.IsNewFile = newItem.IsNewFile;
                }
                else
                {
                    updateList.Add(newItem);
                }
            }
        }
        #endregion
    }
}
