/*
 * A themed OK/Cancel dialog owned by the main window. The constructor stores the caller's size and
 * then chooses the message control and the remind-later checkbox by WindowId. It then applies the
 * language resources, the current device theme and the message margin. A positive countdown starts
 * a one-second timer that picks Cancel on its own when it runs out. Callers read Result after the
 * dialog closes. Under the ProArt theme the dialog also lays a half-transparent, click-through
 * overlay over the main window for as long as it is open.
 */
using System;
using System.Globalization;
using H.Formatters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace DisplayWidgetCenter;

/// <summary>
/// OkCancelWindow.xaml の相互作用ロジック
/// </summary>
public partial class OkCancelWindow : Window
{
    public enum WindowId
    {
        ApplyWarning,
        CompleteWindow,
        PowerSavingWindow,
        PowerSettingWindow,
        LightBarWindow,
        RegisterWindow,
        MultipleRegisterWindow,
        VirtualScreenStopWindow
    }

    public enum ButtonId
    {
        OK,
        Cancel
    }

    /// <summary>
    /// Defaults to Cancel, so closing the dialog any way other than the OK button reports Cancel.
    /// </summary>
    public ButtonId Result = ButtonId.Cancel;
    public WindowId windowId;
    /// <summary>
    /// Caller-supplied size that only the Standard theme uses; the AORUS and ProArt themes set a
    /// fixed 252 by 484 size.
    /// </summary>
    public double MainHeight;
    public double MainWidth;

    private LanguageManager languageManager = new LanguageManager();
    /// <summary>
    /// Created in ShowDimOverlay under the ProArt theme and closed when this dialog closes; stays
    /// null otherwise.
    /// </summary>
    private Window? _dimOverlay;

    /// <summary>
    /// Win32 access to the extended window style (index GWL_EXSTYLE), used to make the dim overlay
    /// click-through.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(IntPtr hwnd, int index);

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

    private const int GWL_EXSTYLE = -20;
    /// <summary>
    /// Extended style bit that, on a layered window such as one with AllowsTransparency, lets mouse
    /// input pass through to the windows underneath.
    /// </summary>
    private const int WS_EX_TRANSPARENT = 0x00000020;
    private DispatcherTimer? _countdownTimer;
    /// <summary>
    /// Seconds left before Cancel is chosen automatically; the constructor replaces the initial 30
    /// when a positive countdown is requested.
    /// </summary>
    private int _remainingSeconds = 30;
    /// <summary>
    /// Localized Cancel caption captured when the countdown starts, so each tick can append the
    /// remaining seconds to it.
    /// </summary>
    private string? _cancelButtonBaseText;

    public OkCancelWindow(double height, double width, WindowId id, string title, string message, bool isImportMode = false, int countdownSeconds = 0 /* the number of seconds until Cancel is auto-selected. 0 disables the countdown */)
    {
        InitializeComponent();
        // ダイアログとして中央所属
        Owner = Application.Current.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        // These fields must be set before the Set* calls below, because SetThemeStyle reads
        // MainHeight and MainWidth.
        windowId = id;
        MainHeight = height;
        MainWidth = width;

        Title.Content = title;
        ButtonOk.IsEnabled = true;
        ButtonCancel.IsEnabled = true;

        SetRemindLaterCheckBox(windowId);
        SetMessageByWindowID(windowId, message);
        SetLanguageDictionary();
        SetThemeStyle();
        SetMessageMargin(isImportMode);

        // Zero or negative values leave the countdown off and the Cancel caption unchanged.
        if (countdownSeconds > 0)
        {
            _remainingSeconds = countdownSeconds;
            StartCountdown();
        }

    }

    private void SetMessageByWindowID(WindowId id, string message)
    {
        // MultipleRegisterWindow shows its text in the long-message grid and hides the single-line
        // text; every other id does the reverse.
        if (id == WindowId.MultipleRegisterWindow)
        {
            LongMessageText.Text = message;
            MessageText.Visibility = Visibility.Hidden;
            MessageGrid.Visibility = Visibility.Visible;
            return;
        }
        MessageText.Text = message;
        MessageText.Visibility = Visibility.Visible;
        MessageGrid.Visibility = Visibility.Hidden;

    }

