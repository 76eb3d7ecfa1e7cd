using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The KVM switch combinations a KeyBoardHook can watch for (MultiScreen's Ctrl/Alt/Shift/Left
    /// check boxes). DEF watches nothing; "Left" is the Left arrow key.
    /// </summary>
    public enum KVMKeyGroup : uint
    {
        KEYBOARD_KEY_GROUP_DEF = 0,
        KEYBOARD_KEY_GROUP_Ctrl = 1,
        KEYBOARD_KEY_GROUP_Alt = 2,
        KEYBOARD_KEY_GROUP_Shift = 3,
        KEYBOARD_KEY_GROUP_Left = 4,
        KEYBOARD_KEY_GROUP_Ctrl_Alt = 5,
        KEYBOARD_KEY_GROUP_Ctrl_Shift = 6,
        KEYBOARD_KEY_GROUP_Ctrl_Left = 7,
        KEYBOARD_KEY_GROUP_Alt_Shift = 8,
        KEYBOARD_KEY_GROUP_Alt_Left = 9,
        KEYBOARD_KEY_GROUP_Shift_Left = 10,
        KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift = 11,
        KEYBOARD_KEY_GROUP_Ctrl_Alt_Left = 12,
        KEYBOARD_KEY_GROUP_Ctrl_Shift_Left = 13,
        KEYBOARD_KEY_GROUP_Alt_Shift_Left = 14,
        KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift_Left = 15
    }

    /// <summary>
    /// Low-level keyboard hook (user32 WH_KEYBOARD_LL). It runs in one of two modes:
    /// - hotkey mode (HotKeyStart/HotKeyStop): every key-down raises KeyDownEvent, with the
    ///   modifier state kept in isCtrlPressed/isAltPressed/isShiftPressed;
    /// - KVM mode (Start/Stop): KeyDownEvent is raised only when the combination set in CodeGroup
    ///   (a KVMKeyGroup) is complete.
    /// The hook procedure must run on a thread with a message loop (the UI thread).
    /// </summary>
    public class KeyBoardHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        // Kept in a field so the delegate handed to user32 is not collected while hooked.
        private readonly WindowController.LowLevelHookProc hookProc;
        private IntPtr hookHandle = IntPtr.Zero;
        private bool isLeftPressed;

        public KeyBoardHook()
        {
            hookProc = HookCallback;
        }

        public event KeyEventHandler KeyDownEvent;

        public bool isCtrlPressed { get; private set; }

        public bool isAltPressed { get; private set; }

        public bool isShiftPressed { get; private set; }

        /// <summary>Ctrl + arrow keys drive the EZ OSD while set (read by HotKeyClass).</summary>
        public bool isEnableEZOSD { get; set; }

        /// <summary>The KVM combination watched in KVM mode (a KVMKeyGroup value).</summary>
        public uint CodeGroup { get; set; }

        public bool IsHotKeyHookStart { get; private set; }

        public bool IsKVMHookStart { get; private set; }

        public void HotKeyStart()
        {
            IsHotKeyHookStart = true;
            Install();
        }

        public void HotKeyStop()
        {
            IsHotKeyHookStart = false;
            Uninstall();
        }

        public void Start()
        {
            IsKVMHookStart = true;
            Install();
        }

        public void Stop()
        {
            IsKVMHookStart = false;
            Uninstall();
        }

        private void Install()
        {
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }

            try
            {
                using (ProcessModule module = Process.GetCurrentProcess().MainModule)
                {
                    hookHandle = WindowController.SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, WindowController.GetModuleHandle(module.ModuleName), 0);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::KeyBoardHook.Install] Error: " + ex.ToString());
            }
        }

        private void Uninstall()
        {
            // The one hook serves both modes; it stays while either still needs it.
            if (hookHandle == IntPtr.Zero || IsHotKeyHookStart || IsKVMHookStart)
            {
                return;
            }

            try
            {
                WindowController.UnhookWindowsHookEx(hookHandle);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::KeyBoardHook.Uninstall] Error: " + ex.ToString());
            }

            hookHandle = IntPtr.Zero;
            isCtrlPressed = isAltPressed = isShiftPressed = isLeftPressed = false;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var data = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                ProcessKey((int)wParam, data.vkCode);
            }

            return WindowController.CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }

        /// <summary>
        /// Handles one key message from the hook: tracks the modifiers and raises KeyDownEvent as
        /// the active mode asks. A handler's exception is logged, never passed back into user32.
        /// </summary>
        internal void ProcessKey(int message, int vkCode)
        {
            bool isDown = message == WM_KEYDOWN || message == WM_SYSKEYDOWN;
            if (!isDown && message != WM_KEYUP && message != WM_SYSKEYUP)
            {
                return;
            }

            Keys key = (Keys)vkCode;
            switch (key)
            {
                case Keys.ControlKey:
                case Keys.LControlKey:
                case Keys.RControlKey:
                    isCtrlPressed = isDown;
                    break;
                case Keys.Menu:
                case Keys.LMenu:
                case Keys.RMenu:
                    isAltPressed = isDown;
                    break;
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                    isShiftPressed = isDown;
                    break;
                case Keys.Left:
                    isLeftPressed = isDown;
                    break;
            }

            if (!isDown)
            {
                return;
            }

            try
            {
                if (IsHotKeyHookStart || (IsKVMHookStart && IsKVMGroupPressed(key)))
                {
                    KeyDownEvent?.Invoke(this, new KeyEventArgs(key | CurrentModifiers()));
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::KeyBoardHook.ProcessKey] Error: " + ex.ToString());
            }
        }

        private Keys CurrentModifiers()
        {
            return (isCtrlPressed ? Keys.Control : Keys.None)
                | (isAltPressed ? Keys.Alt : Keys.None)
                | (isShiftPressed ? Keys.Shift : Keys.None);
        }

        /// <summary>
        /// True when the key just pressed completes the CodeGroup combination: exactly its keys
        /// are held, and the key is one of them.
        /// </summary>
        private bool IsKVMGroupPressed(Keys key)
        {
            if (!KVMGroupKeys.TryGetValue((KVMKeyGroup)CodeGroup, out bool[] wanted))
            {
                return false;
            }

            bool isGroupKey = (wanted[0] && (key == Keys.ControlKey || key == Keys.LControlKey || key == Keys.RControlKey))
                || (wanted[1] && (key == Keys.Menu || key == Keys.LMenu || key == Keys.RMenu))
                || (wanted[2] && (key == Keys.ShiftKey || key == Keys.LShiftKey || key == Keys.RShiftKey))
                || (wanted[3] && key == Keys.Left);
            return isGroupKey
                && wanted[0] == isCtrlPressed && wanted[1] == isAltPressed
                && wanted[2] == isShiftPressed && wanted[3] == isLeftPressed;
        }

        /// <summary>Ctrl, Alt, Shift, Left held for each group.</summary>
        private static readonly System.Collections.Generic.Dictionary<KVMKeyGroup, bool[]> KVMGroupKeys =
            new System.Collections.Generic.Dictionary<KVMKeyGroup, bool[]>
            {
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl, new[] { true, false, false, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt, new[] { false, true, false, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Shift, new[] { false, false, true, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Left, new[] { false, false, false, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt, new[] { true, true, false, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Shift, new[] { true, false, true, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Left, new[] { true, false, false, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt_Shift, new[] { false, true, true, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt_Left, new[] { false, true, false, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Shift_Left, new[] { false, false, true, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift, new[] { true, true, true, false } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt_Left, new[] { true, true, false, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Shift_Left, new[] { true, false, true, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt_Shift_Left, new[] { false, true, true, true } },
                { KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift_Left, new[] { true, true, true, true } },
            };
    }
}
