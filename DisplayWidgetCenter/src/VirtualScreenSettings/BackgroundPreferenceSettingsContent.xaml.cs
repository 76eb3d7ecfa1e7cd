/*
 * Lets the user drop a file onto the custom wallpaper area, but only when the DataContext is a
 * VirtualScreenSettingsViewModel with wallpaper enabled. DragOver shows a copy cursor or refuses
 * the drop, and Drop hands the first dropped path to the view model.
 */
using DisplayWidgetCenter.VirtualScreenSettings;
using System.Windows;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    public partial class BackgroundPreferenceSettingsContent : BaseUserControl
    {
        public BackgroundPreferenceSettingsContent()
        {
            InitializeComponent();
        }

        private void CustomWallpaperDropArea_DragOver(object sender, DragEventArgs e)
        {
            VirtualScreenSettingsViewModel viewModel = DataContext as VirtualScreenSettingsViewModel;
            if (viewModel != null &&
                viewModel.IsWallpaperEnabled &&
                e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // Set in both branches so the effect chosen here is the one shown.
            e.Handled = true;
        }

        private void CustomWallpaperDropArea_Drop(object sender, DragEventArgs e)
        {
            VirtualScreenSettingsViewModel viewModel = DataContext as VirtualScreenSettingsViewModel;
            // Repeats the DragOver checks, so nothing is applied when no view model is bound or
            // wallpaper is off.
            if (viewModel == null || !viewModel.IsWallpaperEnabled)
            {
                return;
            }

            string[] droppedFilePaths = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (droppedFilePaths == null || droppedFilePaths.Length == 0)
            {
                return;
            }

            // With several files dropped, only the first is used and the rest are ignored.
            viewModel.SetCustomWallpaperPath(droppedFilePaths[0]);
        }
    }
}
