// Picture modes, import/export, AI visual and app sync, run against the dxva2 stand-in
// (stubs/dxva2), which plays the monitor. GameVisualPage, GamePlusPage, EyeCarePage and
// OLEDSettingsPage are WPF pages and are followed through the code, not run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DisplayWidget.AIGameVisual;
using DisplayWidgetCenter.Tests.Monitor;
using Xunit;

namespace DisplayWidgetCenter.Tests.PictureModes
{
    public sealed class ScreensFactAttribute : FactAttribute
    {
        public ScreensFactAttribute()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT && Environment.GetEnvironmentVariable("DISPLAY") == null)
                Skip = "needs Windows Forms screens (DisplayVariables): an X display under Mono";
        }
    }

    /// <summary>Shares the stand-in monitor with tests/Monitor, so it runs in that collection.</summary>
    [Collection(StandInMonitor.Collection)]
    public class PictureModesTests
    {
        private const string Caps = "(prot(monitor)type(LCD)model(XG27AQ)vcp(10 12 14 16 18 1A 62 87 8A DC E3 E6 FD)mccs_ver(2.2))";

        private readonly VCPAPI vcpAPI = new VCPAPI();

        private static IntPtr[] OpenMonitors(int count)
        {
            IntPtr[] monitors = StandInMonitor.Open(count, Caps);
            for (int i = 0; i < count; i++)
                foreach (uint code in new uint[] { 0x10, 0x12, 0x14, 0xDC })
                    StandInMonitor.StubSetVCPFeature(i, code, 1, 100);
            return monitors;
        }

        private static uint Read(IntPtr monitor, uint code) => StandInMonitor.Read(monitor, code);

        [Fact]
        public void PictureMode_GroupReachesTheMonitor()
        {
            IntPtr monitor = OpenMonitors(1)[0];
            VCPAPI.PreviousSetMode = SplendidGroup.None;

            vcpAPI.SetGameVisualByGroup(monitor, SplendidGroup.FPS, ProductLine.Gaming, false);

            Assert.Equal(7u, Read(monitor, 0xDC));
        }

        /// <summary>
        /// An export file in the layout GetVCPDataAndModeSettingsAsJson writes (its read loop waits on
        /// MainWindow, a WPF type, so the export itself is followed through the code) goes back onto
        /// the monitor and onto a second one, as ImportDestinationWindow's choice does.
        /// </summary>
        [Fact]
        public async Task ExportFile_ImportsOntoThisAndAnotherMonitor_AndOtherFilesAreRefused()
        {
            IntPtr[] monitors = OpenMonitors(2);
            const string json = "{\"ModelName\":\"XG27AQ\",\"vcp\":{\"10\":\"33\",\"12\":\"66\"}}";
            var manager = new ImportExportManager();

            foreach (IntPtr target in monitors)
                Assert.True(await manager.ImportVCPSettingsFromDictionary(target, manager.ParseJsonAndGetValues(json, ProductLine.Gaming), ProductLine.Gaming));

            Assert.True(ImportExportDataHelper.IsExportFile(json));
            Assert.Equal((33u, 66u), (Read(monitors[0], 0x10), Read(monitors[0], 0x12)));
            Assert.Equal((33u, 66u), (Read(monitors[1], 0x10), Read(monitors[1], 0x12)));
            Assert.False(ImportExportDataHelper.IsExportFile("{\"vcp\":{\"10\":\"5\"}}"));
            Assert.False(ImportExportDataHelper.IsExportFile("not json"));
        }

        private static AIGameVisualResult Scene(string mode, double score)
        {
            var result = new AIGameVisualResult();
            if (mode != null)
                result.ClassifierResult.Add(new ImageClassifierResult { Mode = mode, Score = score });
            return result;
        }

        /// <summary>
        /// The mode writes read DisplayVariables, whose type initializer lists the screens through
        /// Windows Forms, which under Mono needs an X display (.ci/run gives it one).
        /// </summary>
        [ScreensFact]
        public void AiVisual_SwitchesAboveThreshold_KeepsBelow_RestoresDefaultWithoutAGroup()
        {
            IntPtr monitor = OpenMonitors(1)[0];
            VCPAPI.PreviousSetMode = SplendidGroup.None;
            var ai = new AISwitchHelper();
            ai.SyncTargetMonitorHandler(monitor);
            ai.SyncAiModeEnableSettings(new List<AISwitchHelper>
            {
                new AISwitchHelper(0, SplendidGroup.FPS, true, false),
                new AISwitchHelper(1, SplendidGroup.Cinema, true, true),
            });
            List<AISwitchHelper.EMA> emaList = ai.InitialEMAListToDefault();

            ai.ProcessInference(emaList, Scene("FPS", 90));            // EMA 54: under 65
            Assert.Equal(1u, Read(monitor, 0xDC));
            Assert.Equal(SplendidGroup.FPS, ai.ProcessInference(emaList, Scene("FPS", 90)));   // EMA 75.6
            Assert.Equal(7u, Read(monitor, 0xDC));
            ai.ProcessInference(emaList, Scene("FPS", 40));            // below, raw EMA still over 50: stays
            Assert.Equal(7u, Read(monitor, 0xDC));
            Assert.Equal(SplendidGroup.Cinema, ai.ProcessInference(emaList, Scene(null, 0)));
            Assert.Equal(1u, Read(monitor, 0xDC));
        }

        /// <summary>
        /// A program's saved profile brings its own mode: the import skips 0xDC, so
        /// ProfileVCPHelper sets the file's mode (Racing, 5) first. The mode write reads
        /// DisplayVariables, hence the X display.
        /// </summary>
        [ScreensFact]
        public async Task SavedProfile_PutsTheMonitorInItsModeWithItsValues()
        {
            IntPtr monitor = OpenMonitors(1)[0];    // mode 1, brightness 1
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "Race.json"), "{\"ModelName\":\"XG27AQ\",\"vcp\":{\"DC\":\"5\",\"10\":\"30\"}}");
                Assert.True(await new ProfileVCPHelper(null, folder).ApplyProfileFromDiskAsync(monitor, "Race", "XG27AQ", ProductLine.Gaming));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            Assert.Equal((5u, 30u), (Read(monitor, 0xDC), Read(monitor, 0x10)));
        }

        [Fact]
        public void AppSyncList_IsSavedAndLoadedPerMonitor()
        {
            var apps = new List<AppSyncHelper> { new AppSyncHelper(1, "Game", SplendidGroup.FPS, "game.exe", @"C:\Games\game.exe") };
            List<AppSyncHelper> loaded;
            using (new ProgramDataScope(Path.Combine("UserConfig", "DisplayAppSync.json")))
            {
                AppSyncHelper.SaveAppSyncSettings(apps, "XG27AQ", "SN1");
                loaded = AppSyncHelper.LoadAppSync("XG27AQ", "SN1");
            }

            AppSyncHelper game = loaded.Find(a => a.AppExeName == "game.exe");    // kept in its slot among empty ones
            Assert.Equal((1, SplendidGroup.FPS), (game.AppSetID, game.ModeName));
        }
    }
}
