// The dial and light bar under Mono: the MCA02 dial (HidLibrary stand-in) driving the monitor over
// DDC/CI (dxva2 stand-in), and the light bar schedule's trigger. HotKeyClass, Gamepad and
// LightBarLightingPage cannot be loaded by Mono (each holds a WPF type, directly or through
// DisplayManager).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using DisplayWidgetCenter.Tests.Monitor;
using HidLibrary;
using Xunit;

namespace DisplayWidgetCenter.Tests.DialLightBarHotkeys
{
    /// <summary>Shares the dxva2 stand-in's monitor with the Monitor tests, so it runs in their collection.</summary>
    [Collection(StandInMonitor.Collection)]
    public class DialLightBarHotkeysTests
    {
        private const uint EzOsdCode = 0xEB;

        /// <summary>One monitor (HMONITOR 1, the one under the cursor) answering the EZ OSD code; returns its physical handle.</summary>
        private static IntPtr OpenMonitor()
        {
            IntPtr monitor = StandInMonitor.Open("(vcp(EB))");
            StandInMonitor.StubSetVCPFeature(0, EzOsdCode, 99, 99);
            return monitor;
        }

        private bool WaitForVcp(IntPtr monitor, uint code, uint value)
        {
            return SpinWait.SpinUntil(() => StandInMonitor.Read(monitor, code) == value, 3000);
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
        public void Dial_EnterPressAndReleaseAreBothReported()
        {
            IntPtr monitor = OpenMonitor();
            var dial = new HidDevice("mca02", 0xB05, 0x1CE0, unchecked((short)65472), 14);
            HidDevices.Add(dial);
            var manager = new OSDControlManager();
            var keys = new System.Collections.Concurrent.ConcurrentQueue<string>();
            BRIVERIADialHelper.DialKeyEventHandler onKey = (sender, e) => keys.Enqueue(e.KeyInfo);
            BRIVERIADialHelper.Instance.DialKeyReceived += onKey;
            try
            {
                manager.SyncMonitorPtr(monitor);
                manager.Initial();

                dial.QueueInputReport(11, new byte[] { 0x01, 0x00, 0x00, 0x00 });   // five-way Enter down
                Assert.True(WaitForVcp(monitor, EzOsdCode, (uint)VCPAPI.OSDOperate.Enter));
                dial.QueueInputReport(11, new byte[] { 0x00, 0x00, 0x00, 0x00 });   // Enter up
                Assert.True(SpinWait.SpinUntil(() => keys.Contains("fivewayKeyEnterReleased"), 3000));
            }
            finally
            {
                BRIVERIADialHelper.Instance.DialKeyReceived -= onKey;
                manager.Deactivate();
                HidDevices.Remove(dial);
            }
        }

        [Fact]
        public void Dial_HeldKeyRepeatsAtTheSlowestStepBeforeASpeedIsSet()
        {
            // The second monitor: managers of earlier tests stay subscribed to the dial and drive the first.
            IntPtr monitor = StandInMonitor.Open(2, "(vcp(EB))")[1];
            var dial = new HidDevice("mca02", 0xB05, 0x1CE0, unchecked((short)65472), 14);
            HidDevices.Add(dial);
            var manager = new OSDControlManager();
            var keys = new System.Collections.Concurrent.ConcurrentQueue<string>();
            BRIVERIADialHelper.DialKeyEventHandler onKey = (sender, e) => keys.Enqueue(e.KeyInfo);
            BRIVERIADialHelper.Instance.DialKeyReceived += onKey;
            int repeats = 0;
            try
            {
                manager.SyncMonitorPtr(monitor);
                manager.Initial();

                dial.QueueInputReport(11, new byte[] { 0x02, 0x00, 0x00, 0x00 });   // five-way Up held
                Assert.True(WaitForVcp(monitor, EzOsdCode, (uint)VCPAPI.OSDOperate.Up));
                Thread.Sleep(600);   // past the 400 ms hold: repeating
                // Each Up the monitor receives in one second is counted and taken back.
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < 1000)
                {
                    uint current = 0, maximum = 0;
                    DDCMethods.GetVCPFeatureAndVCPFeatureReply(monitor, EzOsdCode, IntPtr.Zero, ref current, ref maximum);
                    if (current == (uint)VCPAPI.OSDOperate.Up)
                    {
                        repeats++;
                        StandInMonitor.StubSetVCPFeature(1, EzOsdCode, 99, 99);
                    }
                }
                dial.QueueInputReport(11, new byte[] { 0x00, 0x00, 0x00, 0x00 });   // release
                Assert.True(SpinWait.SpinUntil(() => keys.Contains("fivewayKeyUpReleased"), 3000));
            }
            finally
            {
                BRIVERIADialHelper.Instance.DialKeyReceived -= onKey;
                manager.Deactivate();
                HidDevices.Remove(dial);
            }
            Assert.InRange(repeats, 1, 10);   // about one Up every 200 ms, not a flood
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
                manager.DialValue = OSDControlManager.DialType.BRIVERIA_Radial;

                var written = dial.WrittenFeatureReports;
                Assert.Contains(written, r => r.SequenceEqual(new byte[] { 10, 0xC0, 0x05, 1, 0 }));
                Assert.Contains(written, r => r.SequenceEqual(new byte[] { 10, 0xC0, 0x03, 2, 0 }));
                Assert.True(manager.GetVibrationStatus());
                Assert.Equal(OSDControlManager.DialType.BRIVERIA_Radial, manager.GetCurrentDialType());
                // The adjustment speed is rounded and clamped to the four repeat steps.
                Assert.Equal(new[] { 200, 100, 50 }, new[] { -3, 2.4, 7 }.Select(OSDControlManager.GetContinuousInputInterval));
            }
            finally
            {
                manager.Deactivate();
                HidDevices.Remove(dial);
            }
        }

