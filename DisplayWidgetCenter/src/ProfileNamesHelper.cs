/*
 * Maps a model name to a per-model profile folder under the program-data folder and manages the
 * profile files in it, which end in .dwcp or .json. Listing, path resolution and batch renaming
 * all locate the folder through GetDisplayProfileFolderPath, so they share the same sanitized
 * folder name. SaveProfileNames applies rename or delete pairs and raises one catalog-changed
 * notification if any file changed. Listing and saving log exceptions instead of rethrowing them.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DisplayWidgetCenter
{
    public static class ProfileNamesHelper
    {
		public static string GetDisplayProfileFolderPath(string modelName)
        {
            var profilesRootPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "DisplayProfile");
            // Null or blank model names map to the folder "UnknownModel".
            var safeModelName = ToSafeFolderName(modelName, "UnknownModel");
            return Path.Combine(profilesRootPath, safeModelName);
        }

        internal static string ToSafeFolderName(string value, string fallback)
        {
            // Blank input takes the fallback, and each invalid file-name character becomes '_', so
            // "A/B" gives "A_B". A result of only dots, such as "..", also takes the fallback,
            // because it would refer to the current or parent folder.
            var safeValue = string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();

            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                safeValue = safeValue.Replace(invalidChar, '_');
            }

            if (string.IsNullOrWhiteSpace(safeValue) || safeValue.Trim('.').Length == 0)
            {
                return fallback;
            }

            return safeValue;
        }

        public static string ResolveProfileFilePath(string folderPath, string profileName)
        {
            // The .dwcp file wins when both extensions exist. When neither exists, the .dwcp path
            // is still returned as the default.
            var dwcpPath = Path.Combine(folderPath, profileName + ".dwcp");
            if (File.Exists(dwcpPath))
            {
                return dwcpPath;
            }

            var jsonPath = Path.Combine(folderPath, profileName + ".json");
            if (File.Exists(jsonPath))
            {
                return jsonPath;
            }

            return dwcpPath;
        }

        public static bool ProfileFileExists(string folderPath, string profileName)
        {
            return File.Exists(Path.Combine(folderPath, profileName + ".dwcp")) ||
                   File.Exists(Path.Combine(folderPath, profileName + ".json"));
        }
		
        public static List<string> LoadProfileNames(string modelName)
        {
            try
            {
                var folderPath = GetDisplayProfileFolderPath(modelName);
                if (!Directory.Exists(folderPath))
                {
                    return new List<string>();
                }

                // Extensions match case-insensitively and files are ordered oldest-created first.
                // Distinct keeps the first occurrence, so when foo.dwcp and foo.json both exist,
                // "foo" appears once, at the older file's position.
                var names = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly)
                    .Where(f =>
                        string.Equals(Path.GetExtension(f), ".dwcp", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(Path.GetExtension(f), ".json", StringComparison.OrdinalIgnoreCase))
                    .Where(f => !string.IsNullOrWhiteSpace(Path.GetFileNameWithoutExtension(f)))
                    .OrderBy(f => File.GetCreationTime(f))
                    .Select(f => Path.GetFileNameWithoutExtension(f))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                return names;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ProfileNamesHelper.LoadProfileNames] Error: " + e.ToString());
                return new List<string>();
            }
        }

        /// <summary>
        /// Pairs are applied in order. A blank new name deletes the old profile's file, and
        /// otherwise the file is renamed to the new name.
        /// </summary>
        public static void SaveProfileNames(List<(string OldProfileName, string NewProfileName)> operations, string modelName)
        {
            try
            {
                var folderPath = GetDisplayProfileFolderPath(modelName);
                if (!Directory.Exists(folderPath))
                {
                    return;
                }

                var anyChanged = false;
                foreach (var (OldProfileName, NewProfileName) in operations)
                {
                    if (string.IsNullOrWhiteSpace(OldProfileName)) continue;
                    var oldPath = ResolveProfileFilePath(folderPath, OldProfileName);
                    // Blank or missing old profiles are skipped without counting as a change.
                    if (!File.Exists(oldPath)) continue;

                    if (string.IsNullOrWhiteSpace(NewProfileName))
                    {
                        File.Delete(oldPath);
                        anyChanged = true;
                        continue;
                    }

                    // Case-only renames such as "Work" to "work" are skipped because the
                    // comparison ignores case. The resolved file keeps its extension, and an
                    // existing target leaves the old file in place.
                    if (!string.Equals(OldProfileName, NewProfileName, StringComparison.OrdinalIgnoreCase))
                    {
                        var extension = Path.GetExtension(oldPath);
                        var newPath = Path.Combine(folderPath, NewProfileName + extension);
                        if (!File.Exists(newPath))
                        {
                            File.Move(oldPath, newPath);
                            anyChanged = true;
                        }
                    }
                }

                // Raised at most once per batch, and only when a file was actually deleted or
                // moved.
                if (anyChanged)
                {
                    ImportExportDataHelper.RaiseProfileCatalogChanged(modelName);
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining pairs. Earlier deletes and moves stay in
                // effect, and no notification is raised.
                Log.Error("[DisplayWidgetCenter::ProfileNamesHelper.SaveProfileNames] Error: " + e.ToString());
            }
        }
    }
}
