/*
 * Runs a dialog that shows and edits the picture-in-picture / picture-by-picture settings of one
 * monitor, with a preset combo and an input-source combo for the large window and another pair for
 * the small one. The constructor works in a fixed order: it sets the layout pictures and theme
 * styling, then the language dictionary and combo lists, and last reads the monitor's current
 * values over VCP and turns them into combo selections. Each value pair is read as one packed
 * number, with the low byte for the large window and the bits above it for the small one.
 * GetGameVisualIndexByValue and CheckGameVisualMode convert between preset codes and list
 * positions for each product line, and GetInputSourceIndexByValue and CheckInputSource do the same
 * for sources through their display names. Pressing OK turns the selections back into codes and
 * stores them on the MultiScreen passed in; no code here writes to the monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    public partial class PIPPBPWindow : Window
    {
        /// <summary>
        /// Receives the four chosen codes in BtnConfirm_Click; this class only writes to it.
        /// </summary>
        private MultiScreen multiScreen;
        /// <summary>
        /// Monitor handle from the caller; both VCP reads in LoadPIPPBPSettings use it.
        /// </summary>
        private IntPtr hMonitor = new IntPtr();
        /// <summary>
        /// Number of input sources SetComboBoxLanguage added to the source list; it is reset to 0
        /// on each rebuild.
        /// </summary>
        private uint sourceCount = 0;
        /// <summary>
        /// Layout number from the caller; LoadMode has cases for 1 to 7, and any other value leaves
        /// both pictures as the XAML sets them.
        /// </summary>
        private uint number = 0;
        /// <summary>
        /// Parent screen size; only the Standard branch of SetThemeStyle copies it onto the window
        /// and BackBorder.
        /// </summary>
        private double mainHeight = 0;
        private double mainWidth = 0;
        /// <summary>
        /// Codes decoded from the monitor reads: the Large fields come from the low byte and the
        /// Small fields from the bits above it. They only drive the first combo selections.
        /// </summary>
        private uint LargeSource;
        private uint SmallSource;
        private uint LargeMode;
        private uint SmallMode;
        /// <summary>
        /// VCP access object used for the reads in LoadPIPPBPSettings.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();

        /// <summary>
        /// Builds the PIP/PBP dialog for one monitor. The parent screen's size is used only by the
        /// Standard theme, and functionNumber picks the layout picture pair in LoadMode. The chosen
        /// values are written back to MultiWindow only when OK is pressed.
        /// </summary>
        public PIPPBPWindow(MultiScreen MultiWindow, IntPtr briveria, uint functionNumber, double height, double width)
        {
            // InitializeComponent must run first, because every later step sets properties on
            // named XAML elements that are null until it has run.
            InitializeComponent();
            multiScreen = MultiWindow;
            // The sizes and layout number are stored before LoadMode and SetThemeStyle, which read
            // them.
            mainHeight = height;
            mainWidth = width;
            number = functionNumber;
            this.hMonitor = briveria;
            // Order matters here: SetLanguageDictionary fills the combo lists and selects index 0,
            // and LoadPIPPBPSettings then searches those filled lists. Running the read first
            // would leave it nothing to select.
            LoadMode();
            SetThemeStyle();
            SetModeNameByDevice();
            SetLanguageDictionary();
            LoadPIPPBPSettings();

        }

        /// <summary>
        /// Reads the current preset pair and source pair from the monitor and turns each into a
        /// combo selection. Each read gives one packed value. The low byte goes to the large window
        /// and everything above bit 7 to the small one, so a source value of 0x0F11 gives
        /// LargeSource 0x11 (HDMI 1) and SmallSource 0x0F (DisplayPort 1).
        /// </summary>
        private void LoadPIPPBPSettings()
        {
            // Out-values for the VCP reads. The same pair is used for the preset read and then for
            // the source read.
            uint mVcpValue = 0;
            uint mVcpMax = 0;
            // ProArt keeps both presets in 0xF8, the register its apply path writes; 0xF6 holds
            // its second input source there.
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.GetProArtPIPPBPColorSetting(hMonitor, ref mVcpValue, ref mVcpMax);
            else
                vcpAPI.GetPIPPBPColorSetting(hMonitor, ref mVcpValue, ref mVcpMax);
            // The mask keeps bits 0 to 7 and the shift keeps bit 8 and up. Any bits past the
            // second byte stay in SmallMode, and the code then matches no case in
            // GetGameVisualIndexByValue.
            LargeMode = (mVcpValue & 0xff);
            SmallMode = (mVcpValue >> 8);
            // Dispatcher.Invoke runs the delegate on the window's own thread; called from the
            // constructor on that thread, it runs at once. The first argument 0 drives
            // GameVisualCombo1 and 1 drives GameVisualCombo2; a code with no case keeps the index
            // 0 set earlier.
            this.Dispatcher.Invoke(() => { GetGameVisualIndexByValue(0, LargeMode); GetGameVisualIndexByValue(1, SmallMode); });

            // The source pair is read the same way for every product line, and only the preset
            // read differs for ProArt.
            vcpAPI.GetPIPPBPSource(hMonitor, ref mVcpValue, ref mVcpMax);
            LargeSource = (mVcpValue & 0xff);
            SmallSource = (mVcpValue >> 8);
            // Sources are matched by display name, so a known code whose name is not in the list
            // leaves that combo at its earlier selection.
            this.Dispatcher.Invoke(() => { GetInputSourceIndexByValue(0, LargeSource); GetInputSourceIndexByValue(1, SmallSource); });
        }

        #region LoadSettings

        /// <summary>
        /// Sets the large and small layout pictures from the theme and the layout number. The three
        /// theme branches differ only in the folder they load from. The number picks the file pair,
        /// and it does not always equal the file number: 1 and 2 load pip_02 and pip_01, and 6 and
        /// 7 load pbp_07 and pbp_06. A theme or number with no case leaves the pictures unchanged.
        /// </summary>
        private void LoadMode()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.Gaming)
            {
                // Numbers 1 to 4 load pip pictures and 5 to 7 load pbp pictures. In each case the
                // a file goes to PIPPBPLarge and the b file to PIPPBPSmall.
                switch (number)
                {
                    case 1:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_02_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_02_b@3x.png", UriKind.Relative));
                        break;
                    case 2:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_01_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_01_b@3x.png", UriKind.Relative));
                        break;
                    case 3:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_03_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_03_b@3x.png", UriKind.Relative));
                        break;
                    case 4:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_04_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pip_04_b@3x.png", UriKind.Relative));
                        break;
                    case 5:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pbp_05_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pbp_05_b@3x.png", UriKind.Relative));
                        break;
                    case 6:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pbp_07_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pbp_07_b@3x.png", UriKind.Relative));
                        break;
                    case 7:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pbp_06_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_mode_style_icon_pbp_06_b@3x.png", UriKind.Relative));
                        break;
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Uses the same number-to-file mapping as the Gaming branch, from the STD folder.
                switch (number)
                {
                    case 1:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_b@3x.png", UriKind.Relative));
                        break;
                    case 2:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_b@3x.png", UriKind.Relative));
                        break;
                    case 3:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_b@3x.png", UriKind.Relative));
                        break;
                    case 4:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_b@3x.png", UriKind.Relative));
                        break;
                    case 5:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_05_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_05_b@3x.png", UriKind.Relative));
                        break;
                    case 6:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_07_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_07_b@3x.png", UriKind.Relative));
                        break;
                    case 7:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_06_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_06_b@3x.png", UriKind.Relative));
                        break;
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // Uses the same number-to-file mapping again, from the ProArt folder.
                switch (number)
                {
                    case 1:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_02_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_02_b@3x.png", UriKind.Relative));
                        break;
                    case 2:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_01_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_01_b@3x.png", UriKind.Relative));
                        break;
                    case 3:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_03_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_03_b@3x.png", UriKind.Relative));
                        break;
                    case 4:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_04_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_04_b@3x.png", UriKind.Relative));
                        break;
                    case 5:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_05_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_05_b@3x.png", UriKind.Relative));
                        break;
                    case 6:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_07_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_07_b@3x.png", UriKind.Relative));
                        break;
                    case 7:
                        PIPPBPLarge.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_06_a@3x.png", UriKind.Relative));
                        PIPPBPSmall.Source = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_06_b@3x.png", UriKind.Relative));
                        break;
                }
            }
        }

        // 根据产品线更新窗口上的文字
        private void SetModeNameByDevice()
        {
            // 选项标题
            GameVisualTitle1.Visibility = Visibility.Hidden;
            GameVisualTitle2.Visibility = Visibility.Hidden;
            // Hidden, unlike Collapsed, keeps each title's layout space, so the controls around
            // them do not move when a pair is hidden.
            PresetTitle1.Visibility = Visibility.Hidden;
            PresetTitle2.Visibility = Visibility.Hidden;
            // Only Gaming and ProArt show a title pair. MainStream, Portable and any other line
            // keep all four titles hidden.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                GameVisualTitle1.Visibility = Visibility.Visible;
                GameVisualTitle2.Visibility = Visibility.Visible;
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                PresetTitle1.Visibility = Visibility.Visible;
                PresetTitle2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sizes and colors the window for the current theme. Gaming and ProArt use a fixed 640 by
        /// 368 size, while Standard takes the parent size given to the constructor; a theme with no
        /// branch keeps the XAML values. Each branch sets the same group of elements, so an element
        /// styled in only one branch shows its XAML values under the other themes.
        /// </summary>
        private void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.Gaming)
            {
                // The window and BackBorder get the same height and width in every branch.
                this.Height = 368;
                this.Width = 640;
                BackBorder.Height = 368;
                BackBorder.Width = 640;

                // title
                TitleBorder.CornerRadius = new CornerRadius(0);
                // ColorConverter.ConvertFromString returns an object, hence the cast to Color. It
                // throws if the text is not a valid color.
                TitleBorder.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#181818"));


                // window
                WindowBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                WindowBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#5b5b5b"));
                WindowGrid.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#181818"));

                PIPPBPTitle.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));

                GameVisualCombo1.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                GameVisualCombo2.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));

                SourceCombo1.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                SourceCombo2.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));

                // The four corner elements are shown for Gaming and ProArt and hidden for
                // Standard.
                CornerUL.Visibility = Visibility.Visible;
                CornerUR.Visibility = Visibility.Visible;
                CornerDL.Visibility = Visibility.Visible;
                CornerDR.Visibility = Visibility.Visible;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Standard is the only theme whose size depends on the caller, so this dialog
                // takes the same size as the parent screen.
                this.Height = mainHeight;
                this.Width = mainWidth;
                BackBorder.Height = mainHeight;
                BackBorder.Width = mainWidth;

                // title
                TitleBorder.CornerRadius = new CornerRadius(0);
                TitleBorder.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));


                // window
                WindowBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);
                WindowBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                WindowGrid.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));

                PIPPBPTitle.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"));

                GameVisualCombo1.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"));
                GameVisualCombo2.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"));

                SourceCombo1.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"));
                SourceCombo2.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"));

                CornerUL.Visibility = Visibility.Hidden;
                CornerUR.Visibility = Visibility.Hidden;
                CornerDL.Visibility = Visibility.Hidden;
                CornerDR.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // ProArt uses the same fixed size as Gaming. Its title CornerRadius(5, 0, 5, 0)
                // lists top-left, top-right, bottom-right and bottom-left, so only the top-left
                // and bottom-right corners are rounded.
                this.Height = 368;
                this.Width = 640;
                BackBorder.Height = 368;
                BackBorder.Width = 640;

                // title
                TitleBorder.CornerRadius = new CornerRadius(5, 0, 5, 0);
                TitleBorder.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1a1e25"));

                // window
                WindowBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);
                WindowBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#333845"));
                WindowGrid.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#23272f"));

                // The accent color is used for the title only; the combo text uses a light grey.
                PIPPBPTitle.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cdac83"));

                GameVisualCombo1.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                GameVisualCombo2.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));

                SourceCombo1.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                SourceCombo2.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));

                CornerUL.Visibility = Visibility.Visible;
                CornerUR.Visibility = Visibility.Visible;
                CornerDL.Visibility = Visibility.Visible;
                CornerDR.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Builds the preset and input-source lists for both pairs of combos and selects the first
        /// entry in each. The preset list depends on the product line: 8 entries for MainStream and
        /// Portable, 8 for Gaming, 9 for ProArt, and an empty list for any other line.
        /// GetGameVisualIndexByValue and CheckGameVisualMode index into this order, so reordering
        /// entries here needs matching changes in both.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            string xmlname = null;

            IList<string> xmlGameVisualList = new List<string>();
            IList<string> xmlSources = new List<string>();

            // MainStream and Portable share one list. Each name comes from the device language
            // dictionary, and the as-cast gives null for a value that is not a string. Index 0 is
            // the STD mode name, and the index mappings rely on this order.
            if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
            {
                xmlGameVisualList.Clear();
                xmlname = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["SceneryMBMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
            }
            else if (DeviceStatus.Series == ProductLine.Gaming) //Gaming
            {
                xmlGameVisualList.Clear();
                // The first two Gaming names are fixed text rather than dictionary lookups, so
                // they read the same in every language.
                xmlGameVisualList.Add("RTS/RPG");
                xmlGameVisualList.Add("FPS");
                xmlname = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)//ProArt
            {
                xmlGameVisualList.Clear();
                // ProArt has 9 entries, indexes 0 to 8, which match the ProArt cases in
                // GetGameVisualIndexByValue and CheckGameVisualMode.
                xmlname = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["Rec2020Mode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["DCIP3Mode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["DICOMMode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["Rec709Mode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                xmlGameVisualList.Add(xmlname);
                xmlname = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
                xmlGameVisualList.Add(xmlname);
            }

            // Both preset combos get the same list object, and the source combos share another
            // list below.
            GameVisualCombo1.ItemsSource = xmlGameVisualList;
            GameVisualCombo2.ItemsSource = xmlGameVisualList;

            // Rebuilds the source list from DisplayVariables.InputSource in a fixed order, from
            // Analog first to USB Type-C 4 last. The names added here must match the text that
            // GetInputSourceIndexByValue and CheckInputSource compare against.
            sourceCount = 0;
            xmlSources.Clear();
            // Each test looks for a two-digit hex code, such as 0F for DisplayPort 1 or 11 for
            // HDMI 1. These are the same codes CheckInputSource returns for those names.
            if (DisplayVariables.InputSource.Contains("01"))
            {
                xmlSources.Add("Analog video(R/G/B) 1");
                sourceCount++;
                // Each source found is also logged through Serilog at Debug level.
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] Analog video(R/G/B) 1");
            }
            if (DisplayVariables.InputSource.Contains("0F"))
            {
                xmlSources.Add("DisplayPort 1");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] DisplayPort 1");
            }
            if (DisplayVariables.InputSource.Contains("10"))
            {
                xmlSources.Add("DisplayPort 2");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] DisplayPort 2");
            }
            if (DisplayVariables.InputSource.Contains("11"))
            {
                xmlSources.Add("HDMI 1");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] HDMI 1");
            }
            if (DisplayVariables.InputSource.Contains("12"))
            {
                xmlSources.Add("HDMI 2");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] HDMI 2");
            }
            if (DisplayVariables.InputSource.Contains("13"))
            {
                xmlSources.Add("HDMI 3");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] HDMI 3");
            }
            if (DisplayVariables.InputSource.Contains("14"))
            {
                xmlSources.Add("HDMI 4");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] HDMI 4");
            }
            if (DisplayVariables.InputSource.Contains("15"))
            {
                xmlSources.Add("Thunderbolt 1");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] Thunderbolt 1");
            }
            if (DisplayVariables.InputSource.Contains("16"))
            {
                xmlSources.Add("Thunderbolt 2");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] Thunderbolt 2");
            }
            if (DisplayVariables.InputSource.Contains("17"))
            {
                xmlSources.Add("Thunderbolt 3");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] Thunderbolt 3");
            }
            if (DisplayVariables.InputSource.Contains("18"))
            {
                xmlSources.Add("Thunderbolt 4");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] Thunderbolt 4");
            }
            // No test exists for 19, so the codes jump from Thunderbolt 4 (18) to USB Type-C 1
            // (1A), as they do in the two lookup methods.
            if (DisplayVariables.InputSource.Contains("1A"))
            {
                xmlSources.Add("USB Type-C 1");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] USB Type-C 1");
            }
            if (DisplayVariables.InputSource.Contains("1B"))
            {
                xmlSources.Add("USB Type-C 2");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] USB Type-C 2");
            }
            if (DisplayVariables.InputSource.Contains("1C"))
            {
                xmlSources.Add("USB Type-C 3");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] USB Type-C 3");
            }
            if (DisplayVariables.InputSource.Contains("1D"))
            {
                xmlSources.Add("USB Type-C 4");
                sourceCount++;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetComboBoxLanguage] USB Type-C 4");
            }
            // If no code matches, both source combos get an empty list.
            SourceCombo1.ItemsSource = xmlSources;
            SourceCombo2.ItemsSource = xmlSources;

            // Index 0 is only a starting selection. LoadPIPPBPSettings runs later and replaces it
            // with the monitor's values wherever a match is found.
            GameVisualCombo1.SelectedIndex = 0;
            GameVisualCombo2.SelectedIndex = 0;
            SourceCombo1.SelectedIndex = 0;
            SourceCombo2.SelectedIndex = 0;
        }

        /// <summary>
        /// Merges the device language dictionary into this window's resources so resource lookups
        /// made by the window find its strings, and then builds the combo lists.
        /// </summary>
        private void SetLanguageDictionary()
        {
            Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary);

            // 根据产品线和模式不一样，设置一些语言项
            SetComboBoxLanguage();
        }

        /// <summary>
        /// Selects the preset entry for a code read from the monitor. mSize 0 picks
        /// GameVisualCombo1 and 1 picks GameVisualCombo2; any other value changes nothing. For each
        /// product line it is the inverse of CheckGameVisualMode: on MainStream, code 4 selects
        /// index 0, and CheckGameVisualMode maps index 0 back to 4. A code with no case leaves the
        /// selection unchanged.
        /// </summary>
        private void GetGameVisualIndexByValue(uint mSize, uint value)
        {
            if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
            {
                // MainStream and Portable codes 1 to 8 map to indexes 2, 3, 5, 0, 4, 7, 1 and 6.
                switch (value)
                {
                    case 1:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 2;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 2;
                        break;
                    case 2:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 3;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 3;
                        break;
                    case 3:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 5;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 5;
                        break;
                    case 4:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 0;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 0;
                        break;
                    case 5:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 4;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 4;
                        break;
                    case 6:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 7;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 7;
                        break;
                    case 7:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 1;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 1;
                        break;
                    case 8:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 6;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 6;
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.Gaming) //Gaming
            {
                // Gaming differs from MainStream only for codes 4 and 6: here 4 selects index 7
                // and 6 selects index 0.
                switch (value)
                {
                    case 1:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 2;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 2;
                        break;
                    case 2:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 3;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 3;
                        break;
                    case 3:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 5;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 5;
                        break;
                    case 4:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 7;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 7;
                        break;
                    case 5:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 4;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 4;
                        break;
                    case 6:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 0;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 0;
                        break;
                    case 7:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 1;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 1;
                        break;
                    case 8:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 6;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 6;
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)//ProArt
            {
                // ProArt cases are the preset codes CheckGameVisualMode writes, one byte each. The
                // index follows the same order as the ProArt list, so 0x1 selects Native at index 0
                // and 0x17 selects User2 at index 8.
                switch (value)
                {
                    case 0x1:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 0;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 0;
                        break;
                    case 0x5:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 1;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 1;
                        break;
                    case 0x8:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 2;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 2;
                        break;
                    case 0x9:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 3;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 3;
                        break;
                    case 0xA:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 4;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 4;
                        break;
                    case 0xB:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 5;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 5;
                        break;
                    case 0xE:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 6;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 6;
                        break;
                    case 0x16:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 7;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 7;
                        break;
                    case 0x17:
                        if (mSize == 0)
                            GameVisualCombo1.SelectedIndex = 8;
                        else if (mSize == 1)
                            GameVisualCombo2.SelectedIndex = 8;
                        break;
                }
            }
        }

        /// <summary>
        /// Turns a preset combo index into the code that is stored on MultiScreen. An index with no
        /// case, such as -1 when nothing is selected, returns 0, as does a product line with no
        /// branch. On Gaming, for example, index 0 gives 6, and GetGameVisualIndexByValue maps 6
        /// back to index 0.
        /// </summary>
        private int CheckGameVisualMode(int GVMode)
        {
            int gameVisualMode = 0;

            if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
            {
                // MainStream and Portable map indexes 0 to 7 to codes 4, 7, 1, 2, 5, 3, 8 and 6.
                switch (GVMode)
                {
                    case 0:
                        gameVisualMode = 4;
                        break;
                    case 1:
                        gameVisualMode = 7;
                        break;
                    case 2:
                        gameVisualMode = 1;
                        break;
                    case 3:
                        gameVisualMode = 2;
                        break;
                    case 4:
                        gameVisualMode = 5;
                        break;
                    case 5:
                        gameVisualMode = 3;
                        break;
                    case 6:
                        gameVisualMode = 8;
                        break;
                    case 7:
                        gameVisualMode = 6;
                        break;
                    default:
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.Gaming) //Gaming
            {
                // Gaming matches MainStream except for indexes 0 and 7, which give 6 and 4.
                switch (GVMode)
                {
                    case 0:
                        gameVisualMode = 6;
                        break;
                    case 1:
                        gameVisualMode = 7;
                        break;
                    case 2:
                        gameVisualMode = 1;
                        break;
                    case 3:
                        gameVisualMode = 2;
                        break;
                    case 4:
                        gameVisualMode = 5;
                        break;
                    case 5:
                        gameVisualMode = 3;
                        break;
                    case 6:
                        gameVisualMode = 8;
                        break;
                    case 7:
                        gameVisualMode = 4;
                        break;
                    default:
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)//ProArt
            {
                // For ProArt the returned code is the preset byte read back from the monitor. For
                // example, index 1 gives 5, which matches 0x5, and index 7 gives 22, which matches
                // 0x16.
                switch (GVMode)
                {
                    case 0:
                        gameVisualMode = 1;
                        break;
                    case 1:
                        gameVisualMode = 5;
                        break;
                    case 2:
                        gameVisualMode = 8;
                        break;
                    case 3:
                        gameVisualMode = 9;
                        break;
                    case 4:
                        gameVisualMode = 10;
                        break;
                    case 5:
                        gameVisualMode = 11;
                        break;
                    case 6:
                        gameVisualMode = 14;
                        break;
                    case 7:
                        gameVisualMode = 22;
                        break;
                    case 8:
                        gameVisualMode = 23;
                        break;
                    default:
                        break;
                }
            }

            return gameVisualMode;
        }

        /// <summary>
        /// Selects the source entry whose text contains the name for a source code. mSize 0 targets
        /// SourceCombo1 and any other value targets SourceCombo2. The search stops at the first
        /// item that contains the name, so 0x11 picks the first item containing HDMI 1. A code with
        /// no case leaves the name empty, and because every string contains the empty string, the
        /// first item is then selected; an empty list selects nothing.
        /// </summary>
        private void GetInputSourceIndexByValue(uint mSize, uint value)
        {
            string XmlParser = "";
            // These names must stay the same as the text SetComboBoxLanguage adds, or a known code
            // finds no item.
            switch (value)
            {
                case 1:
                    XmlParser = "Analog video(R/G/B) 1";
                    break;
                case 0xF:
                    XmlParser = "DisplayPort 1";
                    break;
                case 0x10:
                    XmlParser = "DisplayPort 2";
                    break;
                case 0x11:
                    XmlParser = "HDMI 1";
                    break;
                case 0x12:
                    XmlParser = "HDMI 2";
                    break;
                case 0x13:
                    XmlParser = "HDMI 3";
                    break;
                case 0x14:
                    XmlParser = "HDMI 4";
                    break;
                case 0x15:
                    XmlParser = "Thunderbolt 1";
                    break;
                case 0x16:
                    XmlParser = "Thunderbolt 2";
                    break;
                case 0x17:
                    XmlParser = "Thunderbolt 3";
                    break;
                case 0x18:
                    XmlParser = "Thunderbolt 4";
                    break;
                case 0x1A:
                    XmlParser = "USB Type-C 1";
                    break;
                case 0x1B:
                    XmlParser = "USB Type-C 2";
                    break;
                case 0x1C:
                    XmlParser = "USB Type-C 3";
                    break;
                case 0x1D:
                    XmlParser = "USB Type-C 4";
                    break;
            }
            // Items are compared through ToString, which returns the name itself for the string
            // items added in SetComboBoxLanguage.
            if (mSize == 0)
            {
                for (int i = 0; i < SourceCombo1.Items.Count; ++i)
                {
                    if (SourceCombo1.Items[i].ToString().Contains(XmlParser))
                    {
                        SourceCombo1.SelectedIndex = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < SourceCombo2.Items.Count; ++i)
                {
                    if (SourceCombo2.Items[i].ToString().Contains(XmlParser))
                    {
                        SourceCombo2.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a source combo's text back into its source code, the inverse of
        /// GetInputSourceIndexByValue. The tests run in order and the first name found in the text
        /// wins. Text that matches none returns 0, and so does the empty string BtnConfirm_Click
        /// passes when nothing is selected. For example, HDMI 2 gives 0x12 and USB Type-C 1 gives
        /// 0x1A.
        /// </summary>
        private int CheckInputSource(string ISMode)
        {
            // Stays 0 unless one of the names below is found in the text.
            int gameVisualMode = 0;
            if (ISMode.Contains("Analog video(R/G/B) 1"))
            {
                gameVisualMode = 0x1;
            }
            else if (ISMode.Contains("DisplayPort 1"))
            {
                gameVisualMode = 0xF;
            }
            else if (ISMode.Contains("DisplayPort 2"))
            {
                gameVisualMode = 0x10;
            }
            else if (ISMode.Contains("HDMI 1"))
            {
                gameVisualMode = 0x11;
            }
            else if (ISMode.Contains("HDMI 2"))
            {
                gameVisualMode = 0x12;
            }
            else if (ISMode.Contains("HDMI 3"))
            {
                gameVisualMode = 0x13;
            }
            else if (ISMode.Contains("HDMI 4"))
            {
                gameVisualMode = 0x14;
            }
            else if (ISMode.Contains("Thunderbolt 1"))
            {
                gameVisualMode = 0x15;
            }
            else if (ISMode.Contains("Thunderbolt 2"))
            {
                gameVisualMode = 0x16;
            }
            else if (ISMode.Contains("Thunderbolt 3"))
            {
                gameVisualMode = 0x17;
            }
            else if (ISMode.Contains("Thunderbolt 4"))
            {
                gameVisualMode = 0x18;
            }
            else if (ISMode.Contains("USB Type-C 1"))
            {
                gameVisualMode = 0x1A;
            }
            else if (ISMode.Contains("USB Type-C 2"))
            {
                gameVisualMode = 0x1B;
            }
            else if (ISMode.Contains("USB Type-C 3"))
            {
                gameVisualMode = 0x1C;
            }
            else if (ISMode.Contains("USB Type-C 4"))
            {
                gameVisualMode = 0x1D;
            }

            return gameVisualMode;
        }
        #region Bottom

        /// <summary>
        /// Converts the four selections to codes, stores them on the MultiScreen given to the
        /// constructor and closes the dialog. Preset codes come from the combo index and source
        /// codes from the combo text. A combo with nothing selected stores 0: index -1 has no case
        /// in CheckGameVisualMode, and a null SelectedItem becomes the empty string.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            int gvMode1 = 0;
            int gvMode2 = 0;

            int isMode1 = 0;
            int isMode2 = 0;

            gvMode1 = CheckGameVisualMode(GameVisualCombo1.SelectedIndex);
            gvMode2 = CheckGameVisualMode(GameVisualCombo2.SelectedIndex);

            isMode1 = CheckInputSource(SourceCombo1.SelectedItem?.ToString() ?? "");
            isMode2 = CheckInputSource(SourceCombo2.SelectedItem?.ToString() ?? "");

            // The codes are only kept on MultiScreen; this method sends nothing to the monitor.
            multiScreen.GVMode1 = gvMode1;
            multiScreen.GVMode2 = gvMode2;

            multiScreen.PIPPBPSource1 = isMode1;
            multiScreen.PIPPBPSource2 = isMode2;

            Close();
        }

        /// <summary>
        /// Closes without touching MultiScreen, so the values it held before the dialog opened
        /// stay.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// The four selection handlers have empty bodies; selections take effect only when
        /// BtnConfirm_Click reads them.
        /// </summary>
        private void GV1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void Source1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void GV2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void Source2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