        /// <summary>
        /// The OSD tab's shortcut list: DisplayManager stores the capability's fb values as
        /// GetShortcutStringFromDictionary joins them, and OSDControlPage reads that value, and on a
        /// later sync its own written-back form, through ExtractTwoCharHexCodes.
        /// </summary>
        [Fact]
        public void OsdShortcuts_StoredCapabilityCodesAreReadOnEverySync()
        {
            var displayManager = FormatterServices.GetUninitializedObject(typeof(DisplayManager));
            object Call(string method, object argument) =>
                typeof(DisplayManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(displayManager, new[] { argument });

            var codes = Call("NewCapabilityParserMethod", new StringBuilder("(prot(monitor)model(VG27AQ3A)vcp(10 12 FB(02 01 03 06 0C))mccs_ver(2.2))"));
            string extracted = StringParserHelper.ExtractTwoCharHexCodes((string)Call("GetShortcutStringFromDictionary", codes));
            Assert.Contains("0c", extracted);
            Assert.DoesNotContain("05", extracted);
            Assert.Equal(extracted, StringParserHelper.ExtractTwoCharHexCodes(extracted));
        }

        [Fact]
        public void Schedule_TriggerIsSetForItsMinuteAndNeverForOneBegun()
        {
            var trigger = new TimerTrigger();
            trigger.TimerInitial();
            var timer = (System.Timers.Timer)typeof(TimerTrigger).GetField("timer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            int Minute() { DateTime t = DateTime.Now; return t.Hour * 60 + t.Minute; }

            trigger.SetTriggerTime(Minute());   // this minute has begun: refused
            Assert.False(timer.Enabled);

            trigger.SetTriggerTime(Minute() + 1);   // the time re-read, so a minute turned meanwhile does not matter
            Assert.True(timer.Enabled);
            Assert.InRange(timer.Interval, 1000, 61000);   // the next minute's start, plus a second
            trigger.StopAndRemoveTriggerTime();
        }
    }
}
