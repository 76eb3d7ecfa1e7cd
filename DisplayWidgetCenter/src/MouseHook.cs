/*
 * Start installs a low-level hook with hookProc, and user32 then calls HookCallback for each mouse
 * message. HookCallback unpacks the native struct and passes the message, position and wheel data
 * to ProcessMouse. ProcessMouse updates the left-button flags and raises OnMouseActivity with
 * WinForms MouseEventArgs. Stop removes the hook and clears both flags. Start does nothing while
 * hooked, and Stop does nothing while unhooked.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Low-level mouse hook (user32 WH_MOUSE_LL): raises OnMouseActivity for every mouse message
    /// and keeps the left button state. IsMouseDragging and foregroundWindowHandle are state the
    /// multi-frame window keeps here while it follows a window being dragged.
    /// </summary>
    public class MouseHook
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MOUSEWHEEL = 0x020A;

        /// <summary>
        /// Field order and sizes must match the native MSLLHOOKSTRUCT, because
        /// Marshal.PtrToStructure reads the fields in sequence; x and y are screen pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public int x;
            public int y;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        // Kept in a field so the delegate handed to user32 is not collected while hooked.
        private readonly WindowController.LowLevelHookProc hookProc;
        private IntPtr hookHandle = IntPtr.Zero;

        public MouseHook()
        {
            hookProc = HookCallback;
        }

        public event MouseEventHandler OnMouseActivity;

        public bool IsMouseLeftButtonDown { get; set; }

        public bool IsMouseDragging { get; set; }

        /// <summary>The window under the cursor when the drag began.</summary>
        public IntPtr foregroundWindowHandle = IntPtr.Zero;

        public void Start()
        {
            // Returning early keeps at most one hook installed, so a single Stop is enough to
            // remove it.
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }

            try
            {
                // A low-level hook needs a module handle, taken here from the running process's
                // main module. On an exception hookHandle stays zero, so Start can be called
                // again.
                using (ProcessModule module = Process.GetCurrentProcess().MainModule)
                {
                    hookHandle = WindowController.SetWindowsHookEx(WH_MOUSE_LL, hookProc, WindowController.GetModuleHandle(module.ModuleName), 0);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::MouseHook.Start] Error: " + ex.ToString());
            }
        }

        public void Stop()
        {
            if (hookHandle == IntPtr.Zero)
            {
                return;
            }

            try
            {
                WindowController.UnhookWindowsHookEx(hookHandle);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::MouseHook.Stop] Error: " + ex.ToString());
            }

            // While unhooked no button-up message can arrive, so the flags are cleared here to
            // keep a stale pressed or dragging state from surviving a restart.
            hookHandle = IntPtr.Zero;
            IsMouseLeftButtonDown = false;
            IsMouseDragging = false;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode means the message must be passed on without processing.
            // CallNextHookEx runs in both cases, so later hooks still receive every message.
            if (nCode >= 0)
            {
                var data = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                ProcessMouse((int)wParam, data.x, data.y, data.mouseData);
            }

            return WindowController.CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }

        internal void ProcessMouse(int message, int x, int y, int mouseData)
        {
            MouseButtons button = MouseButtons.None;
            int clicks = 0;
            int delta = 0;
            switch (message)
            {
                // clicks is 1 only for button-down messages; up, move and wheel events report 0.
                case WM_LBUTTONDOWN:
                    IsMouseLeftButtonDown = true;
                    button = MouseButtons.Left;
                    clicks = 1;
                    break;
                // Releasing the left button also clears IsMouseDragging, which ends any drag in
                // progress.
                case WM_LBUTTONUP:
                    IsMouseLeftButtonDown = false;
                    IsMouseDragging = false;
                    button = MouseButtons.Left;
                    break;
                case WM_RBUTTONDOWN:
                    button = MouseButtons.Right;
                    clicks = 1;
                    break;
                case WM_RBUTTONUP:
                    button = MouseButtons.Right;
                    break;
                case WM_MOUSEWHEEL:
                    // The wheel delta is the high word of mouseData.
                    delta = (short)((mouseData >> 16) & 0xFFFF);
                    break;
                case WM_MOUSEMOVE:
                    break;
                // Any other message, such as a middle-button message, raises no event.
                default:
                    return;
            }

            try
            {
                // Handler exceptions are logged and swallowed, so they never escape into the hook
                // callback, and CallNextHookEx still runs.
                OnMouseActivity?.Invoke(this, new MouseEventArgs(button, clicks, x, y, delta));
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::MouseHook.ProcessMouse] Error: " + ex.ToString());
            }
        }
    }
}
