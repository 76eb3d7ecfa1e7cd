/*
 * Wraps a single text Message in a BaseMessage that converts to and from indented JSON, with enums
 * written as names. Invalid JSON makes FromJsonString throw a JsonException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
    {
    [System.Serializable]
    public class UserMessage : BaseMessage
        {
        public string Message { get; set; }

        public static UserMessage FromJsonString(string jsonString)
            {
            return JsonSerializer.Deserialize<UserMessage>(jsonString, GetJsonSerializerOptions());
            }

        /// <summary>
        /// Because ToString returns the JSON text, string interpolation and logging of a
        /// UserMessage print the full serialized message.
        /// </summary>
        override public string ToString()
            {
            return JsonSerializer.Serialize(this, GetJsonSerializerOptions());
            }

        /// <summary>
        /// Builds fresh options on each call, so every serialize or parse allocates a new
        /// JsonSerializerOptions.
        /// </summary>
        static private JsonSerializerOptions GetJsonSerializerOptions()
            {
            return new JsonSerializerOptions()
                {
                WriteIndented = true,
                Converters = { new JsonStringEnumConverter() }
                };
            }
        }
    }
