// Jobs 10-12: the MCA02 dial (HidLibrary stand-in), hotkeys and gamepad (SharpDX stand-in) driving the
// monitor over DDC/CI (dxva2 stand-in), and the light bar schedule. The hotkey and gamepad paths find
// the monitor under the cursor through user32, so they run on Windows only.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using HidLibrary;
using SharpDX.XInput;
using Xunit;

namespace DisplayWidgetCenter.Tests.DialLightBarHotkeys
{
    /// <summary>Shares the dxva2 stand-in's monitor with the Monitor tests, so it runs in their collection.</summary>
    [Collection("MonitorTests")]
    public class DialLightBarHotkeysTests
    {
        [DllImport("dxva2.dll")] private static extern void StubSetMonitorCount(int count);
        [DllImport("dxva2.dll")] private static extern void StubSetCapabilities(int index, string caps);
        [DllImport("dxva2.dll")] private static extern void StubSetVCPFeature(int index, uint code, uint current, uint maximum);

        private const uint EzOsdCode = 0xEB;
        private const uint BrightnessCode = 0x10;
        private readonly VCPAPI vcpAPI = new VCPAPI();

        /// <summary>One monitor (HMONITOR 1, the one under the cursor) answering brightness and the EZ OSD code; returns its physical handle.</summary>
        private static IntPtr OpenMonitor()
        {
            StubSetMonitorCount(1);
            StubSetCapabilities(0, "(vcp(10 12 EB))");
            StubSetVCPFeature(0, BrightnessCode, 50, 100);
            StubSetVCPFeature(0, EzOsdCode, 99, 99);
            uint count = 0;
            DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR((IntPtr)1, ref count);
            var monitors = new DDCStructures.PHYSICAL_MONITOR[count];
            DDCMethods.GetPhysicalMonitorsFromHMONITOR((IntPtr)1, count, monitors);
            return monitors[0].hPhysicalMonitor;
        }

        private uint ReadVcp(IntPtr monitor, uint code)
        {
            uint current = 0, maximum = 0;
            vcpAPI.GetVCPCodeBasic(monitor, code, ref current, ref maximum);
            return current;
        }

        private bool WaitForVcp(IntPtr monitor, uint code, uint value)
        {
            return SpinWait.SpinUntil(() => ReadVcp(monitor, code) == value, 3000);
        }

        [Fact]
        public void Dial_TurnAndKeyBecomeTheirEzOsdSteps()
        {
            IntPtr monitor = OpenMonitor();
            var dial = new HidDevice("mca02", 0xB05, 0x1CE0, unchecked((short)65472), 14);
            HidDevices.Add(dial);
            var manager = new OSDControlManager();
            try
            {
                manager.SyncMonitorPtr(monitor);
                manager.Initial();
                Assert.True(BRIVERIADialHelper.Instance.IsConnected);

                dial.QueueInputReport(11, new byte[] { 0x00, 0x01, 0x00, 0x00 });   // one clockwise step
                Assert.True(WaitForVcp(monitor, EzOsdCode, (uint)VCPAPI.OSDOperate.Up));
                dial.QueueInputReport(11, new byte[] { 0x00, 0x00, 0x00, 0x00 });   // release
                dial.QueueInputReport(11, new byte[] { 0x00, 0x00, 0x00, 0x10 });   // OSD key 9
                Assert.True(WaitForVcp(monitor, EzOsdCode, (uint)VCPAPI.OSDOperate.Close));
                dial.QueueInputReport(11, new byte[] { 0x00, 0x00, 0x00, 0x00 });
            }
            finally
            {
                manager.Deactivate();
                HidDevices.Remove(dial);
            }
        }

        [Fact]
        public void Dial_PreferencesAreWrittenToTheDialAndReadBack()
        {
            var dial = new HidDevice("mca02", 0xB05, 0x1CE0, unchecked((short)65472), 14);
            HidDevices.Add(dial);
            var manager = new OSDControlManager();
            try
            {
                manager.Initial();
                manager.VibrationValue = true;
                manager.DailValue = OSDControlManager.DailType.BRIVERIA_Radial;

                var written = dial.WrittenFeatureReports;
                Assert.Contains(written, r => r.SequenceEqual(new byte[] { 10, 0xC0, 0x05, 1, 0 }));
                Assert.Contains(written, r => r.SequenceEqual(new byte[] { 10, 0xC0, 0x03, 2, 0 }));
                Assert.True(manager.GetVibrationStatus());
                Assert.Equal(OSDControlManager.DailType.BRIVERIA_Radial, manager.GetCurrentDailType());
                // The adjustment speed is rounded and clamped to the four repeat steps.
                Assert.Equal(new[] { 200, 100, 50 }, new[] { -3, 2.4, 7 }.Select(OSDControlManager.GetContinuousInputInterval));
            }
            finally
            {
                manager.Deactivate();
                HidDevices.Remove(dial);
            }
        }

