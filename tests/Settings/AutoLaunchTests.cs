/*
 * Switches auto-launch on and then off through AutoLaunchManager. Between the two, it reads the
 * current user's Run key directly, inside a RegistryScope on that key. The entry must end with a
 * quoted path followed by " hide", and must be gone after switching off.
 */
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
            using (new RegistryScope(Registry.CurrentUser, AutoLaunchManager.RunKeyPath))
            {
                manager.SetMeAutoStart(true);
                Assert.EndsWith("\" hide", (string)RunEntry());

                manager.SetMeAutoStart(false);
                Assert.Null(RunEntry());
            }
        }
    }
}
