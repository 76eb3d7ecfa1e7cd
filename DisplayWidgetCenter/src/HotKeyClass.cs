/*
 * Turns global key presses into monitor adjustments. A keyboard hook raises KeyBoardHook_KeyDown,
 * and CompareHotkey reloads the saved bindings from hotkey.json and matches the pressed key code
 * and modifier flags. It then either opens the on-screen menu or steps one setting. A matched
 * hotkey first refreshes the physical monitors of the target display. Routing then checks, by the
 * screen under the cursor and the current clone index, whether the target model is exactly "R1",
 * and sends the change either through VCPAPI on the monitor handle or as a queued, one-at-a-time
 * AirVisionDeviceManager command. Stepped values are cached for one second per route, screen,
 * clone and setting, and the static methods load, migrate, complete and save the JSON list of
 * HotKeyClass entries.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Screen = System.Windows.Forms.Screen;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// HotKeyClass
    /// 1. Keyboard Event - Read hotkey.json, send VCP message to the target monitor
    /// </summary>
    public class HotKeyClass
    {
        /// <summary>
        /// Field initializers run for every instance, including each entry built by
        /// BuildDefaultHotKeyList or by JsonSerializer. Only the instance whose KeyBoardHookInitial
        /// subscribed to this hook receives key events.
        /// </summary>
        KeyBoardHook keyBoardHook = new KeyBoardHook();

        private VCPAPI vcpAPI = new VCPAPI();
        private DisplayManager displayManager = new DisplayManager();

        private Key currentKey;
        private Key previousKey;

        private int currentKeyCode;
        private int previousKeyCode;

        private bool ctrlPressed;
        private bool altPressed;
        private bool shiftPressed;

        /// <summary>
        /// Replaced by a fresh LoadHotKeys result on every key press, so edits saved to hotkey.json
        /// take effect on the next press without restarting the hook.
        /// </summary>
        private List<HotKeyClass> userList; // Create HotKey File
        /// <summary>
        /// Refreshed by GetTargetPhysicalMonitors before a matched hotkey acts. In clone mode the
        /// first Math.Min(handler.Length, targetGroupCount) entries are the monitors that repeated
        /// EZOSD presses cycle through.
        /// </summary>
        private DDCStructures.PHYSICAL_MONITOR[] handler;  // Store physical monitors user selected
        /// <summary>
        /// Set when the on-screen menu is shown and reused by the Ctrl+arrow keys and by gamepad
        /// OSD instructions, so navigation reaches the monitor where the menu was opened. It stays
        /// IntPtr.Zero until a menu has been shown.
        /// </summary>
        private IntPtr targetHandler; // Used to store the selected monitor and display OSD, control ASC CR,setting
        /// <summary>
        /// Copied from displayManager.cloneCount. A value of 2 or more switches every target lookup
        /// to the clone-index logic; 0 or 1 means the first handle is used.
        /// </summary>
        private uint targetGroupCount = 0;
        /// <summary>
        /// Last nonzero PxP mode read from the monitor within the legal range, written back when
        /// the PIPPBP hotkey turns the mode on again. It starts at 1 so the first switch-on has a
        /// mode to restore.
        /// </summary>
        private uint PIPPBPEnableMode = 1;

        /// <summary>
        /// Screen device name mapped to the model names on that screen, in DeviceInfo order. The
        /// position in each list is treated as the clone index, and lookups ignore case.
        /// </summary>
        private readonly Dictionary<string, List<string>> modelsByScreenDeviceName =
            new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly object r1CacheLock = new object();
        /// <summary>
        /// MinValue makes the first RefreshR1RoutingCacheIfNeeded call see an age far above the
        /// refresh interval and rebuild.
        /// </summary>
        private DateTime r1CacheLastUpdateUtc = DateTime.MinValue;
        /// <summary>
        /// -1 never equals a real pair count, which also forces the first rebuild.
        /// </summary>
        private int cachedPairCount = -1;
        private bool hasAnyR1DeviceCached = false;
        /// <summary>
        /// Kept across presses so that each EZOSD press in clone mode can advance to the next
        /// clone. Several methods clamp it into 0..cloneTargetCount-1 before use because the
        /// monitor count can shrink between presses.
        /// </summary>
        private int currentCloneTargetIndex = 0;
        /// <summary>
        /// Count 1 lets only one queued R1 command run at a time, so a read-modify-write of one
        /// press finishes before the next starts.
        /// </summary>
        private readonly SemaphoreSlim airVisionHotKeySemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the value last written for a key built by BuildHotKeyValueCacheKey; entries older
        /// than HotKeyValueCacheTtlMs are dropped when read.
        /// </summary>
        private readonly Dictionary<string, HotKeyValueCacheEntry> hotKeyValueCache =
            new Dictionary<string, HotKeyValueCacheEntry>(StringComparer.OrdinalIgnoreCase);
        private readonly object hotKeyValueCacheLock = new object();
        /// <summary>
        /// The model-to-screen map is rebuilt when it is older than this many milliseconds or when
        /// the DeviceInfo pair count has changed.
        /// </summary>
        private const int R1CacheRefreshIntervalMs = 800;
        /// <summary>
        /// A press within 1000 ms of the last successful write starts from the cached value, which
        /// skips the device read and both of its sleeps.
        /// </summary>
        private const int HotKeyValueCacheTtlMs = 1000;

        /// <summary>
        /// Ascending table of five levels. ApplyGammaStep moves one entry per press and clamps the
        /// index to 0..4 instead of doing arithmetic on the raw value.
        /// </summary>
        private static readonly uint[] GammaLevels = { 0x5000, 0x6400, 0x7800, 0x8C00, 0xA000 };

        /// <summary>
        /// These signatures match the VCPAPI getters and setters, so method groups such as
        /// vcpAPI.GetContrast can be passed into the shared increment code.
        /// </summary>
        private delegate bool GetVcpValueDelegate(IntPtr ptr, ref uint currentValue, ref uint maxValue);
        private delegate bool SetVcpValueDelegate(IntPtr ptr, uint value);

        /// <summary>
        /// A cached reading: the value last written, the max it was clamped against, and the UTC
        /// time used for the TTL check.
        /// </summary>
        private sealed class HotKeyValueCacheEntry
        {
            public int CurrentValue { get; set; }
            public int MaxValue { get; set; }
            public DateTime UpdatedUtc { get; set; }
        }


        /// <summary>
        /// Static and shared by all instances. LoadHotKeys resets it to false and CreateHotKeyFile
        /// sets it to true, so after a LoadHotKeys call it tells whether that call wrote a default
        /// file.
        /// </summary>
        public static bool IsFirstTimeCreateJsonFile = false;

        /// <summary>
        /// HotKeyClass Constructor
        /// </summary>
        public HotKeyClass()
        {

        }
        /// <summary>
        /// Create HotKeyClass Variables
        /// </summary>
        public HotKeyGroup HotKeyId { get; set; }
        public string IdName { get; set; }
        public bool KeyEnable { get; set; }

        /// <summary>
        /// The plus binding raises a setting and the minus binding lowers it. Matching uses only
        /// the Ctrl, Alt and Shift flags and the key code; KeySetString is display text. The key
        /// code is the Windows Forms Keys value, for example 48 for the 0 key in the default EZOSD
        /// entry.
        /// </summary>
        public string PlusKeySetString { get; set; }
        public bool PlusCtrlStatus { get; set; }
        public bool PlusAltStatus { get; set; }
        public bool PlusShiftStatus { get; set; }
        public int PlusKeyCode { get; set; }

        public string MinusKeySetString { get; set; }
        public bool MinusCtrlStatus { get; set; }
        public bool MinusAltStatus { get; set; }
        public bool MinusShiftStatus { get; set; }
        public int MinusKeyCode { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hotkeyId"></param>
        /// <param name="idName"></param>
        /// <param name="keyEnable"></param>
        /// <param name="plusKeySetString"></param>
        /// <param name="plusCtrlStatus"></param>
        /// <param name="plusAltStatus"></param>
        /// <param name="plusShiftStatus"></param>
        /// <param name="plusKeyCode"></param>
        /// <param name="minusKeySetString"></param>
        /// <param name="minusCtrlStatus"></param>
        /// <param name="minusAltStatus"></param>
        /// <param name="minusShiftStatus"></param>
        /// <param name="minusKeyCode"></param>
        public HotKeyClass(HotKeyGroup hotkeyId, string idName, bool keyEnable,
            string plusKeySetString, bool plusCtrlStatus, bool plusAltStatus, bool plusShiftStatus, int plusKeyCode,
            string minusKeySetString, bool minusCtrlStatus, bool minusAltStatus, bool minusShiftStatus, int minusKeyCode)
        {
            // Values are stored as given without validation. An entry with key code 0 and no
            // modifiers matches only a key whose code is 0, and only if KeyEnable is true.
            HotKeyId = hotkeyId;
            IdName = idName;
            KeyEnable = keyEnable;
            PlusKeySetString = plusKeySetString;
            PlusCtrlStatus = plusCtrlStatus;
            PlusAltStatus = plusAltStatus;
            PlusShiftStatus = plusShiftStatus;
            PlusKeyCode = plusKeyCode;
            MinusKeySetString = minusKeySetString;
            MinusCtrlStatus = minusCtrlStatus;
            MinusAltStatus = minusAltStatus;
            MinusShiftStatus = minusShiftStatus;
            MinusKeyCode = minusKeyCode;
        }
        /// <summary>
        /// Get & Check HotKey File
        /// </summary>
        /// <returns></returns>
        private static string GetHotKeyFilePath()
        {
            // The older location is relative to the process working directory, so it depends on
            // how the program was started.
            string hotKeyFolder = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "HotKey");
            string jsonFilePath = System.IO.Path.Combine(hotKeyFolder, "hotkey.json");

            string programDataHotKeyFolder = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "HotKey");
            string programDataJsonPath = System.IO.Path.Combine(programDataHotKeyFolder, "hotkey.json");

            // A failure here is only logged; the later File.Copy or write then fails too and logs
            // through its own catch.
            if (!Directory.Exists(programDataHotKeyFolder))
            {
                try
                {
                    Directory.CreateDirectory(programDataHotKeyFolder);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetHotKeyFilePath] CreateDirectory Error: {ex.ToString()}");
                }
            }

            // Once the program-data copy exists it is used, and the working-directory file is
            // never copied again.
            if (File.Exists(programDataJsonPath))
            {
                return programDataJsonPath;
            }

            if (File.Exists(jsonFilePath))
            {
                try
                {
                    // Overwrite is true, but this line is reached only when the target does not
                    // exist yet.
                    File.Copy(jsonFilePath, programDataJsonPath, true);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetHotKeyFilePath] Copy Error: {ex.ToString()}");
                }
            }

            // The returned path may not exist, for example when neither file was found; callers
            // check File.Exists and create defaults.
            return programDataJsonPath;
        }
        /// <summary>
        /// Create HotKey File
        /// </summary>
        /// <returns></returns>
        private static List<HotKeyClass> CreateHotKeyFile()
        {
            // Sets the flag before saving, so IsFirstTimeCreateJsonFile is true even if
            // SaveHotKeySettings fails and only logs.
            List<HotKeyClass> list = BuildDefaultHotKeyList();
            IsFirstTimeCreateJsonFile = true;
            SaveHotKeySettings(list);
            return list;
        }

        private static List<HotKeyClass> BuildDefaultHotKeyList()
        {
            // Thirteen entries, one per HotKeyGroup used here, and all disabled. Only EZOSD
            // carries a binding (Ctrl+Alt with key code 48); the others have empty text and key
            // code 0 until the user assigns keys.
            return new List<HotKeyClass>
            {
                new HotKeyClass(HotKeyGroup.EZOSD, "EZOSD", false, "Ctrl + Alt + 0", true , true , false , 48 , "" , false , false , false ,0),
                new HotKeyClass(HotKeyGroup.Brightness, "Brightness", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Contrast, "Contrast", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.OD, "OD", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.BlueLightFilter, "BLF", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.ShadowBoost, "ShadowBoost", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.ASCR, "ASCR", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Saturation, "Saturation", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.PIPPBP, "PIPPBP", false, "", false, false, false, 0 , "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.KVM, "KVM", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Volume, "Volume", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Sharpness, "Sharpness", false, "", false, false, false, 0, "", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Gamma, "Gamma", false, "", false, false, false, 0, "", false, false, false, 0)
            };
        }
        /// <summary>
        /// Ensure built-in hotkey groups exist after reading older saved files.
        /// This is additive only: saved user bindings are preserved.
        /// </summary>
        private static bool EnsureAllHotKeyGroupsExist(List<HotKeyClass> hotkeyList)
        {
            bool hasAddedGroup = false;
            // Matches on HotKeyId only, so a saved entry keeps its bindings and enable flag. A
            // missing group is appended to the end with its default, disabled values.
            foreach (HotKeyClass defaultEntry in BuildDefaultHotKeyList())
            {
                bool exists = hotkeyList.Exists(mode => mode.HotKeyId == defaultEntry.HotKeyId);
                if (!exists)
                {
                    hotkeyList.Add(defaultEntry);
                    hasAddedGroup = true;
                }
            }

            return hasAddedGroup;
        }
        /// <summary>
        /// Load settings from JSON file.
        /// </summary>
        public static List<HotKeyClass> LoadHotKeys()
        {
            List<HotKeyClass> hotkeyList = new List<HotKeyClass>();
            try
            {
                string path = GetHotKeyFilePath();
                // Reset before the existence check so the flag reports only what this call did.
                IsFirstTimeCreateJsonFile = false;
                if (File.Exists(path) == false)
                {
                    CreateHotKeyFile();
                }

                string jsonString = File.ReadAllText(path);

                // Serializing a null list produces the text "null"; such a file is replaced by
                // defaults instead of deserializing to null.
                if (jsonString == "null")
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    CreateHotKeyFile();
                    jsonString = File.ReadAllText(path);
                }

                // JsonSerializer builds entries through the public parameterless constructor and
                // sets the public properties; property names must match those in the file.
                hotkeyList = JsonSerializer.Deserialize<List<HotKeyClass>>(jsonString);
                // The file is rewritten only when groups were added, so an up-to-date file is not
                // touched on every key press.
                if (hotkeyList != null && EnsureAllHotKeyGroupsExist(hotkeyList))
                {
                    SaveHotKeySettings(hotkeyList);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadHotKeys] Error: {ex.ToString()}");
            }

            // On an exception the caller gets whatever was assigned before the failure, usually
            // the empty list from the start, so no hotkey matches.
            return hotkeyList;
        }
        /// <summary>
        /// Saves the specified hotkey list.
        /// </summary>
        /// <param name="hotkeyList">The hotkey list.</param>
        public static void SaveHotKeySettings(List<HotKeyClass> hotkeyList)
        {
            // The whole list is written in one call and replaces the file, so the caller must pass
            // every entry, not only the changed ones.
            string path = GetHotKeyFilePath();
            try
            {
                string jsonString = JsonSerializer.Serialize(hotkeyList);
                File.WriteAllText(path, jsonString);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SaveHotKeySettings] Error: {ex.ToString()}");
            }
        }
        // Ini KeyBoardHook and trigger event
        public void KeyBoardHookInitial()
        {
            // Must run before SetHookStart for key presses to reach CompareHotkey. Calling it
            // twice subscribes twice, and each press is then handled twice.
            keyBoardHook.KeyDownEvent += new System.Windows.Forms.KeyEventHandler(KeyBoardHook_KeyDown);
        }
        // Start MouseWheel and KeyBoard Hook from Mainwindow
        public void SetHookStart()
        {
            keyBoardHook.HotKeyStart();
        }
        // Stop MouseWheel and KeyBoard Hook from Mainwindow
        public void SetHookStop()
        {
            keyBoardHook.HotKeyStop();
        }
        // Is EZOSD Active from Mainwindow
        public void SetEZOSDArrowStatus(bool isEnable)
        {
            // Turns on the Ctrl+arrow, Enter and Back navigation block at the end of
            // CompareHotkey.
            keyBoardHook.isEnableEZOSD = isEnable;
        }

        public void UpdateModifierKeyFactors(bool ctrl, bool alt, bool shift)
        {
            ctrlPressed = ctrl;
            altPressed = alt;
            shiftPressed = shift;
        }

        public void UpdateHookKeyFactors(bool ctrl, bool alt, bool shift, Key key, int keycode)
        {
            ctrlPressed = ctrl;
            altPressed = alt;
            shiftPressed = shift;
            currentKey = key;
            currentKeyCode = keycode;
        }
        /// <summary>
        /// Keyboard event handler and pass parameter to Method [CompareHotkey]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyBoardHook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // The integer is compared with the saved key codes; the converted WPF Key is used
                // only for the arrow and Enter/Back switch.
                int keyCode = (int)e.KeyCode;
                Key mKey = KeyInterop.KeyFromVirtualKey(keyCode);
                // All decisions are unified from here.
                CompareHotkey(mKey, keyCode);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::KeyBoardHook_KeyDown] Error: {ex.ToString()}");
            }

        }
        public void HandleGamePadStartTrigger()
        {
            try
            {
                // Same path as the EZOSD hotkey, but it does not check
                // UserVariables.UIsHotKeyEnable. In clone mode each trigger closes the menu on the
                // current clone and opens it on the next.
                GetTargetPhysicalMonitors();
                targetHandler = GetTargetHandlerAndShowOSDByHotKey();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::HandleGamePadStartTrigger] Error: {ex.ToString()}");
            }
        }

        public void HandleGamePadOSDInstruction(VCPAPI.OSDOperate osdOperate)
        {
            try
            {
                // Without a shown menu there is no stored target, so the current target handle is
                // looked up without opening the menu first.
                if (targetHandler == IntPtr.Zero)
                {
                    GetTargetPhysicalMonitors();
                    targetHandler = GetPrimaryTargetHandler();
                }

                if (targetHandler == IntPtr.Zero) return;

                bool isR1Target = IsTargetR1Device(targetHandler);
                RouteOSDInstructionByTarget(targetHandler, osdOperate, isR1Target);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::HandleGamePadOSDInstruction] Error: {ex.ToString()}");
            }
        }
        /// <summary>
        /// Compare HotKey Event From User Setting
        /// </summary>
        /// <param name="pressKey"></param>
        private void CompareHotkey(Key pressKey, int pressKeyCode)
        {
            try
            {
                // With hotkeys disabled, even the Ctrl+arrow navigation below is skipped.
                if (UserVariables.UIsHotKeyEnable == false)
                {
                    return;
                }

                // Reading the file on every key press keeps bindings current at the cost of disk
                // I/O per press; on a load error the list is empty and nothing matches.
                userList = LoadHotKeys();
                foreach (HotKeyClass item in userList)
                {
                    // All three modifier flags must equal the hook's state, so Ctrl+Alt+0 does not
                    // match a press of Ctrl+Alt+Shift+0. The loop goes through every entry, so two
                    // entries bound to the same keys both fire.
                    if (item.PlusCtrlStatus == keyBoardHook.isCtrlPressed &&
                        item.PlusAltStatus == keyBoardHook.isAltPressed &&
                        item.PlusShiftStatus == keyBoardHook.isShiftPressed &&
                        item.PlusKeyCode == pressKeyCode && item.KeyEnable == true)
                    {
                        GetTargetPhysicalMonitors();
                        // EZOSD only opens the menu and stores the monitor it was opened on. Every
                        // other group is a stepped or toggled setting routed by target type.
                        if (item.HotKeyId == HotKeyGroup.EZOSD)
                        {
                            targetHandler = GetTargetHandlerAndShowOSDByHotKey();
                        }
                        else
                        {
                            RouteVcpHotKeyByTarget(item.HotKeyId, true);
                        }
                    }
                    else if (item.MinusCtrlStatus == keyBoardHook.isCtrlPressed &&
                        item.MinusAltStatus == keyBoardHook.isAltPressed &&
                        item.MinusShiftStatus == keyBoardHook.isShiftPressed &&
                        item.MinusKeyCode == pressKeyCode && item.KeyEnable == true)
                    {
                        // The minus binding is tested only when the plus binding of the same entry
                        // did not match.
                        GetTargetPhysicalMonitors();
                        if (item.HotKeyId == HotKeyGroup.EZOSD)
                        {
                            targetHandler = GetTargetHandlerAndShowOSDByHotKey();
                        }
                        else
                        {
                            RouteVcpHotKeyByTarget(item.HotKeyId, false);
                        }
                    }
                }

                // Runs after the binding loop whether or not a binding matched. The modifier test
                // uses WPF Keyboard.Modifiers, not the hook's flags, so Ctrl with any other
                // modifiers still counts.
                if (keyBoardHook.isEnableEZOSD)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        // Uses the targetHandler from the last EZOSD press; the R1 check itself is
                        // based on the screen under the cursor and the clone index.
                        bool isR1Target = IsTargetR1Device(targetHandler);

                        switch (pressKey)
                        {
                            case Key.Up: // Ctrl + Arrow Up
                                RouteOSDInstructionByTarget(targetHandler, VCPAPI.OSDOperate.Up, isR1Target);
                                break;
                            case Key.Down: // Ctrl + Arrow Down
                                RouteOSDInstructionByTarget(targetHandler, VCPAPI.OSDOperate.Down, isR1Target);
                                break;
                            case Key.Right: // Ctrl + Arrow Right
                                RouteOSDInstructionByTarget(targetHandler, VCPAPI.OSDOperate.Right, isR1Target);
                                break;
                            case Key.Left: // Ctrl + Arrow Left
                                RouteOSDInstructionByTarget(targetHandler, VCPAPI.OSDOperate.Left, isR1Target);
                                break;
                            case Key.Enter: // Ctrl + Enter
                                RouteOSDInstructionByTarget(targetHandler, VCPAPI.OSDOperate.Enter, isR1Target);
                                break;
                            case Key.Back: // Ctrl + Back
                                RouteOSDInstructionByTarget(targetHandler, VCPAPI.OSDOperate.Back, isR1Target);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CompareHotkey] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Returns false only when no physical monitor was found. Any other outcome returns true,
        /// because the reads before and after exist only for the log.
        /// </summary>
        public bool TrySyncBrightnessToExternalMonitor(bool isPlus)
        {
            GetTargetPhysicalMonitors();
            if (handler == null || handler.Length == 0)
            {
                Log.Warning("[DisplayWidgetCenter::TrySyncBrightnessToExternalMonitor] No physical monitor found under the cursor.");
                return false;
            }

            IntPtr targetMonitorHandler = GetPrimaryTargetHandler();
            uint beforeValue = 0;
            uint beforeMaxValue = 0;
            // Both reads use the VCP path on the same handle. For an R1 target the write is queued
            // on a task, so the read after it can run before the queued change.
            bool beforeGetState = vcpAPI.GetBrightness(targetMonitorHandler, ref beforeValue, ref beforeMaxValue);

            RouteVcpHotKeyByTarget(HotKeyGroup.Brightness, isPlus);

            uint afterValue = 0;
            uint afterMaxValue = 0;
            bool afterGetState = vcpAPI.GetBrightness(targetMonitorHandler, ref afterValue, ref afterMaxValue);
            Log.Information(
                "[DisplayWidgetCenter::TrySyncBrightnessToExternalMonitor] Brightness route invoked (not a write-success guarantee). Monitor: {Monitor}, BeforeReadSuccess: {BeforeReadSuccess}, Before: {Before}, BeforeMax: {BeforeMax}, AfterReadSuccess: {AfterReadSuccess}, After: {After}, AfterMax: {AfterMax}, IsPlus: {IsPlus}",
                targetMonitorHandler,
                beforeGetState,
                beforeValue,
                beforeMaxValue,
                afterGetState,
                afterValue,
                afterMaxValue,
                isPlus);
            return true;
        }

        private void GetTargetPhysicalMonitors()
        {
            // The clone index is clamped but not reset, so repeated presses keep cycling from the
            // current clone.
            handler = displayManager.GetTargetDisplayPhysicalMonitorsArray();
            targetGroupCount = displayManager.cloneCount;

            if (handler == null || handler.Length == 0)
            {
                currentCloneTargetIndex = 0;
                return;
            }

            // Keep one target alive while OSD is open so repeated HotKey presses can
            // cycle the same screen in extend mode and across clones in clone mode.
            if (targetGroupCount < 2)
            {
                currentCloneTargetIndex = 0;
                return;
            }

            // Only handles that are both present and counted as clones can be targets. For
            // example, 2 handles with a clone count of 3 give indexes 0 and 1.
            int cloneTargetCount = Math.Min(handler.Length, (int)targetGroupCount);
            if (cloneTargetCount <= 0)
            {
                currentCloneTargetIndex = 0;
                return;
            }

            // Guards against a negative index before it is used to index the handle array.
            if (currentCloneTargetIndex < 0)
            {
                currentCloneTargetIndex = 0;
            }

            // A shrunken clone set moves the index to the last valid clone instead of wrapping to
            // the first.
            if (currentCloneTargetIndex >= cloneTargetCount)
            {
                currentCloneTargetIndex = cloneTargetCount - 1;
            }
        }

        private IntPtr GetPrimaryTargetHandler()
        {
            return GetCurrentTargetHandler();
        }

        private IntPtr GetCurrentTargetHandler()
        {
            if (handler == null || handler.Length == 0)
            {
                return IntPtr.Zero;
            }

            // In extend mode the first handle of the display under the cursor is the target, and
            // the clone index is forced back to 0.
            if (targetGroupCount < 2)
            {
                currentCloneTargetIndex = 0;
                return handler[0].hPhysicalMonitor;
            }

            if (currentCloneTargetIndex < 0)
            {
                currentCloneTargetIndex = 0;
            }

            // Repeats the clamp from GetTargetPhysicalMonitors because the index can be changed
            // between the refresh and this call.
            int cloneTargetCount = Math.Min(handler.Length, (int)targetGroupCount);
            if (cloneTargetCount <= 0)
            {
                return IntPtr.Zero;
            }

            if (currentCloneTargetIndex >= cloneTargetCount)
            {
                currentCloneTargetIndex = cloneTargetCount - 1;
            }

            return handler[currentCloneTargetIndex].hPhysicalMonitor;
        }

        private static bool IsExactR1Model(string modelName)
        {
            // Exact match after trimming and ignoring case: " r1 " is R1, but a name such as
            // "R1_D" is not.
            if (string.IsNullOrWhiteSpace(modelName)) return false;
            return string.Equals(modelName.Trim(), "R1", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsCurrentTargetDSuffixModel()
        {
            // The model is chosen by the screen under the cursor and the clone index, not by the
            // monitor handle passed to SetVCPByHotKeyID.
            RefreshR1RoutingCacheIfNeeded();

            string currentScreenDeviceName = GetCurrentScreenDeviceNameByCursor();
            if (string.IsNullOrWhiteSpace(currentScreenDeviceName)) return false;

            if (modelsByScreenDeviceName.TryGetValue(currentScreenDeviceName, out List<string> modelsOnScreen) &&
                modelsOnScreen != null && modelsOnScreen.Count > 0)
            {
                // In extend mode the first model on the screen is used. The clamp keeps the index
                // inside the model list, which can be shorter than the handle list.
                int cloneIndex = targetGroupCount >= 2 ? currentCloneTargetIndex : 0;
                if (cloneIndex < 0) cloneIndex = 0;
                if (cloneIndex >= modelsOnScreen.Count) cloneIndex = modelsOnScreen.Count - 1;

                string modelName = modelsOnScreen[cloneIndex];
                // "_D" anywhere in the name, in any case, selects the step of 1 used by
                // SetVCPByHotKeyID.
                return !string.IsNullOrWhiteSpace(modelName) && modelName.IndexOf("_D", StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return false;
        }

        private void RefreshR1RoutingCacheIfNeeded()
        {
            lock (r1CacheLock)
            {
                // ModelName and ScreenData are parallel lists paired by index, so only the shorter
                // length is read. For example, 3 names and 2 screens give 2 pairs.
                int currentPairCount = Math.Min(DeviceInfo.ModelName.Count, DeviceInfo.ScreenData.Count);
                bool needRefresh =
                    (DateTime.UtcNow - r1CacheLastUpdateUtc).TotalMilliseconds > R1CacheRefreshIntervalMs ||
                    cachedPairCount != currentPairCount;

                if (!needRefresh) return;

                // Rebuilt from scratch under the lock, so stale screens and models from an earlier
                // layout are dropped.
                modelsByScreenDeviceName.Clear();
                hasAnyR1DeviceCached = false;

                for (int i = 0; i < currentPairCount; i++)
                {
                    string modelName = DeviceInfo.ModelName[i];
                    Screen screenData = DeviceInfo.ScreenData[i];
                    // Pairs without a usable screen name are skipped but still count toward
                    // cachedPairCount.
                    if (screenData == null || string.IsNullOrWhiteSpace(screenData.DeviceName)) continue;

                    string screenDeviceName = screenData.DeviceName;
                    bool isR1OnScreen = IsExactR1Model(modelName);
                    // Set if any paired model is R1, which lets the lookups return false early
                    // when no R1 is connected.
                    hasAnyR1DeviceCached |= isR1OnScreen;

                    if (!modelsByScreenDeviceName.TryGetValue(screenDeviceName, out List<string> modelsOnScreen))
                    {
                        modelsOnScreen = new List<string>();
                        modelsByScreenDeviceName.Add(screenDeviceName, modelsOnScreen);
                    }

                    // Models that share one screen in clone mode are kept in DeviceInfo order;
                    // that order is what the clone index refers to.
                    modelsOnScreen.Add(modelName);
                }

                cachedPairCount = currentPairCount;
                r1CacheLastUpdateUtc = DateTime.UtcNow;
            }
        }

        private bool IsTargetR1Device(IntPtr targetMonitorHandler)
        {
            RefreshR1RoutingCacheIfNeeded();
            // Reads the map after the lock has been released; it is rebuilt only inside
            // RefreshR1RoutingCacheIfNeeded.
            if (!hasAnyR1DeviceCached) return false;

            string currentScreenDeviceName = GetCurrentScreenDeviceNameByCursor();
            if (string.IsNullOrWhiteSpace(currentScreenDeviceName)) return false;

            if (!modelsByScreenDeviceName.TryGetValue(currentScreenDeviceName, out List<string> modelsOnScreen) ||
                modelsOnScreen == null || modelsOnScreen.Count == 0)
            {
                return false;
            }

            // Extend mode always checks the first model on the screen. Clone mode uses the current
            // clone index, clamped to the model list length.
            int cloneIndex = 0;
            if (targetGroupCount >= 2)
            {
                cloneIndex = currentCloneTargetIndex;
                if (cloneIndex < 0) cloneIndex = 0;
                if (cloneIndex >= modelsOnScreen.Count) cloneIndex = modelsOnScreen.Count - 1;
            }

            string currentModelName = modelsOnScreen[cloneIndex];
            bool isR1Target = IsExactR1Model(currentModelName);

            // Clone decisions are logged at Information level and extend decisions at Debug, so
            // routing between clones shows in normal logs.
            if (targetGroupCount >= 2)
            {
                Log.Information(
                    "[DisplayWidgetCenter::IsTargetR1Device] Clone mode target check. Screen: {ScreenDeviceName}, CloneIndex: {CloneIndex}, Model: {ModelName}, IsR1: {IsR1}",
                    currentScreenDeviceName,
                    cloneIndex,
                    currentModelName,
                    isR1Target);
            }
            else
            {
                Log.Debug(
                    "[DisplayWidgetCenter::IsTargetR1Device] Extend mode target check. Screen: {ScreenDeviceName}, Model: {ModelName}, IsR1: {IsR1}",
                    currentScreenDeviceName,
                    currentModelName,
                    isR1Target);
            }
            return isR1Target;
        }

        private bool IsCloneTargetR1DeviceByIndex(int cloneIndex)
        {
            RefreshR1RoutingCacheIfNeeded();
            if (!hasAnyR1DeviceCached) return false;

            string currentScreenDeviceName = GetCurrentScreenDeviceNameByCursor();
            if (string.IsNullOrWhiteSpace(currentScreenDeviceName)) return false;

            if (!modelsByScreenDeviceName.TryGetValue(currentScreenDeviceName, out List<string> modelsOnScreen) ||
                modelsOnScreen == null || modelsOnScreen.Count == 0)
            {
                return false;
            }

            // Same lookup as IsTargetR1Device but for an explicit index, used to classify the
            // previous clone before its menu is closed.
            int targetIndex = cloneIndex;
            if (targetIndex < 0) targetIndex = 0;
            if (targetIndex >= modelsOnScreen.Count) targetIndex = modelsOnScreen.Count - 1;

            string currentModelName = modelsOnScreen[targetIndex];
            bool isR1Target = IsExactR1Model(currentModelName);

            Log.Information(
                "[DisplayWidgetCenter::IsCloneTargetR1DeviceByIndex] Clone mode target check. Screen: {ScreenDeviceName}, CloneIndex: {CloneIndex}, Model: {ModelName}, IsR1: {IsR1}",
                currentScreenDeviceName,
                targetIndex,
                currentModelName,
                isR1Target);

            return isR1Target;
        }

        private string GetCurrentScreenDeviceNameByCursor()
        {
            try
            {
                System.Drawing.Point cursorPosition = System.Windows.Forms.Cursor.Position;
                Screen currentScreen = Screen.FromPoint(cursorPosition);
                // Screen.FromPoint returns the nearest screen when the cursor is not on one, so a
                // name is normally returned.
                return currentScreen?.DeviceName;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetCurrentScreenDeviceNameByCursor] Error: {ex}");
                // Callers treat an empty name as unknown: the R1 and _D checks return false, and
                // the cache key falls back to the handle.
                return string.Empty;
            }
        }

        private void RouteVcpHotKeyByTarget(HotKeyGroup hotkeyId, bool isPlus)
        {
            // The handle, the R1 decision and the cache key are all computed once here, so one
            // press uses a single consistent target.
            IntPtr targetMonitorHandler = GetPrimaryTargetHandler();
            bool isR1Target = IsTargetR1Device(targetMonitorHandler);
            string cacheKey = BuildHotKeyValueCacheKey(hotkeyId, isR1Target, targetMonitorHandler);

            if (targetGroupCount >= 2)
            {
                Log.Information(
                    "[DisplayWidgetCenter::RouteVcpHotKeyByTarget] Clone mode route. HotKey: {HotKeyId}, CloneIndex: {CloneIndex}, Route: {RouteType}",
                    hotkeyId,
                    currentCloneTargetIndex,
                    isR1Target ? "AirVision(SetValueCMD)" : "VCP(targetHandler)");
            }
            else
            {
                Log.Debug(
                    "[DisplayWidgetCenter::RouteVcpHotKeyByTarget] Extend mode route. HotKey: {HotKeyId}, Route: {RouteType}",
                    hotkeyId,
                    isR1Target ? "AirVision(SetValueCMD)" : "VCP(targetHandler)");
            }

            // Non-R1 targets go through VCPAPI synchronously on the calling thread, including the
            // sleeps between reads and writes.
            if (!isR1Target)
            {
                SetVCPByHotKeyID(targetMonitorHandler, hotkeyId, isPlus, cacheKey);
                return;
            }

            // For R1 only Brightness is mapped. Any other group is logged and ignored, and its
            // cache entry is left untouched.
            if (!TrySetAirVisionByHotKey(hotkeyId, isPlus, cacheKey))
            {
                Log.Warning("[DisplayWidgetCenter::RouteVcpHotKeyByTarget] HotKey {HotKeyId} is not mapped for R1 currently.", hotkeyId);
            }
        }

        private string BuildHotKeyValueCacheKey(HotKeyGroup hotkeyId, bool isR1Target, IntPtr targetMonitorHandler)
        {
            string screenDeviceName = GetCurrentScreenDeviceNameByCursor();
            if (string.IsNullOrWhiteSpace(screenDeviceName))
            {
                // Without a screen name the key falls back to the handle's numeric text, or to
                // "UnknownTarget" when there is no handle.
                screenDeviceName = targetMonitorHandler != IntPtr.Zero
                    ? targetMonitorHandler.ToString()
                    : "UnknownTarget";
            }

            int cloneIndex = targetGroupCount >= 2 ? currentCloneTargetIndex : 0;
            string routeType = isR1Target ? "R1" : "VCP";
            // Route, screen, clone index and setting keep the values separate, for example
            // "VCP|<screen>|0|Brightness" and "R1|<screen>|0|Brightness" are different keys.
            return $"{routeType}|{screenDeviceName}|{cloneIndex}|{hotkeyId}";
        }

        private bool TryGetHotKeyCachedValue(string cacheKey, out int currentValue, out int maxValue)
        {
            currentValue = 0;
            maxValue = 0;

            if (string.IsNullOrWhiteSpace(cacheKey)) return false;

            lock (hotKeyValueCacheLock)
            {
                if (!hotKeyValueCache.TryGetValue(cacheKey, out HotKeyValueCacheEntry cacheEntry) || cacheEntry == null)
                {
                    return false;
                }

                // An expired entry is removed here so the next press reads the real value from the
                // device.
                if ((DateTime.UtcNow - cacheEntry.UpdatedUtc).TotalMilliseconds > HotKeyValueCacheTtlMs)
                {
                    hotKeyValueCache.Remove(cacheKey);
                    return false;
                }

                currentValue = cacheEntry.CurrentValue;
                maxValue = cacheEntry.MaxValue;
                return true;
            }
        }

        private void UpdateHotKeyValueCache(string cacheKey, int currentValue, int maxValue)
        {
            if (string.IsNullOrWhiteSpace(cacheKey)) return;
            // Keeps the stored max from being below the stored value, so a later step up from the
            // cache cannot go backwards.
            if (maxValue < currentValue) maxValue = currentValue;

            lock (hotKeyValueCacheLock)
            {
                hotKeyValueCache[cacheKey] = new HotKeyValueCacheEntry
                {
                    CurrentValue = currentValue,
                    MaxValue = maxValue,
                    UpdatedUtc = DateTime.UtcNow
                };
            }
        }

        private bool TryGetVcpIncrementBaseValue(
            string cacheKey,
            IntPtr ptr,
            int delayIndex,
            string valueName,
            GetVcpValueDelegate getValue,
            out uint currentValue,
            out uint maxValue)
        {
            currentValue = 0;
            maxValue = 0;

            if (TryGetHotKeyCachedValue(cacheKey, out int cachedCurrentValue, out int cachedMaxValue))
            {
                // Cached ints are converted to uint after clamping at 0. For example, cached 60
                // with max 100 gives a base of 60 without any device read or sleep.
                currentValue = (uint)Math.Max(0, cachedCurrentValue);
                maxValue = (uint)Math.Max(cachedMaxValue, cachedCurrentValue);
                Log.Debug(
                    "[DisplayWidgetCenter::TryGetVcpIncrementBaseValue] Use cached value. Key: {CacheKey}, CurrentValue: {CurrentValue}, MaxValue: {MaxValue}",
                    cacheKey,
                    currentValue,
                    maxValue);
                return true;
            }

            // The pause before and after the read scales with delayIndex: 8 by default and 2
            // outside the ProArt series, so those monitors get a quarter of the wait.
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayIndex);
            bool canRead = getValue(ptr, ref currentValue, ref maxValue);
            Log.Debug(
                "[DisplayWidgetCenter::TryGetVcpIncrementBaseValue] {ValueName} currentValue: {CurrentValue} ,maValue: {MaxValue} ,success: {Success}",
                valueName,
                currentValue,
                maxValue,
                canRead);
            if (!canRead)
            {
                return false;
            }

            // The second sleep spaces the coming write from the read; it is skipped when the base
            // value comes from the cache.
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayIndex);
            return true;
        }

        private void ApplyCachedVcpIncrement(
            string cacheKey,
            string valueName,
            IntPtr ptr,
            int delayIndex,
            int? step,
            bool isPlus,
            GetVcpValueDelegate getValue,
            SetVcpValueDelegate setValue,
            Func<uint, int> stepFromMaxValue = null)
        {
            if (!TryGetVcpIncrementBaseValue(cacheKey, ptr, delayIndex, valueName, getValue, out uint currentValue, out uint maxValue))
            {
                return;
            }

            // An explicit step wins, then stepFromMaxValue, then 5 when max is above 20, otherwise
            // 1. For example, max 100 with no override gives 5, and max 10 gives 1.
            int effectiveStep = step ?? (stepFromMaxValue != null ? stepFromMaxValue(maxValue) : (maxValue > 20 ? 5 : 1));
            if (isPlus)
            {
                // Clamped to the device max: 95 plus 10 with max 100 writes 100.
                currentValue += (uint)effectiveStep;
                if (currentValue > maxValue)
                {
                    currentValue = maxValue;
                }
            }
            else
            {
                // Unsigned values would wrap below zero, so a value smaller than the step goes to
                // 0. For example, 3 minus 5 writes 0.
                if (currentValue >= effectiveStep)
                {
                    currentValue -= (uint)effectiveStep;
                }
                else
                {
                    currentValue = 0;
                }
            }

            // When the write fails the cache is not updated, so any earlier entry stays until its
            // TTL runs out.
            if (!setValue(ptr, currentValue))
            {
                Log.Warning(
                    "[DisplayWidgetCenter::ApplyCachedVcpIncrement] Set failed. Key: {CacheKey}, ValueName: {ValueName}, TargetValue: {TargetValue}",
                    cacheKey,
                    valueName,
                    currentValue);
                return;
            }

            // Caching the written value lets the next press within 1000 ms continue from it even
            // if the monitor has not yet reported the change.
            UpdateHotKeyValueCache(cacheKey, (int)currentValue, (int)maxValue);
        }

        private void ApplyGammaStep(string cacheKey, IntPtr ptr, int delayIndex, bool isPlus)
        {
            if (!TryGetVcpIncrementBaseValue(cacheKey, ptr, delayIndex, "Gamma", vcpAPI.GetGamma, out uint currentValue, out uint maxValue))
            {
                return;
            }

            // Only the high byte of the read value is compared with the table. For example, 0x7812
            // becomes 0x7800, which is index 2.
            int currentIndex = Array.FindIndex(GammaLevels, level => level == (currentValue & 0xFF00));
            if (currentIndex < 0)
            {
                // A reading that matches no level is treated as the middle entry, so plus goes to
                // index 3 and minus to index 1.
                currentIndex = 2;
            }

            int nextIndex = isPlus ? currentIndex + 1 : currentIndex - 1;
            // Clamped at both ends: minus at index 0 and plus at index 4 write the same level
            // again.
            nextIndex = Math.Max(0, Math.Min(GammaLevels.Length - 1, nextIndex));
            uint nextValue = GammaLevels[nextIndex];

            if (!vcpAPI.SetGamma(ptr, nextValue))
            {
                Log.Warning(
                    "[DisplayWidgetCenter::ApplyGammaStep] Set failed. Key: {CacheKey}, TargetValue: {TargetValue}",
                    cacheKey,
                    nextValue);
                return;
            }

            // The cached max is the top table level, so UpdateHotKeyValueCache never raises it,
            // and the next press finds the level through the table again.
            UpdateHotKeyValueCache(cacheKey, (int)nextValue, (int)GammaLevels[GammaLevels.Length - 1]);
        }

        private void RouteOSDInstructionByTarget(IntPtr targetMonitorHandler, VCPAPI.OSDOperate osdOperate, bool isR1Target)
        {
            try
            {
                if (targetGroupCount >= 2)
                {
                    Log.Information(
                        "[DisplayWidgetCenter::RouteOSDInstructionByTarget] Clone mode OSD route. OSD: {OSDOperate}, CloneIndex: {CloneIndex}, Route: {RouteType}",
                        osdOperate,
                        currentCloneTargetIndex,
                        isR1Target ? "AirVision(SetValueCMD)" : "VCP(targetHandler)");
                }
                else
                {
                    Log.Debug(
                        "[DisplayWidgetCenter::RouteOSDInstructionByTarget] Extend mode OSD route. OSD: {OSDOperate}, Route: {RouteType}",
                        osdOperate,
                        isR1Target ? "AirVision(SetValueCMD)" : "VCP(targetHandler)");
                }

                // R1 instructions are queued and return at once; the result appears later and is
                // only logged.
                if (isR1Target)
                {
                    QueueAirVisionOSDInstruction(osdOperate);
                    return;
                }

                // Non-R1 targets receive the instruction directly on the monitor handle, even if
                // that handle is IntPtr.Zero.
                vcpAPI.SetEzOSD(targetMonitorHandler, osdOperate);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::RouteOSDInstructionByTarget] Error: {ex.ToString()}");
            }
        }

        private bool TrySetAirVisionByHotKey(HotKeyGroup hotkeyId, bool isPlus, string cacheKey)
        {
            try
            {
                switch (hotkeyId)
                {
                    case HotKeyGroup.Brightness:
                        // A step of 1 per press for R1 brightness, whatever the model suffix.
                        // Returning true means the command was queued, not that it succeeded.
                        QueueAirVisionIncrementalValue(hotkeyId, AirVisionVCPCode.Brightness, 1, isPlus, cacheKey);
                        return true;
                    default:
                        // Keep non-mapped hotkeys open for future expansion.
                        return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::TrySetAirVisionByHotKey] Error: {ex.ToString()}");
                return false;
            }
        }

        private void QueueAirVisionOSDInstruction(VCPAPI.OSDOperate osdOperate)
        {
            // The returned task is discarded. Exceptions inside are caught and logged by
            // ExecuteAirVisionCommandAsync, so none reach the key handler.
            _ = ExecuteAirVisionCommandAsync(async () =>
            {
                await AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.OSDInstruction, osdOperate);
            }, $"OSDInstruction:{osdOperate}");
        }

        private void QueueAirVisionIncrementalValue(HotKeyGroup hotkeyId, AirVisionVCPCode vcpCode, int step, bool isPlus, string cacheKey)
        {
            _ = ExecuteAirVisionCommandAsync(async () =>
            {
                int currentValue;
                int maxValue;
                // The cache is read inside the queued command, after the semaphore is held, so a
                // press queued behind another sees the value that press wrote.
                if (!TryGetHotKeyCachedValue(cacheKey, out currentValue, out maxValue))
                {
                    DeviceValueInfo info = await AirVisionDeviceManager.Instance.GetValueCMD(vcpCode);
                    currentValue = Convert.ToInt32(info.CurrentValue);
                    // Without a reported max, the current value serves as the max, so a first step
                    // up cannot raise it. For example, 40 with no max stays 40.
                    maxValue = info.MaxValue != null ? Convert.ToInt32(info.MaxValue) : currentValue;
                }

                if (maxValue < currentValue) maxValue = currentValue;

                // For example, a cached 40 with max 100 and step 1 gives 41 for plus and 39 for
                // minus; the result is clamped to 0..max.
                int nextValue = isPlus ? currentValue + step : currentValue - step;
                if (nextValue < 0) nextValue = 0;
                if (nextValue > maxValue) nextValue = maxValue;

                await AirVisionDeviceManager.Instance.SetValueCMD(vcpCode, nextValue);
                // The cache is updated without checking the result of SetValueCMD.
                UpdateHotKeyValueCache(cacheKey, nextValue, maxValue);
            }, $"Increment:{hotkeyId}");
        }

        private void QueueAirVisionToggleValue(AirVisionVCPCode vcpCode, int firstValue, int secondValue)
        {
            _ = ExecuteAirVisionCommandAsync(async () =>
            {
                DeviceValueInfo info = await AirVisionDeviceManager.Instance.GetValueCMD(vcpCode);
                int currentValue = Convert.ToInt32(info.CurrentValue);
                // Alternates between the two values; any current value other than firstValue
                // switches to firstValue.
                int nextValue = currentValue == firstValue ? secondValue : firstValue;
                await AirVisionDeviceManager.Instance.SetValueCMD(vcpCode, nextValue);
            }, $"Toggle:{vcpCode}");
        }

        private async Task<bool> EnsureAirVisionR1ReadyAsync()
        {
            try
            {
                R1LifecycleSnapshot lifecycle = R1DeviceManager.Instance.GetSnapshot();
                // The R1 device manager snapshot must report command-ready; otherwise the command
                // is dropped and the reasons are logged.
                if (!lifecycle.IsCommandReady)
                {
                    Log.Warning(
                        "[DisplayWidgetCenter::EnsureAirVisionR1ReadyAsync] AirVision R1 command skipped. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                        lifecycle.Phase,
                        lifecycle.Owner,
                        lifecycle.PipeConnected,
                        lifecycle.SdkReady,
                        lifecycle.BlockedReason);
                    return false;
                }

                // ConfigureAsync is awaited before every command, not once, so each queued command
                // pays for it.
                bool configState = await AirVisionDeviceManager.Instance.ConfigureAsync(AirVisionDeviceType.AirVision_R1);
                if (!configState)
                {
                    Log.Warning("[DisplayWidgetCenter::EnsureAirVisionR1ReadyAsync] AirVision R1 is not ready after configuration.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::EnsureAirVisionR1ReadyAsync] Error: {ex.ToString()}");
                return false;
            }
        }

        private async Task ExecuteAirVisionCommandAsync(Func<Task> commandFunc, string commandName)
        {
            // One queued command runs at a time. Commands whose task was discarded still wait here
            // in turn.
            await airVisionHotKeySemaphore.WaitAsync();
            try
            {
                if (!await EnsureAirVisionR1ReadyAsync())
                {
                    Log.Warning("[DisplayWidgetCenter::ExecuteAirVisionCommandAsync] Skip command because AirVision R1 is not ready. Command: {CommandName}", commandName);
                    return;
                }

                // The command runs only after the readiness check, and its exceptions are logged
                // with the command name.
                await commandFunc();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ExecuteAirVisionCommandAsync] Command: {commandName} Error: {ex.ToString()}");
            }
            finally
            {
                // Released in finally so a failed or skipped command cannot block all later R1
                // commands.
                airVisionHotKeySemaphore.Release();
            }
        }

        private IntPtr GetTargetHandlerAndShowOSDByHotKey()
        {
            // Returns IntPtr.Zero when there is no monitor; callers store it, and later OSD
            // navigation then has no target.
            if (handler == null || handler.Length == 0)
            {
                return IntPtr.Zero;
            }

            IntPtr resolvedTargetHandler = IntPtr.Zero;

            // In clone mode, explicitly close the current clone and switch to next one in-place.
            if (targetGroupCount >= 2)
            {
                int cloneTargetCount = Math.Min(handler.Length, (int)targetGroupCount);
                if (cloneTargetCount <= 0) return IntPtr.Zero;

                if (currentCloneTargetIndex < 0) currentCloneTargetIndex = 0;
                if (currentCloneTargetIndex >= cloneTargetCount) currentCloneTargetIndex = cloneTargetCount - 1;

                int previousIndex = currentCloneTargetIndex;
                // Wraps around the clones: with 3 clones, index 2 moves to 0.
                int nextIndex = (currentCloneTargetIndex + 1) % cloneTargetCount;

                // Close OSD on the current clone before switching.
                IntPtr previousTargetHandler = handler[previousIndex].hPhysicalMonitor;
                // The previous clone is checked by its own index because it can be R1 while the
                // next one is not, so the Close goes over the right route.
                bool isPreviousR1Target = IsCloneTargetR1DeviceByIndex(previousIndex);
                RouteOSDInstructionByTarget(previousTargetHandler, VCPAPI.OSDOperate.Close, isPreviousR1Target);

                // Move to next clone target.
                currentCloneTargetIndex = nextIndex;
                resolvedTargetHandler = handler[currentCloneTargetIndex].hPhysicalMonitor;
            }
            else
            {
                // In extend mode every press re-targets the first handle and shows the menu again
                // instead of cycling.
                currentCloneTargetIndex = 0;
                resolvedTargetHandler = handler[currentCloneTargetIndex].hPhysicalMonitor;
            }

            bool isCurrentR1Target = IsTargetR1Device(resolvedTargetHandler);
            // Show is sent after the index has moved, so the R1 check and the menu use the new
            // clone.
            RouteOSDInstructionByTarget(resolvedTargetHandler, VCPAPI.OSDOperate.Show, isCurrentR1Target);
            return resolvedTargetHandler;
        }

        private void SetVCPByHotKeyID(IntPtr ptr, HotKeyGroup id, bool isPlus, string cacheKey)
        {
            // 8 is the default sleep factor; each case lowers it to 2 outside the ProArt series.
            int sleepIndex = 8; // Thread.Sleep(XXX)
            bool state = false;
            uint value = 0;
            uint maxValue = 0;

            // Without a handle no VCP read or write is tried.
            if (ptr == IntPtr.Zero) return;

            // _D models step by 1; others use their default step (Brightness steps by 10).
            bool isDSuffixModel = IsCurrentTargetDSuffixModel();
            // Models with "_D" step every stepped setting except Gamma by 1. For others, null
            // falls through to the default step rule or, for Sharpness, to the max-based rule.
            int? brightnessStepOverride = isDSuffixModel ? 1 : null;

            switch (id)
            {
                case HotKeyGroup.Brightness:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    // Brightness passes an explicit step, so the default rule is never used here:
                    // 10 per press, or 1 for "_D" models.
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "Brightness",
                        ptr,
                        sleepIndex,
                        isDSuffixModel ? 1 : 10,
                        isPlus,
                        vcpAPI.GetBrightness,
                        vcpAPI.SetBrightness);
                    break;
                case HotKeyGroup.Contrast:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "Contrast",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetContrast,
                        vcpAPI.SetContrast);
                    break;
                case HotKeyGroup.Saturation:
                    if(DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "Saturation",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetSaturation,
                        vcpAPI.SetSaturation);
                    break;
                case HotKeyGroup.OD:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "OD",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetOverDrive,
                        vcpAPI.SetOverDrive);
                    break;
                case HotKeyGroup.BlueLightFilter:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "BlueLightFilter",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetBlueLightFilter,
                        vcpAPI.SetBlueLightFilter);
                    break;
                case HotKeyGroup.ShadowBoost:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "ShadowBoost",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetShadowBoost,
                        vcpAPI.SetShadowBoost);
                    break;
                case HotKeyGroup.ASCR:
                    bool isEnable = false;
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * sleepIndex);
                    if (DisplayVariables.IsNewVCP)
                    {
                        state = vcpAPI.GetToggleSettings2(ptr, ref value, ref maxValue);
                        // The new layout packs several toggles into one value; only bit 1 is read
                        // here, and it is passed to SetASCR as 1 or 0.
                        uint asValue = (value & 0x2) >> 1; // Bit 1. ASCR
                        if (asValue == 1)
                            isEnable = true;
                    }
                    else
                    {
                        state = vcpAPI.GetASCR(ptr, ref value, DisplayVariables.IsNewVCP);
                        if (value == 1)
                            isEnable = true;
                    }

                    // A failed read stops the toggle, so the setting is never flipped from an
                    // unknown state.
                    if (state == false)
                        return;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * sleepIndex);
                    // Writes the opposite of the value read. In the older layout any value other
                    // than 1 counts as off, so the write is 1.
                    if (isEnable == false)
                    {
                        vcpAPI.SetASCR(ptr, 1, DisplayVariables.IsNewVCP);
                    }
                    else
                    {
                        vcpAPI.SetASCR(ptr, 0, DisplayVariables.IsNewVCP);
                    }
                    break;
                case HotKeyGroup.Sharpness:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "Sharpness",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetSharpness,
                        vcpAPI.SetSharpness,
                        maxValue => maxValue >= 100 ? 10 : 1);
                    break;
                case HotKeyGroup.Gamma:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyGammaStep(cacheKey, ptr, sleepIndex, isPlus);
                    break;
                case HotKeyGroup.Volume:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }
                    ApplyCachedVcpIncrement(
                        cacheKey,
                        "Volume",
                        ptr,
                        sleepIndex,
                        brightnessStepOverride,
                        isPlus,
                        vcpAPI.GetAudioVolume,
                        vcpAPI.SetAudioVolume);
                    break;
                case HotKeyGroup.PIPPBP:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * sleepIndex);
                    state = vcpAPI.GetPxPMode(ptr, ref value, ref maxValue);
                    if (state == false)
                        return;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * sleepIndex);
                    // Values above this bound are left alone: the press neither turns the mode on
                    // nor off.
                    uint pxLegacyUpperBound = (uint)(DeviceStatus.Series == ProductLine.ProArt ? 10 : 8);

                    // For example, reading 3 stores 3 and writes 0; the next press reads 0 and
                    // writes 3 back.
                    bool isEnablePxMode = value > 0 && value <= pxLegacyUpperBound;
                    if (isEnablePxMode) PIPPBPEnableMode = value;

                    if (value == 0)
                    {
                        vcpAPI.SetPxPMode(ptr, PIPPBPEnableMode);
                    }
                    else if (isEnablePxMode)
                    {
                        vcpAPI.SetPxPMode(ptr, 0);
                    }
                    break;
                case HotKeyGroup.KVM:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        sleepIndex = 2;
                    }

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * sleepIndex);
                    state = vcpAPI.GetKVMMode(ptr, ref value, ref maxValue);
                    if (state == false)
                        return;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * sleepIndex);
                    // 1 switches to 2, and any other value, including 2 or 0, writes 1.
                    if (value == 1)
                    {
                        vcpAPI.SetKVMMode(ptr, 2);
                    }
                    else
                    {
                        vcpAPI.SetKVMMode(ptr, 1);
                    }
                    break;
                // EZOSD has no VCP step and is handled by CompareHotkey before this method is
                // reached.
                default:
                    break;
            }
        }
        /// <summary>
        /// Get current pressed modifier keys (Ctrl, Alt, Shift)
        /// </summary>
        public ModifierKeyGroup GetModifierKeyStatus()
        {
            // These locals hide the fields of the same names, so this method only reports WPF key
            // state and leaves the stored flags unchanged.
            bool ctrlPressed = false;
            bool altPressed = false;
            bool shiftPressed = false;

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                ctrlPressed = true;

            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                altPressed = true;

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                shiftPressed = true;

            return new ModifierKeyGroup
            {
                Ctrl = ctrlPressed,
                Alt = altPressed,
                Shift = shiftPressed
            };
        }
    }
}
