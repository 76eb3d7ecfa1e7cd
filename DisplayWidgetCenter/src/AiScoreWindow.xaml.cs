/*
 * Shows a topmost WPF window that lists a score for each detected mode, plus a confidence and a
 * game percentage, from the AISwitchHelper.EMA entries a caller pushes in. SyncScoreData stores
 * the two percentages and then runs the update on the UI thread: rows are stacked in descending
 * raw-score order, 25 units apart, and each row's label text and colour are set.
 * SyncModeEnableSettings turns rows on or off through per-mode enable flags, and those same flags
 * decide whether a row takes a slot in that ordering. The debug flag, applied once in the
 * constructor, switches between a compact 150-high layout and a 280-high layout that adds the
 * confidence and game labels and highlights the currently set mode. The remaining handlers drag
 * the window by its title, toggle an opacity slider, minimise or close the window, and resize it
 * from corner grip rectangles.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace DisplayWidgetCenter
{
    /// <summary>
    /// AiScoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AiScoreWindow : Window
    {
        /// <summary>
        /// Only read in this class. When false, the confidence, game and screen-index labels stay
        /// hidden, no row is ever drawn in the highlight colour, and title clicks never reach the
        /// opacity toggle.
        /// </summary>
        private bool isDebugMode = false;
        /// <summary>
        /// When true, the constructor hides seven sub-scenery rows and the ordering gives no slot
        /// to any sub-scenery name. The Scenery row's highlight then reflects whether any of those
        /// sub-modes is set, through isSyncScenery.
        /// </summary>
        private bool isOnlyShowMainScenery = true;

        /// <summary>
        /// The per-mode enable flags are written by SyncModeEnableSettings and read by
        /// SyncSingleGridMargin. A false flag keeps that row out of the stacking order. isRTSEnable
        /// controls the row named "RPG".
        /// </summary>
        private bool isRTSEnable = true;
        private bool isFPSEnable = true;
        private bool isRacingEnable = true;
        private bool isSceneryEnable = true;
        private bool isMobaEnable = true;
        private bool isOfficeEnable = true;
        /// <summary>
        /// This is the state of the opacity toggle. True means the slider is hidden and the next
        /// double title click will show it; false means the next one hides it.
        /// </summary>
        private bool isShowOpacity = true;

        /// <summary>
        /// Set by SetUIByDebugFlag when it shows the mask. The first score sync swaps the mask for
        /// the item grid and clears this flag, so the swap happens only once.
        /// </summary>
        private bool isMaskShow = false;
        /// <summary>
        /// Opacity_ValueChanged ignores slider events until the constructor sets this flag as its
        /// final step.
        /// </summary>
        private bool isInitialized = false;
        private bool isSetDefault = false;
        /// <summary>
        /// Reset at the start of every sync and raised while rows are processed in list order,
        /// whenever a sub-scenery mode is the set mode in debug or Scenery itself is set. A
        /// sub-scenery entry that comes after Scenery in the list cannot affect Scenery's highlight
        /// in that same sync.
        /// </summary>
        private bool isSyncScenery = false;
        /// <summary>
        /// Both values are fractions in which 1.0 means 100%. SyncScoreData writes them and the
        /// dispatched action renders them. The game value starts at 1.0, so it reads "100%" if it
        /// is shown before any data arrives.
        /// </summary>
        private double confidenceValue = 0.0;
        private double isGameValue = 1.0;
        /// <summary>
        /// The order of steps matters here. InitializeComponent must run first so the named
        /// elements exist. SetUIByDebugFlag then fixes the layout and shows the mask. isInitialized
        /// is set last so that slider events raised during setup are ignored.
        /// </summary>
        public AiScoreWindow()
        {
            InitializeComponent();
            this.Topmost = true;
            SetUIByDebugFlag(isDebugMode);

            // Aurora and Undersea are absent from this list, so their rows are not hidden here.
            // The ordering still skips them and gives them no slot.
            if (isOnlyShowMainScenery)
            {
                SkyGrid.Visibility = Visibility.Hidden;
                SeaGrid.Visibility = Visibility.Hidden;
                ForestGrid.Visibility = Visibility.Hidden;
                MountainGrid.Visibility = Visibility.Hidden;
                SnowGrid.Visibility = Visibility.Hidden;
                CityGrid.Visibility = Visibility.Hidden;
                CountryGrid.Visibility = Visibility.Hidden;
            }

            if (isDebugMode == true)
            {
                // The screen-index label only appears in debug mode. Its text is refreshed on
                // every sync.
                TargetIdxLabel.Visibility = Visibility.Visible;
            }
            else
            {
                TargetIdxLabel.Visibility = Visibility.Hidden;
            }

            // This must remain the last statement. Opacity_ValueChanged treats a false value as
            // "still constructing" and returns without doing anything.
            isInitialized = true;
        }

        /// <summary>
        /// Public entry point for a score update. The scalar values are stored on the caller's
        /// thread before the UI work is dispatched, and the dispatched action reads those fields.
        /// isSetToDefault is only recorded.
        /// </summary>
        public void SyncScoreData(List<AISwitchHelper.EMA> emaList, bool isSetToDefault, double confidence, double isGame)
        {
            isSetDefault = isSetToDefault;
            confidenceValue = confidence;
            isGameValue = isGame;
            SyncScoreProcess(emaList);
        }
        /// <summary>
        /// Does all of its control work inside a single dispatched action, so it can be called from
        /// a non-UI thread. The EMA objects are read, and Scenery's raw score may be clamped in
        /// place.
        /// </summary>
        private void SyncScoreProcess(List<AISwitchHelper.EMA> emaList)
        {
            try
            {
                // Cleared on the calling thread before dispatch, so each sync starts with no
                // scenery highlight carried over from the previous one.
                isSyncScenery = false;
                // Every control access sits inside this action. WPF controls may only be touched
                // on the thread that owns them, which is why the action is marshalled through the
                // Dispatcher.
                Action action = () =>
                {
                    if (isDebugMode)
                    {
                        TargetIdxLabel.Content = DisplayVariables.ScreenIdx.ToString();
                    }

                    // The first sync after construction hides the placeholder mask and shows the
                    // item rows. Later syncs skip this block.
                    if (isMaskShow == true)
                    {
                        MaskGrid.Visibility = Visibility.Hidden;
                        ItemsGrid.Visibility = Visibility.Visible;
                        isMaskShow = false;
                    }

                    // An exact 1.0 prints with no decimals as "100%". Any other value gets one
                    // decimal, so 0.876 gives 87.6 and then "87.6%".
                    if (confidenceValue == 1.0)
                    {
                        ConfidenceLabel.Content = (confidenceValue * 100.0).ToString("F0") + "%";
                    }
                    else
                    {
                        ConfidenceLabel.Content = (confidenceValue * 100.0).ToString("F1") + "%";
                    }

                    // Uses the same formatting rule as confidence: exactly 1.0 shows "100%", and
                    // 0.5 shows "50.0%".
                    if (isGameValue == 1.0)
                    {
                        IsGameLabel.Content = (isGameValue * 100.0).ToString("F0") + "%";
                    }
                    else
                    {
                        IsGameLabel.Content = (isGameValue * 100.0).ToString("F1") + "%";
                    }
                    
                    // Rows are positioned by raw score before the labels are filled in. Scenery's
                    // clamp to 0..100 happens later, in SyncSingleModeScore, so the ordering sees
                    // the unclamped Scenery value.
                    SetLabelsOrderByScore(emaList, true);

                    // Entries are processed in list order, not in sorted order. That order decides
                    // what isSyncScenery holds when the Scenery entry is reached.
                    foreach (AISwitchHelper.EMA mode in emaList)
                    {
                        SyncSingleModeScore(mode, true);
                    }
                };
                // Invoke is synchronous, so the caller blocks until the UI update has finished. An
                // exception thrown inside the action comes back through this call.
                this.Dispatcher.Invoke(action);
            }
            catch (Exception e)
            {
                // Any failure, whether inside the dispatched action or in the dispatch itself, is
                // logged and swallowed, so a bad update never reaches the caller.
                Log.Error("[DisplayWidgetCenter::SyncScoreProcess] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Touches controls directly without dispatching, so it must be called on the UI thread.
        /// The sRGB group drives the Office row and RTS drives the RPG row. Names that match no
        /// branch are ignored, and when a name appears twice the later entry wins.
        /// </summary>
        public void SyncModeEnableSettings(List<AISwitchHelper> modeList)
        {
            foreach (AISwitchHelper mode in modeList)
            {
                if (mode.Name == SplendidGroup.Scenery)
                {
                    isSceneryEnable = mode.IsEnable;
                    SceneryGrid.Visibility = isSceneryEnable ? Visibility.Visible : Visibility.Hidden;
                }
                else if (mode.Name == SplendidGroup.sRGB)
                {
                    isOfficeEnable = mode.IsEnable;
                    OfficeGrid.Visibility = isOfficeEnable ? Visibility.Visible : Visibility.Hidden;
                }
                else if (mode.Name == SplendidGroup.Racing)
                {
                    isRacingEnable = mode.IsEnable;
                    RacingGrid.Visibility = isRacingEnable ? Visibility.Visible : Visibility.Hidden;
                }
                else if (mode.Name == SplendidGroup.RTS)
                {
                    isRTSEnable = mode.IsEnable;
                    RPGGrid.Visibility = isRTSEnable ? Visibility.Visible : Visibility.Hidden;
                }
                else if (mode.Name == SplendidGroup.FPS)
                {
                    isFPSEnable = mode.IsEnable;
                    FPSGrid.Visibility = isFPSEnable ? Visibility.Visible : Visibility.Hidden;
                }
                else if (mode.Name == SplendidGroup.MOBA)
                {
                    isMobaEnable = mode.IsEnable;
                    MobaGrid.Visibility = isMobaEnable ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Requires at least twelve entries, because Scenery reads indices 5 through 11. Each entry
        /// other than Scenery becomes a percentage of the sum of the positive raw scores of every
        /// entry except the last one.
        /// </summary>
        private void ReCalListScoreBySelfSoftMax(List<AISwitchHelper.EMA> emaList)
        {
            foreach (AISwitchHelper.EMA mode in emaList)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::ReCalListScoreBySelfSoftMax] Initial Raw Score: " + mode.CurrentRawS.ToString("F2") + "%  ModeName:" + mode.Name);
                // Negatives are clamped first so that no entry can come out of the later division
                // as a negative percentage.
                if (mode.CurrentRawS <= 0.0)
                {
                    mode.CurrentRawS = 0.0;  // Prevent to break Softmax to zero point
                }
            }
            // The index test leaves the final list entry out of the denominator. The last entry is
            // still divided by that sum below. If no counted entry is positive, the sum is 0 and
            // the division gives NaN or infinity.
            var softScore = emaList.Where((ema, index) => index != emaList.Count - 1 && ema.CurrentRawS > 0.0).Sum(ema => ema.CurrentRawS);
            foreach (AISwitchHelper.EMA mode in emaList)
            {
                // Scenery does not get its own share. It takes the largest value among the seven
                // entries at indices 5 through 11, and this maximum is never below 0.
                if (mode.Name == "Scenery")
                {
                    mode.CurrentRawS = 0.0;
                    // Entries that come before Scenery in the list have already been rescaled,
                    // while later ones still hold clamped raw values. The maximum therefore
                    // depends on where Scenery sits in the list.
                    for(int sceneryIdx = 5; sceneryIdx < 12; sceneryIdx++)
                    {
                        if(emaList[sceneryIdx].CurrentRawS >= mode.CurrentRawS)
                        {
                            mode.CurrentRawS = emaList[sceneryIdx].CurrentRawS;
                        }
                    }
                }
                else
                {
                    // Example: with counted scores 30, 10 and 0, softScore is 40. An entry of 30
                    // becomes 30 / 40 * 100 = 75, and an entry of 10 becomes 25.
                    mode.CurrentRawS = mode.CurrentRawS / softScore * 100.0;
                }
                Serilog.Log.Information("[DisplayWidgetCenter::ReCalListScoreBySelfSoftMax] Current Raw Score: " + mode.CurrentRawS.ToString("F2") + "%  ModeName:" + mode.Name);
            }
        }

        /// <summary>
        /// Sorts a new list in descending order of raw or smoothed score; emaList itself keeps its
        /// order. LINQ's ordering is stable, so tied scores keep their list order. currHeight
        /// counts only the rows that actually take a slot.
        /// </summary>
        private void SetLabelsOrderByScore(List<AISwitchHelper.EMA> emaList, bool isRawScore)
        {
            int currHeight = 0;
            List<AISwitchHelper.EMA> orderModeList = new List<AISwitchHelper.EMA>();
            if (isRawScore == true)
            {
                // Example: FPS 60, Moba 30 with Moba disabled, and Office 10. FPS gets slot 0 at
                // top 0, Moba takes no slot, and Office gets slot 1 at top 25.
                orderModeList = emaList.OrderByDescending(item => item.CurrentRawS).ToList();
            }
            else
            {
                orderModeList = emaList.OrderByDescending(item => item.CurrentPS).ToList();
            }
            foreach (AISwitchHelper.EMA mode in orderModeList)
            {
                if (isOnlyShowMainScenery)
                {
                    // The && short-circuits, so a sub-scenery name is skipped before
                    // SyncSingleGridMargin runs. Its margin is left untouched and it uses no slot.
                    // Contains is a substring test, so any name containing one of these words is
                    // skipped as well.
                    if(!mode.Name.Contains("Sky") && 
                       !mode.Name.Contains("Sea") && 
                       !mode.Name.Contains("Forest") && 
                       !mode.Name.Contains("Mountain") && 
                       !mode.Name.Contains("Snow") && 
                       !mode.Name.Contains("City") && 
                       !mode.Name.Contains("Country") && 
                       !mode.Name.Contains("Aurora") && 
                       !mode.Name.Contains("Undersea") && SyncSingleGridMargin(mode, currHeight))
                    {
                        currHeight++;
                    }
                }
                else
                {
                    // In full mode every row is offered a slot, and it keeps one unless its mode
                    // is disabled.
                    if (SyncSingleGridMargin(mode, currHeight))
                    {
                        currHeight++;
                    }
                }
            }
        }

        /// <summary>
        /// Places one row at a top offset of 25 × order, with a left inset of 5. For example, order
        /// 3 gives a top offset of 75. The method returns false only for a disabled FPS, Moba,
        /// Office, Racing, RPG or Scenery row, and the caller then reuses that slot.
        /// </summary>
        private bool SyncSingleGridMargin(AISwitchHelper.EMA mode, int order)
        {
            int offsetY = 0;
            // No upper bound is applied. With n rows taking slots, the last one sits at 25 × (n −
            // 1).
            offsetY = 25 * order;
            switch (mode.Name)
            {
                case "FPS":
                    {
                        if (isFPSEnable)
                        {
                            FPSGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        }
                        else
                        {
                            // Returning false leaves the grid at its previous margin.
                            // SyncModeEnableSettings has already hidden it.
                            return false;
                        }
                        break;
                    }
                case "Moba":
                    {
                        if (isMobaEnable)
                        {
                            MobaGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    }
                case "Office":
                    {
                        if (isOfficeEnable)
                        {
                            OfficeGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    }
                case "Racing":
                    {
                        if (isRacingEnable)
                        {
                            RacingGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    }
                // The RPG row is controlled by the RTS enable flag, not by a flag of its own.
                case "RPG":
                    {
                        if (isRTSEnable)
                        {
                            RPGGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    }
                // Sub-scenery rows have no enable flag, so they always take a slot whenever the
                // caller offers them one.
                case "Sky":
                    {
                        SkyGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Sea":
                    {
                        SeaGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Forest":
                    {
                        ForestGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Mountain":
                    {
                        MountainGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Snow":
                    {
                        SnowGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "City":
                    {
                        CityGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Country":
                    {
                        CountryGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Aurora":
                    {
                        AuroraGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                case "Undersea":
                    {
                        UnderseaGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        break;
                    }
                // Scenery is the only scenery row that can decline a slot, through
                // isSceneryEnable.
                case "Scenery":
                    {
                        if(isSceneryEnable)
                        {
                            SceneryGrid.Margin = new Thickness(5, offsetY, 0, 0);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    }
                // An unrecognised name moves no grid but still returns true. The caller therefore
                // advances the slot counter and leaves a 25-unit gap.
                default:
                    {
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Writes one row's score text with no decimals, so 42.6 shows as "43 %". The row is
        /// highlighted only when it is the set mode and debug is on; otherwise it is reset to
        /// white. A set sub-scenery row also raises isSyncScenery for the Scenery row.
        /// </summary>
        private void SyncSingleModeScore(AISwitchHelper.EMA mode, bool isRawScore)
        {
            switch (mode.Name)
            {
                case "FPS":
                    {
                        if (isRawScore == true)
                        {
                            FPSScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            FPSScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        // Both colour branches assign a brush, so a row highlighted in one sync
                        // returns to white in the next sync once it stops being the set mode.
                        if(mode.IsSetMode == true && isDebugMode == true)
                        {
                            FPSLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            FPSScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                        }
                        else
                        {
                            FPSLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            FPSScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Moba":
                    {
                        if (isRawScore == true)
                        {
                            MobaScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            MobaScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            MobaLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            MobaScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                        }
                        else
                        {
                            MobaLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            MobaScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Office":
                    {
                        if (isRawScore == true)
                        {
                            OfficeScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            OfficeScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            OfficeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            OfficeScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                        }
                        else
                        {
                            OfficeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            OfficeScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Racing":
                    {
                        if (isRawScore == true)
                        {
                            RacingScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            RacingScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            RacingLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            RacingScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                        }
                        else
                        {
                            RacingLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            RacingScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "RPG":
                    {
                        if (isRawScore == true)
                        {
                            RPGScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            RPGScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            RPGLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            RPGScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                        }
                        else
                        {
                            RPGLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            RPGScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Sky":
                    {
                        if (isRawScore == true)
                        {
                            SkyScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            SkyScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            SkyLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            SkyScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            // Recorded for the Scenery row. This only has an effect if Scenery
                            // comes later in the list during this same sync.
                            isSyncScenery = true;
                        }
                        else
                        {
                            SkyLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            SkyScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Sea":
                    {
                        if (isRawScore == true)
                        {
                            SeaScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            SeaScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            SeaLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            SeaScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            SeaLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            SeaScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Forest":
                    {
                        if (isRawScore == true)
                        {
                            ForestScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            ForestScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            ForestLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            ForestScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            ForestLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            ForestScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Mountain":
                    {
                        if (isRawScore == true)
                        {
                            MountainScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            MountainScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            MountainLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            MountainScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            MountainLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            MountainScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Snow":
                    {
                        if (isRawScore == true)
                        {
                            SnowScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            SnowScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            SnowLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            SnowScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            SnowLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            SnowScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "City":
                    {
                        if (isRawScore == true)
                        {
                            CityScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            CityScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            CityLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            CityScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            CityLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            CityScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Country":
                    {
                        if (isRawScore == true)
                        {
                            CountryScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            CountryScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            CountryLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            CountryScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            CountryLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            CountryScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Aurora":
                    {
                        if (isRawScore == true)
                        {
                            AuroraScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            AuroraScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            AuroraLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            AuroraScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            AuroraLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            AuroraScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                case "Undersea":
                    {
                        if (isRawScore == true)
                        {
                            UnderseaScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            UnderseaScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }

                        if (mode.IsSetMode == true && isDebugMode == true)
                        {
                            UnderseaLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            UnderseaScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                            isSyncScenery = true;
                        }
                        else
                        {
                            UnderseaLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            UnderseaScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        break;
                    }
                // Clamps the shared EMA object in place to the range 0 through 100, so the caller
                // sees the clamped value afterwards. For example, 130 becomes 100 and −4 becomes
                // 0.
                case "Scenery":
                    {
                        if(mode.CurrentRawS < 0.0)
                        {
                            mode.CurrentRawS = 0.0;
                        }
                        else if( mode.CurrentRawS >= 100.0)
                        {
                            mode.CurrentRawS = 100.0;
                        }
                        if (isRawScore == true)
                        {
                            SceneryScoreLabel.Content = mode.CurrentRawS.ToString("F0") + " %";
                        }
                        else
                        {
                            SceneryScoreLabel.Content = mode.CurrentPS.ToString("F0") + " %";
                        }
                        // Scenery's own set state is applied first. In main-scenery mode it is
                        // then overwritten by isSyncScenery, which also covers sub-scenery set
                        // modes seen earlier in the loop.
                        IsSetScenery(mode.IsSetMode);
                        if(mode.IsSetMode == true)
                        {
                            isSyncScenery = true;
                        }
                        if (isOnlyShowMainScenery == true)
                        {
                            IsSetScenery(isSyncScenery);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Colours the Scenery title and score labels. The highlight colour needs both isSet and
        /// debug mode; in every other case both labels go back to white.
        /// </summary>
        private void IsSetScenery(bool isSet)
        {
            if (isSet == true && isDebugMode == true)
            {
                SceneryLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
                SceneryScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000"));
            }
            else
            {
                SceneryLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                SceneryScoreLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Chooses one of two fixed layouts. Debug gives 280 high with content starting at 110, and
        /// otherwise the window is 150 high with content starting at 70. The window, MainGrid,
        /// WindowBorder and WindowGrid heights are kept equal. Both layouts end with the mask
        /// showing until the first sync.
        /// </summary>
        private void SetUIByDebugFlag(bool isdebug)
        {
            if (isdebug == true)
            {
                MaskGrid.Margin = new Thickness(0, 110, 0, 0);
                ItemsGrid.Margin = new Thickness(0, 110, 0, 0);
                // The two corner elements sit 7 units above the bottom edge in both layouts: 273
                // of 280 and 143 of 150.
                RedCornerDL.Margin = new Thickness(0, 273, 0, 0);
                RedCornerDR.Margin = new Thickness(0, 273, 0, 0);
                this.Height = 280;
                MainGrid.Height = 280;
                WindowBorder.Height = 280;
                WindowGrid.Height = 280;
                ConfidenceTitleLabel.Visibility = Visibility.Visible;
                ConfidenceLabel.Visibility = Visibility.Visible;
                IsGameTitleLabel.Visibility = Visibility.Visible;
                IsGameLabel.Visibility = Visibility.Visible;
            }
            else
            {
                MaskGrid.Margin = new Thickness(0, 70, 0, 0);
                ItemsGrid.Margin = new Thickness(0, 70, 0, 0);
                RedCornerDL.Margin = new Thickness(0, 143, 0, 0);
                RedCornerDR.Margin = new Thickness(0, 143, 0, 0);
                this.Height = 150;
                MainGrid.Height = 150;
                WindowBorder.Height = 150;
                WindowGrid.Height = 150;
                ConfidenceTitleLabel.Visibility = Visibility.Hidden;
                ConfidenceLabel.Visibility = Visibility.Hidden;
                IsGameTitleLabel.Visibility = Visibility.Hidden;
                IsGameLabel.Visibility = Visibility.Hidden;
            }
            // This runs for both branches. It leaves the item rows hidden until SyncScoreProcess
            // swaps them in, with isMaskShow marking that the swap is still pending.
            MaskGrid.Visibility = Visibility.Visible;
            ItemsGrid.Visibility = Visibility.Hidden;
            isMaskShow = true;
        }

        /// <summary>
        /// Counts title clicks in debug mode. Every second click toggles the opacity controls and
        /// resets the count to 0.
        /// </summary>
        private int triggerCnt = 0;
        private void MainTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isDebugMode == false)
            {
                return;
            }
            triggerCnt++;
            // Example: the first click only raises the count to 1. The second click reaches 2,
            // shows the slider and resets the count. The fourth click hides the slider again.
            if (triggerCnt >= 2)
            {
                if (isShowOpacity == true)
                {
                    OpacitySlider.Visibility = Visibility.Visible;
                    OpacityValue.Visibility = Visibility.Visible;
                    // The text is refreshed on show because the value display only otherwise
                    // updates inside the ValueChanged handler.
                    OpacityValue.Text = OpacitySlider.Value.ToString();
                    isShowOpacity = false;
                }
                else
                {
                    OpacitySlider.Visibility = Visibility.Hidden;
                    OpacityValue.Visibility = Visibility.Hidden;
                    isShowOpacity = true;
                }
                triggerCnt = 0;
            }

        }
        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button to be down. That condition holds here because
            // this handler runs on MouseLeftButtonDown.
            this.DragMove();
        }

        private void Opacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's XAML value can raise this during InitializeComponent, before the
            // constructor sets isInitialized, and that call must not touch Opacity.
            if (isInitialized == false)
            {
                return;
            }
            // Values at or below 0.2 are raised to 0.2, so this handler never drops the window's
            // opacity below 0.2. Writing Value back raises this handler again with the floored
            // value.
            if (OpacitySlider.Value <= 0.2)
            {
                OpacitySlider.Value = 0.2;
            }
            // The slider value is used directly as the window's Opacity, so the slider range maps
            // one to one onto 0.2 through its maximum.
            this.Opacity = OpacitySlider.Value;
            OpacityValue.Text = OpacitySlider.Value.ToString();
        }
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // This only changes the window state. The window is not closed and keeps receiving
            // score syncs.
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing ends this window instance. A closed WPF window cannot be shown again.
            this.Close();
        }

        /// <summary>
        /// True only between Resize_Init and Resize_End on a grip rectangle. Resizing_Form ignores
        /// mouse moves while this is false.
        /// </summary>
        private bool ResizeInProcess = false;
        #region Resize window event

        /// <summary>
        /// Handles the MouseDoubleClick, and MouseLeftButtonDown, controls with Name properties ending with SizeGrip
        /// </summary>
        /// <param name="sender">Rectangle with a Name ending in 'SizeGrip'.</param>
        /// <param name="e">MouseButtonArgs.</param>
        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a Rectangle leaves the flag and mouse capture unchanged, so no
            // resize starts.
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                //show we are draging
                ResizeInProcess = true;
                //capture the mouse, that way the mouse can be off the window by a bit and still get events
                senderRect.CaptureMouse();
            }
        }

        /// <summary>
        /// Sets ResizeInProcess to false, and releases the mouse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            // Only a Rectangle sender clears the flag and releases capture. Any other sender
            // leaves an active resize running.
            Rectangle senderRect = sender as Rectangle;

            //cast the sender to a Rectangle
            if (senderRect != null)
            {
                //show we are no longer draging
                ResizeInProcess = false;
                //free to mouse
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Handles the actuall resizeing
        /// </summary>
        /// <param name="sender">Rectangle with a Name ending in 'SizeGrip'</param>
        /// <param name="e">MouseEventArgs</param>
        private void Resizing_Form(object sender, MouseEventArgs e)
        {
            // Only do this if we are actively draging
            if (ResizeInProcess)
            {
                //cast the sender to a Rectangle
                Rectangle senderRect = sender as Rectangle;

                //Get the Window that holds this Rectangle
                Window mainWindow = senderRect.Tag as Window;

                //cast the sender to a Rectangle
                if (senderRect != null)
                {
                    //Get the Horizonal and Vertical position of the mouse
                    double mouseXpos = e.GetPosition(mainWindow).X;
                    // Both coordinates come from GetPosition relative to the window stored in the
                    // grip's Tag. A grip near the left or top edge therefore reads small values,
                    // and a grip near the right or bottom edge reads values close to the window's
                    // width or height.
                    double mouseYpos = e.GetPosition(mainWindow).Y;

                    //capture the mouse so it does not accedintly get away
                    senderRect.CaptureMouse();

                    //used for the corner Rectangles
                    if (senderRect.Name.ToLower().Contains("topleftsizegrip"))
                    {
                        // adjust for border thickness
                        mouseXpos -= 5;
                        // The top-left grip moves the left edge by the pointer offset minus 5.
                        // Example: width 300 with the pointer at X 15 gives an offset of 10, so
                        // Left moves right by 10 and the width becomes 290.
                        mainWindow.Left += mouseXpos;
                        // Width is reduced by the same amount Left moved, which keeps the right
                        // edge fixed while the left edge follows the pointer.
                        mouseXpos = mainWindow.Width - mouseXpos;

                        // adjust for border thickness;
                        mouseYpos -= 5;
                        // Top moves by Y minus 5, in the same way as Left above. This keeps the
                        // bottom edge fixed while the top edge follows the pointer.
                        mainWindow.Top += mouseYpos;
                        // Example: height 150 with the pointer at Y 25 gives an offset of 20, so
                        // Top moves down by 20 and the height becomes 130.
                        mouseYpos = mainWindow.Height - mouseYpos;

                        // A new size is only applied when both dimensions are positive. A drag
                        // that would invert the window leaves its width and height as they were.
                        if (mouseXpos > 0 && mouseYpos > 0)
                        {
                            mainWindow.Width = mouseXpos;
                            mainWindow.Height = mouseYpos;
                        }
                    }

                    // The top-right grip takes the width directly from the pointer's X plus 5, so
                    // the left edge stays put. Only the top edge moves, using the same rule as the
                    // top-left grip.
                    if (senderRect.Name.ToLower().Contains("toprightsizegrip"))
                    {
                        // adjust for border thickness
                        mouseXpos += 5;
                        // adjust for border thickness;
                        mouseYpos -= 5;
                        // Example: the pointer at Y −10 gives −15, so Top moves up by 15. A height
                        // of 150 then grows to 165.
                        mainWindow.Top += mouseYpos;
                        mouseYpos = mainWindow.Height - mouseYpos;

                        // Example: the pointer at X 320 gives a width of 325, applied only if the
                        // new height is also positive.
                        if (mouseXpos > 0 && mouseYpos > 0)
                        {
                            mainWindow.Width = mouseXpos;
                            mainWindow.Height = mouseYpos;
                        }
                    }

                    // The bottom-left grip moves the left edge as the top-left grip does. The
                    // height is taken from the pointer's Y plus 5, so the top edge stays fixed.
                    if (senderRect.Name.ToLower().Contains("bottomleftsizegrip"))
                    {
                        // adjust for border thickness
                        mouseXpos -= 5;
                        // Left shifts by X minus 5. A pointer at X 5 gives 0, which leaves both
                        // the position and the width unchanged.
                        mainWindow.Left += mouseXpos;
                        // Width is reduced by the same amount Left moved, so the right edge holds
                        // its place.
                        mouseXpos = mainWindow.Width - mouseXpos;
                        // adjust for border thickness;
                        mouseYpos += 5;

                        // Example: the pointer at Y 200 gives a height of 205, with the width as
                        // computed above.
                        if (mouseXpos > 0 && mouseYpos > 0)
                        {
                            mainWindow.Width = mouseXpos;
                            mainWindow.Height = mouseYpos;
                        }
                    }

                    // The bottom-right grip moves neither Left nor Top. The pointer position plus
                    // 5 becomes the new width and height directly.
                    if (senderRect.Name.ToLower().Contains("bottomrightsizegrip"))
                    {
                        // adjust for border thickness
                        mouseXpos += 5;
                        // adjust for border thickness;
                        mouseYpos += 5;

                        // Example: the pointer at (295, 145) gives a size of 300 by 150. A pointer
                        // dragged above or left of the window's origin far enough to make either
                        // value 0 or less is ignored.
                        if (mouseXpos > 0 && mouseYpos > 0)
                        {
                            // Width and Height are assigned separately. Each assignment can
                            // trigger its own layout pass.
                            mainWindow.Width = mouseXpos;
                            mainWindow.Height = mouseYpos;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
