/*
 * Points the calibration tool's HKLM install key at a new empty folder. The lookup must report the
 * tool missing until ProArtCalibration.exe exists there. After that it must succeed and expose the
 * full executable path in AppPath.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DisplayWidgetCenter.Tests.Settings
{
    /// <summary>Writes under HKLM\SOFTWARE\BRIVERIA, as the Account tests do: runs in their collection, alone.</summary>
    [Collection(nameof(Account.AccountTests))]
    public class ColorCalibrationTests
    {
        private const string InstallKey = @"SOFTWARE\BRIVERIA\BriveriaProArtCalibration";

        [Fact]
        public void TheCalibrationToolIsFoundOnlyWhereItsInstallPathHoldsTheExecutable()
        {
            // A random folder under the temp path, deleted in finally.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The try/finally is the body of the using, so the folder is deleted first and the
            // RegistryScope is disposed afterwards.
            using (new RegistryScope(Registry.LocalMachine, InstallKey))
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstallKey))
                    key.SetValue("InstallPath", folder);
                // Registered but not there: the executor offers the download.
                Assert.False(BRIVERIAProArtCalibrationHelper.GetBriveriaProArtCalibrationStatusAndAppPath());

                // An empty file is enough for the test to expect the tool to be found.
                File.WriteAllText(Path.Combine(folder, "ProArtCalibration.exe"), "");
                Assert.True(BRIVERIAProArtCalibrationHelper.GetBriveriaProArtCalibrationStatusAndAppPath());
                Assert.Equal(Path.Combine(folder, "ProArtCalibration.exe"), BRIVERIAProArtCalibrationHelper.AppPath);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
