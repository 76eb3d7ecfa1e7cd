/*
 * Produces downscaled wallpaper previews and keeps them in a folder cache keyed by the source path
 * hash, file size and last write time, so an edited file misses and gets a fresh entry.
 * TryLoadOrCreateAsync passes work through a one-slot semaphore and runs LoadOrCreate on the
 * thread pool. LoadOrCreate tries a cached PNG first, then decodes the source and hands the result
 * to TryWriteCache, which writes through a temporary file and removes older entries for the same
 * path. Cache names also carry the source's original pixel size, so a cache hit can report it
 * without opening the source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Serilog;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// Provides service-free wallpaper previews for the UI process, backed by
    /// an on-disk thumbnail cache.
    /// </summary>
    internal sealed class WallpaperThumbnailProvider : IWallpaperThumbnailProvider
    {
        /// <summary>
        /// Cap in pixels on the longer side. A source larger than this on either side is decoded
        /// down so that its longer side equals this value.
        /// </summary>
        internal const int MaxThumbnailPixelSize = 660;

        private readonly string _cacheRoot;
        /// <summary>
        /// With one slot, at most one LoadOrCreate runs at a time across all callers of this
        /// instance.
        /// </summary>
        private readonly SemaphoreSlim _decodeGate = new SemaphoreSlim(1, 1);

        internal WallpaperThumbnailProvider(string cacheRoot)
        {
            _cacheRoot = cacheRoot ?? throw new ArgumentNullException(nameof(cacheRoot));
        }

        internal static WallpaperThumbnailProvider CreateForCurrentUser()
        {
            return new WallpaperThumbnailProvider(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "BRIVERIA",
                "DisplayWidgetCenter",
                "VirtualScreenSettings",
                "WallpaperThumbnails"));
        }

        /// <summary>
        /// Looks for an entry that matches the file's current size and write time, without decoding
        /// anything. A missing source, an edited source or any I/O error gives false.
        /// </summary>
        public bool HasCurrentValidatedThumbnail(string originalPath)
        {
            try
            {
                return TryGetCachePrefix(originalPath, out var prefix)
                    && EnumerateCacheFiles(prefix + "*.png").Any();
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(WallpaperThumbnailProvider)}] Failed to probe thumbnail cache: {originalPath}, error: {ex}");
                return false;
            }
        }

        public async Task<WallpaperThumbnailResult?> TryLoadOrCreateAsync(
            string originalPath,
            CancellationToken cancellationToken)
        {
            // One decode worker at a time keeps peak memory and decode
            // contention predictable when wallpapers are switched rapidly.
            await _decodeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
            // The wait sits outside the try, so a cancelled wait throws without releasing a slot
            // it never took.
            try
            {
                return await Task.Run(() => LoadOrCreate(originalPath, cancellationToken), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is passed on to the caller; every other failure is logged and
                // turned into null.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(WallpaperThumbnailProvider)}] Failed to load thumbnail: {originalPath}, error: {ex}");
                return null;
            }
            finally
            {
                _decodeGate.Release();
            }
        }

        public void Delete(string originalPath)
        {
            try
            {
                // Matches on the path hash alone, so every cached version of this path is removed,
                // whatever its size, write time or dimensions.
                var hash = GetPathHash(originalPath);
                foreach (var cachePath in EnumerateCacheFiles(hash + "_*.png"))
                {
                    File.Delete(cachePath);
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(WallpaperThumbnailProvider)}] Failed to delete thumbnail: {originalPath}, error: {ex}");
            }
        }

        private WallpaperThumbnailResult? LoadOrCreate(string originalPath, CancellationToken cancellationToken)
        {
            if (!TryGetCachePrefix(originalPath, out var prefix))
            {
                return null;
            }

            cancellationToken.ThrowIfCancellationRequested();
            // The prefix fixes size and write time, so only an entry made from the current file
            // content can match.
            var cachePath = EnumerateCacheFiles(prefix + "*.png").FirstOrDefault();
            if (cachePath != null)
            {
                try
                {
                    var cachedBitmap = LoadBitmap(cachePath, 0, 0);
                    // A name ending in _1920x1080.png gives 1920 and 1080, so the result reports
                    // the source's size, not the thumbnail's.
                    var dimensions = ParseDimensions(cachePath);
                    return new WallpaperThumbnailResult(cachedBitmap, dimensions[0], dimensions[1]);
                }
                catch
                {
                    // Cache is derived data. Remove corrupt entries and continue with source decode.
                    File.Delete(cachePath);
                }
            }

            int originalWidth;
            int originalHeight;
            try
            {
                // The decoder only reads the first frame's pixel size; the thumbnail itself is
                // decoded separately below.
                using var sourceStream = File.OpenRead(originalPath);
                var decoder = BitmapDecoder.Create(
                    sourceStream,
                    BitmapCreateOptions.DelayCreation,
                    BitmapCacheOption.None);
                originalWidth = decoder.Frames[0].PixelWidth;
                originalHeight = decoder.Frames[0].PixelHeight;
            }
            catch (Exception)
            {
                throw;
            }

            // Small sources load at full size. Otherwise only the longer side is capped, and WPF
            // keeps the aspect ratio. Example: a wide 1920x1080 source decodes at width 660 and
            // height about 371, while a tall 1080x1920 source decodes at height 660.
            var thumbnail = originalWidth <= MaxThumbnailPixelSize && originalHeight <= MaxThumbnailPixelSize
                ? LoadBitmap(originalPath, 0, 0)
                : originalWidth >= originalHeight
                    ? LoadBitmap(originalPath, MaxThumbnailPixelSize, 0)
                    : LoadBitmap(originalPath, 0, MaxThumbnailPixelSize);

            // Checked after the decode, so a cancel during the decode skips the cache write.
            cancellationToken.ThrowIfCancellationRequested();
            cachePath = Path.Combine(_cacheRoot, $"{prefix}{originalWidth}x{originalHeight}.png");
            TryWriteCache(cachePath, originalPath, thumbnail);
            return new WallpaperThumbnailResult(thumbnail, originalWidth, originalHeight);
        }

        private void TryWriteCache(string cachePath, string originalPath, BitmapSource thumbnail)
        {
            try
            {
                // Rebuilds the prefix from the source's current state. If the file changed size or
                // write time after LoadOrCreate named the entry, the prefixes differ and nothing
                // is written.
                if (!TryGetCachePrefix(originalPath, out var prefix)
                    || !string.Equals(
                        Path.GetFileName(cachePath).Substring(0, prefix.Length),
                        prefix,
                        StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                Directory.CreateDirectory(_cacheRoot);
                // Writing to a uniquely named temporary file first keeps a half-written PNG from
                // ever appearing under the cache name.
                var temporaryPath = cachePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
                try
                {
                    using (var stream = new FileStream(temporaryPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    {
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(thumbnail));
                        encoder.Save(stream);
                    }

                    // If an entry with this name already exists, the new copy stays as the
                    // temporary file and is removed in the finally block.
                    if (!File.Exists(cachePath))
                    {
                        File.Move(temporaryPath, cachePath);
                    }

                    // Deletes entries for the same path that belong to older content or other
                    // sizes, keeping only the one just written.
                    var hash = GetPathHash(originalPath);
                    foreach (var staleCachePath in EnumerateCacheFiles(hash + "_*.png")
                        .Where(path => !string.Equals(path, cachePath, StringComparison.OrdinalIgnoreCase)))
                    {
                        File.Delete(staleCachePath);
                    }
                }
                finally
                {
                    if (File.Exists(temporaryPath))
                    {
                        File.Delete(temporaryPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(WallpaperThumbnailProvider)}] Cache write failed; using memory thumbnail. Error: {ex}");
            }
        }

        /// <summary>
        /// A decode size of 0 leaves that side unscaled. OnLoad reads the whole image before the
        /// stream is disposed, and Freeze lets the bitmap be used on other threads after it is
        /// decoded on a pool thread.
        /// </summary>
        private static BitmapSource LoadBitmap(
            string path,
            int decodePixelWidth,
            int decodePixelHeight)
        {
            using var stream = new FileStream(
                path,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.DecodePixelWidth = decodePixelWidth;
            bitmap.DecodePixelHeight = decodePixelHeight;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        private IEnumerable<string> EnumerateCacheFiles(string searchPattern)
        {
            if (!Directory.Exists(_cacheRoot))
            {
                return Enumerable.Empty<string>();
            }
            try
            {
                // Full paths are rebuilt from the cache root and the bare file name, giving a
                // consistent form for path comparisons.
                return Directory.EnumerateFiles(_cacheRoot, searchPattern)
                    .Select(path => Path.Combine(_cacheRoot, Path.GetFileName(path)));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The prefix is the path hash, the byte length and the last write ticks, joined by
        /// underscores and ending with one.
        /// </summary>
        private bool TryGetCachePrefix(string originalPath, out string cachePrefix)
        {
            cachePrefix = null;
            try
            {
                var fileInfo = new FileInfo(originalPath);
                if (!fileInfo.Exists)
                {
                    return false;
                }

                cachePrefix = GetPathHash(fileInfo.FullName) + "_" +
                              fileInfo.Length + "_" +
                              fileInfo.LastWriteTimeUtc.Ticks + "_";
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static int[] ParseDimensions(string cachePath)
        {
            // Takes the last underscore-separated part of the name without its extension and
            // splits it on x. A malformed name throws, which LoadOrCreate treats as a corrupt
            // entry and deletes.
            var parts = Path.GetFileNameWithoutExtension(cachePath).Split('_').Last().Split('x');
            return new[] { int.Parse(parts[0]), int.Parse(parts[1]) };
        }

        private static string GetPathHash(string originalPath)
        {
            // Upper-casing the full path makes differently cased spellings of the same path share
            // a hash; the first 12 bytes of the SHA-256 give a 24-character hex key.
            var normalized = Path.GetFullPath(originalPath).ToUpperInvariant();
            using var sha256 = SHA256.Create();
            var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(normalized));
            return string.Concat(bytes.Take(12).Select(value => value.ToString("x2")));
        }
    }
}
