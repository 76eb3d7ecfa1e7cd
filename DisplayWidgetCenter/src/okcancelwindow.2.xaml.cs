/*
 * A modal OK/Cancel dialog that shows a title and a message, and reports which button closed it
 * through DialogResult and the public Result field. The constructor stores the requested size
 * first and only then applies the theme, because SetThemeStyle reads MainHeight and MainWidth. The
 * window id decides two things: which message control is shown, and whether the remind checkbox
 * appears. Checking that box writes a date seven days ahead into UserVariables, and unchecking
 * clears it. Cancelling while the box is checked also increments a counter in UserVariables.
 */
using System;
using System.Globalization;
using System.Windows;
using static DisplayWidgetCenter.CommonSetting;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for OkCancelWindow.xaml
    /// </summary>
    public partial class OkCancelWindow : Window
    {
        private LanguageManager languageManager = new LanguageManager();
        public WindowId windowId;
        /// <summary>
        /// Only the Standard and ProArt themes use these values; DarkStudio replaces them with a
        /// fixed 252 by 484 size.
        /// </summary>
        public double MainHeight, MainWidth;
        /// <summary>
        /// Callers read this after the dialog closes. Until a button is clicked it holds the enum's
        /// default value, which is OK.
        /// </summary>
        public ButtonId Result;
        
        public OkCancelWindow(double height, double width, WindowId id, string title, string message, bool isImportMode)
        {
            InitializeComponent();

            // The dialog opens centred on the screen, not relative to any owner window.
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.windowId = id;
            this.MainHeight = height;
            this.MainWidth = width;
            Title.Content = title;
            // Both buttons start enabled; each click handler disables its own button before
            // closing the window.
            ButtonOk.IsEnabled = true;
            ButtonCancel.IsEnabled = true;

            // These calls must stay after the height and width fields are assigned, since
            // SetThemeStyle sizes the window from them.
            SetRemindLaterCheckBox(windowId);
            SetMessageByWindowID(windowId, message);
            SetLanguageDictionary();
            SetThemeStyle();
            SetMessageMargin(isImportMode);
        }
        public enum ButtonId { OK, Cancel}
        public enum WindowId { ApplyWaring, CompleteWindow, PowerSavingWindow, PowerSettingWindow, LightBarWindow, RegisterWindow, MultipleRegisterWindow }
        /// <summary>
        /// MultipleRegisterWindow puts its text in LongMessageText inside MessageGrid; every other
        /// id uses MessageText. The unused control is set to Hidden rather than Collapsed, so WPF
        /// still reserves its layout space.
        /// </summary>
        private void SetMessageByWindowID(WindowId id, string message)
        {
            if (id == WindowId.MultipleRegisterWindow)
            {
                LongMessageText.Text = message;
                MessageText.Visibility = Visibility.Hidden;
                MessageGrid.Visibility = Visibility.Visible;
            }
            else
            {
                MessageText.Text = message;
                MessageText.Visibility = Visibility.Visible;
                MessageGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The remind checkbox is visible only for the two register ids; for all other ids it stays
        /// in the layout but is hidden.
        /// </summary>
        private void SetRemindLaterCheckBox(WindowId id)
        {
            if (id == WindowId.RegisterWindow || id == WindowId.MultipleRegisterWindow)
            {
                DontRemindCheckBox.Visibility = Visibility.Visible;
            } else
            {
                DontRemindCheckBox.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// For a theme other than these three, nothing here changes, so the window keeps the sizes
        /// and colours from its XAML. Each brush is parsed from a hex colour string through
        /// BrushConverter.
        /// </summary>
        private void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.DarkStudio)
            {
                // DarkStudio ignores the size passed to the constructor and uses square corners,
                // 136 by 32 buttons and visible corner elements.
                this.Height = 252;
                this.Width = 484;
                BackBorder.Height = 252;
                BackBorder.Width = 484;
                WindowBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                WindowBorder.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#5b5b5b");
                WindowGrid.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#181818");
                TitleBorder.CornerRadius = new CornerRadius(0);
                TitleBorder.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#181818");
                Title.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                Message.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                LongMessage.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                DontRemindCheckBox.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                ButtonCancel.Width = 136;
                ButtonCancel.Height = 32;
                ButtonOk.Width = 136;
                ButtonOk.Height = 32;
                ConerUL.Visibility = Visibility.Visible;
                ConerUR.Visibility = Visibility.Visible;
                ConerDL.Visibility = Visibility.Visible;
                ConerDR.Visibility = Visibility.Visible;
            } else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Standard and ProArt take the window and border size from the constructor
                // arguments, round the outer border by 5, use 132 by 36 buttons and hide the
                // corner elements.
                this.Height = MainHeight;
                this.Width = MainWidth;
                BackBorder.Height = MainHeight;
                BackBorder.Width = MainWidth;
                WindowBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);
                WindowBorder.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                WindowGrid.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                TitleBorder.CornerRadius = new CornerRadius(0);
                TitleBorder.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffffff");
                Title.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#000000");
                Message.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#000000");
                LongMessage.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#000000");
                DontRemindCheckBox.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#000000");
                ButtonCancel.Width = 132;
                ButtonCancel.Height = 36;
                ButtonOk.Width = 132;
                ButtonOk.Height = 36;
                ConerUL.Visibility = Visibility.Hidden;
                ConerUR.Visibility = Visibility.Hidden;
                ConerDL.Visibility = Visibility.Hidden;
                ConerDR.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                this.Height = MainHeight;
                this.Width = MainWidth;
                BackBorder.Height = MainHeight;
                BackBorder.Width = MainWidth;
                WindowBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);
                WindowBorder.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#333845");
                WindowGrid.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#23272f");
                // In WPF's CornerRadius order (top-left, top-right, bottom-right, bottom-left),
                // only the title's top-left and bottom-right corners are rounded here.
                TitleBorder.CornerRadius = new CornerRadius(5,0,5,0);
                TitleBorder.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#1a1e25");
                Title.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#cdac83");
                Message.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ebebeb");
                LongMessage.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ebebeb");
                DontRemindCheckBox.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#ebebeb");
                ButtonCancel.Width = 132;
                ButtonCancel.Height = 36;
                ButtonOk.Width = 132;
                ButtonOk.Height = 36;
                ConerUL.Visibility = Visibility.Hidden;
                ConerUR.Visibility = Visibility.Hidden;
                ConerDL.Visibility = Visibility.Hidden;
                ConerDR.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Adds the device's shared language dictionary to this window's resources, so resource
        /// lookups inside the dialog can find its entries.
        /// </summary>
        private void SetLanguageDictionary()
        {
            this.Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary);
        }

        /// <summary>
        /// Import mode places the message 30 units higher, with a top margin of 33 instead of 63;
        /// the left margin is 21 in both cases.
        /// </summary>
        private void SetMessageMargin(bool isimportmode)
        {
            if (isimportmode == true)
            {
                Message.Margin = new Thickness(21, 33, 0, 0);
            } else
            {
                Message.Margin = new Thickness(21, 63, 0, 0);
            }
        }

        /// <summary>
        /// Disabling the button blocks a second click while the dialog closes. Assigning
        /// DialogResult works only on a window shown with ShowDialog; WPF throws otherwise.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            ButtonOk.IsEnabled = false;
            this.DialogResult = true;
            Result = ButtonId.OK;
            Close();
        }

        /// <summary>
        /// Only the cancel path reads the checkbox; clicking OK leaves the counter unchanged even
        /// when the box is checked.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (DontRemindCheckBox.IsChecked == true)
            {
                // The counter grows by one for each dialog cancelled with the box checked.
                UserVariables.UDontRemindCount++;
            }
            ButtonCancel.IsEnabled = false;
            this.DialogResult = false;
            Result = ButtonId.Cancel;
            Close();
        }

        /// <summary>
        /// The date is today at midnight plus seven days, stored as yyyy-MM-dd with the invariant
        /// culture so that regional settings cannot change its digits or separators.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            DateTime today = DateTime.Now.Date;
            DateTime after_7 = today.AddDays(7);
            
            UserVariables.UDontRemindRegisterDate = after_7.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unchecking clears the stored date whether or not it was set in this dialog.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UserVariables.UDontRemindRegisterDate = "";
        }
    }
}
