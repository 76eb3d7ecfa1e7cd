/*
 * Carries a user's text message as JSON, reading and writing it with the same serializer options
 * so enum values appear as names rather than numbers.
 */
namespace DisplayIpc
{
    using System.Text.Json;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Represents a message sent from a user.
    /// </summary>
    [System.Serializable]
    public class UserMessage : BaseMessage
    {
        /// <summary>
        /// Gets or sets the user input message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Converts a JSON string to a UserMessage instance.
        /// </summary>
        /// <param name="jsonString">The JSON string to convert.</param>
        /// <returns>The deserialized UserMessage instance.</returns>
        public static UserMessage FromJsonString(string jsonString)
        {
            // Uses the same options as ToString, so enums written as names read back; a JSON
            // literal null returns null.
            return JsonSerializer.Deserialize<UserMessage>(jsonString, GetJsonSerializerOptions());
        }

        /// <summary>
        /// Returns a JSON string representation of the UserMessage instance.
        /// </summary>
        /// <returns>The JSON string.</returns>
        public override string ToString()
        {
            return JsonSerializer.Serialize(this, GetJsonSerializerOptions());
        }

        private static JsonSerializerOptions GetJsonSerializerOptions()
        {
            // A new options object is built on every call, and the indented output spans several
            // lines.
            return new JsonSerializerOptions
            {
                WriteIndented = true,
                Converters = { new JsonStringEnumConverter() }
            };
        }
    }
}
