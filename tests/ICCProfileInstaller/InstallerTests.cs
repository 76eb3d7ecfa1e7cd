using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DisplayWidgetCenter.Tests.ICCProfileInstaller
{
    // The installer writes under the working directory (the system folder is "" under Mono) and
    // logs to the temp folder, so each run is a child process with its own folders.
    public class InstallerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "icc-" + Guid.NewGuid().ToString("N"));
        string Color => Path.Combine(dir, "spool", "drivers", "color");

        public void Dispose() => Directory.Delete(dir, true);

        static readonly string[] Spaces = { "AdobeRGB", "DCIP3", "DisplayP3", "Rec2020", "Rec709", "sRGB" };

        void Run(string file, string args, int exitCode = 0)
        {
            var psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false };
            psi.EnvironmentVariables["TMPDIR"] = dir;
            using (var p = Process.Start(psi)) { Assert.True(p.WaitForExit(60000)); Assert.Equal(exitCode, p.ExitCode); }
        }

        string Install(int exitCode = 0)
        {
            Run("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ICCProfileInstaller.exe") + "\" /S", exitCode);
            return File.ReadAllText(Directory.GetFiles(dir, "ICCProfileInstaller_Log_*.txt").Single());
        }

        [Fact]
        public void SilentRunCopiesAndRegistersEveryProfile()
        {
            Directory.CreateDirectory(dir);
            string log = Install();
            foreach (string s in Spaces)
            {
                byte[] icc = File.ReadAllBytes(Path.Combine(Color, $"BRIVERIA_Display_{s}.icm"));
                Assert.Equal("acsp", System.Text.Encoding.ASCII.GetString(icc, 36, 4));
                Assert.Contains($"Successfully registered ICC profile: BRIVERIA_Display_{s}.icm", log);
            }
            Assert.Contains("All ICC profiles processed successfully.", log);
        }

        [Fact]
        public void FailedRegistrationIsLoggedAndTheRestGoOn()
        {
            // The DCI-P3 copy lands on the null device, so what gets registered holds no profile;
            // the run then exits with 1, not success.
            Directory.CreateDirectory(Color);
            Run("ln", "-s /dev/null spool/drivers/color/BRIVERIA_Display_DCIP3.icm");
            string log = Install(1);
            Assert.Contains("[ERROR] Error registering ICC profile BRIVERIA_Display_DCIP3.icm", log);
            Assert.Contains("Successfully registered ICC profile: BRIVERIA_Display_sRGB.icm", log);
            Assert.Contains("One or more ICC profiles failed to process.", log);
        }
    }
}
