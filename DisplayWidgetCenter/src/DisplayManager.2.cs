using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using static DDCStructures;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Owns the display enumeration and every per-display probe, and also acts as the
    /// IProductRegister callback: UpdateProductList hands this instance to each ProductViewModel it
    /// creates as ProductRegisterCallback. Instance fields hold the helper objects and the data
    /// loaded for each enumeration. Results are written to static holders such as DisplayVariables,
    /// DeviceInfo and MainWindow.PresentMonitor rather than returned, apart from the list of
    /// display names.
    /// </summary>
    class DisplayManager : IProductRegister
    {
        /// <summary>
        /// Helper objects shared by all methods of this instance. vcpAPI carries the VCP feature
        /// reads and writes, such as brightness, firmware version, vendor code and dual display
        /// mode, while the DDCMethods calls used alongside it deal with monitor handles and
        /// capability strings.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        HDRInfo getHDRInfo = new HDRInfo();
        AppEvent appEvent = new AppEvent();
        EnumDisplay enumDisplay = new EnumDisplay();
        CapabilityManager capabilityManager = new CapabilityManager();
        DisplayFWUpdateManager displayFWUpdateManager = new DisplayFWUpdateManager();
        DeviceInfoHelper deviceInfoHelper = new DeviceInfoHelper();
        CapabilityConfigManager capabilityConfigManager = new CapabilityConfigManager();
        DisplayModeSupportManager displayModeSupportManager = new DisplayModeSupportManager();
        ProductRegistrationRecorder productRegistrationRecorder = new ProductRegistrationRecorder();

        /// <summary>
        /// Cached capability strings and firmware versions, keyed by model name and serial number.
        /// GetMonitorInfoAndCapabilityJson reloads it on each enumeration. GetCapability reads it
        /// to avoid the slow capability request and adds or updates entries, and the firmware
        /// update checks read the stored firmware version from it.
        /// </summary>
        List<CapabilityManager> capabilityList = new List<CapabilityManager>();
        /// <summary>
        /// Known devices with the date of their last daily usage upload. EnumDisplayDevice appends
        /// new model and serial pairs, and SendDailyUsedCloudEvent stamps every entry with today's
        /// date and saves the list.
        /// </summary>
        List<DeviceInfoHelper> deviceInfoList = new List<DeviceInfoHelper>();
        /// <summary>
        /// EDID data for each monitor as returned by GetAllMonitor. Positions matter:
        /// FindMonitorEDIDIndex returns an index into this list, and the clone loop in
        /// EnumDisplayDevice reads the entries that follow a group head's entry.
        /// </summary>
        List<BriveriaDisplayMonitorInfoCLR.MonitorInfo> monitorInfoList = new List<BriveriaDisplayMonitorInfoCLR.MonitorInfo>();
        /// <summary>
        /// Set by GetDWCSupportStatus for the display just probed and read straight afterwards in
        /// EnumDisplayDevice to decide whether CheckSetDialControlMode runs; it holds no meaning
        /// between probes.
        /// </summary>
        bool isSupportProArtCaliCtrlOControlMode = false;
        /// <summary>
        /// Physical-monitor handle of the display that GetDWCSupportStatus is currently probing.
        /// </summary>
        IntPtr odCheckPtr = IntPtr.Zero;
        /// <summary>
        /// Number of physical monitors found by the last GetTargetDisplayPhysicalMonitorsArray
        /// call, which covers only the monitor under the cursor.
        /// </summary>
        public uint cloneCount = 0;

        /// <summary>
        /// Empties every shared per-display list and the loaded data lists so that a new
        /// enumeration starts from nothing. An entry left over would shift the positions that tie
        /// one display's entries together across lists. It must run before
        /// GetMonitorInfoAndCapabilityJson, because it also clears the three lists that method
        /// reloads.
        /// </summary>
        private void InitGlobalVariables()
        {
            DeviceInfo.DeviseType.Clear();
            DeviceInfo.PhysicalMonitorHandles.Clear();
            DeviceInfo.ModelName.Clear();
            DeviceInfo.ScreenData.Clear();
            DeviceInfo.SerialNumber.Clear();
            DeviceInfo.HasNewFWVersion.Clear();
            DeviceInfo.UpgradeUrl.Clear();
            DeviceInfo.NewFWVersion.Clear();
            DeviceInfo.NewMCUVersion.Clear();
            DeviceInfo.ModelNameToMonitorHandles.Clear();

            // Device and rotation entries for the displays found; EnumDisplayDevice refills both.
            MainWindow.PresentMonitor.DeviceList.Clear();
            MainWindow.PresentMonitor.RotateList.Clear();

            // Reset here, and set to true by EnumDisplayDevice as soon as one screen passes
            // IsAUSDisplay or debug mode is on.
            DisplayVariables.IsBRIVERIADisplay = false;
            DisplayVariables.ODList.Clear();
            DisplayVariables.HueList.Clear();
            DisplayVariables.ASCRList.Clear();
            DisplayVariables.NewOLEDList.Clear();
            DisplayVariables.TaskbarDetectionList.Clear();
            DisplayVariables.BoundaryDetectionList.Clear();
            DisplayVariables.OuterDimmingControlList.Clear();
            DisplayVariables.GlobalDimmingControlList.Clear();
            DisplayVariables.DynamicShadowBoostList.Clear();
            DisplayVariables.MultiP3List.Clear();
            DisplayVariables.ScreenIndex.Clear();
            DisplayVariables.SplendidModeList.Clear();
            DisplayVariables.SRGBTypeList.Clear();
            DisplayVariables.DisplayHandle.Clear();
            DisplayVariables.DisplayCursorX.Clear();
            DisplayVariables.DisplayCursorY.Clear();
            DisplayVariables.InputSourceList.Clear();
            DisplayVariables.IsBRIVERIADisplayList.Clear();
            DisplayVariables.IsDDCCIValidList.Clear();
            DisplayVariables.CrosshairTypeList.Clear();
            DisplayVariables.TargetmodeEnableList.Clear();
            DisplayVariables.GamePlusControlList.Clear();
            DisplayVariables.GamePlusPosControlList.Clear();
            DisplayVariables.KVMList.Clear();
            DisplayVariables.BacklightLevelList.Clear();
            DisplayVariables.PriviToBatteryList.Clear();
            DisplayVariables.PriviToPDInList.Clear();
            DisplayVariables.PriviToPDOutList.Clear();

            DisplayVariables.CinemaHDRList.Clear();
            DisplayVariables.GamingHDRList.Clear();
            DisplayVariables.ConsoleHDRList.Clear();
            DisplayVariables.HDR400List.Clear();
            DisplayVariables.HDR500List.Clear();
            DisplayVariables.DolbyHDRBrightHDRList.Clear();
            DisplayVariables.DolbyHDRDarkList.Clear();
            DisplayVariables.DolbyHDRGamingList.Clear();
            DisplayVariables.DolbyHDRSoftwareList.Clear();

            DisplayVariables.AllDisplayRefreshRates.Clear();
            DisplayVariables.BrightnessInNitsStringList.Clear();
            DisplayVariables.DLMiraList.Clear();

            // Reset to 99 until EnumDisplayDevice meets an m1 display and stores that display's
            // screen group index.
            DeviceStatus.ARGlassIndex = 99;
            // These three lists are replaced by GetMonitorInfoAndCapabilityJson right after this
            // call in EnumDisplayDevice.
            monitorInfoList.Clear();
            capabilityList.Clear();
            deviceInfoList.Clear();
        }

        /// <summary>
        /// Builds the list shown while enumeration is still running: one entry holding the
        /// localized Searching_String text. It also appends one false entry to the crosshair,
        /// GamePlus, GamePlus position, KVM and target mode lists, so index 0 of those lists holds
        /// a value while the placeholder is shown. These entries stay until InitGlobalVariables
        /// clears the lists in the next EnumDisplayDevice call.
        /// </summary>
        public IList<string> DisplayMask()
        {
            string tempString = DeviceStatus.DeviceLanguageDictionary["Searching_String"] as string;
            IList<string> tempDisplayList = new List<string>();
            if (tempDisplayList.Count == 0)
            {
                tempDisplayList.Add(tempString);
                DisplayVariables.IsNewCrosshair = false;
                DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                DisplayVariables.GamePlusControlList.Add(false);
                DisplayVariables.GamePlusPosControlList.Add(false);
                DisplayVariables.KVMList.Add(false);
                DisplayVariables.TargetmodeEnableList.Add(false);
            }
            return tempDisplayList;
        }

        public enum VCPStatus
        {
            NoError = 0,
            NoSupport = 1,
            PhysicalMonitorError = 2,
        }

        /// <summary>
        /// Sets the private static field screens of System.Windows.Forms.Screen to null through
        /// reflection, so the next Screen.AllScreens call builds its list again instead of
        /// returning the list it kept from an earlier call. EnumDisplayDevice relies on
        /// Screen.AllScreens matching the current layout. If the runtime has no field by that name,
        /// GetField returns null and the call throws NullReferenceException.
        /// </summary>
        public void CleanAllScreensData()
        {
            typeof(System.Windows.Forms.Screen).GetField("screens", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Loads the saved registration records into the static RegList and resets their check
        /// status through ResetRecorderCheckStatus. UpdateProductList reads RegList, so this must
        /// run first; otherwise RegList keeps its empty initial value.
        /// </summary>
        public void GetRecorderAndResetCheckStatus()
        {
            RegList = ProductRegistrationRecorder.LoadRegRecorder();
            ProductRegistrationRecorder.ResetRecorderCheckStatus(RegList);
        }

        /// <summary>
        /// Reloads the capability cache, the device list and the EDID list from their sources. Each
        /// assignment replaces the whole field, so entries added during an earlier enumeration and
        /// not saved are gone afterwards.
        /// </summary>
        private void GetMonitorInfoAndCapabilityJson()
        {
            capabilityList = CapabilityManager.LoadCapabilityData();
            deviceInfoList = DeviceInfoHelper.LoadDeviceInfoData();
            monitorInfoList = BriveriaDisplayMonitorInfoCLR.MonitorInfo.GetAllMonitor();
        }

        /// <summary>
        /// Returns the position in monitorInfoList whose GetDeviceName equals the Screen device
        /// name, for example 0 for a match on the first entry. When nothing matches, the result is
        /// also 0, so callers then read the first EDID entry and cannot tell a miss from a match at
        /// position 0. An empty monitorInfoList also yields 0, and indexing with it throws.
        /// </summary>
        private int FindMonitorEDIDIndex(string deviceName)
        {
            int monitorIndex = 0;
            for (int i = 0; i < monitorInfoList.Count; i++)
            {
                if (deviceName == monitorInfoList[i].GetDeviceName())
                {
                    monitorIndex = i;
                    return monitorIndex;
                }
            }

            return monitorIndex;
        }

        /// <summary>
        /// Sends at most one Daily Usage count event per call and then marks every known device as
        /// uploaded today. A connected display qualifies when its model and serial match an entry
        /// in deviceInfoList whose UploadDate differs from today's string. The first such match
        /// sends the event with the product line derived from its model name, and isReadyToSend
        /// blocks any further send. Example: two matched displays, neither uploaded today, give one
        /// event, for the first. EnumDisplayDevice queues this on the thread pool after the
        /// DeviceInfo lists are filled. Any exception is logged and swallowed.
        /// </summary>
        public void SendDailyUsedCloudEvent()
        {
            try
            {
                bool isReadyToSend = false;
                string nowDate = Utils.GetNowDateString();
                ProductLine productLine = ProductLine.NONE;
                Serilog.Log.Information("[DisplayWidgetCenter::SendDailyUsedCloudEvent] Send Daily Usage Start");

                // Nothing to report without connected displays or known devices; the saved list is
                // then left untouched.
                if (DeviceInfo.ModelName.Count == 0 || deviceInfoList.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    foreach (var deviceInfoHelper in deviceInfoList)
                    {
                        // DeviceInfo.ModelName and DeviceInfo.SerialNumber are parallel, so index
                        // i picks the model and serial of the same display.
                        if (DeviceInfo.ModelName[i] == deviceInfoHelper.DeviceName && DeviceInfo.SerialNumber[i] == deviceInfoHelper.SeriesNumber)
                        {
                            // Comparing with today's string makes the event at most daily per
                            // device entry, and the flag limits each call to one event in total.
                            if (deviceInfoHelper.UploadDate != nowDate && !isReadyToSend)
                            {
                                isReadyToSend = true;
                                deviceInfoHelper.UploadDate = nowDate;
                                productLine = Utils.GetProductLine(deviceInfoHelper.DeviceName);
                                appEvent.SendCountEvent(DateType.Day, productLine.ToString(), deviceInfoHelper.DeviceName, "Daily Usage", "", "", 1);
                            }
                        }
                    }
                }

                // Every entry gets today's date, matched or not, so a device that was not
                // connected today also counts as uploaded. Saving stores the dates together with
                // any entries EnumDisplayDevice added.
                if (deviceInfoList != null)
                {
                    foreach (var deviceInfoHelper in deviceInfoList)
                    {
                        deviceInfoHelper.UploadDate = nowDate;
                    }
                    DeviceInfoHelper.SaveDeviceInfoData(deviceInfoList);
                }

                Serilog.Log.Information("[DisplayWidgetCenter::SendDailyUsedCloudEvent] Send Daily Usage End");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SendDailyUsedCloudEvent] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the whole display state and returns the numbered display names. It returns null
        /// when there is no EDID data or no screen, or when anything throws. Each Screen is one
        /// group: the monitor at the centre of its working area is looked up and its physical
        /// monitors are fetched. The first one, the group head, is probed when the EDID says the
        /// screen qualifies (IsAUSDisplay, or debug mode), and every further physical monitor of
        /// the group is probed in a second loop. A listed display gets a name such as "2.PG32UCDM"
        /// and entries in the per-display lists. When nothing is listed, a single placeholder name
        /// is returned instead.
        /// </summary>
        public IList<string> EnumDisplayDevice()
        {
            try
            {
                int index = 0;
                int monitorIndex = 0;
                string tempModelName = "";
                string tempEdidModelName = "";
                string tempEdidSerialNumber = "";
                string tempEdidManufactureId = "";
                string inputSource = "";
                bool isDLMiraModel = false;
                StringBuilder MCCSList = null;
                IList<string> tempDisplayList = new List<string> { };
                // One DeviceInfoToDDC value and one DeviceRotateInfo value serve every display;
                // their fields are overwritten before each Add.
                MainWindow.DeviceInfoToDDC temp;
                temp = new MainWindow.DeviceInfoToDDC();
                DeviceRotateInfo deviceRotateInfoTemp;
                deviceRotateInfoTemp = new DeviceRotateInfo();
                DDCStructures.tagPOINT point;
                point = new tagPOINT();
                UInt32 pdwNumberOfPhysicalMonitors = 0;
                PHYSICAL_MONITOR[] physical_monitors = null;

                // InitGlobalVariables empties the shared lists, including the three data lists,
                // and GetMonitorInfoAndCapabilityJson then reloads those three; swapping the two
                // calls would leave the data lists empty.
                tempDisplayList.Clear();
                InitGlobalVariables();
                GetMonitorInfoAndCapabilityJson();

                // Without EDID data the lookups below would index an empty list, so the method
                // stops here with null and leaves the shared lists cleared.
                if (monitorInfoList.Count == 0 || Screen.AllScreens.Count() == 0)
                {
                    return null;
                }

                DisplayVariables.AllScreensCnt = (uint)Screen.AllScreens.Count();
                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] ------ EnumDisplayDevice Start !! ------");
                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] ------ AllScreens Group Count():  " + Screen.AllScreens.Count().ToString() + " ------");
                // One pass per Screen. pdwNumberOfPhysicalMonitors reports how many physical
                // monitors sit behind it; the first is handled in this pass, the rest in the inner
                // loop further down.
                for (int screenGroup = 0; screenGroup < Screen.AllScreens.Count(); screenGroup++)
                {
                    // Per-group values are reset so that the probe of this screen starts clean.
                    monitorIndex = 0;
                    tempEdidModelName = "";
                    tempEdidSerialNumber = "";
                    tempEdidManufactureId = "";
                    isDLMiraModel = false;
                    pdwNumberOfPhysicalMonitors = 0;
                    physical_monitors = null;

                    // The centre of the working area lies on this screen, so the monitor handle
                    // found from it belongs to this screen. Example: a working area at X 1920, Y 0
                    // with width 2560 and height 1400 gives the point 3200, 700, using integer
                    // halves.
                    point.x = Screen.AllScreens[screenGroup].WorkingArea.X + Screen.AllScreens[screenGroup].WorkingArea.Width / 2;
                    point.y = Screen.AllScreens[screenGroup].WorkingArea.Y + Screen.AllScreens[screenGroup].WorkingArea.Height / 2;
                    // The point yields the monitor handle, which then gives the count and the
                    // physical monitor handles used for DDC/CI.
                    IntPtr ptrTemp = DDCMethods.MonitorFromPoint(point, 2);
                    DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(ptrTemp, ref pdwNumberOfPhysicalMonitors);

                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] ------ Group Index: " + screenGroup.ToString() + " ,Display count in group: " + pdwNumberOfPhysicalMonitors.ToString() + " ------");
                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] WorkingArea X:  " + Screen.AllScreens[screenGroup].WorkingArea.X.ToString() + " ,WorkingArea Y: " + Screen.AllScreens[screenGroup].WorkingArea.Y.ToString());

                    // EDID data is matched by the Screen device name; a miss falls back to entry
                    // 0, as FindMonitorEDIDIndex does.
                    monitorIndex = FindMonitorEDIDIndex(Screen.AllScreens[screenGroup].DeviceName);
                    tempEdidModelName = monitorInfoList[monitorIndex].GetModelName();
                    tempEdidSerialNumber = monitorInfoList[monitorIndex].GetSerialNumber();
                    tempEdidManufactureId = monitorInfoList[monitorIndex].GetManufactureId();

                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Model Name form EDID: " + tempEdidModelName + " ,SerialNumber: " + tempEdidSerialNumber + " ,ManufactureId: " + tempEdidManufactureId
                                            + " ,HMonitor: " + ptrTemp.ToString() + " ,DeviceName: " + Screen.AllScreens[screenGroup].DeviceName);

                    // Only screens whose EDID manufacturer id or model name qualifies are probed
                    // over DDC/CI here; debug mode probes every screen.
                    if (IsAUSDisplay(Screen.AllScreens[screenGroup]) || MainWindow.IsDebugMode)
                    {
                        DisplayVariables.IsBRIVERIADisplay = true;
                        // GetPhysicalMonitorsFromHMONITOR fills this array. With a count of 0 the
                        // array is empty and reading element 0 throws, which ends the whole
                        // enumeration through the outer catch with a null result.
                        physical_monitors = new PHYSICAL_MONITOR[pdwNumberOfPhysicalMonitors];
                        DDCMethods.GetPhysicalMonitorsFromHMONITOR(ptrTemp, pdwNumberOfPhysicalMonitors, physical_monitors);

                        // The group head is the first physical monitor; the checks below talk to
                        // its handle.
                        temp.PhyMonitorIntptr = physical_monitors[0].hPhysicalMonitor;
                        Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] hPhysicalMonitor: " + physical_monitors[0].hPhysicalMonitor.ToString());

                        try
                        {
                            // A successful brightness read shows the handle answers DDC/CI; m1
                            // displays pass without a read.
                            if (CheckIsPhyMonitorIntptrValid(tempEdidModelName, temp.PhyMonitorIntptr) || tempEdidModelName.ToLower() == "m1")
                            {
                                DisplayVariables.IsDDCCIValid = true;
                                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] DDCCI is OK");
                            }
                            else
                            {
                                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] hMonitor Error, Reget from EnumDisplayMonitors !!");
                                // Second chance: EnumDisplay looks up the monitor handle by the
                                // Screen device name instead of by point, the physical monitors
                                // are fetched again for it, and the first one is checked once
                                // more.
                                IntPtr ptrTemp2 = EnumDisplay.GetHMonitorFromDeviceName(Screen.AllScreens[screenGroup].DeviceName);
                                if (ptrTemp2 != IntPtr.Zero)
                                {
                                    pdwNumberOfPhysicalMonitors = 0;
                                    DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(ptrTemp2, ref pdwNumberOfPhysicalMonitors);
                                    physical_monitors = null;
                                    physical_monitors = new PHYSICAL_MONITOR[pdwNumberOfPhysicalMonitors];
                                    DDCMethods.GetPhysicalMonitorsFromHMONITOR(ptrTemp2, pdwNumberOfPhysicalMonitors, physical_monitors);
                                    temp.PhyMonitorIntptr = physical_monitors[0].hPhysicalMonitor;
                                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] New hMonitor: " + ptrTemp2.ToString() + " ,hPhysicalMonitor: " + temp.PhyMonitorIntptr.ToString());

                                    if (CheckIsPhyMonitorIntptrValid(tempEdidModelName, temp.PhyMonitorIntptr))
                                    {
                                        DisplayVariables.IsDDCCIValid = true;
                                    }
                                    else
                                    {
                                        DisplayVariables.IsDDCCIValid = false;
                                    }
                                }
                                else
                                {
                                    DisplayVariables.IsDDCCIValid = false;
                                }
                            }
                            Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Is DDCCI Valid: " + DisplayVariables.IsDDCCIValid.ToString());
                        }
                        catch (Exception e)
                        {
                            Serilog.Log.Error("[DisplayWidgetCenter::EnumDisplayDevice] CheckIsPhyMonitorIntptrValid Error: " + e.ToString());
                        }

                        // A head that answers DDC/CI is listed only if it passes the vendor check
                        // or a name rule. A head that does not answer is listed anyway in the else
                        // branch, with every feature off.
                        if (DisplayVariables.IsDDCCIValid)
                        {
                            bool isSKipSecondDisplay = false;
                            // For MQ149CD heads, when the EDID list holds two MQ149CD entries, the
                            // monitor's dual display mode decides whether this head is skipped;
                            // see isSkipSecondaryDisplay.
                            if (tempEdidModelName == "MQ149CD")
                            {
                                // IsAllDualDisplayExist is static and InitGlobalVariables does not
                                // reset it, so once it is true the EDID count is not taken again
                                // in later enumerations.
                                if (!IsAllDualDisplayExist)
                                {
                                    IsAllDualDisplayExist = IsDualDisplayAllExist();
                                }

                                if (IsAllDualDisplayExist)
                                {
                                    isSKipSecondDisplay = isSkipSecondaryDisplay(physical_monitors[0].hPhysicalMonitor);
                                }
                            }

                            if (!isSKipSecondDisplay)
                            {
                                // The vendor code read from the head decides whether its
                                // capability is read. The result stays in
                                // DisplayVariables.IsBriveriaVCP and is copied into the lists
                                // below.
                                DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(true, temp.PhyMonitorIntptr);
                                if (DisplayVariables.IsBriveriaVCP)
                                {
                                    tempModelName = "";
                                    // GetCapability may return a cached or built-in default string
                                    // instead of reading the monitor; null means none of those was
                                    // available.
                                    MCCSList = GetCapability(temp.PhyMonitorIntptr, tempEdidModelName, tempEdidSerialNumber);

                                    if (MCCSList != null)
                                    {
                                        // The head is listed under its EDID name whatever model
                                        // name the capability holds.
                                        tempModelName = GetModelNameFormCapability(MCCSList);
                                        inputSource = GetInputSource(MCCSList);
                                        // GetDWCSupportStatus parses the capability and writes the
                                        // feature flags into DisplayVariables. Those flags are
                                        // copied into the per-display lists further down, so
                                        // nothing may change them in between.
                                        GetDWCSupportStatus(tempEdidModelName, tempEdidSerialNumber, MCCSList, temp.PhyMonitorIntptr);
                                        // This is true only when the capability lists key 0f for a
                                        // model whose name contains pa. The dial check may then
                                        // switch the mode by writing to the monitor.
                                        if (isSupportProArtCaliCtrlOControlMode)
                                        {
                                            CheckSetDialControlMode(temp.PhyMonitorIntptr);
                                        }

                                        // A capability model name of proartdisplay is generic, so
                                        // the EDID name is taken. A pa32ucdm head gets Hue support
                                        // forced on after GetDWCSupportStatus, whatever the
                                        // capability said.
                                        if (tempModelName != null && tempModelName.ToLower() == "proartdisplay")
                                        {
                                            tempModelName = tempEdidModelName;
                                        }
                                        else if (tempEdidModelName.ToLower() == "pa32ucdm")
                                        {
                                            DisplayVariables.IsSupportHue = true;
                                            tempModelName = tempEdidModelName;
                                        }
                                    }
                                    else
                                    {
                                        Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Get Capability Fail !");
                                        inputSource = "";
                                        // This also clears IsBriveriaVCP. A group head whose
                                        // capability cannot be read is therefore listed below only
                                        // through the "m1" or mb166b/mb165b name rules.
                                        SetDWCSupportStatusToDefault();
                                    }
                                }

                                // m1 displays get no capability, because GetCapability returns
                                // null for them, but this rule lists them. The last m1 seen sets
                                // ARGlassIndex to its screen group.
                                if (tempEdidModelName.ToLower() == "m1")
                                {
                                    tempModelName = tempEdidModelName;
                                    isDLMiraModel = true;
                                    DeviceStatus.ARGlassIndex = (uint)screenGroup;
                                }
                                else if (tempEdidModelName.ToLower().Contains("mb166b") || tempEdidModelName.ToLower().Contains("mb165b"))
                                {
                                    isDLMiraModel = true;
                                    DisplayVariables.IsBriveriaVCP = true;
                                }

                                // Each listed head appends one entry to each list in this block,
                                // in the same order as DeviceInfo.ModelName, so position i
                                // describes the same display in these lists.
                                // AllDisplayRefreshRates is the exception; it only grows when
                                // rates are found. The values come from the DisplayVariables
                                // fields that GetDWCSupportStatus or SetDWCSupportStatusToDefault
                                // set for this display.
                                if (DisplayVariables.IsBriveriaVCP || isDLMiraModel)
                                {
                                    // index counts listed displays only, starting at 1, and
                                    // prefixes their names. Example: the second listed display
                                    // with EDID name PG32UCDM becomes "2.PG32UCDM".
                                    index++;
                                    tempDisplayList.Add(index.ToString() + "." + tempEdidModelName);
                                    // ScreenIndex keeps the Screen position, so displays from one
                                    // group share a value.
                                    DisplayVariables.ScreenIndex.Add(screenGroup);
                                    DisplayVariables.InputSourceList.Add(inputSource);
                                    // The handle comes from physical_monitors, which holds the
                                    // re-fetched handles if the second chance above ran.
                                    DisplayVariables.DisplayHandle.Add(physical_monitors[0].hPhysicalMonitor);
                                    DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                                    DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                                    DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                                    DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                                    DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                                    DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                                    DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                                    DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                                    DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                                    DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                                    DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);

                                    DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                                    DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                                    DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                                    DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);

                                    DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                                    DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                                    DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                                    DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                                    // Target mode starts disabled for every listed display.
                                    DisplayVariables.TargetmodeEnableList.Add(false);

                                    // One pixel up and to the left of the working-area centre used
                                    // for the monitor lookup.
                                    DisplayVariables.DisplayCursorX.Add(point.x - 1);
                                    DisplayVariables.DisplayCursorY.Add(point.y - 1);

                                    DisplayVariables.PriviToBatteryList.Add(DisplayVariables.IsSupportPriviToBatteryLevel);
                                    DisplayVariables.PriviToPDInList.Add(DisplayVariables.PriviToPDInString);
                                    DisplayVariables.PriviToPDOutList.Add(DisplayVariables.PriviToPDOutString);

                                    DisplayVariables.CinemaHDRList.Add(DisplayVariables.IsSupportCinemaHDR);
                                    DisplayVariables.GamingHDRList.Add(DisplayVariables.IsSupportGamingHDR);
                                    DisplayVariables.ConsoleHDRList.Add(DisplayVariables.IsSupportConsoleHDR);
                                    DisplayVariables.HDR400List.Add(DisplayVariables.IsSupportHDR400);
                                    DisplayVariables.HDR500List.Add(DisplayVariables.IsSupportHDR500);
                                    DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                                    DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                                    DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                                    DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);

                                    DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);

                                    // Refresh rates are looked up by the Screen device name; a
                                    // null result adds no entry.
                                    List<double> displayFrequency = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenGroup].DeviceName);
                                    if (displayFrequency != null)
                                    {
                                        DisplayVariables.AllDisplayRefreshRates.Add(displayFrequency);
                                    }
                                    // DeviceInfo entries for a head use the EDID model name and
                                    // serial number. The firmware, registration and daily usage
                                    // code later index these lists in step. The firmware fields
                                    // start empty and CheckDisplayHasNewFWVersion rebuilds them.
                                    DeviceInfo.ModelName.Add(tempEdidModelName);
                                    DeviceInfo.SerialNumber.Add(tempEdidSerialNumber);
                                    DeviceInfo.DeviseType.Add(DeviseType.Display);
                                    DeviceInfo.ScreenData.Add(Screen.AllScreens[screenGroup]);
                                    DeviceInfo.PhysicalMonitorHandles.Add(temp.PhyMonitorIntptr);
                                    DeviceInfo.HasNewFWVersion.Add(false);
                                    DeviceInfo.UpgradeUrl.Add("");
                                    DeviceInfo.NewFWVersion.Add("");
                                    DeviceInfo.NewMCUVersion.Add("");
                                    // The DDC entry carries the same numbered name as the display
                                    // list.
                                    temp.SerialNumber = tempEdidSerialNumber;
                                    temp.DeviceFriendName = index.ToString() + "." + tempEdidModelName;

                                    MainWindow.PresentMonitor.DeviceList.Add(temp);

                                    // The display is added to the device list when its model and
                                    // serial pair is new; SendDailyUsedCloudEvent later saves the
                                    // list.
                                    if (!deviceInfoHelper.CheckIfDeviceExists(deviceInfoList, tempEdidModelName, tempEdidSerialNumber))
                                    {
                                        if (deviceInfoList != null)
                                        {
                                            deviceInfoList = deviceInfoHelper.AddDeviceInfo(deviceInfoList, tempEdidModelName, tempEdidSerialNumber, "");
                                        }
                                    }

                                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Save BRIVERIA Display Settings Done, Group Head: " + screenGroup.ToString());
                                }
                                else
                                {
                                    // Such a head answers DDC/CI but neither passes the vendor
                                    // check nor matches a name rule. It stays out of the display
                                    // list and the DeviceInfo lists, though the DLMira and
                                    // rotation entries below are still added.
                                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Is BRIVERIA Display but not support DWC !!!");
                                }
                            }
                        }
                        else
                        {
                            // A head that passed the EDID test but not the DDC/CI check is still
                            // listed so it appears to the user, with the vendor flag and every
                            // feature flag off.
                            DisplayVariables.IsBriveriaVCP = false;
                            index++;
                            tempDisplayList.Add(index.ToString() + "." + tempEdidModelName);
                            // The feature flags are reset before they are copied, so this display
                            // cannot inherit the previous display's flags.
                            SetDWCSupportStatusToDefault();
                            DisplayVariables.ScreenIndex.Add(screenGroup);
                            DisplayVariables.InputSourceList.Add(inputSource);
                            DisplayVariables.DisplayHandle.Add(physical_monitors[0].hPhysicalMonitor);
                            DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                            DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                            DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                            DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                            DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                            DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                            DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                            DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                            DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                            DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                            DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);

                            DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                            DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                            DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                            DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);

                            DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                            DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                            DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                            DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                            DisplayVariables.TargetmodeEnableList.Add(false);

                            DisplayVariables.DisplayCursorX.Add(point.x - 1);
                            DisplayVariables.DisplayCursorY.Add(point.y - 1);

                            DisplayVariables.PriviToBatteryList.Add(DisplayVariables.IsSupportPriviToBatteryLevel);
                            DisplayVariables.PriviToPDInList.Add(DisplayVariables.PriviToPDInString);
                            DisplayVariables.PriviToPDOutList.Add(DisplayVariables.PriviToPDOutString);

                            DisplayVariables.CinemaHDRList.Add(DisplayVariables.IsSupportCinemaHDR);
                            DisplayVariables.GamingHDRList.Add(DisplayVariables.IsSupportGamingHDR);
                            DisplayVariables.ConsoleHDRList.Add(DisplayVariables.IsSupportConsoleHDR);
                            DisplayVariables.HDR400List.Add(DisplayVariables.IsSupportHDR400);
                            DisplayVariables.HDR500List.Add(DisplayVariables.IsSupportHDR500);
                            DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                            DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                            DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                            DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);

                            DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);


                            List<double> displayFrequency = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenGroup].DeviceName);
                            if (displayFrequency != null)
                            {
                                DisplayVariables.AllDisplayRefreshRates.Add(displayFrequency);
                            }

                            DeviceInfo.ModelName.Add(tempEdidModelName);
                            DeviceInfo.SerialNumber.Add(tempEdidSerialNumber);
                            DeviceInfo.DeviseType.Add(DeviseType.Display);
                            DeviceInfo.ScreenData.Add(Screen.AllScreens[screenGroup]);
                            DeviceInfo.PhysicalMonitorHandles.Add(temp.PhyMonitorIntptr);
                            DeviceInfo.HasNewFWVersion.Add(false);
                            DeviceInfo.UpgradeUrl.Add("");
                            DeviceInfo.NewFWVersion.Add("");
                            DeviceInfo.NewMCUVersion.Add("");
                            temp.SerialNumber = tempEdidSerialNumber;
                            temp.DeviceFriendName = index.ToString() + "." + tempEdidModelName;

                            MainWindow.PresentMonitor.DeviceList.Add(temp);
                        }

                        // DLMiraList gets 1 for mb166b or mb165b heads and 0 otherwise. It is
                        // appended for every head that passed the EDID test, whether it was listed
                        // or not.
                        if (tempEdidModelName.ToLower().Contains("mb166b") || tempEdidModelName.ToLower().Contains("mb165b"))
                        {
                            DisplayVariables.DLMiraList.Add(1);
                        }
                        else
                        {
                            DisplayVariables.DLMiraList.Add(0);
                        }

                        // Rotation entries use the screen group as DeviceIndex and the current
                        // value of the index counter in the name.
                        deviceRotateInfoTemp.DeviceFriendName = index.ToString() + "." + tempEdidModelName;
                        deviceRotateInfoTemp.SeriesNumber = tempEdidSerialNumber;
                        deviceRotateInfoTemp.DeviceIndex = screenGroup;
                        MainWindow.PresentMonitor.RotateList.Add(deviceRotateInfoTemp);
                    }

                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] First device in group has enumed !");

                    // Second loop: physical monitors 1 and up of the same group. They are probed
                    // like the head, but without the second-chance handle lookup and with their
                    // own listing rules.
                    if (pdwNumberOfPhysicalMonitors > 1)
                    {
                        for (int phyMonitorsIndex = 1; phyMonitorsIndex < pdwNumberOfPhysicalMonitors; phyMonitorsIndex++)
                        {
                            Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Display count under group:" + phyMonitorsIndex);
                            tempModelName = "";
                            inputSource = "";
                            isDLMiraModel = false;

                            // The EDID entry is taken at the head's position plus the monitor's
                            // position in the group. This requires a group's EDID entries to
                            // follow each other in monitorInfoList; an index past the end throws
                            // and the method returns null.
                            string tempEdidModelNameClone = monitorInfoList[monitorIndex + phyMonitorsIndex].GetModelName();
                            string tempEdidSerialNumberClone = monitorInfoList[monitorIndex + phyMonitorsIndex].GetSerialNumber();
                            string tempEdidManufactureIdClone = monitorInfoList[monitorIndex + phyMonitorsIndex].GetManufactureId();

                            // This monitor's own physical handle, from the array fetched for the
                            // head.
                            temp.PhyMonitorIntptr = physical_monitors[phyMonitorsIndex].hPhysicalMonitor;

                            Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Clone EdidModelName:" + tempEdidModelNameClone + " ,tempEdidSerialNumber: " + tempEdidSerialNumberClone + " ,tempEdidManufactureId: " + tempEdidManufactureIdClone);

                            try
                            {
                                // Only the brightness read decides here; an m1 name still passes
                                // inside CheckIsPhyMonitorIntptrValid.
                                if (CheckIsPhyMonitorIntptrValid(tempEdidModelNameClone, temp.PhyMonitorIntptr))
                                {
                                    DisplayVariables.IsDDCCIValid = true;
                                }
                                else
                                {
                                    DisplayVariables.IsDDCCIValid = false;
                                }
                                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] IsDDCCIValid: " + DisplayVariables.IsDDCCIValid.ToString());
                            }
                            catch (Exception e)
                            {
                                Serilog.Log.Error("[DisplayWidgetCenter::EnumDisplayDevice] pdwNumberOfPhysicalMonitors CheckIsPhyMonitorIntptrValid Error: " + e.ToString());
                            }

                            // A clone that answers DDC/CI is listed if it passes the vendor check
                            // or a name rule. One that does not answer is listed only when its
                            // EDID manufacturer id is AUS.
                            if (DisplayVariables.IsDDCCIValid)
                            {
                                bool isSKipSecondDisplay = false;

                                // Unlike the head path, this only reads IsAllDualDisplayExist, so
                                // an MQ149CD head or an earlier enumeration must already have set
                                // it.
                                if (tempEdidModelNameClone == "MQ149CD")
                                {
                                    if (IsAllDualDisplayExist)
                                    {
                                        isSKipSecondDisplay = isSkipSecondaryDisplay(temp.PhyMonitorIntptr);
                                    }
                                }

                                if (!isSKipSecondDisplay)
                                {
                                    // Same vendor check as for the head, against this clone's
                                    // handle.
                                    DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(true, temp.PhyMonitorIntptr);
                                    if (DisplayVariables.IsBriveriaVCP)
                                    {
                                        // An empty model and serial make GetCapability skip the
                                        // cache and read from the monitor, taking the model name
                                        // from the reply. If that read fails, the model-specific
                                        // defaults compare against an empty name.
                                        MCCSList = GetCapability(temp.PhyMonitorIntptr, "", "");
                                        if (MCCSList != null)
                                        {
                                            tempModelName = GetModelNameFormCapability(MCCSList);
                                            inputSource = GetInputSource(MCCSList);

                                            // A missing or generic capability name falls back to
                                            // the clone's EDID name.
                                            if (tempModelName == null || tempModelName.ToLower() == "proartdisplay")
                                            {
                                                tempModelName = tempEdidModelNameClone;
                                            }

                                            // The clone's EDID serial is kept only when the
                                            // capability name equals the EDID name exactly, letter
                                            // case included; otherwise the serial is blank. This
                                            // serial goes into the DDC entry, the device list and
                                            // the rotation entry, while DeviceInfo.SerialNumber
                                            // gets the one chosen by FindSerialNumber.
                                            if (tempEdidModelNameClone == tempModelName)
                                            {
                                                tempEdidSerialNumber = tempEdidSerialNumberClone;
                                            }
                                            else
                                            {
                                                tempEdidSerialNumber = "";
                                            }

                                            // The clone's EDID name and serial drive the feature
                                            // checks and the capability config, even when the
                                            // capability reported a different name.
                                            GetDWCSupportStatus(tempEdidModelNameClone, tempEdidSerialNumberClone, MCCSList, temp.PhyMonitorIntptr);
                                            if (isSupportProArtCaliCtrlOControlMode)
                                            {
                                                CheckSetDialControlMode(temp.PhyMonitorIntptr);
                                            }
                                        }
                                        else
                                        {
                                            // Without a capability the clone is named by its EDID
                                            // name.
                                            tempModelName = tempEdidModelNameClone;
                                            inputSource = "";
                                            Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Capability null !!!");
                                            // This also clears IsBriveriaVCP. Without a
                                            // capability, this clone is listed only if its EDID
                                            // name contains mb166 or mb165.
                                            SetDWCSupportStatusToDefault();
                                        }
                                    }

                                    // This test reads the group head's EDID name,
                                    // tempEdidModelName. When it is m1, the clone takes that name
                                    // and ARGlassIndex is set to this group.
                                    if (tempEdidModelName.ToLower() == "m1")
                                    {
                                        tempModelName = tempEdidModelName;
                                        isDLMiraModel = true;
                                        DeviceStatus.ARGlassIndex = (uint)screenGroup;
                                    }
                                    else if (tempEdidModelNameClone.ToLower().Contains("mb166") || tempEdidModelNameClone.ToLower().Contains("mb165"))
                                    {
                                        isDLMiraModel = true;
                                        DisplayVariables.IsBriveriaVCP = true;
                                    }

                                    // Listed clones are named by tempModelName, which is the
                                    // capability name or its EDID fallback, while heads use the
                                    // EDID name.
                                    if (DisplayVariables.IsBriveriaVCP || isDLMiraModel)
                                    {
                                        index++;
                                        tempDisplayList.Add(index.ToString() + "." + tempModelName);
                                        // FindSerialNumber searches the EDID list by name and
                                        // steps past serials already taken, so two clones of one
                                        // model get different serials when the EDID list holds
                                        // both.
                                        string serialNumber = FindSerialNumber(tempEdidModelNameClone, screenGroup);

                                        DisplayVariables.ScreenIndex.Add(screenGroup);
                                        DisplayVariables.InputSourceList.Add(inputSource);
                                        DisplayVariables.DisplayHandle.Add(physical_monitors[phyMonitorsIndex].hPhysicalMonitor);
                                        DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                                        DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                                        DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                                        DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                                        DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                                        DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                                        DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                                        DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                                        DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                                        DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                                        DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                                        DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                                        DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                                        DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                                        DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);

                                        DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                                        DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                                        DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                                        DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                                        DisplayVariables.TargetmodeEnableList.Add(false);

                                        DisplayVariables.DisplayCursorX.Add(point.x - 1);
                                        DisplayVariables.DisplayCursorY.Add(point.y - 1);

                                        DisplayVariables.PriviToBatteryList.Add(DisplayVariables.IsSupportPriviToBatteryLevel);
                                        DisplayVariables.PriviToPDInList.Add(DisplayVariables.PriviToPDInString);
                                        DisplayVariables.PriviToPDOutList.Add(DisplayVariables.PriviToPDOutString);

                                        DisplayVariables.CinemaHDRList.Add(DisplayVariables.IsSupportCinemaHDR);
                                        DisplayVariables.GamingHDRList.Add(DisplayVariables.IsSupportGamingHDR);
                                        DisplayVariables.ConsoleHDRList.Add(DisplayVariables.IsSupportConsoleHDR);
                                        DisplayVariables.HDR400List.Add(DisplayVariables.IsSupportHDR400);
                                        DisplayVariables.HDR500List.Add(DisplayVariables.IsSupportHDR500);
                                        DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                                        DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                                        DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                                        DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);

                                        DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);

                                        List<double> displayFrequency = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenGroup].DeviceName);
                                        if (displayFrequency != null)
                                        {
                                            DisplayVariables.AllDisplayRefreshRates.Add(displayFrequency);
                                        }
                                        // DeviceInfo gets the same name as the display list and
                                        // the serial chosen by FindSerialNumber.
                                        DeviceInfo.ModelName.Add(tempModelName);
                                        DeviceInfo.SerialNumber.Add(serialNumber);
                                        DeviceInfo.DeviseType.Add(DeviseType.Display);
                                        DeviceInfo.ScreenData.Add(Screen.AllScreens[screenGroup]);
                                        DeviceInfo.PhysicalMonitorHandles.Add(temp.PhyMonitorIntptr);
                                        DeviceInfo.HasNewFWVersion.Add(false);
                                        DeviceInfo.UpgradeUrl.Add("");
                                        DeviceInfo.NewFWVersion.Add("");
                                        DeviceInfo.NewMCUVersion.Add("");
                                        temp.SerialNumber = tempEdidSerialNumber;
                                        temp.DeviceFriendName = index.ToString() + "." + tempModelName;

                                        MainWindow.PresentMonitor.DeviceList.Add(temp);

                                        // The device list entry uses tempModelName and the serial
                                        // chosen above, which may be blank.
                                        if (!deviceInfoHelper.CheckIfDeviceExists(deviceInfoList, tempModelName, tempEdidSerialNumber))
                                        {
                                            deviceInfoList = deviceInfoHelper.AddDeviceInfo(deviceInfoList, tempModelName, tempEdidSerialNumber, "");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A clone without DDC/CI is still listed when its EDID
                                // manufacturer id is AUS, with every feature off; other clones
                                // without DDC/CI are not listed.
                                if (tempEdidManufactureIdClone.ToUpper() == "AUS") //Search other BRIVERIA devices
                                {
                                    DisplayVariables.IsBriveriaVCP = false;
                                    index++;
                                    tempDisplayList.Add(index.ToString() + "." + tempEdidModelNameClone);
                                    string serialNumber = FindSerialNumber(tempEdidModelNameClone, screenGroup);

                                    // Flags are reset before they are copied; inputSource is the
                                    // empty value set at the top of this iteration.
                                    SetDWCSupportStatusToDefault();
                                    DisplayVariables.ScreenIndex.Add(screenGroup);
                                    DisplayVariables.InputSourceList.Add(inputSource);
                                    DisplayVariables.DisplayHandle.Add(physical_monitors[phyMonitorsIndex].hPhysicalMonitor);
                                    DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                                    DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                                    DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                                    DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                                    DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                                    DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                                    DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                                    DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                                    DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                                    DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                                    DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                                    DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                                    DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                                    DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                                    DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);

                                    DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                                    DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                                    DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                                    DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                                    DisplayVariables.TargetmodeEnableList.Add(false);

                                    DisplayVariables.DisplayCursorX.Add(point.x - 1);
                                    DisplayVariables.DisplayCursorY.Add(point.y - 1);

                                    DisplayVariables.PriviToBatteryList.Add(DisplayVariables.IsSupportPriviToBatteryLevel);
                                    DisplayVariables.PriviToPDInList.Add(DisplayVariables.PriviToPDInString);
                                    DisplayVariables.PriviToPDOutList.Add(DisplayVariables.PriviToPDOutString);

                                    DisplayVariables.CinemaHDRList.Add(DisplayVariables.IsSupportCinemaHDR);
                                    DisplayVariables.GamingHDRList.Add(DisplayVariables.IsSupportGamingHDR);
                                    DisplayVariables.ConsoleHDRList.Add(DisplayVariables.IsSupportConsoleHDR);
                                    DisplayVariables.HDR400List.Add(DisplayVariables.IsSupportHDR400);
                                    DisplayVariables.HDR500List.Add(DisplayVariables.IsSupportHDR500);
                                    DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                                    DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                                    DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                                    DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);

                                    DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);

                                    List<double> displayFrequency = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenGroup].DeviceName);
                                    if (displayFrequency != null)
                                    {
                                        DisplayVariables.AllDisplayRefreshRates.Add(displayFrequency);
                                    }
                                    DeviceInfo.ModelName.Add(tempEdidModelNameClone);
                                    DeviceInfo.SerialNumber.Add(serialNumber);
                                    DeviceInfo.DeviseType.Add(DeviseType.Display);
                                    DeviceInfo.ScreenData.Add(Screen.AllScreens[screenGroup]);
                                    DeviceInfo.PhysicalMonitorHandles.Add(temp.PhyMonitorIntptr);
                                    DeviceInfo.HasNewFWVersion.Add(false);
                                    DeviceInfo.UpgradeUrl.Add("");
                                    DeviceInfo.NewFWVersion.Add("");
                                    DeviceInfo.NewMCUVersion.Add("");
                                    // This branch stores the clone's own EDID serial in the DDC
                                    // entry.
                                    temp.SerialNumber = tempEdidSerialNumberClone;
                                    temp.DeviceFriendName = index.ToString() + "." + tempEdidModelNameClone;
                                    MainWindow.PresentMonitor.DeviceList.Add(temp);
                                }
                            }

                            // For clones, DLMiraList tests tempModelName, which stays empty for a
                            // clone listed through the AUS branch and so gives 0. An entry is
                            // appended for every clone, listed or not.
                            if (tempModelName.ToLower().Contains("mb166") || tempModelName.ToLower().Contains("mb165"))
                            {
                                DisplayVariables.DLMiraList.Add(1);
                            }
                            else
                            {
                                DisplayVariables.DLMiraList.Add(0);
                            }

                            // Rotation entries for clones use the clone's EDID name and the serial
                            // variable shared with the head path.
                            deviceRotateInfoTemp.DeviceFriendName = index.ToString() + "." + tempEdidModelNameClone;
                            deviceRotateInfoTemp.SeriesNumber = tempEdidSerialNumber;
                            deviceRotateInfoTemp.DeviceIndex = screenGroup;
                            MainWindow.PresentMonitor.RotateList.Add(deviceRotateInfoTemp);
                        }
                    }
                }

                // No display was listed. A single placeholder name is returned so the list has one
                // entry, and one default entry goes into many per-display lists so that they have
                // an entry at index 0.
                if (tempDisplayList.Count == 0)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] tempDisplayList count is 0 !");
                    // "BRIVERIA Display" means at least one screen passed the EDID check but none
                    // was listed.
                    tempModelName = DisplayVariables.IsBRIVERIADisplay ? "BRIVERIA Display" : "No Support Device";
                    tempDisplayList.Add(tempModelName);
                    // Default flags are set before copying. The DeviceInfo lists stay empty, so
                    // the firmware and registration loops find no displays.
                    SetDWCSupportStatusToDefault();
                    DisplayVariables.IsBriveriaVCP = false;
                    // Tells the rest of the program that no supported display exists.
                    DeviceStatus.isBRIVERIADisplayExist = false;
                    DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                    DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                    DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                    DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                    DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                    DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                    DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                    DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                    DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                    DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                    DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);

                    DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                    DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                    DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                    DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);

                    DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                    DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                    DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                    DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);

                    DisplayVariables.PriviToBatteryList.Add(DisplayVariables.IsSupportPriviToBatteryLevel);
                    DisplayVariables.PriviToPDInList.Add(DisplayVariables.PriviToPDInString);
                    DisplayVariables.PriviToPDOutList.Add(DisplayVariables.PriviToPDOutString);

                    DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);
                    DisplayVariables.TargetmodeEnableList.Add(false);

                    // The placeholder name also goes into the device list, with an empty serial.
                    deviceInfoList = deviceInfoHelper.AddDeviceInfo(deviceInfoList, tempModelName, "", "");
                }
                else
                {
                    // Set whenever at least one display was listed.
                    DeviceStatus.isBRIVERIADisplayExist = true;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] EnumDisplayDevice done ready to check device");

                // The usage event is sent off the calling thread, so enumeration returns without
                // waiting for it. The method reads the DeviceInfo lists as they are when it runs.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    SendDailyUsedCloudEvent();
                });

                // Published before the registration sync starts; that sync reads the DeviceInfo
                // lists, not this list.
                DisplayVariables.DisplayList = tempDisplayList;

                // The registration sync runs in the background and is not awaited. It returns at
                // once when DisplayFWUpdateManager.IsInternetReady is false.
                if (!MainWindow.IsOEMDebugMode)
                {
                    Task.Run(async () => await GetUnregisteredProductProcess());
                }

                // Fills DeviceInfo.ModelNameToMonitorHandles from the DeviceInfo lists built
                // above, so it must run after them.
                AddDevicesToIntPtrDictionary();
                Serilog.Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] EnumDisplayDevice End !!");
                return tempDisplayList;
            }
            catch (Exception e)
            {
                // Any exception, including index errors from the EDID or physical-monitor arrays,
                // ends the enumeration with null and leaves the shared lists partly filled.
                Serilog.Log.Error("[DisplayWidgetCenter::EnumDisplayDevice] Error: " + e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Picks the default auto theme index from the product line of the first display name.
        /// Example: ProductLine.ProArt gives 3, MainStream or Portable gives 2, NONE or LightBar
        /// gives 1, and any other line falls through to 2. A null or empty list leaves the setting
        /// unchanged.
        /// </summary>
        public void GetSetFirstDeviceTheme(IList<string> tempDisplayList)
        {
            if (tempDisplayList == null || tempDisplayList.Count == 0)
            {
                return;
            }

            // The first entry is a numbered name such as "1.PA32UCDM", or the placeholder text
            // when nothing was listed.
            ProductLine productLine = Utils.GetProductLine(tempDisplayList[0]);
            if (productLine == ProductLine.NONE || productLine == ProductLine.LightBar)
            {
                UserVariables.UAutoThemeDefaultIndex = 1;
                return;
            }
            else if (productLine == ProductLine.MainStream || productLine == ProductLine.Portable)
            {
                UserVariables.UAutoThemeDefaultIndex = 2;
                return;
            }
            else if (productLine == ProductLine.ProArt)
            {
                UserVariables.UAutoThemeDefaultIndex = 3;
                return;
            }
            UserVariables.UAutoThemeDefaultIndex = 2;
        }

        /// <summary>
        /// Treats a handle as usable when a brightness read over it succeeds. It tries up to three
        /// times, waiting MainWindow.PresentMonitor.Delay_Time between attempts, and m1 models pass
        /// without any read. The last Win32 error is logged only after all three reads fail.
        /// </summary>
        private bool CheckIsPhyMonitorIntptrValid(string modelName, IntPtr ptr)
        {
            if (modelName.ToLower() == "m1")
            {
                return true;
            }

            UInt32 readCurrent = 0, readMaximum = 0;
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetBrightness(ptr, ref readCurrent, ref readMaximum))
                {
                    return true;
                }
            }

            int error = Marshal.GetLastWin32Error();
            Serilog.Log.Information("[DisplayWidgetCenter::CheckIsHandlerAvailable] VCP error: " + error.ToString());
            return false;
        }

        /// <summary>
        /// Hands the dial to the PC when the monitor currently controls it.
        /// IsDialControlledByMonitor decides, and nothing is written otherwise.
        /// </summary>
        private void CheckSetDialControlMode(IntPtr ptr)
        {
            if (IsDialControlledByMonitor(ptr))
            {
                SetDialControlModeToPC(ptr);
            }
        }

        /// <summary>
        /// Reads the CaliCtrlO control mode up to four times and stops at the first success. A low
        /// byte of 254 in the maximum gives false. Otherwise the low byte of the current value is
        /// compared: anything but 1, together with a maximum of exactly 257, means the monitor
        /// controls the dial. Example: maximum 257 and current 0x0100 give low byte 0, so true;
        /// current 0x0101 gives 1, so false. If every read fails, both values stay 0 and the result
        /// is false.
        /// </summary>
        private bool IsDialControlledByMonitor(IntPtr ptr)
        {
            uint current = 0, maximum = 0;

            // i runs from 0 to 3, so there are up to four reads and three waits.
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetCaliCtrlOControlMode(ptr, ref current, ref maximum))
                {
                    break;
                }
            }

            if ((maximum & (255u)) == 254)
            {
                return false;
            }

            current = current & 255u;
            if (current != 1 && maximum == 257)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes 257, the same value IsDialControlledByMonitor requires as the maximum.
        /// </summary>
        private bool SetDialControlModeToPC(IntPtr ptr)
        {
            return vcpAPI.SetCaliCtrlOControlMode(ptr, 257u);
        }

        /// <summary>
        /// True once the EDID list holds at least two monitors named MQ149CD, in any letter case.
        /// The loop stops as soon as the second one is counted.
        /// </summary>
        private bool IsDualDisplayAllExist()
        {
            uint num = 0u;
            for (int i = 0; i < monitorInfoList.Count; i++)
            {
                if (monitorInfoList[i].GetModelName().ToUpper() == "MQ149CD")
                {
                    num++;
                }
                if (num >= 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides from the dual display mode read whether an MQ149CD monitor is left out of the
        /// list. With a maximum of 256 or more, the second-lowest byte must be 2 and the maximum
        /// must not be 517: 513 (0x0201) is skipped, while 517 (0x0205) and 769 (0x0301) are not.
        /// With a smaller maximum, the monitor is skipped when the read succeeded and either value
        /// is 254.
        /// </summary>
        private bool isSkipSecondaryDisplay(IntPtr hMonitor)
        {
            uint current = 0, maximum = 0;
            bool isRetrun = false;
            isRetrun = vcpAPI.GetDualDisplayMode(hMonitor, ref maximum, ref current);

            if (maximum >= 256)
            {
                if (((maximum & 65280) >> 8) == 2 && maximum != 517)
                {
                    return true;
                }
            }
            else if ((maximum == 254 || current == 254) && isRetrun)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers each listed display with DeviceInfo.AddDevice, using the model, serial and
        /// handle at the same position in the three DeviceInfo lists, then logs the resulting
        /// model-to-handles map. A list shorter than ModelName throws, and the exception is logged.
        /// </summary>
        private void AddDevicesToIntPtrDictionary()
        {
            try
            {
                Serilog.Log.Information("[DisplayWidgetCenter::AddDevicesToIntPtrDictionary] Add Devices To IntPtrDictionary Start");

                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    DeviceInfo.AddDevice(DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i], DeviceInfo.PhysicalMonitorHandles[i]);
                }

                foreach (var kvp in DeviceInfo.ModelNameToMonitorHandles)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::AddDevicesToDictionary] ModelName: " + kvp.Key);
                    foreach (var ptr in kvp.Value)
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::AddDevicesToDictionary] IntPtr: " + ptr.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AddDevicesToIntPtrDictionary] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Turns one display's capability string into DisplayVariables feature flags. The string is
        /// parsed once into a dictionary of lowercase VCP codes and their listed values, and each
        /// check reads that dictionary. Some checks depend on substrings of the model name: names
        /// containing pa take their presets from e3 and get no HDR modes, while other names read
        /// their presets from dc. The flags describe only this display, and EnumDisplayDevice
        /// copies them right after the call. Any exception is logged and leaves the flags set so
        /// far.
        /// </summary>
        private void GetDWCSupportStatus(string modelName, string serialNumber, StringBuilder stringBuilder, IntPtr intPtr)
        {
            try
            {
                Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
                result = NewCapabilityParserMethod(stringBuilder);

                // After a failed parse every flag is reset, and the checks below still run. For a
                // null dictionary each returns false, an empty string or a fresh preset list,
                // except ChecksPriviToPowerDeliveryInFromDictionary, which returns null.
                if (result == null)
                {
                    SetDWCSupportStatusToDefault();
                }

                // Cleared first so a value from the previous display cannot reach the dial check
                // in EnumDisplayDevice.
                isSupportProArtCaliCtrlOControlMode = false;

                // This is a plain substring test on the lowercased name, so any model name
                // containing pa takes this branch.
                if (modelName.ToLower().Contains("pa"))
                {
                    DisplayVariables.SplendidMode = ChecksProArtPresetFromDictionary(result);
                    DisplayVariables.IsSupportMultiP3 = CheckMultiP3FromDictionary(result);
                    isSupportProArtCaliCtrlOControlMode = CheckProArtCaliCtrlOControlModeFromDictionary(result);
                    DisplayVariables.BrightnessInNitsString = CheckBrightnessInNitsFromDictionary(result);
                }
                else // IF not ProArt Display, do not show P3 color options.
                {
                    DisplayVariables.SplendidMode = ChecksSplendidModeFromDictionary(result);
                    DisplayVariables.BrightnessInNitsString = string.Empty;
                }

                // Dynamic Shadow Boost is read only for names containing pg, xg or vg; other
                // models have it off whatever the capability lists.
                if (modelName.ToLower().Contains("pg") || modelName.ToLower().Contains("xg") || modelName.ToLower().Contains("vg"))
                {
                    DisplayVariables.IsSupportDynamicShadowBoost = ChecksDynamicShadowBoostFromDictionary(result);
                }
                else
                {
                    DisplayVariables.IsSupportDynamicShadowBoost = false;
                }

                // Battery and power delivery data are read only for names containing mb or mq.
                if (modelName.ToLower().Contains("mb") || modelName.ToLower().Contains("mq"))
                {
                    DisplayVariables.IsSupportPriviToBatteryLevel = ChecksPriviToBatteryLevelFromDictionary(result);
                    DisplayVariables.PriviToPDInString = ChecksPriviToPowerDeliveryInFromDictionary(result);
                    DisplayVariables.PriviToPDOutString = ChecksPriviToPowerDeliveryOutFromDictionary(result);
                }
                else
                {
                    DisplayVariables.IsSupportPriviToBatteryLevel = false;
                    DisplayVariables.PriviToPDInString = string.Empty;
                    DisplayVariables.PriviToPDOutString = string.Empty;
                }

                DisplayVariables.IsSRGBCalibration = ChecksRGBTypeFromDictionary(result);
                DisplayVariables.IsNewCrosshair = CheckCrosshairTypeFromDictionary(result);
                // odCheckPtr must be set before IsSupportODFromDictionary runs, because its
                // fallback reads the live OD value from that handle when e0 is absent.
                odCheckPtr = intPtr;
                DisplayVariables.IsSupportOD = IsSupportODFromDictionary(result);
                DisplayVariables.IsSupportHue = IsSupportHueFromDictionary(result);
                // This check also sets the four detection and dimming flags as a side effect.
                DisplayVariables.IsSupportNewOLED = IsSupportNewOLEDTypeFromDictionary(result);
                DisplayVariables.IsSupportASCR = IsSupportASCRFromDictionary(result);
                DisplayVariables.IsSupportGamePlus = IsSupportGamePlusFromDictionary(result);

                DisplayVariables.IsSupportKVM = IsSupportKVMFromDictionary(result);

                DisplayVariables.IsSupportBacklightLevel = IsSupportBacklightLevelFromDictionary(result);

                // Position control is considered only when GamePlus itself is supported.
                if (DisplayVariables.IsSupportGamePlus)
                {
                    DisplayVariables.IsSupportGamePlusPosControl = IsSupportGamePlusPositionFromDictionary(result);
                }
                else
                {
                    DisplayVariables.IsSupportGamePlusPosControl = false;
                }

                // HDR modes are read from e2 only for names without pa; for pa names every HDR
                // flag is switched off here.
                if (!modelName.ToLower().Contains("pa"))
                {
                    CheckAdvanceHDRFromDictionary(modelName, result);
                }
                else
                {
                    DisplayVariables.IsSupportAdvanceHDR = false;
                    DisplayVariables.IsSupportHDR10 = false;
                    DisplayVariables.IsSupportHDRDolby = false;
                    DisplayVariables.IsSupportCinemaHDR = false;
                    DisplayVariables.IsSupportGamingHDR = false;
                    DisplayVariables.IsSupportConsoleHDR = false;
                    DisplayVariables.IsSupportHDR400 = false;
                    DisplayVariables.IsSupportHDR500 = false;
                    DisplayVariables.IsSupportDolbyHDRBright = false;
                    DisplayVariables.IsSupportDolbyHDRDark = false;
                    DisplayVariables.IsSupportDolbyHDRGaming = false;
                    DisplayVariables.IsSupportDolbyHDRSoftware = false;
                }

                // The parsed dictionary and the handle also go to the capability config manager
                // for this model and serial.
                capabilityConfigManager.GetDisplayCapabilityConfigAndAddToList(modelName, serialNumber, result, intPtr);

                DisplayModeSupportManager.GetGeneralDisplayModeSupportSettings(modelName);
                DisplayModeSupportManager.GetAllModeCapabilityByModelName(modelName);
                DisplayModeSupportManager.GetSpecificModeCapability(modelName, 5);
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetDWCSupportStatus] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Resets feature flags to off for a display with no usable capability. Also clears
        /// IsBriveriaVCP, so callers that need that flag set must set it afterwards.
        /// </summary>
        private void SetDWCSupportStatusToDefault()
        {
            SetSplendidModeAll(false);
            DisplayVariables.IsBriveriaVCP = false;
            DisplayVariables.IsSRGBCalibration = false;
            DisplayVariables.IsNewCrosshair = false;
            DisplayVariables.IsSupportGamePlus = false;
            DisplayVariables.IsSupportGamePlusPosControl = false;
            DisplayVariables.IsSupportASCR = false;
            DisplayVariables.IsSupportHue = false;
            DisplayVariables.IsSupportOD = false;
            DisplayVariables.IsSupportDynamicShadowBoost = false;
            DisplayVariables.IsSupportNewOLED = false;
            DisplayVariables.IsSupportKVM = false;
            DisplayVariables.IsSupportBacklightLevel = false;
            DisplayVariables.IsSupportMultiP3 = false;

            DisplayVariables.IsSupportTaskbarDetection = false;
            DisplayVariables.IsSupportBoundaryDetection = false;
            DisplayVariables.IsSupportOuterDimmingControl = false;
            DisplayVariables.IsSupportGlobalDimmingControl = false;

            DisplayVariables.IsSupportPriviToBatteryLevel = false;
            DisplayVariables.PriviToPDInString = string.Empty;
            DisplayVariables.PriviToPDOutString = string.Empty;

            DisplayVariables.IsSupportCinemaHDR = false;
            DisplayVariables.IsSupportGamingHDR = false;
            DisplayVariables.IsSupportConsoleHDR = false;
            DisplayVariables.IsSupportHDR400 = false;
            DisplayVariables.IsSupportHDR500 = false;
            DisplayVariables.IsSupportDolbyHDRBright = false;
            DisplayVariables.IsSupportDolbyHDRDark = false;
            DisplayVariables.IsSupportDolbyHDRGaming = false;
            DisplayVariables.IsSupportDolbyHDRSoftware = false;
        }

        /// <summary>
        /// Turns the vendor flag, every splendid index and most feature flags on, the reverse of
        /// SetDWCSupportStatusToDefault. KVM, backlight level, MultiP3 and the battery and power
        /// delivery values are left as they are.
        /// </summary>
        private void SetDWCDebugSupportStatus()
        {
            SetSplendidModeAll(true);
            DisplayVariables.IsBriveriaVCP = true;
            DisplayVariables.IsSRGBCalibration = true;
            DisplayVariables.IsNewCrosshair = true;
            DisplayVariables.IsSupportGamePlus = true;
            DisplayVariables.IsSupportGamePlusPosControl = true;
            DisplayVariables.IsSupportASCR = true;
            DisplayVariables.IsSupportHue = true;
            DisplayVariables.IsSupportOD = true;
            DisplayVariables.IsSupportDynamicShadowBoost = true;
            DisplayVariables.IsSupportNewOLED = true;

            DisplayVariables.IsSupportTaskbarDetection = true;
            DisplayVariables.IsSupportBoundaryDetection = true;
            DisplayVariables.IsSupportOuterDimmingControl = true;
            DisplayVariables.IsSupportGlobalDimmingControl = true;

            DisplayVariables.IsSupportCinemaHDR = true;
            DisplayVariables.IsSupportGamingHDR = true;
            DisplayVariables.IsSupportConsoleHDR = true;
            DisplayVariables.IsSupportHDR400 = true;
            DisplayVariables.IsSupportHDR500 = true;
            DisplayVariables.IsSupportDolbyHDRBright = true;
            DisplayVariables.IsSupportDolbyHDRDark = true;
            DisplayVariables.IsSupportDolbyHDRGaming = true;
            DisplayVariables.IsSupportDolbyHDRSoftware = true;
        }

        /// <summary>
        /// Sets all 28 splendid mode indices at once. Index20, which
        /// ChecksProArtPresetFromDictionary can set, is not touched.
        /// </summary>
        private void SetSplendidModeAll(bool isEnable)
        {
            DisplayVariables.SplendidMode.Index01 = isEnable;
            DisplayVariables.SplendidMode.Index02 = isEnable;
            DisplayVariables.SplendidMode.Index03 = isEnable;
            DisplayVariables.SplendidMode.Index04 = isEnable;
            DisplayVariables.SplendidMode.Index05 = isEnable;
            DisplayVariables.SplendidMode.Index06 = isEnable;
            DisplayVariables.SplendidMode.Index07 = isEnable;
            DisplayVariables.SplendidMode.Index08 = isEnable;
            DisplayVariables.SplendidMode.Index09 = isEnable;
            DisplayVariables.SplendidMode.Index0A = isEnable;
            DisplayVariables.SplendidMode.Index0B = isEnable;
            DisplayVariables.SplendidMode.Index0E = isEnable;
            DisplayVariables.SplendidMode.Index0F = isEnable;
            DisplayVariables.SplendidMode.Index10 = isEnable;
            DisplayVariables.SplendidMode.Index11 = isEnable;
            DisplayVariables.SplendidMode.Index12 = isEnable;
            DisplayVariables.SplendidMode.Index13 = isEnable;
            DisplayVariables.SplendidMode.Index14 = isEnable;
            DisplayVariables.SplendidMode.Index16 = isEnable;
            DisplayVariables.SplendidMode.Index17 = isEnable;
            DisplayVariables.SplendidMode.Index18 = isEnable;
            DisplayVariables.SplendidMode.Index19 = isEnable;
            DisplayVariables.SplendidMode.Index1A = isEnable;
            DisplayVariables.SplendidMode.Index1B = isEnable;
            DisplayVariables.SplendidMode.Index1C = isEnable;
            DisplayVariables.SplendidMode.Index1D = isEnable;
            DisplayVariables.SplendidMode.Index1E = isEnable;
            DisplayVariables.SplendidMode.Index1F = isEnable;
        }

        /// <summary>
        /// Returns the monitor handle under the mouse cursor. A failed cursor read throws
        /// Win32Exception with the last error code.
        /// </summary>
        private static IntPtr GetCurrentMonitor()
        {
            var point = new DDCStructures.tagPOINT();
            if (!DDCMethods.GetCursorPos(out point))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return DDCMethods.MonitorFromPoint(point, 0);
        }

        /// <summary>
        /// Fetches the physical monitors behind the monitor under the cursor and records their
        /// count in cloneCount. A failed fetch throws Win32Exception before cloneCount changes.
        /// </summary>
        public DDCStructures.PHYSICAL_MONITOR[] GetTargetDisplayPhysicalMonitorsArray()
        {
            var monitor = GetCurrentMonitor();
            var count = new uint();

            DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(monitor, ref count);
            var monitors = new DDCStructures.PHYSICAL_MONITOR[count];

            if (!DDCMethods.GetPhysicalMonitorsFromHMONITOR(monitor, count, monitors))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            cloneCount = count;
            return monitors;
        }

        /// <summary>
        /// Chooses a serial number for a monitor by model name, preferring one that no listed
        /// display has taken yet. The first EDID entry whose model name is contained in tempString
        /// is tried first. Whenever the current pick equals a serial already in
        /// DeviceInfo.SerialNumber, index grows by one and the search restarts at that EDID
        /// position. Example: EDID entries 0 and 1 are both XY1 with serials A and B, A is already
        /// listed, and index is 0; the first pick is A, index becomes 1 and the pick becomes B. Any
        /// exception gives an empty string.
        /// </summary>
        private string FindSerialNumber(string tempString, int index)
        {
            try
            {
                string serialNumber = GetSerialNumberByDisplayName(tempString, index, false);

                // DeviceInfo.SerialNumber holds the serials of the displays listed so far in this
                // enumeration.
                foreach (var serial in DeviceInfo.SerialNumber)
                {
                    if (serialNumber == serial)
                    {
                        index++;
                        serialNumber = GetSerialNumberByDisplayName(tempString, index, true);
                    }
                }

                Serilog.Log.Information("[DisplayWidgetCenter::FindSerialNumber] serialNumber: " + serialNumber);
                return serialNumber;

            }
            catch
            {
                Serilog.Log.Error("[DisplayWidgetCenter::FindSerialNumber] Error !!");
                return "";
            }
        }
        /// <summary>
        /// Returns the serial of the first EDID entry whose model name is contained in displayName,
        /// both compared in upper case. The search starts at position 0, or at index when
        /// isSearchNext is set. An EDID entry with an empty model name matches any name. No match
        /// gives an empty string.
        /// </summary>
        private string GetSerialNumberByDisplayName(string displayName, int index, bool isSearchNext)
        {
            int startIndex = isSearchNext ? index : 0;

            for (int i = startIndex; i < monitorInfoList.Count; i++)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::GetSerialNumberByDisplayName] Index: " + i.ToString() +
                                        " ModelName: " + monitorInfoList[i].GetModelName() +
                                        " SerialNumber: " + monitorInfoList[i].GetSerialNumber());
                if (displayName.ToUpper().Contains(monitorInfoList[i].GetModelName().ToUpper()))
                {
                    return monitorInfoList[i].GetSerialNumber();
                }
            }

            return "";
        }

        /// <summary>
        /// Produces the capability string for a monitor, from the cache when possible. With a
        /// cached model, a non-empty name and OEM debug mode off, the firmware version read over
        /// VCP is compared with the cached one. If they are equal, or the version cannot be read,
        /// the cached string is used; if they differ, the capability is read again from the monitor
        /// and the cache is updated. Otherwise the monitor is asked directly and the reply is added
        /// to the cache. If this yields nothing, built-in strings stand in for models of
        /// ProductLine.ProArt and four named models.
        /// </summary>
        private StringBuilder GetCapability(IntPtr ptr, string modelName, string serialNumber)
        {
            try
            {
                StringBuilder MCCSList = null;

                // m1 models have no capability to read, so null is returned before any cache or
                // DDC/CI work.
                if (modelName.ToLower() == "m1")
                {
                    return null;
                }

                // An empty model name, as clones pass, always takes the direct path.
                if (capabilityManager.IsModelInCapList(capabilityList, modelName, serialNumber) && modelName != "" && !MainWindow.IsOEMDebugMode)
                {
                    uint readCurrentTemp = 0, readMaxiumTemp = 0;
                    int tempLengthTemp = 0;
                    bool isGetVCPSuccess = false;
                    string currentFWVersion = "";
                    string currentFWVersionFromVCP = "";
                    string StoredFWVersion = "";

                    // The cached and live firmware versions are compared as strings; the live
                    // value is the decimal text of the current value read over VCP.
                    StoredFWVersion = capabilityManager.GetFWVersionFromList(capabilityList, modelName, serialNumber);
                    isGetVCPSuccess = vcpAPI.GetFWVersion(ptr, ref readCurrentTemp, ref readMaxiumTemp);
                    currentFWVersionFromVCP = readCurrentTemp.ToString();

                    Serilog.Log.Information("[DisplayWidgetCenter::UpdateCapabiityList] FWVersion From List: " + StoredFWVersion + " ,FWVersion From VCP: " + currentFWVersionFromVCP + " ,SerialNumber: " + serialNumber);

                    // A failed VCP read keeps the cached string.
                    if (currentFWVersionFromVCP != StoredFWVersion && isGetVCPSuccess)
                    {
                        tempLengthTemp = 0;
                        bool isGotLength = false;

                        // Asks for the capability length up to 21 times, with Delay_Time between
                        // attempts, so a monitor that never answers costs 20 waits.
                        for (int i = 0; i <= 20; i++)
                        {
                            if (i > 0)
                            {
                                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                                Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] Get Capability in List Retry Count: " + i.ToString());
                            }
                            isGotLength = DDCMethods.GetCapabilitiesStringLength(ptr, ref tempLengthTemp);
                            if (isGotLength)
                            {
                                break;
                            }
                        }

                        // If no length was obtained, MCCSList stays null and the defaults further
                        // down apply.
                        if (isGotLength)
                        {
                            // The builder's capacity is the reported length;
                            // CapabilitiesRequestAndCapabilitiesReply writes the reply into it.
                            MCCSList = new StringBuilder(tempLengthTemp);
                            DDCMethods.CapabilitiesRequestAndCapabilitiesReply(ptr, MCCSList, tempLengthTemp);

                            currentFWVersion = GetModelNameFormCapability(MCCSList).Trim();

                            // Updates the cached entry for this serial with the new capability
                            // text and the firmware version read over VCP.
                            capabilityManager.UpdateDeviceFWVersionAndCapabilityToList(capabilityList, currentFWVersion, currentFWVersionFromVCP, serialNumber, MCCSList.ToString());
                        }
                    }
                    else
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] Get Capability From Local List !!");
                        // Cache hit: the stored capability string is used without asking the
                        // monitor.
                        MCCSList = capabilityManager.GetCapabilityStringFromList(capabilityList, modelName, serialNumber);
                    }
                }
                else
                {
                    // Direct path, taken for models not in the cache, for an empty name, or in OEM
                    // debug mode.
                    Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] Get Capability From Monitor !!");
                    int tempLength = 0;
                    string currentFWVersion = "";
                    bool isGotLength = false;

                    // Same retry scheme as above: up to 21 length requests with Delay_Time between
                    // them.
                    for (int i = 0; i <= 20; i++)
                    {
                        if (i > 0)
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                            Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] Get Capability Retry Count: " + i.ToString());
                        }

                        isGotLength = DDCMethods.GetCapabilitiesStringLength(ptr, ref tempLength);
                        if (isGotLength)
                        {
                            break;
                        }
                    }

                    if (isGotLength)
                    {
                        MCCSList = new StringBuilder(tempLength);
                        DDCMethods.CapabilitiesRequestAndCapabilitiesReply(ptr, MCCSList, tempLength);
                        // The firmware version is read after the capability, with up to three
                        // tries; it is "0" when every read fails.
                        currentFWVersion = GetFWVersion(ptr);

                        // Clones pass an empty name, so the model name is taken from the reply.
                        if (tempLength > 0 && modelName == "")
                        {
                            modelName = GetModelNameFormCapability(MCCSList).Trim();
                        }

                        // A reply is cached only under a non-empty model name that is not in the
                        // cache yet.
                        if (!capabilityManager.IsModelInCapList(capabilityList, modelName, serialNumber) && modelName != "")
                        {
                            capabilityList = capabilityManager.AddDeviceCapabilityToList(capabilityList, modelName, currentFWVersion, serialNumber, MCCSList.ToString());
                        }
                    }
                }

                // Fallbacks for when neither the cache nor the monitor gave a capability. The
                // name-based ones match only the name passed in or taken from the reply.
                if (MCCSList == null)
                {
                    // Models of ProductLine.ProArt get one of two built-in strings, chosen by
                    // Utils.IsMainPASeries. Both give the generic model name ProArtDisplay, which
                    // EnumDisplayDevice replaces with the EDID name.
                    if (Utils.GetProductLine(modelName) == ProductLine.ProArt)
                    {
                        if (Utils.IsMainPASeries(modelName))
                        {
                            string defaultStrAllFunction = "(prot(monitor) type(LCD)model(ProArtDisplay) cmds(01 02 03 07 0C F3) vcp(02 04 05 08 0B 0C 10 12 14(04 05 08 0E 0F) 16 18 1A 52 60(11 12 0F) 62 6C 6E 70 72 86(01 02 0B) 87(00 0A 14 1E 28 32 3C 46 50 5A 64) 8A 8D(01 02) 90 AC AE B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DF DC(26 0D 27 28 25 24 21 20 0E 0F) E1(00 01) E3(01 05 08 09 0A 0B 0E 0F 10 11 12 16 17 1E) E4(00 01 02 03 04) E6 E7(00 01 02 60 61 62 63 70 71 72) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 FF) ED(00 01 02 03) EF F2 F3(01 02 03) F4(00 01 02 03 04 05) F5 F7 F8 F9 FB(01 02 03 04 06 07 08 09 0A 0B 0C 0E 0F) FC(081F) FD(1A05) FF)mccs_ver(2.2)asset_eep(32)mpu(01)mswhql(1))";
                            MCCSList = new StringBuilder();
                            MCCSList.Append(defaultStrAllFunction);
                            Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] Get Main PA Capability Fail, Use Default Cap: " + MCCSList.ToString());
                        }
                        else
                        {
                            string defaultStr = "(prot(monitor) type(LCD)model(ProArtDisplay) cmds(01 02 03 07 0C F3) vcp(02 04 05 08 0B 0C 0F 10 12 14(04 05 08 0E 0F 11) 16 18 1A 52 60(0F 11 15) 61(01 02 03) 62 6B(00 01) 6C 6E 70 72 82(00 01) 87 8A 90 AA(01 02 03 04) C0 C6 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 02 04 05) DD(00 01) E0 E1(00 01) E3(01 05 08 09 0A 0B 0E 14 16 17 1F 20) E4(00 01 02 03) E5(0503) E6 E7(00 02 06 60 61 62 63 70 71 72) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07 08 09 0A 0B) EC(01 FF) EF F2 F4(00 01 02 03 04 05 09 0A FE) F5 F6 F7 F8 FB(01 02 03 04 08 09 0A 0B 0C 0E) FC(183D) FD(1A04) FF)mccs_ver(2.2)asset_eep(32)mpu(01)mswhql(1))";
                            MCCSList = new StringBuilder();
                            MCCSList.Append(defaultStr);
                            Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] Get PA Capability Fail, Use Default Cap: " + MCCSList.ToString());
                        }
                    }

                    // These four models each get a fixed string that names the model itself; the
                    // checks compare the whole lowercase name.
                    if (modelName.ToLower() == "pg49wcd")
                    {
                        string PG49WCD = "(prot(monitor)type(LCD)model(PG49WCD)cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 52 60(0F 11 1A) 62 72(50 78 96) 86(02 0B) 8A 8D(01 02) AC AE B2 B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 30 31) D6(01 05) DC(03 0B 0D 0E 11 12 13 14 20) DF E2(00 01 02 03 04 05) e3(07 08 09 0a 0b 0c) E4(00 01) E6(00 01) E8(01 02 03 04 05 06 07 08) E9(00 01) EA(00 01) EB(00 01) EC(00 06 07 08 09 0A 0B) EE(00 1E 28 32 3C 5A) EF(00 01 02 03 FF) F0(00 01 02 03 04) F2(01 02) F6(00 01 02) FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";
                        MCCSList = new StringBuilder();
                        MCCSList.Append(PG49WCD);
                    }
                    else if (modelName.ToLower() == "pg34wcdm")
                    {
                        string PG34WCDM = "(prot(monitor)type(LCD)model(PG34WCDM)cmds(01 02 03 07 0C E3 F3)vcp(02 03 04 08 10 12 14(05 06 08 0B) 16 18 1A 52 60(0F 11 12 1A) 62 72(50 60 78 90 A0) 86(02 0B) 87 8D(01 02) CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) DF E0(00 01 02 03 04 05) E1(00 01) E2(01 02 03) E3(00 01 02 03 04 05 06 07 08 09 0A 0B 0C) E4(00 01 02 03 04 05) E5(00 01 02 03) E6(00 01 02 03 04) E7(00 01) E8(01 02 03 04 05 06 07 08) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 01) EF F0(00 01) F2 F3(02 03) F4 F5 F6 F7 F8(00 02 04 08) F9(00 01 02 03) FA FB FC(849F) FD(00FD) FF) mswhql(1)mccs_ver(2.0)asset_eep(32)mpu_ver(01))";
                        MCCSList = new StringBuilder();
                        MCCSList.Append(PG34WCDM);
                    }
                    else if (modelName.ToLower() == "pg32ucdm")
                    {
                        string PG32UCDM = "(prot(monitor)type(LCD)model(PG32UCDM)cmds(01 02 03 07 0C E3 F3)vcp(04 08 0B 0C 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 60(11 12 0F 1A) 72 87 8A CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) E1(00 01) E2(01 02 03) E3(07 08 09 0a 0b 0c) E4(00 01 02 03 04 05) E5(00 01 02 03 04) E6 E7(00 01) E8(01 02 03 04 05 06 07 08) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 01) EE EF F2 F3(01 02 03) F4(00 01 02 03 04 05) F5 F6 F7 F8(00 02 04 08) F9(00 01 02 03) FA FB FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";
                        MCCSList = new StringBuilder();
                        MCCSList.Append(PG32UCDM);
                    }
                    else if (modelName.ToLower() == "xg27acdng")
                    {
                        string XG27ACDNG = "(prot(monitor)type(LCD)model(XG27ACDNG)cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 52 60(0F 11 12 1A) 62 72(50 64 78 8C A0) 86(02 0B) 8A 8D(01 02) AC AE B2 B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) DF E1(00 01) E2(00 01 02 03) E3(00 07 08 09 0a 0b 0c) E4(00 01 02 03 04 05) E5(00 01 02 03 04) E6(00 01 02 03 04) E7(00 01) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(01 FF) EE(00 01) EF(02 0A) F3(02 03 04) F4(00 01 02 03 04) F5 F6 F7 F8(00 02 04 08) F9 FA FB FC(019F) FD(7879) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";
                        MCCSList = new StringBuilder();
                        MCCSList.Append(XG27ACDNG);
                    }
                }

                if (MCCSList != null)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::GeCapability] GetCapability: " + MCCSList.ToString());
                }

                return MCCSList;
            }
            catch
            {
                // Any exception, including one from the cache helpers, is swallowed and returned
                // as null without logging.
                return null;
            }
        }

        /// <summary>
        /// Extracts the VCP section of a capability string and parses it into a dictionary from VCP
        /// code to its listed values. The text between the first vcp( and the first mswhql after it
        /// is parsed. Example: "...vcp(02 14(04 05) fd(0a02))mswhql(1)" gives the segment "02 14(04
        /// 05) fd(0a02))", which yields key 02 with no values, 14 with 04 and 05, and fd with 0a02.
        /// A string without vcp( throws inside and gives null. Without mswhql, the rest of the
        /// string, including entries such as mccs_ver, is parsed as well.
        /// </summary>
        private Dictionary<string, List<string>> NewCapabilityParserMethod(StringBuilder MCCSList)
        {
            try
            {
                // Lowercasing comes before splitting, so every key and value in the result is
                // lowercase whatever the monitor sent.
                string[] afterSplit = MCCSList.ToString().ToLower().Split(new string[] { "vcp(" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new string[] { "mswhql" }, StringSplitOptions.RemoveEmptyEntries);
                // afterSplit[0] is the VCP section up to the first mswhql.
                Dictionary<string, List<string>> result = ParseString(afterSplit[0]);

                // Logging only, at debug level.
                foreach (var entry in result)
                {
                    if (entry.Value.Count > 0)
                    {
                        Serilog.Log.Debug("[DisplayWidgetCenter::GeCapability] entry.Key: " + entry.Key + " ,entry.Value: " + string.Join(", ", entry.Value));
                    }
                    else
                    {
                        Serilog.Log.Debug("[DisplayWidgetCenter::GeCapability] entry.Key: " + entry.Key);
                    }
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Splits a VCP segment into codes and their value lists. The pattern is a run of word
        /// characters, optionally followed by a parenthesised group that contains no closing
        /// parenthesis. Values are split on single spaces, so two spaces in a row give an empty
        /// value. A repeated code keeps only the values of its last occurrence. Stray characters
        /// such as an extra closing parenthesis are passed over, because they cannot start a match.
        /// </summary>
        private Dictionary<string, List<string>> ParseString(string input)
        {
            var result = new Dictionary<string, List<string>>();
            var regex = new Regex(@"(\w+)(?:\(([^)]+)\))?");
            var matches = regex.Matches(input);

            foreach (Match match in matches)
            {
                var key = match.Groups[1].Value;
                var value = new List<string>();

                if (match.Groups[2].Success)
                {
                    value.AddRange(match.Groups[2].Value.Split(' '));
                }

                result[key] = value;
            }

            return result;
        }

        /// <summary>
        /// Whole-key lookup with a debug log. Keys are lowercase, so callers must pass codes such
        /// as 0f, not 0F.
        /// </summary>
        private bool ContainsKey(Dictionary<string, List<string>> data, string key)
        {
            Serilog.Log.Debug("[DisplayWidgetCenter::ContainsKey] Check Address: " + key);
            return data.ContainsKey(key);
        }

        /// <summary>
        /// True only when the code is present and one of its values equals subKey exactly. Values
        /// are lowercase too, so 0a matches and 0A never does.
        /// </summary>
        private bool ContainsSubKey(Dictionary<string, List<string>> data, string key, string subKey)
        {
            Serilog.Log.Debug("[DisplayWidgetCenter::ContainsSubKey] Check Address: " + key + " ,SubKey: " + subKey);
            return data.ContainsKey(key) && data[key].Contains(subKey);
        }

        /// <summary>
        /// Returns the dictionary's own list for the code, not a copy, or null when the code is
        /// absent.
        /// </summary>
        private List<string> GetSubKeys(Dictionary<string, List<string>> data, string key)
        {
            if (data.ContainsKey(key))
            {
                return data[key];
            }
            return null;
        }

        /// <summary>
        /// Joins the values with the separator; for example 01, 02 and 04 become "01, 02, 04". A
        /// null or empty list gives an empty string.
        /// </summary>
        private string ConvertListToString(List<string> stringList, string separator = ", ")
        {
            if (stringList == null || !stringList.Any())
            {
                return string.Empty;
            }

            return string.Join(separator, stringList);
        }

        /// <summary>
        /// Takes the text between model( and the next closing parenthesis of a capability string.
        /// Splitting on model and cmds leaves the model part second, and splitting that on
        /// parentheses leaves the name first: "(prot(monitor)type(LCD)model(XY1)cmds(01)" gives
        /// "XY1". A name containing briveria in any case has the uppercase BRIVERIA and every space
        /// removed, because Replace is case-sensitive. A string with neither marker makes the index
        /// throw, which is logged and gives null.
        /// </summary>
        private string GetModelNameFormCapability(StringBuilder MCCSList)
        {
            try
            {
                string[] afterSplit = MCCSList.ToString().Split(new string[] { "model", "cmds" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new string[] { "(", ")" }, StringSplitOptions.RemoveEmptyEntries);

                if (afterSplit[0].ToLower().Contains("briveria"))
                {
                    return afterSplit[0].Replace("BRIVERIA", "").Replace(" ", "");
                }
                return afterSplit[0];
            }
            catch
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SupportListParser] Error !");
                return null;
            }
        }

        /// <summary>
        /// Returns the raw text inside the first 60( of the capability string; for example "...
        /// 60(11 12 0f) 62 ..." gives "11 12 0f". A string without 60( gives an empty string.
        /// </summary>
        private string GetInputSource(StringBuilder MCCSList)
        {
            try
            {
                string[] afterSplit = MCCSList.ToString().Split(new string[] { "60(" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new string[] { ")" }, StringSplitOptions.RemoveEmptyEntries);
                return afterSplit[0];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Converts hex text two characters at a time; for example "0a02" becomes the bytes 0x0A
        /// and 0x02. An odd length makes the last Substring throw and a non-hex pair makes
        /// Convert.ToByte throw; the callers catch both and return false.
        /// </summary>
        private byte[] HexStringToByteArray(string hex)
        {
            int length = hex.Length;
            byte[] bytes = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Builds the splendid mode set for models without pa in the name from the values listed
        /// under dc; each listed value sets the matching IndexNN. Example: dc(01 0a 1f) sets
        /// Index01, Index0A and Index1F. The values 0c, 0d and 15, and anything above 1f, set
        /// nothing. A null dictionary or an exception returns the freshly constructed set.
        /// </summary>
        private DisplayApplicationIndexList ChecksSplendidModeFromDictionary(Dictionary<string, List<string>> dict)
        {
            DisplayApplicationIndexList result = new DisplayApplicationIndexList();

            try
            {
                if (dict == null)
                {
                    return result;
                }

                // Codes and values are compared in lowercase, such as 0a, because the parser
                // lowercased the whole string.
                if (ContainsSubKey(dict, "dc", "01"))
                {
                    result.Index01 = true;
                }
                if (ContainsSubKey(dict, "dc", "02"))
                {
                    result.Index02 = true;
                }
                if (ContainsSubKey(dict, "dc", "03"))
                {
                    result.Index03 = true;
                }
                if (ContainsSubKey(dict, "dc", "04"))
                {
                    result.Index04 = true;
                }
                if (ContainsSubKey(dict, "dc", "05"))
                {
                    result.Index05 = true;
                }
                if (ContainsSubKey(dict, "dc", "06"))
                {
                    result.Index06 = true;
                }
                if (ContainsSubKey(dict, "dc", "07"))
                {
                    result.Index07 = true;
                }
                if (ContainsSubKey(dict, "dc", "08"))
                {
                    result.Index08 = true;
                }
                if (ContainsSubKey(dict, "dc", "09"))
                {
                    result.Index09 = true;
                }
                if (ContainsSubKey(dict, "dc", "0a"))
                {
                    result.Index0A = true;
                }
                if (ContainsSubKey(dict, "dc", "0b"))
                {
                    result.Index0B = true;
                }
                if (ContainsSubKey(dict, "dc", "0e"))
                {
                    result.Index0E = true;
                }
                if (ContainsSubKey(dict, "dc", "0f"))
                {
                    result.Index0F = true;
                }
                if (ContainsSubKey(dict, "dc", "10"))
                {
                    result.Index10 = true;
                }
                if (ContainsSubKey(dict, "dc", "11"))
                {
                    result.Index11 = true;
                }
                if (ContainsSubKey(dict, "dc", "12"))
                {
                    result.Index12 = true;
                }
                if (ContainsSubKey(dict, "dc", "13"))
                {
                    result.Index13 = true;
                }
                if (ContainsSubKey(dict, "dc", "14"))
                {
                    result.Index14 = true;
                }
                if (ContainsSubKey(dict, "dc", "16"))
                {
                    result.Index16 = true;
                }
                if (ContainsSubKey(dict, "dc", "17"))
                {
                    result.Index17 = true;
                }
                if (ContainsSubKey(dict, "dc", "18"))
                {
                    result.Index18 = true;
                }
                if (ContainsSubKey(dict, "dc", "19"))
                {
                    result.Index19 = true;
                }
                if (ContainsSubKey(dict, "dc", "1a"))
                {
                    result.Index1A = true;
                }
                if (ContainsSubKey(dict, "dc", "1b"))
                {
                    result.Index1B = true;
                }
                if (ContainsSubKey(dict, "dc", "1c"))
                {
                    result.Index1C = true;
                }
                if (ContainsSubKey(dict, "dc", "1d"))
                {
                    result.Index1D = true;
                }
                if (ContainsSubKey(dict, "dc", "1e"))
                {
                    result.Index1E = true;
                }
                if (ContainsSubKey(dict, "dc", "1f"))
                {
                    result.Index1F = true;
                }

                return result;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksRGBTypeFromDictionary] Error: " + e.ToString());
                return result;
            }
        }

        /// <summary>
        /// Builds the preset set for pa models from the values under e3 instead of dc. It covers
        /// 01, 05, 08 to 0b, 0e to 14 and 16 to 20; the e3 values 07 and 0c, which
        /// CheckCrosshairTypeFromDictionary reads, set no preset. A null dictionary or an exception
        /// returns the freshly constructed set.
        /// </summary>
        private DisplayApplicationIndexList ChecksProArtPresetFromDictionary(Dictionary<string, List<string>> dict)
        {
            DisplayApplicationIndexList result = new DisplayApplicationIndexList();

            try
            {
                if (dict == null)
                {
                    return result;
                }

                if (ContainsSubKey(dict, "e3", "01"))
                {
                    result.Index01 = true;
                }
                if (ContainsSubKey(dict, "e3", "05"))
                {
                    result.Index05 = true;
                }

                if (ContainsSubKey(dict, "e3", "08"))
                {
                    result.Index08 = true;
                }
                if (ContainsSubKey(dict, "e3", "09"))
                {
                    result.Index09 = true;
                }
                if (ContainsSubKey(dict, "e3", "0a"))
                {
                    result.Index0A = true;
                }
                if (ContainsSubKey(dict, "e3", "0b"))
                {
                    result.Index0B = true;
                }
                if (ContainsSubKey(dict, "e3", "0e"))
                {
                    result.Index0E = true;
                }

                if (ContainsSubKey(dict, "e3", "0f"))
                {
                    result.Index0F = true;
                }
                if (ContainsSubKey(dict, "e3", "10"))
                {
                    result.Index10 = true;
                }
                if (ContainsSubKey(dict, "e3", "11"))
                {
                    result.Index11 = true;
                }
                if (ContainsSubKey(dict, "e3", "12"))
                {
                    result.Index12 = true;
                }
                if (ContainsSubKey(dict, "e3", "13"))
                {
                    result.Index13 = true;
                }

                if (ContainsSubKey(dict, "e3", "14"))
                {
                    result.Index14 = true;
                }
                if (ContainsSubKey(dict, "e3", "16"))
                {
                    result.Index16 = true;
                }
                if (ContainsSubKey(dict, "e3", "17"))
                {
                    result.Index17 = true;
                }
                if (ContainsSubKey(dict, "e3", "18"))
                {
                    result.Index18 = true;
                }
                if (ContainsSubKey(dict, "e3", "19"))
                {
                    result.Index19 = true;
                }
                if (ContainsSubKey(dict, "e3", "1a"))
                {
                    result.Index1A = true;
                }

                if (ContainsSubKey(dict, "e3", "1b"))
                {
                    result.Index1B = true;
                }
                if (ContainsSubKey(dict, "e3", "1c"))
                {
                    result.Index1C = true;
                }
                if (ContainsSubKey(dict, "e3", "1d"))
                {
                    result.Index1D = true;
                }
                if (ContainsSubKey(dict, "e3", "1e"))
                {
                    result.Index1E = true;
                }
                if (ContainsSubKey(dict, "e3", "1f"))
                {
                    result.Index1F = true;
                }
                if (ContainsSubKey(dict, "e3", "20"))
                {
                    result.Index20 = true;
                }

                return result;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksProArtPresetFromDictionary] Error: " + e.ToString());
                return result;
            }
        }

        /// <summary>
        /// Multi P3 support: true when e3 lists 1f or 20.
        /// </summary>
        private bool CheckMultiP3FromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsSubKey(dict, "e3", "1f") || ContainsSubKey(dict, "e3", "20"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::CheckMultiP3FromDictionary] Support sRGBCalibration: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckMultiP3FromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// True when the capability lists key 0f. Only pa models reach this, and a true result
        /// enables the dial check in EnumDisplayDevice.
        /// </summary>
        private bool CheckProArtCaliCtrlOControlModeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "0f"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::CheckProArtCaliCtrlOControlModeFromDictionary] Support 0xD5: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckProArtCaliCtrlOControlModeFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the values listed under key 10 joined with ", "; for example 10(64 c8) gives
        /// "64, c8". An absent key 10, or one with no values, gives an empty string. Only pa models
        /// use this.
        /// </summary>
        private string CheckBrightnessInNitsFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return string.Empty;
                }

                List<string> result = new List<string>();
                string resultString = string.Empty;

                if (ContainsKey(dict, "10"))
                {
                    result = GetSubKeys(dict, "10");
                    resultString = ConvertListToString(result, ", ");
                }
                else
                {
                    return string.Empty;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::CheckBrightnessInNitsFromDictionary] Support 0xD8: " + resultString.ToString());
                return resultString;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckBrightnessInNitsFromDictionary] Error: " + e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// New crosshair support: true when e3 lists 07 or 0c.
        /// </summary>
        private bool CheckCrosshairTypeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsSubKey(dict, "e3", "07") || ContainsSubKey(dict, "e3", "0c"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::CheckCrosshairTypeFromDictionary] Support NewCrosshair: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckCrosshairTypeFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// sRGB calibration type: true when dc lists 0a, the same value that enables Index0A in the
        /// splendid set.
        /// </summary>
        private bool ChecksRGBTypeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsSubKey(dict, "dc", "0a"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::ChecksRGBTypeFromDictionary] Support sRGBCalibration: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksRGBTypeFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// True when key d5 appears, with or without values.
        /// </summary>
        private bool ChecksPriviToBatteryLevelFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "d5"))  // Support 0xD5 VCP code
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::ChecksPriviToBatteryLevelFromDictionary] Support 0xD5: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksPriviToBatteryLevelFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the d8 values joined with ", ", or an empty string when d8 is absent. A null
        /// dictionary returns null.
        /// </summary>
        private string ChecksPriviToPowerDeliveryInFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return null;
                }

                List<string> result = new List<string>();
                string resultString = string.Empty;

                if (ContainsKey(dict, "d8"))  // Support 0xD8 VCP code
                {
                    result = GetSubKeys(dict, "d8");
                    resultString = ConvertListToString(result, ", ");
                }
                else
                {
                    return string.Empty;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::ChecksPriviToPowerDeliveryInFromDictionary] Support 0xD8: " + resultString.ToString());
                return resultString;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksPriviToPowerDeliveryInFromDictionary] Error: " + e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Same as the d8 check but for key d9; a null dictionary gives an empty string.
        /// </summary>
        private string ChecksPriviToPowerDeliveryOutFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return string.Empty;
                }

                List<string> result = new List<string>();
                string resultString = string.Empty;

                if (ContainsKey(dict, "d9"))  // Support 0xD9 VCP code
                {
                    result = GetSubKeys(dict, "d9");
                    resultString = ConvertListToString(result, ", ");
                }
                else
                {
                    return string.Empty;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::ChecksPriviToPowerDeliveryOutFromDictionary] Support 0xD9: " + resultString.ToString());
                return resultString;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksPriviToPowerDeliveryOutFromDictionary] Error: " + e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Dynamic Shadow Boost: true when e5 lists 04.
        /// </summary>
        private bool ChecksDynamicShadowBoostFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsSubKey(dict, "e5", "04"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::ChecksDynamicShadowBoostFromDictionary] Support Dynamic ShadowBoost: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ChecksDynamicShadowBoostFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// True when e8 is present and none of its values is fe; an e8 with no values also counts.
        /// </summary>
        private bool IsSupportGamePlusPositionFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "e8"))
                {
                    if (ContainsSubKey(dict, "e8", "fe")) // 0xFE - Default Value
                    {
                        isResult = false;
                    }
                    else
                    {
                        isResult = true;
                    }
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportGamePlusPositionFromDictionary] Support GamePlusPosition: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportGamePlusPositionFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// True when key fd is present, whatever its value.
        /// </summary>
        private bool IsSupport0xFDFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "fd"))  // Support 0xFD VCP code
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupport0xFDFromDictionary] Support 0xFD: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupport0xFDFromDictionary] Error: " + e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Reads bit 0x02 of the hex value listed under fd: from its only byte when the value is
        /// one byte long, otherwise from the second byte. Example: fd(0a02) gives the bytes 0x0A
        /// and 0x02, and 0x02 &amp; 0x02 is set, so true; fd(02) reads 0x02 itself, also true. An
        /// absent fd, an empty value or unparsable hex gives false.
        /// </summary>
        private bool IsSupportASCRFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                List<string> valueInList = GetSubKeys(dict, "fd");

                if (valueInList == null || valueInList.Count == 0)
                {
                    return false;
                }

                // Only the first value listed under fd is read.
                byte[] valueInByte = HexStringToByteArray(valueInList[0]);

                if (valueInByte.Length == 1)
                {
                    isResult = (valueInByte[0] & 0x02) != 0;
                }
                else if (valueInByte.Length >= 2)
                {
                    isResult = (valueInByte[1] & 0x02) != 0;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportASCRFromDictionary] Support ASCR: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportASCRFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        private bool IsSupportHueFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "90"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportHueFromDictionary] Support Hue: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportHueFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads four feature bits from the first byte of the fd value and returns true when any of
        /// them is set; a value shorter than two bytes leaves all four off. Example: fd(1802) has
        /// the first byte 0x18, which sets 0x08 (taskbar detection) and 0x10 (boundary detection)
        /// but neither 0x20 (outer dimming) nor 0x40 (global dimming), so the result is true.
        /// </summary>
        private bool IsSupportNewOLEDTypeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                // The four flags are cleared before any early return, so a display without fd
                // never keeps the previous display's values.
                DisplayVariables.IsSupportTaskbarDetection = false;
                DisplayVariables.IsSupportBoundaryDetection = false;
                DisplayVariables.IsSupportOuterDimmingControl = false;
                DisplayVariables.IsSupportGlobalDimmingControl = false;

                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;
                List<string> valueInList = GetSubKeys(dict, "fd");

                if (valueInList == null || valueInList.Count == 0)
                {
                    return false;
                }

                byte[] valueInByte = HexStringToByteArray(valueInList[0]);

                if (valueInByte.Length >= 2)
                {
                    DisplayVariables.IsSupportTaskbarDetection = (valueInByte[0] & 0x08) != 0;
                    DisplayVariables.IsSupportBoundaryDetection = (valueInByte[0] & 0x10) != 0;
                    DisplayVariables.IsSupportOuterDimmingControl = (valueInByte[0] & 0x20) != 0;
                    DisplayVariables.IsSupportGlobalDimmingControl = (valueInByte[0] & 0x40) != 0;

                    if (DisplayVariables.IsSupportTaskbarDetection || DisplayVariables.IsSupportBoundaryDetection ||
                        DisplayVariables.IsSupportOuterDimmingControl || DisplayVariables.IsSupportGlobalDimmingControl)
                    {
                        isResult = true;
                    }
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportNewOLEDTypeFromDictionary] Support NewOLEDType: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportNewOLEDTypeFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Overdrive support: true when e0 is listed. Otherwise the live OD value is read once from
        /// odCheckPtr, without retries. Example: a current value of 3 gives true, while a failed
        /// read leaves 0 and gives false.
        /// </summary>
        private bool IsSupportODFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;
                if (ContainsKey(dict, "e0"))
                {
                    isResult = true;
                }
                else
                {
                    uint tempMaximumValue = 0, tempCurrentValue = 0;
                    // The live read goes to the display being probed. A current value of 0,
                    // 254 or 255 counts as unsupported.
                    vcpAPI.GetOD(odCheckPtr, ref tempMaximumValue, ref tempCurrentValue);

                    if (tempCurrentValue == 0 || tempCurrentValue == 254 || tempCurrentValue == 255)
                    {
                        isResult = false;
                    }
                    else
                    {
                        isResult = true;
                    }
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportODFromDictionary] Support OD: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportODFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// GamePlus support: true when e3 or e4 is listed, whatever their values.
        /// </summary>
        private bool IsSupportGamePlusFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "e3") || ContainsKey(dict, "e4"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportGamePlusFromDictionary] Support GamePlus: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportGamePlusFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// KVM support: true when f3 lists any of 01 to 04.
        /// </summary>
        private bool IsSupportKVMFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsSubKey(dict, "f3", "01") || ContainsSubKey(dict, "f3", "02") || ContainsSubKey(dict, "f3", "03") || ContainsSubKey(dict, "f3", "04"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportSmartKVMFromDictionary] Support SmartKVM: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportSmartKVMFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Backlight level support: true when key 6b is listed.
        /// </summary>
        private bool IsSupportBacklightLevelFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                bool isResult = false;

                if (ContainsKey(dict, "6b"))
                {
                    isResult = true;
                }
                else
                {
                    isResult = false;
                }

                Serilog.Log.Information("[DisplayWidgetCenter::IsSupportBacklightLevelFromDictionary] Support Backlight Level: " + isResult.ToString());
                return isResult;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsSupportBacklightLevelFromDictionary] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets the HDR flags from e2. Every flag is cleared first, so a null dictionary or a
        /// capability without e2 leaves them all off. When e2 is present, IsSupportAdvanceHDR is on
        /// and each listed value turns on its mode. The value 08 sets IsSupportDolbyHDRSoftware for
        /// names containing pa and IsSupportHDR500 for names containing pg, vg or xg. Example:
        /// e2(01 04 08) on a name containing xg turns on IsSupportAdvanceHDR, IsSupportCinemaHDR,
        /// IsSupportHDR400 and IsSupportHDR500.
        /// </summary>
        private void CheckAdvanceHDRFromDictionary(string modelName, Dictionary<string, List<string>> dict)
        {
            try
            {
                DisplayVariables.IsSupportAdvanceHDR = false;
                DisplayVariables.IsSupportHDR10 = false;
                DisplayVariables.IsSupportHDRDolby = false;
                DisplayVariables.IsSupportCinemaHDR = false;
                DisplayVariables.IsSupportGamingHDR = false;
                DisplayVariables.IsSupportConsoleHDR = false;
                DisplayVariables.IsSupportHDR400 = false;
                DisplayVariables.IsSupportHDR500 = false;
                DisplayVariables.IsSupportDolbyHDRBright = false;
                DisplayVariables.IsSupportDolbyHDRDark = false;
                DisplayVariables.IsSupportDolbyHDRGaming = false;
                DisplayVariables.IsSupportDolbyHDRSoftware = false;

                if (dict == null)
                {
                    return;
                }

                if (ContainsKey(dict, "e2"))
                {
                    DisplayVariables.IsSupportAdvanceHDR = true;

                    // 0100 and 0200 are separate four-digit values and do not satisfy the
                    // two-digit checks that follow.
                    if (ContainsSubKey(dict, "e2", "0100"))
                    {
                        DisplayVariables.IsSupportHDR10 = true;
                    }

                    if (ContainsSubKey(dict, "e2", "0200"))
                    {
                        DisplayVariables.IsSupportHDRDolby = true;
                    }

                    if (ContainsSubKey(dict, "e2", "01"))
                    {
                        DisplayVariables.IsSupportCinemaHDR = true;
                    }

                    if (ContainsSubKey(dict, "e2", "02"))
                    {
                        DisplayVariables.IsSupportGamingHDR = true;
                    }

                    if (ContainsSubKey(dict, "e2", "03"))
                    {
                        DisplayVariables.IsSupportConsoleHDR = true;
                    }

                    if (ContainsSubKey(dict, "e2", "04"))
                    {
                        DisplayVariables.IsSupportHDR400 = true;
                    }

                    if (ContainsSubKey(dict, "e2", "05"))
                    {
                        DisplayVariables.IsSupportDolbyHDRBright = true;
                    }
                    if (ContainsSubKey(dict, "e2", "06"))
                    {
                        DisplayVariables.IsSupportDolbyHDRDark = true;
                    }

                    if (ContainsSubKey(dict, "e2", "07"))
                    {
                        DisplayVariables.IsSupportDolbyHDRGaming = true;
                    }

                    if (ContainsSubKey(dict, "e2", "08"))
                    {
                        if (modelName.ToLower().Contains("pa"))
                        {
                            DisplayVariables.IsSupportDolbyHDRSoftware = true;
                        }
                        else if (modelName.ToLower().Contains("pg") || modelName.ToLower().Contains("vg") || modelName.ToLower().Contains("xg"))
                        {
                            DisplayVariables.IsSupportHDR500 = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckAdvanceHDRFromDictionary] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Reads the firmware version over VCP with up to three tries and returns the current value
        /// as decimal text, or "0" when every try fails.
        /// </summary>
        private string GetFWVersion(IntPtr hMonitor)
        {
            UInt32 readCurrent = 0, readMaximum = 0;
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetFWVersion(hMonitor, ref readCurrent, ref readMaximum))
                {
                    break;
                }
            }

            return readCurrent.ToString();
        }

        /// <summary>
        /// Checks the currently selected monitor, MainWindow.PresentMonitor.ptr, rather than a
        /// passed handle. Without vendor support it turns the new crosshair off and returns false.
        /// Otherwise it reads the VCP version, which sets DisplayVariables.IsNewVCP, and then the
        /// power saving value, which is read with that flag, so the two reads must stay in this
        /// order. It returns true even if both reads fail; power saving then stays off.
        /// </summary>
        public bool CheckDisplaySupportStatus()
        {
            try
            {
                uint readCurrent_tmp = 0, readMaximum_tmp = 0;
                uint vcpCode = 0;
                uint version = 0;

                // The vendor check runs only when no earlier check, such as enumeration, has set
                // the flag.
                if (!DisplayVariables.IsBriveriaVCP)
                {
                    DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(false, IntPtr.Zero);
                }

                if (!DisplayVariables.IsBriveriaVCP)
                {
                    DisplayVariables.IsNewCrosshair = false;
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckDisplaySupportStatus] No Support DWC !!");
                    return false;
                }

                // Up to three tries; the ref arguments receive the code, the version and IsNewVCP.
                for (int i = 0; i < 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    if (vcpAPI.GetVCPVersion(MainWindow.PresentMonitor.ptr, ref vcpCode, ref version, ref DisplayVariables.IsNewVCP))
                    {
                        break;
                    }
                }

                Serilog.Log.Information("[DisplayWidgetCenter::CheckDisplaySupportStatus] VCPVersion: " + vcpCode.ToString() + "_" + version.ToString());

                // Power saving read, up to three tries, using IsNewVCP from the version read
                // above.
                for (int i = 0; i < 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    if (vcpAPI.GetPowerSaving(MainWindow.PresentMonitor.ptr, ref readCurrent_tmp, ref readMaximum_tmp, DisplayVariables.IsNewVCP))
                    {
                        break;
                    }
                }

                // Only a current value of exactly 1 counts as power saving.
                if (readCurrent_tmp == 1)
                {
                    DisplayVariables.IsPowerSavingMode = true;
                }
                else
                {
                    DisplayVariables.IsPowerSavingMode = false;
                }
                return true;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckDisplaySupportStatus] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the vendor code over VCP, from ptr when isInputPtr is set and from the selected
        /// monitor otherwise, and asks vcpAPI whether it is a supported vendor. It makes up to
        /// three reads with Delay_Time between them. Retries happen only when the read fails, so
        /// the first successful read decides the answer either way. Three failed reads give false.
        /// </summary>
        public bool CheckIsBRIVERIAVendor(bool isInputPtr, IntPtr ptr)
        {
            bool isReturn = false;

            uint readCurrent_tmp = 0, readMaximum_tmp = 0;

            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (isInputPtr)
                {
                    isReturn = vcpAPI.GetMonitorSupport(ptr, ref readCurrent_tmp, ref readMaximum_tmp);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Ptr: " + ptr.ToString() + " VendorCode: " + readCurrent_tmp.ToString() + " MaxValue: " + readMaximum_tmp.ToString() + " Retry Count: " + i.ToString());
                }
                else
                {
                    isReturn = vcpAPI.GetMonitorSupport(MainWindow.PresentMonitor.ptr, ref readCurrent_tmp, ref readMaximum_tmp);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Monitor_Ptr: " + MainWindow.PresentMonitor.ptr.ToString() + " VendorCode: " + readCurrent_tmp.ToString() + " MaxValue: " + readMaximum_tmp.ToString() + " Retry Count: " + i.ToString());
                }

                if (isReturn)
                {
                    if (vcpAPI.IsBRIVERIAVendor(readCurrent_tmp))
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Support DWC: " + readCurrent_tmp.ToString());
                        return true;
                    }
                    else
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Not Support DWC: " + readCurrent_tmp.ToString());
                        return false;
                    }
                }
            }
            Serilog.Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Not Support DWC: " + readCurrent_tmp.ToString());
            return false;
        }

        /// <summary>
        /// Releases the given physical monitor handles through DestroyPhysicalMonitors and returns
        /// its result.
        /// </summary>
        public bool DestroyDisplayHandler(UInt32 pdwNumberOfPhysicalMonitors, PHYSICAL_MONITOR[] pPhysicalMonitorArray)
        {
            return DDCMethods.DestroyPhysicalMonitors(pdwNumberOfPhysicalMonitors, pPhysicalMonitorArray);
        }

        /// <summary>
        /// Releases every physical monitor handle held in MainWindow.PresentMonitor.DeviceList,
        /// with a fixed description text. DeviceInfo.PhysicalMonitorHandles and
        /// DisplayVariables.DisplayHandle hold the same handle values, so none of them should be
        /// used again until EnumDisplayDevice rebuilds them.
        /// </summary>
        public void DestroyDisplayHandlerProcess()
        {
            PHYSICAL_MONITOR[] physicalMonitors = new PHYSICAL_MONITOR[MainWindow.PresentMonitor.DeviceList.Count];
            for (int i = 0; i < MainWindow.PresentMonitor.DeviceList.Count; i++)
            {
                physicalMonitors[i].hPhysicalMonitor = MainWindow.PresentMonitor.DeviceList[i].PhyMonitorIntptr;
                physicalMonitors[i].szPhysicalMonitorDescription = "Generic PnP Monitor";
            }
            DestroyDisplayHandler((uint)physicalMonitors.Length, physicalMonitors);
        }

        /// <summary>
        /// Logs the bounds, working area and primary flag of every screen, then its adapter data
        /// from EnumDisplayDevices and its current mode from EnumDisplaySettings. It is for
        /// diagnostics only: nothing is stored or returned, and exceptions are logged.
        /// </summary>
        public void GetAllDisplayData()
        {
            try
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Device Name: " + screen.DeviceName);
                    Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Bounds: " + screen.Bounds.ToString());
                    Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Working Area: " + screen.WorkingArea.ToString());
                    Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Primary: " + screen.Primary.ToString());
                    Serilog.Log.Information(" ");

                    ScreenRotate.DISPLAY_DEVICE d = new ScreenRotate.DISPLAY_DEVICE();
                    // cb must hold the structure size before the call, as EnumDisplayDevices
                    // requires.
                    d.cb = Marshal.SizeOf(d);
                    ScreenRotate.DEVMODE dm = new ScreenRotate.DEVMODE();

                    if (ScreenRotate.APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref d, 0))
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device Name: " + d.DeviceName);
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device String: " + d.DeviceString);
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device ID: " + d.DeviceID.ToString());
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device Key: " + d.DeviceKey.ToString());
                        Serilog.Log.Information(" ");
                    }

                    // Mode -1 asks for the current settings of the screen.
                    if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, -1, ref dm) != 0)
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmDeviceName: " + dm.dmDeviceName.ToString());
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmDisplayFrequency: " + dm.dmDisplayFrequency.ToString());
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmPelsWidth: " + dm.dmPelsWidth.ToString());
                        Serilog.Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmPelsHeight: " + dm.dmPelsHeight.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetAllDisplayData] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Returns the current display mode of one screen as filled by EnumDisplaySettings and logs
        /// it along with the adapter data. If the call fails, the DEVMODE comes back as
        /// constructed, and an exception returns a new DEVMODE.
        /// </summary>
        public ScreenRotate.DEVMODE GetDisplayData(Screen screen)
        {
            try
            {
                ScreenRotate.DISPLAY_DEVICE d = new ScreenRotate.DISPLAY_DEVICE();
                d.cb = Marshal.SizeOf(d);
                ScreenRotate.DEVMODE dm = new ScreenRotate.DEVMODE();

                if (ScreenRotate.APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref d, 0))
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device Name: " + d.DeviceName);
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device String: " + d.DeviceString);
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device ID: " + d.DeviceID.ToString());
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device Key: " + d.DeviceKey.ToString());
                    Serilog.Log.Information(" ");
                }

                if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, -1, ref dm) != 0)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] dmDeviceName: " + dm.dmDeviceName.ToString());
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] dmDisplayFrequency: " + dm.dmDisplayFrequency.ToString());
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] dmPelsWidth: " + dm.dmPelsWidth.ToString());
                    Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayData] dmPelsHeight: " + dm.dmPelsHeight.ToString());
                }

                return dm;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetDisplayData] Error: " + e.ToString());
                return new ScreenRotate.DEVMODE();
            }
        }

        /// <summary>
        /// A screen qualifies when the EDID entry found for its device name has the manufacturer id
        /// AUS, in any case, or a model name that Utils.GetProductLine maps to a product line other
        /// than NONE. The lookup falls back to entry 0, so a screen without its own EDID entry is
        /// judged by the first entry. Exceptions give false.
        /// </summary>
        private bool IsAUSDisplay(Screen screen)
        {
            try
            {
                int monitorIndex = FindMonitorEDIDIndex(screen.DeviceName);
                string EdidModelName = monitorInfoList[monitorIndex].GetModelName();
                string EdidManufactureId = monitorInfoList[monitorIndex].GetManufactureId();

                Serilog.Log.Information("[DisplayWidgetCenter::IsAUSDisplay] ReCheck by EDID, ModelName: " + EdidModelName + " ,Manufacture ID: " + EdidManufactureId);

                if (EdidManufactureId.ToUpper() == "AUS" || Utils.GetProductLine(EdidModelName) != ProductLine.NONE)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsAUSDisplay] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns true when more than three days have passed since UserVariables.UDailyCheckDate
        /// and then moves the stored date to today; an unparsable or missing date also gives true
        /// and is replaced. The stored date parses to midnight, so a date four calendar days back
        /// always gives true and one two days back gives false, and the date is then kept.
        /// </summary>
        private bool CheckIsOverThreeDays()
        {
            DateTime lastCheckDate;
            bool isOverThreeDays = false;

            if (DateTime.TryParse(UserVariables.UDailyCheckDate, out lastCheckDate))
            {
                DateTime now = DateTime.Now;
                if ((now - lastCheckDate).TotalDays > 3)
                {
                    isOverThreeDays = true;
                    UserVariables.UDailyCheckDate = now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    isOverThreeDays = false;
                }
            }
            else
            {
                isOverThreeDays = true;
                UserVariables.UDailyCheckDate = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }
            return isOverThreeDays;
        }

        /// <summary>
        /// True when any listed device has an update flag raised by CheckDisplayHasNewFWVersion,
        /// that is, one whose remind date has come.
        /// </summary>
        public bool CheckIsShowFWUpgradeIcon()
        {
            foreach (var hasNewFWVersion in DeviceInfo.HasNewFWVersion)
            {
                if (hasNewFWVersion)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Rebuilds the firmware update lists in DeviceInfo, one entry per model in
        /// DeviceInfo.ModelName. For each non-LightBar device, a saved update record with the same
        /// model and serial is used when the cached firmware and the record's new version both
        /// parse as integers, the new version is larger and the remind date parses; the flag is
        /// then raised once today reaches that date. Otherwise the server is asked through
        /// GetFWUpgradeInformation, and the answer is saved but leaves the flag off for this call.
        /// Example: cached 12, record 13, remind date tomorrow gives the URL and versions but no
        /// flag. Without internet nothing changes.
        /// </summary>
        public void CheckDisplayHasNewFWVersion()
        {
            try
            {
                if (!DisplayFWUpdateManager.IsInternetReady)
                {
                    return;
                }

                string URL = null;
                string newFWVersion = null;
                string newMCUFWVersion = null;
                bool HasNewFWVersion = false;
                // These four lists are rebuilt rather than extended. The loop adds exactly one
                // entry per device to each, with a null URL and versions when no update is known,
                // so position i still matches DeviceInfo.ModelName.
                DeviceInfo.UpgradeUrl.Clear();
                DeviceInfo.HasNewFWVersion.Clear();
                DeviceInfo.NewFWVersion.Clear();
                DeviceInfo.NewMCUVersion.Clear();
                List<DisplayFWUpdateManager> tempList = new List<DisplayFWUpdateManager>();

                List<DisplayFWUpdateManager> modelInfoList = DisplayFWUpdateManager.LoadFWUpdateSettings();
                DateTime today = DateTime.Now.Date;

                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    URL = null;
                    HasNewFWVersion = false;
                    newFWVersion = null;
                    newMCUFWVersion = null;

                    // LightBar devices are never checked; they still get a false flag and null
                    // values.
                    if (Utils.GetProductLine(DeviceInfo.ModelName[i]) != ProductLine.LightBar)
                    {
                        // With no saved records at all, every device is looked up on the server.
                        if (modelInfoList.Count == 0)
                        {
                            DisplayFWUpdateManager tempModelInfo = GetFWUpgradeInformation(tempList.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i]);
                            if (tempModelInfo != null)
                            {
                                tempList.Add(tempModelInfo);
                            }
                        }
                        else
                        {
                            bool flag = false;
                            DisplayFWUpdateManager tempModelInfo = new DisplayFWUpdateManager();

                            foreach (DisplayFWUpdateManager info in modelInfoList)
                            {
                                if (info.ModelName == DeviceInfo.ModelName[i] && info.SeriesNumber == DeviceInfo.SerialNumber[i])
                                {
                                    flag = true;
                                    tempModelInfo = info;
                                    break;
                                }
                            }

                            if (flag) // There is a matching one in local list.
                            {
                                string tempString = capabilityManager.GetFWVersionFromList(capabilityList, tempModelInfo.ModelName, tempModelInfo.SeriesNumber);

                                // All five conditions must hold. If the saved new version is not
                                // larger than the cached one, for example once the cached firmware
                                // has reached it, the server is asked again.
                                if (tempString != null && int.TryParse(tempString, out int currentVersion) &&
                                    int.TryParse(tempModelInfo.NewFWVersion, out int newVersion) && newVersion > currentVersion &&
                                    DateTime.TryParse(tempModelInfo.RemindDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime remindDate))
                                {
                                    // The comparison is by calendar date, so the flag is already
                                    // true on the remind date itself.
                                    HasNewFWVersion = today.Date >= remindDate.Date;
                                    URL = displayFWUpdateManager.GetFullUrl(tempModelInfo.ModelName, tempModelInfo.NewFWVersion, tempModelInfo.NewMCUVersion);
                                    newFWVersion = tempModelInfo.NewFWVersion;
                                    newMCUFWVersion = tempModelInfo.NewMCUVersion; ;
                                }
                                else
                                {
                                    // The fresh answer goes into tempList only and is merged into
                                    // the saved records after the loop.
                                    DisplayFWUpdateManager tempModelInfo2 = GetFWUpgradeInformation(tempList.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i]);
                                    if (tempModelInfo2 != null)
                                    {
                                        tempList.Add(tempModelInfo2);
                                    }
                                }
                            }
                            else
                            {
                                DisplayFWUpdateManager tempModelInfo2 = GetFWUpgradeInformation(tempList.Count, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i]);
                                if (tempModelInfo2 != null)
                                {
                                    tempList.Add(tempModelInfo2);
                                }
                            }
                        }
                    }

                    DeviceInfo.HasNewFWVersion.Add(HasNewFWVersion);
                    DeviceInfo.UpgradeUrl.Add(URL);
                    DeviceInfo.NewFWVersion.Add(newFWVersion);
                    DeviceInfo.NewMCUVersion.Add(newMCUFWVersion);
                }

                // The records are saved only when something new was fetched. MergeLists updates
                // matching records in place and appends the rest.
                if (tempList.Count > 0)
                {
                    MergeLists(modelInfoList, tempList);
                    DisplayFWUpdateManager.SaveFWUpdateSettings(modelInfoList);
                }
                Serilog.Log.Information("[DisplayWidgetCenter::CheckDisplayHasNewFWVersion] CheckDone !!");
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckDisplayHasNewFWVersion] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Single-device form of CheckDisplayHasNewFWVersion for a device given by model and
        /// serial; the result goes into HIDDeviceVariables instead of the DeviceInfo lists. The
        /// same rules choose between the saved record and a server query, and no product line is
        /// skipped.
        /// </summary>
        public void CheckDeviceNewFWVersion(string modelName, string serialNumber)
        {
            try
            {
                if (!DisplayFWUpdateManager.IsInternetReady)
                {
                    return;
                }

                string URL = null;
                string newFWVersion = null;
                bool HasNewFWVersion = false;

                List<DisplayFWUpdateManager> tempList = new List<DisplayFWUpdateManager>();

                List<DisplayFWUpdateManager> modelInfoList = DisplayFWUpdateManager.LoadFWUpdateSettings();
                DateTime today = DateTime.Now.Date;

                if (modelInfoList.Count == 0)
                {
                    DisplayFWUpdateManager tempModelInfo = GetFWUpgradeInformation(tempList.Count, modelName, serialNumber);
                    if (tempModelInfo != null)
                    {
                        tempList.Add(tempModelInfo);
                    }
                }
                else
                {
                    bool flag = false;
                    DisplayFWUpdateManager tempModelInfo = new DisplayFWUpdateManager();

                    foreach (DisplayFWUpdateManager info in modelInfoList)
                    {
                        if (info.ModelName == modelName && info.SeriesNumber == serialNumber)
                        {
                            flag = true;
                            tempModelInfo = info;
                            break;
                        }
                    }

                    if (flag) // There is a matching one in local list.
                    {
                        string tempString = capabilityManager.GetFWVersionFromList(capabilityList, tempModelInfo.ModelName, tempModelInfo.SeriesNumber);

                        if (tempString != null && int.TryParse(tempString, out int currentVersion) &&
                            int.TryParse(tempModelInfo.NewFWVersion, out int newVersion) && newVersion > currentVersion &&
                            DateTime.TryParse(tempModelInfo.RemindDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime remindDate))
                        {
                            HasNewFWVersion = today.Date >= remindDate.Date;
                            URL = displayFWUpdateManager.GetFullUrl(tempModelInfo.ModelName, tempModelInfo.NewFWVersion, tempModelInfo.NewMCUVersion);
                            newFWVersion = tempModelInfo.NewFWVersion;
                            string newMCUFWVersion = tempModelInfo.NewMCUVersion; ;
                        }
                        else
                        {
                            DisplayFWUpdateManager tempModelInfo2 = GetFWUpgradeInformation(tempList.Count, modelName, serialNumber);
                            if (tempModelInfo2 != null)
                            {
                                tempList.Add(tempModelInfo2);
                            }
                        }
                    }
                    else
                    {
                        DisplayFWUpdateManager tempModelInfo2 = GetFWUpgradeInformation(tempList.Count, modelName, serialNumber);
                        if (tempModelInfo2 != null)
                        {
                            tempList.Add(tempModelInfo2);
                        }
                    }
                }

                // Written even when nothing was found, which clears any earlier result.
                HIDDeviceVariables.IsNewFW = HasNewFWVersion;
                HIDDeviceVariables.Url = URL;
                HIDDeviceVariables.NewFWVersion = newFWVersion;

                if (tempList.Count > 0)
                {
                    MergeLists(modelInfoList, tempList);
                    DisplayFWUpdateManager.SaveFWUpdateSettings(modelInfoList);
                }

                Serilog.Log.Information("[DisplayWidgetCenter::CheckDeviceNewFWVersion] CheckDone !!");
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckDeviceNewFWVersion] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Asks the update server whether a newer firmware file exists for a device and builds a
        /// saved record for it, or returns null. The current firmware version comes from the
        /// capability cache, except for names containing mca, where it is the trailing digits of
        /// HIDDeviceVariables.FWVersion. The server check runs on its own thread while this thread
        /// waits. The remind date is today plus a delay derived from the last four serial
        /// characters, and a rollout event is sent for each record built. The caller passes the
        /// number of records fetched so far as index.
        /// </summary>
        private DisplayFWUpdateManager GetFWUpgradeInformation(int index, string modelName, string serialNumber)
        {
            string URL = null;

            try
            {
                URL = null;
                string mcuFWVersion = "";
                string FWVersion = "";

                FWVersion = capabilityManager.GetFWVersionFromList(capabilityList, modelName, serialNumber);

                // A device missing from the capability cache cannot be compared, so no record is
                // built; mca devices do not use the cache.
                if (FWVersion == null && !modelName.ToLower().Contains("mca"))
                {
                    return null;
                }

                if (modelName.ToLower().Contains("mca"))
                {
                    string tempFWVersion = HIDDeviceVariables.FWVersion;
                    // Keeps only the digits at the end: "V1.0.23" gives "23", and a version ending
                    // in a letter gives an empty string.
                    FWVersion = new string(tempFWVersion.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
                }

                // Self-calibration devices also report an MCU firmware version, read from the
                // selected monitor rather than from the device named by modelName.
                if (Utils.IsSelfCalibrationDevice(modelName))
                {
                    mcuFWVersion = GetSelfCalDeviceMCUFWVersion();
                }


                // The new thread has no synchronization context, so GetResult blocks only that
                // thread and the task's continuations do not need the caller's thread. Join then
                // blocks the caller until URL is set.
                Thread urlChecking = new Thread(() =>
                {
                    URL = displayFWUpdateManager.CheckIsFileExist(modelName, FWVersion, mcuFWVersion).GetAwaiter().GetResult();
                });

                urlChecking.Start();
                urlChecking.Join();

                // A null URL means the server had no file, so no record is built.
                if (URL == null)
                {
                    return null;
                }

                // Serials shorter than four characters use "9" instead;
                // GetDelayDaysByRollingUpgradeRule turns this text into a number of days.
                string last_four_digits = GetLastFourDigits(serialNumber);
                int delayDays = displayFWUpdateManager.GetDelayDaysByRollingUpgradeRule(last_four_digits);


                DateTime today = DateTime.Now.Date;
                // Example: a delay of 3 days gives a remind date three days after today, and
                // CheckDisplayHasNewFWVersion raises the flag from that date on.
                DateTime remindDate = today.AddDays(delayDays);

                Serilog.Log.Information("[DisplayWidgetCenter::GetFWUpgradeInformation] UpgradeUrl: " + URL);
                Serilog.Log.Information("[DisplayWidgetCenter::GetFWUpgradeInformation] Delay to: " + remindDate.ToString("yyyy-MM-dd"));

                DisplayFWUpdateManager modelInfo = new DisplayFWUpdateManager();
                modelInfo.Index = index;
                modelInfo.ModelName = modelName;
                modelInfo.SeriesNumber = serialNumber;
                modelInfo.FWVersion = FWVersion;

                // NewFWVersion comes from displayFWUpdateManager.CDNNewVersion as it stands after
                // the server check.
                modelInfo.NewFWVersion = displayFWUpdateManager.CDNNewVersion.ToString();
                modelInfo.CheckDate = today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                modelInfo.RemindDate = remindDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                modelInfo.IsNewFile = false;

                // MCU versions are stored only for self-calibration devices that reported one; all
                // others get empty strings.
                if (DisplayVariables.IsSelfCalDevice && mcuFWVersion != "")
                {
                    modelInfo.MCUVersion = mcuFWVersion;
                    modelInfo.NewMCUVersion = displayFWUpdateManager.NewMCUVersion.ToString();
                }
                else
                {
                    modelInfo.MCUVersion = "";
                    modelInfo.NewMCUVersion = "";
                }

                if (modelInfo != null)
                {
                    SendGradualRolloutEvent(modelInfo);
                }

                return modelInfo;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetFWUpgradeInformation] Error: " + e?.ToString());
                return null;
            }

        }

        /// <summary>
        /// Sends one monthly count event that names the model, the check date and the delay text
        /// from displayFWUpdateManager.
        /// </summary>
        private void SendGradualRolloutEvent(DisplayFWUpdateManager modelInfo)
        {
            string delayDaysString = displayFWUpdateManager.GetDelayDaysString();
            Serilog.Log.Information("[DisplayWidgetCenter::SetGradualRolloutEvent] Series: " + CloudEventName.CloudEventSeries + " ,ModelName: " + modelInfo.ModelName + " ,CheckDate: " + modelInfo.CheckDate + " ,DelayDay: " + delayDaysString);
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, modelInfo.ModelName, "Gradual rollout", modelInfo.CheckDate, delayDaysString, 1);
        }

        /// <summary>
        /// Returns the last four characters; for example "ABCDEF123456" gives "3456". Shorter input
        /// gives "9", and null input throws inside and also gives "9".
        /// </summary>
        private string GetLastFourDigits(string input)
        {
            try
            {
                if (input.Length >= 4)
                {
                    return input.Substring(input.Length - 4);
                }
                else
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::GetLastFourDigits] Return Default Value: 9");
                    return "9";
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetLastFourDigits] Error: " + e?.ToString());
                return "9";
            }
        }

        /// <summary>
        /// Reads the MCU firmware version over VCP from MainWindow.PresentMonitor.ptr in a single
        /// try. A value of 254 in either the current or the maximum gives an empty string, as does
        /// an exception. A failed read leaves both values at 0 and returns "0".
        /// </summary>
        private string GetSelfCalDeviceMCUFWVersion()
        {
            try
            {
                UInt32 tempMaximumValue = 0, tempCurrentValue = 0;

                vcpAPI.GetMCUFWVersion(MainWindow.PresentMonitor.ptr, ref tempCurrentValue, ref tempMaximumValue);
                if (tempCurrentValue == 254 || tempMaximumValue == 254)
                {
                    return "";
                }
                else
                {
                    return tempCurrentValue.ToString();
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetSelfCalDeviceMCUFWVersion] Error: " + e?.ToString());
                return "";
            }
        }

        /// <summary>
        /// Merges newly fetched records into the saved list. A record with the same model and
        /// serial gets its versions, dates and new-file flag overwritten and keeps its Index; any
        /// other record is appended. updateList is changed in place.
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

        /// <summary>
        /// Removes later entries whose serial_no repeats an earlier one, so the first entry for
        /// each serial stays. Duplicates are collected first and removed afterwards, because an
        /// ObservableCollection cannot change while it is being enumerated. Example: entries X, Y,
        /// X keep X and Y.
        /// </summary>
        private void RemoveDuplicateProducts(ObservableCollection<ProductViewModel> productList)
        {
            var seenSerialNumbers = new HashSet<string>();
            var duplicates = new List<ProductViewModel>();

            // Find duplicates
            foreach (var product in productList)
            {
                if (!seenSerialNumbers.Add(product.Product.serial_no))
                {
                    duplicates.Add(product);
                }
            }

            // Remove duplicates
            foreach (var duplicate in duplicates)
            {
                productList.Remove(duplicate);
            }
        }

        /// <summary>
        /// Static collections shared with the UI. ProductsList holds every product shown,
        /// registered or not, and UnregisteredProductList holds those still to register;
        /// UpdateProductList clears and refills both.
        /// </summary>
        public static ObservableCollection<ProductViewModel> ProductsList { get; private set; } = new ObservableCollection<ProductViewModel>();
        public static ObservableCollection<ProductViewModel> UnregisteredProductList { get; private set; } = new ObservableCollection<ProductViewModel>();

        /// <summary>
        /// True when at least one product still needs registration.
        /// </summary>
        public bool IsProductNeedRegistration()
        {
            if (UnregisteredProductList.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when two or more products still need registration.
        /// </summary>
        public bool IsOverTwoProductNeedRegistration()
        {
            if (UnregisteredProductList.Count > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Full recheck: passing true marks each registration record unchecked as it is visited, so
        /// only registered records skip the server query. Nothing happens in OEM debug mode.
        /// </summary>
        public async Task ReSyncProductList()
        {
            if (!MainWindow.IsOEMDebugMode)
            {
                await UpdateProductList(true);
            }
        }

        /// <summary>
        /// Background check started by EnumDisplayDevice. It skips all server work without
        /// internet, and unlike ReSyncProductList it keeps records already marked checked.
        /// </summary>
        private async Task GetUnregisteredProductProcess()
        {
            if (!DisplayFWUpdateManager.IsInternetReady)
            {
                return;
            }

            await UpdateProductList(false);
        }

        /// <summary>
        /// Registration records loaded by GetRecorderAndResetCheckStatus and kept current by
        /// UpdateProductList and UpdateRegistrationList; they are static, so every instance shares
        /// them.
        /// </summary>
        private static List<ProductRegistrationRecorder> RegList = new List<ProductRegistrationRecorder>();
        /// <summary>
        /// Set by EnumDisplayDevice once two MQ149CD monitors appear in the EDID list; nothing here
        /// sets it back to false.
        /// </summary>
        public static bool IsAllDualDisplayExist = false;

        /// <summary>
        /// Decides whether a serial number is looked up on the server: it must be exactly 12
        /// characters long and start with an uppercase letter. Example: "N1AB23456789" passes,
        /// while "n1AB23456789" or an 11-character serial does not.
        /// </summary>
        private bool IsFirstCharacterUpperCase(string str)
        {
            if (string.IsNullOrEmpty(str)) // Check for null or empty strings
            {
                return false;
            }

            if (str.Length != 12) // Prevent call APi for customized SN
            {
                return false;
            }

            return char.IsUpper(str[0]);
        }

        /// <summary>
        /// Rebuilds ProductsList and UnregisteredProductList. For each listed display with a
        /// qualifying serial, a matching RegList record that is registered or already checked skips
        /// the server, and an unregistered one of these still adds an unregistered entry. Other
        /// displays are queried with GetProductOwnership, where no product data with status 0 means
        /// unregistered. Then the user's registered monitors are added, every product's state is
        /// written back to RegList as checked, and duplicate serials are removed, keeping the first
        /// entry. Exceptions for a single display and for the user query are logged and skipped.
        /// </summary>
        private async Task UpdateProductList(bool isCheckAll)
        {
            ProductsList.Clear();
            UnregisteredProductList.Clear();
            bool bypassSN = false;

            Serilog.Log.Information("[DisplayWidgetCenter::UpdateProductList] BRIVERIA Display Count: " + DeviceInfo.ModelName.Count.ToString());

            for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
            {
                try
                {
                    if (!IsFirstCharacterUpperCase(DeviceInfo.SerialNumber[i]))
                    {
                        continue;
                    }

                    bypassSN = false;

                    // With isCheckAll, each record visited is marked unchecked before the
                    // comparison, so a matching record is bypassed only when it is registered; the
                    // loop stops at the first match.
                    foreach (var item in RegList)
                    {
                        if (isCheckAll)
                        {
                            item.IsStatusChecked = "False";
                        }

                        if (item.SN == DeviceInfo.SerialNumber[i] && item.ModelName == DeviceInfo.ModelName[i])
                        {
                            if (item.IsRegistered == "True" || item.IsStatusChecked == "True")
                            {
                                Serilog.Log.Information("[DisplayWidgetCenter::UpdateProductList] Bypass Product: " + item.ModelName + " SN: " + item.SN + " IsRegistered: " + item.IsRegistered + " IsStatusChecked: " + item.IsStatusChecked);
                                // Registration states are stored as the strings "True" and
                                // "False".
                                if (item.IsRegistered == "False")
                                {
                                    var productFromServer = new Products
                                    {
                                        model = DeviceInfo.ModelName[i],
                                        serial_no = DeviceInfo.SerialNumber[i],
                                        register_date = "Unregister",
                                        type = "Display"
                                    };
                                    UnregisteredProductList.Add(new ProductViewModel(productFromServer) { IsRegister = false, ProductRegisterCallback = this });
                                    ProductsList.Add(new ProductViewModel(productFromServer) { IsRegister = false, ProductRegisterCallback = this });
                                }
                                bypassSN = true;
                                break;
                            }
                        }
                    }


                    if (bypassSN)
                    {
                        continue;
                    }

                    ProductRegisterHelper.ProductsResult result = await ProductRegisterHelper.GetProductOwnership(DeviceInfo.SerialNumber[i]);
                    // Only this combination counts as unregistered; any other result, such as a
                    // non-zero status, adds nothing for this display.
                    if (result.ProductData == null && result.StatusCode == 0)
                    {
                        var productFromServer = new Products
                        {
                            model = DeviceInfo.ModelName[i],
                            serial_no = DeviceInfo.SerialNumber[i],
                            register_date = "Unregister",
                            type = "Display"
                        };
                        UnregisteredProductList.Add(new ProductViewModel(productFromServer) { IsRegister = false, ProductRegisterCallback = this });
                        ProductsList.Add(new ProductViewModel(productFromServer) { IsRegister = false, ProductRegisterCallback = this });
                    }
                }
                catch (Exception e)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::UpdateProductList] Get Product Ownership failed: " + e.ToString());
                }
            }

            try
            {
                // Registered products for the customer id in RegistryHelper.CustId. A null answer
                // returns at once and skips the RegList update and the duplicate removal.
                List<Products> result = await ProductRegisterHelper.GetUserOwnership(RegistryHelper.CustId);

                if (result == null)
                {
                    return;
                }

                foreach (Products li in result)
                {
                    // Only monitor products are kept, matched by either the level-two name or the
                    // type text.
                    if (li.ProductLevel2Name == "Monitors" || li.type == "LCD Monitors")
                    {
                        ProductsList.Add(new ProductViewModel(li) { IsRegister = true, ProductRegisterCallback = this });
                    }
                }

                // Each product, including the unregistered entries added above, is recorded as
                // checked with its registration state. When a serial appears twice, the call for
                // the later entry comes last.
                foreach (var item in ProductsList)
                {
                    if (!productRegistrationRecorder.IsRegInRegList(RegList, item.Product.model, item.Product.serial_no))
                    {
                        productRegistrationRecorder.AddRegToList(RegList, item.Product.model, item.Product.serial_no, item.IsRegister.ToString(), "True");
                    }
                    else
                    {
                        productRegistrationRecorder.UpdateRegList(RegList, item.Product.model, item.Product.serial_no, item.IsRegister.ToString(), "True");
                    }
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::UpdateProductList] Get User Ownership failed: " + e.ToString());
            }

            Serilog.Log.Information("[DisplayWidgetCenter::UpdateProductList] UnregisteredProductList Count: " + UnregisteredProductList.Count.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::UpdateProductList] ProductsList Count: " + ProductsList.Count.ToString());

            // Unregistered entries were added before the server's registered ones, so for a serial
            // in both, ProductsList keeps the unregistered entry.
            RemoveDuplicateProducts(UnregisteredProductList);
            RemoveDuplicateProducts(ProductsList);

            Serilog.Log.Information("[DisplayWidgetCenter::UpdateProductList] UnregisteredProductList Count after remove duplicate: " + UnregisteredProductList.Count.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::UpdateProductList] ProductsList Count after remove duplicate: " + ProductsList.Count.ToString());
        }

        /// <summary>
        /// Updates one registration record by model and serial when that record exists. An empty
        /// RegList or an unknown pair changes nothing, and exceptions are logged.
        /// </summary>
        public void UpdateRegistrationList(string model, string serialno, string isRegistered, string isChecked)
        {
            try
            {
                if (RegList.Count == 0 || RegList == null)
                {
                    return;
                }

                if (productRegistrationRecorder.IsRegInRegList(RegList, model, serialno))
                {
                    productRegistrationRecorder.UpdateRegList(RegList, model, serialno, isRegistered, isChecked);
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::UpdateRegistrationList] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Logs the outcome of a registration request by status code. Codes without a case, such as
        /// 5 or 10, log nothing, and no list is changed here.
        /// </summary>
        public void RegisterProductResult(int statusCode)
        {
            try
            {
                switch (statusCode)
                {
                    case 0:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Register Product Failed. Data lost.");
                        break;
                    case 1:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Registration completed.");
                        break;
                    case 2:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] SN is registered by another.");
                        break;
                    case 3:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] This serial number has been registered.");
                        break;
                    case 4:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Can not find this CusID.");
                        break;
                    case 6:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Serial number incorrect.");
                        break;
                    case 7:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] CallerID incorrect.");
                        break;
                    case 8:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Purchase Date error!");
                        break;
                    case 9:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Service Error");
                        break;
                    case 11:
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterProductResult] Check number incorrect !");
                        break;
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::RegisterProductResult] Error: " + e.ToString());
            }
        }
    }
}
