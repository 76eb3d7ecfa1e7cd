// The voice agent's requests as they come over "TestPipe", read through 002's JSON layer into the
// names AiAdvisorPage.GetMessageFromIPCManager acts on (the page itself is WPF and can't run here).
using DisplayIpc;
using Xunit;

namespace DisplayWidgetCenter.Tests.AiAdvisor
{
    public class AgentMessageTests
    {
        private static T Read<T>(string type, string content) where T : BaseMessage
        {
            IPCMessage message = IPCMessage.FromJsonString($"{{\"messageType\":\"{type}\",\"content\":{content},\"sender\":\"AIAgent\",\"receiver\":\"DWC\"}}");
            Assert.Equal(type, message.MessageType.ToString());
            return Assert.IsType<T>(message.Content);
        }

        [Fact]
        public void AgentRequests_ReadAsTheNamesThePageHandles()
        {
            var ticket = Read<UserConfigMessage>("UserConfig", "{\"UserConfigMessageType\":\"Get\",\"UserConfigName\":\"ATicket\"}");
            Assert.Equal((UserConfigMessageType.Get, UserConfigName.ATicket), (ticket.UserConfigMessageType, ticket.UserConfigName));

            var config = Read<MonitorConfigMessage>("MonitorConfig", "{\"CommandType\":\"Get\",\"MonitorConfig\":\"\"}");
            Assert.Equal(MonitorConfigMessageType.Get, config.CommandType);

            var command = Read<MonitorCommandMessage>("MonitorCommand", "{\"MonitorCommandType\":\"Set\",\"MonitorCommandName\":\"Brightness\",\"MonitorCommandValue\":\"50\"}");
            Assert.Equal((MonitorCommandType.Set, "brightness"), (command.MonitorCommandType, command.MonitorCommandName.ToString().ToLower()));

            var ready = Read<EventMessage>("Event", "{\"EventType\":\"HealthCheck\",\"EventName\":\"AIAgentSetting\",\"EventData\":\"Ready\"}");
            Assert.Equal((EventMessageType.HealthCheck, EventName.AIAgentSetting), (ready.EventType, ready.EventName));

            var show = Read<UIOperationMessage>("UIOperation", "{\"UIOperation\":\"BubbleShow\",\"Parameters\":\"\"}");
            Assert.Equal(UIOperation.BubbleShow, show.UIOperation);
        }
    }
}
