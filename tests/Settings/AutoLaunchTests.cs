using Microsoft.Win32;
using Xunit;

namespace DisplayWidgetCenter.Tests.Settings
{
    public class AutoLaunchTests
    {
        private static object RunEntry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AutoLaunchManager.RunKeyPath))
                return key?.GetValue(AutoLaunchManager.EntryName);
        }

        [Fact]
        public void AutoLaunchOnWritesTheHiddenStartEntryAndOffRemovesIt()
        {
            var manager = new AutoLaunchManager();

            manager.SetMeAutoStart(true);
            Assert.EndsWith("\" hide", (string)RunEntry());

            manager.SetMeAutoStart(false);
            Assert.Null(RunEntry());
        }
    }
}
