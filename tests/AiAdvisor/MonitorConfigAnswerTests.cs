// What AiAdvisorPage answers the agent from CapabilityConfigManager: the model's configuration JSON
// for a MonitorConfig request, and the VCP value for a MonitorCommand's text value. Needs
// CapabilityConfigManager as built.
using DisplayIpc;
using Xunit;

namespace DisplayWidgetCenter.Tests.AiAdvisor
{
    public class MonitorConfigAnswerTests
    {
        [Fact]
        public void MonitorConfigAndCommand_AreAnsweredFromTheModelsConfiguration()
        {
            var entry = new CapabilityConfigManager { ModelName = "XG27AQ", Brightness = "0-100" };
            CapabilityConfigManager.AllCapConfigList.Add(entry);
            try
            {
                Assert.Contains("\"Brightness\": \"0-100\"", CapabilityConfigManager.GetCapConfigStringByModelName("XG27AQ"));
                Assert.Null(CapabilityConfigManager.GetCapConfigStringByModelName("VG249Q"));
                // The page passes the command's name as text, as 002 names it.
                Assert.Equal(50u, entry.ParseStringValueToVCPUint("XG27AQ", MonitorCommandName.Brightness.ToString(), "50"));
            }
            finally
            {
                CapabilityConfigManager.AllCapConfigList.Remove(entry);
            }
        }

        [Fact]
        public void Rotation_ReadsBackAsTheAngleItWasSetTo()
        {
            var entry = new CapabilityConfigManager();
            foreach (string angle in new[] { "0", "90", "180", "270" })
            {
                uint raw = entry.ParseStringValueToVCPUint("XG27AQ", "Rotation", angle);
                Assert.Equal(angle, entry.ParseVCPUintToStringValue("XG27AQ", "Rotation", raw, 0));
            }
        }
    }
}
