/*
 * Finds the attached monitors and fills the shared per-monitor lists in DisplayVariables,
 * DeviceInfo and MainWindow.PresentMonitor, which the rest of the program reads by list position.
 * EnumDisplayDevice walks Screen.AllScreens and opens the physical monitors behind each screen. It
 * asks each physical monitor for its capability string through GeCapability and passes that text
 * to SetDisplaySupportFlag, whose parsers set global feature flags that EnumDisplayDevice then
 * copies into the lists. A monitor without a usable string can still be listed from EDID data, and
 * serial numbers come from the EDID list through FindSeriesNumber. Other helpers find the monitor
 * under the cursor, release physical monitor handles, log or read display modes, and rotate a
 * screen through the display settings API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using BriveriaDisplayMonitorInfoCLR;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using static GameVisualPage.DisplayRotate;
using Serilog;
using static GameVisualPage.DisplayGamePlus;
using ScreenRotate;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The class keeps little state of its own. Enumeration results go into static members reached
    /// through DisplayVariables, DeviceInfo and MainWindow.PresentMonitor, so every instance reads
    /// and overwrites the same lists.
    /// </summary>
    class DisplayManager
    {
        /// <summary>
        /// One VCP query wrapper handles the vendor, VCP version, firmware version and power-saving
        /// reads below.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Set by GetTargetDisplayPhysicalMonitorsArray to the number of physical monitors behind
        /// the monitor under the cursor. It stays 0 until that method completes without throwing.
        /// </summary>
        public uint cloneCount;
        HDRInfo getHDRInfo = new HDRInfo();

        /// <summary>
        /// CheckIsBRIVERIAMonitorExist writes the upper-cased EDID model name of the first monitor
        /// whose manufacturer ID contains AUS. When no such monitor is found, the field keeps its
        /// earlier value.
        /// </summary>
        string tempDisplayName = "";

        /// <summary>
        /// Empties the per-monitor lists named here so that a new EnumDisplayDevice pass starts
        /// them at index 0. The placeholder entries that DisplayMask added to the crosshair,
        /// GamePlus position and target-mode lists are dropped here as well.
        /// </summary>
        private void InitiGlobalVariables()
        {
            DeviceInfo.DeviseType.Clear();
            DeviceInfo.PhysicalMonitorHandles.Clear();
            DeviceInfo.ModelName.Clear();
            DeviceInfo.ScreenIndex.Clear();
            MainWindow.PresentMonitor.DeviceList.Clear();
            MainWindow.PresentMonitor.RotateList.Clear();
            DisplayVariables.DisplayCursorX.Clear();
            DisplayVariables.DisplayCursorY.Clear();
            DisplayVariables.DisplayHandle.Clear();
            DisplayVariables.CrosshairTypeList.Clear();
            DisplayVariables.GamePlusPosControlList.Clear();
            DisplayVariables.SRGBTypeList.Clear();
            DisplayVariables.TargetmodeEnableList.Clear();
        }

        /// <summary>
        /// Builds the one-entry list shown while monitors are still being searched for. It also
        /// appends a false entry to the crosshair, GamePlus position and target-mode lists, so
        /// index 0 can be read before enumeration finishes.
        /// </summary>
        public IList<string> DisplayMask()
        {
            // The as cast yields null when the dictionary value is not a string, and that null
            // then becomes the list's only entry.
            string DisMask = DeviceStatus.DeviceLanguageDictionary["Searching_String"] as string;
            IList<String> DisplayList = new List<String>();

            if (DisplayList.Count == 0)
            {
                DisplayList.Add(DisMask);

                // IsNewCrosshair is cleared before it is copied, so the placeholder entry reads
                // false. These Adds append without clearing, so repeated calls lengthen the lists
                // until InitiGlobalVariables empties them.
                DisplayVariables.IsNewCrosshair = false;
                DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                DisplayVariables.GamePlusPosControlList.Add(false);
                DisplayVariables.TargetmodeEnableList.Add(false);
            }
            return DisplayList;
        }
        // D5232004 Support multiple monitors
        public IList<string> EnumDisplayDevice()
        {
            // Returns the numbered model list and also stores it in DisplayVariables.DisplayList.
            // siMonitorNumber counts only listed monitors and produces the visible prefixes "1.",
            // "2." and so on. i counts screens and becomes DeviceIndex in RotateList, so clone
            // monitors share the index of their screen.
            int siMonitorNumber = 0;
            int i = 0;
            string strDeviceString = "";
            string InputSourceString = "";
            StringBuilder CapabilityString = null;
            // binding_item and p are reused across iterations. Every field read from them later is
            // reassigned before it is used or added.
            MainWindow.DeviceRotateInfo binding_item = default(MainWindow.DeviceRotateInfo);
            DDCStructures.tagPOINT p = default(DDCStructures.tagPOINT);

            IList<String> DisplayList = new List<String>();

            DisplayList.Clear();

            // This must run before any new entries are added. Otherwise the cleared lists would
            // still hold entries from the previous pass ahead of the new ones.
            InitiGlobalVariables();

            // Sets the private static screens field of Screen to null through reflection, so
            // Screen.AllScreens builds its list again instead of returning an earlier one. The
            // one-second sleep that follows blocks the calling thread.
            typeof(Screen).GetField("screens", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Thread.Sleep(1000);

            Log.Information("[DisplayWidgetCenter::InitialSetupEnable] Reset AllScreens Count():  " + Screen.AllScreens.Count().ToString());

            // This counts screens as Windows reports them. It can differ from the number of listed
            // entries, because screens that are not recognised are skipped and clone monitors add
            // extra entries.
            DisplayVariables.AllScreensCnt = (uint)Screen.AllScreens.Count();

            // The EDID fallback below indexes MonitorInfo.GetAllMonitor by the same displayCount.
            // The code therefore expects the EDID list to be at least as long as the screen list
            // and in the same order.
            for (int displayCount = 0; displayCount < Screen.AllScreens.Count(); displayCount++)
            {
                Log.Information("[DisplayWidgetCenter::InitialSetupEnable] ------ Count():  " + displayCount.ToString() + " ------");
                // The working-area centre picks the monitor. For example, X=1920, Y=0, Width=2560,
                // Height=1400 gives p=(1920+1280, 0+700)=(3200, 700).
                p.x = Screen.AllScreens[displayCount].WorkingArea.X + Screen.AllScreens[displayCount].WorkingArea.Width / 2;
                p.y = Screen.AllScreens[displayCount].WorkingArea.Y + Screen.AllScreens[displayCount].WorkingArea.Height / 2;

                // MONITOR_DEFAULTTONEAREST returns the monitor closest to the point instead of a
                // null handle when the point lies on no monitor.
                var handle = DDCMethods.MonitorFromPoint(p, DDCStructures.MONITOR_DEFAULTTONEAREST);

                uint DisplayhandleCount = 0;
                DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(handle, ref DisplayhandleCount);

                var physicalMonitorsArray = new DDCStructures.PHYSICAL_MONITOR[DisplayhandleCount];
                DDCMethods.GetPhysicalMonitorsFromHMONITOR(handle, DisplayhandleCount, physicalMonitorsArray);
                MainWindow.DeviceInfoToDDC DDCInfoTemp = new MainWindow.DeviceInfoToDDC();

                // Element 0 is treated as the screen's own monitor. Elements from 1 onward are
                // handled as clones in the loop further down.
                DDCInfoTemp.PhyMonitorIntptr = physicalMonitorsArray[0].hPhysicalMonitor;

                strDeviceString = "";

                // GeCapability returns null when the vendor check fails outside debug mode or the
                // length query fails. Either case sends the monitor to the EDID branch below.
                CapabilityString = GeCapability(DDCInfoTemp.PhyMonitorIntptr);

                if (CapabilityString != null)
                {
                    // This must run before the Adds below. It sets the DisplayVariables flags, and
                    // IsOnlyFD through IsSupportASCR, that the Adds then copy into the per-monitor
                    // lists.
                    SetDisplaySupportFlag(CapabilityString, DDCInfoTemp.PhyMonitorIntptr);

                    InputSourceString = GetSupportInputSource(CapabilityString);


                    // A null from a failed parse becomes an empty string, so the emptiness test
                    // below sends the monitor to the EDID fallback.
                    strDeviceString = SupportListParser(CapabilityString) ?? "";
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] CapabilityString is null !!!");
                }


                // A model name was parsed, so the monitor is listed. Each list below gains exactly
                // one entry for it, in the same order as its DisplayList entry.
                if (strDeviceString != "")
                {
                    siMonitorNumber += 1;
                    // For example, with two monitors already listed and the model PG49WCD, this
                    // adds "3.PG49WCD".
                    DisplayList.Add(siMonitorNumber.ToString() + "." + strDeviceString);

                    // Looks up the serial number in the EDID list by model name, moving past
                    // serials already recorded for earlier monitors.
                    string seriesNumber = FindSeriesNumber(strDeviceString, displayCount);

                    DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                    DisplayVariables.ToggleList.Add(DisplayVariables.IsOnlyFD);
                    DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                    DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                    DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                    DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                    DisplayVariables.InputSourceList.Add(InputSourceString);
                    DisplayVariables.TargetmodeEnableList.Add(false);

                    DisplayVariables.DisplayHandle.Add(physicalMonitorsArray[0].hPhysicalMonitor);
                    // Cursor positions are stored one pixel up and to the left of the working-area
                    // centre. A centre of (3200, 700) is stored as (3199, 699).
                    DisplayVariables.DisplayCursorX.Add((p.x) - 1);
                    DisplayVariables.DisplayCursorY.Add(p.y - 1);

                    DeviceInfo.DeviseType.Add(DeviseType.Display);
                    DeviceInfo.PhysicalMonitorHandles.Add(DDCInfoTemp.PhyMonitorIntptr);
                    DeviceInfo.ModelName.Add(strDeviceString);
                    DeviceInfo.SerialNumber.Add(seriesNumber);
                    DeviceInfo.ScreenIndex.Add(Screen.AllScreens[displayCount]);
                }
                else
                {
                    // Reached when the capability string gave no model name. The monitor is then
                    // listed only if the EDID entry at this screen's position has a manufacturer
                    // ID containing AUS (any case) and a non-empty model name.
                    Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] ModelName Form Cap is null, Reget From EDID !!!");

                    // Indexed by displayCount, matching the screen loop's position.
                    List<MonitorInfo> monitors = MonitorInfo.GetAllMonitor();

                    if (monitors[displayCount].GetManufactureId().ToUpper().Contains("AUS"))
                    {
                        strDeviceString = monitors[displayCount].GetModelName();

                        Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] ManufactureId Form EDID: " + monitors[displayCount].GetManufactureId() + " EDID ModelName: " + strDeviceString);

                        // if cap is empty, mock cap string
                        if (strDeviceString != "")
                        {
                            // For these two model names, a capability text built into the code is
                            // passed to SetDisplaySupportFlag, so the feature flags are set as if
                            // the monitor had returned it. For any other model, the flags are not
                            // recomputed in this branch.
                            if (strDeviceString.ToLower().Contains("pg49wcd"))
                            {
                                string tempString = "(prot(monitor)type(LCD)model(PG49WCD)cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 52 60(0F 11 1A) 62 72(50 78 96) 86(02 0B) 8A 8D(01 02) AC AE B2 B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 30 31) D6(01 05) DC(03 0B 0D 0E 11 12 13 14 20) DF E2(00 01 02 03 04 05) e3(07 08 09 0a 0b 0c) E4(00 01) E6(00 01) E8(01 02 03 04 05 06 07 08) E9(00 01) EA(00 01) EB(00 01) EC(00 06 07 08 09 0A 0B) EE(00 1E 28 32 3C 5A) EF(00 01 02 03 FF) F0(00 01 02 03 04) F2(01 02) F6(00 01 02) FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";

                                StringBuilder sb = new StringBuilder();
                                sb.Append(tempString);
                                // The real handle is still passed, so SetDisplaySupportFlag
                                // repeats the vendor query against the monitor itself even though
                                // the capability text is built in.
                                SetDisplaySupportFlag(sb, DDCInfoTemp.PhyMonitorIntptr);
                            }
                            else if (strDeviceString.ToLower().Contains("pg32ucdm"))
                            {
                                string tempString = "(prot(monitor)type(LCD)model(PG32UCDM)cmds(01 02 03 07 0C E3 F3)vcp(04 08 0B 0C 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 60(11 12 0F 1A) 72 87 8A CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 24 25 26 27) D6(01 05) DC(01 02 04 05 06 07 08 09 0A) E1(00 01) E2(01 02 03) E3(07 08 09 0a 0b 0c) E4(00 01 02 03 04 05) E5(00 01 02 03 04) E6 E7(00 01) E8(01 02 03 04 05 06 07 08) E9 EA(00 01 02) EB(00 01 02 03 04 05 06 07) EC(00 01) EE EF F2 F3(01 02 03) F4(00 01 02 03 04 05) F5 F6 F7 F8(00 02 04 08) F9(00 01 02 03) FA FB FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))";

                                StringBuilder sb = new StringBuilder();
                                sb.Append(tempString);
                                SetDisplaySupportFlag(sb, DDCInfoTemp.PhyMonitorIntptr);
                            }

                            // From here the monitor is added with the same set of list entries as
                            // on the capability path above.
                            siMonitorNumber += 1;
                            DisplayList.Add(siMonitorNumber.ToString() + "." + strDeviceString);

                            string seriesNumber = FindSeriesNumber(strDeviceString, displayCount);

                            DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                            DisplayVariables.ToggleList.Add(DisplayVariables.IsOnlyFD);
                            DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                            DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                            DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                            DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                            DisplayVariables.InputSourceList.Add(InputSourceString);
                            DisplayVariables.TargetmodeEnableList.Add(false);

                            DisplayVariables.DisplayHandle.Add(physicalMonitorsArray[0].hPhysicalMonitor);
                            DisplayVariables.DisplayCursorX.Add((p.x) - 1);
                            DisplayVariables.DisplayCursorY.Add(p.y - 1);

                            DeviceInfo.DeviseType.Add(DeviseType.Display);
                            DeviceInfo.PhysicalMonitorHandles.Add(DDCInfoTemp.PhyMonitorIntptr);
                            DeviceInfo.ModelName.Add(strDeviceString);
                            DeviceInfo.SerialNumber.Add(seriesNumber);
                            DeviceInfo.ScreenIndex.Add(Screen.AllScreens[displayCount]);
                        }
                    }
                }

                // DLMiraList is added once per screen, whether or not the screen was listed. The
                // value is 1 only when the model name contains mb166b or mb165b in any letter
                // case, and an empty name gives 0.
                if (strDeviceString.ToLower().Contains("mb166b") || strDeviceString.ToLower().Contains("mb165b"))
                {
                    DisplayVariables.DLMiraList.Add(1);
                }
                else
                {
                    DisplayVariables.DLMiraList.Add(0);
                }

                // RotateList and DeviceList also gain one entry per screen whether or not it was
                // listed. Their positions therefore follow screens and clones, not DisplayList
                // entries.
                binding_item.DeviceFriendName = strDeviceString;
                binding_item.DeviceIndex = i;
                MainWindow.PresentMonitor.RotateList.Add(binding_item);

                // For a listed monitor, siMonitorNumber was already increased, so this text
                // matches its DisplayList entry. For an unlisted screen it repeats the previous
                // number, for example "1." followed by an empty name.
                DDCInfoTemp.DeviceFriendName = siMonitorNumber + "." + strDeviceString;
                MainWindow.PresentMonitor.DeviceList.Add(DDCInfoTemp);

                // Clone Support
                if (DisplayhandleCount > 1)
                {
                    // Handles each further physical monitor behind the same HMONITOR with the same
                    // steps as element 0, using its own handle. The centre point and the screen
                    // index stay those of the enclosing screen.
                    for (int j = 1; j < DisplayhandleCount; j++)
                    {
                        // DDCInfoTemp is reused. Only its handle and, further down, its friendly
                        // name change before it is added again.
                        DDCInfoTemp.PhyMonitorIntptr = physicalMonitorsArray[j].hPhysicalMonitor;

                        strDeviceString = "";

                        CapabilityString = GeCapability(DDCInfoTemp.PhyMonitorIntptr);

                        if (CapabilityString != null)
                        {
                            SetDisplaySupportFlag(CapabilityString, DDCInfoTemp.PhyMonitorIntptr);

                            InputSourceString = GetSupportInputSource(CapabilityString);

                            strDeviceString = SupportListParser(CapabilityString) ?? "";
                        }
                        else
                        {
                            Log.Information("[DisplayWidgetCenter::EnumDisplayDevice] Clone CapabilityString is null !!!");
                        }

                        if (strDeviceString != "")
                        {
                            siMonitorNumber += 1;
                            DisplayList.Add(siMonitorNumber.ToString() + "." + strDeviceString);

                            // The serial lookup still passes the screen's displayCount as its
                            // starting index.
                            string seriesNumber = FindSeriesNumber(strDeviceString, displayCount);

                            DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                            DisplayVariables.ToggleList.Add(DisplayVariables.IsOnlyFD);
                            DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                            DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                            DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                            DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                            DisplayVariables.InputSourceList.Add(InputSourceString);
                            DisplayVariables.TargetmodeEnableList.Add(false);

                            DisplayVariables.DisplayHandle.Add(physicalMonitorsArray[0].hPhysicalMonitor);
                            DisplayVariables.DisplayCursorX.Add((p.x) - 1);
                            DisplayVariables.DisplayCursorY.Add(p.y - 1);

                            DeviceInfo.DeviseType.Add(DeviseType.Display);
                            DeviceInfo.PhysicalMonitorHandles.Add(DDCInfoTemp.PhyMonitorIntptr);
                            DeviceInfo.ModelName.Add(binding_item.DeviceFriendName);
                            DeviceInfo.SerialNumber.Add(seriesNumber);
                            DeviceInfo.ScreenIndex.Add(Screen.AllScreens[displayCount]);
                        }
                        else
                        {
                            // A clone without a model name is not listed, but "Generic Pnp"
                            // becomes its name in RotateList and DeviceList.
                            strDeviceString = "Generic Pnp";
                        }

                        // Unlike the screen test above, this matches the shorter substrings mb166
                        // and mb165.
                        if (strDeviceString.ToLower().Contains("mb166") || strDeviceString.ToLower().Contains("mb165"))
                        {
                            DisplayVariables.DLMiraList.Add(1);
                        }
                        else
                        {
                            DisplayVariables.DLMiraList.Add(0);
                        }

                        binding_item.DeviceFriendName = strDeviceString;
                        binding_item.DeviceIndex = i;
                        MainWindow.PresentMonitor.RotateList.Add(binding_item);

                        DDCInfoTemp.DeviceFriendName = siMonitorNumber + "." + strDeviceString;
                        MainWindow.PresentMonitor.DeviceList.Add(DDCInfoTemp);
                    }
                }

                // i advances once per screen and never per clone.
                i++;
            }

            // This runs after the loop because it sets IsBRIVERIADisplay from EDID, which picks
            // the placeholder text when nothing was listed.
            CheckIsBRIVERIAMonitorExist();

            // With no listed monitor, a single placeholder entry keeps index 0 valid in
            // DisplayList and in the flag lists below, and isBRIVERIADisplayExist is cleared.
            // Before the copy, IsNewCrosshair and IsSupportGamePlusPosControl are forced false so
            // their placeholder entries read false.
            if (DisplayList.Count == 0)
            {
                if (DisplayVariables.IsBRIVERIADisplay)
                {
                    strDeviceString = "BRIVERIA Display";
                }
                else
                {
                    strDeviceString = "No Support Device";
                }
                DisplayList.Add(strDeviceString);
                DeviceStatus.isBRIVERIADisplayExist = false;
                DisplayVariables.IsNewCrosshair = false;
                DisplayVariables.IsSupportGamePlusPosControl = false;
                DisplayVariables.IsBRIVERIADisplayList.Add(DisplayVariables.IsBriveriaVCP);
                DisplayVariables.ToggleList.Add(DisplayVariables.IsOnlyFD);
                DisplayVariables.ASCRList.Add(DisplayVariables.IsSupportASCR);
                DisplayVariables.CrosshairTypeList.Add(DisplayVariables.IsNewCrosshair);
                DisplayVariables.SRGBTypeList.Add(DisplayVariables.IsSRGBCalibration);
                DisplayVariables.GamePlusPosControlList.Add(DisplayVariables.IsSupportGamePlusPosControl);
                DisplayVariables.TargetmodeEnableList.Add(false);
            }
            else
            {
                DeviceStatus.isBRIVERIADisplayExist = true;
            }
            // The same list object is stored and returned, so a change made through either
            // reference is seen through the other.
            DisplayVariables.DisplayList = DisplayList;
            return DisplayList;
        }

        /// <summary>
        /// Derives one monitor's feature flags from its capability text and writes them to
        /// DisplayVariables globals. Each call overwrites the previous monitor's values, so the
        /// caller must copy them into the per-monitor lists before probing the next monitor. A flag
        /// whose parser finds nothing or throws ends up false.
        /// </summary>
        private void SetDisplaySupportFlag(StringBuilder stringBuilder, IntPtr intPtr)
        {
            // Queries the vendor code on the given handle up to three times, with a Delay_Time
            // sleep before each attempt.
            DisplayVariables.IsBriveriaVCP = CheckIsBRIVERIAVendor(true, intPtr);

            DisplayVariables.IsNewCrosshair = false;
            DisplayVariables.IsNewCrosshair = CheckCrosshairType(stringBuilder);

            DisplayVariables.IsSRGBCalibration = false;
            DisplayVariables.IsSRGBCalibration = CheckSRGBType(stringBuilder);

            DisplayVariables.IsSupportGamePlusPosControl = false;
            DisplayVariables.IsSupportGamePlusPosControl = IsSupportGamePlusPosition(stringBuilder);

            // The net result equals the parser's return value. IsSupportASCR also sets IsOnlyFD as
            // a side effect, and EnumDisplayDevice copies that into ToggleList.
            DisplayVariables.IsSupportASCR = true;
            if (!IsSupportASCR(stringBuilder))
            {
                DisplayVariables.IsSupportASCR = false;
            }

            DisplayVariables.IsSupportOD = true;
            if (!IsSupportOD(stringBuilder))
            {
                DisplayVariables.IsSupportOD = false;
            }
        }

        /// <summary>
        /// Returns the monitor under the mouse cursor. With MONITOR_DEFAULTTONULL, the handle is
        /// zero when the cursor lies on no monitor. A failed GetCursorPos raises Win32Exception
        /// carrying the last Win32 error code.
        /// </summary>
        private static IntPtr GetCurrentMonitor()
        {
            DDCStructures.tagPOINT p;
            if (!DDCMethods.GetCursorPos(out p))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return DDCMethods.MonitorFromPoint(p, DDCStructures.MONITOR_DEFAULTTONULL);
        }

        /// <summary>
        /// Opens the physical monitors behind the monitor under the cursor and records their count
        /// in cloneCount. It throws Win32Exception when reading the cursor or fetching the handles
        /// fails, and cloneCount changes only after both succeed. The returned handles stay open
        /// until released, for example by passing cloneCount and this array to
        /// DestroyDisplayHandler.
        /// </summary>
        public DDCStructures.PHYSICAL_MONITOR[] GetTargetDisplayPhysicalMonitorsArray()
        {
            var monitorHandle = GetCurrentMonitor();

            uint count = 0;
            DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(monitorHandle, ref count);
            var physicalMonitorsArray = new DDCStructures.PHYSICAL_MONITOR[count];
            if (!DDCMethods.GetPhysicalMonitorsFromHMONITOR(monitorHandle, count, physicalMonitorsArray))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            cloneCount = count;
            return physicalMonitorsArray;
        }

        /// <summary>
        /// Returns the EDID serial for a model name, moving past serials already in
        /// DeviceInfo.SerialNumber. Example: the list holds S1, and EDID positions 0 and 2 carry
        /// this model with S1 and S2. Starting at index 0, the first search returns S1, which is
        /// already recorded, so index becomes 1 and a search from position 1 returns S2.
        /// </summary>
        private string FindSeriesNumber(string tempString, int index)
        {
            string result = GetSeriesNumberByDisplayName(tempString, index, false);
            // Only the repeat lookups inside the try are covered: a failure there yields an empty
            // serial and an error log. The first lookup above runs outside the try.
            try
            {
                foreach (string item in DeviceInfo.SerialNumber)
                {
                    if (result == item)
                    {
                        // Because the foreach keeps going after a replacement, a later recorded
                        // serial equal to the new result advances the index again. The order of
                        // the recorded serials therefore matters.
                        index += 1;
                        result = GetSeriesNumberByDisplayName(tempString, index, true);
                    }
                }
            }
            catch
            {
                result = "";
                Log.Error("[DisplayWidgetCenter::FindSeriesNumber] Error !!");
            }

            return result;
        }

        /// <summary>
        /// Scans the EDID list from position 0, or from index when isSearchNext is set. It returns
        /// the serial of the first monitor whose model name is contained in displayName, ignoring
        /// case, and returns an empty string when none matches. An index at or past the list length
        /// returns an empty string without scanning.
        /// </summary>
        private string GetSeriesNumberByDisplayName(string displayName, int index, bool isSearchNext)
        {
            List<MonitorInfo> monitors = MonitorInfo.GetAllMonitor();

            for (int j = isSearchNext ? index : 0; j < monitors.Count; j++)
            {
                if (displayName.ToUpper().Contains(monitors[j].GetModelName().ToUpper()))
                {
                    return monitors[j].GetSerialNumber();
                }
            }
            return "";
        }

        /// <summary>
        /// Looks only at EDID data. The scan stops at the first monitor whose upper-cased
        /// manufacturer ID contains AUS, and that monitor's model name goes into tempDisplayName.
        /// </summary>
        private void CheckIsBRIVERIAMonitorExist()
        {
            List<MonitorInfo> monitors = MonitorInfo.GetAllMonitor();

            DisplayVariables.IsBRIVERIADisplay = false;
            for (int i = 0; i < monitors.Count; i++)
            {
                Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAMonitorExist] ManufactureId: " + monitors[i].GetManufactureId().ToUpper());
                if (monitors[i].GetManufactureId().ToUpper().Contains("AUS"))
                {
                    DisplayVariables.IsBRIVERIADisplay = true;
                    tempDisplayName = monitors[i].GetModelName().ToUpper();
                    break;
                }
            }
        }


        //VCP_2.0 Support List Parser
        //string MCCSList = ex: (prot(monitor)type(LCD)model(PG49WCD)cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(03 04 05 06 07 08 09 0B) 16 18 1A 52 60(0F 11 1A) 62 72(50 78 96) 86(02 0B) 8A 8D(01 02) AC AE B2 B6 C6 C8 CC(01 02 03 04 05 06 07 08 09 0A 0C 0D 11 12 14 1A 1E 1F 23 30 31) D6(01 05) DC(03 0B 0D 0E 11 12 13 14 20) DF E2(00 01 02 03 04 05) e3(07 08 09 0a 0b 0c) E4(00 01) E6(00 01) E8(01 02 03 04 05 06 07 08) E9(00 01) EA(00 01) EB(00 01) EC(00 06 07 08 09 0A 0B) EE(00 1E 28 32 3C 5A) EF(00 01 02 03 FF) F0(00 01 02 03 04) F2(01 02) F6(00 01 02) WC(FF) FC(87FF) FD(00FD) FF)mswhql(1)asset_eep(40)mccs_ver(2.5))
        private string SupportListParser(StringBuilder MCCSList)
        {
            // Returns the text between "model" and "cmds" with its brackets removed. For
            // "(prot(monitor)type(LCD)model(PG49WCD)cmds(01 02)", splitting on the two keywords
            // gives "(prot(monitor)type(LCD)", "(PG49WCD)" and "(01 02)"; splitting part [1] on
            // the brackets leaves "PG49WCD".
            string tempString = MCCSList.ToString();

            // With no "model" keyword the split yields one part, so [1] throws. The catch logs the
            // error and returns null, which EnumDisplayDevice turns into an empty name.
            try
            {
                //Show model name example : PG49WCD
                return tempString.Split(new[] { "model", "cmds" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] { "(", ")" }, StringSplitOptions.RemoveEmptyEntries)[0];
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SupportListParser] Error !");
                return null;
            }

        }

        /// <summary>
        /// Reads the value list of the E3 group and returns true when it contains 07 or 0c. For
        /// "e2(01) e3(07 0a) e4(00)", splitting on "e3(" and ") e4" makes part [1] "07 0a", and the
        /// bracket split keeps "07 0a", so the result is true. With no e3( group, index [1] throws
        /// and the catch returns false.
        /// </summary>
        private bool CheckCrosshairType(StringBuilder MCCSList)
        {
            bool CrosshairType;

            string tempString = MCCSList.ToString();

            try
            {
                // Lowercasing lets the lower-case split keys match E3( and ) E4 in whatever case
                // the monitor reports them.
                tempString = tempString.ToLower();
                // When ") e4" does not follow the group, part [1] runs to the end of the text, and
                // the bracket split still cuts it at the next bracket. For example, "e3(0b)
                // e5(01)" yields "0b".
                string[] tempStringFindSupportCrosshairType = tempString.Split(new[] { "e3(", ") e4" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] { "(", ")" }, StringSplitOptions.RemoveEmptyEntries);

                Log.Information("[DisplayWidgetCenter::CheckCrosshairType] Support Crosshair: " + tempStringFindSupportCrosshairType[0].ToString());

                string seriesName = tempStringFindSupportCrosshairType[0];

                Log.Information("[DisplayWidgetCenter::CheckCrosshairType] seriesName: " + seriesName.ToString());

                // These are substring tests on the whole space-separated list, so 07 or 0c
                // anywhere in it counts. For example, "00 0c" gives true.
                if (seriesName.Contains("07") || seriesName.Contains("0c") || seriesName.Contains("0C"))
                {
                    CrosshairType = true;
                }
                else
                {
                    CrosshairType = false;
                }

                return CrosshairType;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::CheckCrosshairType] Error !! ");
                return false;
            }
        }

        /// <summary>
        /// Returns true when the last dc(...) group in the lowercased text contains 0a, because
        /// each match overwrites seriesName. For example, "dc(01 0a)" gives true and "dc(01 02)"
        /// gives false. With no match, seriesName stays empty and the result is false.
        /// </summary>
        private bool CheckSRGBType(StringBuilder MCCSList)
        {
            bool isSRGB = false;
            string seriesName = "";

            string tempString = MCCSList.ToString();
            try
            {
                tempString = tempString.ToLower();
                // The group captures everything between dc( and the first closing bracket. Because
                // the text is lowercased first, an upper-case DC( in the reply matches too.
                string pattern = @"dc\(([^)]*)\)";

                foreach (Match match in Regex.Matches(tempString, pattern))
                {
                    seriesName = match.Groups[1].Value;
                }

                if (seriesName.Contains("0a"))
                {
                    isSRGB = true;
                }

                Log.Information("[DisplayWidgetCenter::CheckSRGBType] End: " + seriesName);

                return isSRGB;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::CheckSRGBType] Error !! ");
                return false;
            }
        }

        private string GetSupportInputSource(StringBuilder MCCSList)
        {
            // ex: 60(01 03) means support dp and hdmi2.0
            try
            {
                // Takes the text after the first "60(" up to the next ")": "60(0F 11 1A) 62" gives
                // "0F 11 1A". The key is case-sensitive, and a missing key makes [1] throw, which
                // returns an empty string.
                return MCCSList.ToString().Split(new[] { "60(" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] { ")" }, StringSplitOptions.RemoveEmptyEntries)[0];
            }
            catch
            {
                return "";
            }
        }

        //Search VCP List 0xE8 for GamePlus Position Control
        //GamePlus Position Control in E8, skip the search FE, because M27 doesn't support          //D12040110 GamePlusPosition
        private bool IsSupportGamePlusPosition(StringBuilder MCCSList)
        {
            // Needs the upper-case key "E8(". The values up to the first ")" are checked, and FE
            // in either case gives false. For example, "E8(01 02)" gives true and "E8(01 FE)"
            // gives false. A reply without E8( throws at [1] and gives false.
            try
            {
                string[] list = MCCSList.ToString().Split(new[] { "E8(" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] { ")" }, StringSplitOptions.RemoveEmptyEntries);
                if (list[0].Contains("FE") || list[0].Contains("fe"))
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets IsOnlyFD first, then looks for an FD( group that holds only hex digits. When one is
        /// found, IsOnlyFD is cleared and bit 1 (mask 0b10) decides: one byte tests that byte, two
        /// or more test the second. FD(02) gives [0x02], so true; FD(0102) gives [0x01, 0x02], so
        /// true; FD(0100) gives false. With no such group it returns false and leaves IsOnlyFD as
        /// IsSupport0xFD set it.
        /// </summary>
        private bool IsSupportASCR(StringBuilder MCCSList)
        {
            try
            {
                DisplayVariables.IsOnlyFD = IsSupport0xFD(MCCSList);

                // 正則表達式模式
                string pattern = @"FD\(([0-9A-Fa-f]+)\)";
                // The pattern allows no spaces inside the brackets and matches FD only in upper
                // case.
                Match match = Regex.Match(MCCSList.ToString(), pattern);

                if (match.Success)
                {
                    DisplayVariables.IsOnlyFD = false;
                    string hexValues = match.Groups[1].Value;
                    // An odd number of digits makes the last Substring throw, and the catch
                    // returns false with IsOnlyFD already cleared. A single digit such as FD(2)
                    // gives an empty array and throws the same way.
                    byte[] bytes = HexStringToByteArray(hexValues);

                    bool bitSet = false;

                    if (bytes.Length == 1)
                    {
                        bitSet = (bytes[0] & 0b00000010) != 0;
                    }
                    else if (bytes.Length >= 2)
                    {
                        bitSet = (bytes[1] & 0b00000010) != 0;
                    }

                    return bitSet;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns each pair of hex digits into one byte: "0A1B" gives [0x0A, 0x1B], and an empty
        /// string gives an empty array. An odd length throws ArgumentOutOfRangeException on the
        /// last pair, and a non-hex digit throws FormatException, so callers must catch these.
        /// </summary>
        private byte[] HexStringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        /// <summary>
        /// The brackets in this pattern form a capture group, not literal brackets, so it matches
        /// FC, then FD somewhere later, then FF after that. The greedy .* runs the group from the
        /// first FC to the last FF that follows an FD. In "FC(87FF) FD(00FD) FF)" the group is
        /// "(87FF) FD(00FD) ". The match is case-sensitive.
        /// </summary>
        private bool IsSupport0xFD(StringBuilder MCCSList)
        {
            try
            {
                string input = MCCSList.ToString();
                Regex re = new Regex("FC(.*FD.*)FF");

                Match mc = re.Match(input);

                return mc.Success && mc.Groups.Count > 1 && mc.Groups[1].Value.Contains("FD");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when E0 appears anywhere before a later E1 on the same line, matched
        /// case-sensitively. For example, "E0(00 01) E1(00 01)" gives true.
        /// </summary>
        private bool IsSupportOD(StringBuilder MCCSList)
        {
            try
            {
                string input = MCCSList.ToString();
                Regex re = new Regex("E0.*E1");

                Match mc = re.Match(input);
                return mc.Success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the monitor's capability string when the vendor check passes or
        /// MainWindow.IsDebugMode is set, and otherwise returns null. The vendor check costs up to
        /// three Delay_Time sleeps, and one more sleep precedes the length query. A successful
        /// length query marks the monitor as vendor, so in debug mode a non-vendor monitor keeps
        /// its string. Only that path clears IsNewCrosshair when the string is withheld.
        /// </summary>
        private StringBuilder GeCapability(IntPtr ptr)
        {
            int iCapability_length = 0;
            StringBuilder CapabilityString = null;

            bool IsBriveriaVendor = CheckIsBRIVERIAVendor(true, ptr);

            if (IsBriveriaVendor || MainWindow.IsDebugMode)
            {
                iCapability_length = 0;

                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                bool success = DDCMethods.GetCapabilitiesStringLength(ptr, ref iCapability_length);

                Log.Information("[DisplayWidgetCenter::GeCapability] IsBRIVERIAVendor, SupportListLength: " + iCapability_length.ToString());

                if (success)
                {
                    // The length the monitor reports sets the capacity of the buffer that receives
                    // the reply.
                    StringBuilder capabilitiesString = new StringBuilder(iCapability_length);
                    DDCMethods.CapabilitiesRequestAndCapabilitiesReply(ptr, capabilitiesString, iCapability_length);
                    CapabilityString = capabilitiesString;

                    IsBriveriaVendor = true;

                    Log.Information("[DisplayWidgetCenter::GeCapability] Capability: " + CapabilityString?.ToString());
                }
            }

            if (!IsBriveriaVendor)
            {
                CapabilityString = null;
                DisplayVariables.IsNewCrosshair = false;
                Log.Information("[DisplayWidgetCenter::GeCapability] Not BRIVERIAVendor !!");
            }

            return CapabilityString;
        }

        //Display Status check use or not
        public bool CheckDisplaySupportStatus()
        {

            // Probes the currently selected monitor, MainWindow.PresentMonitor.ptr, not a handle
            // passed in. For a vendor monitor it reads the VCP version up to three times, stopping
            // at version 2; each other result sets IsNewVCP false and reads the firmware version.
            // It then sets IsPowerSavingMode from the power status, where 1 means true, and
            // returns true. Otherwise it clears IsNewCrosshair and returns false.
            uint iPowerStatus = 0, iPowerSetting = 0;
            uint iVCPVersion = 0, iVCPBinding = 0;
            uint iFWVendorCode = 0, iFWVersion = 0;

            if (CheckIsBRIVERIAVendor(false, IntPtr.Zero))
            {
                for (int i = 0; i < 3; i++)
                {
                    // IsNewVCP is passed by ref, but it is overwritten from iVCPVersion on every
                    // attempt, so only the version number decides it.
                    vcpAPI.GetVCPVersion(MainWindow.PresentMonitor.ptr, ref iVCPVersion, ref iVCPBinding, ref DisplayVariables.IsNewVCP);
                    // Displays which support VCP 2.0 are newer than 2021.    
                    if (iVCPVersion == 2)
                    {
                        DisplayVariables.IsNewVCP = true;
                        Log.Information("[DisplayWidgetCenter::CheckDisplaySupporStatus] Is BRIVERIA_VCP2.0 !!");
                        break;
                    }
                    else
                    {
                        DisplayVariables.IsNewVCP = false;
                        Log.Information("[DisplayWidgetCenter::CheckDisplaySupporStatus] Is BRIVERIA_VCP1.0 !!");
                        vcpAPI.GetFWVersion(MainWindow.PresentMonitor.ptr, ref iFWVendorCode, ref iFWVersion);//FW_DDI 
                    }
                }

                vcpAPI.GetPowerSaving(MainWindow.PresentMonitor.ptr, ref iPowerStatus, ref iPowerSetting);
                if (iPowerStatus == 1)
                {
                    DisplayVariables.IsPowerSavingMode = true;
                }
                else
                {
                    DisplayVariables.IsPowerSavingMode = false;
                }

                return true;
            }

            DisplayVariables.IsNewCrosshair = false;
            Log.Information("[DisplayWidgetCenter::CheckDisplaySupporStatus] No Support ! ");
            return false;
        }

        /// <summary>
        /// Asks for the vendor code up to three times and returns true on the first code that
        /// vcpAPI.IsBRIVERIAVendor accepts. When isInputPtr is true the query uses ptr; when false,
        /// ptr is ignored and MainWindow.PresentMonitor.ptr is used. Each attempt sleeps Delay_Time
        /// first, so a non-vendor monitor costs three sleeps and three queries before false is
        /// returned.
        /// </summary>
        public bool CheckIsBRIVERIAVendor(bool isInputPtr, IntPtr ptr)
        {
            uint iVendorCode = 0, iHwVersion = 0;
            for (int i = 0; i < 3; i++)
            {
                System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                if (isInputPtr)
                {
                    vcpAPI.GetMonitorSupport(ptr, ref iVendorCode, ref iHwVersion);
                    Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Ptr: " + ptr.ToString() + " VendorCode: " + iVendorCode.ToString() + " Retry Count: " + i.ToString());
                }
                else
                {
                    vcpAPI.GetMonitorSupport(MainWindow.PresentMonitor.ptr, ref iVendorCode, ref iHwVersion);
                    Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Monitor_Ptr: " + MainWindow.PresentMonitor.ptr.ToString() + " VendorCode: " + iVendorCode.ToString() + " Retry Count: " + i.ToString());
                }

                if (vcpAPI.IsBRIVERIAVendor(iVendorCode))
                {
                    Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Is BRIVERIAVendor: " + iVendorCode.ToString());
                    return true;
                }
            }

            Log.Information("[DisplayWidgetCenter::CheckIsBRIVERIAVendor] Not BRIVERIAVendor: " + iVendorCode.ToString());
            return false;
        }


        // D5232004 Support multiple monitors
        public bool DestroyDisplayHandler(uint pdwNumberOfPhysicalMonitors, DDCStructures.PHYSICAL_MONITOR[] pPhysicalMonitorArray)
        {
            // Releases the physical monitor handles in the array and returns the platform call's
            // success flag. The count should match the array's contents, for example cloneCount
            // together with the array from GetTargetDisplayPhysicalMonitorsArray.
            return DDCMethods.DestroyPhysicalMonitors(pdwNumberOfPhysicalMonitors, pPhysicalMonitorArray);
        }

        public void DestoryDisplayHandlerProcess()
        {
            // Gathers every handle in MainWindow.PresentMonitor.DeviceList (one per screen and
            // clone from the last EnumDisplayDevice pass) and releases them in one call. It must
            // run before the next EnumDisplayDevice, which clears DeviceList and with it the only
            // record of these handles here.
            var physicalMonitorsArray = new DDCStructures.PHYSICAL_MONITOR[MainWindow.PresentMonitor.DeviceList.Count];

            for (int i = 0; i < MainWindow.PresentMonitor.DeviceList.Count; i++)
            {
                physicalMonitorsArray[i].hPhysicalMonitor = MainWindow.PresentMonitor.DeviceList[i].PhyMonitorIntptr;
                physicalMonitorsArray[i].szPhysicalMonitorDescription = "Generic PnP Monitor";
            }
            DestroyDisplayHandler((uint)physicalMonitorsArray.Length, physicalMonitorsArray);
        }

        public void GetAllDisplayData()
        {
            // Writes diagnostic details for every screen to the log and changes nothing. It logs
            // the screen geometry, then the first display device attached to the screen's adapter
            // name (device index 0), then the current mode, read with mode number -1, which Win32
            // defines as the current settings. Each section is logged only when its call succeeds.
            foreach (var item in Screen.AllScreens)
            {
                Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Device Name: " + item.DeviceName);
                Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Bounds: " + item.Bounds.ToString());
                Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Working Area: " + item.WorkingArea.ToString());
                Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Screen Primary: " + item.Primary.ToString());

                Log.Information(" ");

                DISPLAY_DEVICE d = new DISPLAY_DEVICE();
                // cb must hold the structure size before EnumDisplayDevices is called, since the
                // Win32 call reads it to know the layout.
                d.cb = Marshal.SizeOf(d);

                DEVMODE dm = new DEVMODE();

                if (APIWrapper.EnumDisplayDevices(item.DeviceName, 0, ref d, 0))
                {
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device Name: " + d.DeviceName);
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device String: " + d.DeviceString);
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device ID: " + d.DeviceID.ToString());
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] Display Device Key: " + d.DeviceKey.ToString());
                    Log.Information(" ");
                }
                if (ScreenRotate.APIWrapper.EnumDisplaySettings(item.DeviceName, -1, ref dm) != 0)
                {
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmDeviceName: " + dm.dmDeviceName.ToString());
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmDisplayFrequency: " + dm.dmDisplayFrequency.ToString());
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmPelsWidth: " + dm.dmPelsWidth.ToString());
                    Log.Information("[DisplayWidgetCenter::GetAllDisplayData] dmPelsHeight: " + dm.dmPelsHeight.ToString());
                }
            }
        }

        public DEVMODE GetDisplayData(Screen screen)
        {
            // Runs the same two lookups as GetAllDisplayData for one screen and returns the
            // DEVMODE. When EnumDisplaySettings fails, the returned value is the DEVMODE as
            // constructed here.
            DISPLAY_DEVICE dc = new DISPLAY_DEVICE();
            dc.cb = Marshal.SizeOf(dc);

            DEVMODE dm = new DEVMODE();

            if (APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref dc, 0))
            {
                Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device Name: " + dc.DeviceName);
                Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device String: " + dc.DeviceString);
                Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device ID: " + dc.DeviceID.ToString());
                Log.Information("[DisplayWidgetCenter::GetDisplayData] Display Device Key: " + dc.DeviceKey.ToString());
                Log.Information(" ");
            }
            if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, -1, ref dm) != 0)
            {
                Log.Information("[DisplayWidgetCenter::GetDisplayData] dmDeviceName: " + dm.dmDeviceName.ToString());
                Log.Information("[DisplayWidgetCenter::GetDisplayData] dmDisplayFrequency: " + dm.dmDisplayFrequency.ToString());
                Log.Information("[DisplayWidgetCenter::GetDisplayData] dmPelsWidth: " + dm.dmPelsWidth.ToString());
                Log.Information("[DisplayWidgetCenter::GetDisplayData] dmPelsHeight: " + dm.dmPelsHeight.ToString());
            }

            return dm;

        }

        public void RotateDisplay(Screen screen, Orientations Orientation)
        {
            // Changes one screen's orientation. It reads the current mode, swaps width and height
            // when the parity test below is odd, writes the new orientation, and applies the
            // result.
            DISPLAY_DEVICE dc = new DISPLAY_DEVICE();
            dc.cb = Marshal.SizeOf(dc);

            DEVMODE dm = new DEVMODE();

            if (APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref dc, 0))
            {
                Log.Information("[DisplayWidgetCenter::RotateDisplay] EnumDisplayDevices Fail");
            }


            if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, -1, ref dm) != 0)
            {
                // An odd sum of the current orientation and the requested enum's integer value
                // swaps the sizes. For example, current 0 with a value of 1 gives 1 % 2 == 1, so
                // 2560x1440 becomes 1440x2560.
                if (((int)dm.dmDisplayOrientation + (int)Orientation) % 2 == 1)
                {
                    int temp = dm.dmPelsHeight;
                    dm.dmPelsHeight = dm.dmPelsWidth;
                    dm.dmPelsWidth = temp;
                }
                // The switch maps the four enum members to the 0–3 values DEVMODE stores. Any
                // other value leaves dmDisplayOrientation as read.
                switch (Orientation)
                {
                    case Orientations.DEGREES_CW_0: dm.dmDisplayOrientation = 0; break;
                    case Orientations.DEGREES_CW_90: dm.dmDisplayOrientation = 1; break;
                    case Orientations.DEGREES_CW_180: dm.dmDisplayOrientation = 2; break;
                    case Orientations.DEGREES_CW_270: dm.dmDisplayOrientation = 3; break;
                }

                // CDS_UPDATEREGISTRY applies the mode now and also records it in the registry so
                // it persists.
                ScreenRotate.APIWrapper.ChangeDisplaySettingsEx(screen.DeviceName, ref dm, IntPtr.Zero,
                    DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
            }
            else
            {
                Log.Information("[DisplayWidgetCenter::RotateDisplay] EnumDisplaySettings Fail");
            }

        }

    }
}
