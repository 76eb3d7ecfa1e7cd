/*
 * Checks that IPCMessage turns each content kind into JSON and parses it back into the same
 * content class, and that a UIOperation is read from its wire name and written back under that
 * name. Both checks compare whole ToString texts.
 */
using DisplayIpc;
using Xunit;

namespace DisplayWidgetCenter.Tests.DisplayIpc
{
    public class MessageJsonTests
    {
        // Each kind goes through the envelope's converter, which picks the type by its marker property.
        [Fact]
        public void EachMessageKindRoundTripsThroughTheEnvelope()
        {
            // One sample per message kind, each paired with the MessageType the envelope declares
            // for it.
            var messages = new (MessageType, BaseMessage)[]
            {
                (MessageType.UserConfig, new UserConfigMessage { UserConfigMessageType = UserConfigMessageType.Set, UserConfigName = UserConfigName.Locale, UserConfigValue = "de-DE" }),
                (MessageType.MonitorConfig, new MonitorConfigMessage { CommandType = MonitorConfigMessageType.Set, MonitorConfig = "{\"Model\":\"M1\"}" }),
                (MessageType.MonitorCommand, new MonitorCommandMessage { MonitorCommandType = MonitorCommandType.Response, MonitorCommandName = MonitorCommandName.Contrast, MonitorCommandValue = "50" }),
                (MessageType.Event, new EventMessage { EventType = EventMessageType.ErrorEvent, EventName = EventName.StopAIAgent, EventData = "gone" }),
                (MessageType.UIOperation, new UIOperationMessage { UIOperation = UIOperation.ShowAIMessage, Parameters = "{\"text\":\"hi\"}", UIContext = UIContext.QA }),
                (MessageType.UserMessage, new UserMessage { Message = "brighter please" }),
            };
            foreach (var (type, content) in messages)
            {
                var sent = new IPCMessage { MessageType = type, Content = content, Sender = "AIAgent", Receiver = "DWC" };

                var received = IPCMessage.FromJsonString(sent.ToString());

                // The class is checked apart from the text, since matching JSON alone would not
                // show which content class the parser built.
                Assert.IsType(content.GetType(), received.Content);
                // Comparing the two ToString texts covers every field ToString writes, with no
                // per-kind assertions.
                Assert.Equal(sent.ToString(), received.ToString());
            }
        }

        // A peer names the operation by the wire name declared on the enum member.
        [Fact]
        public void UIOperationTravelsByItsDeclaredWireName()
        {
            var received = IPCMessage.FromJsonString("{\"messageType\":\"UIOperation\",\"content\":{\"UIOperation\":\"show_ai_message\",\"Parameters\":\"{}\"},\"sender\":\"AIAgent\"}");

            Assert.Equal(UIOperation.ShowAIMessage, ((UIOperationMessage)received.Content).UIOperation);
            // The space after the colon matches ToString's formatted output, and the enum is
            // written as its wire name, not the member name.
            Assert.Contains("\"UIOperation\": \"show_ai_message\"", received.ToString());
        }
    }
}
