using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Hotkeys tab and the runtime owner of the hotkeys: it holds the HotKeyClass whose keyboard
    /// hook matches key presses against hotkey.json, and the Gamepad whose polling loop drives the
    /// EZ OSD. The page lists the hotkeys; a key pressed in a box binds it (Ctrl/Alt/Shift + key).
    /// </summary>
    public partial class HotKeyPage : BasePage
    {
        private readonly HotKeyClass hotKeyClass = new HotKeyClass();
        private readonly Gamepad gamepad;
        private List<HotKeyClass> hotKeyList = new List<HotKeyClass>();
        private Task gamePadPolling;
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        public uint currentLanguageCode = 2;

        public HotKeyPage(MainWindow mainWin) : base()
        {
            InitializeComponent();
            hotKeyClass.KeyBoardHookInitial();
            gamepad = new Gamepad();
            gamepad.SyncHotKeyPageSettings(this);
            gamepad.SyncHotKeyClassSettings(hotKeyClass);
            LoadHotKeyList();
        }

        public void PagePreNavigate(IntPtr displayPtr)
        {
            LoadHotKeyList();
        }

        /// <summary>
        /// Starts or stops the keyboard hook as the user setting says, arms the Ctrl + arrow OSD
        /// keys when the EZ OSD hotkey is on, and (re)starts the gamepad loop when a pad is there.
        /// </summary>
        public void ApplyHotKeyRuntimeState()
        {
            LoadHotKeyList();
            if (UserVariables.UIsHotKeyEnable)
            {
                hotKeyClass.SetHookStart();
            }
            else
            {
                hotKeyClass.SetHookStop();
            }

            bool isEZOSDEnable = hotKeyList.Any(h => h.HotKeyId == HotKeyGroup.EZOSD && h.KeyEnable);
            hotKeyClass.SetEZOSDArrowStatus(UserVariables.UIsHotKeyEnable && isEZOSDEnable);

            if (gamepad.IsDeviceFound && !gamepad.IsForceStopGamePadHook)
            {
                StartGamePadPolling();
            }
        }

        /// <summary>A USB device arrived (true) or left (false): the pad is looked for again.</summary>
        public void SetUSBGamePadConnectDisconnect(bool isConnect)
        {
            if (isConnect)
            {
                SetGamePadConnectDisconnect();
            }
            else if (!gamepad.CheckGamePadConnectStatus())
            {
                Log.Information("[DisplayWidgetCenter::HotKeyPage] Gamepad removed.");
            }
            else
            {
                StartGamePadPolling();
            }
        }

        /// <summary>A Bluetooth device changed: the pad is looked for again.</summary>
        public void SetGamePadConnectDisconnect()
        {
            if (gamepad.CheckGamePadConnectStatus())
            {
                StartGamePadPolling();
            }
        }

        /// <summary>Called from the gamepad loop when LB + RB + LT + RT turns its control on or off.</summary>
        public void SyncGamePadEnableSettings(bool isEnable)
        {
            Dispatcher.BeginInvoke((Action)(() => GamePadCB.IsChecked = isEnable));
        }

        public void SetThemeStyle()
        {
            currentPageTheme = DeviceStatus.DeviceTheme;
        }

        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
        }

        public void CloseWindow()
        {
            hotKeyClass.SetHookStop();
            gamepad.IsGamePadHotkeyEnable = false;
        }

        private void StartGamePadPolling()
        {
            if (gamePadPolling != null && !gamePadPolling.IsCompleted)
            {
                return;
            }

            gamepad.IsGamePadHotkeyEnable = true;
            gamePadPolling = Task.Run(() => gamepad.PollingKeyHooker());
        }

        private void LoadHotKeyList()
        {
            hotKeyList = HotKeyClass.LoadHotKeys() ?? new List<HotKeyClass>();
            HotKeyItems.ItemsSource = hotKeyList;
            HotKeyEnableCB.IsChecked = UserVariables.UIsHotKeyEnable;
            GamePadCB.IsChecked = gamepad.IsCheckAllKey;
        }

        private void SaveAndApply()
        {
            HotKeyClass.SaveHotKeySettings(hotKeyList);
            ApplyHotKeyRuntimeState();
        }

        // Click (not Checked) events: only the user's own clicks change settings, never a refresh
        // of the boxes from the settings.
        private void HotKeyEnable_Click(object sender, RoutedEventArgs e)
        {
            UserVariables.UIsHotKeyEnable = HotKeyEnableCB.IsChecked == true;
            ApplyHotKeyRuntimeState();
        }

        private void GamePad_Click(object sender, RoutedEventArgs e)
        {
            gamepad.IsCheckAllKey = GamePadCB.IsChecked == true;
        }

        private void HotKeyItem_Click(object sender, RoutedEventArgs e)
        {
            SaveAndApply();
        }

        /// <summary>
        /// Binds the pressed key with the held modifiers to the row's plus or minus action; a lone
        /// modifier waits for the key, and Back/Delete clear the binding.
        /// </summary>
        private void HotKeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            var box = (TextBox)sender;
            var item = box.DataContext as HotKeyClass;
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (item == null || key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt
                || key == Key.RightAlt || key == Key.LeftShift || key == Key.RightShift)
            {
                return;
            }

            bool clear = key == Key.Back || key == Key.Delete;
            ModifierKeys modifiers = clear ? ModifierKeys.None : Keyboard.Modifiers;
            bool ctrl = (modifiers & ModifierKeys.Control) != 0;
            bool alt = (modifiers & ModifierKeys.Alt) != 0;
            bool shift = (modifiers & ModifierKeys.Shift) != 0;
            int keyCode = clear ? 0 : KeyInterop.VirtualKeyFromKey(key);
            string text = clear ? string.Empty
                : string.Join(" + ", new[] { ctrl ? "Ctrl" : null, alt ? "Alt" : null, shift ? "Shift" : null, key.ToString() }.Where(s => s != null));

            if ((string)box.Tag == "Plus")
            {
                item.PlusCtrlStatus = ctrl;
                item.PlusAltStatus = alt;
                item.PlusShiftStatus = shift;
                item.PlusKeyCode = keyCode;
                item.PlusKeySetString = text;
            }
            else
            {
                item.MinusCtrlStatus = ctrl;
                item.MinusAltStatus = alt;
                item.MinusShiftStatus = shift;
                item.MinusKeyCode = keyCode;
                item.MinusKeySetString = text;
            }

            box.Text = text;
            SaveAndApply();
        }
    }
}
