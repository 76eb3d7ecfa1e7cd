/*
 * Message content carrying a monitor configuration string and a command type, serialized as
 * indented JSON with enum names.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// The content converter selects this type on a MonitorConfig property, but only when
    /// UserConfigName, EventType and MonitorCommandName, which are checked first, are absent.
    /// </summary>
    [Serializable]
    public class MonitorConfigMessage : BaseMessage
    {
        /// <summary>
        /// Get or set the type of the monitor config message.
        /// </summary>
        public MonitorConfigMessageType CommandType { get; set; }

        /// <summary>
        /// Value associated with the behavior.
        /// </summary>
        public string MonitorConfig { get; set; }

        public static MonitorConfigMessage FromJsonString(string jsonString)
        {
            return JsonSerializer.Deserialize<MonitorConfigMessage>(jsonString, GetJsonSerializerOptions());
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(this, GetJsonSerializerOptions());
        }

        /// <summary>
        /// Built fresh on each call. The string enum converter makes CommandType travel as its
        /// member name.
        /// </summary>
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
