/*
 * Represents one custom wallpaper file as a bindable entry with its path, file name, a publicly
 * settable selection flag and a thumbnail only this assembly can assign; each setter raises change
 * notifications through ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    public sealed class CustomWallpaperItem : ObservableObject
    {
        private bool _isSelected;
        private BitmapSource _thumbnailSource;
        private bool _isThumbnailReady;

        public CustomWallpaperItem(string filePath)
        {
            FilePath = filePath;
            // Takes the part after the last directory separator, so "C:\walls\sea.jpg" shows as
            // "sea.jpg".
            DisplayName = Path.GetFileName(filePath);
        }

        public string DisplayName { get; }
        public string FilePath { get; }

        public BitmapSource ThumbnailSource
        {
            get => _thumbnailSource;
            private set => SetProperty(ref _thumbnailSource, value);
        }

        public bool IsThumbnailReady
        {
            get => _isThumbnailReady;
            private set => SetProperty(ref _isThumbnailReady, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        internal void SetThumbnail(BitmapSource thumbnailSource)
        {
            ThumbnailSource = thumbnailSource;
            // Passing null clears the image and sets the flag false, so readiness always matches
            // whether a thumbnail is held.
            IsThumbnailReady = thumbnailSource != null;
        }
    }
}
