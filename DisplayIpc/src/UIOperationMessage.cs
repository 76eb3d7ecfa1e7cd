using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// Recognised by its UIOperation property. Parameters is a nested JSON string, so it needs a
    /// second parse by its consumer.
    /// </summary>
    [Serializable]
    public class UIOperationMessage : BaseMessage
    {
        /// <summary>
        /// UI operation to execute.
        /// </summary>
        [JsonConverter(typeof(UIOperationConverter))]
        public UIOperation UIOperation { get; set; }

        /// <summary>
        /// JSON string containing operation-specific parameters.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Optional UI context for operation-specific behavior.
        /// </summary>
        [JsonPropertyName("uiContext")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public UIContext? UIContext { get; set; }

        /// <summary>
        /// Parses a JSON string into a UIOperationMessage object.
        /// </summary>
        public static UIOperationMessage FromJsonString(string jsonString)
        {
            // When read on its own rather than through the envelope, a missing uiContext stays
            // null and a missing UIOperation gets the enum default.
            return JsonSerializer.Deserialize<UIOperationMessage>(jsonString, GetJsonSerializerOptions());
        }

        /// <summary>
        /// Converts the UIOperationMessage to a JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonSerializer.Serialize(this, GetJsonSerializerOptions());
        }

        /// <summary>
        /// Configures JSON serialization options.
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

    /// <summary>
    /// Writes a UIOperation as the wire name declared by its EnumMember attribute, which
    /// JsonStringEnumConverter ignores; reads that name, or anything that converter reads.
    /// </summary>
    public sealed class UIOperationConverter : JsonConverter<UIOperation>
    {
        private static readonly JsonConverter<UIOperation> Names =
            (JsonConverter<UIOperation>)new JsonStringEnumConverter().CreateConverter(typeof(UIOperation), JsonSerializerOptions.Default);

        public override UIOperation Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
                foreach (FieldInfo field in typeof(UIOperation).GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (field.GetCustomAttribute<EnumMemberAttribute>()?.Value == reader.GetString())
                        return (UIOperation)field.GetValue(null);
            return Names.Read(ref reader, typeToConvert, options);
        }

        public override void Write(Utf8JsonWriter writer, UIOperation value, JsonSerializerOptions options)
        {
            string wireName = typeof(UIOperation).GetField(value.ToString())?.GetCustomAttribute<EnumMemberAttribute>()?.Value;
            if (wireName != null)
                writer.WriteStringValue(wireName);
            else
                Names.Write(writer, value, options);
        }
    }
}
