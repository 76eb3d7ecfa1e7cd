/*
 * Reacts to Windows device-change messages and implements aspect-locked resizing from the window's
 * corner grips. Once the native handle exists, a WndProc hook is added and monitor, USB and HID
 * notifications are registered for it. A monitor arrival or removal tears down the display
 * handler, re-enumerates, and then refreshes the shared settings. USB events update game-pad state
 * and re-enumerate only for one specific VID/PID pair. HID events connect or disconnect the OSD
 * control page's device.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace DisplayWidgetCenter
{
    public partial class MainWindow
    {
        /// <summary>
        /// Values of dbch_devicetype; only DBT_DEVTYP_DEVICEINTERFACE is tested in this class.
        /// </summary>
        public const int DBT_DEVTYP_DEVICEINTERFACE = 5;   // 設備接口
        public const int DBT_DEVTYP_VOLUME = 2;  // 卷標
        public const int DBT_DEVTYP_PORT = 3;    // 物理端口
        public const int DBT_DEVTYP_NET = 4;    // 網絡資源

        private static bool isUpdateDataToPage;

        /// <summary>
        /// The hook and the registrations need the native window handle, which exists only from
        /// OnSourceInitialized onward. Without an HwndSource nothing is registered and no device
        /// events arrive.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource == null)
                return;

            hwndSource.AddHook(WndProc);

            DeviceNotification.RegisterMonitorDeviceNotification(hwndSource.Handle);
            DeviceNotification.RegisterUsbDeviceNotification(hwndSource.Handle);
            DeviceNotification.RegisterHidDeviceNotification(hwndSource.Handle);
        }

        // 处理窗口消息的方法
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only arrival and remove-complete events are handled. handled is never set and zero
            // is returned, so every message continues through normal processing.
            const int WM_DEVICECHANGE = 0x0219;
            const int DBT_DEVICEARRIVAL = 0x8000;               // 偵測裝置到位
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;        // 接獲的設備已被刪除

            if (msg == WM_DEVICECHANGE) // 检查是否为设备状态变更消息
            {
                if ((int)wParam == DBT_DEVICEARRIVAL || (int)wParam == DBT_DEVICEREMOVECOMPLETE)
                {
                    if (DeviceNotification.IsMonitor(lParam) == true)
                    {
                        // A monitor removal is ignored while IsSetPBP is set; arrivals are always
                        // handled.
                        if (!DisplayVariables.IsSetPBP || (int)wParam is not DBT_DEVICEREMOVECOMPLETE)
                        {
                            isReEnum = true;
                            displayManager.DestroyDisplayHandlerProcess();
                            Serilog.Log.Information($"[DisplayWidgetCenter::WndProc] ReEnumDevice, Notification Status: {wParam.ToString()},  Device Type: {lParam.ToString()}");
                            // Not awaited, so the message loop keeps running. ReEnumDeviceList
                            // returns at its first delay and finishes on the pool.
                            HandleDeviceChangeAsync();
                        }
                    }
                    else if (DeviceNotification.IsUsb(lParam) == true)
                    {
                        // Check GamePad status
                        CheckUSBGamePadDevice((int)wParam);

                        // Only the VID/PID pair checked in IsBriveriaUSBDevice re-enumerates.
                        // Unlike the monitor path, the display handler is not destroyed and shared
                        // settings are not refreshed.
                        if (IsBriveriaUSBDevice(lParam))
                        {
                            isReEnum = true;
                            Task.Run(() => ReEnumDeviceList());
                        }
                    }
                    else if (DeviceNotification.IsHidDevice(lParam) == true)
                    {
                        CheckHIDDevice((int)wParam);
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Device changed Handler
        private async Task HandleDeviceChangeAsync()
        {
            // Called from WndProc on the UI thread, so the continuation after the await also runs
            // there. A completed run sets isUpdateDataToPage and refreshes the shared settings; a
            // cancelled or failed run, which returns false, changes neither.
            Serilog.Log.Information($"[DisplayWidgetCenter::HandleDeviceChangeAsync] Device change detected, triggering ReEnumDeviceList");
           
            try
            {
                // Enumerate connected devices asynchronously
                bool reenumSuccessful = await ReEnumDeviceList();
                
                if (reenumSuccessful)
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::HandleDeviceChangeAsync] Device enumeration successful, updating sharing settings");
                    
                    // Update shared settings to notify all child pages of the device change
                    isUpdateDataToPage = true;
                    _sharedDeviceSettings.UpdateAllSettings();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::HandleDeviceChangeAsync] Error: {ex.ToString()}");
            }
        }

        private void CheckUSBGamePadDevice(int wParam)
        {
            const int DBT_DEVICEARRIVAL = 0x8000;               // 偵測裝置到位
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;        // 接獲的設備已被刪除

            if (wParam == DBT_DEVICEARRIVAL)
            {
                // This runs inside WndProc, so on arrival the UI thread sleeps two seconds before
                // the hot-key page is updated.
                System.Threading.Thread.Sleep(2000);
                pageHotKeyPage.SetUSBGamePadConnectDisconnect(true);
            }
            else if (wParam == DBT_DEVICEREMOVECOMPLETE)
            {
                pageHotKeyPage.SetUSBGamePadConnectDisconnect(false);
            }
        }

        private void CheckBTGamePadDevice(int wParam)
        {
            if (wParam is not 0b0111) return;

            System.Threading.Thread.Sleep(2000);
            pageHotKeyPage.SetGamePadConnectDisconnect();
        }

        // GamePad
        private void CheckHIDDevice(int wParam)
        {
            const int DBT_DEVICEARRIVAL = 0x8000;               // 偵測裝置到位
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;        // 接獲的設備已被刪除

            // Arrival initialises the HID device again. Removal disconnects it and resets the
            // control mode for the current monitor handle.
            if (wParam == DBT_DEVICEARRIVAL)
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::CheckHIDDevice] ==== HID device attach !! ====");
                pageOSDControl.InitialHIDDevice();
            }
            else if (wParam == DBT_DEVICEREMOVECOMPLETE)
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::CheckHIDDevice] ==== HID device De-ttach !! ====");
                pageOSDControl.DisconnectHIDDevice();
                pageOSDControl.ResetHIDDeviceControlMode(MainWindow.PresentMonitor.ptr);
            }
        }

        private bool IsBriveriaUSBDevice(IntPtr lParam)
        {
            const string BRIVERIA_VENDOR_ID = "0B05";
            const string TARGET_PRODUCT_ID = "1AC8";

            // Reads only the common header first and reinterprets the pointer as the full
            // interface struct only for device-interface broadcasts. Other types, an empty name,
            // or a path without the pattern return false.
            var hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));

            if (hdr.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
            {
                var devInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                string devicePath = devInterface.dbcc_name;

                if (!string.IsNullOrEmpty(devicePath))
                {
                    // 增加對耳機插拔動作進行判斷
                    // VID_0B05&PID_1AC8&REV_0001&COL01#7&43176322&0&0001#{745a17a0-74d3-11d0-b6fe-00a0c90f57da}
                    Regex regex = new Regex(@"VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
                    // The first VID_xxxx&PID_xxxx in the path is used and matched
                    // case-insensitively; both parts are upper-cased before being compared with
                    // the constants.
                    Match match = regex.Match(devicePath);
                    if (match.Success)
                    {
                        string vendorId = match.Groups[1].Value;
                        string productId = match.Groups[2].Value;

                        if (vendorId.ToUpper() != BRIVERIA_VENDOR_ID)
                        {
                            return false;
                        }

                        if (productId.ToUpper() != TARGET_PRODUCT_ID)
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        private void HandleDeviceChange(IntPtr lParam, bool arrival)
        {
            var hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));

            if (hdr.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
            {
                // 解析具体的设备信息如果需要
                var devInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
            }
        }

        #region Resize MianWdinow
        /// <summary>
        /// True from mouse-down until mouse-up on a grip; Resizeing_Form ignores moves when it is
        /// false.
        /// </summary>
        bool ResizeInProcess;
        private void Resize_Init(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = true;
                // Capturing keeps move events coming to the grip even after the pointer leaves it.
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Keeps the 1280:818 aspect ratio. The dragged corner sets the width (the height for the
        /// top-right grip) and the other side is derived. Left-side grips move Left so the right
        /// edge stays put, and top-left also moves Top so the bottom edge stays. Example:
        /// bottom-right at x = 1275 gives 1280 × about 818.
        /// </summary>
        private void Resizeing_Form(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
                Window mainWindow = senderRect.Tag as System.Windows.Window;
                if (senderRect != null)
                {
                    // Width is clamped first and then height, each recomputing the other side from
                    // aspectRatio. Example: a drag to width 300 first becomes 480 × about 306.75,
                    // then the height minimum raises it to about 480.4 × 307.
                    double minWidth = 480;
                    double minHeight = 307;
                    double tempWidth = e.GetPosition(mainWindow).X;
                    double tempHeight = e.GetPosition(mainWindow).Y;
                    senderRect.CaptureMouse();
                    switch (senderRect.Name.ToLower())
                    {
                        case "topleftsizegrip":
                            tempWidth -= 5;
                            mainWindow.Left += tempWidth;
                            tempWidth = mainWindow.Width - tempWidth;
                            tempHeight = tempWidth / aspectRatio;
                            mainWindow.Top += mainWindow.Height - tempHeight;
                            break;
                        case "toprightsizegrip":
                            // Example: pointer Y of 105 on the top-right grip moves Top down by
                            // 100 and sets the height to Height − 100, with width = height ×
                            // aspectRatio.
                            tempHeight -= 5;
                            mainWindow.Top += tempHeight;
                            tempHeight = mainWindow.Height - tempHeight;
                            tempWidth = tempHeight * aspectRatio;
                            break;
                        case "bottomleftsizegrip":
                            tempWidth -= 5;
                            mainWindow.Left += tempWidth;
                            tempWidth = mainWindow.Width - tempWidth;
                            tempHeight = tempWidth / aspectRatio;
                            break;
                        case "bottomrightsizegrip":
                            tempWidth += 5;
                            tempHeight = tempWidth / aspectRatio;
                            break;
                    }

                    if (tempWidth < minWidth)
                    {
                        tempWidth = minWidth;
                        tempHeight = tempWidth / aspectRatio;
                    }

                    if (tempHeight < minHeight)
                    {
                        tempHeight = minHeight;
                        tempWidth = tempHeight * aspectRatio;
                    }

                    if (tempWidth > 0 && tempHeight > 0)
                    {
                        mainWindow.Width = tempWidth;
                        mainWindow.Height = tempHeight;
                    }
                }
            }
        }
        /// <summary>
        /// 1280 / 818 ≈ 1.56479, the designed window size in the XAML.
        /// </summary>
        private double aspectRatio = 1.56479217603912;
        #endregion
    }
}
