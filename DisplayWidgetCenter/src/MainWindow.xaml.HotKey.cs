/*
 * Stores, loads and acts on user-defined keyboard shortcuts that change monitor settings through
 * VCPAPI get and set calls. The list of shortcuts is kept as JSON in a HotKey folder under the
 * program data path. A copy left in the working directory's HotKey folder is moved there first,
 * and a default list is written when no file exists. The keyboard hook raises a key-down event on
 * each press. The handler reloads the list, matches the hook's modifier flags and the key code
 * against each enabled entry's plus and minus combinations, then either cycles the on-screen menu
 * across cloned displays or steps one value on the first physical monitor. While EZOSD arrows are
 * enabled, Ctrl with an arrow key, Enter or Backspace is sent as menu navigation to the monitor
 * chosen last.
 */
using System.Text.Json.Serialization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.Threading;
using System.Windows.Media.Animation;
using Serilog;
using DDCHelper;
using System.IO;
using System.IO.Pipes;
using static DisplayWidgetCenter.LanguageManager;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using static DisplayWidgetCenter.DDCStructures;
using DisplayWidgetCenter.AIGameVisual;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// 處理快速鍵的後台行為，與畫面呈現無關
    /// </summary>
    public class HotKeyClass
    {
        #region Private property
        /// <summary>
        /// Static flag, so it is shared by every instance. LoadHotKeys clears it on each call and
        /// CreateHotKeyFile sets it, so right after a load it tells whether the default list was
        /// just written.
        /// </summary>
        public static bool IsFirstTimeCreateJsonFile;
        private Key currentKey;
        private Key previousKey;
        private int currentKeyCode;
        private int previousKeyCode;
        private bool ctrlPressed;
        private bool altPressed;
        private bool shiftPressed;
        /// <summary>
        /// One VCPAPI instance is used for every OSD command and every VCP read and write that this
        /// object sends.
        /// </summary>
        private VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// The hook that feeds key-down events to KeyBoardHook_KeyDown. Its isCtrlPressed,
        /// isAltPressed, isShiftPressed and isEnableEZOSD flags decide which hotkey matches and
        /// whether arrow keys drive the OSD.
        /// </summary>
        private KeyBoardHook keyBoardHook = new KeyBoardHook();
        /// <summary>
        /// Replaced by a fresh load from disk on every key press, so it only reflects the file as
        /// it was at the last press.
        /// </summary>
        private List<HotKeyClass> userList;
        /// <summary>
        /// Physical monitors of the target display group, refreshed before each matched hotkey
        /// runs. SetVCPByHotKeyID always uses element 0, while the EZOSD cycling indexes it up to
        /// targetGroupCount - 1.
        /// </summary>
        private PHYSICAL_MONITOR[] handler;
        /// <summary>
        /// Monitor that currently shows the EZOSD menu. Arrow-key navigation is sent here, and it
        /// stays IntPtr.Zero until an EZOSD hotkey has fired once.
        /// </summary>
        private IntPtr targetHandler;
        private DisplayManager displayManager = new DisplayManager();
        /// <summary>
        /// Number of displays in the clone group, copied from DisplayManager.cloneCount together
        /// with the handler array.
        /// </summary>
        private uint targetGroupCount;
        /// <summary>
        /// Position in the clone group of the monitor whose OSD is shown. Starting at 98 makes the
        /// first EZOSD press in a group of 2 or more go past the group's size (98 + 1 = 99), so it
        /// wraps to monitor 0.
        /// </summary>
        private int cloneNumber = 98;
        /// <summary>
        /// The last active PIP/PBP mode seen (1 to 8). It defaults to 1 so that turning the mode on
        /// from 0 has a value to restore.
        /// </summary>
        private uint PIPPBPEnableMode = 1;
        #endregion

        #region Public property
        /// <summary>
        /// HotKey distinction ID.
        /// </summary>
        public HotKeyGroup HotKeyId { get; set; }
        /// <summary>
        /// HotKey name.
        /// </summary>
        public string? IdName { get; set; }
        /// <summary>
        /// Whether the hotkey is enabled? or not.
        /// </summary>
        public bool KeyEnable { get; set; }
        /// <summary>
        /// Increase the content to be set by the user.
        /// </summary>
        public string PlusKeySetString { get; set; }
        /// <summary>
        /// Whether this key is selected to enable.
        /// </summary>
        public bool PlusCtrlStatus { get; set; }
        /// <summary>
        /// Whether this key is selected to enable.
        /// </summary>
        public bool PlusAltStatus { get; set; }
        /// <summary>
        /// Whether this key is selected to enable.
        /// </summary>
        public bool PlusShiftStatus { get; set; }
        /// <summary>
        /// Records the current keycode.
        /// </summary>
        public int PlusKeyCode { get; set; }
        /// <summary>
        /// Decrease the content to be set by the user.
        /// </summary>
        public string MinusKeySetString { get; set; }
        /// <summary>
        /// Whether this key is selected to enable.
        /// </summary>
        public bool MinusCtrlStatus { get; set; }
        /// <summary>
        /// Whether this key is selected to enable.
        /// </summary>
        public bool MinusAltStatus { get; set; }
        /// <summary>
        /// Whether this key is selected to enable.
        /// </summary>
        public bool MinusShiftStatus { get; set; }
        /// <summary>
        /// Records the current keycode.
        /// </summary>
        public int MinusKeyCode { get; set; }
        #endregion
        #region Constructor and general functions
        /// <summary>
        /// Parameterless constructor used by System.Text.Json when it rebuilds each list entry from
        /// the saved file.
        /// </summary>
        public HotKeyClass()
        {
        }

        /// <summary>
        /// A method we provide to the user to modify the hotkey factor.
        /// </summary>
        /// <param name="hotkeyId">HotKey distinction ID.</param>
        /// <param name="idName">HotKey name.</param>
        /// <param name="keyEnable">Whether the hotkey is enabled? or not.</param>
        /// <param name="plusKeySetString">Increase the content to be set by the user.</param>
        /// <param name="plusCtrlStatus">Whether this key is selected to enable.</param>
        /// <param name="plusAltStatus">Whether this key is selected to enable.</param>
        /// <param name="plusShiftStatus">Whether this key is selected to enable.</param>
        /// <param name="plusKeyCode">Records the increase key factor.</param>
        /// <param name="minusKeySetString">Decrease the content to be set by the user.</param>
        /// <param name="minusCtrlStatus">Whether this key is selected to enable.</param>
        /// <param name="minusAltStatus">Whether this key is selected to enable.</param>
        /// <param name="minusShiftStatus">Whether this key is selected to enable.</param>
        /// <param name="minusKeyCode">Records the decrease key factor.</param>
        public HotKeyClass(HotKeyGroup hotkeyId, string idName, bool keyEnable, string plusKeySetString, bool plusCtrlStatus, bool plusAltStatus, bool plusShiftStatus, int plusKeyCode, string minusKeySetString, bool minusCtrlStatus, bool minusAltStatus, bool minusShiftStatus, int minusKeyCode)
        {
            // The plus and minus sides each hold a display string, three modifier flags and a key
            // code. CompareHotkey matches only the flags and the code, and the string is just for
            // display.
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
        /// Returns the hotkey file path under the program data folder. It creates the folder when
        /// missing and, if only the old working-directory file exists, copies it over first. The
        /// new path is returned even when folder creation or the copy fails, and the later read or
        /// write then fails and is logged by its caller.
        /// </summary>
        private static string GetHotKeyFilePath()
        {
            // Legacy location, read only for the one-time copy below. It depends on the process's
            // current directory at the time of the call.
            string oldFilePath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "HotKey"), "hotkey.json");

            string programDataDir = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "HotKey");
            string newFilePath = Path.Combine(programDataDir, "hotkey.json");

            // 檢查新路徑是否存在
            if (!Directory.Exists(programDataDir))
            {
                try
                {
                    Directory.CreateDirectory(programDataDir);
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::GetHotKeyFilePath] CreateDirectory Error: " + ex.ToString());
                }
            }

            // 檢查新路徑檔案是否存在
            if (File.Exists(newFilePath))
            {
                // Once a file exists at the new location, it wins and the old file is never
                // consulted again.
                return newFilePath;
            }

            if (File.Exists(oldFilePath))
            {
                try
                {
                    // Overwrite is allowed, but it only matters in a race, because this point is
                    // reached only when the new file is missing.
                    File.Copy(oldFilePath, newFilePath, true);
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::GetHotKeyFilePath] Copy Error: " + ex.ToString());
                }
            }

            return newFilePath;
        }

        /// <summary>
        /// Create a hotkey setting file using default values.
        /// </summary>
        private static List<HotKeyClass> CreateHotKeyFile()
        {
            // Default list with one entry per HotKeyGroup handled here, all disabled. Only EZOSD
            // comes with a preset plus combination (Ctrl and Alt set, key code 48). Every other
            // entry uses key code 0 and no modifiers.
            List<HotKeyClass> hotkeyList = new List<HotKeyClass>
            {
                new HotKeyClass(HotKeyGroup.EZOSD, "EZOSD", false, "Ctrl + Alt + 0", true, true, false, 48,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Brightness, "Brightness", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Contrast, "Contrast", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.OD, "OD", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.BlueLightFilter, "BLF", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.ShadowBoost, "ShadowBoost", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.ASCR, "ASCR", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Saturation, "Saturation", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.Hue, "Hue", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.PIPPBP, "PIPPBP", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.KVM, "KVM", false, "", false, false, false, 0,"", false, false, false, 0),
                new HotKeyClass(HotKeyGroup.PowerSaving, "PowerSaving", false, "", false, false, false, 0,"", false, false, false, 0)
            };

            // Raised before saving, so callers that check it after LoadHotKeys learn that defaults
            // were just created, even if the save itself failed and was only logged.
            IsFirstTimeCreateJsonFile = true;
            SaveHotKeySettings(hotkeyList);

            return hotkeyList;
        }
        /// <summary>
        /// Get the saved data from the json file and return it.
        /// </summary>
        /// <returns>hotkey list</returns>
        public static List<HotKeyClass> LoadHotKeys()
        {
            // Stays empty if any step below throws, so callers get an empty list, not an
            // exception, when the file is unreadable or malformed.
            List<HotKeyClass> hotkeyList = new List<HotKeyClass>(); // 默認值，防止異常情況
            try
            {
                string filePath = GetHotKeyFilePath();
                // Reset here so that the flag only turns true when this particular load had to
                // create the file.
                IsFirstTimeCreateJsonFile = false;

                // 檢查檔案是否存在
                if (!File.Exists(filePath))
                {
                    CreateHotKeyFile(); // 檔案不存在情況下進行檔案創建
                }

                // 讀取現有檔案內容
                string modelJson = File.ReadAllText(filePath);
                // A file holding only "null" (what serializing a null list produces) is treated as
                // corrupt. It is deleted, and the defaults are written and read back in its place.
                if (modelJson == "null")
                {
                    // 正常情況下不會發生此情況，發生此情況直接異常移除此json文件並創建一個新的
                    // 避免存入值到json異常挑不到正確的格式而受影響
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    CreateHotKeyFile();
                    modelJson = File.ReadAllText(filePath);
                }

                // 返回hotkey json檔
                hotkeyList = System.Text.Json.JsonSerializer.Deserialize<List<HotKeyClass>>(modelJson);
            }
            catch (Exception ex)
            {
                // Logged only. The method still returns, with the list left empty from the start.
                Log.Error("[DisplayWidgetCenter::LoadHotKeys] Error: " + ex.ToString());
            }
            return hotkeyList;
        }
        /// <summary>
        /// Save the parameters of the current hotkey to the json file.
        /// </summary>
        public static void SaveHotKeySettings(List<HotKeyClass> hotkeyList)
        {
            // Resolving the path also creates the folder and migrates the old file, so saving
            // works even before any load.
            string filePath = GetHotKeyFilePath();
            try
            {
                // Serializes the whole list and rewrites the file each time, so the file always
                // holds exactly the list passed in.
                string json = System.Text.Json.JsonSerializer.Serialize(hotkeyList);
                // 寫入JSON檔
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SaveHotKeySettings] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Subscribes the key-down handler and starts the hook. SetHookStart and SetHookStop resume
        /// and pause it afterwards without subscribing again.
        /// </summary>
        public void KeyBoardHookInitial()
        {
            keyBoardHook.KeyDownEvent += KeyBoardHook_KeyDown;
            keyBoardHook.HotKeyStart();
        }

        public void SetHookStart()
        {
            keyBoardHook.HotKeyStart();
        }

        public void SetHookStop()
        {
            keyBoardHook.HotKeyStop();
        }

        /// <summary>
        /// Turns on or off the Ctrl+arrow OSD navigation that CompareHotkey checks after the hotkey
        /// loop.
        /// </summary>
        public void SetEZOSDArrowStatus(bool isEnable)
        {
            keyBoardHook.isEnableEZOSD = isEnable;
        }

        /// <summary>
        /// Only stores the modifier state in this instance's fields. The matching in CompareHotkey
        /// reads the hook's own flags.
        /// </summary>
        public void UpdateModifierKeyFactors(bool ctrl, bool alt, bool shift)
        {
            ctrlPressed = ctrl;
            altPressed = alt;
            shiftPressed = shift;
        }

        /// <summary>
        /// Stores modifiers plus the key and its code in the instance fields, apart from the state
        /// that the hook tracks itself.
        /// </summary>
        public void UpdateHookKeyFactors(bool ctrl, bool alt, bool shift, Key key, int keycode)
        {
            ctrlPressed = ctrl;
            altPressed = alt;
            shiftPressed = shift;
            currentKey = key;
            currentKeyCode = keycode;
        }

        /// <summary>
        /// The hook reports a WinForms key code. Its integer value is the virtual-key code compared
        /// against the saved PlusKeyCode and MinusKeyCode, and KeyInterop turns it into a WPF Key
        /// for the OSD switch.
        /// </summary>
        private void KeyBoardHook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                int pressKeyCode = (int)e.KeyCode;
                Key pressKey = KeyInterop.KeyFromVirtualKey(pressKeyCode);

                //Check the actiones of calling Hotkeys and OSD
                CompareHotkey(pressKey, pressKeyCode);
            }
            catch
            {
                // Any failure is dropped here, so an error during a key press never reaches the
                // hook.
                return;
            }
        }

        //compare the key code and assgin command
        private void CompareHotkey(Key pressKey, int pressKeyCode)
        {
            try
            {
                // The list is reread from disk on every key press, so changes saved by the
                // settings UI take effect at the next press without restarting the hook.
                userList = HotKeyClass.LoadHotKeys();

                //Compare the user's changed key with the current hotkey to determine which command to trigger.
                foreach (HotKeyClass hotkeyItem in userList)
                {
                    //Hotkey Enable
                    if (hotkeyItem.PlusCtrlStatus == keyBoardHook.isCtrlPressed &&
                        hotkeyItem.PlusAltStatus == keyBoardHook.isAltPressed &&
                        hotkeyItem.PlusShiftStatus == keyBoardHook.isShiftPressed &&
                        hotkeyItem.PlusKeyCode == pressKeyCode && hotkeyItem.KeyEnable)
                    {
                        // The plus combination is tested first. An entry whose plus and minus
                        // combinations are identical therefore always acts as plus. The loop does
                        // not stop at a match, so every entry that matches fires.
                        GetTargetPhysicalMonitors();
                        // For EZOSD, plus and minus do the same thing: show the OSD on the next
                        // monitor of the clone group and remember it for navigation.
                        if (hotkeyItem.HotKeyId == HotKeyGroup.EZOSD)
                        {
                            targetHandler = GetTargetHandlerAndShowOSDByHotKey();
                        }
                        else
                        {
                            SetVCPByHotKeyID(hotkeyItem.HotKeyId, true);
                        }
                    }
                    else if (hotkeyItem.MinusCtrlStatus == keyBoardHook.isCtrlPressed &&
                        hotkeyItem.MinusAltStatus == keyBoardHook.isAltPressed &&
                        hotkeyItem.MinusShiftStatus == keyBoardHook.isShiftPressed &&
                        hotkeyItem.MinusKeyCode == pressKeyCode && hotkeyItem.KeyEnable)
                    {
                        // The monitor list is refreshed again because the plus branch was not
                        // taken for this entry.
                        GetTargetPhysicalMonitors();
                        if (hotkeyItem.HotKeyId == HotKeyGroup.EZOSD)
                        {
                            targetHandler = GetTargetHandlerAndShowOSDByHotKey();
                        }
                        else
                        {
                            SetVCPByHotKeyID(hotkeyItem.HotKeyId, false);
                        }
                    }
                }

                // After hotkey handling, key presses only drive the OSD while EZOSD arrow mode is
                // on.
                if (!keyBoardHook.isEnableEZOSD) return;

                //Deal with EZOSD.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Each navigation key is sent to targetHandler, the monitor chosen by the last
                    // EZOSD hotkey. Other keys are ignored.
                    switch (pressKey)
                    {
                        case Key.Up:
                            vcpAPI.SetOSDInstruction(targetHandler, VCPAPI.OSDOperate.Up);
                            break;
                        case Key.Down:
                            vcpAPI.SetOSDInstruction(targetHandler, VCPAPI.OSDOperate.Down);
                            break;
                        case Key.Right:
                            vcpAPI.SetOSDInstruction(targetHandler, VCPAPI.OSDOperate.Right);
                            break;
                        case Key.Left:
                            vcpAPI.SetOSDInstruction(targetHandler, VCPAPI.OSDOperate.Left);
                            break;
                        case Key.Enter:
                            vcpAPI.SetOSDInstruction(targetHandler, VCPAPI.OSDOperate.Enter);
                            break;
                        case Key.Back:
                            vcpAPI.SetOSDInstruction(targetHandler, VCPAPI.OSDOperate.Back);
                            break;
                    }
                }
            }
            catch
            {
                // Any exception, including a failed load or monitor query, ends handling of this
                // key press silently.
                return;
            }
        }

        /// <summary>
        /// Get information on the direct-connect screen.
        /// </summary>
        private void GetTargetPhysicalMonitors()
        {
            // Both values come from the same DisplayManager call sequence. The handler array and
            // the group count are expected to match in size for the indexing in
            // GetTargetHandlerAndShowOSDByHotKey.
            handler = displayManager.GetTargetDisplayPhysicalMonitorsArray();
            targetGroupCount = displayManager.cloneCount;
        }
        /// <summary>
        /// Gets information about physical monitors connected to all directly connected monitors and hides the directly connected monitors that have already been triggered
        /// </summary>
        /// <returns></returns>
        private IntPtr GetTargetHandlerAndShowOSDByHotKey()
        {
            // Moves the OSD to the next monitor of a clone group and returns the monitor that now
            // shows it. Example with 3 monitors: 98→99 closes [2] and shows [0], then 1 closes [0]
            // and shows [1], then 2 closes [1] and shows [2], then 3 closes [2] and shows [0].
            IntPtr retHandler = IntPtr.Zero;
            if (targetGroupCount >= 2)
            {
                cloneNumber++;
                // When the index passes the end, the last monitor's OSD is closed and the cycle
                // starts again at the first one.
                if (cloneNumber >= targetGroupCount)
                {
                    //close last one of group windows
                    retHandler = handler[targetGroupCount - 1].hPhysicalMonitor;
                    vcpAPI.SetOSDInstruction(retHandler, VCPAPI.OSDOperate.Close);
                    //Reset index and ready to trigger first one.
                    cloneNumber = 0;
                    retHandler = handler[cloneNumber].hPhysicalMonitor;
                }
                else
                {
                    // Closes the OSD on the previous monitor before the new one is shown, so only
                    // one menu is open at a time.
                    retHandler = handler[cloneNumber - 1].hPhysicalMonitor;
                    vcpAPI.SetOSDInstruction(retHandler, VCPAPI.OSDOperate.Close);
                    retHandler = handler[cloneNumber].hPhysicalMonitor;
                }
            }
            else
            {
                // With one monitor (or a count of 0), the index is pinned to 0 and the OSD is
                // shown on handler[0] each time.
                cloneNumber = 0;
                retHandler = handler[cloneNumber].hPhysicalMonitor;
            }
            // Show is sent in every branch, to the monitor whose handle is returned.
            vcpAPI.SetOSDInstruction(retHandler, VCPAPI.OSDOperate.Show);
            return retHandler;
        }
        /// <summary>
        /// Enable or disable the corresponding direct connect according to the virtual key input.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isPlus"></param>
        private void SetVCPByHotKeyID(HotKeyGroup id, bool isPlus)
        {
            //ProArt use default DDCCI
            int delayTimes = 8;
            // Adjusts one setting on the first physical monitor by reading its current value,
            // waiting, then writing a new one. Each read and each write waits Delay_Time × 8 on
            // ProArt and Delay_Time × 2 otherwise. For example, with a Delay_Time of 50 that is
            // 400 ms or 100 ms before each step.
            bool result = false;
            uint currentValue = 0;
            uint maValue = 0;
            // Only the first monitor of the group is adjusted, even when several displays are
            // cloned.
            IntPtr tempHandler = handler[0].hPhysicalMonitor;//Use first windows ptr to switch

            switch (id)
            {
                case HotKeyGroup.Brightness:

                    // This same ProArt check is repeated in every case, so delayTimes is 8 only
                    // for ProArt.
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetBrightness(tempHandler, ref currentValue, ref maValue);

                    Log.Information("[DisplayWidgetCenter::SetVCPByHotKeyID] currentValue: " + currentValue.ToString() + " ,maValue: " + maValue.ToString() + " ,success: " + result.ToString());

                    // Nothing is written when the read fails, so a monitor that does not answer is
                    // left unchanged.
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (isPlus)
                        {
                            // Steps by 5 and clamps to the reported maximum. For example, 97 with
                            // a maximum of 100 becomes 102 and is then clamped to 100.
                            currentValue += 5;
                            if (currentValue > maValue) currentValue = maValue;
                        }
                        else
                        {
                            // currentValue is unsigned, so it is checked before subtracting. For
                            // example, 3 goes to 0 where 3 - 5 would wrap to a huge value.
                            if (currentValue >= 5)
                                currentValue -= 5;
                            else
                                currentValue = 0;
                        }

                        vcpAPI.SetBrightness(tempHandler, currentValue);
                    }
                    break;

                // Contrast uses the same read, step-by-5, clamp and write pattern as brightness.
                case HotKeyGroup.Contrast:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetContrast(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (isPlus)
                        {
                            currentValue += 5;
                            if (currentValue > maValue) currentValue = maValue;
                        }
                        else
                        {
                            if (currentValue >= 5)
                                currentValue -= 5;
                            else
                                currentValue = 0;
                        }
                        vcpAPI.SetContrast(tempHandler, currentValue);
                    }
                    break;

                // Saturation follows the same step-by-5 pattern with the same clamping at 0 and
                // the maximum.
                case HotKeyGroup.Saturation:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetSaturation(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (isPlus)
                        {
                            currentValue += 5;
                            if (currentValue > maValue) currentValue = maValue;
                        }
                        else
                        {
                            if (currentValue >= 5)
                                currentValue -= 5;
                            else
                                currentValue = 0;
                        }
                        vcpAPI.SetSaturation(tempHandler, currentValue);
                    }
                    break;

                // Settings with few levels (OD, blue light filter, shadow boost) step by 1 instead
                // of 5, with the same unsigned-safe floor at 0 and clamp at the maximum.
                case HotKeyGroup.OD:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetOD(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (isPlus)
                        {
                            // For example, at level 2 with a maximum of 2, plus stays at 2 and
                            // minus goes to 1.
                            currentValue++;
                            if (currentValue > maValue) currentValue = maValue;
                        }
                        else
                        {
                            if (currentValue >= 1)
                                currentValue--;
                            else
                                currentValue = 0;
                        }
                        vcpAPI.SetOD(tempHandler, currentValue);
                    }
                    break;

                case HotKeyGroup.BlueLightFilter:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetBlueLightFilter(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (isPlus)
                        {
                            currentValue++;
                            if (currentValue > maValue) currentValue = maValue;
                        }
                        else
                        {
                            if (currentValue >= 1)
                                currentValue--;
                            else
                                currentValue = 0;
                        }
                        vcpAPI.SetBlueLightFilter(tempHandler, currentValue);
                    }
                    break;
                case HotKeyGroup.ShadowBoost:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetShadowBoost(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (isPlus)
                        {
                            currentValue++;
                            if (currentValue > maValue) currentValue = maValue;
                        }
                        else
                        {
                            if (currentValue >= 1)
                                currentValue--;
                            else
                                currentValue = 0;
                        }
                        vcpAPI.SetShadowBoost(tempHandler, currentValue);
                    }
                    break;

                // ASCR is a toggle: plus and minus both flip it from whatever state is read.
                case HotKeyGroup.ASCR:
                    bool enableASCR = false;
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    if (DisplayVariables.IsNewVCP)
                    {
                        // Under the new VCP layout the state is bit 1 of the toggle-settings
                        // value. For example, 0x06 gives (6 & 2) >> 1 = 1, so ASCR counts as on
                        // and is set to 0.
                        result = vcpAPI.GetToggleSettings2(tempHandler, ref currentValue, ref maValue);
                        uint bit2 = (currentValue & 0x02) >> 1;
                        if (bit2 == 1) enableASCR = true;
                    }
                    else
                    {
                        // Under the old layout the ASCR value itself is read, and only 1 counts as
                        // on.
                        result = vcpAPI.GetASCR(tempHandler, ref currentValue, DisplayVariables.IsNewVCP);
                        if (currentValue == 1) enableASCR = true;
                    }
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (!enableASCR)
                            vcpAPI.SetASCR(tempHandler, 1, DisplayVariables.IsNewVCP);
                        else
                            vcpAPI.SetASCR(tempHandler, 0, DisplayVariables.IsNewVCP);
                    }
                    break;
                // Toggles PIP/PBP. A nonzero mode from 1 to 8 is remembered and then turned off,
                // and 0 turns it back on with the remembered mode. For example, reading 3 stores 3
                // and sets 0, and the next press reads 0 and sets 3.
                case HotKeyGroup.PIPPBP:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetPIPPBPMode(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        // Values of 9 or above match neither branch, so they are neither
                        // remembered nor changed.
                        if (currentValue != 0 && currentValue > 0 && currentValue < 9)
                            PIPPBPEnableMode = currentValue;
                        if (currentValue == 0)
                            vcpAPI.SetPIPPBPMode(tempHandler, PIPPBPEnableMode);
                        else if (currentValue > 0 && currentValue < 9)
                            vcpAPI.SetPIPPBPMode(tempHandler, 0);
                    }
                    break;
                // Switches KVM between the two values 1 and 2. A read of 1 sets 2, and any other
                // value, 0 included, sets 1.
                case HotKeyGroup.KVM:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetKVMMode(tempHandler, ref currentValue, ref maValue);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (currentValue == 1)
                            vcpAPI.SetKVMMode(tempHandler, 2);
                        else
                            vcpAPI.SetKVMMode(tempHandler, 1);
                    }
                    break;
                // Flips power saving between 0 and 1. Any other value that is read is left as it
                // is.
                case HotKeyGroup.PowerSaving:
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        delayTimes = 2;

                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                    result = vcpAPI.GetPowerSaving(tempHandler, ref currentValue, ref maValue, DisplayVariables.IsNewVCP);
                    if (result)
                    {
                        //Limit the setting range, different model values may be different
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time * delayTimes);
                        if (currentValue == 0)
                            vcpAPI.SetPowerSaving(tempHandler, 1, DisplayVariables.IsNewVCP);
                        else if (currentValue == 1)
                            vcpAPI.SetPowerSaving(tempHandler, 0, DisplayVariables.IsNewVCP);
                    }
                    break;
            }
        }
        /// <summary>
        /// Detect and save the current modifier key status.
        /// </summary>
        /// <returns></returns>
        public ModifierKeyGroup GetModifierKeyStatus()
        {
            // Polls WPF's keyboard state directly, counting the left or right key of each pair as
            // pressed, independent of the hook's flags.
            bool isCtrlPressed = false, isAltPressed = false, isShiftPressed = false;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                isCtrlPressed = true;
            }

            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                isAltPressed = true;
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                isShiftPressed = true;
            }

            return new ModifierKeyGroup
            {
                Ctrl = isCtrlPressed,
                Alt = isAltPressed,
                Shift = isShiftPressed
            };
        }
        #endregion
    }
}
