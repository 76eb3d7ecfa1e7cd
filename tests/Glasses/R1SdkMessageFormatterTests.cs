using System;
using DisplayWidgetCenter;
using Newtonsoft.Json;
using Xunit;

namespace DisplayWidgetCenter.Tests.Glasses
{
    public class R1SdkMessageFormatterTests
    {
        /// <summary>The pipe formatter AirVisionR1IPCClientHelper builds: binary, strings only.</summary>
        private static H.Formatters.BinaryFormatter Hardened() =>
            new H.Formatters.BinaryFormatter { InternalFormatter = { Binder = new StringOnlySerializationBinder() } };

        [Fact]
        public void MessageRoundTripsAsJsonStringAndOtherPayloadsAreRefused()
        {
            var sent = new R1SDKMessage { CommandType = R1SDKMessageType.SetVCPFeature, VCPCode = 0x10, Value = 5, UdpPort = 4242 };
            var formatter = Hardened();

            var back = JsonConvert.DeserializeObject<R1SDKMessage>(formatter.Deserialize<string>(formatter.Serialize(JsonConvert.SerializeObject(sent))));
            Assert.Equal(sent.MessageId, back.MessageId);
            Assert.Equal((sent.CommandType, sent.VCPCode, sent.Value, sent.UdpPort), (back.CommandType, back.VCPCode, back.Value, back.UdpPort));

            // The same message as an object, not a string, is refused on the way in.
            var bytes = new H.Formatters.BinaryFormatter().Serialize(sent);
            Assert.Throws<InvalidOperationException>(() => formatter.Deserialize<object>(bytes));
        }
    }
}
