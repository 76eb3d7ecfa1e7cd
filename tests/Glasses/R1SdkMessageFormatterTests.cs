using System;
using System.Reflection;
using DisplayWidgetCenter;
using Xunit;

namespace DisplayWidgetCenter.Tests.Glasses
{
    public class R1SdkMessageFormatterTests
    {
        [Fact]
        public void PayloadsOtherThanStringsAreRefused()
        {
            // The formatter AirVisionR1IPCClientHelper gives its pipe client.
            var formatter = (H.Formatters.IFormatter)typeof(AirVisionR1IPCClientHelper)
                .GetMethod("CreateHardenedFormatter", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            var sent = new R1SDKMessage { CommandType = R1SDKMessageType.SetVCPFeature, VCPCode = 0x10, Value = 5, UdpPort = 4242 };

            // A message as an object, not as its JSON string, is refused on the way in.
            var bytes = new H.Formatters.BinaryFormatter().Serialize(sent);
            Assert.Throws<InvalidOperationException>(() => formatter.Deserialize<object>(bytes));
        }
    }
}
