/*
 * Finds the connected screens, decides which ones to list from EDID data and DDC/CI register
 * reads, and fills the shared static lists in DeviceInfo, DisplayVariables and PresentMonitor with
 * one entry per listed display. EnumDisplayDevice drives this. It clears those lists and loads
 * cached capability, device and EDID data. Then, for each screen and each clone member, it
 * resolves a physical monitor handle, gets a capability string, parses it into a dictionary and
 * sets feature flags that are appended as per-display snapshots. Readers match entries across the
 * lists by position. Afterwards it queues usage telemetry and an ownership lookup that fills the
 * product registration collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BriveriaDisplayMonitorInfoCLR;
using Serilog;
using static DisplayWidgetCenter.DDCMethods;
using static DisplayWidgetCenter.DDCStructures;
using static DisplayWidgetCenter.MainWindow;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Implements IProductRegister. Every ProductViewModel built in UpdateProductList gets this
    /// instance as its ProductRegisterCallback, so UpdateRegistrationList and RegisterProductResult
    /// are reached through those view models. Most state is kept in static members of other
    /// classes, so two instances of this class share and overwrite the same display lists.
    /// </summary>
    internal class DisplayManager : IProductRegister
    {
        /// <summary>
        /// The one register accessor used for every VCP read and write here: brightness probes,
        /// vendor checks, firmware version, overdrive, dial control mode, toggle settings and the
        /// generic reads in the telemetry methods. Each call takes a physical monitor handle chosen
        /// by the caller.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        HDRInfo getHDRInfo = new HDRInfo();
        EnumDisplay enumDisplay = new EnumDisplay();
        CapabilityManager capabilityManager = new CapabilityManager();
        DisplayFWUpdateManager displayFWUpdateManager = new DisplayFWUpdateManager();
        /// <summary>
        /// Instance used only for CheckIfDeviceExists and AddDeviceInfo during enumeration. The
        /// list it works on is the deviceInfoList field, not state inside this object.
        /// </summary>
        DeviceInfoHelper deviceInfoHelper = new DeviceInfoHelper();
        /// <summary>
        /// Receives each parsed capability dictionary from GetDWCSupportStatus together with model,
        /// serial and handle. The telemetry methods later find those dictionaries again through
        /// CapabilityConfigManager.AllCapConfigList by model name and serial number.
        /// </summary>
        CapabilityConfigManager capabilityConfigManager = new CapabilityConfigManager();
        DisplayModeSupportManager displayModeSupportManager = new DisplayModeSupportManager();
        ProductRegistrationRecorder productRegistrationRecorder = new ProductRegistrationRecorder();
        /// <summary>
        /// Capability records loaded from disk by GetMonitorInfoAndCapabilityJson. GetCapability
        /// looks up a cached string by model and serial, refreshes it when the firmware version
        /// differs, and appends new records for monitors read live. The field is reassigned, not
        /// mutated, when AddDeviceCapabilityToList returns a new list.
        /// </summary>
        List<CapabilityManager> capabilityList = new List<CapabilityManager>();
        /// <summary>
        /// Device records keyed by model name and serial number. EnumDisplayDevice adds unseen
        /// listed displays, and SendDailyUsedCloudEvent stamps UploadDate on every record and saves
        /// the list back to disk.
        /// </summary>
        List<DeviceInfoHelper> deviceInfoList = new List<DeviceInfoHelper>();
        /// <summary>
        /// EDID entries from MonitorInfo.GetAllMonitor. A position in this list is the "database
        /// index" used in EnumDisplayDevice. Clone members of a group are read at the head's index
        /// plus their offset, so that lookup depends on the order in which this list is built.
        /// </summary>
        List<MonitorInfo> monitorInfoList = new List<MonitorInfo>();

        /// <summary>
        /// Set by GetDWCSupportStatus for the display being processed, when its model contains "pa"
        /// and its capability has key 0f. EnumDisplayDevice reads it right after that call to
        /// decide whether to run CheckSetDialControlMode, so the value only means anything between
        /// those two steps.
        /// </summary>
        private bool isSupportProArtCaliCtrlOControlMode;
        /// <summary>
        /// Count of physical monitors found under the cursor's monitor by the last
        /// GetTargetDisplayPhysicalMonitorsArray call. It is also the count to pass to
        /// DestroyDisplayHandler when releasing that array.
        /// </summary>
        public uint cloneCount;

        /// <summary>
        /// Result codes for VCP operations. NoError is 0 and the other two follow as 1 and 2 by
        /// declaration order.
        /// </summary>
        public enum VCPStatus
        {
            NoError = 0,
            NoSupport,
            PhysicalMonitorError,
        }

        /// <summary>
        /// Registration records shared by all instances. GetRecorderAndResetCheckStatus loads them.
        /// UpdateProductList reads IsRegistered and IsStatusChecked from them and writes back.
        /// UpdateRegistrationList changes entries that already exist. The flags are stored as the
        /// strings "True" and "False", which match bool.ToString().
        /// </summary>
        private static List<ProductRegistrationRecorder> RegList = new List<ProductRegistrationRecorder>();
        /// <summary>
        /// Every product shown to the user. UpdateProductList clears and refills it on each run
        /// with listed devices that need registration plus the monitors on the customer's account,
        /// then removes repeats by serial number. It is an ObservableCollection, so bound views see
        /// each Add and Remove.
        /// </summary>
        public static ObservableCollection<ProductViewModel> ProductsList { get; private set; } = new ObservableCollection<ProductViewModel>();
        /// <summary>
        /// The subset of listed displays that still need registration. IsProductNeedRegistration
        /// and IsOverTwoProductNeedRegistration answer from its Count. It is cleared together with
        /// ProductsList at the start of UpdateProductList.
        /// </summary>
        public static ObservableCollection<ProductViewModel> UnregisteredProductList { get; private set; } = new ObservableCollection<ProductViewModel>();
        /// <summary>
        /// Tells whether the EDID list holds at least two entries for the dual-display model
        /// handled in EnumDisplayDevice. In this class it is only assigned while still false, so
        /// after it becomes true it is not computed again for the rest of the process.
        /// </summary>
        public static bool IsAllDualDisplayExist = false;

        /// <summary>
        /// Empties every shared per-display list before a new enumeration, so index 0 again means
        /// the first display listed. The IsBRIVERIADisplay flag goes back to false, and
        /// ARGlassIndex goes back to 99 until a glasses model sets it to its screen index. If any
        /// Clear throws, the error is logged and the lists after it keep their old entries.
        /// </summary>
        private void InitGlobalVariables()
        {
            try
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
                PresentMonitor.DeviceList.Clear();
                PresentMonitor.RotateList.Clear();
                DisplayVariables.IsBRIVERIADisplay = false;
                DisplayVariables.ODList.Clear();
                DisplayVariables.HueList.Clear();
                DisplayVariables.ASCRList.Clear();
                DisplayVariables.FrameRateBoostList.Clear();
                DisplayVariables.VRRList.Clear();
                DisplayVariables.TripleModeList.Clear();
                DisplayVariables.AspectControlList.Clear();
                DisplayVariables.NewOLEDList.Clear();
                DisplayVariables.TaskbarDetectionList.Clear();
                DisplayVariables.BoundaryDetectionList.Clear();
                DisplayVariables.OuterDimmingControlList.Clear();
                DisplayVariables.GlobalDimmingControlList.Clear();
                DisplayVariables.ProtectionIntensityList.Clear();
                DisplayVariables.NeoProximitySensorList.Clear();
                DisplayVariables.MotionSensitivityList.Clear();
                DisplayVariables.PositionSensorList.Clear();
                DisplayVariables.ScreenOffMinutesList.Clear();
                DisplayVariables.DistanceSelectionsList.Clear();
                DisplayVariables.ScreenMoveValuesList.Clear();
                DisplayVariables.AspectScalingMethodsList.Clear();
                DisplayVariables.AspectRatiosList.Clear();
                DisplayVariables.OLEDAntiFlickerBinaryList.Clear();
                DisplayVariables.ELMBBinaryList.Clear();
                DisplayVariables.AdvanceHDRList.Clear();
                DisplayVariables.DynamicShadowBoostList.Clear();
                DisplayVariables.MultiP3List.Clear();
                DisplayVariables.ScreenIndex.Clear();
                DisplayVariables.SplendidModeList.Clear();
                DisplayVariables.ColorPresetList.Clear();
                DisplayVariables.SRGBTypeList.Clear();
                DisplayVariables.DisplayHandle.Clear();
                DisplayVariables.DisplayCursorX.Clear();
                DisplayVariables.DisplayCursorY.Clear();
                DisplayVariables.InputSourceList.Clear();
                DisplayVariables.KVMInputSourceList.Clear();
                DisplayVariables.IsBRIVERIADisplayList.Clear();
                DisplayVariables.IsDDCCIValidList.Clear();
                DisplayVariables.CrosshairTypeList.Clear();
                DisplayVariables.TargetModeEnableList.Clear();
                DisplayVariables.GamePlusControlList.Clear();
                DisplayVariables.GamePlusPosControlList.Clear();
                DisplayVariables.KVMList.Clear();
                DisplayVariables.AutoKVMList.Clear();
                DisplayVariables.SmartKVMList.Clear();
                DisplayVariables.BacklightLevelList.Clear();
                DisplayVariables.PriviToBatteryList.Clear();
                DisplayVariables.PriviToPDInList.Clear();
                DisplayVariables.PriviToPDOutList.Clear();
                DisplayVariables.CinemaHDRList.Clear();
                DisplayVariables.GamingHDRList.Clear();
                DisplayVariables.ConsoleHDRList.Clear();
                DisplayVariables.HDR400List.Clear();
                DisplayVariables.HDR500List.Clear();
                DisplayVariables.HDR600List.Clear();
                DisplayVariables.DolbyHDRBrightHDRList.Clear();
                DisplayVariables.DolbyHDRDarkList.Clear();
                DisplayVariables.DolbyHDRGamingList.Clear();
                DisplayVariables.DolbyHDRSoftwareList.Clear();
                DisplayVariables.AllDisplayRefreshRates.Clear();
                DisplayVariables.BrightnessInNitsStringList.Clear();
                DisplayVariables.OSDShortcutList.Clear();
                DisplayVariables.OSDShortcutStringList.Clear();
                DisplayVariables.DLMiraList.Clear();
                DeviceStatus.ARGlassIndex = 99u;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::InitGlobalVariables] Error: {ex}");
            }
        }

        /// <summary>
        /// Builds the list shown while enumeration is still running: a single localized "searching"
        /// item. It also appends one false to the crosshair, GamePlus, KVM and target-mode lists,
        /// so code that reads index 0 of those lists finds an entry. The list is created empty just
        /// above, so the branch below always runs.
        /// </summary>
        public IList<string> DisplayMask()
        {
            // The dictionary entry is cast with "as", so a value that is not a string gives null
            // here, and that null becomes the single item of the returned list.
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
                DisplayVariables.AutoKVMList.Add(false);
                DisplayVariables.SmartKVMList.Add(false);
                DisplayVariables.TargetModeEnableList.Add(false);
            }
            return tempDisplayList;
        }

        public void CleanAllScreensData()
        {
            // Screen.AllScreens caches the screens it finds in a private static field. Setting
            // that field to null through reflection makes the next AllScreens call enumerate the
            // monitors again. GetField returns null when no field has that name, and the chained
            // SetValue then throws NullReferenceException.
            typeof(Screen).GetField("screens", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);  // Screen internally caches screens, so we need to reset it
        }

        /// <summary>
        /// Must run before UpdateProductList for registration records to be consulted. The first
        /// call replaces the static RegList with the records loaded from disk. The second call
        /// resets their check status, so each product is asked about again unless it is already
        /// marked registered.
        /// </summary>
        public void GetRecorderAndResetCheckStatus()
        {
            RegList = ProductRegistrationRecorder.LoadRegRecorder();
            ProductRegistrationRecorder.ResetRecorderCheckStatus(RegList);
        }

        /// <summary>
        /// Reloads the three data sources that enumeration needs. The fields are reassigned rather
        /// than filled, so after an exception any list not reached yet stays empty. If
        /// monitorInfoList stays empty, EnumDisplayDevice returns null.
        /// </summary>
        private void GetMonitorInfoAndCapabilityJson()
        {
            try
            {
                capabilityList.Clear();
                deviceInfoList.Clear();
                monitorInfoList.Clear();
                capabilityList = CapabilityManager.LoadCapabilityData();
                deviceInfoList = DeviceInfoHelper.LoadDeviceInfoData();
                monitorInfoList = MonitorInfo.GetAllMonitor();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetMonitorInfoAndCapabilityJson] Error: {ex}");
            }
        }

        /// <summary>
        /// Returns the position of the first EDID entry whose device name matches, or 0 when none
        /// matches or the list is empty. Example: with names DISPLAY1 and DISPLAY2 stored, DISPLAY2
        /// gives 1 and DISPLAY3 gives 0. Callers then read entry 0 as if it were the match, and
        /// indexing an empty list throws in the caller.
        /// </summary>
        private int FindMonitorEDIDIndex(string deviceName)
        {
            int modelIndex = 0;
            for (int i = 0; i < monitorInfoList.Count; i++)
            {
                if (deviceName == monitorInfoList[i].GetDeviceName())
                {
                    modelIndex = i;
                    return modelIndex;
                }
            }
            return modelIndex;
        }

        /// <summary>
        /// Sends one "Daily Usage" count event for each listed display whose model maps to a
        /// product line and whose model and serial match a stored device record. It then stamps
        /// every stored record with today's date, saves them, and runs the ambient and variable
        /// refresh events. EnumDisplayDevice queues it on the thread pool, so it reads DeviceInfo
        /// lists that the calling thread has already filled.
        /// </summary>
        public void SendDailyUsedCloudEvent()
        {
            try
            {
                string nowDateString = Utils.GetNowDateString();
                ProductLine productLine = ProductLine.NONE;
                // Adds the host form factor to every event: "NB" when HardwareDetector reports a
                // laptop, otherwise "PC".
                string deviceType = HardwareDetector.IsLaptop() ? "NB" : "PC";
                string osVersion = RuntimeInformation.OSDescription;
                Log.Information($"[DisplayWidgetCenter::SendDailyUsedCloudEvent] Send Daily Usage Start Type: {deviceType}, OSVersion: {osVersion}");
                // With no listed displays or no stored device records, the method returns before
                // stamping dates, saving, or sending the ambient and variable refresh events.
                if (DeviceInfo.ModelName.Count == 0 || deviceInfoList.Count == 0)
                {
                    return;
                }
                // DeviceInfo.ModelName and DeviceInfo.SerialNumber are appended together in every
                // listing path of EnumDisplayDevice, so the same index i gives a display's model
                // and its serial.
                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    // Displays whose model maps to ProductLine.NONE get no usage event. They still
                    // get their UploadDate stamped by the loop below.
                    if (Utils.GetProductLine(DeviceInfo.ModelName[i]) != ProductLine.NONE)
                    {
                        foreach (DeviceInfoHelper deviceInfoNode in deviceInfoList)
                        {
                            // A stored record is counted only when both model name and serial
                            // number equal the listed display's. Two records with the same model
                            // and serial would each send an event.
                            if (DeviceInfo.ModelName[i] == deviceInfoNode.DeviceName && DeviceInfo.SerialNumber[i] == deviceInfoNode.SeriesNumber)
                            {
                                deviceInfoNode.UploadDate = nowDateString;
                                productLine = Utils.GetProductLine(deviceInfoNode.DeviceName);
                                AppEventManager.Instance.SendCountEvent(
                                            DateType.Day,
                                            productLine.ToString(),
                                            deviceInfoNode.DeviceName,
                                            "Daily Usage",
                                            deviceType,
                                            osVersion,
                                            1
                                            );
                            }
                        }
                    }
                }
                if (deviceInfoList != null)
                {
                    // Every stored record is stamped, matched or not. The whole list is then
                    // written back, including any records added during this enumeration.
                    foreach (DeviceInfoHelper deviceInfoNode in deviceInfoList)
                    {
                        deviceInfoNode.UploadDate = nowDateString;
                    }
                    DeviceInfoHelper.SaveDeviceInfoData(deviceInfoList);
                }
                Log.Information($"[DisplayWidgetCenter::SendDailyUsedCloudEvent] Send Daily Usage End");

                // The two feature events run only when the usage part above did not throw, because
                // an exception jumps to the catch block. Each of them catches its own errors, so a
                // failure inside either one does not reach the catch below.
                SendDailyAmbientFeatureEvent();
                SendDailyRapidRenderingEvent();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendDailyUsedCloudEvent] Error: {ex}");
                // Any exception from the usage part deletes the stored device info file. The next
                // GetMonitorInfoAndCapabilityJson then loads whatever DeviceInfoHelper returns
                // when that file is absent.
                DeviceInfoHelper.DeleteDeviceInfoFile();
            }
        }

        /// <summary>
        /// Builds the numbered display list ("1.model", "2.model") and the parallel per-display
        /// lists, in screen order and then clone order. It returns null when there are no EDID
        /// entries or no screens, or when an exception escapes. When nothing is listed, it returns
        /// a single placeholder entry.
        /// </summary>
        public IList<string> EnumDisplayDevice()
        {
            try
            {
                // Counts listed displays across all screen groups. It supplies the "N." prefix of
                // list items and friend names, and grows only when a display is actually listed.
                int deviceCount = 0;
                int displayDatabaseIndex = 0;
                string modelName = "";
                string serialNumber = "";
                string manufactureId = "";
                string inputSource = "";
                string friendName = "";
                bool isARDevice = false;
                DeviseType deviceType = DeviseType.None;
                // capabilityStr, inputSource and friendName are declared once for the whole
                // method. Inside the group-head block they are only assigned on some branches, so
                // GetKVMInputSource and the InputSourceList append read whatever value they hold
                // at that point.
                StringBuilder capabilityStr = null;
                IList<string> tempDisplayList = new List<string>();
                // The same DeviceInfoToDDC, DeviceRotateInfo and point variables are reused for
                // every screen and clone member. Their fields are overwritten before each is added
                // to PresentMonitor.DeviceList or RotateList.
                DeviceInfoToDDC currentDeviceInfoToDDC = new DeviceInfoToDDC();
                DeviceRotateInfo deviceRotateInfo = new DeviceRotateInfo();
                tagPOINT point = new tagPOINT();

                tempDisplayList.Clear();

                // Order matters here. The shared lists must be empty before this pass appends to
                // them, and the EDID and capability data must be loaded before the first
                // FindMonitorEDIDIndex or GetCapability call below.
                InitGlobalVariables();
                GetMonitorInfoAndCapabilityJson();

                if (monitorInfoList.Count == 0 || Screen.AllScreens.Count() == 0)
                {
                    // The null return skips the placeholder entry, DisplayList assignment,
                    // telemetry and registration steps, so callers must handle null themselves.
                    return null;
                }
                DisplayVariables.AllScreensCnt = (uint)Screen.AllScreens.Count();
                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] ------ EnumDisplayDevice Start !! ------");
                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] ------ AllScreens Group Count():  {Screen.AllScreens.Count()} ------");
                // Each Screen is one logical monitor. In clone mode it can hold several physical
                // monitors, counted into cnt below. The group head is handled first; the members
                // at offsets 1 and up are handled in the loop after it.
                for (int screenIndex = 0; screenIndex < Screen.AllScreens.Count(); screenIndex++)
                {
                    // These per-screen values are reset at the start of each group. inputSource,
                    // friendName and capabilityStr are not in this list.
                    displayDatabaseIndex = 0;
                    modelName = "";
                    serialNumber = "";
                    manufactureId = "";
                    isARDevice = false;
                    deviceType = DeviseType.None;
                    uint cnt = 0;
                    PHYSICAL_MONITOR[] pPhysicalMonitorArray = null;

                    // Takes the centre of the screen's working area, so MonitorFromPoint returns
                    // that screen's handle. Example: X 1920, width 2560, Y 0, height 1400 gives
                    // the point (3200, 700). MONITOR_DEFAULTTONEAREST returns the nearest monitor
                    // rather than a zero handle if the point lies outside every monitor.
                    point.x = Screen.AllScreens[screenIndex].WorkingArea.X + Screen.AllScreens[screenIndex].WorkingArea.Width / 2;
                    point.y = Screen.AllScreens[screenIndex].WorkingArea.Y + Screen.AllScreens[screenIndex].WorkingArea.Height / 2;
                    IntPtr tempPtr = MonitorFromPoint(point, DDCConstants.MONITOR_DEFAULTTONEAREST);
                    // cnt becomes the number of physical monitors behind this HMONITOR. A value
                    // above 1 means a clone group, and the members after the first are handled in
                    // the loop further down.
                    GetNumberOfPhysicalMonitorsFromHMONITOR(tempPtr, ref cnt);
                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] ------ Group Index: {screenIndex} ,Display count in group: {cnt} ------");
                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] WorkingArea X:  {Screen.AllScreens[screenIndex].WorkingArea.X} ,WorkingArea Y: {Screen.AllScreens[screenIndex].WorkingArea.Y}");

                    // The EDID entry is found by the screen's device name. When no name matches,
                    // entry 0 is used, so a group head can take another monitor's model, serial
                    // and manufacturer.
                    displayDatabaseIndex = FindMonitorEDIDIndex(Screen.AllScreens[screenIndex].DeviceName);
                    modelName = monitorInfoList[displayDatabaseIndex].GetModelName();
                    serialNumber = monitorInfoList[displayDatabaseIndex].GetSerialNumber();
                    manufactureId = monitorInfoList[displayDatabaseIndex].GetManufactureId();
                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Model Name form EDID: {modelName} ,SerialNumber: {serialNumber} ,ManufactureId: {manufactureId} ,HMonitor: {tempPtr} ,DeviceName: {Screen.AllScreens[screenIndex].DeviceName}");

                    // Only screens that pass the EDID test, or any screen while IsDebugMode is
                    // set, get a head entry here. For other screens the clone loop below still
                    // runs when cnt is above 1.
                    if (IsAUSDisplay(Screen.AllScreens[screenIndex]) || IsDebugMode)
                    {
                        // Records that at least one screen passed the EDID test. The empty-list
                        // fallback at the end uses it to choose which placeholder text to show.
                        DisplayVariables.IsBRIVERIADisplay = true;
                        modelName = StringParserHelper.RemovePrefixFromModelName(modelName);
                        // The first physical monitor of the group is the head's DDC/CI handle. The
                        // handles in this array are released later only on the paths that call
                        // ReleaseUnusedPhysicalMonitor or DestroyDisplayHandlerProcess.
                        pPhysicalMonitorArray = new PHYSICAL_MONITOR[cnt];
                        DDCMethods.GetPhysicalMonitorsFromHMONITOR(tempPtr, cnt, pPhysicalMonitorArray);
                        currentDeviceInfoToDDC.PhyMonitorIntptr = pPhysicalMonitorArray[0].hPhysicalMonitor;
                        Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] hPhysicalMonitor: {pPhysicalMonitorArray[0].hPhysicalMonitor}");

                        try
                        {
                            // The handle counts as usable when a brightness read succeeds within
                            // three tries. Models equal to "m1" or containing "r1" skip that read
                            // and are accepted directly. Note this Contains test is wider than the
                            // exact "r1" and "r1s20" bypass inside CheckIsPhyMonitorIntptrValid.
                            if (CheckIsPhyMonitorIntptrValid(modelName, currentDeviceInfoToDDC.PhyMonitorIntptr) || modelName.ToLower() == "m1" || modelName.ToLower().Contains("r1"))
                            {
                                DisplayVariables.IsDDCCIValid = true;
                                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] DDCCI is OK");
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] hMonitor Error, Reget from EnumDisplayMonitors !!");
                                // When the first handle fails, the HMONITOR is looked up again by
                                // device name and the physical monitors are fetched again from it.
                                // Only index 0 of the new array is used and tested.
                                IntPtr newHMonitor = EnumDisplay.GetHMonitorFromDeviceName(Screen.AllScreens[screenIndex].DeviceName);
                                if (newHMonitor != IntPtr.Zero)
                                {
                                    cnt = 0;
                                    DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(newHMonitor, ref cnt);
                                    pPhysicalMonitorArray = null;
                                    pPhysicalMonitorArray = new PHYSICAL_MONITOR[cnt];
                                    DDCMethods.GetPhysicalMonitorsFromHMONITOR(newHMonitor, cnt, pPhysicalMonitorArray);
                                    currentDeviceInfoToDDC.PhyMonitorIntptr = pPhysicalMonitorArray[0].hPhysicalMonitor;
                                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] New hMonitor: {newHMonitor} ,hPhysicalMonitor: {currentDeviceInfoToDDC.PhyMonitorIntptr}");

                                    if (CheckIsPhyMonitorIntptrValid(modelName, currentDeviceInfoToDDC.PhyMonitorIntptr))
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
                            Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Is DDCCI Valid: {DisplayVariables.IsDDCCIValid}");
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"[DisplayWidgetCenter::EnumDisplayDevice] CheckIsPhyMonitorIntptrValid Error: {ex}");
                        }

                        if (DisplayVariables.IsDDCCIValid)
                        {
                            bool skipCurrentSecondaryDisplay = false;
                            // For the dual-display model, the EDID list is first checked for two
                            // such entries. When both exist, the monitor itself is asked whether
                            // it is the secondary one, and a secondary one is not listed.
                            if (modelName == "MQ149CD")
                            {
                                if (!IsAllDualDisplayExist)
                                {
                                    IsAllDualDisplayExist = IsDualDisplayAllExist();
                                }
                                if (IsAllDualDisplayExist)
                                {
                                    skipCurrentSecondaryDisplay = isSkipSecondaryDisplay(pPhysicalMonitorArray[0].hPhysicalMonitor);
                                }
                            }

                            if (!skipCurrentSecondaryDisplay)
                            {
                                // Glasses with this exact model name are listed without any vendor
                                // check or capability read. DeviceStatus.ARGlassIndex records the
                                // screen group index where they were found.
                                if (modelName.ToLower() == "m1")
                                {
                                    isARDevice = true;
                                    friendName = modelName;
                                    deviceType = DeviseType.Glasses;
                                    DeviceStatus.ARGlassIndex = (uint)screenIndex;
                                }
                                else if (modelName.ToLower().Contains("r1") && !modelName.ToLower().Contains("_d"))
                                {
                                    // The reset runs before IsBriveriaVCP is set to true, because
                                    // SetDWCSupportStatusToDefault also clears that flag.
                                    SetDWCSupportStatusToDefault();

                                    isARDevice = true;
                                    friendName = modelName;
                                    deviceType = DeviseType.Glasses;
                                    DisplayVariables.IsBriveriaVCP = true;
                                }
                                else if (modelName.ToLower().Contains("mb166b") || modelName.ToLower().Contains("mb165b"))
                                {
                                    isARDevice = true;
                                    deviceType = DeviseType.Display;
                                    DisplayVariables.IsBriveriaVCP = true;
                                }
                                else
                                /*Glasses & Display*/
                                {
                                    deviceType = DeviseType.Display;
                                    // Asks the monitor for its vendor code, with up to 60 tries.
                                    // Only a vendor match goes on to read capabilities. A mismatch
                                    // leaves IsBriveriaVCP false, so the display is not listed
                                    // unless isARDevice is set.
                                    DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(true, currentDeviceInfoToDDC.PhyMonitorIntptr);
                                    if (DisplayVariables.IsBriveriaVCP)
                                    {
                                        friendName = "";
                                        // The EDID model and serial are the key into the cached
                                        // capability list. GetCapability returns the cached
                                        // string, a fresh one read from the monitor, a fixed
                                        // fallback string, or null.
                                        capabilityStr = GetCapability(currentDeviceInfoToDDC.PhyMonitorIntptr, modelName, serialNumber);
                                        if (capabilityStr != null)
                                        {
                                            // From the capability string: friendName comes from
                                            // model(...), inputSource from the 60(...) values, and
                                            // GetDWCSupportStatus sets every feature flag for this
                                            // display before the append block reads them.
                                            friendName = GetModelNameFormCapability(capabilityStr);
                                            inputSource = GetInputSource(capabilityStr);
                                            GetDWCSupportStatus(modelName, serialNumber, capabilityStr, currentDeviceInfoToDDC.PhyMonitorIntptr);
                                            // Runs only when GetDWCSupportStatus just found key 0f
                                            // on a model containing "pa". It may switch the dial
                                            // to PC control and starts the delayed write-back
                                            // task.
                                            if (isSupportProArtCaliCtrlOControlMode)
                                            {
                                                CheckSetDialControlMode(currentDeviceInfoToDDC.PhyMonitorIntptr);
                                            }

                                            // A capability model of "proartdisplay" is replaced by
                                            // the EDID name. For the one model named in the else
                                            // branch, hue support is forced to true after
                                            // GetDWCSupportStatus, overriding the value parsed
                                            // from key 90.
                                            if (friendName != null && friendName.ToLower() == "proartdisplay")
                                            {
                                                friendName = modelName;
                                            }
                                            else if (modelName.ToLower() == "pa32ucdm")
                                            {
                                                DisplayVariables.IsSupportHue = true;
                                                friendName = modelName;
                                            }
                                        }
                                        else
                                        {
                                            Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Get Capability Fail !");
                                            inputSource = "";
                                            // SetDWCSupportStatusToDefault also clears
                                            // IsBriveriaVCP. A display whose capability could not
                                            // be read is therefore not listed by the check below,
                                            // and its handle is released there.
                                            SetDWCSupportStatusToDefault();
                                        }
                                    }
                                }

                                // The single "|" evaluates both operands. Both are plain bools, so
                                // the result is the same as "||". A display is listed when the
                                // vendor check passed, or when it was recognised as glasses or one
                                // of the special model families.
                                if (DisplayVariables.IsBriveriaVCP | isARDevice)
                                {
                                    // Each append below adds one entry per listed display to a
                                    // parallel list. A new per-display list needs an append in all
                                    // four listing blocks and in the empty-list fallback, and a
                                    // Clear in InitGlobalVariables, or the positions stop lining
                                    // up.
                                    deviceCount += 1;
                                    // The visible list item uses the EDID model name, not
                                    // friendName. The list numbering starts at 1 while the indices
                                    // of the parallel lists start at 0.
                                    tempDisplayList.Add($"{deviceCount}." + modelName);
                                    DisplayVariables.ScreenIndex.Add(screenIndex);
                                    DisplayVariables.InputSourceList.Add(inputSource);
                                    DisplayVariables.KVMInputSourceList.Add(GetKVMInputSource(capabilityStr));
                                    DisplayVariables.DisplayHandle.Add(pPhysicalMonitorArray[0].hPhysicalMonitor);
                                    DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                                    DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                                    DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                                    DisplayVariables.ColorPresetList.Add(DisplayVariables.ColorPreset);
                                    DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                                    DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                                    DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                                    DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                                    DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                                    DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                                    DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                                    DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                                    DisplayVariables.FrameRateBoostList.Add(DisplayVariables.IsSupportFrameRateBoost);
                                    DisplayVariables.VRRList.Add(DisplayVariables.IsSupportVRR);
                                    DisplayVariables.TripleModeList.Add(DisplayVariables.IsSupportTripleMode);
                                    DisplayVariables.AspectControlList.Add(DisplayVariables.IsSupportAspectControl);
                                    DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                                    DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                                    DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                                    DisplayVariables.AutoKVMList.Add(DisplayVariables.IsSupportAutoKVM);
                                    DisplayVariables.SmartKVMList.Add(DisplayVariables.IsSupportSmartKVM);
                                    DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);
                                    DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                                    DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                                    DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                                    DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                                    // Appends the sensor flags and copies of the supported-value
                                    // lists in one step. The same call sits at the same place in
                                    // every listing block.
                                    AddCapabilityStateSnapshot();
                                    DisplayVariables.TargetModeEnableList.Add(false);
                                    // The stored cursor target is one pixel up and left of the
                                    // working-area centre. Example: the centre (3200, 700) is
                                    // stored as (3199, 699).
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
                                    DisplayVariables.HDR600List.Add(DisplayVariables.IsSupportHDR600);
                                    DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                                    DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                                    DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                                    DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);
                                    DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);
                                    DisplayVariables.OSDShortcutStringList.Add(DisplayVariables.OSDShortcutString);
                                    DisplayVariables.OSDShortcutList.Add(DisplayVariables.IsSupportOSDShortcut);

                                    // Refresh rates are appended only when the lookup returns a
                                    // list. After a null, AllDisplayRefreshRates is shorter than
                                    // the other lists and its later entries sit at a smaller index
                                    // than their display's.
                                    var refreshRates = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenIndex].DeviceName);
                                    if (refreshRates != null)
                                    {
                                        DisplayVariables.AllDisplayRefreshRates.Add(refreshRates);
                                    }

                                    // DeviceInfo keeps the identity and handle of each listed
                                    // display. AddDevicesToIntPtrDictionary and the telemetry
                                    // methods read these lists by index. The firmware fields start
                                    // empty and false for every display.
                                    DeviceInfo.ModelName.Add(modelName);
                                    DeviceInfo.SerialNumber.Add(serialNumber);
                                    DeviceInfo.DeviseType.Add(deviceType);
                                    DeviceInfo.ScreenData.Add(Screen.AllScreens[screenIndex]);
                                    DeviceInfo.PhysicalMonitorHandles.Add(currentDeviceInfoToDDC.PhyMonitorIntptr);
                                    DeviceInfo.HasNewFWVersion.Add(false);
                                    DeviceInfo.UpgradeUrl.Add("");
                                    DeviceInfo.NewFWVersion.Add("");
                                    DeviceInfo.NewMCUVersion.Add("");
                                    currentDeviceInfoToDDC.SerialNumber = serialNumber;
                                    // The friend name shares the "N.model" form of the visible
                                    // list item, so the two can be matched by text.
                                    currentDeviceInfoToDDC.DeviceFriendName = deviceCount + "." + modelName;
                                    PresentMonitor.DeviceList.Add(currentDeviceInfoToDDC);

                                    // A device record is added only for a model and serial not
                                    // stored yet, and only when the EDID serial is not empty. The
                                    // list is saved later, in SendDailyUsedCloudEvent.
                                    if (!deviceInfoHelper.CheckIfDeviceExists(deviceInfoList, modelName, serialNumber) && deviceInfoList != null && serialNumber != "")
                                    {
                                        deviceInfoList = deviceInfoHelper.AddDeviceInfo(deviceInfoList, modelName, serialNumber, "");
                                    }
                                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Save BRIVERIA Display Settings Done, Group Head: {screenIndex}");
                                }
                                else
                                {
                                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Is BRIVERIA Display but not support DWC !!!");
                                    // A display that passed DDC/CI but is not listed has its head
                                    // handle destroyed right away, since no list keeps it for
                                    // DestroyDisplayHandlerProcess.
                                    ReleaseUnusedPhysicalMonitor(pPhysicalMonitorArray[0].hPhysicalMonitor);
                                }
                            }
                        }
                        else
                        {
                            /* not support DDCCI */
                            DisplayVariables.IsBriveriaVCP = false;
                            // A display that passes the EDID test but has no working DDC/CI is
                            // still listed. IsBriveriaVCP is false and every feature flag is
                            // reset, so the entry offers no controls.
                            deviceType = DeviseType.Display;
                            // The entry reuses inputSource and capabilityStr as they stand: they
                            // are not assigned on this path, so they still hold the values from an
                            // earlier display or their initial values.
                            deviceCount += 1;
                            tempDisplayList.Add($"{deviceCount}." + modelName);
                            // Called after IsBriveriaVCP is set to false above. The flags it
                            // clears are the ones snapshotted below, so every feature list gets
                            // false or empty for this entry.
                            SetDWCSupportStatusToDefault();
                            DisplayVariables.ScreenIndex.Add(screenIndex);
                            DisplayVariables.InputSourceList.Add(inputSource);
                            DisplayVariables.KVMInputSourceList.Add(GetKVMInputSource(capabilityStr));
                            DisplayVariables.DisplayHandle.Add(pPhysicalMonitorArray[0].hPhysicalMonitor);
                            DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                            DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                            DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                            DisplayVariables.ColorPresetList.Add(DisplayVariables.ColorPreset);
                            DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                            DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                            DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                            DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                            DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                            DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                            DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                            DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                            DisplayVariables.FrameRateBoostList.Add(DisplayVariables.IsSupportFrameRateBoost);
                            DisplayVariables.VRRList.Add(DisplayVariables.IsSupportVRR);
                            DisplayVariables.TripleModeList.Add(DisplayVariables.IsSupportTripleMode);
                            DisplayVariables.AspectControlList.Add(DisplayVariables.IsSupportAspectControl);
                            DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                            DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                            DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                            DisplayVariables.AutoKVMList.Add(DisplayVariables.IsSupportAutoKVM);
                            DisplayVariables.SmartKVMList.Add(DisplayVariables.IsSupportSmartKVM);
                            DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);
                            DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                            DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                            DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                            DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                            AddCapabilityStateSnapshot();
                            DisplayVariables.TargetModeEnableList.Add(false);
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
                            DisplayVariables.HDR600List.Add(DisplayVariables.IsSupportHDR600);
                            DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                            DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                            DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                            DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);
                            DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);
                            DisplayVariables.OSDShortcutStringList.Add(DisplayVariables.OSDShortcutString);
                            DisplayVariables.OSDShortcutList.Add(DisplayVariables.IsSupportOSDShortcut);

                            var refreshRates = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenIndex].DeviceName);
                            if (refreshRates != null)
                            {
                                DisplayVariables.AllDisplayRefreshRates.Add(refreshRates);
                            }

                            DeviceInfo.ModelName.Add(modelName);
                            DeviceInfo.SerialNumber.Add(serialNumber);
                            DeviceInfo.DeviseType.Add(deviceType);
                            DeviceInfo.ScreenData.Add(Screen.AllScreens[screenIndex]);
                            DeviceInfo.PhysicalMonitorHandles.Add(currentDeviceInfoToDDC.PhyMonitorIntptr);
                            DeviceInfo.HasNewFWVersion.Add(false);
                            DeviceInfo.UpgradeUrl.Add("");
                            DeviceInfo.NewFWVersion.Add("");
                            DeviceInfo.NewMCUVersion.Add("");
                            currentDeviceInfoToDDC.SerialNumber = serialNumber;
                            currentDeviceInfoToDDC.DeviceFriendName = deviceCount + "." + modelName;
                            PresentMonitor.DeviceList.Add(currentDeviceInfoToDDC);
                        }
                        // DLMiraList gets an entry for every screen that passed the EDID test,
                        // whether or not it was listed or skipped. Its positions can therefore
                        // differ from ScreenIndex and the other lists filled only for listed
                        // displays.
                        if (modelName.ToLower().Contains("mb166b") || modelName.ToLower().Contains("mb165b"))
                        {
                            DisplayVariables.DLMiraList.Add(1);
                        }
                        else
                        {
                            DisplayVariables.DLMiraList.Add(0);
                        }
                        // The rotate entry is also added for every screen that passed the EDID
                        // test. When the screen was not listed, deviceCount was not increased, so
                        // its name repeats the previous number.
                        deviceRotateInfo.DeviceFriendName = deviceCount + "." + modelName;
                        deviceRotateInfo.SeriesNumber = serialNumber;
                        deviceRotateInfo.DeviceIndex = screenIndex;
                        PresentMonitor.RotateList.Add(deviceRotateInfo);
                    }

                    /* Get multi-monitor group count, 3 in 1 = 3*/
                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] First device in group has enumed !");
                    // Members after the first in a clone group share the head's screen index and
                    // cursor point but have their own physical handle and EDID entry.
                    if (cnt > 1)
                    {
                        for (int i = 1; i < cnt; i++)
                        {
                            Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Display count under group:{i}");
                            friendName = "";
                            inputSource = "";
                            isARDevice = false;
                            deviceType = DeviseType.None;

                            string tempEdidModelName = "";
                            string tempEdidSerialNumber = "";
                            string tempEdidManufactureId = "";
                            // The array is still null when the head failed the EDID test. It is
                            // fetched here, and the head's handle, index 0, is released at once
                            // because no entry keeps it.
                            if (pPhysicalMonitorArray == null)
                            {
                                pPhysicalMonitorArray = new PHYSICAL_MONITOR[cnt];
                                DDCMethods.GetPhysicalMonitorsFromHMONITOR(tempPtr, cnt, pPhysicalMonitorArray);
                                ReleaseUnusedPhysicalMonitor(pPhysicalMonitorArray[0].hPhysicalMonitor);
                            }

                            // The DDC/CI handle for this member is the physical monitor at the
                            // same offset as the loop counter.
                            currentDeviceInfoToDDC.PhyMonitorIntptr = pPhysicalMonitorArray[i].hPhysicalMonitor;

                            try
                            {
                                // The member's EDID entry is assumed to sit at the head's index
                                // plus the member's offset. Past the end of the list the three
                                // names stay empty, the manufacturer test below fails, and a
                                // member without DDC/CI is then not listed.
                                if (displayDatabaseIndex + i < monitorInfoList.Count)
                                {
                                    tempEdidModelName = monitorInfoList[displayDatabaseIndex + i].GetModelName();
                                    tempEdidSerialNumber = monitorInfoList[displayDatabaseIndex + i].GetSerialNumber();
                                    tempEdidManufactureId = monitorInfoList[displayDatabaseIndex + i].GetManufactureId();
                                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Clone EdidModelName:{tempEdidModelName} ,tempEdidSerialNumber: {tempEdidSerialNumber} ,tempEdidManufactureId: {tempEdidManufactureId}");
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error($"[DisplayWidgetCenter::EnumDisplayDevice] Get Clone EDID Error: {ex}");
                            }

                            try
                            {
                                // An empty model name never matches the glasses bypass, so the
                                // brightness probe decides. An exception leaves IsDDCCIValid from
                                // the previous display or member.
                                if (CheckIsPhyMonitorIntptrValid(tempEdidModelName, currentDeviceInfoToDDC.PhyMonitorIntptr))
                                {
                                    DisplayVariables.IsDDCCIValid = true;
                                }
                                else
                                {
                                    DisplayVariables.IsDDCCIValid = false;
                                }
                                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] IsDDCCIValid: {DisplayVariables.IsDDCCIValid}");
                            }
                            catch (Exception ex)
                            {
                                Log.Error($"[DisplayWidgetCenter::EnumDisplayDevice] pdwNumberOfPhysicalMonitors CheckIsPhyMonitorIntptrValid Error: {ex}");
                            }

                            if (DisplayVariables.IsDDCCIValid)
                            {
                                bool skipCurrentSecondaryDisplay = false;
                                // Unlike the head, this does not compute IsAllDualDisplayExist. A
                                // member is only tested as secondary once an earlier head has
                                // already set that flag.
                                if (tempEdidModelName == "MQ149CD" && IsAllDualDisplayExist)
                                {
                                    skipCurrentSecondaryDisplay = isSkipSecondaryDisplay(currentDeviceInfoToDDC.PhyMonitorIntptr);
                                }

                                if (!skipCurrentSecondaryDisplay)
                                {
                                    if (tempEdidModelName.ToLower() == "m1")
                                    {
                                        isARDevice = true;
                                        friendName = tempEdidModelName;
                                        DeviceStatus.ARGlassIndex = (uint)screenIndex;
                                        deviceType = DeviseType.Glasses;
                                    }
                                    else if (tempEdidModelName.ToLower().Contains("r1") && !tempEdidModelName.ToLower().Contains("_d"))
                                    {
                                        SetDWCSupportStatusToDefault();

                                        isARDevice = true;
                                        // This branch takes friendName from the member's own EDID
                                        // model name.
                                        friendName = tempEdidModelName;
                                        deviceType = DeviseType.Glasses;
                                        DisplayVariables.IsBriveriaVCP = true;
                                    }
                                    else if (tempEdidModelName.ToLower().Contains("mb166") || tempEdidModelName.ToLower().Contains("mb165"))
                                    {
                                        isARDevice = true;
                                        DisplayVariables.IsBriveriaVCP = true;
                                        deviceType = DeviseType.Display;
                                    }
                                    else
                                    /*Glasses & Display*/
                                    {
                                        deviceType = DeviseType.Display;
                                        DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(true, currentDeviceInfoToDDC.PhyMonitorIntptr);
                                        if (DisplayVariables.IsBriveriaVCP)
                                        {
                                            // With an empty model and serial, GetCapability always
                                            // reads the string from the monitor. It takes the
                                            // model name from that string and adds a cache record
                                            // when the name is new and not empty.
                                            capabilityStr = GetCapability(currentDeviceInfoToDDC.PhyMonitorIntptr, "", "");
                                            if (capabilityStr != null)
                                            {
                                                friendName = GetModelNameFormCapability(capabilityStr);
                                                inputSource = GetInputSource(capabilityStr);

                                                // A missing or placeholder model name in the
                                                // capability falls back to the member's EDID model
                                                // name.
                                                if (friendName == null || friendName.ToLower() == "proartdisplay")
                                                {
                                                    friendName = tempEdidModelName;
                                                }

                                                // The shared serialNumber variable is set to the
                                                // EDID serial only when the EDID and capability
                                                // names agree, and to empty otherwise. It feeds the
                                                // DDC info, the device record check and the rotate
                                                // entry. DeviceInfo.SerialNumber instead gets
                                                // finalSerialNumber below.
                                                if (tempEdidModelName == friendName)
                                                {
                                                    serialNumber = tempEdidSerialNumber;
                                                }
                                                else
                                                {
                                                    serialNumber = "";
                                                }
                                                // Feature flags are computed with the EDID model and
                                                // serial, even when friendName came from the
                                                // capability string.
                                                GetDWCSupportStatus(tempEdidModelName, tempEdidSerialNumber, capabilityStr, currentDeviceInfoToDDC.PhyMonitorIntptr);

                                                if (isSupportProArtCaliCtrlOControlMode)
                                                {
                                                    CheckSetDialControlMode(currentDeviceInfoToDDC.PhyMonitorIntptr);
                                                }
                                            }
                                            else
                                            {
                                                // Without a capability string the member is named by
                                                // its EDID model. Resetting the flags also clears
                                                // IsBriveriaVCP, so it is listed only when
                                                // isARDevice was set.
                                                friendName = tempEdidModelName;
                                                inputSource = "";
                                                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Capability null !!!");
                                                SetDWCSupportStatusToDefault();
                                            }
                                        }
                                    }

                                    if (DisplayVariables.IsBriveriaVCP | isARDevice)
                                    {
                                        deviceCount++;
                                        // A listed member is shown and stored under friendName,
                                        // whereas a group head is shown under its EDID model name.
                                        tempDisplayList.Add($"{deviceCount}." + friendName);
                                        // FindSerialNumber searches EDID entries by model name and
                                        // skips a serial already taken by an earlier listed
                                        // display, so two identical clone members can get
                                        // different serials.
                                        string finalSerialNumber = FindSerialNumber(tempEdidModelName, screenIndex);

                                        DisplayVariables.ScreenIndex.Add(screenIndex);
                                        DisplayVariables.InputSourceList.Add(inputSource);
                                        DisplayVariables.KVMInputSourceList.Add(GetKVMInputSource(capabilityStr));
                                        DisplayVariables.DisplayHandle.Add(pPhysicalMonitorArray[i].hPhysicalMonitor);
                                        DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                                        DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                                        DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                                        DisplayVariables.ColorPresetList.Add(DisplayVariables.ColorPreset);
                                        DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                                        DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                                        DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                                        DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                                        DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                                        DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                                        DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                                        DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                                        DisplayVariables.FrameRateBoostList.Add(DisplayVariables.IsSupportFrameRateBoost);
                                        DisplayVariables.VRRList.Add(DisplayVariables.IsSupportVRR);
                                        DisplayVariables.TripleModeList.Add(DisplayVariables.IsSupportTripleMode);
                                        DisplayVariables.AspectControlList.Add(DisplayVariables.IsSupportAspectControl);
                                        DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                                        DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                                        DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                                        DisplayVariables.AutoKVMList.Add(DisplayVariables.IsSupportAutoKVM);
                                        DisplayVariables.SmartKVMList.Add(DisplayVariables.IsSupportSmartKVM);
                                        DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);
                                        DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                                        DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                                        DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                                        DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                                        AddCapabilityStateSnapshot();
                                        DisplayVariables.TargetModeEnableList.Add(false);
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
                                        DisplayVariables.HDR600List.Add(DisplayVariables.IsSupportHDR600);
                                        DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                                        DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                                        DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                                        DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);
                                        DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);
                                        DisplayVariables.OSDShortcutStringList.Add(DisplayVariables.OSDShortcutString);
                                        DisplayVariables.OSDShortcutList.Add(DisplayVariables.IsSupportOSDShortcut);

                                        var refreshRates = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenIndex].DeviceName);
                                        if (refreshRates != null)
                                        {
                                            DisplayVariables.AllDisplayRefreshRates.Add(refreshRates);
                                        }

                                        // DeviceInfo.ModelName gets friendName here, so
                                        // AddDevicesToIntPtrDictionary and the telemetry lookups
                                        // key this member by its capability model name.
                                        DeviceInfo.ModelName.Add(friendName);
                                        DeviceInfo.SerialNumber.Add(finalSerialNumber);
                                        DeviceInfo.DeviseType.Add(deviceType);
                                        DeviceInfo.ScreenData.Add(Screen.AllScreens[screenIndex]);
                                        DeviceInfo.PhysicalMonitorHandles.Add(currentDeviceInfoToDDC.PhyMonitorIntptr);
                                        DeviceInfo.HasNewFWVersion.Add(false);
                                        DeviceInfo.UpgradeUrl.Add("");
                                        DeviceInfo.NewFWVersion.Add("");
                                        DeviceInfo.NewMCUVersion.Add("");
                                        currentDeviceInfoToDDC.SerialNumber = serialNumber;
                                        currentDeviceInfoToDDC.DeviceFriendName = deviceCount + "." + friendName;
                                        PresentMonitor.DeviceList.Add(currentDeviceInfoToDDC);

                                        if (!deviceInfoHelper.CheckIfDeviceExists(deviceInfoList, friendName, serialNumber) && deviceInfoList != null && serialNumber != "")
                                        {
                                            deviceInfoList = deviceInfoHelper.AddDeviceInfo(deviceInfoList, friendName, serialNumber, "");
                                        }
                                    }
                                    else
                                    {
                                        Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] Clone member is BRIVERIA Display but not support DWC !!!");
                                        ReleaseUnusedPhysicalMonitor(pPhysicalMonitorArray[i].hPhysicalMonitor);
                                    }
                                }
                            }
                            else if (tempEdidManufactureId.ToUpper() == "AUS")
                            {
                                /* not support DDCCI */
                                DisplayVariables.IsBriveriaVCP = false;
                                deviceType = DeviseType.Display;
                                deviceCount += 1;
                                tempDisplayList.Add($"{deviceCount}." + tempEdidModelName);
                                string finalSerialNumber = FindSerialNumber(tempEdidModelName, screenIndex);

                                SetDWCSupportStatusToDefault();
                                DisplayVariables.ScreenIndex.Add(screenIndex);
                                DisplayVariables.InputSourceList.Add(inputSource);
                                DisplayVariables.KVMInputSourceList.Add(GetKVMInputSource(capabilityStr));
                                DisplayVariables.DisplayHandle.Add(pPhysicalMonitorArray[i].hPhysicalMonitor);
                                DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                                DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                                DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                                DisplayVariables.ColorPresetList.Add(DisplayVariables.ColorPreset);
                                DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                                DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                                DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                                DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                                DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                                DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                                DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                                DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                                DisplayVariables.FrameRateBoostList.Add(DisplayVariables.IsSupportFrameRateBoost);
                                DisplayVariables.VRRList.Add(DisplayVariables.IsSupportVRR);
                                DisplayVariables.TripleModeList.Add(DisplayVariables.IsSupportTripleMode);
                                DisplayVariables.AspectControlList.Add(DisplayVariables.IsSupportAspectControl);
                                DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                                DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                                DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                                DisplayVariables.AutoKVMList.Add(DisplayVariables.IsSupportAutoKVM);
                                DisplayVariables.SmartKVMList.Add(DisplayVariables.IsSupportSmartKVM);
                                DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);
                                DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                                DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                                DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                                DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                                AddCapabilityStateSnapshot();
                                DisplayVariables.TargetModeEnableList.Add(false);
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
                                DisplayVariables.HDR600List.Add(DisplayVariables.IsSupportHDR600);
                                DisplayVariables.DolbyHDRBrightHDRList.Add(DisplayVariables.IsSupportDolbyHDRBright);
                                DisplayVariables.DolbyHDRDarkList.Add(DisplayVariables.IsSupportDolbyHDRDark);
                                DisplayVariables.DolbyHDRGamingList.Add(DisplayVariables.IsSupportDolbyHDRGaming);
                                DisplayVariables.DolbyHDRSoftwareList.Add(DisplayVariables.IsSupportDolbyHDRSoftware);
                                DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);
                                DisplayVariables.OSDShortcutStringList.Add(DisplayVariables.OSDShortcutString);
                                DisplayVariables.OSDShortcutList.Add(DisplayVariables.IsSupportOSDShortcut);

                                var refreshRates = DisplayRefreshRateHelper.GetSupportedRefreshRates(Screen.AllScreens[screenIndex].DeviceName);
                                if (refreshRates != null)
                                {
                                    DisplayVariables.AllDisplayRefreshRates.Add(refreshRates);
                                }

                                DeviceInfo.ModelName.Add(tempEdidModelName);
                                DeviceInfo.SerialNumber.Add(finalSerialNumber);
                                DeviceInfo.DeviseType.Add(deviceType);
                                DeviceInfo.ScreenData.Add(Screen.AllScreens[screenIndex]);
                                DeviceInfo.PhysicalMonitorHandles.Add(currentDeviceInfoToDDC.PhyMonitorIntptr);
                                DeviceInfo.HasNewFWVersion.Add(false);
                                DeviceInfo.UpgradeUrl.Add("");
                                DeviceInfo.NewFWVersion.Add("");
                                DeviceInfo.NewMCUVersion.Add("");
                                // This path stores the EDID serial in the DDC info, and
                                // finalSerialNumber in DeviceInfo.SerialNumber.
                                currentDeviceInfoToDDC.SerialNumber = tempEdidSerialNumber;
                                currentDeviceInfoToDDC.DeviceFriendName = deviceCount + "." + tempEdidModelName;
                                PresentMonitor.DeviceList.Add(currentDeviceInfoToDDC);
                            }
                            // For members, the DLMiraList test reads friendName. On the no-DDC/CI
                            // path friendName is empty, so the entry is 0.
                            if (friendName.ToLower().Contains("mb166") || friendName.ToLower().Contains("mb165"))
                            {
                                DisplayVariables.DLMiraList.Add(1);
                            }
                            else
                            {
                                DisplayVariables.DLMiraList.Add(0);
                            }
                            // The rotate entry uses the member's EDID model name and the shared
                            // serialNumber, which may still hold the head's value or the value set
                            // in the capability path above.
                            deviceRotateInfo.DeviceFriendName = deviceCount + "." + tempEdidModelName;
                            deviceRotateInfo.SeriesNumber = serialNumber;
                            deviceRotateInfo.DeviceIndex = screenIndex;
                            PresentMonitor.RotateList.Add(deviceRotateInfo);
                        }
                    }
                }

                // When no display was listed, one placeholder item is shown. Its text depends on
                // whether any screen passed the EDID test. The flags are reset, and one default
                // entry is appended to most per-display lists so index 0 can be read.
                if (tempDisplayList.Count == 0)
                {
                    Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] tempDisplayList count is 0 !");
                    if (DisplayVariables.IsBRIVERIADisplay)
                    {
                        tempDisplayList.Add("BRIVERIA Display");
                    }
                    else
                    {
                        tempDisplayList.Add("No Support Device");
                    }
                    SetDWCSupportStatusToDefault();
                    DisplayVariables.IsBriveriaVCP = false;
                    // The flag tells other code whether at least one display was listed. It is
                    // true exactly when the placeholder was not needed.
                    DeviceStatus.isBRIVERIADisplayExist = false;

                    /* Feature Setting Booleans*/
                    DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                    DisplayVariables.IsDDCCIValidList.Add(DisplayVariables.IsDDCCIValid);
                    DisplayVariables.SplendidModeList.Add(DisplayVariables.SplendidMode);
                    DisplayVariables.ColorPresetList.Add(DisplayVariables.ColorPreset);
                    DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                    DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                    DisplayVariables.ODList.Add(DisplayVariables.IsSupportOD);
                    DisplayVariables.HueList.Add(DisplayVariables.IsSupportHue);
                    DisplayVariables.DynamicShadowBoostList.Add(DisplayVariables.IsSupportDynamicShadowBoost);
                    DisplayVariables.MultiP3List.Add(DisplayVariables.IsSupportMultiP3);
                    DisplayVariables.NewOLEDList.Add(DisplayVariables.IsSupportNewOLED);
                    DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                    DisplayVariables.FrameRateBoostList.Add(DisplayVariables.IsSupportFrameRateBoost);
                    DisplayVariables.VRRList.Add(DisplayVariables.IsSupportVRR);
                    DisplayVariables.TripleModeList.Add(DisplayVariables.IsSupportTripleMode);
                    DisplayVariables.AspectControlList.Add(DisplayVariables.IsSupportAspectControl);
                    DisplayVariables.GamePlusControlList.Add(DisplayVariables.IsSupportGamePlus);
                    DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                    DisplayVariables.KVMList.Add(DisplayVariables.IsSupportKVM);
                    DisplayVariables.AutoKVMList.Add(DisplayVariables.IsSupportAutoKVM);
                    DisplayVariables.SmartKVMList.Add(DisplayVariables.IsSupportSmartKVM);
                    DisplayVariables.BacklightLevelList.Add(DisplayVariables.IsSupportBacklightLevel);
                    DisplayVariables.TaskbarDetectionList.Add(DisplayVariables.IsSupportTaskbarDetection);
                    DisplayVariables.BoundaryDetectionList.Add(DisplayVariables.IsSupportBoundaryDetection);
                    DisplayVariables.OuterDimmingControlList.Add(DisplayVariables.IsSupportOuterDimmingControl);
                    DisplayVariables.GlobalDimmingControlList.Add(DisplayVariables.IsSupportGlobalDimmingControl);
                    AddCapabilityStateSnapshot();
                    DisplayVariables.PriviToBatteryList.Add(DisplayVariables.IsSupportPriviToBatteryLevel);
                    DisplayVariables.PriviToPDInList.Add(DisplayVariables.PriviToPDInString);
                    DisplayVariables.PriviToPDOutList.Add(DisplayVariables.PriviToPDOutString);
                    DisplayVariables.BrightnessInNitsStringList.Add(DisplayVariables.BrightnessInNitsString);
                    DisplayVariables.OSDShortcutStringList.Add(DisplayVariables.OSDShortcutString);
                    DisplayVariables.OSDShortcutList.Add(DisplayVariables.IsSupportOSDShortcut);
                    DisplayVariables.TargetModeEnableList.Add(false);
                }
                else
                {
                    DeviceStatus.isBRIVERIADisplayExist = true;
                }
                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] EnumDisplayDevice done ready to check device");

                // Daily telemetry runs on a pool thread. It starts while this method is still
                // finishing, so it reads the DeviceInfo and DisplayVariables lists already filled
                // above.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    SendDailyUsedCloudEvent();
                });

                // DisplayList is published only after all per-display lists are complete, so
                // readers that index the lists from DisplayList find matching entries.
                DisplayVariables.DisplayList = tempDisplayList;
                // The ownership lookup runs in the background unless OEM debug mode is on. Its
                // task is not awaited, and it fills ProductsList and UnregisteredProductList when
                // it finishes.
                if (!MainWindow.IsOEMDebugMode)
                {
                    Task.Run(async () =>
                    {
                        await GetUnregisteredProductProcess();
                    });
                }
                // Builds the model-to-handle map from the finished DeviceInfo lists. This must
                // come after the listing loops, which keep ModelName, SerialNumber and
                // PhysicalMonitorHandles the same length.
                AddDevicesToIntPtrDictionary();
                Log.Information($"[DisplayWidgetCenter::EnumDisplayDevice] EnumDisplayDevice End !!");
                return tempDisplayList;
            }
            catch (Exception ex)
            {
                // An exception anywhere returns null. The shared lists keep whatever was appended
                // before the failure, and the telemetry and registration steps are not queued.
                Log.Error($"[DisplayWidgetCenter::EnumDisplayDevice] Error: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Chooses the default auto-theme index from the product line of the first list item.
        /// Gaming, LightBar and Ace give 1, ProArt gives 3, and every other line, including
        /// MainStream and Portable, gives 2. Example: a first item that maps to ProArt sets 3. A
        /// null or empty list leaves the current index unchanged.
        /// </summary>
        public void GetSetFirstDeviceTheme(IList<string> tempDisplayList)
        {
            if (tempDisplayList == null || tempDisplayList.Count == 0)
            {
                return;
            }
            // The first item is passed in its list form "1.model", numbering included, so
            // Utils.GetProductLine must recognise the model inside that text.
            ProductLine productLine = Utils.GetProductLine(tempDisplayList[0]);
            switch (productLine)
            {
                case ProductLine.Gaming:
                case ProductLine.LightBar:
                case ProductLine.Ace:
                    UserVariables.UAutoThemeDefaultIndex = 1;
                    break;
                default:
                    if (productLine == ProductLine.MainStream ||
                        productLine == ProductLine.Portable)
                    {
                        UserVariables.UAutoThemeDefaultIndex = 2;
                    }
                    else if (productLine == ProductLine.ProArt)
                    {
                        UserVariables.UAutoThemeDefaultIndex = 3;
                    }
                    else
                    {
                        UserVariables.UAutoThemeDefaultIndex = 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// Tests whether a physical monitor answers DDC/CI by reading its brightness. Models equal
        /// to "m1", "r1" or "r1s20" (any case) are accepted without a read. Otherwise there are up
        /// to three reads with Delay_Time between them, so at most two waits, and the first success
        /// returns true.
        /// </summary>
        private bool CheckIsPhyMonitorIntptrValid(string modelName, IntPtr ptr)
        {
            if (modelName.ToLower() == "m1" || modelName.ToLower() == "r1" || modelName.ToLower() == "r1s20")
            {
                return true;
            }
            uint tempCode = 0;
            uint tempMaxValue = 0;
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetBrightness(ptr, ref tempCode, ref tempMaxValue))
                {
                    return true;
                }
            }
            // After the third failed read, the last Win32 error code is logged before returning
            // false.
            int error = Marshal.GetLastWin32Error();
            Log.Information($"[DisplayWidgetCenter::CheckIsHandlerAvailable] VCP error: {error}");
            return false;
        }

        /// <summary>
        /// If the monitor currently owns the dial, control is switched to the PC first. In both
        /// cases a background task is started that, after a delay, writes the low byte of the
        /// current mode back to the monitor. The task is not awaited, so this method returns before
        /// that write happens.
        /// </summary>
        private void CheckSetDialControlMode(IntPtr ptr)
        {
            if (IsDialControlledByMonitor(ptr))
            {
                SetDialControlModeToPC(ptr);
            }
            Task.Run(async () =>
            {
                await SetThreadToReKeepPolling(ptr);
            });
        }

        /// <summary>
        /// Reads the dial control register up to four times, keeping the first successful read. A
        /// maximum whose low byte is 0xFE means false. Otherwise it returns true only when the
        /// maximum is exactly 257 and the low byte of the current value is not 1. Example: current
        /// 0x0100 with maximum 257 gives true; current 0x0101 gives false. If every read fails,
        /// both values stay 0 and the result is false.
        /// </summary>
        private bool IsDialControlledByMonitor(IntPtr ptr)
        {
            uint tempCode = 0;
            uint tempMaxValue = 0;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetCaliCtrlOControlMode(ptr, ref tempCode, ref tempMaxValue))
                {
                    break;
                }
            }
            if ((tempMaxValue & 0xFF) == 0xFE)
            {
                return false;
            }
            tempCode = (tempCode & 0xFF);
            if (tempCode != 1 && tempMaxValue == 257)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the result of the register write. CheckSetDialControlMode ignores it and starts
        /// the delayed write-back task either way.
        /// </summary>
        private bool SetDialControlModeToPC(IntPtr ptr)
        {
            // Writes 257 (0x0101) to the same register read by IsDialControlledByMonitor.
            return vcpAPI.SetCaliCtrlOControlMode(ptr, 257);
        }

        /// <summary>
        /// Waits 8000 ms without blocking, then reads the dial control register up to four times.
        /// Thread.Sleep blocks the pool thread between retries. Finally it writes back only the low
        /// byte of what it read. Example: a read of 0x0101 writes 1. If every read fails, tempCode
        /// stays 0 and 0 is written.
        /// </summary>
        async private Task SetThreadToReKeepPolling(IntPtr ptr)
        {
            await Task.Delay(8000);
            uint tempCode = 0;
            uint tempMaxValue = 0;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetCaliCtrlOControlMode(ptr, ref tempCode, ref tempMaxValue))
                {
                    break;
                }
            }
            tempCode = (tempCode & 0xFF);
            vcpAPI.SetCaliCtrlOControlMode(ptr, tempCode);
        }

        /// <summary>
        /// Counts EDID entries whose upper-cased model equals the dual-display model, and returns
        /// true as soon as the second one is seen. Example: one match, then an unrelated entry,
        /// then a second match returns true at the third entry. With fewer than two matches it
        /// returns false.
        /// </summary>
        private bool IsDualDisplayAllExist()
        {
            uint count = 0;
            for (int i = 0; i < monitorInfoList.Count; i++)
            {
                if (monitorInfoList[i].GetModelName().ToUpper() == "MQ149CD")
                {
                    count++;
                }
                if (count >= 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks a dual-display monitor whether it is in a state where this handle should not be
        /// listed. A register value of 0x0100 or more is split into its high byte. High byte 2
        /// means skip, except for the value 0x0205. Example: 0x0201 skips, 0x0205 and 0x0301 do
        /// not. Below 0x0100, it skips only when the read succeeded and either the value or the
        /// maximum is 0xFE.
        /// </summary>
        private bool isSkipSecondaryDisplay(IntPtr hMonitor)
        {
            uint dutRegMaxValue = 0;
            uint dutReg = 0;
            bool result = false;
            result = vcpAPI.GetDualDisplayMode(hMonitor, ref dutReg, ref dutRegMaxValue);
            if (dutReg >= 0x0100)
            {
                uint dualModeSub = ((dutReg & 0xFF00u) >> 8);
                if (dualModeSub == 0x02 && dutReg != 0x0205)
                {
                    return true;
                }
            }
            else if ((dutReg == 0xFE || dutRegMaxValue == 0xFE) && result)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registers each listed display's model, serial and physical handle. ModelName,
        /// SerialNumber and PhysicalMonitorHandles must have the same length, which the shared append blocks
        /// in EnumDisplayDevice keep. An exception logs and skips the remaining devices.
        /// </summary>
        private void AddDevicesToIntPtrDictionary()
        {
            try
            {
                Log.Information($"[DisplayWidgetCenter::AddDevicesToIntPtrDictionary] Add Devices To IntPtrDictionary Start");
                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    // Each listed display is registered under its model name, with its serial and
                    // physical handle. ModelNameToMonitorHandles keeps a collection of handles per
                    // model name, as the logging loop below walks it.
                    DeviceInfo.AddDevice(DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i], DeviceInfo.PhysicalMonitorHandles[i]);
                }
                foreach (var kvp in DeviceInfo.ModelNameToMonitorHandles)
                {
                    Log.Information($"[DisplayWidgetCenter::AddDevicesToDictionary] ModelName: {kvp.Key}");
                    foreach (var intPtr in kvp.Value)
                    {
                        Log.Information($"[DisplayWidgetCenter::AddDevicesToDictionary] IntPtr: {intPtr}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::AddDevicesToIntPtrDictionary] Error: {ex}");
            }
        }

        /// <summary>
        /// Parses a display's capability string and sets every feature flag and supported-value
        /// list in DisplayVariables for that display. EnumDisplayDevice then appends snapshots of
        /// those flags. Many checks depend on substrings of the EDID model name ("pa", "pg", "xg",
        /// "vg", "mb", "mq"), so a model containing one of these letter pairs anywhere takes that
        /// branch. It ends by passing the dictionary to the config and display-mode managers.
        /// </summary>
        private void GetDWCSupportStatus(string modelName, string serialNumber, StringBuilder stringBuilder, IntPtr intPtr)
        {
            try
            {
                Dictionary<string, List<string>> dictionaryResult = new Dictionary<string, List<string>>();
                dictionaryResult = NewCapabilityParserMethod(stringBuilder);
                // A null dictionary first resets all flags. Execution still continues, and every
                // check below returns false or empty for null. The exception is the power delivery
                // input check, which returns null, so PriviToPDInString ends up null for "mb" and
                // "mq" models.
                if (dictionaryResult == null)
                {
                    SetDWCSupportStatusToDefault();
                }

                if (MainWindow.IsDebugMode && dictionaryResult != null)
                {
                    // In debug mode the aspect control list is replaced with fixed values. Through
                    // IsSupportAspectControlFromDictionary, the three four-digit values give
                    // scaling methods 0, 1 and 2, and the four two-digit ones give ratios 5, 7, 8
                    // and 25 (hex 19).
                    dictionaryResult["d3"] = new List<string>() { "0000", "0100", "0200", "05", "07", "08", "19" };
                }
                // Reset here so that models without "pa" always end with false, since only the
                // branch below can set it.
                isSupportProArtCaliCtrlOControlMode = false;
                if (modelName.ToLower().Contains("pa"))
                {
                    DisplayVariables.SplendidMode = ChecksProArtPresetFromDictionary(dictionaryResult);
                    DisplayVariables.IsSupportMultiP3 = CheckMultiP3FromDictionary(dictionaryResult);
                    isSupportProArtCaliCtrlOControlMode = CheckProArtCaliCtrlOControlModeFromDictionary(dictionaryResult);
                    DisplayVariables.BrightnessInNitsString = CheckBrightnessInNitsFromDictionary(dictionaryResult);
                    DisplayVariables.IsSupportOSDShortcut = true;

                    // These three split-screen flags are only set for "pa" models. Other models
                    // keep whatever value they had before, unless SetDWCSupportStatusToDefault
                    // ran.
                    DisplayVariables.IsSupportProArtPBPx3Left1Right2 = dictionaryResult != null && StringParserHelper.ContainsSubKey(dictionaryResult, "f4", "09");
                    DisplayVariables.IsSupportProArtPBPx3Left2Right1 = dictionaryResult != null && StringParserHelper.ContainsSubKey(dictionaryResult, "f4", "0a");
                    DisplayVariables.IsSupportProArtPBPx4 = dictionaryResult != null && StringParserHelper.ContainsSubKey(dictionaryResult, "f4", "08");
                }
                else
                {
                    DisplayVariables.SplendidMode = ChecksSplendidModeFromDictionary(dictionaryResult);
                    // Non-"pa" models never report brightness in nits, and their OSD shortcut
                    // support comes from eb sub-values instead of being forced true.
                    DisplayVariables.BrightnessInNitsString = string.Empty;
                    DisplayVariables.IsSupportOSDShortcut = ChecksOSDInstructionShortcutFromDictionary(dictionaryResult);
                }
                if (modelName.ToLower().Contains("pg") || modelName.ToLower().Contains("xg") || modelName.ToLower().Contains("vg"))
                {
                    // Only models containing "pg", "xg" or "vg" can report this flag. All others
                    // are set to false so no earlier display's value carries over.
                    DisplayVariables.IsSupportDynamicShadowBoost = ChecksDynamicShadowBoostFromDictionary(dictionaryResult);                   
                }
                else 
                {
                    DisplayVariables.IsSupportDynamicShadowBoost = false;
                }

                if (modelName.ToLower().Contains("mb") || modelName.ToLower().Contains("mq"))                   
                {
                    DisplayVariables.IsSupportPriviToBatteryLevel = ChecksPriviToBatteryLevelFromDictionary(dictionaryResult);
                    DisplayVariables.PriviToPDInString = ChecksPriviToPowerDeliveryInFromDictionary(dictionaryResult);
                    DisplayVariables.PriviToPDOutString = ChecksPriviToPowerDeliveryOutFromDictionary(dictionaryResult);
                }
                else
                {
                    DisplayVariables.IsSupportPriviToBatteryLevel = false;
                    DisplayVariables.PriviToPDInString = string.Empty;
                    DisplayVariables.PriviToPDOutString = string.Empty;
                }
                // The lower-cased model decides which color temperature fields the sub-values 0f,
                // 10 and 11 turn on.
                DisplayVariables.ColorPreset = ChecksColorPresetFromDictionary(modelName.ToLower(), dictionaryResult);
                DisplayVariables.IsSRGBCalibration = ChecksRGBTypeFromDictionary(dictionaryResult);
                DisplayVariables.IsNewCrosshair = CheckCrosshairTypeFromDictionary(dictionaryResult);
                // Unlike the other checks, this one may read the monitor's overdrive register when
                // key e0 is missing, so it needs the display's handle.
                DisplayVariables.IsSupportOD = IsSupportODFromDictionary(dictionaryResult, intPtr);
                DisplayVariables.IsSupportHue = IsSupportHueFromDictionary(dictionaryResult);
                // Besides its return value, this call sets the taskbar, boundary, outer dimming
                // and global dimming flags.
                DisplayVariables.IsSupportNewOLED = IsSupportNewOLEDTypeFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportProtectionIntensity = IsSupportProtectionIntensityFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportMotionSensitivity = IsSupportMotionSensitivityFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportNeoProximitySensor = IsSupportNeoProximitySensorFromDictionary(dictionaryResult);
                // Rebuilds SupportedScreenMoveValues from key f9. It must run before
                // AddCapabilityStateSnapshot copies that list.
                ParseScreenMoveValuesFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportPositionSensor = IsSupportPositionSensorFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportASCR = IsSupportASCRFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportFrameRateBoost = IsSupportFrameRateBoostFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportVRR = IsSupportVRRFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportTripleMode = IsSupportTripleModeFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportAspectControl = IsSupportAspectControlFromDictionary(dictionaryResult);
                DisplayVariables.IsOLEDAntiFlickerBinary = IsOLEDAntiFlickerBinaryFromDictionary(dictionaryResult);
                DisplayVariables.IsELMBBinary = IsELMBBinaryFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportGamePlus = IsSupportGamePlusFromDictionary(dictionaryResult);
                DisplayVariables.IsSupportBacklightLevel = IsSupportBacklightLevelFromDictionary(dictionaryResult);

                if (modelName.ToLower().Contains("pa"))
                {
                    // For "pa" models KVM support only needs key f3 to be present, and smart and
                    // auto KVM are always off.
                    DisplayVariables.IsSupportKVM = IsSupportProArtKVMFromDictionary(dictionaryResult);
                    DisplayVariables.IsSupportSmartKVM = false;
                    DisplayVariables.IsSupportAutoKVM = false;
                }
                else if (modelName.ToLower().Contains("pg") || modelName.ToLower().Contains("xg") || modelName.ToLower().Contains("vg"))
                {
                    DisplayVariables.IsSupportKVM = IsSupportKVMFromDictionary(dictionaryResult);
                    DisplayVariables.IsSupportSmartKVM = IsSupportSmartKVMFromDictionary(dictionaryResult);
                    DisplayVariables.IsSupportAutoKVM = IsSupportAutoKVMFromDictionary(dictionaryResult);
                }
                else
                {
                    DisplayVariables.IsSupportKVM = false;
                    DisplayVariables.IsSupportSmartKVM = false;
                    DisplayVariables.IsSupportAutoKVM = false;
                }

                // Depends on IsSupportGamePlus having been set a few lines above, so the order of
                // these two steps must stay.
                if (DisplayVariables.IsSupportGamePlus)
                {
                    DisplayVariables.IsSupportGamePlusPosControl = IsSupportGamePlusPositionFromDictionary(dictionaryResult);
                }
                else
                {
                    DisplayVariables.IsSupportGamePlusPosControl = false;
                }

                if (!modelName.ToLower().Contains("pa"))
                {

                    // For non-"pa" models, CheckAdvanceHDRFromDictionary resets every HDR flag and
                    // sets them again from key e2. The else branch clears the same set directly.
                    CheckAdvanceHDRFromDictionary(modelName, dictionaryResult);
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
                    DisplayVariables.IsSupportHDR600 = false;
                    DisplayVariables.IsSupportDolbyHDRBright = false;
                    DisplayVariables.IsSupportDolbyHDRDark = false;
                    DisplayVariables.IsSupportDolbyHDRGaming = false;
                    DisplayVariables.IsSupportDolbyHDRSoftware = false;
                }
                DisplayVariables.OSDShortcutString = GetShortcutStringFromDictionary(dictionaryResult);

                // Stores the parsed dictionary under model and serial.
                // SendDailyAmbientFeatureEvent and SendDailyRapidRenderingEvent later look it up
                // in AllCapConfigList to decide which registers to read.
                capabilityConfigManager.GetDisplayCapabilityConfigAndAddToList(modelName, serialNumber, dictionaryResult, intPtr);

                DisplayModeSupportManager.GetGeneralDisplayModeSupportSettings(modelName);
                DisplayModeSupportManager.GetAllModeCapabilityByModelName(modelName);
                DisplayModeSupportManager.GetSpecificModeCapability(modelName, 0x05);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetDWCSupportStatus] Error: {ex}");
            }
        }

        /// <summary>
        /// Resets the per-display flags listed here and clears the supported-value lists. It also
        /// sets IsBriveriaVCP to false, so a caller that still lists the display must set that flag
        /// again afterwards, as the "r1" branches do.
        /// </summary>
        private void SetDWCSupportStatusToDefault()
        {
            SetSplendidModeAll(false);
            SetColorPresetAll(false);
            // Clearing this flag is what makes the capability-failure paths in EnumDisplayDevice
            // drop a display from the list, unless it was already marked isARDevice.
            DisplayVariables.IsBriveriaVCP = false;
            DisplayVariables.IsSRGBCalibration = false;
            DisplayVariables.IsNewCrosshair = false;
            DisplayVariables.IsSupportGamePlus = false;
            DisplayVariables.IsSupportGamePlusPosControl = false;
            DisplayVariables.IsSupportASCR = false;
            DisplayVariables.IsSupportFrameRateBoost = false;
            DisplayVariables.IsSupportVRR = false;
            DisplayVariables.IsSupportTripleMode = false;
            DisplayVariables.IsSupportAspectControl = false;
            // These supported-value lists are cleared in place, not replaced, so
            // AddCapabilityStateSnapshot copies empty lists for the next entry.
            DisplayVariables.SupportedAspectScalingMethods.Clear();
            DisplayVariables.SupportedAspectRatios.Clear();
            DisplayVariables.IsOLEDAntiFlickerBinary = false;
            DisplayVariables.IsELMBBinary = false;
            DisplayVariables.IsSupportHue = false;
            DisplayVariables.IsSupportOD = false;
            DisplayVariables.IsSupportDynamicShadowBoost = false;
            DisplayVariables.IsSupportNewOLED = false;
            DisplayVariables.IsSupportKVM = false;
            DisplayVariables.IsSupportSmartKVM = false;
            DisplayVariables.IsSupportAutoKVM = false;
            DisplayVariables.IsSupportBacklightLevel = false;
            DisplayVariables.IsSupportMultiP3 = false;
            DisplayVariables.IsSupportTaskbarDetection = false;
            DisplayVariables.IsSupportBoundaryDetection = false;
            DisplayVariables.IsSupportOuterDimmingControl = false;
            DisplayVariables.IsSupportGlobalDimmingControl = false;
            DisplayVariables.IsSupportProtectionIntensity = false;
            DisplayVariables.IsSupportNeoProximitySensor = false;
            DisplayVariables.IsSupportMotionSensitivity = false;
            DisplayVariables.IsSupportPositionSensor = false;
            DisplayVariables.SupportedScreenOffMinutes.Clear();
            DisplayVariables.SupportedDistanceSelections.Clear();
            DisplayVariables.SupportedScreenMoveValues.Clear();
            DisplayVariables.IsSupportProArtPBPx3Left1Right2 = false;
            DisplayVariables.IsSupportProArtPBPx3Left2Right1 = false;
            DisplayVariables.IsSupportProArtPBPx4 = false;
            DisplayVariables.IsSupportPriviToBatteryLevel = false;
            DisplayVariables.PriviToPDInString = string.Empty;
            DisplayVariables.PriviToPDOutString = string.Empty;
            DisplayVariables.IsSupportCinemaHDR = false;
            DisplayVariables.IsSupportGamingHDR = false;
            DisplayVariables.IsSupportConsoleHDR = false;
            DisplayVariables.IsSupportHDR400 = false;
            DisplayVariables.IsSupportHDR500 = false;
            DisplayVariables.IsSupportHDR600 = false;
            DisplayVariables.IsSupportDolbyHDRBright = false;
            DisplayVariables.IsSupportDolbyHDRDark = false;
            DisplayVariables.IsSupportDolbyHDRGaming = false;
            // Values this method does not touch, such as IsSupportAdvanceHDR,
            // BrightnessInNitsString, IsSupportOSDShortcut and OSDShortcutString, keep whatever
            // was set for an earlier display and are snapshotted with it.
            DisplayVariables.IsSupportDolbyHDRSoftware = false;
        }

        /// <summary>
        /// Turns on every flag the default reset turns off, for the debug path. The three sensor
        /// value lists are replaced with new list objects holding fixed values, so any code still
        /// holding the old list objects will not see these values.
        /// </summary>
        private void SetDWCDebugSupportStatus()
        {
            SetSplendidModeAll(true);
            SetColorPresetAll(true);
            DisplayVariables.IsBriveriaVCP = true;
            DisplayVariables.IsSRGBCalibration = true;
            DisplayVariables.IsNewCrosshair = true;
            DisplayVariables.IsSupportGamePlus = true;
            DisplayVariables.IsSupportGamePlusPosControl = true;
            DisplayVariables.IsSupportASCR = true;
            DisplayVariables.IsSupportFrameRateBoost = true;
            DisplayVariables.IsSupportVRR = true;
            DisplayVariables.IsSupportTripleMode = true;
            DisplayVariables.IsSupportAspectControl = true;
            DisplayVariables.IsOLEDAntiFlickerBinary = true;
            DisplayVariables.IsELMBBinary = true;
            DisplayVariables.IsSupportHue = true;
            DisplayVariables.IsSupportOD = true;
            DisplayVariables.IsSupportDynamicShadowBoost = true;
            DisplayVariables.IsSupportNewOLED = true;
            DisplayVariables.IsSupportTaskbarDetection = true;
            DisplayVariables.IsSupportBoundaryDetection = true;
            DisplayVariables.IsSupportOuterDimmingControl = true;
            DisplayVariables.IsSupportGlobalDimmingControl = true;
            DisplayVariables.IsSupportProtectionIntensity = true;
            DisplayVariables.IsSupportNeoProximitySensor = true;
            DisplayVariables.IsSupportMotionSensitivity = true;
            DisplayVariables.IsSupportPositionSensor = true;
            DisplayVariables.SupportedScreenOffMinutes = new List<uint> { 0, 5, 10, 15 };
            DisplayVariables.SupportedDistanceSelections = new List<uint> { 1, 2, 3 };
            DisplayVariables.SupportedScreenMoveValues = new List<uint> { 0, 1, 2, 3 };
            DisplayVariables.IsSupportCinemaHDR = true;
            DisplayVariables.IsSupportGamingHDR = true;
            DisplayVariables.IsSupportConsoleHDR = true;
            DisplayVariables.IsSupportHDR400 = true;
            DisplayVariables.IsSupportHDR500 = true;
            DisplayVariables.IsSupportHDR600 = true;
            DisplayVariables.IsSupportDolbyHDRBright = true;
            DisplayVariables.IsSupportDolbyHDRDark = true;
            DisplayVariables.IsSupportDolbyHDRGaming = true;
            DisplayVariables.IsSupportDolbyHDRSoftware = true;
        }

        /// <summary>
        /// Sets every listed display-mode flag to the same value. Index20, which
        /// ChecksProArtPresetFromDictionary can set, is not in this list and keeps its value.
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
        /// Sets every color temperature flag, both the "pa" and the non-"pa" variants, to the same
        /// value.
        /// </summary>
        private void SetColorPresetAll(bool isEnable)
        {
            DisplayVariables.ColorPreset.ct4000K = isEnable;
            DisplayVariables.ColorPreset.ct5000K = isEnable;
            DisplayVariables.ColorPreset.ct6500K_Warm = isEnable;
            DisplayVariables.ColorPreset.ct7500K_Normal = isEnable;
            DisplayVariables.ColorPreset.ct8200K = isEnable;
            DisplayVariables.ColorPreset.ct9300K_Cool = isEnable;
            DisplayVariables.ColorPreset.ct10000K = isEnable;
            DisplayVariables.ColorPreset.ctUser1 = isEnable;
            DisplayVariables.ColorPreset.ct5500K = isEnable;
            DisplayVariables.ColorPreset.ct6000K = isEnable;
            DisplayVariables.ColorPreset.ct7000K = isEnable;
            DisplayVariables.ColorPreset.ct8000K = isEnable;
            DisplayVariables.ColorPreset.ct6308K_P3 = isEnable;
            DisplayVariables.ColorPreset.ct12000K = isEnable;
            DisplayVariables.ColorPreset.ctMModel = isEnable;
        }

        /// <summary>
        /// Returns the monitor handle under the mouse cursor. It throws Win32Exception when the
        /// cursor position cannot be read. MONITOR_DEFAULTTONULL gives a zero handle when the
        /// cursor is over no monitor.
        /// </summary>
        static IntPtr GetCurrentMonitor()
        {
            tagPOINT cursorPoint;
            if (!GetCursorPos(out cursorPoint))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return MonitorFromPoint(cursorPoint, DDCConstants.MONITOR_DEFAULTTONULL);
        }

        /// <summary>
        /// Gets all physical monitors behind the monitor under the cursor, and throws
        /// Win32Exception when the fetch fails. The count is kept in cloneCount. The caller owns
        /// the returned handles and must release them with DestroyDisplayHandler using that count.
        /// </summary>
        public PHYSICAL_MONITOR[] GetTargetDisplayPhysicalMonitorsArray()
        {
            IntPtr currentMonitor = GetCurrentMonitor();
            uint pdwNumberOfPhysicalMonitors = 0;
            GetNumberOfPhysicalMonitorsFromHMONITOR(currentMonitor, ref pdwNumberOfPhysicalMonitors);
            PHYSICAL_MONITOR[] pPhysicalMonitorArray = new PHYSICAL_MONITOR[pdwNumberOfPhysicalMonitors];
            if (!GetPhysicalMonitorsFromHMONITOR(currentMonitor, pdwNumberOfPhysicalMonitors, pPhysicalMonitorArray))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            cloneCount = pdwNumberOfPhysicalMonitors;
            return pPhysicalMonitorArray;
        }

        /// <summary>
        /// Picks an EDID serial for a model, skipping serials already given to listed displays. The
        /// first search starts at entry 0. Each time the current candidate equals a stored serial,
        /// index is increased and the search resumes from there. Example: EDID holds the same model
        /// at positions 0 and 1 with serials S1 and S2, S1 is already stored, and index is 0; the
        /// result is S2, found from position 1. Any exception returns an empty string.
        /// </summary>
        private string FindSerialNumber(string tempString, int index)
        {
            try
            {
                string tempSerialNumber = GetSerialNumberByDisplayName(tempString, index, false);
                // Stored serials are checked in list order against the current candidate. After a
                // replacement, only the serials after the matching one are compared with the new
                // candidate.
                foreach (var serial in DeviceInfo.SerialNumber)
                {
                    if (tempSerialNumber == serial)
                    {
                        index++;
                        tempSerialNumber = GetSerialNumberByDisplayName(tempString, index, true);
                    }
                }
                Log.Information("[DisplayWidgetCenter::FindSerialNumber] serialNumber: " + tempSerialNumber);
                return tempSerialNumber;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::FindSerialNumber] Error !!");
                return "";
            }
        }

        /// <summary>
        /// Returns the serial of the first EDID entry whose model name appears inside displayName,
        /// compared in upper case. The search starts at 0, or at index when isSearchNext is set. An
        /// EDID entry with an empty model name matches any display name, because every string
        /// contains the empty string. No match returns an empty string.
        /// </summary>
        private string GetSerialNumberByDisplayName(string displayName, int index, bool isSearchNext)
        {
            int startIndex = isSearchNext ? index : 0;
            for (int i = startIndex; i < monitorInfoList.Count; i++)
            {
                Log.Information($"[DisplayWidgetCenter::GetSerialNumberByDisplayName] Index: {i} ModelName: {monitorInfoList[i].GetModelName()} SerialNumber: {monitorInfoList[i].GetSerialNumber()}");
                if (displayName.ToUpper().Contains(monitorInfoList[i].GetModelName().ToUpper()))
                {
                    return monitorInfoList[i].GetSerialNumber();
                }
            }
            return "";
        }

        /* 01.Check capability list               : Yes, return capability.
         * 02.Check FWVersion and CapabilityString: Yes, return capability. No, Get from monitor and return capability.
         * 03.Return capability.
         */
        private StringBuilder GetCapability(IntPtr ptr, string modelName, string serialNumber)
        {
            try
            {
                StringBuilder capability = null;

                // Glasses with this exact model have no capability string, and null makes
                // EnumDisplayDevice skip the capability-based steps for them.
                if (modelName.ToLower() == "m1")
                {
                    return null;
                }

                // The cached path needs a stored record for this model and serial, a non-empty
                // model, and OEM debug mode off. An empty model always takes the live read below.
                if (CapabilityManager.IsModelInCapList(capabilityList, modelName, serialNumber) && modelName != "" && !IsOEMDebugMode)
                {
                    uint vcpCode = 0;
                    uint vcpMaxValue = 0;
                    int strLength = 0;
                    bool getVcpStatus = false;
                    string thisModelName = "";
                    string fwVersionVcp = "";
                    string fwVersionList = "";
                    fwVersionList = CapabilityManager.GetFWVersionFromList(capabilityList, modelName, serialNumber);
                    getVcpStatus = vcpAPI.GetFWVersion(ptr, ref vcpCode, ref vcpMaxValue);
                    // The firmware version is compared as the decimal text of the register value.
                    // The live path stores the same format through GetFWVersion, so cached and
                    // read values compare equal when the register is unchanged.
                    fwVersionVcp = vcpCode.ToString();

                    Log.Information($"[DisplayWidgetCenter::UpdateCapabiityList] FWVersion From List: {fwVersionList} ,FWVersion From VCP: {fwVersionVcp} ,SerialNumber: {serialNumber}");
                    // The string is read again only when the monitor's firmware version differs
                    // from the stored one and the version read succeeded. A failed version read
                    // falls back to the cached string.
                    if (fwVersionVcp != fwVersionList && getVcpStatus)
                    {
                        strLength = 0;
                        bool getCapabilityStringLengthStatus = false;
                        // Up to 21 length requests, with Delay_Time between tries, so at most 20
                        // waits. If all fail, capability stays null and the fallback strings below
                        // are considered.
                        for (int i = 0; i <= 20; i++)
                        {
                            if (i > 0)
                            {
                                Thread.Sleep(PresentMonitor.Delay_Time);
                                Log.Information($"[DisplayWidgetCenter::GeCapability] Get Capability in List Retry Count: {i}");
                            }
                            getCapabilityStringLengthStatus = GetCapabilitiesStringLength(ptr, ref strLength);
                            if (getCapabilityStringLengthStatus)
                            {
                                break;
                            }
                        }

                        if (getCapabilityStringLengthStatus)
                        {
                            // The StringBuilder is sized to the length the monitor reported, and
                            // the reply is written into it.
                            capability = new StringBuilder(strLength);
                            CapabilitiesRequestAndCapabilitiesReply(ptr, capability, strLength);
                            thisModelName = GetModelNameFormCapability(capability).Trim();
                            // The record is updated under the model name parsed from the fresh
                            // string, with the new firmware version, so the next run with the same
                            // firmware uses the cache.
                            capabilityManager.UpdateDeviceFWVersionAndCapabilityToList(capabilityList, thisModelName, fwVersionVcp, serialNumber, capability.ToString());
                        }
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::GeCapability] Get Capability From Local List !!");
                        capability = CapabilityManager.GetCapabilityStringFromList(capabilityList, modelName, serialNumber);
                    }
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::GeCapability] Get Capability From Monitor !!");
                    int strLength = 0;
                    string fwVersion = "";
                    bool getCapabilityStringLengthStatus = false;
                    for (int i = 0; i <= 20; i++)
                    {
                        if (i > 0)
                        {
                            Thread.Sleep(PresentMonitor.Delay_Time);
                            Log.Information($"[DisplayWidgetCenter::GeCapability] Get Capability Retry Count: {i}");
                        }
                        getCapabilityStringLengthStatus = GetCapabilitiesStringLength(ptr, ref strLength);
                        if (getCapabilityStringLengthStatus)
                        {
                            break;
                        }
                    }

                    if (getCapabilityStringLengthStatus)
                    {
                        capability = new StringBuilder(strLength);
                        CapabilitiesRequestAndCapabilitiesReply(ptr, capability, strLength);
                        // Returns "0" when all three version reads fail, and that value is stored
                        // with the new record.
                        fwVersion = GetFWVersion(ptr);
                        // When the caller passed no model name, as the clone path does, the name
                        // is taken from the capability string and used as the cache key.
                        if (strLength > 0 && modelName == "")
                        {
                            modelName = GetModelNameFormCapability(capability).Trim();
                        }
                        // A record is added only for a non-empty model name not yet stored.
                        // AddDeviceCapabilityToList returns the list that replaces the field.
                        if (!CapabilityManager.IsModelInCapList(capabilityList, modelName, serialNumber) && modelName != "")
                        {
                            capabilityList = capabilityManager.AddDeviceCapabilityToList(capabilityList, modelName, fwVersion, serialNumber, capability.ToString());
                        }
                    }
                }

                if (capability == null)
                {
                    // When no string could be read or cached, models of the ProArt line get one of
                    // two fixed strings, chosen by Utils.IsPAWithoutVSeries. Parsing then
                    // continues as if the monitor had sent that string.
                    if (Utils.GetProductLine(modelName) == ProductLine.ProArt)
                    {
                        if (Utils.IsPAWithoutVSeries(modelName))
                        {
                            string tempCapability = "(prot(monitor) type(LCD)model(ProArtDisplay) cmds(01 02 03 07 0C F3) vcp(02 04 05 08 0B 0C 10 12 14(04 05 08 0E 0F) 16 18 1A 52 60(11 12 0F) 62 6C 6E 70 72 86(01 02 0B) 87(00 0A 14 1E 28 32 3C 46 50 5A 64) 8A 8D(01 02) 90 AC AE B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DF DC(26 0D 27 28 25 24 21 20 0E 0F) E1(00 01) E3(01 05 08 09 0A 0B 0E 0F 10 11 12 16 17 1E) E4(00 01 02 03 04) E6 E7(00 01 02 60 61 62 63 70 71 72) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 FF) ED(00 01 02 03) EF F2 F3(01 02 03) F4(00 01 02 03 04 05) F5 F7 F8 F9 FB(01 02 03 04 06 07 08 09 0A 0B 0C 0E 0F) FC(081F) FD(1A05) FF)mccs_ver(2.2)asset_eep(32)mpu(01)mswhql(1))";
                            capability = new StringBuilder();
                            capability.Append(tempCapability);
                            Log.Information($"[DisplayWidgetCenter::GeCapability] Get PAWithoutV Capability Fail, Use Default Cap: {capability}");
                        }
                        else
                        {
                            string tempCapability = "(prot(monitor) type(LCD)model(ProArtDisplay) cmds(01 02 03 07 0C F3) vcp(02 04 05 08 0B 0C 0F 10 12 14(04 05 08 0E 0F 11) 16 18 1A 52 60(0F 11 15) 61(01 02 03) 62 6B(00 01) 6C 6E 70 72 82(00 01) 87 8A 90 AA(01 02 03 04) C0 C6 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 02 04 05) DD(00 01) E0 E1(00 01) E3(01 05 08 09 0A 0B 0E 14 16 17 1F 20) E4(00 01 02 03) E5(0503) E6 E7(00 02 06 60 61 62 63 70 71 72) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07 08 09 0A 0B) EC(01 FF) EF F2 F4(00 01 02 03 04 05 09 0A FE) F5 F6 F7 F8 FB(01 02 03 04 08 09 0A 0B 0C 0E) FC(183D) FD(1A04) FF)mccs_ver(2.2)asset_eep(32)mpu(01)mswhql(1))";
                            capability = new StringBuilder();
                            capability.Append(tempCapability);
                            Log.Information($"[DisplayWidgetCenter::GeCapability] Get PA Capability Fail, Use Default Cap: {capability}");
                        }
                    }

                    // Four specific models get their own fixed strings. These checks run after the
                    // product-line fallback and replace any string it chose.
                    if (modelName.ToLower() == "pg49wcd")
                    {
                        string tempCapability = "(prot(monitor)type(LCD)model(PG49WCD)cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 52 60(0F 11 1A) 62 72(50 78 96) 86(02 0B) 8A 8D(01 02) AC AE B2 B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 30 31) D6(01 05) DC(03 0B 0D 0E 11 12 13 14 20) DF E2(00 01 02 03 04 05) e3(07 08 09 0a 0b 0c) E4(00 01) E6(00 01) E8(01 02 03 04 05 06 07 08) E9(00 01) EA(00 01) EB(00 01) EC(00 06 07 08 09 0A 0B) EE(00 1E 28 32 3C 5A) EF(00 01 02 03 FF) F0(00 01 02 03 04) F2(01 02) F6(00 01 02) FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";
                        capability = new StringBuilder();
                        capability.Append(tempCapability);
                    }
                    else if (modelName.ToLower() == "pg34wcdm")
                    {
                        string tempCapability = "(prot(monitor)type(LCD)model(PG34WCDM)cmds(01 02 03 07 0C E3 F3)vcp(02 03 04 08 10 12 14(05 06 08 0B) 16 18 1A 52 60(0F 11 12 1A) 62 72(50 60 78 90 A0) 86(02 0B) 87 8D(01 02) CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) DF E0(00 01 02 03 04 05) E1(00 01) E2(01 02 03) E3(00 01 02 03 04 05 06 07 08 09 0A 0B 0C) E4(00 01 02 03 04 05) E5(00 01 02 03) E6(00 01 02 03 04) E7(00 01) E8(01 02 03 04 05 06 07 08) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 01) EF F0(00 01) F2 F3(02 03) F4 F5 F6 F7 F8(00 02 04 08) F9(00 01 02 03) FA FB FC(849F) FD(00FD) FF) mswhql(1)mccs_ver(2.0)asset_eep(32)mpu_ver(01))";
                        capability = new StringBuilder();
                        capability.Append(tempCapability);
                    }
                    else if (modelName.ToLower() == "pg32ucdm")
                    {
                        string tempCapability = "(prot(monitor)type(LCD)model(PG32UCDM)cmds(01 02 03 07 0C E3 F3)vcp(04 08 0B 0C 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 60(11 12 0F 1A) 72 87 8A CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) E1(00 01) E2(01 02 03) E3(07 08 09 0a 0b 0c) E4(00 01 02 03 04 05) E5(00 01 02 03 04) E6 E7(00 01) E8(01 02 03 04 05 06 07 08) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 01) EE EF F2 F3(01 02 03) F4(00 01 02 03 04 05) F5 F6 F7 F8(00 02 04 08) F9(00 01 02 03) FA FB FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";
                        capability = new StringBuilder();
                        capability.Append(tempCapability);
                    }
                    else if (modelName.ToLower() == "xg27acdng")
                    {
                        string tempCapability = "(prot(monitor)type(LCD)model(XG27ACDNG)cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 52 60(0F 11 12 1A) 62 72(50 64 78 8C A0) 86(02 0B) 8A 8D(01 02) AC AE B2 B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) DF E1(00 01) E2(00 01 02 03) E3(00 07 08 09 0a 0b 0c) E4(00 01 02 03 04 05) E5(00 01 02 03 04) E6(00 01 02 03 04) E7(00 01) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(01 FF) EE(00 01) EF(02 0A) F3(02 03 04) F4(00 01 02 03 04) F5 F6 F7 F8(00 02 04 08) F9 FA FB FC(019F) FD(7879) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";
                        capability = new StringBuilder();
                        capability.Append(tempCapability);
                    }
                }
                if (capability != null)
                {
                    Log.Information($"[DisplayWidgetCenter::GeCapability] GetCapability: {capability.ToString()}");
                }
                // The result may be cached, freshly read, a fixed fallback, or null. Any exception
                // also returns null, and EnumDisplayDevice then resets the display's flags.
                return capability;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Appends the current sensor, aspect, anti-flicker, motion blur and advanced HDR flags for
        /// one display. The supported-value lists are copied with new List, so later Clear calls on
        /// the shared lists do not change the snapshots already stored.
        /// </summary>
        private void AddCapabilityStateSnapshot()
        {
            DisplayVariables.ProtectionIntensityList.Add(DisplayVariables.IsSupportProtectionIntensity);
            DisplayVariables.NeoProximitySensorList.Add(DisplayVariables.IsSupportNeoProximitySensor);
            DisplayVariables.MotionSensitivityList.Add(DisplayVariables.IsSupportMotionSensitivity);
            DisplayVariables.PositionSensorList.Add(DisplayVariables.IsSupportPositionSensor);
            DisplayVariables.ScreenOffMinutesList.Add(new List<uint>(DisplayVariables.SupportedScreenOffMinutes));
            DisplayVariables.DistanceSelectionsList.Add(new List<uint>(DisplayVariables.SupportedDistanceSelections));
            DisplayVariables.ScreenMoveValuesList.Add(new List<uint>(DisplayVariables.SupportedScreenMoveValues));
            DisplayVariables.AspectScalingMethodsList.Add(new List<uint>(DisplayVariables.SupportedAspectScalingMethods));
            DisplayVariables.AspectRatiosList.Add(new List<uint>(DisplayVariables.SupportedAspectRatios));
            DisplayVariables.OLEDAntiFlickerBinaryList.Add(DisplayVariables.IsOLEDAntiFlickerBinary);
            DisplayVariables.ELMBBinaryList.Add(DisplayVariables.IsELMBBinary);
            DisplayVariables.AdvanceHDRList.Add(DisplayVariables.IsSupportAdvanceHDR);
        }

        /// <summary>
        /// Lower-cases the capability string, keeps the text after the first "vcp(" up to the first
        /// "mswhql", and parses it into code to sub-value lists. Example: "...vcp(02 14(05
        /// 08))mswhql(1)" gives key 02 with no values and key 14 with 05 and 08. A string without
        /// "vcp(" throws on step1[1], and the result is null.
        /// </summary>
        private Dictionary<string, List<string>> NewCapabilityParserMethod(StringBuilder MCCSList)
        {
            try
            {
                string[] step1 = MCCSList.ToString().ToLower().Split(new[] { "vcp(" }, StringSplitOptions.RemoveEmptyEntries);
                // Every segment between "vcp(" and "mswhql" is parsed. When other segments come
                // before "mswhql", their names are also stored as keys next to the VCP codes.
                string[] step2 = step1[1].Split(new[] { "mswhql" }, StringSplitOptions.RemoveEmptyEntries);
                Dictionary<string, List<string>> result = ParseString(step2[0]);
                foreach (KeyValuePair<string, List<string>> entry in result)
                {
                    if (entry.Value.Count > 0)
                    {
                        Log.Debug($"[DisplayWidgetCenter::GeCapability] entry.Key: {entry.Key} ,entry.Value: {String.Join(", ", entry.Value)}");
                    }
                    else
                    {
                        Log.Debug($"[DisplayWidgetCenter::GeCapability] entry.Key: {entry.Key}");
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
        /// Splits text into word tokens, each optionally followed by one parenthesised group of
        /// space-separated values. Example: "60(0f 11) e6" gives 60 with 0f and 11, and e6 with an
        /// empty list. A repeated key keeps only its last values. Double spaces produce empty
        /// strings among the values.
        /// </summary>
        private Dictionary<string, List<string>> ParseString(string input)
        {
            Dictionary<string, List<string>> output = new Dictionary<string, List<string>>();

            // Using a regular expression to match all the numbers and the strings that follow
            Regex regex = new Regex(@"(\w+)(?:\(([^)]+)\))?");
            MatchCollection matches = regex.Matches(input);

            foreach (Match match in matches)
            {
                string key = match.Groups[1].Value;
                List<string> values = new List<string>();

                if (match.Groups[2].Success)
                {
                    values.AddRange(match.Groups[2].Value.Split(' '));
                }
                output[key] = values;
            }
            return output;
        }

        /// <summary>
        /// Splits the original-case string on "model" and "cmds" and takes the second piece, then
        /// returns the first token between parentheses. Example:
        /// "(prot(monitor)type(LCD)model(ABC123)cmds(01))" gives "ABC123". A string whose second
        /// piece is missing or empty throws, and null is returned.
        /// </summary>
        private string GetModelNameFormCapability(StringBuilder MCCSList)
        {
            try
            {
                string[] modelNames = MCCSList.ToString().Split(new[] { "model", "cmds" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] { "(", ")" }, StringSplitOptions.RemoveEmptyEntries);
                if (modelNames[0].ToLower().Contains("briveria"))
                {
                    // The vendor test ignores case, but Replace removes only the upper-case form
                    // of the prefix. Spaces are removed either way.
                    return modelNames[0].Replace("BRIVERIA", "").Replace(" ", "");
                }
                return modelNames[0];
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SupportListParser] Error !");
                return null;
            }
        }

        /// <summary>
        /// Returns the values inside the first "60(" group, such as "0f 11" for "60(0f 11)". The
        /// search is case-sensitive and matches that text anywhere, even inside another code's
        /// values. A missing group or a null argument returns an empty string.
        /// </summary>
        private string GetInputSource(StringBuilder MCCSList)
        {
            try
            {
                string tempInputSource = MCCSList.ToString().Split(new[] { "60(" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] { ")" }, StringSplitOptions.RemoveEmptyEntries)[0];
                return tempInputSource;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the raw text between "f3(" (any case) and the next ")", such as "01 02 03" for
        /// "F3(01 02 03)". Null, a missing group, or an empty group returns an empty string.
        /// </summary>
        private string GetKVMInputSource(StringBuilder MCCSList)
        {
            if (MCCSList == null)
            {
                return "";
            }
            string capabilityText = MCCSList.ToString();

            int startIndex = capabilityText.IndexOf("f3(", StringComparison.OrdinalIgnoreCase);
            if (startIndex < 0) return string.Empty;

            startIndex += 3;
            int endIndex = capabilityText.IndexOf(')', startIndex);
            if (endIndex <= startIndex) return string.Empty;

            return capabilityText.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Converts hex text two characters per byte. Example: "081f" gives 0x08 and 0x1F. An odd
        /// length throws on the last Substring, and non-hex characters throw FormatException. Every
        /// caller here catches and returns false or logs.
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
        /// Turns the sub-values of key dc into display-mode flags, one flag per listed value. A
        /// value not in the list, or a missing key, leaves its flag false. Null returns an
        /// all-false result. An exception returns the flags set so far.
        /// </summary>
        private DisplayApplicationIndexList ChecksSplendidModeFromDictionary(Dictionary<string, List<string>> dict)
        {
            var result = new DisplayApplicationIndexList();
            try
            {
                if (dict == null)
                {
                    return result;
                }

                if (StringParserHelper.ContainsSubKey(dict, "dc", "01")) result.Index01 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "02")) result.Index02 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "03")) result.Index03 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "04")) result.Index04 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "05")) result.Index05 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "06")) result.Index06 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "07")) result.Index07 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "08")) result.Index08 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "09")) result.Index09 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "0a")) result.Index0A = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "0b")) result.Index0B = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "0e")) result.Index0E = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "0f")) result.Index0F = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "10")) result.Index10 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "11")) result.Index11 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "12")) result.Index12 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "13")) result.Index13 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "14")) result.Index14 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "16")) result.Index16 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "17")) result.Index17 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "18")) result.Index18 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "19")) result.Index19 = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "1a")) result.Index1A = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "1b")) result.Index1B = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "1c")) result.Index1C = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "1d")) result.Index1D = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "1e")) result.Index1E = true;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "1f")) result.Index1F = true;
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksRGBTypeFromDictionary] Error: {ex}");
                return result;
            }
        }

        /// <summary>
        /// Same mapping as ChecksSplendidModeFromDictionary, but read from the sub-values of key
        /// e3. It is used only for models containing "pa" and includes Index20.
        /// </summary>
        private DisplayApplicationIndexList ChecksProArtPresetFromDictionary(Dictionary<string, List<string>> dict)
        {
            var result = new DisplayApplicationIndexList();
            try
            {
                if (dict == null)
                {
                    return result;
                }
                if (StringParserHelper.ContainsSubKey(dict, "e3", "01")) result.Index01 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "05")) result.Index05 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "08")) result.Index08 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "09")) result.Index09 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "0a")) result.Index0A = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "0b")) result.Index0B = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "0e")) result.Index0E = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "0f")) result.Index0F = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "10")) result.Index10 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "11")) result.Index11 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "12")) result.Index12 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "13")) result.Index13 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "14")) result.Index14 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "16")) result.Index16 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "17")) result.Index17 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "18")) result.Index18 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "19")) result.Index19 = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1a")) result.Index1A = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1b")) result.Index1B = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1c")) result.Index1C = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1d")) result.Index1D = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1e")) result.Index1E = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1f")) result.Index1F = true;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "20")) result.Index20 = true;
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksProArtPresetFromDictionary] Error: {ex}");
                return result;
            }
        }

        /// <summary>
        /// Maps sub-values of key 14 to color temperature flags. Values 0f, 10 and 11 map to
        /// different fields for "pa" models than for the others. Example: 10 sets ct12000K for a
        /// "pa" model and ct7000K otherwise.
        /// </summary>
        private ColorPresetIndexList ChecksColorPresetFromDictionary(string modelName, Dictionary<string, List<string>> dict)
        {
            var result = new ColorPresetIndexList();
            try
            {
                if (dict == null)
                {
                    return result;
                }

                if (StringParserHelper.ContainsSubKey(dict, "14", "03")) result.ct4000K = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "04")) result.ct5000K = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "05")) result.ct6500K_Warm = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "06")) result.ct7500K_Normal = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "07")) result.ct8200K = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "08")) result.ct9300K_Cool = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "09")) result.ct10000K = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "0b")) result.ctUser1 = true;
                if (StringParserHelper.ContainsSubKey(dict, "14", "0e")) result.ct5500K = true;
                if (modelName.ToLower().Contains("pa"))
                {
                    if (StringParserHelper.ContainsSubKey(dict, "14", "0f")) result.ct6308K_P3 = true;
                    if (StringParserHelper.ContainsSubKey(dict, "14", "10")) result.ct12000K = true;
                    if (StringParserHelper.ContainsSubKey(dict, "14", "11")) result.ctMModel = true;
                }
                else
                {
                    if (StringParserHelper.ContainsSubKey(dict, "14", "0f")) result.ct6000K = true;
                    if (StringParserHelper.ContainsSubKey(dict, "14", "10")) result.ct7000K = true;
                    if (StringParserHelper.ContainsSubKey(dict, "14", "11")) result.ct8000K = true;
                }
                return result;        
            }
            catch (Exception ex
                )
            {
                Log.Error($"[DisplayWidgetCenter::ChecksColorPresetFromDictionary] Error: {ex}");
                return result;
            }
        }

        /// <summary>
        /// True when key e3 lists 1f or 20. Both of these also set display-mode flags in
        /// ChecksProArtPresetFromDictionary.
        /// </summary>
        private Boolean CheckMultiP3FromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "1f") || StringParserHelper.ContainsSubKey(dict, "e3", "20"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::CheckMultiP3FromDictionary] Support sRGBCalibration: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckMultiP3FromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when the capability has key 0f. It sets isSupportProArtCaliCtrlOControlMode, which
        /// decides whether CheckSetDialControlMode runs.
        /// </summary>
        private Boolean CheckProArtCaliCtrlOControlModeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "0f"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::CheckProArtCaliCtrlOControlModeFromDictionary] Support 0x0F: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckProArtCaliCtrlOControlModeFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Returns the sub-values of key 10 joined with ", ", such as "01, 02". A missing key or a
        /// null dictionary returns an empty string.
        /// </summary>
        private string CheckBrightnessInNitsFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return string.Empty;
                }
                string resultString = string.Empty;
                if (StringParserHelper.ContainsKey(dict, "10"))
                {
                    resultString = StringParserHelper.ConvertListToString(StringParserHelper.GetSubKeys(dict, "10"), ", ");
                }
                else
                {
                    return string.Empty;
                }
                Log.Information($"[DisplayWidgetCenter::CheckBrightnessInNitsFromDictionary] Support 0xD8: {resultString}");
                return resultString;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckBrightnessInNitsFromDictionary] Error: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// True when key e3 lists 07 or 0c.
        /// </summary>
        private Boolean CheckCrosshairTypeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "e3", "07") || StringParserHelper.ContainsSubKey(dict, "e3", "0c"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::CheckCrosshairTypeFromDictionary] Support NewCrosshair: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckCrosshairTypeFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Returns the sub-values of key fb joined with ", ". This is the OSDShortcutString that
        /// every listing block snapshots.
        /// </summary>
        private string GetShortcutStringFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return string.Empty;
                }
                string resultString = string.Empty;
                if (StringParserHelper.ContainsKey(dict, "fb"))
                {
                    resultString = StringParserHelper.ConvertListToString(StringParserHelper.GetSubKeys(dict, "fb"), ", ");
                }
                else
                {
                    return string.Empty;
                }
                Log.Information($"[DisplayWidgetCenter::GetShortcutStringFromDictionary] Support 0xD8: {resultString}");
                return resultString;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetShortcutStringFromDictionary] Error: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// True when key dc lists 0a, the same value that turns on Index0A in
        /// ChecksSplendidModeFromDictionary.
        /// </summary>
        private Boolean ChecksRGBTypeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "dc", "0a"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::ChecksRGBTypeFromDictionary] Support sRGBCalibration: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksRGBTypeFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key d5 is present, whether or not it has sub-values. It is only called for
        /// "mb" and "mq" models.
        /// </summary>
        private Boolean ChecksPriviToBatteryLevelFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "d5"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::ChecksPriviToBatteryLevelFromDictionary] Support 0xD5: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksPriviToBatteryLevelFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Returns the sub-values of key d8 joined with ", ". Unlike its sibling methods, a null
        /// dictionary returns null, while a missing key returns an empty string.
        /// </summary>
        private string ChecksPriviToPowerDeliveryInFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return null;
                }
                string resultString = string.Empty;
                if (StringParserHelper.ContainsKey(dict, "d8"))
                {
                    resultString = StringParserHelper.ConvertListToString(StringParserHelper.GetSubKeys(dict, "d8"), ", ");
                }
                else
                {
                    return string.Empty;
                }
                Log.Information($"[DisplayWidgetCenter::ChecksPriviToPowerDeliveryInFromDictionary] Support 0xD8: {resultString}");
                return resultString;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksPriviToPowerDeliveryInFromDictionary] Error: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the sub-values of key d9 joined with ", ", or an empty string.
        /// </summary>
        private string ChecksPriviToPowerDeliveryOutFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return string.Empty;
                }
                string resultString = string.Empty;
                if (StringParserHelper.ContainsKey(dict, "d9"))
                {
                    resultString = StringParserHelper.ConvertListToString(StringParserHelper.GetSubKeys(dict, "d9"), ", ");
                }
                else
                {
                    return string.Empty;
                }
                Log.Information($"[DisplayWidgetCenter::ChecksPriviToPowerDeliveryOutFromDictionary] Support 0xD9: {resultString}");
                return resultString;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksPriviToPowerDeliveryOutFromDictionary] Error: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// True when key e5 lists 04. It is only called for "pg", "xg" and "vg" models.
        /// </summary>
        private Boolean ChecksDynamicShadowBoostFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "e5", "04"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::ChecksDynamicShadowBoostFromDictionary] Support Dynamic ShadowBoost: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksDynamicShadowBoostFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key e8 is present and does not list fe. It is only consulted when GamePlus
        /// support was found.
        /// </summary>
        private Boolean IsSupportGamePlusPositionFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "e8") && (!StringParserHelper.ContainsSubKey(dict, "e8", "fe")))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportGamePlusPositionFromDictionary] Support GamePlusPosition: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportGamePlusPositionFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key eb lists 0a or 0b. For models without "pa", this sets
        /// IsSupportOSDShortcut.
        /// </summary>
        private Boolean ChecksOSDInstructionShortcutFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "eb", "0a") || StringParserHelper.ContainsSubKey(dict, "eb", "0b"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::ChecksOSDInstructionShortcutFromDictionary] Support OSD Instruction Shortcut: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ChecksOSDInstructionShortcutFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key fd is present, whether or not it has sub-values.
        /// </summary>
        private Boolean IsSupport0xFDFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "fd"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupport0xFDFromDictionary] Support 0xFD: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupport0xFDFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Tests 0x02 in the first value of key fd. With one byte the test is on that byte; with
        /// two or more it is on the second byte. Example: "02" and "0102" give true, "0201" gives
        /// false. A missing key or no values gives false.
        /// </summary>
        private Boolean IsSupportASCRFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                List<string> valueList = StringParserHelper.GetSubKeys(dict, "fd");
                if (valueList == null || valueList.Count == 0)
                {
                    return false;
                }
                byte[] valueBytes = HexStringToByteArray(valueList[0]);
                if (valueBytes.Length == 1)
                {
                    result = (valueBytes[0] & 0x02) != 0;
                }
                else if (valueBytes.Length >= 2)
                {
                    result = (valueBytes[1] & 0x02) != 0;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportASCRFromDictionary] Support ASCR: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportASCRFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Tests 0x01 in the first byte of the first fd value, and only when that value has at
        /// least two bytes. Example: "0100" gives true, while a one-byte "01" gives false. It also
        /// sets the global flag to false first; the caller then assigns the return value over it.
        /// </summary>
        private Boolean IsSupportFrameRateBoostFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                DisplayVariables.IsSupportFrameRateBoost = false;
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                List<string> valueList = StringParserHelper.GetSubKeys(dict, "fd");
                if (valueList == null || valueList.Count == 0)
                {
                    return false;
                }

                byte[] valueBytes = HexStringToByteArray(valueList[0]);
                if (valueBytes.Length >= 2)
                {
                    result = (valueBytes[0] & 0x01) != 0;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportFrameRateBoostFromDictionary] Support FrameRateBoost: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportFrameRateBoostFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Ambient brightness support is read from key fd first and key fc second. The returned tag
        /// "0xFD" or "0xFC" tells GetAmbientCurrentState which toggle register to read.
        /// </summary>
        private (bool, string) IsSupportAmbientBrightnessFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return (false, string.Empty);
                }

                // Check 0xFD bit 11
                List<string> fdValueList = StringParserHelper.GetSubKeys(dict, "fd");
                if (fdValueList != null && fdValueList.Count > 0)
                {
                    byte[] fdValueBytes = HexStringToByteArray(fdValueList[0]);
                    // Example: an fd value "0008" gives the bytes 0x00 and 0x08, the second byte
                    // has 0x08, and support is reported through fd. A one-byte value is never
                    // enough here.
                    if (fdValueBytes.Length >= 2 && (fdValueBytes[1] & 0x08) != 0)
                    {
                        Log.Information($"[DisplayWidgetCenter::IsSupportAmbientBrightnessFromDictionary] Support via 0xFD bit 11");
                        return (true, "0xFD");
                    }
                }

                // Check 0xFC bit 8
                List<string> fcValueList = StringParserHelper.GetSubKeys(dict, "fc");
                if (fcValueList != null && fcValueList.Count > 0)
                {
                    byte[] fcValueBytes = HexStringToByteArray(fcValueList[0]);
                    // Reached only when fd did not report support. Example: an fc value "0001" has
                    // 0x01 in its second byte and reports support through fc.
                    if (fcValueBytes.Length >= 2 && (fcValueBytes[1] & 0x01) != 0)
                    {
                        Log.Information($"[DisplayWidgetCenter::IsSupportAmbientBrightnessFromDictionary] Support via 0xFC bit 8");
                        return (true, "0xFC");
                    }
                }

                Log.Information($"[DisplayWidgetCenter::IsSupportAmbientBrightnessFromDictionary] Not supported");
                return (false, string.Empty);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportAmbientBrightnessFromDictionary] Error: {ex}");
                return (false, string.Empty);
            }
        }

        /// <summary>
        /// Same order as the brightness check, with other bit masks: 0x10 in the second fd byte,
        /// then 0x02 in the second fc byte. The tag again selects the register read in
        /// GetAmbientCurrentState.
        /// </summary>
        private (bool, string) IsSupportAmbientColorTemperatureFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return (false, string.Empty);
                }

                // Check 0xFD bit 12
                List<string> fdValueList = StringParserHelper.GetSubKeys(dict, "fd");
                if (fdValueList != null && fdValueList.Count > 0)
                {
                    byte[] fdValueBytes = HexStringToByteArray(fdValueList[0]);
                    if (fdValueBytes.Length >= 2 && (fdValueBytes[1] & 0x10) != 0)
                    {
                        Log.Information($"[DisplayWidgetCenter::IsSupportAmbientColorTemperatureFromDictionary] Support via 0xFD bit 12");
                        return (true, "0xFD");
                    }
                }

                // Check 0xFC bit 9
                List<string> fcValueList = StringParserHelper.GetSubKeys(dict, "fc");
                if (fcValueList != null && fcValueList.Count > 0)
                {
                    byte[] fcValueBytes = HexStringToByteArray(fcValueList[0]);
                    if (fcValueBytes.Length >= 2 && (fcValueBytes[1] & 0x02) != 0)
                    {
                        Log.Information($"[DisplayWidgetCenter::IsSupportAmbientColorTemperatureFromDictionary] Support via 0xFC bit 9");
                        return (true, "0xFC");
                    }
                }

                Log.Information($"[DisplayWidgetCenter::IsSupportAmbientColorTemperatureFromDictionary] Not supported");
                return (false, string.Empty);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportAmbientColorTemperatureFromDictionary] Error: {ex}");
                return (false, string.Empty);
            }
        }

        /// <summary>
        /// Reads the toggle register named by the tag and returns 1 when the feature's bit is set,
        /// 0 when it is clear, and -1 when the read fails, the tag is unknown, or an exception
        /// occurs. Example: the "0xFD" tag with brightness and a value of 0x0800 gives (0x0800
        /// &amp; 0x0800) &gt;&gt; 11 = 1.
        /// </summary>
        private int GetAmbientCurrentState(IntPtr hPhysicalMonitor, string vcpCode, bool isBrightness)
        {
            try
            {
                uint tempCode = 0;
                uint tempMaxValue = 0;

                if (vcpCode == "0xFD")
                {
                    if (vcpAPI.GetToggleSettings2(hPhysicalMonitor, ref tempCode, ref tempMaxValue))
                    {
                        uint bitMask = (uint)(isBrightness ? 0x0800 : 0x1000);
                        return ((tempCode & bitMask) >> (isBrightness ? 11 : 12)) == 1 ? 1 : 0;
                    }
                }
                else if (vcpCode == "0xFC")
                {
                    if (vcpAPI.GetToggleSettings1(hPhysicalMonitor, ref tempCode, ref tempMaxValue))
                    {
                        uint bitMask = (uint)(isBrightness ? 0x0100 : 0x0200);
                        // For the "0xFC" tag the masks are 0x0100 and 0x0200. Example: a color
                        // temperature read of 0x0300 gives (0x0200) >> 9 = 1.
                        return ((tempCode & bitMask) >> (isBrightness ? 8 : 9)) == 1 ? 1 : 0;
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetAmbientCurrentState] Error: {ex}");
                return -1;
            }
        }

        /// <summary>
        /// For each listed display of the ProArt line, reads the ambient brightness and color
        /// temperature switches and sends a count event when a state is first seen or has changed.
        /// Each event carries the hours since the previous change. States are kept per serial
        /// number in a file that is written only when something changed.
        /// </summary>
        private void SendDailyAmbientFeatureEvent()
        {
            try
            {
                Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] Start");

                List<AmbientFeatureState> stateList = AmbientFeatureState.LoadAmbientFeatureStateData();
                if (stateList == null)
                {
                    stateList = new List<AmbientFeatureState>();
                }

                bool hasChanges = false;

                // Index i is used both for DeviceInfo and for DisplayVariables.DisplayHandle. Both
                // are appended in the same listing blocks, and the bounds check below skips a
                // display with no handle at that index.
                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    string modelName = DeviceInfo.ModelName[i];
                    string serialNumber = DeviceInfo.SerialNumber[i];
                    ProductLine productLine = Utils.GetProductLine(modelName);

                    if (productLine != ProductLine.ProArt)
                    {
                        continue;
                    }
                    
                    Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] Processing {productLine} model: {modelName}, SN: {serialNumber}");

                    if (i >= DisplayVariables.DisplayHandle.Count)
                    {
                        Log.Warning($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] No handle for index {i}, model: {modelName}");
                        continue;
                    }

                    IntPtr hPhysicalMonitor = DisplayVariables.DisplayHandle[i];
                    Dictionary<string, List<string>> capabilityDictionary = null;

                    // The capability dictionary is the one GetDWCSupportStatus passed to
                    // CapabilityConfigManager, found by model and serial. Without a match an empty
                    // dictionary is used, both checks report no support, and nothing is sent.
                    foreach (var capConfig in CapabilityConfigManager.AllCapConfigList)
                    {
                        if (capConfig.ModelName == modelName && capConfig.SerialNumber == serialNumber)
                        {
                            capabilityDictionary = capConfig.CapabilityDictionary;
                            break;
                        }
                    }

                    if (capabilityDictionary == null)
                    {
                        capabilityDictionary = new Dictionary<string, List<string>>();
                    }

                    // Events are only sent with a hashed serial id. A serial that is empty or
                    // shorter than five characters skips the display before any state record is
                    // created.
                    string telemetryEntityId = GetMonitorTelemetryId(serialNumber);
                    if (string.IsNullOrEmpty(telemetryEntityId))
                    {
                        Log.Warning($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] Missing valid serial number for model: {modelName}");
                        continue;
                    }

                    AmbientFeatureState state = AmbientFeatureState.FindOrCreateBySerialNumber(stateList, serialNumber, modelName);

                    (bool brightnessSupported, string brightnessVcpCode) = IsSupportAmbientBrightnessFromDictionary(capabilityDictionary);
                    if (brightnessSupported)
                    {
                        int currentState = GetAmbientCurrentState(hPhysicalMonitor, brightnessVcpCode, true);
                        if (currentState >= 0)
                        {
                            // A stored state of -1 means not seen yet. The first reading therefore
                            // always sends an event, and GetElapsedHours returns null for it, so
                            // the hours field is empty.
                            if (state.AmbientBrightnessState == -1 || state.AmbientBrightnessState != currentState)
                            {
                                // The elapsed time is measured before the stored time is replaced.
                                // Example: a previous change 30 hours ago sends "30" and then
                                // stores the new state with the current time.
                                DateTime currentTime = DateTime.UtcNow;
                                int? elapsedHours = GetElapsedHours(state.AmbientBrightnessState, state.AmbientBrightnessStateChangedUtc, currentTime);

                                state.AmbientBrightnessState = currentState;
                                state.AmbientBrightnessStateChangedUtc = currentTime;
                                state.VCPSourceAmbientBrightness = brightnessVcpCode;
                                hasChanges = true;

                                string stateStr = currentState == 1 ? "ON" : "OFF";
                                Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] AmbientBrightness changed/initialized: {stateStr} (VCP: {brightnessVcpCode})");

                                AppEventManager.Instance.SendCountEvent(
                                    DateType.Day,
                                    productLine.ToString(),
                                    Utils.ExtractAndCleanString(modelName),
                                    $"Ambient Brightness - {stateStr}",
                                    telemetryEntityId,
                                    GetElapsedHoursValue(elapsedHours),
                                    1);
                            }
                            else
                            {
                                Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] AmbientBrightness unchanged: {currentState}");
                            }
                        }
                    }

                    (bool colorTempSupported, string colorTempVcpCode) = IsSupportAmbientColorTemperatureFromDictionary(capabilityDictionary);
                    if (colorTempSupported)
                    {
                        int currentState = GetAmbientCurrentState(hPhysicalMonitor, colorTempVcpCode, false);
                        if (currentState >= 0)
                        {
                            if (state.AmbientColorTempState == -1 || state.AmbientColorTempState != currentState)
                            {
                                DateTime currentTime = DateTime.UtcNow;
                                int? elapsedHours = GetElapsedHours(state.AmbientColorTempState, state.AmbientColorTempStateChangedUtc, currentTime);

                                state.AmbientColorTempState = currentState;
                                state.AmbientColorTempStateChangedUtc = currentTime;
                                state.VCPSourceAmbientColorTemp = colorTempVcpCode;
                                hasChanges = true;

                                string stateStr = currentState == 1 ? "ON" : "OFF";
                                Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] AmbientColorTemperature changed/initialized: {stateStr} (VCP: {colorTempVcpCode})");

                                AppEventManager.Instance.SendCountEvent(
                                    DateType.Day,
                                    productLine.ToString(),
                                    Utils.ExtractAndCleanString(modelName),
                                    $"Ambient Color Temperature - {stateStr}",
                                    telemetryEntityId,
                                    GetElapsedHoursValue(elapsedHours),
                                    1);
                            }
                            else
                            {
                                Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] AmbientColorTemperature unchanged: {currentState}");
                            }
                        }
                    }
                }

                // The file is written only when at least one state changed, so a run with no
                // changes leaves it untouched.
                if (hasChanges)
                {
                    AmbientFeatureState.SaveAmbientFeatureStateData(stateList);
                    Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] State saved to file");
                }

                Log.Information($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] End");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendDailyAmbientFeatureEvent] Error: {ex}");
            }
        }

        // Rapid Rendering daily usage event
        private void SendDailyRapidRenderingEvent()
        {
            try
            {
                Log.Information($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] Start");

                // It reloads the state file that SendDailyAmbientFeatureEvent may just have saved,
                // so the ambient fields written there are kept when this method saves the list
                // again. The two methods run one after the other in SendDailyUsedCloudEvent.
                List<AmbientFeatureState> stateList = AmbientFeatureState.LoadAmbientFeatureStateData();
                if (stateList == null)
                {
                    stateList = new List<AmbientFeatureState>();
                }

                bool hasChanges = false;

                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    string modelName = DeviceInfo.ModelName[i];
                    string serialNumber = DeviceInfo.SerialNumber[i];
                    ProductLine productLine = Utils.GetProductLine(modelName);

                    if (productLine != ProductLine.ProArt)
                    {
                        continue;
                    }

                    Log.Information($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] Processing {productLine} model: {modelName}, SN: {serialNumber}");

                    if (i >= DisplayVariables.DisplayHandle.Count)
                    {
                        Log.Warning($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] No handle for index {i}, model: {modelName}");
                        continue;
                    }

                    IntPtr hPhysicalMonitor = DisplayVariables.DisplayHandle[i];
                    Dictionary<string, List<string>> capabilityDictionary = null;

                    foreach (var capConfig in CapabilityConfigManager.AllCapConfigList)
                    {
                        if (capConfig.ModelName == modelName && capConfig.SerialNumber == serialNumber)
                        {
                            capabilityDictionary = capConfig.CapabilityDictionary;
                            break;
                        }
                    }

                    if (capabilityDictionary == null)
                    {
                        capabilityDictionary = new Dictionary<string, List<string>>();
                    }

                    (bool supported, uint vcpCode) = IsSupportRapidRenderingFromDictionary(capabilityDictionary);
                    if (!supported)
                    {
                        continue;
                    }

                    string telemetryEntityId = GetMonitorTelemetryId(serialNumber);
                    if (string.IsNullOrEmpty(telemetryEntityId))
                    {
                        Log.Warning($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] Missing valid serial number for model: {modelName}");
                        continue;
                    }

                    AmbientFeatureState state = AmbientFeatureState.FindOrCreateBySerialNumber(stateList, serialNumber, modelName);

                    uint tempCode = 0;
                    uint tempMaxValue = 0;
                    // A failed register read changes nothing for this display.
                    if (vcpAPI.GetVCPCodeBasic(hPhysicalMonitor, vcpCode, ref tempCode, ref tempMaxValue))
                    {
                        int currentState = (int)tempCode;
                        
                        if (state.RapidRenderingState == -1 || state.RapidRenderingState != currentState)
                        {
                            DateTime currentTime = DateTime.UtcNow;
                            int? elapsedHours = GetElapsedHours(state.RapidRenderingState, state.RapidRenderingStateChangedUtc, currentTime);

                            state.RapidRenderingState = currentState;
                            state.RapidRenderingStateChangedUtc = currentTime;
                            hasChanges = true;

                            Log.Information($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] RapidRendering changed/initialized: {currentState} (VCP: 0x{vcpCode:X2}), elapsed hours: {elapsedHours}");

                            // The event label carries the raw register value. Example: a read of 2
                            // sends "Variable Refresh Rate - 2".
                            AppEventManager.Instance.SendCountEvent(
                                DateType.Day,
                                productLine.ToString(),
                                Utils.ExtractAndCleanString(modelName),
                                "Variable Refresh Rate - " + currentState,
                                telemetryEntityId,
                                GetElapsedHoursValue(elapsedHours),
                                1);
                        }
                        else
                        {
                            Log.Information($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] RapidRendering unchanged: {currentState} (VCP: 0x{vcpCode:X2})");
                        }
                    }
                }

                if (hasChanges)
                {
                    AmbientFeatureState.SaveAmbientFeatureStateData(stateList);
                    Log.Information($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] State saved to file");
                }

                Log.Information($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] End");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendDailyRapidRenderingEvent] Error: {ex}");
            }
        }

        /// <summary>
        /// Returns the whole hours since the previous change, or null when there was no previous
        /// state, no stored time, or the stored time lies in the future. Example: 90 minutes gives
        /// 1, because the cast truncates toward zero.
        /// </summary>
        private int? GetElapsedHours(int previousState, DateTime? previousStateChangedUtc, DateTime currentUtc)
        {
            if (previousState == -1 || !previousStateChangedUtc.HasValue || previousStateChangedUtc.Value > currentUtc)
            {
                return null;
            }

            return (int)(currentUtc - previousStateChangedUtc.Value).TotalHours;
        }

        /// <summary>
        /// Null becomes an empty string. Hours are formatted with the invariant culture, so the
        /// text does not depend on the user's locale.
        /// </summary>
        private string GetElapsedHoursValue(int? elapsedHours)
        {
            if (!elapsedHours.HasValue)
            {
                return string.Empty;
            }

            return elapsedHours.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds an anonymous id from a serial number. It trims and upper-cases the serial, keeps
        /// its last five characters, hashes them with SHA-256 over UTF-8 and returns the first 16
        /// hex characters. Example: " ab12cd345 " becomes "AB12CD345", then "CD345", then 16
        /// upper-case hex characters. A serial that is blank or shorter than five characters
        /// returns an empty string.
        /// </summary>
        private string GetMonitorTelemetryId(string serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return string.Empty;
            }

            string normalizedSerialNumber = serialNumber.Trim().ToUpperInvariant();
            if (normalizedSerialNumber.Length < 5)
            {
                return string.Empty;
            }

            string trackedSerialNumber = normalizedSerialNumber.Substring(normalizedSerialNumber.Length - 5);

            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(trackedSerialNumber));
                // BitConverter writes upper-case hex pairs separated by dashes. Removing the
                // dashes and keeping 16 characters keeps the first 8 bytes of the hash.
                return BitConverter.ToString(hashBytes).Replace("-", string.Empty).Substring(0, 16);
            }
        }

        /// <summary>
        /// Returns which register to read for variable refresh telemetry. Key c5 wins over b3 when
        /// both are present, and without either the result is false with code 0.
        /// </summary>
        private (bool, uint) IsSupportRapidRenderingFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return (false, 0);
                }

                // Check 0xC5 (priority)
                if (StringParserHelper.ContainsKey(dict, "c5"))
                {
                    Log.Information($"[DisplayWidgetCenter::IsSupportRapidRenderingFromDictionary] Support via 0xC5");
                    return (true, 0xC5);
                }

                // Check 0xB3 (fallback)
                if (StringParserHelper.ContainsKey(dict, "b3"))
                {
                    Log.Information($"[DisplayWidgetCenter::IsSupportRapidRenderingFromDictionary] Support via 0xB3");
                    return (true, 0xB3);
                }

                Log.Information($"[DisplayWidgetCenter::IsSupportRapidRenderingFromDictionary] Not supported");
                return (false, 0);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportRapidRenderingFromDictionary] Error: {ex}");
                return (false, 0);
            }
        }

        /// <summary>
        /// Tests 0x01 in the first fd value. A one-byte value tests that byte; a longer value tests
        /// the second byte. Example: "0001" and "01" give true, "0100" gives false.
        /// </summary>
        private Boolean IsSupportVRRFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                List<string> valueList = StringParserHelper.GetSubKeys(dict, "fd");
                if (valueList == null || valueList.Count == 0)
                {
                    return false;
                }
                byte[] valueBytes = HexStringToByteArray(valueList[0]);
                if (valueBytes.Length == 1)
                {
                    result = (valueBytes[0] & 0x01) != 0;
                }
                else if (valueBytes.Length >= 2)
                {
                    result = (valueBytes[1] & 0x01) != 0;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportVRRFromDictionary] Support VRR: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportVRRFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key 4b is present.
        /// </summary>
        private Boolean IsSupportTripleModeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                Boolean result = StringParserHelper.ContainsKey(dict, "4b");
                Log.Information($"[DisplayWidgetCenter::IsSupportTripleModeFromDictionary] Support TripleMode: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportTripleModeFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the aspect scaling and ratio lists from the sub-values of key d3. Values of two
        /// or more bytes add their first byte as a scaling method; one-byte values add that byte as
        /// a ratio. Example: "d3(0100 05)" gives methods [1] and ratios [5]. The lists are cleared
        /// first, even for a null dictionary.
        /// </summary>
        private Boolean IsSupportAspectControlFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                DisplayVariables.SupportedAspectScalingMethods.Clear();
                DisplayVariables.SupportedAspectRatios.Clear();

                if (dict == null)
                {
                    return false;
                }

                Boolean result = StringParserHelper.ContainsKey(dict, "d3");

                if (result)
                {
                    List<string> valueList = StringParserHelper.GetSubKeys(dict, "d3");
                    if (valueList != null)
                    {
                        foreach (string value in valueList)
                        {
                            byte[] valueBytes = HexStringToByteArray(value);
                            if (valueBytes.Length >= 2)
                            {
                                DisplayVariables.SupportedAspectScalingMethods.Add(valueBytes[0]);
                            }
                            else if (valueBytes.Length == 1)
                            {
                                DisplayVariables.SupportedAspectRatios.Add(valueBytes[0]);
                            }
                        }
                    }
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportAspectControlFromDictionary] Support AspectControl: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportAspectControlFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True only when key c5 has at least one sub-value. Example: a bare "c5" gives false and
        /// "c5(00 01)" gives true. The same key also selects the variable refresh register in
        /// IsSupportRapidRenderingFromDictionary.
        /// </summary>
        private Boolean IsOLEDAntiFlickerBinaryFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                if (!StringParserHelper.ContainsKey(dict, "c5"))
                {
                    return false;
                }

                List<string> valueList = StringParserHelper.GetSubKeys(dict, "c5");
                Boolean result = valueList != null && valueList.Count > 0;
                Log.Information($"[DisplayWidgetCenter::IsOLEDAntiFlickerBinaryFromDictionary] IsOLEDAntiFlickerBinary: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsOLEDAntiFlickerBinaryFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True only when key ee has at least one sub-value. A bare "ee" gives false.
        /// </summary>
        private Boolean IsELMBBinaryFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                if (!StringParserHelper.ContainsKey(dict, "ee"))
                {
                    return false;
                }

                List<string> valueList = StringParserHelper.GetSubKeys(dict, "ee");
                Boolean result = valueList != null && valueList.Count > 0;
                Log.Information($"[DisplayWidgetCenter::IsELMBBinaryFromDictionary] IsELMBBinary: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsELMBBinaryFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key 90 is present. EnumDisplayDevice can force hue support on afterwards for
        /// one model.
        /// </summary>
        private Boolean IsSupportHueFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "90"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportHueFromDictionary] Support Hue: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportHueFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Reads four flags from bits 0x08, 0x10, 0x20 and 0x40 of the first byte of the first fd
        /// value, and only when that value has two or more bytes. It returns true when any of them
        /// is set. Example: a first byte of 0x78 sets all four. The four flags are reset first, so
        /// missing data leaves them false.
        /// </summary>
        private Boolean IsSupportNewOLEDTypeFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                DisplayVariables.IsSupportTaskbarDetection = false;
                DisplayVariables.IsSupportBoundaryDetection = false;
                DisplayVariables.IsSupportOuterDimmingControl = false;
                DisplayVariables.IsSupportGlobalDimmingControl = false;
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                List<string> valueList = StringParserHelper.GetSubKeys(dict, "fd");
                if (valueList == null || valueList.Count == 0)
                {
                    return false;
                }
                byte[] valueBytes = HexStringToByteArray(valueList[0]);
                if (valueBytes.Length >= 2)
                {
                    DisplayVariables.IsSupportTaskbarDetection = (valueBytes[0] & 0x08) != 0;
                    DisplayVariables.IsSupportBoundaryDetection = (valueBytes[0] & 0x10) != 0;
                    DisplayVariables.IsSupportOuterDimmingControl = (valueBytes[0] & 0x20) != 0;
                    DisplayVariables.IsSupportGlobalDimmingControl = (valueBytes[0] & 0x40) != 0;

                    if (DisplayVariables.IsSupportTaskbarDetection || DisplayVariables.IsSupportBoundaryDetection ||
                        DisplayVariables.IsSupportOuterDimmingControl || DisplayVariables.IsSupportGlobalDimmingControl)
                    {
                        result = true;
                    }
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportNewOLEDTypeFromDictionary] Support NewOLEDType: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportNewOLEDTypeFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key 45 is present.
        /// </summary>
        private Boolean IsSupportProtectionIntensityFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                Boolean result = StringParserHelper.ContainsKey(dict, "45");
                Log.Information($"[DisplayWidgetCenter::IsSupportProtectionIntensityFromDictionary] Support ProtectionIntensity: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportProtectionIntensityFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key 47 is present.
        /// </summary>
        private Boolean IsSupportMotionSensitivityFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }

                Boolean result = StringParserHelper.ContainsKey(dict, "47");
                Log.Information($"[DisplayWidgetCenter::IsSupportMotionSensitivityFromDictionary] Support MotionSensitivity: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportMotionSensitivityFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Fills two lists from the sub-values of key ed. Values of two or more bytes add their
        /// first byte to the screen-off minutes list; one-byte values go to the distance list.
        /// Example: "ed(0500 0a00 01 02)" gives minutes [5, 10] and distances [1, 2]. Both lists
        /// are cleared first.
        /// </summary>
        private Boolean IsSupportNeoProximitySensorFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                DisplayVariables.SupportedScreenOffMinutes.Clear();
                DisplayVariables.SupportedDistanceSelections.Clear();
                if (dict == null)
                {
                    return false;
                }

                Boolean result = StringParserHelper.ContainsKey(dict, "ed");

                if (result)
                {
                    List<string> valueList = StringParserHelper.GetSubKeys(dict, "ed");
                    if (valueList != null)
                    {
                        foreach (string value in valueList)
                        {
                            byte[] valueBytes = HexStringToByteArray(value);
                            if (valueBytes.Length >= 2)
                            {
                                DisplayVariables.SupportedScreenOffMinutes.Add(valueBytes[0]);
                            }
                            else if (valueBytes.Length == 1)
                            {
                                DisplayVariables.SupportedDistanceSelections.Add(valueBytes[0]);
                            }

                        }
                    }
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportNeoProximitySensorFromDictionary] Support NeoProximitySensor: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportNeoProximitySensorFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the screen move list from key f9. A key without sub-values means every value
        /// from 0 to 3. Otherwise the values are parsed as hex, those above 3 are dropped, repeats
        /// are removed and the rest is sorted. Example: "f9(03 01 01 05)" gives [1, 3]. A missing
        /// key leaves the list empty.
        /// </summary>
        private void ParseScreenMoveValuesFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                DisplayVariables.SupportedScreenMoveValues.Clear();

                if (dict == null || !StringParserHelper.ContainsKey(dict, "f9"))
                {
                    return;
                }

                List<string> valueList = StringParserHelper.GetSubKeys(dict, "f9");
                if (valueList == null)
                {
                    return;
                }

                if (valueList.Count == 0)
                {
                    DisplayVariables.SupportedScreenMoveValues.AddRange(new uint[] { 0, 1, 2, 3 });
                }
                else
                {
                    foreach (string value in valueList)
                    {
                        // Unparsable values are skipped silently, so a list made only of bad
                        // values gives an empty list, not the 0 to 3 default.
                        if (uint.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out uint parsedValue))
                        {
                            if (parsedValue <= 0x03 && !DisplayVariables.SupportedScreenMoveValues.Contains(parsedValue))
                            {
                                DisplayVariables.SupportedScreenMoveValues.Add(parsedValue);
                            }
                        }
                    }
                }

                DisplayVariables.SupportedScreenMoveValues.Sort();
                Log.Information($"[DisplayWidgetCenter::ParseScreenMoveValuesFromDictionary] Supported Screen Move values: {string.Join(", ", DisplayVariables.SupportedScreenMoveValues)}");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ParseScreenMoveValuesFromDictionary] Error: {ex}");
            }
        }

        /// <summary>
        /// True only when all three keys 21, 23 and 25 are present.
        /// </summary>
        private Boolean IsSupportPositionSensorFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                
                bool result = StringParserHelper.ContainsKey(dict, "21") && 
                             StringParserHelper.ContainsKey(dict, "23") && 
                             StringParserHelper.ContainsKey(dict, "25");

                Log.Information($"[DisplayWidgetCenter::IsSupportPositionSensorFromDictionary] Support PositionSensor: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportPositionSensorFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Key e0 means supported. Without it, the overdrive register is read from ptr, the
        /// display being probed, and a value of 0, 254 or 255 in vcpCode means unsupported.
        /// </summary>
        private Boolean IsSupportODFromDictionary(Dictionary<string, List<string>> dict, IntPtr ptr)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "e0"))
                {
                    result = true;
                }
                else
                {
                    uint vcpCode = 0;
                    uint vcpMaxValue = 0;
                    // If the call leaves vcpCode unchanged, it stays 0, and the switch below
                    // reports overdrive as unsupported.
                    vcpAPI.GetOverDrive(ptr, ref vcpMaxValue, ref vcpCode);
                    switch (vcpCode)
                    {
                        case 0:
                        case 254:
                        case 255:
                            result = false;
                            break;
                        default:
                            result = true;
                            break;
                    }
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportODFromDictionary] Support OD: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportODFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when either key e3 or key e4 is present. This result gates the GamePlus position
        /// check in GetDWCSupportStatus.
        /// </summary>
        private Boolean IsSupportGamePlusFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "e3") || StringParserHelper.ContainsKey(dict, "e4"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportGamePlusFromDictionary] Support GamePlus: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportGamePlusFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key f3 lists 01. It is only called for "pg", "xg" and "vg" models.
        /// </summary>
        private Boolean IsSupportSmartKVMFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "f3", "01"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportSmartKVMFromDictionary] Support KVM: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportSmartKVMFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key f3 lists 04.
        /// </summary>
        private Boolean IsSupportAutoKVMFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "f3", "04"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportAutoKVMFromDictionary] Support AutoKVM: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportAutoKVMFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key f3 lists any of 01, 02, 03 or 04, so a model with smart or auto KVM always
        /// also reports KVM.
        /// </summary>
        private Boolean IsSupportKVMFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsSubKey(dict, "f3", "01") || StringParserHelper.ContainsSubKey(dict, "f3", "02") ||
                    StringParserHelper.ContainsSubKey(dict, "f3", "03") || StringParserHelper.ContainsSubKey(dict, "f3", "04"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportKVMFromDictionary] Support KVM: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportKVMFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key f3 is present at all, whatever its values.
        /// </summary>
        private Boolean IsSupportProArtKVMFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "f3"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportProArtKVMFromDictionary] Support KVM: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportProArtKVMFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// True when key 6b is present.
        /// </summary>
        private Boolean IsSupportBacklightLevelFromDictionary(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null)
                {
                    return false;
                }
                Boolean result = false;
                if (StringParserHelper.ContainsKey(dict, "6b"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                Log.Information($"[DisplayWidgetCenter::IsSupportBacklightLevelFromDictionary] Support Backlight Level: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsSupportBacklightLevelFromDictionary] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Resets every HDR flag, then sets them from the sub-values of key e2 when that key is
        /// present. The meaning of values 08 and 09 depends on the model's name substrings. A null
        /// dictionary or a missing key leaves all flags false.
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
                DisplayVariables.IsSupportHDR600 = false;
                DisplayVariables.IsSupportDolbyHDRBright = false;
                DisplayVariables.IsSupportDolbyHDRDark = false;
                DisplayVariables.IsSupportDolbyHDRGaming = false;
                DisplayVariables.IsSupportDolbyHDRSoftware = false;
                if (dict == null)
                {
                    return;
                }
                if (StringParserHelper.ContainsKey(dict, "e2"))
                {
                    DisplayVariables.IsSupportAdvanceHDR = true;

                    // The four-digit values 0100 and 0200 set the HDR10 and second HDR format
                    // flags, separately from the two-digit values checked below.
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "0100"))
                    {
                        DisplayVariables.IsSupportHDR10 = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "0200"))
                    {
                        DisplayVariables.IsSupportHDRDolby = true;
                    }

                    if (StringParserHelper.ContainsSubKey(dict, "e2", "01"))
                    {
                        DisplayVariables.IsSupportCinemaHDR = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "02"))
                    {
                        DisplayVariables.IsSupportGamingHDR = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "03"))
                    {
                        DisplayVariables.IsSupportConsoleHDR = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "04"))
                    {
                        DisplayVariables.IsSupportHDR400 = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "05"))
                    {
                        DisplayVariables.IsSupportDolbyHDRBright = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "06"))
                    {
                        DisplayVariables.IsSupportDolbyHDRDark = true;
                    }
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "07"))
                    {
                        DisplayVariables.IsSupportDolbyHDRGaming = true;
                    }

                    // Value 08 sets one of two different flags depending on the model name
                    // substring. A model matching neither substring gets neither flag.
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "08"))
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

                    // Value 09 counts only for models containing "pg", "vg" or "xg".
                    if (StringParserHelper.ContainsSubKey(dict, "e2", "09"))
                    {
                        if (modelName.ToLower().Contains("pg") || modelName.ToLower().Contains("vg") || modelName.ToLower().Contains("xg"))
                        {
                            DisplayVariables.IsSupportHDR600 = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckAdvanceHDRFromDictionary] Error: {ex}");
            }
        }

        //get fw version
        private string GetFWVersion(IntPtr hMonitor)
        {
            uint tempCode = 0;
            uint tempMaxValue = 0;
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetFWVersion(hMonitor, ref tempCode, ref tempMaxValue))
                {
                    break;
                }
            }
            return tempCode.ToString();
        }

        /// <summary>
        /// Checks the display in PresentMonitor.ptr. It repeats the vendor check if it has not
        /// passed yet, reads the VCP version, which also updates IsNewVCP through its ref argument,
        /// and then reads power saving in the format that flag selects. It returns true whenever
        /// the vendor check passes, even if the later reads fail.
        /// </summary>
        public bool CheckDisplaySupportStatus()
        {
            try
            {
                uint tempCode = 0;
                uint tempMaxValue = 0;
                uint vcpCode = 0;
                uint vcpMaxValue = 0;
                if (!DisplayVariables.IsBriveriaVCP)
                {
                    DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(false, IntPtr.Zero);
                }

                if (!DisplayVariables.IsBriveriaVCP)
                {
                    DisplayVariables.IsNewCrosshair = false;
                    Log.Information($"[DisplayWidgetCenter::CheckDisplaySupportStatus] No Support DWC !!");
                    return false;
                }

                // The version read must come first, because IsNewVCP, set here by reference, is
                // passed to the power saving read below.
                for (int i = 0; i < 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(PresentMonitor.Delay_Time);
                    }
                    if (vcpAPI.GetVCPVersion(PresentMonitor.ptr, ref vcpCode, ref vcpMaxValue, ref DisplayVariables.IsNewVCP))
                    {
                        break;
                    }
                }
                Log.Information($"[DisplayWidgetCenter::CheckDisplaySupportStatus] VCPVersion: {vcpCode}_{vcpMaxValue}");
                

                for (int i = 0; i < 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(PresentMonitor.Delay_Time);
                    }
                    if (vcpAPI.GetPowerSaving(PresentMonitor.ptr, ref tempCode, ref tempMaxValue, DisplayVariables.IsNewVCP))
                    {
                        break;
                    }
                }

                // A failed power saving read leaves tempCode at 0, so IsPowerSavingMode becomes
                // false.
                if (tempCode == 1)
                {
                    DisplayVariables.IsPowerSavingMode = true;
                }
                else
                {
                    DisplayVariables.IsPowerSavingMode = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckDisplaySupportStatus] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Reads the vendor register up to 60 times, from the given handle when isInputPtr is true
        /// or from PresentMonitor.ptr otherwise, waiting Delay_Time between tries. The first
        /// successful read decides the answer at once. If all reads fail it returns false after 59
        /// waits, which can make enumeration slow for monitors that do not answer.
        /// </summary>
        public bool CheckIsBRIVERIAVendor(Boolean isInputPtr, IntPtr ptr)
        {
            Boolean result = false;
            uint tempCode = 0;
            uint tempMaxValue = 0;
            for (int i = 0; i < 60; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }
                if (isInputPtr)
                {
                    result = vcpAPI.GetMonitorSupport(ptr, ref tempCode, ref tempMaxValue);
                    Log.Information($"[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Ptr: {ptr.ToString()} VendorCode: {tempCode} MaxValue: {tempMaxValue} Retry Count: {i}");
                }
                else
                {
                    result = vcpAPI.GetMonitorSupport(PresentMonitor.ptr, ref tempCode, ref tempMaxValue);
                    Log.Information($"[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Monitor_Ptr: {PresentMonitor.ptr.ToString()} VendorCode: {tempCode} MaxValue: {tempMaxValue} Retry Count: {i}");
                }
                if (result)
                {
                    if (vcpAPI.IsBRIVERIAVendor(tempCode))
                    {
                        Log.Information($"[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Support DWC: {tempCode}");
                        return true;
                    }
                    else
                    {
                        Log.Information($"[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Not Support DWC: {tempCode}");
                        return false;
                    }
                }
            }
            Log.Information($"[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Not Support DWC: {tempCode}");
            return false;
        }

        /// <summary>
        /// Passes the count and array through to DDCMethods.DestroyPhysicalMonitors and returns its
        /// result. The count should match the number of array entries to release.
        /// </summary>
        public bool DestroyDisplayHandler(uint pdwNumberOfPhysicalMonitors, PHYSICAL_MONITOR[] pPhysicalMonitorArray)
        {
            return DDCMethods.DestroyPhysicalMonitors(pdwNumberOfPhysicalMonitors, pPhysicalMonitorArray);
        }

        /// <summary>
        /// Releases a single physical monitor handle by wrapping it in a one-entry array. A zero
        /// handle is ignored.
        /// </summary>
        private void ReleaseUnusedPhysicalMonitor(IntPtr hPhysicalMonitor)
        {
            if (hPhysicalMonitor == IntPtr.Zero)
            {
                return;
            }

            PHYSICAL_MONITOR[] pPhysicalMonitorArray = new PHYSICAL_MONITOR[]
            {
                new PHYSICAL_MONITOR
                {
                    hPhysicalMonitor = hPhysicalMonitor
                }
            };

            DestroyDisplayHandler(1, pPhysicalMonitorArray);
        }

        /// <summary>
        /// Destroys every handle in PresentMonitor.DeviceList in one call. The same handle values
        /// remain in DisplayHandle and PhysicalMonitorHandles until the next enumeration clears them.
        /// </summary>
        public void DestroyDisplayHandlerProcess()
        {
            // The array is sized from DeviceList, so an empty list gives a zero-length array and a
            // count of 0.
            var pPhysicalMonitorArray = new PHYSICAL_MONITOR[PresentMonitor.DeviceList.Count];
            for (int i = 0; i < PresentMonitor.DeviceList.Count; i++)
            {
                pPhysicalMonitorArray[i].hPhysicalMonitor = PresentMonitor.DeviceList[i].PhyMonitorIntptr;
                pPhysicalMonitorArray[i].szPhysicalMonitorDescription = "Generic PnP Monitor";
            }
            this.DestroyDisplayHandler((uint)pPhysicalMonitorArray.Length, pPhysicalMonitorArray);
        }

        /// <summary>
        /// Only writes diagnostics: bounds, working area and primary flag of every screen, the
        /// first display device attached to each adapter name, and its current mode. Nothing is
        /// stored. An exception ends the loop and is logged.
        /// </summary>
        public void GetAllDisplayData()
        {
            try
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Screen Device Name: {screen.DeviceName}");
                    Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Screen Bounds: {screen.Bounds.ToString()}");
                    Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Screen Working Area: {screen.WorkingArea.ToString()}");
                    Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Screen Primary: {screen.Primary.ToString()}");
                    Log.Information($" ");

                    ScreenRotate.DISPLAY_DEVICE lpDisplayDevice = new ScreenRotate.DISPLAY_DEVICE();
                    // cb must hold the struct size before EnumDisplayDevices fills it. Device
                    // index 0 asks for the first device attached to this adapter name.
                    lpDisplayDevice.cb = Marshal.SizeOf(lpDisplayDevice);
                    ScreenRotate.DEVMODE lpDevMode = new ScreenRotate.DEVMODE();

                    if (ScreenRotate.APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref lpDisplayDevice, 0u))
                    {
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Display Device Name: {lpDisplayDevice.DeviceName}");
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Display Device String: {lpDisplayDevice.DeviceString}");
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Display Device ID: {lpDisplayDevice.DeviceID.ToString()}");
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] Display Device Key: {lpDisplayDevice.DeviceKey.ToString()}");
                        Log.Information($" ");
                    }

                    if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, ScreenRotate.ENUM_CURRENT_SETTINGS, ref lpDevMode) != 0)
                    {
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] dmDeviceName: {lpDevMode.dmDeviceName.ToString()}");
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] dmDisplayFrequency: {lpDevMode.dmDisplayFrequency.ToString()}");
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] dmPelsWidth: {lpDevMode.dmPelsWidth.ToString()}");
                        Log.Information($"[DisplayWidgetCenter::GetAllDisplayData] dmPelsHeight: {lpDevMode.dmPelsHeight.ToString()}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetAllDisplayData] Error: {ex}");
            }
        }

        /// <summary>
        /// Returns the screen's current display mode as EnumDisplaySettings fills it. If that call
        /// fails, the DEVMODE returned is the unfilled one created above; after an exception, a new
        /// empty DEVMODE is returned.
        /// </summary>
        public ScreenRotate.DEVMODE GetDisplayData(Screen screen)
        {
            try
            {
                ScreenRotate.DISPLAY_DEVICE lpDisplayDevice = new ScreenRotate.DISPLAY_DEVICE();
                lpDisplayDevice.cb = Marshal.SizeOf(lpDisplayDevice);
                ScreenRotate.DEVMODE lpDevMode = new ScreenRotate.DEVMODE();

                if (ScreenRotate.APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref lpDisplayDevice, 0u))
                {
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] Display Device Name: {lpDisplayDevice.DeviceName}");
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] Display Device String: {lpDisplayDevice.DeviceString}");
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] Display Device ID: {lpDisplayDevice.DeviceID.ToString()}");
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] Display Device Key: {lpDisplayDevice.DeviceKey.ToString()}");
                    Log.Information($" ");
                }

                if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, ScreenRotate.ENUM_CURRENT_SETTINGS, ref lpDevMode) != 0)
                {
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] dmDeviceName: {lpDevMode.dmDeviceName.ToString()}");
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] dmDisplayFrequency: {lpDevMode.dmDisplayFrequency.ToString()}");
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] dmPelsWidth: {lpDevMode.dmPelsWidth.ToString()}");
                    Log.Information($"[DisplayWidgetCenter::GetDisplayData] dmPelsHeight: {lpDevMode.dmPelsHeight.ToString()}");
                }
                return lpDevMode;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetDisplayData] Error: {ex}");
                return new ScreenRotate.DEVMODE();
            }
        }

        /// <summary>
        /// Returns true when the screen's EDID entry has manufacturer id "AUS" (any case) or a
        /// model that maps to a product line. The entry is found by device name and falls back to
        /// entry 0. An exception, for example with an empty EDID list, returns false.
        /// </summary>
        private bool IsAUSDisplay(Screen screen)
        {
            try
            {
                int tempDatabaseIndex = FindMonitorEDIDIndex(screen.DeviceName);
                string tempModelName = monitorInfoList[tempDatabaseIndex].GetModelName();
                string tempManufactureId = monitorInfoList[tempDatabaseIndex].GetManufactureId();
                Log.Information($"[DisplayWidgetCenter::IsAUSDisplay] ReCheck by EDID, ModelName: {tempModelName} ,Manufacture ID: {tempManufactureId}");
                if (tempManufactureId.ToUpper() == "AUS" || Utils.GetProductLine(tempModelName) != ProductLine.NONE)
                {
                   return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::IsAUSDisplay] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Keeps the first product for each serial number and removes later ones. Example: serials
        /// A, B, A keep the first A and B. The repeats are collected first and removed afterwards,
        /// because an ObservableCollection cannot be changed while it is being enumerated. HashSet
        /// accepts one null, so a second null serial is also removed.
        /// </summary>
        private void RemoveDuplicateProducts(ObservableCollection<ProductViewModel> productList)
        {
            HashSet<string> seenSerialNumbers = new HashSet<string>();
            List<ProductViewModel> duplicates = new List<ProductViewModel>();

            foreach (var product in productList)
            {
                if (!seenSerialNumbers.Add(product.Product.serial_no))
                {
                    duplicates.Add(product);
                }
            }

            foreach (var duplicate in duplicates)
            {
                productList.Remove(duplicate);
            }
        }

        /// <summary>
        /// True when at least one listed display still needs registration.
        /// </summary>
        public bool IsProductNeedRegistration()
        {
            if (UnregisteredProductList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when two or more listed displays still need registration.
        /// </summary>
        public bool IsOverTwoProductNeedRegistration()
        {
            if (UnregisteredProductList.Count > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the product lists and, through isCheckAll, ignores earlier "checked" marks so
        /// every listed display is asked about again. In OEM debug mode it does nothing.
        /// </summary>
        public async Task ReSyncProductList()
        {
            if (!IsOEMDebugMode)
            {
                await UpdateProductList(true);
            }
        }

        /// <summary>
        /// Skips the lookup entirely while DisplayFWUpdateManager reports no internet, leaving both
        /// product lists as they are.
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
        /// Accepts only serials of exactly 12 characters whose first character is an upper-case
        /// letter. Example: "A12345678901" passes; "a12345678901", a serial starting with a digit,
        /// and an 11-character serial fail. Failing displays are left out of the registration
        /// lists.
        /// </summary>
        private bool IsFirstCharacterUpperCase(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            if (str.Length != 12)
            {
                return false;
            }
            return char.IsUpper(str[0]);
        }

        /// <summary>
        /// Rebuilds both product collections. Listed displays with a valid serial either take their
        /// state from RegList or are looked up online one by one. Then all monitors on the
        /// customer's account are added as registered, every shown product is recorded in RegList
        /// as checked, and repeats by serial are removed.
        /// </summary>
        private async Task UpdateProductList(bool isCheckAll)
        {
            ProductsList.Clear();
            UnregisteredProductList.Clear();
            bool isInRecorder = false;

            Log.Information($"[DisplayWidgetCenter::UpdateProductList] BRIVERIA Display Count: {DeviceInfo.ModelName.Count}");
            for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
            {
                try
                {
                    if (!IsFirstCharacterUpperCase(DeviceInfo.SerialNumber[i]))
                    {
                        continue;
                    }

                    isInRecorder = false;
                    // With isCheckAll set, each record visited is marked unchecked before its
                    // match test, so only a record marked registered can skip the online lookup.
                    // The loop stops at the first match, so records after it are reset only while
                    // later displays are processed.
                    foreach (var RegNode in RegList)
                    {
                        if (isCheckAll)
                        {
                            RegNode.IsStatusChecked = "False";
                        }
                        if (RegNode.SN == DeviceInfo.SerialNumber[i] && RegNode.ModelName == DeviceInfo.ModelName[i])
                        {
                            if (RegNode.IsRegistered == "True" || RegNode.IsStatusChecked == "True")
                            {
                                Log.Information($"[DisplayWidgetCenter::UpdateProductList] Bypass Product: {RegNode.ModelName} SN: {RegNode.SN} IsRegistered: {RegNode.IsRegistered} IsStatusChecked: {RegNode.IsStatusChecked}");
                                // A record that was checked but is not registered puts the display
                                // straight into both lists, without a network call.
                                if (RegNode.IsRegistered == "False")
                                {
                                    var product = new Products
                                    {
                                        model = DeviceInfo.ModelName[i],
                                        serial_no = DeviceInfo.SerialNumber[i],
                                        register_date = "Unregister",
                                        type = "Display",
                                    };
                                    UnregisteredProductList.Add(new ProductViewModel(product)
                                    {
                                        IsRegister = false,
                                        ProductRegisterCallback = this
                                    });
                                    ProductsList.Add(new ProductViewModel(product)
                                    {
                                        IsRegister = false,
                                        ProductRegisterCallback = this
                                    });
                                }
                                isInRecorder = true;
                                break;
                            }
                        }
                    }
                    if (isInRecorder)
                    {
                        continue;
                    }

                    // Each lookup is awaited in turn, so displays are checked one after another.
                    // No ownership data with status 0 means unregistered. Any other result adds
                    // nothing here, and the account list below can still add the product as
                    // registered.
                    var result = await ProductRegisterHelper.GetProductOwnership(DeviceInfo.SerialNumber[i]);
                    if (result.ProductData == null && result.StatusCode == 0)
                    {
                        var product = new Products
                        {
                            model = DeviceInfo.ModelName[i],
                            serial_no = DeviceInfo.SerialNumber[i],
                            register_date = "Unregister",
                            type = "Display",
                        };
                        UnregisteredProductList.Add(new ProductViewModel(product)
                        {
                            IsRegister = false,
                            ProductRegisterCallback = this
                        });
                        ProductsList.Add(new ProductViewModel(product)
                        {
                            IsRegister = false,
                            ProductRegisterCallback = this
                        });
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::UpdateProductList] Get Product Ownership failed: {ex}");
                }
            }

            try
            {
                // Products registered to the current customer id. A null result returns at once,
                // so RegList is not updated and the duplicate removal below does not run.
                List<Products> resultProducts = await ProductRegisterHelper.GetUserOwnership(RegistryHelper.CustId);
                if (resultProducts == null) 
                {
                    return;
                }
                foreach (var product in resultProducts)
                {
                    // Only products whose level-2 name or type marks them as monitors are added.
                    if (product.ProductLevel2Name == "Monitors" || product.type == "LCD Monitors")
                    {
                        ProductsList.Add(new ProductViewModel(product)
                        {
                            IsRegister = true,
                            ProductRegisterCallback = this
                        });
                    }
                }

                // Every shown product, registered or not, is recorded with its IsRegister value as
                // text and checked set to "True". The next run without isCheckAll then bypasses
                // the online lookup for it.
                foreach (var product in ProductsList)
                {
                    if (!productRegistrationRecorder.IsRegInRegList(RegList, product.Product.model, product.Product.serial_no))
                    {
                        productRegistrationRecorder.AddRegToList(RegList, product.Product.model, product.Product.serial_no, product.IsRegister.ToString(), "True");
                    }
                    else
                    {
                        productRegistrationRecorder.UpdateRegList(RegList, product.Product.model, product.Product.serial_no, product.IsRegister.ToString(), "True");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UpdateProductList] Get User Ownership failed: {ex}");
            }

            Log.Information($"[DisplayWidgetCenter::UpdateProductList] UnregisteredProductList Count: {UnregisteredProductList.Count}");
            Log.Information($"[DisplayWidgetCenter::UpdateProductList] ProductsList Count: {ProductsList.Count}");

            // A display can appear twice, once from the device loop and once from the account
            // list, or twice from identical serials. The first entry added is the one kept.
            RemoveDuplicateProducts(UnregisteredProductList);
            RemoveDuplicateProducts(ProductsList);

            Log.Information($"[DisplayWidgetCenter::UpdateProductList] UnregisteredProductList Count after remove duplicate: {UnregisteredProductList.Count}");
            Log.Information($"[DisplayWidgetCenter::UpdateProductList] ProductsList Count after remove duplicate: {ProductsList.Count}");
        }

        /// <summary>
        /// Updates the flags of an existing registration record only. An unknown model and serial
        /// pair, or an empty list, changes nothing. The Count check is evaluated before the null
        /// check, so a null list throws here and the error is logged.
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
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UpdateRegistrationList] Error: {ex}");
            }
        }

        /// <summary>
        /// Only logs the registration status code. Codes without a case, such as 5 and 10, are
        /// ignored, and nothing here changes any list or record.
        /// </summary>
        public void RegisterProductResult(int statusCode)
        {
            try
            {
                switch (statusCode)
                {
                    case 0:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Register Product Failed. Data lost.");
                        break;
                    case 1:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Registration completed.");
                        break;
                    case 2:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] SN is registered by another.");
                        break;
                    case 3:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] This serial number has been registered.");
                        break;
                    case 4:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Can not find this CusID.");
                        break;
                    case 6:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Serial number incorrect.");
                        break;
                    case 7:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] CallerID incorrect.");
                        break;
                    case 8:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Purchase Date error!");
                        break;
                    case 9:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Service Error");
                        break;
                    case 11:
                        Log.Information("[DisplayWidgetCenter::RegisterProductResult] Check number incorrect !");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::RegisterProductResult] Error: {ex}");
            }
        }
    }
}