        /// <summary>Binds Brightness + to Ctrl + Alt + B through hotkey.json and returns the loaded list.</summary>
        private static System.Collections.Generic.List<HotKeyClass> SaveBrightnessHotKey()
        {
            var list = HotKeyClass.LoadHotKeys();
            HotKeyClass brightness = list.Single(h => h.HotKeyId == HotKeyGroup.Brightness);
            brightness.KeyEnable = true;
            brightness.PlusCtrlStatus = brightness.PlusAltStatus = true;
            brightness.PlusShiftStatus = false;
            brightness.PlusKeyCode = 0x42;
            brightness.PlusKeySetString = "Ctrl + Alt + B";
            HotKeyClass.SaveHotKeySettings(list);
            return HotKeyClass.LoadHotKeys();
        }

        private static void Press(KeyBoardHook hook, params int[] virtualKeys)
        {
            MethodInfo process = typeof(KeyBoardHook).GetMethod("ProcessKey", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (int key in virtualKeys)
            {
                process.Invoke(hook, new object[] { 0x100, key });
            }

            foreach (int key in Enumerable.Reverse(virtualKeys))
            {
                process.Invoke(hook, new object[] { 0x101, key });
            }
        }

        [WindowsOnlyFact("HotKeyClass builds a DisplayManager, whose DisplayFWUpdateManager holds a WPF window; Mono cannot load WPF.")]
        public void HotKeys_AreSavedAndLoadedBack()
        {
            HotKeyClass brightness = SaveBrightnessHotKey().Single(h => h.HotKeyId == HotKeyGroup.Brightness);

            Assert.True(brightness.KeyEnable && brightness.PlusCtrlStatus && brightness.PlusAltStatus && !brightness.PlusShiftStatus);
            Assert.Equal((0x42, "Ctrl + Alt + B"), (brightness.PlusKeyCode, brightness.PlusKeySetString));
        }

        [WindowsOnlyFact("As above, and KeyInterop, which Mono's WindowsBase does not implement.")]
        public void HotKeys_PressedCombinationSetsItsVcpValueAndOthersDoNothing()
        {
            IntPtr monitor = OpenMonitor();
            SaveBrightnessHotKey();
            UserVariables.UIsHotKeyEnable = true;
            var hotKeys = new HotKeyClass();
            hotKeys.KeyBoardHookInitial();
            hotKeys.SetHookStart();
            var hook = (KeyBoardHook)typeof(HotKeyClass).GetField("keyBoardHook", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hotKeys);
            try
            {
                Press(hook, 0x11, 0x12, 0x43);   // Ctrl + Alt + C: no hotkey
                Assert.Equal(50u, ReadVcp(monitor, BrightnessCode));

                Press(hook, 0x11, 0x12, 0x42);   // Ctrl + Alt + B: Brightness +10
                Assert.Equal(60u, ReadVcp(monitor, BrightnessCode));
            }
            finally
            {
                hotKeys.SetHookStop();
            }
        }

        [WindowsOnlyFact("Gamepad holds a HotKeyPage (WPF) and a DisplayManager; Mono cannot load WPF.")]
        public void Gamepad_ButtonsBecomeTheirEzOsdSteps()
        {
            IntPtr monitor = OpenMonitor();
            var pad = new Gamepad { IsCheckAllKey = true };
            pad.SyncHotKeyClassSettings(new HotKeyClass());
            Controller.AttachPad(UserIndex.One, new SharpDX.XInput.Gamepad { Buttons = GamepadButtonFlags.DPadUp });
            pad.IsGamePadHotkeyEnable = true;
            Task polling = Task.Run(() => pad.PollingKeyHooker());
            try
            {
                Assert.True(WaitForVcp(monitor, EzOsdCode, (uint)VCPAPI.OSDOperate.Up));
                Controller.AttachPad(UserIndex.One, new SharpDX.XInput.Gamepad { Buttons = GamepadButtonFlags.B });
                Assert.True(WaitForVcp(monitor, EzOsdCode, (uint)VCPAPI.OSDOperate.Back));
            }
            finally
            {
                pad.IsGamePadHotkeyEnable = false;
                Controller.DetachPad(UserIndex.One);
                polling.Wait(2000);
            }
        }

        [Fact]
        public void Schedule_TriggerIsSetForItsMinuteAndNeverForOneBegun()
        {
            var trigger = new TimerTrigger();
            int fired = 0;
            trigger.Triggered += (sender, e) => fired++;
            trigger.TimerInitial();
            var timer = (System.Timers.Timer)typeof(TimerTrigger).GetField("timer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            int now = DateTime.Now.Hour * 60 + DateTime.Now.Minute;

            trigger.SetTriggerTime(now);   // this minute has begun: refused
            Assert.False(timer.Enabled);

            trigger.SetTriggerTime(now + 1);
            Assert.True(timer.Enabled);
            Assert.InRange(timer.Interval, 1000, 61000);   // the next minute's start, plus a second
            Thread.Sleep(200);
            Assert.Equal(0, fired);
            trigger.StopAndRemoveTriggerTime();
        }
    }

    /// <summary>A fact skipped, with its reason, where Mono runs the tests.</summary>
    public sealed class WindowsOnlyFactAttribute : FactAttribute
    {
        public WindowsOnlyFactAttribute(string reason)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Skip = reason;
            }
        }
    }
}
