using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// Envelope for every pipe message. Content is polymorphic, so reading it goes through
    /// BaseMessageConverter rather than the declared type.
    /// </summary>
    [Serializable]
    public class IPCMessage
    {
        [JsonPropertyName("messageType")]
        public MessageType MessageType { get; set; }

        /// <summary>
        /// On write the converter uses the runtime type, so subclass properties are kept; on read
        /// the concrete type is chosen from the property names present.
        /// </summary>
        [JsonPropertyName("content")]
        [JsonConverter(typeof(BaseMessageConverter))]
        public BaseMessage Content { get; set; }

        [JsonPropertyName("sender")]
        public string Sender { get; set; }

        [JsonPropertyName("receiver")]
        public string Receiver { get; set; }

        public static IPCMessage FromJsonString(string jsonString)
        {
            return JsonSerializer.Deserialize<IPCMessage>(jsonString, GetJsonSerializerOptions());
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(this, GetJsonSerializerOptions());
        }

        /// <summary>
        /// Enums travel as their names, not numbers (UIOperation as the wire names declared on its
        /// members), so both ends must agree on those names; renaming one breaks compatibility.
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
