/*
 * Message content describing a monitor command as a type, a name and a string value, serialized as
 * indented JSON with enums written as their names.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// Inside an IPCMessage, the content converter recognises this type by its MonitorCommandName
    /// property, which it checks after UserConfigName and EventType.
    /// </summary>
    [Serializable]
    public class MonitorCommandMessage : BaseMessage
    {
        /// <summary>
        /// Behavior part of the message.
        /// </summary>
        public MonitorCommandType MonitorCommandType { get; set; }
        /// <summary>
        /// Action part of the message.
        /// </summary>
        public MonitorCommandName MonitorCommandName { get; set; }
        /// <summary>
        /// Value associated with the behavior.
        /// </summary>
        public string MonitorCommandValue { get; set; }

        /// <summary>
        /// Deserializes straight to this type without going through the content converter.
        /// </summary>
        public static MonitorCommandMessage FromJsonString(string jsonString)
        {
            return JsonSerializer.Deserialize<MonitorCommandMessage>(jsonString, GetJsonSerializerOptions());
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(this, GetJsonSerializerOptions());
        }

        private static JsonSerializerOptions GetJsonSerializerOptions()
        {
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Converters = { new JsonStringEnumConverter() }
            };
            return options;
        }
    }
}
