/*
 * Polls a monitor's orientation over DDC/CI on a three-second dispatcher timer and rotates Windows
 * displays to match. SyncDeviceParameters stores the monitor handle, names, screens and rotate
 * list that every tick reads. SetAutoPivotProcedure hooks the tick, and SetAutoPivotStartStop
 * starts or stops polling. Each tick hands the work to a thread-pool thread, which reads the
 * orientation code and compares it with the last code seen. On a change it maps the code to an
 * Orientations value and passes it to AutoRotationHelper, either directly or through
 * AssignRotationCommand. The last code seen is kept in a field shared across ticks and reset when
 * polling stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;
using H.Pipes.Args;
using Serilog;
using H.Pipes;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter
{
    public class AutoRotationManager
    {
        /// <summary>
        /// Used on each poll to read the current orientation code and a control value for the
        /// monitor behind hMonitor.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Given its interval and handler by SetAutoPivotProcedure and started or stopped by
        /// SetAutoPivotStartStop; its Tick runs on the dispatcher thread that created it.
        /// </summary>
        DispatcherTimer PivotTimer = new DispatcherTimer();
        /// <summary>
        /// Last orientation code read; a rotation is issued only when a new read differs from it.
        /// It starts at, and is reset to, 0xFE so the first successful read after starting counts
        /// as a change, unless the monitor reports that same value.
        /// </summary>
        private uint previousOrientation = 0xFE;
        IntPtr hMonitor;
        Screen[] allScreens;
        Screen targetScreen;
        String deviceName;
        String seriesNumber;
        /// <summary>
        /// Entries matched by friendly name and serial number, or by name alone in the dual-display
        /// path, to find the index passed to the index-based rotate calls.
        /// </summary>
        List<DeviceRotateInfo> rotateList = new List<DeviceRotateInfo>();
        /// <summary>
        /// Public flag mirroring whether polling is running; only SetAutoPivotStartStop sets it.
        /// </summary>
        public bool isAutoRotateProcessing = false;
        /// <summary>
        /// Together with a device name containing mq149cd, this selects SetAutoPivotForMQ149CD
        /// instead of SetAutoPivot.
        /// </summary>
        bool isDualDisplayExist = false;

        /// <summary>
        /// Copies the caller's device state into fields that every tick reads. The list and screen
        /// array are reference types, so later changes the caller makes to them are seen by the
        /// poll. Call this before starting the timer, because a tick lowercases deviceName.
        /// </summary>
        public void SyncDeviceParameters(IntPtr ptr, String devicename, String sn, Screen[] allscreens, Screen screen, List<DeviceRotateInfo> rList, bool isdualdisplayexist)
        {
            hMonitor = ptr;
            rotateList = rList;
            targetScreen = screen;
            allScreens = allscreens; ;
            deviceName = devicename;
            seriesNumber = sn;
            isDualDisplayExist = isdualdisplayexist;
        }

        /// <summary>
        /// Sets the three-second interval and attaches the tick handler. Call it once before
        /// starting: each call adds another handler, and each tick would then queue the poll once
        /// per handler.
        /// </summary>
        public void SetAutoPivotProcedure()
        {
            PivotTimer.Interval = TimeSpan.FromSeconds(3);
            PivotTimer.Tick += EnableAutoPivot;
        }

        /// <summary>
        /// Runs on the timer's thread and returns right after queuing the poll. The choice between
        /// the dual-display path and the general path is made on the worker thread, using the field
        /// values current at that moment.
        /// </summary>
        private void EnableAutoPivot(object sender, EventArgs e)
        {
            try
            {
                // run heavy action in background thread
                ThreadPool.QueueUserWorkItem(state =>
                {
                    // Case-insensitive substring match, so any name containing mq149cd takes the
                    // dual-display path, but only while isDualDisplayExist is set.
                    if ((deviceName.ToLower().Contains("mq149cd")) && isDualDisplayExist)
                    {
                        SetAutoPivotForMQ149CD();
                    }
                    else
                    {
                        SetAutoPivot();
                    }
                });
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::StartAutoPivot] Enable AutoPivot Fail");
            }
        }

        /// <summary>
        /// Starting begins the three-second ticks. Stopping halts them and resets
        /// previousOrientation, so a restart reapplies the monitor's orientation even if it did not
        /// change while polling was stopped.
        /// </summary>
        public void SetAutoPivotStartStop(bool isStart)
        {
            Log.Information("[DisplayWidgetCenter::SetAutoPivotStartStop] Is AutoPivot Start: " + isStart);
            if (isStart == true)
            {
                PivotTimer.Start();
                isAutoRotateProcessing = true;
            }
            else
            {
                PivotTimer.Stop();
                isAutoRotateProcessing = false;
                previousOrientation = 0xFE;
            }
        }

        /// <summary>
        /// Reads the orientation once and rotates only when the code differs from the last one.
        /// Example: with previousOrientation 241, a read of 243 maps to DEGREES_CW_90 and rotates
        /// targetScreen; a second read of 243 on the next tick does nothing.
        /// </summary>
        private void SetAutoPivot()
        {
            uint control = 0;
            uint curOrientation = 0;
            int monitorIndex = 0;
            int deviceType = 0;
            Orientations currentOrientation = Orientations.DEGREES_CW_0;

            // When several rotate-list entries match both name and serial number, the last one's
            // DeviceIndex wins; with no match the index stays 0.
            if (deviceName != null)
            {
                string tempDeviceName = deviceName;
                foreach (var list in rotateList)
                {
                    if (tempDeviceName == list.DeviceFriendName &&
                        (list.DeviceFriendName != "") &&
                        seriesNumber == list.SeriesNumber)
                    {
                        monitorIndex = list.DeviceIndex;
                    }
                }
            }

            // Nothing happens, and previousOrientation keeps its value, when the read fails or
            // reports a zero control value.
            if (vcpAPI.GetOrientation(hMonitor, ref curOrientation, ref control) && control != 0)
            {
                if (curOrientation != previousOrientation)
                {
                    Log.Debug("[DisplayWidgetCenter::SetAutoPivot] Monitor Index: " + monitorIndex);
                    Log.Debug("[DisplayWidgetCenter::SetAutoPivot] Device Type: " + deviceType);
                    Log.Debug("[DisplayWidgetCenter::SetAutoPivot] Cuurrent Orientation: " + curOrientation);

                    // Display orientations accept DEGREES_CW_0, DEGREES_CW_90, DEGREES_CW_180, DEGREES_CW_270

                    // Freestanding monitor
                    // DDC/CI mode: 1 | 2 | 3 | 4 or 241 | 243 | 242 | 240
                    if (deviceType == 0)
                    {
                        // Codes 1 to 4, or 241, 243, 242 and 240, map to 0, 90, 180 and 270
                        // degrees as listed. Any other code keeps the default DEGREES_CW_0, so the
                        // display is still rotated to 0 degrees and the code is recorded as seen.
                        switch (curOrientation)
                        {
                            case 1:
                            case 241:
                                currentOrientation = Orientations.DEGREES_CW_0;
                                break;
                            case 2:
                            case 243:
                                currentOrientation = Orientations.DEGREES_CW_90;
                                break;
                            case 3:
                            case 242:
                                currentOrientation = Orientations.DEGREES_CW_180;
                                break;
                            case 4:
                            case 240:
                                currentOrientation = Orientations.DEGREES_CW_270;
                                break;
                        }
                        // Passes the screen object, so AssignRotationCommand rotates by screen and
                        // ignores the index and type; if targetScreen is null, it falls back to
                        // the index-based call with index 0.
                        AssignRotationCommand(targetScreen, 0, currentOrientation, 0);
                        // Recorded before returning, so the same code on later ticks is skipped.
                        previousOrientation = curOrientation;
                        return;
                    }
                    else if (deviceType == 1)
                    {
                        // DDC/CI mode: 2 | 3 | 4 | 5 or 241 | 243 | 242 | 240
                        switch (curOrientation)
                        {
                            // This mapping is one higher than the branch above: 2 to 5 stand for 0
                            // to 270 degrees, while the 24x codes keep the same meaning.
                            case 2:
                            case 241:
                                currentOrientation = Orientations.DEGREES_CW_0;
                                break;
                            case 3:
                            case 243:
                                currentOrientation = Orientations.DEGREES_CW_90;
                                break;
                            case 4:
                            case 242:
                                currentOrientation = Orientations.DEGREES_CW_180;
                                break;
                            case 5:
                            case 240:
                                currentOrientation = Orientations.DEGREES_CW_270;
                                break;
                        }
                        // No screen is passed, so the rotation goes by monitorIndex through the
                        // type 1 rotate call.
                        AssignRotationCommand(null, monitorIndex, currentOrientation, 1);
                        previousOrientation = curOrientation;
                        return;
                    }
                    else if (deviceType == 2)
                    {
                        // DDC/CI mode: 2 | 3 | 4 | 5 or 241 | 243 | 242 | 240
                        switch (curOrientation)
                        {
                            case 2:
                            case 241:
                                currentOrientation = Orientations.DEGREES_CW_0;
                                break;
                            case 3:
                            case 243:
                                currentOrientation = Orientations.DEGREES_CW_90;
                                break;
                            case 4:
                            case 242:
                                currentOrientation = Orientations.DEGREES_CW_180;
                                break;
                            case 5:
                            case 240:
                                currentOrientation = Orientations.DEGREES_CW_270;
                                break;
                        }
                        // Same mapping as the type 1 branch, but routed to the type 2 rotate call.
                        AssignRotationCommand(null, monitorIndex, currentOrientation, 2);
                        previousOrientation = curOrientation;
                        return;
                    }
                }
                // Reached when the code equals the previous one, so this only rewrites the same
                // value.
                previousOrientation = curOrientation;
            }
        }

        /// <summary>
        /// Dual-display variant: one orientation read is applied to every rotate-list entry whose
        /// friendly name contains mq149cd, so all those displays turn together.
        /// </summary>
        private void SetAutoPivotForMQ149CD()
        {
            uint control = 0;
            uint curOrientation = 0;
            int monitorIndex = 0;
            int deviceType = 0;
            Orientations currentOrientation = Orientations.DEGREES_CW_0;

            if (vcpAPI.GetOrientation(hMonitor, ref curOrientation, ref control) && control != 0)
            {
                // previousOrientation is updated only after the loop, so every matching entry sees
                // the same change test within one poll.
                foreach (var list in rotateList)
                {
                    // This local name shadows the field and serves as the fixed match key;
                    // matching here ignores the serial number.
                    string deviceName = "mq149cd";
                    if (list.DeviceFriendName.ToLower().Contains(deviceName))
                    {
                        monitorIndex = list.DeviceIndex;
                        
                        if (curOrientation != previousOrientation)
                        {
                            Log.Information("[DisplayWidgetCenter::SetAutoPivotForMQ149CD] Monitor Index: " + monitorIndex);
                            Log.Information("[DisplayWidgetCenter::SetAutoPivotForMQ149CD] Device Type: " + deviceType);
                            Log.Information("[DisplayWidgetCenter::SetAutoPivotForMQ149CD] Cuurrent Orientation: " + curOrientation);

                            // Freestanding monitor
                            // DDC/CI mode: 1 | 2 | 3 | 4 or 241 | 243 | 242 | 240
                            if (deviceType == 0)
                            {
                                switch (curOrientation)
                                {
                                    case 1:
                                    case 241:
                                        currentOrientation = Orientations.DEGREES_CW_0;
                                        break;
                                    case 2:
                                    case 243:
                                        currentOrientation = Orientations.DEGREES_CW_90;
                                        break;
                                    case 3:
                                    case 242:
                                        currentOrientation = Orientations.DEGREES_CW_180;
                                        break;
                                    case 4:
                                    case 240:
                                        currentOrientation = Orientations.DEGREES_CW_270;
                                        break;
                                }
                                // Uses DeviceIndex as an index into allScreens, so each matching
                                // entry's index must fall within that array.
                                AutoRotationHelper.RotateDisplay(allScreens[monitorIndex], currentOrientation);
                            }
                            else if (deviceType == 1)
                            {
                                // DDC/CI mode: 2 | 3 | 4 | 5 or 241 | 243 | 242 | 240
                                switch (curOrientation)
                                {
                                    case 2:
                                    case 241:
                                        currentOrientation = Orientations.DEGREES_CW_0;
                                        break;
                                    case 3:
                                    case 243:
                                        currentOrientation = Orientations.DEGREES_CW_90;
                                        break;
                                    case 4:
                                    case 242:
                                        currentOrientation = Orientations.DEGREES_CW_180;
                                        break;
                                    case 5:
                                    case 240:
                                        currentOrientation = Orientations.DEGREES_CW_270;
                                        break;
                                }
                                // Rotates by index through the type 1 call. Unlike SetAutoPivot,
                                // there is no return here, so the loop continues to the next
                                // matching entry.
                                AssignRotationCommand(null, monitorIndex, currentOrientation, 1);
                            }
                            else if (deviceType == 2)
                            {
                                // DDC/CI mode: 2 | 3 | 4 | 5 or 241 | 243 | 242 | 240
                                switch (curOrientation)
                                {
                                    case 2:
                                    case 241:
                                        currentOrientation = Orientations.DEGREES_CW_0;
                                        break;
                                    case 3:
                                    case 243:
                                        currentOrientation = Orientations.DEGREES_CW_90;
                                        break;
                                    case 4:
                                    case 242:
                                        currentOrientation = Orientations.DEGREES_CW_180;
                                        break;
                                    case 5:
                                    case 240:
                                        currentOrientation = Orientations.DEGREES_CW_270;
                                        break;
                                }
                                AssignRotationCommand(null, monitorIndex, currentOrientation, 2);
                            }
                        }
                    }
                }
                // Recorded once per poll, after every matching entry has been handled. When no
                // entry matches, the code is still recorded, so that change is not retried on the
                // next tick.
                previousOrientation = curOrientation;
            }
        }

        /// <summary>
        /// A non-null screen takes precedence, and the other arguments are then ignored. Otherwise
        /// type chooses the rotate call for the index in choice, and any type other than 1 or 2
        /// uses the plain index call. Example: (null, 2, DEGREES_CW_90, 7) calls Rotate(2,
        /// DEGREES_CW_90).
        /// </summary>
        public void AssignRotationCommand(Screen screen, int choice, Orientations degree, int type)
        {
            if (screen != null)
            {
                AutoRotationHelper.RotateDisplay(screen, degree);
                return;
            }

            switch (type)
            {
                case 0:
                    // choice is cast to uint, so a negative index would wrap to a large value.
                    AutoRotationHelper.Rotate((uint)choice, degree);
                    break;
                case 1: //DL
                    AutoRotationHelper.Rotate_DL((uint)choice, degree);
                    break;
                case 2: //Mira
                    AutoRotationHelper.Rotate_Mira((uint)choice, degree);
                    break;
                default:
                    AutoRotationHelper.Rotate((uint)choice, degree);
                    break;
            }
        }
    }
}
