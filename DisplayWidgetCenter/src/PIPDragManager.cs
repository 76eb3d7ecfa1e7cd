/*
 * Watches the cursor over one monitor in a picture-in-picture mode and, when it hovers the
 * sub-window's corner, shows a draggable preview; dropping that preview in another quadrant writes
 * the matching mode to the monitor over VCP. Start reads the current and maximum mode, resolves
 * the monitor's bounds, opens the preview window and starts a polling timer, and Stop undoes all
 * of that. Each tick shows or hides the preview, and the preview's drag-completed event maps the
 * drop rectangle to a corner and mode. ApplyModeAsync sets and confirms that mode on a worker
 * thread, then updates state back on the UI thread. The isApplying and isPreviewShown flags keep
 * the timer from interfering with a drag or a pending write.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using WindowsPoint = System.Windows.Point;
using WFScreen = System.Windows.Forms.Screen;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Manages Drag-and-Drop interaction for PIP mode segments.
    /// </summary>
    public class PIPDragManager
    {
        /// <summary>
        /// The sub-window is taken as a quarter of the monitor's width and height, and with a zero
        /// margin it sits flush in its corner; a 1920x1080 monitor gives a 480x270 area.
        /// </summary>
        private const double SubWindowWidthRatio = 0.25;
        private const double SubWindowHeightRatio = 0.25;
        private const double MarginRatio = 0.00;

        /// <summary>
        /// The preview is 1.35 times the sub-window, anchored on the same corner, so it covers the
        /// hover area and extends toward the screen centre.
        /// </summary>
        private const double PreviewScale = 1.35;
        private const int PollingIntervalMs = 50;
        /// <summary>
        /// After a write the worker waits 2000 ms, then reads back up to ConfirmRetryCount + 1 = 3
        /// times, 500 ms apart, which is about 3 s at worst.
        /// </summary>
        private const int SettleDelayMs = 2000;
        private const int ConfirmRetryCount = 2;
        private const int ConfirmRetryIntervalMs = 500;

        /// <summary>
        /// maxMode stays 0 when the monitor reports no maximum, and ResolveTargetMode then treats
        /// every mapped mode as allowed.
        /// </summary>
        private IntPtr hMonitor = IntPtr.Zero;
        private uint currentMode = 0;
        private uint maxMode = 0;
        private Rect monitorRect = Rect.Empty;

        private readonly VCPAPI vcpAPI = new VCPAPI();
        private readonly MultiScreen multiScreen;

        private DispatcherTimer? pollingTimer;
        private PIPDragPreviewWindow? previewWindow;
        private Rect previewRect = Rect.Empty;
        private bool isPreviewShown = false;
        /// <summary>
        /// Set while a mode write is in flight, so polling ticks do nothing until the continuation
        /// clears it.
        /// </summary>
        private bool isApplying = false;

        public bool IsRunning { get; private set; }

        public enum PipCorner { TopRight, TopLeft, BottomRight, BottomLeft }

        /// <summary>
        /// Only these four mode values count as PIP, and any other value hides the preview. Each
        /// corner has exactly one mode, which ResolveTargetMode looks up by corner.
        /// </summary>
        private static readonly Dictionary<uint, PipCorner> PipModeCorners = new()
        {
            { 1u, PipCorner.TopRight },
            { 2u, PipCorner.TopLeft },
            { 3u, PipCorner.BottomRight },
            { 4u, PipCorner.BottomLeft },
        };

        public PIPDragManager(MultiScreen mScreen)
        {
            this.multiScreen = mScreen;
        }

        public static bool IsPipMode(uint mode) => PipModeCorners.ContainsKey(mode);

        /// <summary>
        /// Stop runs first, so calling Start again replaces the old window and timer. On a zero
        /// handle, a failed VCP read or an empty monitor rect it returns false with no window or
        /// timer, and IsRunning stays false.
        /// </summary>
        public bool Start(IntPtr physicalMonitor)
        {
            Stop();
            if (physicalMonitor == IntPtr.Zero) return false;

            hMonitor = physicalMonitor;

            uint mode = 0;
            uint max = 0;
            if (!vcpAPI.GetPxPMode(hMonitor, ref mode, ref max))
            {
                Serilog.Log.Warning("[DisplayWidgetCenter::PIPDragManager::Start] Read VCP 0xF4 failed.");
                return false;
            }

            currentMode = mode;
            maxMode = max;
            monitorRect = GetMonitorRect(hMonitor);

            if (monitorRect.IsEmpty)
            {
                Serilog.Log.Warning("[DisplayWidgetCenter::PIPDragManager::Start] Monitor rect not found.");
                return false;
            }

            previewWindow = new PIPDragPreviewWindow();
            previewWindow.DragStarted += PreviewWindow_DragStarted;
            previewWindow.DragCompleted += PreviewWindow_DragCompleted;
            // The window is shown once so it exists, and the preview inside it stays hidden until
            // a tick finds the cursor over the sub-window.
            previewWindow.Show();
            previewWindow.HidePreview();

            pollingTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(PollingIntervalMs)
            };
            pollingTimer.Tick += PollingTimer_Tick;
            pollingTimer.Start();

            IsRunning = true;
            Serilog.Log.Information($"[DisplayWidgetCenter::PIPDragManager::Start] mode: {currentMode} max: {maxMode} monitor: {monitorRect}");
            return true;
        }

        /// <summary>
        /// Handlers are removed before the window closes, so no drag event reaches a stopped
        /// manager. The handle, mode and monitor rect are kept and are overwritten by the next
        /// Start.
        /// </summary>
        public void Stop()
        {
            if (pollingTimer != null)
            {
                pollingTimer.Stop();
                pollingTimer.Tick -= PollingTimer_Tick;
                pollingTimer = null;
            }

            if (previewWindow != null)
            {
                previewWindow.DragStarted -= PreviewWindow_DragStarted;
                previewWindow.DragCompleted -= PreviewWindow_DragCompleted;
                previewWindow.Close();
                previewWindow = null;
            }

            isPreviewShown = false;
            isApplying = false;
            IsRunning = false;
        }

        /// <summary>
        /// Used when the mode changes elsewhere. Hiding the preview lets the next tick test the
        /// cursor against the new corner.
        /// </summary>
        public void UpdateMode(uint mode)
        {
            currentMode = mode;
            HidePreview();
        }

        /// <summary>
        /// Ticks are skipped while the user drags, so the preview does not vanish under the mouse.
        /// </summary>
        private void PollingTimer_Tick(object? sender, EventArgs e)
        {
            if (isApplying || previewWindow == null || previewWindow.IsDragging) return;

            if (!IsPipMode(currentMode))
            {
                HidePreview();
                return;
            }

            if (!WindowController.GetCursorPos(out System.Drawing.Point cursorPosInt)) return;

            var cursorPos = new WindowsPoint(cursorPosInt.X, cursorPosInt.Y);

            // This gives hysteresis: the preview appears only when the cursor enters the smaller
            // sub-window rect, and it hides only when the cursor leaves the larger preview rect.
            if (isPreviewShown)
            {
                if (!previewRect.Contains(cursorPos))
                {
                    HidePreview();
                }
            }
            else
            {
                if (GetSubWindowRect(currentMode, monitorRect).Contains(cursorPos))
                {
                    ShowPreviewAtMode(currentMode);
                }
            }
        }

        private void PreviewWindow_DragStarted(object? sender, EventArgs e)
        {
            Serilog.Log.Debug($"[DisplayWidgetCenter::PIPDragManager] Drag started, mode: {currentMode}");
        }

        private void PreviewWindow_DragCompleted(object? sender, Rect droppedRect)
        {
            uint targetMode = ResolveTargetMode(droppedRect);
            Serilog.Log.Information($"[DisplayWidgetCenter::PIPDragManager] Drag completed, rect: {droppedRect} current: {currentMode} target: {targetMode}");

            // A drop that maps to no allowed mode, or to the current corner, just restores the
            // preview at the current corner.
            if (targetMode == 0 || targetMode == currentMode)
            {
                ShowPreviewAtMode(currentMode);
                return;
            }

            ApplyModeAsync(targetMode);
        }

        private void ApplyModeAsync(uint targetMode)
        {
            isApplying = true;
            HidePreview();
            // The handle is copied so the worker keeps using the monitor that was active when the
            // drag ended.
            IntPtr monitor = hMonitor;

            Task.Run(() =>
            {
                bool setSuccess = false;
                uint readBack = 0;
                bool readSuccess = false;
                try
                {
                    setSuccess = vcpAPI.SetPxPMode(monitor, targetMode);
                    Serilog.Log.Information($"[DisplayWidgetCenter::PIPDragManager::ApplyModeAsync] SetPxPMode({targetMode}) returned {setSuccess}, waiting {SettleDelayMs}ms for FW to settle.");

                    System.Threading.Thread.Sleep(SettleDelayMs);

                    uint readMax = 0;
                    // The loop stops early on the first read that returns a PIP mode. Otherwise it
                    // sleeps between attempts but not after the last one.
                    for (int attempt = 0; attempt <= ConfirmRetryCount; attempt++)
                    {
                        readSuccess = vcpAPI.GetPxPMode(monitor, ref readBack, ref readMax);
                        Serilog.Log.Information($"[DisplayWidgetCenter::PIPDragManager::ApplyModeAsync] Confirm attempt {attempt} readSuccess: {readSuccess} readBack: {readBack}");
                        if (readSuccess && IsPipMode(readBack)) break;
                        if (attempt < ConfirmRetryCount)
                        {
                            System.Threading.Thread.Sleep(ConfirmRetryIntervalMs);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error($"[DisplayWidgetCenter::PIPDragManager::ApplyModeAsync] Error: {ex}");
                }

                // Exceptions are caught inside the worker, so the continuation always gets a
                // result, holding whatever flags were reached before the failure.
                return Tuple.Create(setSuccess, readSuccess, readBack);
            }).ContinueWith(t =>
            {
                bool setSuccess = t.Result.Item1;
                bool readSuccess = t.Result.Item2;
                uint readBack = t.Result.Item3;
                // The flag is cleared even when the manager was stopped meanwhile. In that case
                // the result is discarded so a stopped manager never fires a mode change.
                isApplying = false;
                if (!IsRunning) return;

                // The order of preference is a confirmed PIP read-back, then the target if the set
                // call reported success, then the unchanged mode. For example, a failed set with a
                // read-back of 3 still resolves to 3.
                uint resolved;
                if (readSuccess && IsPipMode(readBack))
                {
                    resolved = readBack;
                }
                else if (setSuccess)
                {
                    resolved = targetMode;
                }
                else
                {
                    resolved = currentMode;
                }

                Serilog.Log.Information($"[DisplayWidgetCenter::PIPDragManager::ApplyModeAsync] target: {targetMode} setSuccess: {setSuccess} readSuccess: {readSuccess} readBack: {readBack} resolved: {resolved}");

                // MultiScreen is notified only on an actual change, so a write that resolves to
                // the old mode raises nothing.
                if (resolved != currentMode)
                {
                    currentMode = resolved;
                    multiScreen.OnPIPModeChangedByDrag(resolved);
                }

                // The preview stays hidden until the cursor hovers the new sub-window.
                isPreviewShown = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Returns 0 for no usable mode. The drop centre is clamped into the monitor and classified
        /// by quadrant, and a centre exactly on a midline counts as right or bottom. For example,
        /// on a 1920x1080 monitor at the origin, a 648x364 drop at (1500,50) has its centre at
        /// (1824,232), which is top right and gives mode 1. With maxMode 2, a bottom-corner drop
        /// gives 0.
        /// </summary>
        private uint ResolveTargetMode(Rect droppedRect)
        {
            if (monitorRect.IsEmpty || droppedRect.IsEmpty) return 0;

            double centerX = Math.Max(monitorRect.Left, Math.Min(monitorRect.Right, droppedRect.Left + droppedRect.Width / 2.0));
            double centerY = Math.Max(monitorRect.Top, Math.Min(monitorRect.Bottom, droppedRect.Top + droppedRect.Height / 2.0));

            bool leftHalf = centerX < monitorRect.Left + monitorRect.Width / 2.0;
            bool topHalf = centerY < monitorRect.Top + monitorRect.Height / 2.0;

            PipCorner corner = (topHalf, leftHalf) switch
            {
                (true, false) => PipCorner.TopRight,
                (true, true) => PipCorner.TopLeft,
                (false, false) => PipCorner.BottomRight,
                _ => PipCorner.BottomLeft,
            };

            foreach (var pair in PipModeCorners.Where(p => p.Value == corner))
            {
                if (maxMode == 0 || pair.Key <= maxMode) return pair.Key;
            }

            return 0;
        }

        /// <summary>
        /// For example, a monitor at (1920,0) sized 2560x1440 in mode 3 (bottom right) gives a
        /// 640x360 rect at (3840,1080). An unmapped mode or an empty monitor gives Rect.Empty.
        /// </summary>
        private static Rect GetSubWindowRect(uint mode, Rect monitor)
        {
            if (!PipModeCorners.TryGetValue(mode, out PipCorner corner) || monitor.IsEmpty)
                return Rect.Empty;

            double subW = monitor.Width * SubWindowWidthRatio;
            double subH = monitor.Height * SubWindowHeightRatio;
            double marginX = monitor.Width * MarginRatio;
            double marginY = monitor.Height * MarginRatio;

            bool left = corner == PipCorner.TopLeft || corner == PipCorner.BottomLeft;
            bool top = corner == PipCorner.TopLeft || corner == PipCorner.TopRight;

            double x = left ? monitor.Left + marginX : monitor.Right - marginX - subW;
            double y = top ? monitor.Top + marginY : monitor.Bottom - marginY - subH;

            return new Rect(x, y, subW, subH);
        }

        private void ShowPreviewAtMode(uint mode)
        {
            if (previewWindow == null) return;
            Rect subRect = GetSubWindowRect(mode, monitorRect);
            if (subRect.IsEmpty || !PipModeCorners.TryGetValue(mode, out PipCorner corner))
            {
                HidePreview();
                return;
            }

            Rect previewRect = GetScaledPreviewRect(subRect, corner, PreviewScale);
            // Clipped to the monitor so the preview never extends past the screen edge.
            previewRect.Intersect(monitorRect);

            this.previewRect = previewRect;
            previewWindow.ShowPreview(previewRect);
            isPreviewShown = true;
        }

        /// <summary>
        /// The scaled rect keeps the sub-window's outer corner fixed. A 480x270 top-right
        /// sub-window at scale 1.35 becomes 648x364.5, with its right edge unchanged.
        /// </summary>
        private static Rect GetScaledPreviewRect(Rect subRect, PipCorner corner, double scale)
        {
            double previewWidth = subRect.Width * scale;
            double previewHeight = subRect.Height * scale;

            bool left = corner == PipCorner.TopLeft || corner == PipCorner.BottomLeft;
            bool top = corner == PipCorner.TopLeft || corner == PipCorner.TopRight;

            double x = left ? subRect.Left : subRect.Right - previewWidth;
            double y = top ? subRect.Top : subRect.Bottom - previewHeight;

            return new Rect(x, y, previewWidth, previewHeight);
        }

        private void HidePreview()
        {
            // The window is only told to hide when the preview is up, but the flag is reset either
            // way.
            if (previewWindow != null && isPreviewShown)
            {
                previewWindow.HidePreview();
            }
            isPreviewShown = false;
        }

        /// <summary>
        /// Assumes DeviceInfo.PhysicalMonitorHandles and DeviceInfo.ScreenData share the same
        /// indexes. It prefers the monitor bounds from GetMonitorInfo and falls back to
        /// Screen.Bounds. A missing index, a null entry or any exception yields Rect.Empty, which
        /// makes Start fail.
        /// </summary>
        private static Rect GetMonitorRect(IntPtr physicalMonitor)
        {
            try
            {
                int idx = DeviceInfo.PhysicalMonitorHandles.IndexOf(physicalMonitor);
                if (idx < 0 || idx >= DeviceInfo.ScreenData.Count || DeviceInfo.ScreenData[idx] == null)
                    return Rect.Empty;

                Screen screen = DeviceInfo.ScreenData[idx];
                IntPtr hMon = EnumDisplay.GetHMonitorFromDeviceName(screen.DeviceName);
                if (hMon != IntPtr.Zero)
                {
                    var info = new EnumDisplay.MONITORINFOEX
                    {
                        cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(EnumDisplay.MONITORINFOEX))
                    };
                    if (EnumDisplay.GetMonitorInfo(hMon, ref info))
                    {
                        // The RECT stores edges, so width and height are right minus left and
                        // bottom minus top.
                        return new Rect(info.rcMonitor.Left, info.rcMonitor.Top,
                            info.rcMonitor.Right - info.rcMonitor.Left,
                            info.rcMonitor.Bottom - info.rcMonitor.Top);
                    }
                }

                return new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::PIPDragManager::GetMonitorRect] Error: {ex}");
                return Rect.Empty;
            }
        }
    }
}
