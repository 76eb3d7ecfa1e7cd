/*
 * Checks a remote XML manifest for a newer version of a payload, downloads the payload's zip, and
 * then either extracts it into a local folder or extracts it and runs an embedded installer.
 * CheckRemoteVersionAsync must run before InitializeAsync. It compares versions, and it may also
 * replace DownloadFileUrl and set a private flag; InitializeAsync refuses to do anything unless
 * that flag is set. InitializeAsync runs named stages in order: a HEAD probe, a download to a temp
 * zip, zip validation, optional folder removal, removal of stale files per entry, and a retried
 * extraction. In installer mode it then checks the installer's certificate before launching
 * msiexec or the executable. Deletions are confined by comparing full paths against a root folder,
 * and most failures are logged and returned as false rather than thrown.
 */
using DisplayWidgetCenter.Security;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Xml;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Holds configuration, mostly settable properties, plus one piece of mutable state: the flag
    /// recording that the download URL came from the remote XML. The check and the install both
    /// read the same instance's properties, so changes made between the two calls take effect in
    /// the install.
    /// </summary>
    public class GenericFileUpdater
    {
        /// <summary>
        /// True once <see cref="DownloadFileUrl"/> has been resolved from remote XML in <see cref="CheckRemoteVersionAsync"/>.
        /// </summary>
        private bool _downloadUrlResolvedFromRemote;

        /// <summary>
        /// How downloaded payloads are installed.
        /// </summary>
        public enum InstallationMode
        {
            /// <summary>
            /// Zip contains an MSI or installer EXE; extracts to TempFolder and runs the installer.
            /// </summary>
            EmbeddedInstaller,

            /// <summary>
            /// Zip contains files to extract under a local folder.
            /// </summary>
            DirectExtract
        }

        /// <summary>
        /// Used three ways: as the file whose presence marks an install folder as populated, as the
        /// default installer name, and, without its extension, as the leaf of the default extract
        /// root.
        /// </summary>
        public string ExecutableName { get; set; }           // Required: Executable or representative file name
        /// <summary>
        /// Appended to the ProgramData root from CommonPathProvider to form the default install
        /// folder. It is also the subfolder removed under the extract root when
        /// ReplaceInstalledFolderOnUpdate is set.
        /// </summary>
        public string ExecutableFolderName { get; set; }     // Required: Install folder name
        /// <summary>
        /// This default is always overwritten, because the constructor requires a non-null zip
        /// name.
        /// </summary>
        public string ZipFileName { get; set; } = "download.zip";
        /// <summary>
        /// When non-blank, replaces the default install folder built from CommonPathProvider and
        /// ExecutableFolderName.
        /// </summary>
        public string LocalInstallFolder { get; set; }
        /// <summary>
        /// Fetched with a 15-second client timeout by CheckRemoteVersionAsync.
        /// </summary>
        public string XmlVersionUrl { get; set; }            // Required
        /// <summary>
        /// Compared with the reader's element name by exact, case-sensitive string equality, so a
        /// namespace prefix in the XML would prevent a match.
        /// </summary>
        public string RemoteVersionElementName { get; set; } = "versionName";
        /// <summary>
        /// The constructor value is replaced whenever the XML contains downloadLinkGlobal text, and
        /// InitializeAsync uses this property only after that has happened.
        /// </summary>
        public string DownloadFileUrl { get; set; }          // Required
        /// <summary>
        /// Set by the constructor only for DirectExtract with a non-blank target folder; while
        /// null, ExtractFolder falls back to a per-executable folder under ProgramData.
        /// </summary>
        public string ExtractTargetFolder { get; set; }
        /// <summary>
        /// Set by the constructor to a DisplayWidgetCenter folder under the user's temp path. It
        /// holds the downloaded zip and, in EmbeddedInstaller mode, the extracted files.
        /// </summary>
        public string TempFolder { get; set; }
        /// <summary>
        /// Called as (local, remote) and returns true when an update is needed. Any exception it
        /// throws is caught by CheckRemoteVersionAsync, which then reports no update.
        /// </summary>
        public Func<string, string, bool> VersionComparer { get; set; }
        /// <summary>When true, HTTP requests go through <see cref="DualStackHttpMessageHandler"/>.</summary>
        public bool UseFastDualStackFallback { get; set; }

        /// <summary>
        /// When true, <see cref="InitializeAsync"/> deletes the installed folder before extract (fresh install, removes stale files).
        /// When false, extract overwrites existing files in place.
        /// </summary>
        public bool ReplaceInstalledFolderOnUpdate { get; set; }

        /// <summary>
        /// Companion updaters sharing the same install root; removed together with this one on update.
        /// </summary>
        public System.Collections.Generic.List<GenericFileUpdater> CompanionUpdaters { get; set; } = new System.Collections.Generic.List<GenericFileUpdater>();

        /// <summary>File name to run after <see cref="InstallationMode.EmbeddedInstaller"/> extraction; empty uses <see cref="ExecutableName"/>.</summary>
        public string InstallerFileName { get; set; }

        /// <summary>MSI <c>TARGETDIR</c>; empty omits TARGETDIR.</summary>
        public string InstallTargetDirectory { get; set; }

        /// <summary>Fallback when <see cref="LocalInstallFolder"/> is missing; also deleted on update if set.</summary>
        public string LegacyInstallFolder { get; set; }

        /// <summary>
        /// Supplies the <b>local</b> version of the payload.
        /// Leave null to use the file version of the installed executable.
        /// </summary>
        public Func<string> LocalVersionResolver { get; set; }

        /// <summary>Download path of the zip under <see cref="TempFolder"/>.</summary>
        private string ZipFilePath => Path.Combine(TempFolder, ZipFileName);

        /// <summary>Persistent extract root under ProgramData (DirectExtract), independent of the download temp folder.</summary>
        private string ExtractFolder =>
            ExtractTargetFolder ??
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GenericFileUpdater",
                Path.GetFileNameWithoutExtension(ExecutableName));
        /// <summary>
        /// Fixed at construction. It decides both the extraction target and whether an installer is
        /// launched afterwards.
        /// </summary>
        public InstallationMode Mode { get; }

        public GenericFileUpdater(
            string executableName,
            string executableFolderName,
            string zipFileName,
            string xmlVersionUrl,
            string downloadFileUrl,
            InstallationMode mode,
            string targetFolder = null)
        {
            // Null arguments throw ArgumentNullException, but empty or whitespace strings are
            // accepted as they are.
            ExecutableName = executableName ?? throw new ArgumentNullException(nameof(executableName));
            ExecutableFolderName = executableFolderName ?? throw new ArgumentNullException(nameof(executableFolderName));
            ZipFileName = zipFileName ?? throw new ArgumentNullException(nameof(zipFileName));
            XmlVersionUrl = xmlVersionUrl ?? throw new ArgumentNullException(nameof(xmlVersionUrl));
            DownloadFileUrl = downloadFileUrl ?? throw new ArgumentNullException(nameof(downloadFileUrl));
            Mode = mode;

            // A target folder is ignored in EmbeddedInstaller mode, because that mode always
            // extracts into TempFolder.
            if (mode == InstallationMode.DirectExtract && !string.IsNullOrWhiteSpace(targetFolder))
            {
                ExtractTargetFolder = targetFolder;
            }
            TempFolder = Path.Combine(Path.GetTempPath(), "DisplayWidgetCenter");
            // Binds the instance's dotted-number comparison as the default; callers may replace it
            // afterwards.
            VersionComparer = DefaultVersionComparer;
        }

        /// <summary>
        /// Returns true when the executable exists (including legacy folder fallback).
        /// </summary>
        public bool IsLocalExecutableExist()
        {
            // Any exception from probing the filesystem, for example a malformed configured path,
            // is reported as not installed.
            try
            {
                return ResolveExistingInstallFolder() != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the file version of the local executable (e.g. "1.0.0.0") or "0.0.0.0" if not found.
        /// </summary>
        public string GetLocalVersion()
        {
            // Unlike IsLocalExecutableExist, this method does not catch exceptions, so path errors
            // reach the caller.
            string exeFolder = ResolveExistingInstallFolder();
            if (exeFolder == null)
            {
                return "0.0.0.0";
            }

            string exePath = Path.Combine(exeFolder, ExecutableName);
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(exePath);
            return info.FileVersion ?? "0.0.0.0";
        }

        /// <summary>
        /// Tries the primary folder first and then LegacyInstallFolder. Each folder counts only if
        /// it contains ExecutableName, so an existing but empty folder resolves to null.
        /// </summary>
        private string ResolveExistingInstallFolder()
        {
            string primaryFolder = GetInstalledFolder();
            if (Directory.Exists(primaryFolder)
                && File.Exists(Path.Combine(primaryFolder, ExecutableName)))
            {
                return primaryFolder;
            }

            if (!string.IsNullOrWhiteSpace(LegacyInstallFolder)
                && Directory.Exists(LegacyInstallFolder)
                && File.Exists(Path.Combine(LegacyInstallFolder, ExecutableName)))
            {
                return LegacyInstallFolder;
            }

            return null;
        }

        /// <summary>
        /// Checks whether a remote version (from XML) is newer than the local version.
        /// Returns (updateNeeded, remoteVersion, downloadUrlResolved). When
        /// <c>downloadLinkGlobal</c> is read from the XML, <see cref="DownloadFileUrl"/> is set to it.
        /// </summary>
        public async Task<(bool updateNeeded, string remoteVersion, bool downloadUrlResolved)> CheckRemoteVersionAsync()
        {
            string remoteVersion = null;

            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckRemoteVersionAsync)}] No network connection. Skip remote version check.");
                    // Returns the flag as left by earlier calls, so a URL resolved by a previous
                    // check remains usable by InitializeAsync even when this check is skipped.
                    return (false, null, _downloadUrlResolvedFromRemote);
                }

                using (HttpClient client = CreateHttpClient(TimeSpan.FromSeconds(15)))
                using (HttpResponseMessage response = await client.GetAsync(XmlVersionUrl, HttpCompletionOption.ResponseHeadersRead))
                using (Stream responseStream = await response.Content.ReadAsStreamAsync())
                using (XmlReader reader = XmlReader.Create(responseStream, new XmlReaderSettings { Async = true }))
                {
                    // The status is checked only after the stream and reader exist. A non-success
                    // status throws here and is turned into a (false, null, flag) result by the
                    // catch below.
                    response.EnsureSuccessStatusCode();

                    // Tracks the most recently opened element, and each text node is attributed to
                    // it. For example, <versionName>2.1</versionName> makes the text "2.1" match
                    // RemoteVersionElementName.
                    string elementName = "";

                    while (await reader.ReadAsync())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            elementName = reader.Name;
                        }
                        else if (reader.NodeType == XmlNodeType.Text && reader.HasValue)
                        {
                            // If the XML holds several matching elements, the last one that parses
                            // wins.
                            if (elementName == RemoteVersionElementName)
                            {
                                try
                                {
                                    // Version requires two to four numeric parts. A text of "2" or
                                    // "2.x" throws and is logged, leaving any earlier parsed value
                                    // in remoteVersion.
                                    Version ver = new Version(reader.Value);
                                    remoteVersion = ver.ToString();
                                }
                                catch (Exception ex)
                                {
                                    Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckRemoteVersionAsync)}] Error parsing {RemoteVersionElementName}: {reader.Value}, Error: {ex.Message}");
                                }
                            }
                            else if (elementName == "downloadLinkGlobal")
                            {
                                // Once set, the flag is never cleared for the lifetime of the
                                // instance, even if a later check finds no link.
                                DownloadFileUrl = reader.Value;
                                _downloadUrlResolvedFromRemote = true;
                                Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckRemoteVersionAsync)}] downloadLinkGlobal: " + DownloadFileUrl);
                            }
                        }
                    }
                }

                // A manifest without a parseable version reports no update, but it can still
                // report the URL as resolved.
                if (remoteVersion == null)
                {
                    return (false, null, _downloadUrlResolvedFromRemote);
                }

                string localVer = ResolveLocalVersion();
                // Exceptions from the comparer, such as a FormatException from non-numeric parts,
                // fall through to the catch below and yield no update.
                bool updateNeeded = VersionComparer(localVer, remoteVersion);
                return (updateNeeded, remoteVersion, _downloadUrlResolvedFromRemote);
            }
            catch (Exception ex)
            {
                Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckRemoteVersionAsync)}] Failed to fetch remote version XML: " + ex.Message);
                return (false, null, _downloadUrlResolvedFromRemote);
            }
        }

        /// <summary>
        /// Returns true only after a DirectExtract extraction completes or an embedded installer
        /// exits with code 0. The progress callback receives percentages from 0 to 100, and only
        /// when the server sends a positive Content-Length.
        /// </summary>
        public async Task<bool> InitializeAsync(IProgress<double> progress = null)
        {
            // Each step records its name here so that the single catch block can log where the
            // failure happened.
            string stage = "Start";
            try
            {
                stage = "ResolveDownloadUrl";
                // Requires a prior CheckRemoteVersionAsync that read downloadLinkGlobal; the URL
                // passed to the constructor alone is never downloaded.
                if (!_downloadUrlResolvedFromRemote)
                {
                    Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(InitializeAsync)}] downloadLinkGlobal not resolved from remote version XML, skip update.");
                    return false;
                }

                stage = "CheckRemoteFile";
                // Uses a HEAD request, so a server that answers HEAD with a non-2xx status stops
                // the update even if GET would succeed.
                bool exists = await HttpFileExistsAsync(DownloadFileUrl);
                if (!exists)
                {
                    return false;
                }

                stage = "EnsureTempFolder";
                await EnsureTempFolderAsync();

                stage = "DeleteOldZip";
                // Removes a zip left behind by an earlier run in the same temp folder.
                if (File.Exists(ZipFilePath))
                {
                    File.Delete(ZipFilePath);
                }

                stage = "Download";
                await DownloadFileAsync(DownloadFileUrl, ZipFilePath, progress);

                stage = "ValidateZip";
                try
                {
                    // Reading the entry count forces the archive directory to be parsed, so a
                    // truncated or non-zip download fails here, before any installed file is
                    // deleted.
                    using (ZipArchive validationArchive = ZipFile.OpenRead(ZipFilePath))
                    {
                        _ = validationArchive.Entries.Count;
                    }
                }
                catch (Exception zipEx)
                {
                    Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InitializeAsync)}] Downloaded zip is missing or corrupted, aborting before touching existing files: {ZipFilePath}, Error: {zipEx}");
                    return false;
                }

                stage = "ResolveDestination";
                // Installer mode extracts directly into TempFolder, next to the zip, and later
                // looks for the installer there.
                string destinationFolder = Mode == InstallationMode.EmbeddedInstaller
                    ? TempFolder
                    : ExtractFolder;

                stage = "DeleteInstalledFolder";
                // Removes this updater's ExecutableFolderName subfolder and each companion's own
                // subfolder. The companions' folders are resolved under this updater's destination
                // folder, not under their own settings.
                if (Mode == InstallationMode.DirectExtract && ReplaceInstalledFolderOnUpdate)
                {
                    DeleteInstalledFolderIfExists(destinationFolder);
                    foreach (GenericFileUpdater companion in CompanionUpdaters)
                    {
                        companion.DeleteInstalledFolderIfExists(destinationFolder);
                    }
                }

                // Always clear stale copies of files contained in the zip before extracting, even
                // when ReplaceInstalledFolderOnUpdate is false. Without this, an existing or locked
                // file makes ZipFile.ExtractToDirectory throw IOException.
                stage = "ClearStaleExtractedFiles";
                using (ZipArchive preCleanupArchive = ZipFile.OpenRead(ZipFilePath))
                {
                    foreach (ZipArchiveEntry entry in preCleanupArchive.Entries)
                    {
                        // Directory entries have an empty Name and are skipped; only files are
                        // deleted.
                        if (string.IsNullOrEmpty(entry.Name)) { continue; }
                        string target = Path.Combine(destinationFolder, entry.FullName);
                        // An entry name such as "../x" resolves outside the destination folder and
                        // is skipped, so no file outside that folder is deleted.
                        if (!IsPathContainedIn(target, destinationFolder))
                        {
                            Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InitializeAsync)}] Skipping zip entry whose resolved path escapes destinationFolder (possible zip-slip): {entry.FullName}");
                            continue;
                        }
                        if (File.Exists(target))
                        {
                            File.Delete(target);
                        }
                    }
                }

                stage = "Extract";
                // Extraction does not overwrite files. Because the pre-cleanup has already removed
                // existing targets, only files that are locked or recreated during extraction can
                // collide.
                ExtractWithRetry(ZipFilePath, destinationFolder);

                stage = "CleanupZip";
                // Runs only after a successful extraction; if an earlier stage throws, the zip
                // stays in TempFolder.
                File.Delete(ZipFilePath);

                if (Mode == InstallationMode.EmbeddedInstaller)
                {
                    stage = "LocateInstaller";
                    // A blank InstallerFileName falls back to ExecutableName.
                    string installerFileName = string.IsNullOrWhiteSpace(InstallerFileName)
                        ? ExecutableName
                        : InstallerFileName;
                    string installerFullPath = Path.Combine(destinationFolder, installerFileName);

                    if (!File.Exists(installerFullPath))
                    {
                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InitializeAsync)}] Extracted installer not found: {installerFullPath}");
                        return false;
                    }

                    stage = "RunEmbeddedInstaller";
                    // The result of the signature check and the installer's exit code become the
                    // result of the whole update.
                    return await RunInstallerAsync(installerFullPath);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every stage failure is logged with the stage name and key settings, and returned
                // as false rather than rethrown.
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InitializeAsync)}] Failed at stage {stage}, ExecutableFolderName={ExecutableFolderName}, Mode={Mode}, DownloadFileUrl={DownloadFileUrl}, ZipFilePath={ZipFilePath}, Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Deletes the ExecutableFolderName subfolder of the given root. A blank name is refused
        /// here, before the path checks below run.
        /// </summary>
        public void DeleteInstalledFolderIfExists(string destinationFolder)
        {
            if (string.IsNullOrWhiteSpace(ExecutableFolderName))
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DeleteInstalledFolderIfExists)}] ExecutableFolderName is empty, refusing to delete.");
                return;
            }
            DeleteSubfolderIfExists(destinationFolder, ExecutableFolderName);
        }

        /// <summary>
        /// Both paths are made absolute and stripped of trailing separators. The candidate passes
        /// if it equals the root or starts with the root plus a separator, so with root C:\data,
        /// C:\data\a passes and C:\data2 does not. The comparison ignores case.
        /// </summary>
        private static bool IsPathContainedIn(string candidatePath, string rootPath)
        {
            string normalizedRoot = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedCandidate = Path.GetFullPath(candidatePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            return normalizedCandidate.StartsWith(normalizedRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(normalizedCandidate, normalizedRoot, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Path.Combine returns a rooted subfolder name unchanged, and GetFullPath resolves "..".
        /// For example, root C:\R with subfolder "..\Y" normalizes to C:\Y and is rejected below.
        /// </summary>
        private static void DeleteSubfolderIfExists(string rootFolder, string subfolderName)
        {
            if (string.IsNullOrWhiteSpace(subfolderName))
            {
                return;
            }

            string normalizedRoot = Path.GetFullPath(rootFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedTarget = Path.GetFullPath(Path.Combine(normalizedRoot, subfolderName))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Strict means a descendant but not the root itself, so a subfolder name of "." cannot
            // delete the whole root.
            bool isStrictSubfolder = normalizedTarget.StartsWith(
                normalizedRoot + Path.DirectorySeparatorChar,
                StringComparison.OrdinalIgnoreCase) && !string.Equals(normalizedTarget, normalizedRoot, StringComparison.OrdinalIgnoreCase);

            if (!isStrictSubfolder)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DeleteSubfolderIfExists)}] Refusing to delete a path that is not a strict subfolder of {normalizedRoot}: {normalizedTarget}");
                return;
            }

            DeleteDirectoryWithRetry(normalizedTarget);
        }

        /// <summary>
        /// Deletes LegacyInstallFolder only when it lies strictly under the CommonPathProvider
        /// ProgramData folder. This method runs separately from InitializeAsync.
        /// </summary>
        public void DeleteLegacyInstallFolderIfExists()
        {
            if (string.IsNullOrWhiteSpace(LegacyInstallFolder))
            {
                return;
            }

            string normalizedRoot = Path.GetFullPath(CommonPathProvider.DWCInProgramDataFolderPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedTarget = Path.GetFullPath(LegacyInstallFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            bool isStrictSubfolder = normalizedTarget.StartsWith(
                normalizedRoot + Path.DirectorySeparatorChar,
                StringComparison.OrdinalIgnoreCase) && !string.Equals(normalizedTarget, normalizedRoot, StringComparison.OrdinalIgnoreCase);

            if (!isStrictSubfolder)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DeleteLegacyInstallFolderIfExists)}] Refusing to delete a path that is not a strict subfolder of {normalizedRoot}: {normalizedTarget}");
                return;
            }

            if (!Directory.Exists(normalizedTarget))
            {
                return;
            }

            Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(DeleteLegacyInstallFolderIfExists)}] Removing legacy folder: {normalizedTarget}");
            DeleteDirectoryWithRetry(normalizedTarget);
        }

        /// <summary>
        /// Makes up to five attempts 500 ms apart, about two seconds of sleeping at most. The when
        /// filters stop catching on the final attempt, so its IOException or
        /// UnauthorizedAccessException reaches the caller.
        /// </summary>
        private static void DeleteDirectoryWithRetry(string path, int maxAttempts = 5, int delayMs = 500)
        {
            // A missing folder is a no-op rather than an error.
            if (!Directory.Exists(path))
            {
                return;
            }

            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    Directory.Delete(path, recursive: true);
                    return;
                }
                catch (IOException) when (attempt < maxAttempts)
                {
                    Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(DeleteDirectoryWithRetry)}] {path} is still locked, retrying (attempt {attempt}).");
                    // Thread.Sleep blocks the calling thread, including an async caller's thread,
                    // between attempts.
                    System.Threading.Thread.Sleep(delayMs);
                }
                catch (UnauthorizedAccessException ex) when (attempt < maxAttempts)
                {
                    Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(DeleteDirectoryWithRetry)}] Access denied while deleting {path}, retrying (attempt {attempt}). Error: {ex.Message}");
                    System.Threading.Thread.Sleep(delayMs);
                }
            }
        }

        /// <summary>
        /// Extracts a downloaded zip into the destination folder. Antivirus software
        /// frequently scans freshly written files, so a single extract attempt
        /// can hit a transient <see cref="IOException"/>. Retry a few times with a short delay
        /// to ride out the scan window.
        /// </summary>
        private static void ExtractWithRetry(string zipFilePath, string destinationFolder, int maxAttempts = 20, int delayMs = 1000)
        {
            // Makes up to 20 attempts one second apart, so roughly 19 seconds of waiting before
            // the last IOException propagates.
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    // A failed attempt may have written some files, and extracting again without
                    // overwrite would throw on them, so files from the previous attempt are
                    // removed first.
                    if (attempt > 1)
                    {
                        DeleteExtractedEntries(zipFilePath, destinationFolder);
                    }
                    ZipFile.ExtractToDirectory(zipFilePath, destinationFolder);
                    return;
                }
                // attempt < maxAttempts lets the exception of the final attempt propagate.
                catch (IOException) when (attempt < maxAttempts)
                {
                    Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(ExtractWithRetry)}] {zipFilePath} -> {destinationFolder} hit a locked file (likely antivirus scanning), retrying (attempt {attempt}).");
                    System.Threading.Thread.Sleep(delayMs);
                }
            }
        }

        /// <summary>
        /// Mirrors the pre-cleanup in InitializeAsync, but skips entries that escape the
        /// destination folder without logging them.
        /// </summary>
        private static void DeleteExtractedEntries(string zipFilePath, string destinationFolder)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (string.IsNullOrEmpty(entry.Name)) { continue; }
                    string target = Path.Combine(destinationFolder, entry.FullName);
                    if (IsPathContainedIn(target, destinationFolder) && File.Exists(target))
                    {
                        File.Delete(target);
                    }
                }
            }
        }

        /// <summary>
        /// Runs validation and launch on a thread-pool thread, because both launch paths wait
        /// synchronously for the process to exit. Any exception becomes a logged false.
        /// </summary>
        private async Task<bool> RunInstallerAsync(string installerFullPath)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // The disposable stays in scope through validation, launch and the wait for
                    // exit, so any hold it takes on the file covers all three.
                    using (ExecutableCertificateValidator.LockForExclusiveAccess(installerFullPath))
                    {
                        ExecutableValidationResult validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(
                            installerFullPath,
                            out _);
                        // Any result other than ExecutableValidationResult.Success blocks the launch
                        // and reports failure. The extracted files stay in TempFolder.
                        if (validationResult != ExecutableValidationResult.Success)
                        {
                            Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(RunInstallerAsync)}] Blocked launch of '{installerFullPath}': {validationResult}");
                            return false;
                        }

                        // The extension check ignores case, so "Setup.MSI" is also run through
                        // msiexec.
                        bool isMsi = string.Equals(Path.GetExtension(installerFullPath), ".msi", StringComparison.OrdinalIgnoreCase);
                        if (isMsi)
                        {
                            return RunMsiInstaller(installerFullPath);
                        }
                        // Blocking on the task is acceptable here because this code already runs
                        // inside Task.Run.
                        return RunExecutableAsync(installerFullPath).GetAwaiter().GetResult();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(RunInstallerAsync)}] Error: {ex}");
                    return false;
                }
            });
        }

        private bool RunMsiInstaller(string msiPath)
        {
            try
            {
                // With path C:\T\a.msi and InstallTargetDirectory D:\App, the arguments become /i
                // "C:\T\a.msi" TARGETDIR="D:\App" /qb /log install.log, where /qb shows basic
                // progress UI.
                string arguments = $"/i \"{msiPath}\"";
                if (!string.IsNullOrWhiteSpace(InstallTargetDirectory))
                {
                    arguments += $" TARGETDIR=\"{InstallTargetDirectory}\"";
                }
                arguments += " /qb /log install.log";

                // The runas verb requests elevation and requires UseShellExecute. If the user
                // declines the prompt, Process.Start throws, and the catch below returns false.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "msiexec.exe",
                    Arguments = arguments,
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    Verb = "runas"
                };

                using (Process process = Process.Start(psi))
                {
                    process.WaitForExit();
                    // Any nonzero msiexec exit code is reported as false.
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(RunMsiInstaller)}] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. It runs the executable from its own
        /// folder and treats exit code 0 as success.
        /// </summary>
        private async Task<bool> RunExecutableAsync(string exeFullPath)
        {
            try
            {
                ProcessStartInfo startInfo
                    = new ProcessStartInfo()
                    {
                        FileName = exeFullPath,
                        WorkingDirectory = Path.GetDirectoryName(exeFullPath),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };

                using (Process process = Process.Start(startInfo))
                {
                    // Starts draining the redirected output and error streams so the child cannot
                    // stall on a full pipe. No handlers are attached, so the text is discarded.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch
            {
                // Start failures and other exceptions are returned as false without logging.
                return false;
            }
        }
        
        /// <summary>
        /// A non-blank LocalInstallFolder wins; otherwise the install folder is
        /// ExecutableFolderName under the ProgramData folder from CommonPathProvider.
        /// </summary>
        private string GetInstalledFolder()
        {
            if (!string.IsNullOrWhiteSpace(LocalInstallFolder))
            {
                return LocalInstallFolder;
            }
            return Path.Combine(
                CommonPathProvider.DWCInProgramDataFolderPath,
                ExecutableFolderName);
        }

        private async Task EnsureTempFolderAsync()
        {
            if (!Directory.Exists(TempFolder))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(TempFolder);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Called without a timeout, so the client keeps HttpClient's default timeout. Only a 2xx
        /// status counts as existing, and any exception counts as absent.
        /// </summary>
        private async Task<bool> HttpFileExistsAsync(string url)
        {
            try
            {
                using (HttpClient client = CreateHttpClient())
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, url))
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        private async Task DownloadFileAsync(string url, string destPath, IProgress<double> progress = null)
        {
            using (HttpClient client = CreateHttpClient(TimeSpan.FromMinutes(30)))
            {
                // The no-cache and no-store request directives ask caches along the way not to
                // serve or keep a stored copy of the zip.
                client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
                {
                    NoCache = true,
                    NoStore = true
                };

                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();

                    long? totalLength = response.Content.Headers.ContentLength;
                    // Progress is skipped when the length is unknown or zero, which also avoids
                    // dividing by zero below.
                    bool canReport = totalLength.HasValue && totalLength.Value > 0 && progress != null;
                    using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[8192];
                        int read;
                        long totalRead = 0;

                        try
                        {
                            // FileMode.Create truncates any existing file, and FileShare.None
                            // keeps other handles off the file while it is being written.
                            using (FileStream fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 8192, useAsync: true))
                            {
                                while ((read = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                {
                                    await fileStream.WriteAsync(buffer, 0, read);
                                    totalRead += read;

                                    if (canReport)
                                    {
                                        // For example, after 8,192 bytes of a 1,048,576-byte
                                        // download the reported value is 0.78125.
                                        double percent = (double)totalRead / totalLength.Value * 100.0;
                                        progress.Report(percent);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Remove any partial file so we don't accidentally use a truncated zip later.
                            try
                            {
                                if (File.Exists(destPath))
                                {
                                    File.Delete(destPath);
                                }
                            }
                            catch
                            {
                            }

                            // The exception is rethrown after cleanup, so InitializeAsync records
                            // it under the Download stage.
                            throw;
                        }
                    }
                }
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Each call creates a new client that the caller disposes. A null timeout leaves the
        /// client's default in place.
        /// </summary>
        private HttpClient CreateHttpClient(TimeSpan? timeout = null)
        {
            HttpClient client = UseFastDualStackFallback
                ? new HttpClient(new DualStackHttpMessageHandler())
                : new HttpClient();
            if (timeout.HasValue)
            {
                client.Timeout = timeout.Value;
            }
            return client;
        }

        /// <summary>
        /// The version of whatever we already have installed:
        /// the injected resolver's result when set, otherwise the file
        /// version of the installed executable.
        /// </summary>
        private string ResolveLocalVersion()
        {
            // An injected resolver takes precedence over the file version. Its result is
            // normalized through Version, so "1.02" becomes "1.2".
            if (LocalVersionResolver != null)
            {
                try
                {
                    string injected = LocalVersionResolver();
                    if (Version.TryParse(injected, out Version injectedVersion))
                    {
                        return injectedVersion.ToString();
                    }
                    Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(ResolveLocalVersion)}] Unparseable local version '{injected}', treating the payload as not installed.");
                    return "0.0.0.0";
                }
                catch (Exception ex)
                {
                    Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(ResolveLocalVersion)}] LocalVersionResolver threw: {ex.Message}, treating the payload as not installed.");
                    return "0.0.0.0";
                }
            }

            return IsLocalExecutableExist() ? GetLocalVersion() : "0.0.0.0";
        }

        private bool DefaultVersionComparer(string localVer, string remoteVer)
        {
            string[] local = localVer.Split('.');
            string[] remote = remoteVer.Split('.');

            int maxLen = Math.Max(local.Length, remote.Length);
            for (int i = 0; i < maxLen; i++)
            {
                int localVal = (i < local.Length) ? int.Parse(local[i]) : 0;
                int remoteVal = (i < remote.Length) ? int.Parse(remote[i]) : 0;

                if (localVal < remoteVal) return true;
                if (localVal > remoteVal) return false;
            }
            // Equal versions return false, so identical local and remote versions never trigger an
            // update.
            return false;
        }
    }
}
