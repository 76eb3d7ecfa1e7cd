using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// Recognised by UserConfigName. That is the first marker probed, so it takes precedence over
    /// every other message type.
    /// </summary>
    [Serializable]
    public class UserConfigMessage : BaseMessage
    {
        /// <summary>
        /// type of the UserConfig message
        /// </summary>
        public UserConfigMessageType UserConfigMessageType { get; set; }
        /// <summary>
        /// Get or set the user config name.
        /// </summary>
        public UserConfigName UserConfigName { get; set; }
        /// <summary>
        /// Value associated with the behavior.
        /// </summary>
        public string UserConfigValue { get; set; }

        /// <summary>
        /// Parses a JSON string into a UserConfigMessage object.
        /// </summary>
        public static UserConfigMessage FromJsonString(string jsonString)
        {
            // Names of UserConfigMessageType and UserConfigName must match the enum members
            // exactly, including case.
            return JsonSerializer.Deserialize<UserConfigMessage>(jsonString, GetJsonSerializerOptions());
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
