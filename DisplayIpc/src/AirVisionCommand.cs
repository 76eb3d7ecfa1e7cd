/*
 * Carries a method name and a parameter string as message content. It serializes to and from
 * indented JSON, with enums written as names.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    [Serializable]
    public class AirVisionCommand : BaseMessage
    {
        public string Method { get; set; }
        public string Param { get; set; }

        /// <summary>
        /// Hides BaseMessage.FromJsonString so callers get the concrete type. Inside an IPCMessage,
        /// the content converter picks this type when the object has a Method property.
        /// </summary>
        public static new AirVisionCommand FromJsonString(string jsonString)
        {
            return JsonSerializer.Deserialize<AirVisionCommand>(jsonString, GetJsonSerializerOptions());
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
