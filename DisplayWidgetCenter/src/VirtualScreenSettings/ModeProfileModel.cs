using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// The four modes that keep a saved profile. The names are the keys of the Profiles object in
    /// UserSettings.json.
    /// </summary>
    public enum ModeProfileMode
    {
        Work,
        Game,
        Custom1,
        Custom2
    }

    /// <summary>
    /// Where a profile's wallpaper comes from. Stored by name (StringEnumConverter).
    /// </summary>
    public enum ModeProfileWallpaperSource
    {
        Off,
        Preset,
        Custom
    }

    /// <summary>
    /// The mode the runtime last confirmed. Extend (no VirtualScreen layout, no profile) is the
    /// state before any mode was applied and after the runtime resets.
    /// </summary>
    public enum AppliedMode
    {
        Extend,
        Work,
        Game,
        Custom1,
        Custom2
    }

    /// <summary>
    /// The side of a custom layout's main screen (or of a side screen) an item is added on.
    /// </summary>
    public enum CustomLayoutSide
    {
        Up,
        Down,
        Left,
        Right
    }

    public enum CustomLayoutAddItemKind
    {
        Screen,
        PerformanceWidget
    }

    public enum TemporaryPreviewType
    {
        Screen,
        Wallpaper
    }

    public interface IModeProfileStorage
    {
        bool Exists();

        string ReadAllText();

        void WriteAtomically(string content);
    }

    public interface IModeProfileLog
    {
        void Warning(string message, Exception exception);
    }

    public interface IModeProfileRepository
    {
        WallpaperSettings LoadWallpaper(ModeProfileMode mode);

        AdvancedSettings LoadAdvanced(ModeProfileMode mode);

        ModeProfileSnapshot LoadProfileForActivation(ModeProfileMode mode);

        void SaveWallpaper(ModeProfileMode mode, ModeProfileWallpaperSource source, string selection);

        void SaveAdvanced(ModeProfileMode mode, bool mouseFollowEnabled, bool mouseMovementEffectEnabled, bool lowPowerEnabled);

        void ResetCustomWallpaperReferences(string assetFileName);
    }

    /// <summary>
    /// Turns a custom wallpaper reference (a library-relative file name) into a path.
    /// </summary>
    public interface IWallpaperLibraryAssetResolver
    {
        string Resolve(string assetFileName);

        bool IsReadable(string assetFileName);
    }

    public interface IWallpaperLibrary : IWallpaperLibraryAssetResolver
    {
        IReadOnlyList<WallpaperLibraryAsset> List();

        WallpaperLibraryAsset Import(string sourcePath);

        void Delete(string assetFileName, IModeProfileRepository profileRepository);
    }

    internal interface IWallpaperThumbnailProvider
    {
        bool HasCurrentValidatedThumbnail(string originalPath);

        Task<WallpaperThumbnailResult> TryLoadOrCreateAsync(string originalPath, CancellationToken cancellationToken);

        void Delete(string originalPath);
    }

    /// <summary>
    /// A thumbnail and the pixel size of the image it was made from.
    /// </summary>
    internal sealed class WallpaperThumbnailResult
    {
        public WallpaperThumbnailResult(BitmapSource image, int sourcePixelWidth, int sourcePixelHeight)
        {
            Image = image;
            SourcePixelWidth = sourcePixelWidth;
            SourcePixelHeight = sourcePixelHeight;
        }

        public BitmapSource Image { get; }

        public int SourcePixelWidth { get; }

        public int SourcePixelHeight { get; }
    }

    /// <summary>
    /// The commands ModeRuntimeCoordinator and the settings view model send to the VirtualScreen
    /// runtime. The ForRoute variants are dropped when the route generation is no longer current.
    /// </summary>
    internal interface IVirtualScreenRuntimeCommands
    {
        bool IsVirtualScreenRunning();
        Task<bool> EnsureVirtualScreenRunningAsync();
        Task EnsureVirtualScreenIpcServerStartedAsync();
        Task CloseUnityAsync();
        VirtualScreenRouteWaitOperation CaptureVirtualScreenRouteWait();
        bool IsVirtualScreenRouteCurrent(long routeGeneration);
        void InvalidateVirtualScreenRoute(string reason);
        Task SetLayoutAsync(string layoutJson);
        Task SetLayoutForRouteAsync(string layoutJson, long routeGeneration);
        Task SetWallpaperOffAsync();
        Task SetWallpaperOffForRouteAsync(long routeGeneration);
        Task SetWallpaperImageAsync(string mode, string fileName);
        Task SetWallpaperImageForRouteAsync(string mode, string fileName, long routeGeneration);
        Task SetCursorFollowAsync(bool enabled);
        Task SetCursorFollowForRouteAsync(bool enabled, long routeGeneration);
        Task SetEdgeCrossingAsync(bool enabled);
        Task SetEdgeCrossingForRouteAsync(bool enabled, long routeGeneration);
        Task SetLowPowerModeAsync(bool enabled);
        Task SetLowPowerModeForRouteAsync(bool enabled, long routeGeneration);
        Task SetWidgetEnabledAsync(bool enabled);
        Task SetWidgetEnabledForRouteAsync(bool enabled, long routeGeneration);
        Task SetWidgetPlacementAsync(PerformanceWidgetPlacement placement);
        Task SetWidgetPlacementForRouteAsync(PerformanceWidgetPlacement placement, long routeGeneration);
        Task<ApplyModeProfileResult> ApplyModeProfileAsync(ApplyModeProfileCommand command);
        Task<ApplyModeProfileResult> ApplyModeProfileForRouteAsync(ApplyModeProfileCommand command, long routeGeneration);
    }

    /// <summary>
    /// Optional: a runtime that can show a layout (and its widget) as a temporary preview.
    /// </summary>
    internal interface IScreenPreviewRuntimeCommands
    {
        Task SetPreviewAsync(string layoutJson);
        Task SetWidgetPreviewAsync(PerformanceWidgetPlacement placement);
    }

    /// <summary>
    /// Optional: a runtime that can show a wallpaper as a temporary preview.
    /// </summary>
    internal interface IWallpaperPreviewRuntimeCommands
    {
        Task PreviewWallpaperAsync(string mode, string fileName);
    }
}
