// Helpers the tests of several parts share: each test that writes outside its own temp folder
// leaves that place as it found it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace DisplayWidgetCenter.Tests
{
    /// <summary>
    /// Leaves &lt;CommonApplicationData&gt;/BRIVERIA as a test found it: a folder that was missing is
    /// deleted, else the named files under CommonPathProvider.DWCInProgramDataFolderPath get their
    /// old text back (or go, if they were missing). Every test that writes there, and the
    /// uninstaller tests, run in the stand-in monitor's collection (Monitor.StandInMonitor), one at a time.
    /// </summary>
    internal sealed class ProgramDataScope : IDisposable
    {
        public static readonly string Briveria = Path.GetDirectoryName(CommonPathProvider.DWCInProgramDataFolderPath);
        private readonly bool existed = Directory.Exists(Briveria);
        private readonly Dictionary<string, string> files = new Dictionary<string, string>();

        public ProgramDataScope(params string[] relativePaths)
        {
            foreach (string path in relativePaths.Select(p => Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, p)))
                files[path] = File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void Dispose()
        {
            if (!existed)
            {
                if (Directory.Exists(Briveria)) Directory.Delete(Briveria, true);
                return;
            }
            foreach (var file in files)
                if (file.Value != null) File.WriteAllText(file.Key, file.Value); else File.Delete(file.Key);
        }
    }

    /// <summary>Puts a registry key's values back on dispose, or deletes the outermost key the test created.</summary>
    internal sealed class RegistryScope : IDisposable
    {
        private readonly RegistryKey hive;
        private readonly string path, created;
        private readonly Dictionary<string, (object Value, RegistryValueKind Kind)> values;

        public RegistryScope(RegistryKey hive, string path)
        {
            this.hive = hive;
            this.path = path;
            for (string p = path; p != null && !Exists(p); p = p.Contains('\\') ? p.Substring(0, p.LastIndexOf('\\')) : null)
                created = p;
            if (created == null)
                using (RegistryKey key = hive.OpenSubKey(path))
                    values = key.GetValueNames().ToDictionary(n => n, n => (key.GetValue(n, null, RegistryValueOptions.DoNotExpandEnvironmentNames), key.GetValueKind(n)));
        }

        private bool Exists(string p)
        {
            using (RegistryKey key = hive.OpenSubKey(p)) return key != null;
        }

        public void Dispose()
        {
            if (created != null)
            {
                hive.DeleteSubKeyTree(created, false);
                return;
            }
            using (RegistryKey key = hive.CreateSubKey(path))
            {
                foreach (string name in key.GetValueNames().Where(n => !values.ContainsKey(n)))
                    key.DeleteValue(name);
                foreach (var value in values)
                    key.SetValue(value.Key, value.Value.Value, value.Value.Kind);
            }
        }
    }

    internal static class TestData
    {
        /// <summary>The text of a file under tests/ (the source tree, beside the test files).</summary>
        public static string Read(string relativePath) =>
            File.ReadAllText(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(ThisFile())), relativePath));

        private static string ThisFile([CallerFilePath] string path = "") => path;
    }
}
