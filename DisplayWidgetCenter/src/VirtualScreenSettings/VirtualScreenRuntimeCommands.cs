using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal sealed class VirtualScreenRuntimeCommands :
        IVirtualScreenRuntimeCommands,
        IScreenPreviewRuntimeCommands,
        IWallpaperPreviewRuntimeCommands
    {
        /// <summary>
        /// Passed as the caller argument on every forwarded call that accepts one. The running
        /// check, the start helpers and the route capture, check and invalidate calls take no
        /// caller.
        /// </summary>
        private const string CallerName = "AirVision";

        public bool IsVirtualScreenRunning() => VirtualScreenIpcService.Instance.IsVirtualScreenRunning();
        public Task<bool> EnsureVirtualScreenRunningAsync() => VirtualScreenIpcService.Instance.EnsureVirtualScreenRunningAsync();
        public Task EnsureVirtualScreenIpcServerStartedAsync() => VirtualScreenIpcService.Instance.EnsureServerStartedAsync();
        public Task CloseUnityAsync() => VirtualScreenIpcService.Instance.CloseUnityAsync(CallerName);
        /// <summary>
        /// Captures the route state that the ForRoute methods below work against. Their long
        /// routeGeneration can be checked with IsVirtualScreenRouteCurrent before use.
        /// </summary>
        public VirtualScreenRouteWaitOperation CaptureVirtualScreenRouteWait() => VirtualScreenIpcService.Instance.CaptureVirtualScreenRouteWait();
        public bool IsVirtualScreenRouteCurrent(long routeGeneration) => VirtualScreenIpcService.Instance.IsVirtualScreenRouteCurrent(routeGeneration);
        public void InvalidateVirtualScreenRoute(string reason) => VirtualScreenIpcService.Instance.InvalidateVirtualScreenRoute(reason);
        public Task SetLayoutAsync(string layoutJson) => VirtualScreenIpcService.Instance.SetLayoutAsync(layoutJson, CallerName);
        public Task SetLayoutForRouteAsync(string layoutJson, long routeGeneration) => VirtualScreenIpcService.Instance.SetLayoutForRouteAsync(layoutJson, routeGeneration, CallerName);
        public Task SetPreviewAsync(string layoutJson) => VirtualScreenIpcService.Instance.SetPreviewAsync(layoutJson, CallerName);
        public Task SetWidgetPreviewAsync(PerformanceWidgetPlacement placement) => VirtualScreenIpcService.Instance.SetWidgetPreviewAsync(placement, CallerName);
        public Task PreviewWallpaperAsync(string mode, string fileName) => VirtualScreenIpcService.Instance.PreviewWallpaperAsync(mode, fileName, CallerName);
        /// <summary>
        /// The wallpaper methods map onto the service's camera-background calls. Off goes to
        /// SetCameraBackgroundOffAsync, and an image goes to SetCameraBackgroundAsync with the mode
        /// and file name unchanged.
        /// </summary>
        public Task SetWallpaperOffAsync() => VirtualScreenIpcService.Instance.SetCameraBackgroundOffAsync(CallerName);
        public Task SetWallpaperOffForRouteAsync(long routeGeneration) => VirtualScreenIpcService.Instance.SetCameraBackgroundOffForRouteAsync(routeGeneration, CallerName);
        public Task SetWallpaperImageAsync(string mode, string fileName) => VirtualScreenIpcService.Instance.SetCameraBackgroundAsync(mode, fileName, CallerName);
        public Task SetWallpaperImageForRouteAsync(string mode, string fileName, long routeGeneration) => VirtualScreenIpcService.Instance.SetCameraBackgroundForRouteAsync(mode, fileName, routeGeneration, CallerName);
        public Task SetCursorFollowAsync(bool enabled) => VirtualScreenIpcService.Instance.SetCursorFollowAsync(enabled, CallerName);
        public Task SetCursorFollowForRouteAsync(bool enabled, long routeGeneration) => VirtualScreenIpcService.Instance.SetCursorFollowForRouteAsync(enabled, routeGeneration, CallerName);
        public Task SetEdgeCrossingAsync(bool enabled) => VirtualScreenIpcService.Instance.SetEdgeCrossingAsync(enabled, CallerName);
        public Task SetEdgeCrossingForRouteAsync(bool enabled, long routeGeneration) => VirtualScreenIpcService.Instance.SetEdgeCrossingForRouteAsync(enabled, routeGeneration, CallerName);
        public Task SetLowPowerModeAsync(bool enabled) => VirtualScreenIpcService.Instance.SetLowPowerModeAsync(enabled, CallerName);
        public Task SetLowPowerModeForRouteAsync(bool enabled, long routeGeneration) => VirtualScreenIpcService.Instance.SetLowPowerModeForRouteAsync(enabled, routeGeneration, CallerName);
        public Task SetWidgetEnabledAsync(bool enabled) => VirtualScreenIpcService.Instance.SetWidgetEnabledAsync(enabled, CallerName);
        public Task SetWidgetEnabledForRouteAsync(bool enabled, long routeGeneration) => VirtualScreenIpcService.Instance.SetWidgetEnabledForRouteAsync(enabled, routeGeneration, CallerName);
        public Task SetWidgetPlacementAsync(PerformanceWidgetPlacement placement) => VirtualScreenIpcService.Instance.SetWidgetPlacementAsync(placement, CallerName);
        public Task SetWidgetPlacementForRouteAsync(PerformanceWidgetPlacement placement, long routeGeneration) => VirtualScreenIpcService.Instance.SetWidgetPlacementForRouteAsync(placement, routeGeneration, CallerName);
        /// <summary>
        /// A null command throws before any GUID is made or any IPC is sent. The same commandId is
        /// built into the payload and also passed beside it to the service. Each call gets its own
        /// id, so two applies of the same profile still carry different ids.
        /// </summary>
        public async Task<ApplyModeProfileResult> ApplyModeProfileAsync(ApplyModeProfileCommand command)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            var commandId = Guid.NewGuid().ToString();
            var apply = ApplyModeProfileIpcContract.CreateCommand(commandId, command);
            // Only the Param part of the built command is sent. The raw reply string is handed
            // straight to the shared parser.
            var reply = await VirtualScreenIpcService.Instance.ApplyModeProfileAsync(commandId, apply.Param, CallerName);
            return ParseApplyModeProfileReply(reply);
        }

        /// <summary>
        /// Follows the same steps as ApplyModeProfileAsync but also passes the route generation. It
        /// passes null for the argument that follows the generation.
        /// </summary>
        public async Task<ApplyModeProfileResult> ApplyModeProfileForRouteAsync(ApplyModeProfileCommand command, long routeGeneration)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            var commandId = Guid.NewGuid().ToString();
            var apply = ApplyModeProfileIpcContract.CreateCommand(commandId, command);
            var reply = await VirtualScreenIpcService.Instance.ApplyModeProfileForRouteAsync(commandId, apply.Param, routeGeneration, null, CallerName);
            return ParseApplyModeProfileReply(reply);
        }

        /// <summary>
        /// Turns a failed parse into an InvalidOperationException, so callers get either a result
        /// or an exception and never an empty result. The second out value of TryParseResponse is
        /// discarded.
        /// </summary>
        private static ApplyModeProfileResult ParseApplyModeProfileReply(string replyParam)
        {
            if (!ApplyModeProfileIpcContract.TryParseResponse(replyParam, out _, out var result))
                throw new InvalidOperationException("ApplyModeProfile reply could not be parsed.");
            return result;
        }
    }

    /// <summary>
    /// Stands in when no wallpaper library is configured. List returns an empty array and
    /// IsReadable reports false for any name. Import and Delete throw InvalidOperationException.
    /// Resolve throws ArgumentException naming assetFileName.
    /// </summary>
    internal sealed class EmptyWallpaperLibrary : IWallpaperLibrary, IWallpaperLibraryAssetResolver
    {
        /// <summary>
        /// The class holds no state, so a single shared instance serves every caller.
        /// </summary>
        public static readonly EmptyWallpaperLibrary Instance = new EmptyWallpaperLibrary();
        public IReadOnlyList<WallpaperLibraryAsset> List() => Array.Empty<WallpaperLibraryAsset>();
        public WallpaperLibraryAsset Import(string sourcePath) => throw new InvalidOperationException("A Wallpaper Library was not configured for this ViewModel.");
        public string Resolve(string assetFileName) => throw new ArgumentException("Wallpaper asset is unavailable.", nameof(assetFileName));
        public bool IsReadable(string assetFileName) => false;
        public void Delete(string assetFileName, IModeProfileRepository profileRepository) => throw new InvalidOperationException("A Wallpaper Library was not configured for this ViewModel.");
    }
}
