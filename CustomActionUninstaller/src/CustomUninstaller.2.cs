/*
 * Removes a fixed set of leftover folders on uninstall, first under the install directory passed
 * in the "targetdir" parameter, then under a product folder in the machine-wide common application
 * data. Uninstall runs the base uninstall first, then sends each folder path through
 * TryDeleteDirectory, which absorbs its own errors so one locked folder does not stop the rest.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace CustomActionUninstaller
{
    [RunInstaller(true)]
    public class CustomUninstaller : Installer
    {
        private IContainer components = null;

        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // If the base uninstall throws, the outer catch skips all folder cleanup.
                base.Uninstall(savedState);

                // "HotKey" and "hotkey" match on a case-insensitive file system, so the second is
                // skipped by the Exists check once the first is gone.
                var foldersToDelete = new[] { "AIEngine", "EBWebView", "ColorReport", "HotKey", "log", "UserConfig", "VcpCache", "SmartVoiceControl", "Config", "hotkey" };

                // 1. Uninstall Directory (Install Path)
                string targetDir = Context.Parameters["targetdir"];
                // When "targetdir" is missing or empty, only this step is skipped and the
                // common-data cleanup still runs.
                if (!string.IsNullOrEmpty(targetDir) && Directory.Exists(targetDir))
                {
                    foreach (var folder in foldersToDelete)
                    {
                        TryDeleteDirectory(Path.Combine(targetDir, folder));
                    }
                }

                // 2. Uninstall ProgramData Directory
                // Common path for BRIVERIA products: C:\ProgramData\BRIVERIA\[Product Name]
                string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string briveriaProgramDataDir = Path.Combine(commonAppData, "BRIVERIA", "DisplayWidgetCenter");

                foreach (var folder in foldersToDelete)
                {
                    TryDeleteDirectory(Path.Combine(briveriaProgramDataDir, folder));
                }
            }
            catch (Exception)
            {
                // Silently ignore errors during custom uninstall cleanup
            }
        }

        private void TryDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // Recursive deletion is needed because a non-empty folder would otherwise
                    // throw.
                    Directory.Delete(path, true);
                }
            }
            catch
            {
                // Ignore locked files or access issues
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
