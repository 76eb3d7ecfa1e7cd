using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// Its marker for BaseMessageConverter is the EventType property. Registration and shutdown
    /// requests are both carried as events.
    /// </summary>
    [Serializable]
    public class EventMessage : BaseMessage
    {
        /// <summary>
        /// Category of event (e.g., general or error).
        /// </summary>
        public EventMessageType EventType { get; set; }

        /// <summary>
        /// The specific event that occurred.
        /// </summary>
        public EventName EventName { get; set; }

        /// <summary>
        /// Additional data related to the event (e.g., client ID JSON or error text).
        /// </summary>
        public string EventData { get; set; }

        /// <summary>
        /// Parses a JSON string into an EventMessage object.
        /// </summary>
        public static new EventMessage FromJsonString(string jsonString)
        {
            // Enum fields must be given by name, because the string enum converter is used.
            return JsonSerializer.Deserialize<EventMessage>(jsonString, GetJsonSerializerOptions());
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