    private void SetRemindLaterCheckBox(WindowId id)
    {
        // Only the two register dialogs offer the checkbox; Hidden keeps its layout space in the
        // other dialogs.
        if(id == WindowId.RegisterWindow || id == WindowId.MultipleRegisterWindow)
        {
            DontRemindCheckBox.Visibility = Visibility.Visible;
        }
        else
        {
            DontRemindCheckBox.Visibility = Visibility.Hidden;
        }
        return;
    }

    //ウィンドウの見た目を設定する関数
    private void SetThemeStyle()
    {
        // Each theme sets the size, colors, corner radii, button sizes and the decorative corner
        // marks; any theme other than these three leaves the XAML defaults in place.
        if (DeviceStatus.DeviceTheme == ThemeStyle.AORUS)
        {
            Height = 252;
            Width = 484;
            BackBorder.Height = 252;
            BackBorder.Width = 484;
            WindowBorder.CornerRadius = new(0, 0, 0, 0);
            WindowBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5b5b5b"));
            WindowGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#181818"));
            TitleBorder.CornerRadius = new(0);
            TitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#181818"));
            Title.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            Message.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            LongMessage.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            DontRemindCheckBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            ButtonCancel.Width = 136;
            ButtonCancel.Height = 32;
            ButtonOk.Width = 136;
            ButtonOk.Height = 32;
            CornerUL.Visibility = Visibility.Visible;
            CornerUR.Visibility = Visibility.Visible;
            CornerDL.Visibility = Visibility.Visible;
            CornerDR.Visibility = Visibility.Visible;

        }
        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
        {
            // Standard is the only theme that sizes the window from the values passed to the
            // constructor.
            Height = MainHeight;
            Width = MainWidth;
            BackBorder.Height = MainHeight;
            BackBorder.Width = MainWidth;
            WindowBorder.CornerRadius = new(5, 5, 5, 5);
            WindowBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            WindowGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            TitleBorder.CornerRadius = new(0);
            TitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            Title.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            Message.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            LongMessage.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            DontRemindCheckBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            ButtonCancel.Width = 132;
            ButtonCancel.Height = 36;
            ButtonOk.Width = 132;
            ButtonOk.Height = 36;
            CornerUL.Visibility = Visibility.Hidden;
            CornerUR.Visibility = Visibility.Hidden;
            CornerDL.Visibility = Visibility.Hidden;
            CornerDR.Visibility = Visibility.Hidden;
        }
        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
        {
			Height = 252;
            Width = 484;
            BackBorder.Height = 252;
            BackBorder.Width = 484;
            BackBorder.Background = new SolidColorBrush(Colors.Transparent);

            WindowBorder.CornerRadius = new(5, 5, 5, 5);
            WindowBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333845"));
            WindowGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#23272f"));
            TitleBorder.CornerRadius = new(5, 0, 5, 0);
            TitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a1e25"));
            Title.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cdac83"));
            Message.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
            LongMessage.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
            DontRemindCheckBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
            ButtonCancel.Width = 132;
            ButtonCancel.Height = 36;
            ButtonOk.Width = 132;
            ButtonOk.Height = 36;
            CornerUL.Visibility = Visibility.Hidden;
            CornerUR.Visibility = Visibility.Hidden;
            CornerDL.Visibility = Visibility.Hidden;
            CornerDR.Visibility = Visibility.Hidden;
            // Only the ProArt branch wires these handlers, so the dim overlay appears only under
            // this theme.
            this.SourceInitialized += OkCancelWindow_SourceInitialized;
            this.Closed += OkCancelWindow_Closed;

        }
    }

