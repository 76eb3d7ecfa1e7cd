/*
 * Represents one wallpaper choice in the picker. It copies the path and thumbnail from an asset
 * and raises change notifications for selection and thumbnail state. The thumbnail may be missing
 * at construction and arrive later through SetThumbnail. IsThumbnailReady is true exactly when a
 * thumbnail is present, so bindings can show a placeholder until then.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    // One entry in the wallpaper picker. Wraps a WallpaperPresetAsset together with its
    // display name and thumbnail.
    public sealed class WallpaperPresetItem : ObservableObject
    {
        private bool _isSelected;
        private BitmapSource _thumbnailSource;
        private bool _isThumbnailReady;

        internal WallpaperPresetItem(int index, string displayName, WallpaperPresetAsset asset)
        {
            // The asset is required because its path and thumbnail are read at once.
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }

            Index = index;
            DisplayName = displayName;
            FilePath = asset.FilePath;
            ThumbnailSource = asset.ThumbnailSource;
            IsThumbnailReady = asset.ThumbnailSource != null;
        }

        public int Index { get; }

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

        /// <summary>
        /// Passing null clears the thumbnail and marks it as not ready.
        /// </summary>
        internal void SetThumbnail(BitmapSource thumbnailSource)
        {
            ThumbnailSource = thumbnailSource;
            IsThumbnailReady = thumbnailSource != null;
        }
    }
}
