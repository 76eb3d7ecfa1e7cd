using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayIpc
{
    /// <summary>
    /// Recognised by its DisambiguationMessageType property, unless a "Message" property also
    /// appears, in which case it is read as UserMessage.
    /// </summary>
    [Serializable]
    public class DisambiguationMessage : BaseMessage
    {
        /// <summary>
        /// Get or set the type of the disambiguation message.
        /// </summary>
        public DisambiguationMessageType DisambiguationMessageType { get; set; }

        /// <summary>
        /// Get or set the message text to be displayed to the user.
        /// </summary>
        public string DisambiguationMessageText { get; set; }

        /// <summary>
        /// Get or set the list of candidates for disambiguation.
        /// </summary>
        public string[] Candidates { get; set; }

        /// <summary>
        /// Get or set the selected index of the user's choice.
        /// </summary>
        public int SelectedIndex { get; set; }


        /// <summary>
        /// A missing Candidates array comes back as null, not empty.
        /// </summary>
        public static DisambiguationMessage FromJsonString(string jsonString)
        {
            return JsonSerializer.Deserialize<DisambiguationMessage>(jsonString, GetJsonSerializerOptions());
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
