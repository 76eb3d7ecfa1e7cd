using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Serilog;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// One custom wallpaper kept in the library folder. Profiles store only FileName.
    /// </summary>
    public sealed class WallpaperLibraryAsset
    {
        public WallpaperLibraryAsset(string fileName, string fullPath)
        {
            FileName = fileName;
            FullPath = fullPath;
        }

        public string FileName { get; }

        public string FullPath { get; }
    }

    /// <summary>
    /// The custom wallpapers the user imported: copies kept flat in one folder
    /// (ProgramData ...\VirtualScreenSettings\WallpaperLibrary), referenced by file name.
    /// </summary>
    public sealed class WallpaperLibrary : IWallpaperLibrary
    {
        private static readonly string[] SupportedImageExtensions = { ".jpg", ".jpeg", ".png" };
        private readonly string _folderPath;

        public WallpaperLibrary(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                throw new ArgumentException("A wallpaper library folder is required.", nameof(folderPath));
            }

            _folderPath = folderPath;
        }

        /// <summary>
        /// The image types the browse dialog offers (*.jpg;*.jpeg;*.png), matched ignoring case.
        /// </summary>
        public static bool HasSupportedImageExtension(string path)
        {
            var extension = Path.GetExtension(path ?? string.Empty);
            return SupportedImageExtensions.Any(
                supported => string.Equals(supported, extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A reference is a bare file name of a supported image inside the library: no folder part,
        /// no invalid character, not "." or "..".
        /// </summary>
        public static bool IsValidAssetReference(string assetFileName)
        {
            if (string.IsNullOrWhiteSpace(assetFileName) ||
                assetFileName == "." || assetFileName == ".." ||
                assetFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                assetFileName.IndexOf('/') >= 0 || assetFileName.IndexOf('\\') >= 0 ||
                assetFileName.IndexOf(':') >= 0)
            {
                return false;
            }

            return HasSupportedImageExtension(assetFileName);
        }

        /// <summary>
        /// Newest first, so a fresh import heads the list.
        /// </summary>
        public IReadOnlyList<WallpaperLibraryAsset> List()
        {
            if (!Directory.Exists(_folderPath))
            {
                return Array.Empty<WallpaperLibraryAsset>();
            }

            return new DirectoryInfo(_folderPath)
                .EnumerateFiles("*", SearchOption.TopDirectoryOnly)
                .Where(file => IsValidAssetReference(file.Name))
                .OrderByDescending(file => file.LastWriteTimeUtc)
                .ThenBy(file => file.Name, StringComparer.OrdinalIgnoreCase)
                .Select(file => new WallpaperLibraryAsset(file.Name, file.FullName))
                .ToList();
        }

        /// <summary>
        /// Copies the image into the library under its own name, numbered when the name is taken.
        /// The copy's write time is now, which orders it first in List.
        /// </summary>
        public WallpaperLibraryAsset Import(string sourcePath)
        {
            if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath))
            {
                throw new FileNotFoundException("The wallpaper to import does not exist.", sourcePath);
            }

            if (!HasSupportedImageExtension(sourcePath))
            {
                throw new ArgumentException("The wallpaper is not a supported image.", nameof(sourcePath));
            }

            Directory.CreateDirectory(_folderPath);
            var baseName = Path.GetFileNameWithoutExtension(sourcePath);
            var extension = Path.GetExtension(sourcePath);
            var fileName = baseName + extension;
            for (var index = 2; File.Exists(Path.Combine(_folderPath, fileName)); index++)
            {
                fileName = baseName + " (" + index + ")" + extension;
            }

            var targetPath = Path.Combine(_folderPath, fileName);
            File.Copy(sourcePath, targetPath, false);
            File.SetLastWriteTimeUtc(targetPath, DateTime.UtcNow);
            return new WallpaperLibraryAsset(fileName, targetPath);
        }

        public string Resolve(string assetFileName)
        {
            if (!IsValidAssetReference(assetFileName))
            {
                throw new ArgumentException("Wallpaper asset references must be library-relative filenames.", nameof(assetFileName));
            }

            var path = Path.Combine(_folderPath, assetFileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The custom wallpaper asset is missing.", path);
            }

            return path;
        }

        public bool IsReadable(string assetFileName)
        {
            if (!IsValidAssetReference(assetFileName))
            {
                return false;
            }

            try
            {
                using (File.OpenRead(Path.Combine(_folderPath, assetFileName)))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the file, then turns off every Custom profile that used it.
        /// </summary>
        public void Delete(string assetFileName, IModeProfileRepository profileRepository)
        {
            if (!IsValidAssetReference(assetFileName))
            {
                throw new ArgumentException("Wallpaper asset references must be library-relative filenames.", nameof(assetFileName));
            }

            var path = Path.Combine(_folderPath, assetFileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            profileRepository?.ResetCustomWallpaperReferences(assetFileName);
        }
    }

    /// <summary>
    /// A preset wallpaper found in the preset package folder. The thumbnail is filled later by the
    /// thumbnail provider, so it may be null.
    /// </summary>
    public sealed class WallpaperPresetAsset
    {
        public WallpaperPresetAsset(string filePath, BitmapSource thumbnailSource = null)
        {
            FilePath = filePath;
            ThumbnailSource = thumbnailSource;
        }

        public string FilePath { get; }

        public BitmapSource ThumbnailSource { get; }
    }

    internal static class WallpaperPresetAssetLoader
    {
        /// <summary>
        /// Accepts a file only when it lies directly in the preset folder (no link leading
        /// elsewhere), has a supported image extension and can be opened for reading.
        /// </summary>
        public static bool TryResolve(string presetFolderPath, string wallpaperFilePath, out WallpaperPresetAsset asset)
        {
            asset = null;
            try
            {
                var file = new FileInfo(wallpaperFilePath);
                var folder = Path.GetFullPath(presetFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (!file.Exists ||
                    (file.Attributes & FileAttributes.ReparsePoint) != 0 ||
                    !string.Equals(file.DirectoryName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), folder, StringComparison.OrdinalIgnoreCase) ||
                    !WallpaperLibrary.HasSupportedImageExtension(file.Name))
                {
                    return false;
                }

                using (file.OpenRead())
                {
                }

                asset = new WallpaperPresetAsset(file.FullName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Where the downloaded preset wallpaper package lives. The zip is extracted into the
    /// ProgramData root and holds VirtualScreenSettings\PresetWallpaper (the updater's folder),
    /// with version.txt beside the images.
    /// </summary>
    internal static class PresetWallpaperPackage
    {
        private const string PayloadRelativeFolderPath = @"VirtualScreenSettings\PresetWallpaper";
        private const string VersionFileName = "version.txt";

        public static string GetExtractRootFolderPath()
        {
            return CommonPathProvider.DWCInProgramDataFolderPath;
        }

        public static string GetPayloadFolderPath()
        {
            return Path.Combine(GetExtractRootFolderPath(), PayloadRelativeFolderPath);
        }

        /// <summary>
        /// The text of version.txt, or null when the package is missing or unreadable (the
        /// updater then treats it as not installed).
        /// </summary>
        public static string ReadLocalVersion()
        {
            try
            {
                var versionPath = Path.Combine(GetPayloadFolderPath(), VersionFileName);
                return File.Exists(versionPath) ? File.ReadAllText(versionPath).Trim() : null;
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(PresetWallpaperPackage)}] Failed to read the preset wallpaper version: {ex}");
                return null;
            }
        }

        /// <summary>
        /// True when the payload folder is gone afterwards (or never existed).
        /// </summary>
        public static bool TryDeletePayloadFolder()
        {
            try
            {
                var folder = GetPayloadFolderPath();
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(PresetWallpaperPackage)}] Failed to delete the preset wallpaper folder: {ex}");
                return false;
            }
        }
    }

    internal static class PresetWallpaperFolderMigrator
    {
        /// <summary>
        /// Copies presets from the legacy folder into the package folder once: only while the
        /// package folder does not exist and the legacy folder does. The legacy files stay where
        /// they are. Failures are logged.
        /// </summary>
        public static void MigrateIfNeeded(string legacyFolderPath, string presetFolderPath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(legacyFolderPath) || string.IsNullOrWhiteSpace(presetFolderPath) ||
                    !Directory.Exists(legacyFolderPath) || Directory.Exists(presetFolderPath) ||
                    string.Equals(Path.GetFullPath(legacyFolderPath), Path.GetFullPath(presetFolderPath), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                Directory.CreateDirectory(presetFolderPath);
                foreach (var file in Directory.EnumerateFiles(legacyFolderPath, "*", SearchOption.TopDirectoryOnly))
                {
                    File.Copy(file, Path.Combine(presetFolderPath, Path.GetFileName(file)), false);
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(PresetWallpaperFolderMigrator)}] Failed to migrate preset wallpapers: {ex}");
            }
        }
    }
}
