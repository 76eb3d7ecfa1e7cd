namespace DisplayIpc
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Enum value for BaseMessage.MessageType
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// User Config Message
        /// </summary>
        [EnumMember(Value = "UserConfig")]
        UserConfig,

        /// <summary>
        /// Event Message
        /// </summary>
        [EnumMember(Value = "Event")]
        Event,

        /// <summary>
        /// UI Operation Message
        /// </summary>
        [EnumMember(Value = "UIOperation")]
        UIOperation,

        /// <summary>
        /// Monitor Command Message
        /// </summary>
        [EnumMember(Value = "MonitorCommand")]
        MonitorCommand,

        /// <summary>
        /// Monitor Config Message
        /// </summary>
        [EnumMember(Value = "MonitorConfig")]
        MonitorConfig,

        /// <summary>
        /// User Message
        /// </summary>
        [EnumMember(Value = "UserMessage")]
        UserMessage,

        /// <summary>
        /// Disambiguation Message
        /// </summary>
        [EnumMember(Value = "DisambiguationMessage")]
        DisambiguationMessage,

        /// <summary>
        /// AIR vision Command Message
        /// </summary>
        [EnumMember(Value = "AirVisionCommand")]
        AirVisionCommand,
    }
}
