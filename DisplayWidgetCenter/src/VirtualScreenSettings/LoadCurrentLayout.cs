/*
 * Keeps per-mode profiles (wallpaper source and selection, three toggles) and one shared Game mode
 * ratio in a versioned JSON file, plus small value types used when a mode is activated. Reads go
 * through ReadAll or ReadAdvancedSettingsDocument. Both write defaults when the file is absent,
 * migrate a file with no Version into version 1 and save it, and replace content that fails
 * parsing or validation with defaults. IOException is passed to the caller instead. Saves rebuild
 * or edit the whole document and hand the text to WriteAtomically, which writes a temporary file
 * and then swaps it in under one process-wide lock.
 */
using DisplayIpc;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DisplayWidgetCenter;
using WpfColor = System.Windows.Media.Color;
using WpfColorConverter = System.Windows.Media.ColorConverter;
using WpfBrush = System.Windows.Media.Brush;
using WpfBrushes = System.Windows.Media.Brushes;
using WpfSolidColorBrush = System.Windows.Media.SolidColorBrush;
using WinForms = System.Windows.Forms;
using WpfMouseEventArgs = System.Windows.Input.MouseEventArgs;
using Newtonsoft.Json.Linq;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// Immutable set of the three per-mode toggles; the constructor stores the flags as given,
    /// without checks.
    /// </summary>
    public sealed class AdvancedSettings
    {
        public AdvancedSettings(
            bool mouseFollowEnabled,
            bool mouseMovementEffectEnabled,
            bool lowPowerEnabled)
        {
            MouseFollowEnabled = mouseFollowEnabled;
            MouseMovementEffectEnabled = mouseMovementEffectEnabled;
            LowPowerEnabled = lowPowerEnabled;
        }

        public bool MouseFollowEnabled { get; }

        public bool MouseMovementEffectEnabled { get; }

        public bool LowPowerEnabled { get; }
    }

    /// <summary>
    /// Holds the source and selection as given; the rules for which selections go with which source
    /// are checked only on the save path, in ValidateWallpaperForSave.
    /// </summary>
    public sealed class WallpaperSettings
    {
        public WallpaperSettings(
            ModeProfileWallpaperSource source,
            string selection)
        {
            Source = source;
            Selection = selection;
        }

        public ModeProfileWallpaperSource Source { get; }

        public string Selection { get; }
    }

    /// <summary>
    /// Pairs the wallpaper and toggle settings; neither part may be null.
    /// </summary>
    public sealed class ModeProfileSnapshot
    {
        public ModeProfileSnapshot(
            WallpaperSettings wallpaper,
            AdvancedSettings advanced)
        {
            Wallpaper = wallpaper ?? throw new ArgumentNullException(nameof(wallpaper));
            Advanced = advanced ?? throw new ArgumentNullException(nameof(advanced));
        }

        public WallpaperSettings Wallpaper { get; }

        public AdvancedSettings Advanced { get; }
    }

    /// <summary>
    /// File-backed storage for the settings text; the static SyncRoot is shared by every instance,
    /// so operations on different paths also wait for each other, and each method holds the lock
    /// only for its own call.
    /// </summary>
    public sealed class PhysicalModeProfileStorage : IModeProfileStorage
    {
        private static readonly object SyncRoot = new object();
        private readonly string _filePath;

        public PhysicalModeProfileStorage(string filePath)
        {
            // Null, empty and whitespace-only paths are rejected at construction, so later calls
            // never check the path.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException(
                    "A mode profile settings path is required.",
                    nameof(filePath));
            }

            _filePath = filePath;
        }

        public bool Exists()
        {
            lock (SyncRoot)
            {
                return File.Exists(_filePath);
            }
        }

        public string ReadAllText()
        {
            lock (SyncRoot)
            {
                return File.ReadAllText(_filePath);
            }
        }

        public void WriteAtomically(string content)
        {
            lock (SyncRoot)
            {
                // GetDirectoryName yields null or empty for a bare file name, and then no
                // directory is created.
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The application-wide lock serializes repository writers. The temporary file keeps
                // the committed JSON complete if the process stops during serialization or I/O.
                var temporaryPath = _filePath + "." + Guid.NewGuid().ToString("N") + ".tmp";

                try
                {
                    // The full content goes to the uniquely named temporary file before the real
                    // file is touched.
                    File.WriteAllText(temporaryPath, content);

                    // File.Replace needs an existing destination, so the first write uses Move
                    // instead; passing null as the backup path means no backup copy is kept.
                    if (File.Exists(_filePath))
                    {
                        File.Replace(temporaryPath, _filePath, null);
                    }
                    else
                    {
                        File.Move(temporaryPath, _filePath);
                    }
                }
                finally
                {
                    // After a successful Replace or Move the temporary file is gone, so this only
                    // removes a leftover after a failure; the exception itself still propagates.
                    if (File.Exists(temporaryPath))
                    {
                        File.Delete(temporaryPath);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repository for the four mode profiles: typed reads and writes go through
    /// PersistedModeProfile and ModeProfileDocument, while the advanced-settings calls edit the raw
    /// JObject so other content in the file stays as stored.
    /// </summary>
    public sealed class ModeProfileRepository : IModeProfileRepository
    {
        /// <summary>
        /// Serialized shape of one profile; WallpaperSource is written as the enum member name,
        /// which is the string form ValidateWallpaperProfile requires when reading it back.
        /// </summary>
        private sealed class PersistedModeProfile
        {
            [JsonConverter(
                typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public ModeProfileWallpaperSource WallpaperSource { get; set; }

            public string WallpaperSelection { get; set; }

            public bool MouseFollowEnabled { get; set; }

            /// <summary>
            /// Defaults to true for newly created instances; a stored file must still contain this
            /// property, because validation requires it.
            /// </summary>
            public bool MouseMovementEffectEnabled { get; set; } = true;

            public bool LowPowerEnabled { get; set; }
        }

        /// <summary>
        /// Root JSON document; Json.NET writes the enum dictionary keys by member name, which
        /// matches the mode.ToString() lookups in validation and GetProfile.
        /// </summary>
        private sealed class ModeProfileDocument
        {
            public int Version { get; set; }

            public string GameModeRatio { get; set; } = "32:9";

            public System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile> Profiles { get; set; }
        }

        /// <summary>
        /// The only version accepted on read; a file without Version is treated as the legacy flat
        /// format and migrated.
        /// </summary>
        private const int CurrentVersion = 1;
        private const string DefaultGameModeRatio = "32:9";

        private readonly IModeProfileStorage _storage;
        private readonly IModeProfileLog _log;
        private readonly IWallpaperLibraryAssetResolver _wallpaperLibrary;

        /// <summary>
        /// storage is not null-checked; a null log becomes a no-op logger, and a null
        /// wallpaperLibrary skips the readability checks so only reference syntax is validated.
        /// </summary>
        public ModeProfileRepository(
            IModeProfileStorage storage,
            IModeProfileLog log = null,
            IWallpaperLibraryAssetResolver wallpaperLibrary = null)
        {
            _storage = storage;
            _log = log ?? NullModeProfileLog.Instance;
            _wallpaperLibrary = wallpaperLibrary;
        }

        private System.Collections.Generic.IReadOnlyDictionary<ModeProfileMode, PersistedModeProfile> ReadAll(
            bool repairWallpaperReferences)
        {
            return ReadAll(repairWallpaperReferences, out _);
        }

        /// <summary>
        /// Returns all four profiles and reports the ratio that was read or written in the same
        /// pass, so callers can write it back unchanged.
        /// </summary>
        private System.Collections.Generic.IReadOnlyDictionary<ModeProfileMode, PersistedModeProfile> ReadAll(
            bool repairWallpaperReferences,
            out string gameModeRatio)
        {
            // An absent file is not an error: defaults are written and returned.
            if (!_storage.Exists())
            {
                return CreateAndPersistDefaultProfiles(out gameModeRatio);
            }

            try
            {
                return LoadExistingSettings(repairWallpaperReferences, out gameModeRatio);
            }
            catch (Exception exception) when (!(exception is IOException))
            {
                _log.Warning("Mode profile settings are malformed. Replacing them with defaults.", exception);
                return CreateAndPersistDefaultProfiles(out gameModeRatio);
            }
        }

        public WallpaperSettings LoadWallpaper(ModeProfileMode mode)
        {
            // Reading with repair on may rewrite the file; the indexer cannot miss, because every
            // returned dictionary holds all four modes.
            var profile = ReadAll(true)[mode];
            return new WallpaperSettings(profile.WallpaperSource, profile.WallpaperSelection);
        }

        public AdvancedSettings LoadAdvanced(ModeProfileMode mode)
        {
            // Validates only the boolean fields, so a file with bad wallpaper data still yields
            // these toggles; Value<bool> is safe because RequireBoolean has checked each token.
            var settings = GetProfile(ReadAdvancedSettingsDocument(), mode);

            return new AdvancedSettings(
                settings["MouseFollowEnabled"].Value<bool>(),
                settings["MouseMovementEffectEnabled"].Value<bool>(),
                settings["LowPowerEnabled"].Value<bool>());
        }

        public ModeProfileSnapshot LoadProfileForActivation(ModeProfileMode mode)
        {
            // Both halves of the snapshot come from a single read, so wallpaper and toggles
            // reflect the same file state.
            var profile = ReadAll(true)[mode];

            return new ModeProfileSnapshot(
                new WallpaperSettings(
                    profile.WallpaperSource,
                    profile.WallpaperSelection),
                new AdvancedSettings(
                    profile.MouseFollowEnabled,
                    profile.MouseMovementEffectEnabled,
                    profile.LowPowerEnabled));
        }

        public void SaveWallpaper(
            ModeProfileMode mode,
            ModeProfileWallpaperSource source,
            string selection)
        {
            // Validation runs first, so rejected input never causes a read or write.
            ValidateWallpaperForSave(source, selection);

            string gameModeRatio;
            var profiles = new System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile>();
            // Reads without repair, so other modes' custom references are written back unchanged;
            // each profile is cloned into a new dictionary before one entry is changed.
            foreach (var entry in ReadAll(false, out gameModeRatio))
            {
                profiles.Add(entry.Key, CloneProfile(entry.Value));
            }

            var profile = profiles[mode];
            profile.WallpaperSource = source;
            profile.WallpaperSelection = selection;

            // Writes the ratio captured by the same ReadAll call, keeping it as it was.
            PersistProfiles(profiles, gameModeRatio);
        }

        public void SaveAdvanced(
            ModeProfileMode mode,
            bool mouseFollowEnabled,
            bool mouseMovementEffectEnabled,
            bool lowPowerEnabled)
        {
            // Edits the validated JObject in place and writes it back whole, so the wallpaper
            // fields and any other properties are saved exactly as they were read.
            var document = ReadAdvancedSettingsDocument();
            var profile = GetProfile(document, mode);
            profile["MouseFollowEnabled"] = mouseFollowEnabled;
            profile["MouseMovementEffectEnabled"] = mouseMovementEffectEnabled;
            profile["LowPowerEnabled"] = lowPowerEnabled;

            _storage.WriteAtomically(document.ToString(Formatting.Indented));
        }

        /// <summary>
        /// Turns off every Custom wallpaper that points at the given asset; the name must be a
        /// valid library reference, and the match ignores case, so a stored "Sky.PNG" matches
        /// "sky.png".
        /// </summary>
        public void ResetCustomWallpaperReferences(string assetFileName)
        {
            if (!WallpaperLibrary.IsValidAssetReference(assetFileName))
            {
                throw new ArgumentException(
                    "Wallpaper asset references must be library-relative filenames.",
                    nameof(assetFileName));
            }

            var profiles = new System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile>();
            var modified = false;

            foreach (var entry in ReadAll(true))
            {
                var profile = CloneProfile(entry.Value);
                if (profile.WallpaperSource == ModeProfileWallpaperSource.Custom &&
                    string.Equals(
                        profile.WallpaperSelection,
                        assetFileName,
                        StringComparison.OrdinalIgnoreCase))
                {
                    SetWallpaperOff(profile);
                    modified = true;
                }

                profiles.Add(entry.Key, profile);
            }

            // Nothing is written when no profile referenced the asset.
            if (modified)
            {
                // The ratio comes from GetGameModeRatio, which reads the file again rather than
                // reusing the read above.
                PersistProfiles(profiles, GetGameModeRatio());
            }
        }

        /// <summary>
        /// Reads only the ratio from the raw JSON, with no version or profile validation; any
        /// failure, including IOException, falls back to "32:9" without writing anything.
        /// </summary>
        internal string GetGameModeRatio()
        {
            if (!_storage.Exists())
            {
                return DefaultGameModeRatio;
            }

            try
            {
                var settings = JObject.Parse(_storage.ReadAllText());
                var stored = (string)settings["GameModeRatio"];
                return NormalizeGameModeRatio(stored);
            }
            catch (Exception exception)
            {
                _log.Warning("Failed to read the compatible Game mode ratio. Using the default.", exception);
                return DefaultGameModeRatio;
            }
        }

        internal void SaveGameModeRatio(string ratio)
        {
            // Preserve mode profiles while replacing the ratio through the same schema path.
            var profiles = new System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile>();
            foreach (var entry in ReadAll(true))
            {
                profiles.Add(entry.Key, CloneProfile(entry.Value));
            }

            // The ratio is normalized before saving, so "48:9" is kept while "21:9" is stored as
            // "32:9".
            var document = new ModeProfileDocument
            {
                Version = CurrentVersion,
                GameModeRatio = NormalizeGameModeRatio(ratio),
                Profiles = profiles
            };

            _storage.WriteAtomically(JsonConvert.SerializeObject(document, Formatting.Indented));
        }

        /// <summary>
        /// The defaults are on disk before they are returned, so the next read finds a valid
        /// version 1 file.
        /// </summary>
        private System.Collections.Generic.IReadOnlyDictionary<ModeProfileMode, PersistedModeProfile> CreateAndPersistDefaultProfiles(
            out string gameModeRatio)
        {
            var document = CreateDefaultDocument();
            PersistDocument(document);
            gameModeRatio = document.GameModeRatio;
            return document.Profiles;
        }

        private System.Collections.Generic.IReadOnlyDictionary<ModeProfileMode, PersistedModeProfile> LoadExistingSettings(
            bool repairWallpaperReferences,
            out string gameModeRatio)
        {
            var settings = JObject.Parse(_storage.ReadAllText());
            var versionToken = settings["Version"];

            // No Version token means the legacy format; it is migrated and saved at once, and no
            // wallpaper repair is needed because migrated profiles all start with wallpaper Off.
            if (versionToken == null)
            {
                var migratedDocument = CreateMigratedDocument(settings);
                PersistDocument(migratedDocument);
                gameModeRatio = migratedDocument.GameModeRatio;
                return migratedDocument.Profiles;
            }

            // Version must be the integer 1; a string "1" or a 2 throws here, and ReadAll then
            // replaces the file with defaults.
            if (versionToken.Type != JTokenType.Integer ||
                versionToken.Value<int>() != CurrentVersion)
            {
                throw new InvalidDataException("Unsupported mode profile settings version.");
            }

            // Full validation, wallpaper included, runs on the JObject before ToObject, so
            // deserialization sees only well-typed values.
            ValidateCurrentDocument(settings, true);
            var document = settings.ToObject<ModeProfileDocument>();
            // Repair mutates the deserialized profiles in place, and the file is rewritten only
            // when at least one reference was reset.
            if (repairWallpaperReferences && RepairInvalidCustomWallpaperReferences(document.Profiles))
            {
                PersistProfiles(document.Profiles, document.GameModeRatio);
            }

            gameModeRatio = document.GameModeRatio;
            return document.Profiles;
        }

        /// <summary>
        /// Same decision path as ReadAll, but it returns the JObject and checks only the boolean
        /// fields, leaving wallpaper values untouched.
        /// </summary>
        private JObject ReadAdvancedSettingsDocument()
        {
            if (!_storage.Exists())
            {
                return CreateAndPersistDefaultSettingsDocument();
            }

            try
            {
                var settings = JObject.Parse(_storage.ReadAllText());
                var versionToken = settings["Version"];
                if (versionToken == null)
                {
                    // PersistDocument returns the parsed form of exactly the text it wrote, so the
                    // caller edits what is on disk.
                    return PersistDocument(CreateMigratedDocument(settings));
                }

                if (versionToken.Type != JTokenType.Integer ||
                    versionToken.Value<int>() != CurrentVersion)
                {
                    throw new InvalidDataException("Unsupported mode profile settings version.");
                }

                ValidateCurrentDocument(settings, false);
                return settings;
            }
            catch (Exception exception) when (!(exception is IOException))
            {
                _log.Warning("Mode profile settings are malformed. Replacing them with defaults.", exception);
                return CreateAndPersistDefaultSettingsDocument();
            }
        }

        /// <summary>
        /// Rules for a save: the source must be a defined member; Off takes only a null selection
        /// (an empty string is rejected too); any other source needs non-whitespace text; Custom
        /// must also pass the library syntax check and, when a resolver is present, be readable.
        /// </summary>
        private void ValidateWallpaperForSave(
            ModeProfileWallpaperSource source,
            string selection)
        {
            if (!Enum.IsDefined(typeof(ModeProfileWallpaperSource), source))
            {
                throw new ArgumentOutOfRangeException(
                    nameof(source),
                    source,
                    "Wallpaper source is not supported.");
            }

            if (source == ModeProfileWallpaperSource.Off)
            {
                if (selection != null)
                {
                    throw new ArgumentException("Wallpaper Off cannot have a selection.", nameof(selection));
                }

                return;
            }

            if (string.IsNullOrWhiteSpace(selection))
            {
                throw new ArgumentException("Preset and Custom wallpapers require a selection.", nameof(selection));
            }

            if (source != ModeProfileWallpaperSource.Custom)
            {
                return;
            }

            if (!WallpaperLibrary.IsValidAssetReference(selection))
            {
                throw new ArgumentException(
                    "Custom wallpaper selections must be library-relative filenames.",
                    nameof(selection));
            }

            if (_wallpaperLibrary != null && !_wallpaperLibrary.IsReadable(selection))
            {
                throw new System.IO.FileNotFoundException(
                    "The custom wallpaper asset is missing or unreadable.",
                    selection);
            }
        }

        /// <summary>
        /// Resets Custom profiles whose selection fails the syntax check or, with a resolver
        /// present, cannot be read; other sources are skipped, and the return value says whether
        /// anything changed.
        /// </summary>
        private bool RepairInvalidCustomWallpaperReferences(
            System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile> profiles)
        {
            var modified = false;

            foreach (var entry in profiles)
            {
                var profile = entry.Value;
                if (profile.WallpaperSource != ModeProfileWallpaperSource.Custom)
                {
                    continue;
                }

                var invalidSyntax = !WallpaperLibrary.IsValidAssetReference(
                    profile.WallpaperSelection);
                var unreadable = _wallpaperLibrary != null &&
                    !_wallpaperLibrary.IsReadable(profile.WallpaperSelection);

                if (invalidSyntax || unreadable)
                {
                    // A null selection is logged as "<empty>"; the log call passes no exception.
                    _log.Warning(
                        "Resetting unreadable custom wallpaper reference to Off. Mode: " +
                        entry.Key + ", asset: " +
                        (profile.WallpaperSelection ?? "<empty>"),
                        null);
                    SetWallpaperOff(profile);
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Every typed write goes through here, stamping CurrentVersion and normalizing the ratio.
        /// </summary>
        private void PersistProfiles(
            System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile> profiles,
            string gameModeRatio)
        {
            var document = new ModeProfileDocument
            {
                Version = CurrentVersion,
                GameModeRatio = NormalizeGameModeRatio(gameModeRatio),
                Profiles = profiles
            };

            _storage.WriteAtomically(JsonConvert.SerializeObject(document, Formatting.Indented));
        }

        /// <summary>
        /// Off and a null selection are set together, matching the pairing ValidateWallpaperForSave
        /// enforces.
        /// </summary>
        private static void SetWallpaperOff(PersistedModeProfile profile)
        {
            profile.WallpaperSource = ModeProfileWallpaperSource.Off;
            profile.WallpaperSelection = null;
        }

        /// <summary>
        /// Checks structure and types only; the ratio must be stored already in normalized form, so
        /// "16:9" passes while "21:9" (normalized to "32:9") fails.
        /// </summary>
        private static void ValidateCurrentDocument(
            JObject settings,
            bool validateWallpaper)
        {
            var ratioToken = settings["GameModeRatio"];
            if (ratioToken == null ||
                ratioToken.Type != JTokenType.String ||
                !string.Equals(
                    (string)ratioToken,
                    NormalizeGameModeRatio((string)ratioToken),
                    StringComparison.Ordinal))
            {
                throw new InvalidDataException("Mode profile settings contain an invalid Game mode ratio.");
            }

            var profilesObject = settings["Profiles"] as JObject;
            // Exactly four properties are required; an extra entry alongside a missing mode still
            // fails, at the name lookup below.
            if (profilesObject == null || profilesObject.Count != 4)
            {
                throw new InvalidDataException("Mode profile settings do not contain all profiles.");
            }

            foreach (var mode in GetProfileModes())
            {
                var profile = profilesObject[mode.ToString()] as JObject;
                if (profile == null)
                {
                    throw new InvalidDataException("Mode profile settings are missing profile: " + mode);
                }

                ValidateAdvancedProfile(mode, profile);
                if (validateWallpaper)
                {
                    ValidateWallpaperProfile(mode, profile);
                }
            }
        }

        /// <summary>
        /// Enum.TryParse also accepts numeric strings such as "7", so IsDefined rejects numbers
        /// with no member; with case-sensitive parsing, "custom" fails. Whether the selection fits
        /// the source is not checked here.
        /// </summary>
        private static void ValidateWallpaperProfile(
            ModeProfileMode mode,
            JObject profile)
        {
            var sourceToken = profile["WallpaperSource"];
            if (sourceToken == null ||
                sourceToken.Type != JTokenType.String ||
                !Enum.TryParse((string)sourceToken, false, out ModeProfileWallpaperSource source) ||
                !Enum.IsDefined(typeof(ModeProfileWallpaperSource), source))
            {
                throw new InvalidDataException(
                    "Mode profile settings contain an invalid Wallpaper source for: " + mode);
            }

            var selectionToken = profile["WallpaperSelection"];
            // The property must exist, but it may be a JSON null, which is how Off profiles are
            // stored.
            if (selectionToken == null ||
                (selectionToken.Type != JTokenType.String && selectionToken.Type != JTokenType.Null))
            {
                throw new InvalidDataException(
                    "Mode profile settings contain an invalid Wallpaper selection for: " + mode);
            }
        }

        private static void ValidateAdvancedProfile(
            ModeProfileMode mode,
            JObject profile)
        {
            RequireBoolean(profile, "MouseFollowEnabled", mode);
            RequireBoolean(profile, "MouseMovementEffectEnabled", mode);
            RequireBoolean(profile, "LowPowerEnabled", mode);
        }

        /// <summary>
        /// Direct casts with no checks; callers pass only documents that have passed validation or
        /// were just created.
        /// </summary>
        private static JObject GetProfile(JObject settings, ModeProfileMode mode)
        {
            return (JObject)settings["Profiles"][mode.ToString()];
        }

        private static void RequireBoolean(
            JObject profile,
            string propertyName,
            ModeProfileMode mode)
        {
            var value = profile[propertyName];
            if (value == null || value.Type != JTokenType.Boolean)
            {
                throw new InvalidDataException(
                    "Mode profile settings contain an invalid " + propertyName +
                    " value for: " + mode);
            }
        }

        /// <summary>
        /// The fixed set of modes that every document must contain.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ModeProfileMode> GetProfileModes()
        {
            yield return ModeProfileMode.Work;
            yield return ModeProfileMode.Game;
            yield return ModeProfileMode.Custom1;
            yield return ModeProfileMode.Custom2;
        }

        /// <summary>
        /// Copies all five fields; the strings are immutable, so the copy shares nothing that can
        /// be changed.
        /// </summary>
        private static PersistedModeProfile CloneProfile(PersistedModeProfile profile)
        {
            return new PersistedModeProfile
            {
                WallpaperSource = profile.WallpaperSource,
                WallpaperSelection = profile.WallpaperSelection,
                MouseFollowEnabled = profile.MouseFollowEnabled,
                MouseMovementEffectEnabled = profile.MouseMovementEffectEnabled,
                LowPowerEnabled = profile.LowPowerEnabled
            };
        }

        /// <summary>
        /// The legacy file calls the movement-effect flag "MouseMoveEffectEnabled"; both legacy
        /// flags apply to all four profiles, while the wallpaper and LowPowerEnabled keep their
        /// defaults.
        /// </summary>
        private static ModeProfileDocument CreateMigratedDocument(JObject legacySettings)
        {
            var mouseFollowEnabled = ReadLegacyBoolean(legacySettings, "MouseFollowEnabled", false);
            var mouseMovementEffectEnabled = ReadLegacyBoolean(
                legacySettings,
                "MouseMoveEffectEnabled",
                true);
            var gameModeRatio = NormalizeGameModeRatio((string)legacySettings["GameModeRatio"]);
            var profiles = CreateDefaultProfiles();

            foreach (var profile in profiles.Values)
            {
                profile.MouseFollowEnabled = mouseFollowEnabled;
                profile.MouseMovementEffectEnabled = mouseMovementEffectEnabled;
            }

            return new ModeProfileDocument
            {
                Version = CurrentVersion,
                GameModeRatio = gameModeRatio,
                Profiles = profiles
            };
        }

        private static ModeProfileDocument CreateDefaultDocument()
        {
            return new ModeProfileDocument
            {
                Version = CurrentVersion,
                GameModeRatio = DefaultGameModeRatio,
                Profiles = CreateDefaultProfiles()
            };
        }

        private JObject CreateAndPersistDefaultSettingsDocument()
        {
            return PersistDocument(CreateDefaultDocument());
        }

        /// <summary>
        /// Serializes once, writes that text, and parses the same text, so the returned JObject
        /// matches the file byte for byte.
        /// </summary>
        private JObject PersistDocument(ModeProfileDocument document)
        {
            var json = JsonConvert.SerializeObject(document, Formatting.Indented);
            _storage.WriteAtomically(json);
            return JObject.Parse(json);
        }

        /// <summary>
        /// Only a real JSON boolean is used; a missing property or a string "true" gives the
        /// default.
        /// </summary>
        private static bool ReadLegacyBoolean(
            JObject settings,
            string propertyName,
            bool defaultValue)
        {
            var value = settings[propertyName];
            if (value == null || value.Type != JTokenType.Boolean)
            {
                return defaultValue;
            }

            return value.Value<bool>();
        }

        /// <summary>
        /// Maps any casing of "16:9" or "48:9" to its canonical form; null and every other value
        /// become "32:9".
        /// </summary>
        private static string NormalizeGameModeRatio(string ratio)
        {
            if (string.Equals(ratio, "16:9", StringComparison.OrdinalIgnoreCase))
            {
                return "16:9";
            }

            if (string.Equals(ratio, "48:9", StringComparison.OrdinalIgnoreCase))
            {
                return "48:9";
            }

            return DefaultGameModeRatio;
        }

        /// <summary>
        /// Each mode gets its own instance, so changing one profile never affects another.
        /// </summary>
        private static System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile> CreateDefaultProfiles()
        {
            return new System.Collections.Generic.Dictionary<ModeProfileMode, PersistedModeProfile>
            {
                { ModeProfileMode.Work, CreateDefaultProfile() },
                { ModeProfileMode.Game, CreateDefaultProfile() },
                { ModeProfileMode.Custom1, CreateDefaultProfile() },
                { ModeProfileMode.Custom2, CreateDefaultProfile() }
            };
        }

        private static PersistedModeProfile CreateDefaultProfile()
        {
            return new PersistedModeProfile
            {
                WallpaperSource = ModeProfileWallpaperSource.Off,
                WallpaperSelection = null,
                MouseFollowEnabled = false,
                MouseMovementEffectEnabled = true,
                LowPowerEnabled = false
            };
        }

        private sealed class NullModeProfileLog : IModeProfileLog
        {
            public static readonly NullModeProfileLog Instance = new NullModeProfileLog();

            public void Warning(string message, Exception exception)
            {
            }
        }
    }

    /// <summary>
    /// Carries what a mode switch needs; the layout text must not be blank and the profile must not
    /// be null, while the widget placement and both ownership callbacks are optional.
    /// </summary>
    internal sealed class ModeActivationRequest
    {
        private readonly Func<System.Threading.Tasks.Task> _ownershipTransition;
        private readonly Func<System.Threading.Tasks.Task> _ownershipCompensation;

        public ModeActivationRequest(
            ModeProfileMode mode,
            string layoutJson,
            ModeProfileSnapshot profile,
            PerformanceWidgetPlacement performanceWidget = null,
            Func<System.Threading.Tasks.Task> ownershipTransition = null,
            Func<System.Threading.Tasks.Task> ownershipCompensation = null)
        {
            if (string.IsNullOrWhiteSpace(layoutJson))
            {
                throw new ArgumentException("A virtual screen layout is required.", nameof(layoutJson));
            }

            Mode = mode;
            LayoutJson = layoutJson;
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            PerformanceWidget = performanceWidget;
            _ownershipTransition = ownershipTransition;
            _ownershipCompensation = ownershipCompensation;
        }

        public ModeProfileMode Mode { get; }

        public string LayoutJson { get; }

        public ModeProfileSnapshot Profile { get; }

        public PerformanceWidgetPlacement PerformanceWidget { get; }

        public System.Threading.Tasks.Task ApplyOwnershipTransitionAsync()
        {
            // The ?? returns a completed task both when no callback was given and when the
            // callback returns null.
            return _ownershipTransition?.Invoke() ?? System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Tells the caller whether a compensation callback was supplied; without one,
        /// CompensateOwnershipTransitionAsync just completes.
        /// </summary>
        public bool HasOwnershipCompensation => _ownershipCompensation != null;

        public System.Threading.Tasks.Task CompensateOwnershipTransitionAsync()
        {
            return _ownershipCompensation?.Invoke() ?? System.Threading.Tasks.Task.CompletedTask;
        }
    }

    /// <summary>
    /// Record of applied runtime state; the nullable members allow a value to be absent, and only
    /// code in this assembly can set them.
    /// </summary>
    internal sealed class ModeRuntimeSnapshot
    {
        public AppliedMode AppliedMode { get; internal set; }

        public string LayoutJson { get; internal set; }

        public ModeProfileWallpaperSource? WallpaperSource { get; internal set; }

        public string WallpaperSelection { get; internal set; }

        public bool? MouseFollowEnabled { get; internal set; }

        public bool? MouseMovementEffectEnabled { get; internal set; }

        public bool? LowPowerEnabled { get; internal set; }
    }

    internal sealed class ModeActivationResult
    {
        /// <summary>
        /// The private constructor makes these two shared instances the only ones, so Failed and
        /// Success can also be compared by reference.
        /// </summary>
        public static readonly ModeActivationResult Failed = new ModeActivationResult(false);
        public static readonly ModeActivationResult Success = new ModeActivationResult(true);

        private ModeActivationResult(bool succeeded)
        {
            Succeeded = succeeded;
        }

        public bool Succeeded { get; }
    }
}
