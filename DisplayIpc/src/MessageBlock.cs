/*
 * Picks the concrete message type for polymorphic content by looking for a distinguishing property
 * name, and writes each message as its runtime type. IPCMessage.Content uses this converter, so
 * content round-trips without a type field. BaseMessage is the plain fallback type, and its
 * FromJsonString installs the converter itself.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    public class BaseMessageConverter : JsonConverter<BaseMessage>
    {
        public override BaseMessage Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using (JsonDocument doc = JsonDocument.ParseValue(ref reader))
            {
                JsonElement root = doc.RootElement;
                // Checks run in this order and the first match wins, so an object holding both
                // EventType and Method becomes an EventMessage. Property names are matched
                // case-sensitively.
                if (root.TryGetProperty("UserConfigName", out _))
                    return JsonSerializer.Deserialize<UserConfigMessage>(root.GetRawText(), options);
                else if (root.TryGetProperty("EventType", out _))
                    return JsonSerializer.Deserialize<EventMessage>(root.GetRawText(), options);
                else if (root.TryGetProperty("MonitorCommandName", out _))
                    return JsonSerializer.Deserialize<MonitorCommandMessage>(root.GetRawText(), options);
                else if (root.TryGetProperty("MonitorConfig", out _))
                    return JsonSerializer.Deserialize<MonitorConfigMessage>(root.GetRawText(), options);
                else if (root.TryGetProperty("UIOperation", out _))
                    return JsonSerializer.Deserialize<UIOperationMessage>(root.GetRawText(), options);
                else if (root.TryGetProperty("Method", out _))
                    return JsonSerializer.Deserialize<AirVisionCommand>(root.GetRawText(), options);
                else if (root.TryGetProperty("Message", out _))
                    return JsonSerializer.Deserialize<UserMessage>(root.GetRawText(), options);
                else if (root.TryGetProperty("DisambiguationMessageType", out _))
                    return JsonSerializer.Deserialize<DisambiguationMessage>(root.GetRawText(), options);
                else
                    return JsonSerializer.Deserialize<BaseMessage>(root.GetRawText(), WithoutConverter(options));
            }
        }

        public override void Write(Utf8JsonWriter writer, BaseMessage value, JsonSerializerOptions options)
        {
            // Serializing by runtime type keeps subclass properties. Only a bare BaseMessage needs
            // the converter removed, so that Write does not call itself.
            JsonSerializer.Serialize(writer, value, value.GetType(),
                value.GetType() == typeof(BaseMessage) ? WithoutConverter(options) : options);
        }

        private static JsonSerializerOptions WithoutConverter(JsonSerializerOptions options)
        {
            // Copies the options rather than editing them, since options already used by the
            // serializer are read-only. Looping backwards keeps the indexes valid while removing.
            JsonSerializerOptions copy = new JsonSerializerOptions(options);
            for (int i = copy.Converters.Count - 1; i >= 0; i--)
                if (copy.Converters[i] is BaseMessageConverter)
                    copy.Converters.RemoveAt(i);
            return copy;
        }
    }

    [Serializable]
    public class BaseMessage
    {
        public static BaseMessage FromJsonString(string jsonString)
        {
            JsonSerializerOptions options = GetJsonSerializerOptions();
            // Added here because BaseMessage has no converter attribute; without it, only a bare
            // BaseMessage would come back.
            options.Converters.Add(new BaseMessageConverter());
            return JsonSerializer.Deserialize<BaseMessage>(jsonString, options);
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
