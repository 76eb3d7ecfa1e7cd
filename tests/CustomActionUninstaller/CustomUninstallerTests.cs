using System;
using System.Configuration.Install;
using System.IO;
using DisplayWidgetCenter.Tests.Monitor;
using Xunit;

namespace DisplayWidgetCenter.Tests.CustomActionUninstaller
{
    // Uninstall also cleans <CommonApplicationData>/BRIVERIA/DisplayWidgetCenter (C:\ProgramData on
    // Windows, /usr/share under Mono). The tests fail where a BRIVERIA folder exists there, so no
    // real data is ever removed, and they delete what they created. The tests that write there
    // run in the same collection and leave no folder behind.
    [Collection(StandInMonitor.Collection)]
    public class CustomUninstallerTests
    {
        static readonly string Briveria = ProgramDataScope.Briveria;

        // The host's part: the Windows Installer passes [TARGETDIR] as the "targetdir" parameter.
        static void RunUninstall(params string[] args) =>
            new global::CustomActionUninstaller.CustomUninstaller { Context = new InstallContext(null, args) }.Uninstall(null);

        [Fact]
        public void TargetDirLosesOnlyTheListedFolders()
        {
            Assert.False(Directory.Exists(Briveria), "uninstall would remove the real " + Briveria);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(Path.Combine(dir, "log", "sub"));
                Directory.CreateDirectory(Path.Combine(dir, "VirtualScreenSettings", "PresetWallpaper"));
                Directory.CreateDirectory(Path.Combine(dir, "Plugins"));
                File.WriteAllText(Path.Combine(dir, "app.exe"), "x");

                RunUninstall("targetdir=" + dir);

                Assert.False(Directory.Exists(Path.Combine(dir, "log")));
                Assert.False(Directory.Exists(Path.Combine(dir, "VirtualScreenSettings")));
                Assert.True(Directory.Exists(Path.Combine(dir, "Plugins")));
                Assert.True(File.Exists(Path.Combine(dir, "app.exe")));
            }
            finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
        }

        [Fact]
        public void WithoutTargetDirProgramDataPassStillRuns()
        {
            Assert.False(Directory.Exists(Briveria), "uninstall would remove the real " + Briveria);
            string product = Path.Combine(Briveria, "DisplayWidgetCenter");
            using (new ProgramDataScope())
            {
                Directory.CreateDirectory(Path.Combine(product, "Config"));
                Directory.CreateDirectory(Path.Combine(product, "Keep"));

                RunUninstall();

                Assert.False(Directory.Exists(Path.Combine(product, "Config")));
                Assert.True(Directory.Exists(Path.Combine(product, "Keep")));
            }
        }
    }
}