    private void SetLanguageDictionary()
    {
        LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);

    }

    //インポートポップアップの時にはポップアップウィンドウの表示位置を下にする。
    private void SetMessageMargin(bool isimportmode)
    {
        // インポート用の設定です。Xのオフセットはいじらないように
        if (isimportmode)
        {
            // ドロワーの表示位置と合わせるため
            Message.Margin = new(21, 33, 0, 0);
        }
        else
        {
            // プロファイル用の設定
            Message.Margin = new(21, 63, 0, 0);
        }
    }

    private void BtnOk_Click(object sender, RoutedEventArgs e)
    {
        // Stopping the timer first keeps a later tick from running the cancel path after OK was
        // chosen.
        StopCountdown();
        // 誤操作防止
        ButtonOk.IsEnabled = false;

        Result = ButtonId.OK;
        Close();
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        StopCountdown();
        // Each Cancel with the checkbox ticked raises the counter by one, including the automatic
        // Cancel at the end of a countdown.
        if (DontRemindCheckBox.IsChecked == true)
        {
            UserVariables.UDontRemindCount++;
        }

        // 誤操作防止
        ButtonCancel.IsEnabled = false;

        Result = ButtonId.Cancel;
        Close();
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        // 現在登録を7日間表示しなくする。
        DateTime dt = DateTime.Now;
        // Stores the day seven days after today in invariant yyyy-MM-dd form, so the text does not
        // depend on the user's culture; Date drops the time of day.
        UserVariables.UDontRemindRegisterDate = dt.Date.AddDays(7).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        // ""にした場合は表示する。
        UserVariables.UDontRemindRegisterDate = "";
    }

    private void StartCountdown()
    {
        // Falls back to the word Cancel when the dictionary entry is not a string.
        _cancelButtonBaseText = DeviceStatus.DeviceLanguageDictionary["Cancel_String"] as string ?? "Cancel";
        // The caption shows the full count before the first tick, e.g. Cancel (3) for a
        // three-second countdown.
        UpdateCancelButtonText();
        _countdownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _countdownTimer.Tick += CountdownTimer_Tick;
        _countdownTimer.Start();
    }

    private void CountdownTimer_Tick(object? sender, EventArgs e)
    {
        // Trace for a count of 3: the ticks show (2), (1) and then (0), and on that third tick the
        // timer stops and Cancel is taken.
        _remainingSeconds--;
        UpdateCancelButtonText();
        if (_remainingSeconds <= 0)
        {
            StopCountdown();
            // Reusing the click handler applies the checkbox counter, Result and Close exactly as
            // a user click would.
            BtnCancel_Click(this, new RoutedEventArgs());
        }
    }

    private void UpdateCancelButtonText()
    {
        ButtonCancel.Content = $"{_cancelButtonBaseText} ({_remainingSeconds})";
    }

    private void StopCountdown()
    {
        // Null-conditional because the timer exists only when a positive countdown was requested.
        _countdownTimer?.Stop();
    }

    private void OkCancelWindow_SourceInitialized(object? sender, EventArgs e)
    {
        ShowDimOverlay();
    }

    private void OkCancelWindow_Closed(object? sender, EventArgs e)
    {
        // Closing the overlay together with the dialog keeps the main window from staying dimmed.
        _dimOverlay?.Close();
    }

    private void ShowDimOverlay()
    {
        // The overlay copies the main window's position and size; with no main window, no overlay
        // is made.
        var main = Application.Current.MainWindow;
        if (main == null) return;

		// Black at alpha 128 of 255, about half opacity; owning it by the main window keeps it
		// above that window, and it stays off the taskbar and out of focus.
		_dimOverlay = new Window
        {
            Left = main.Left,
            Top = main.Top,
            Width = main.ActualWidth,
            Height = main.ActualHeight,
            Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
            WindowStyle = WindowStyle.None,
            AllowsTransparency = true,
            ShowInTaskbar = false,
            ResizeMode = ResizeMode.NoResize,
            Focusable = false,
            Owner = main
        };

        // The window handle exists only after SourceInitialized, so the click-through style is
        // added here instead of right after construction.
        _dimOverlay.SourceInitialized += (s, e2) =>
        {
            IntPtr hwnd = new WindowInteropHelper(_dimOverlay).Handle;
            int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_TRANSPARENT);
        };

        // Show does not block; the dialog's Closed handler closes the overlay later.
        _dimOverlay.Show();
    }
}
