namespace DisplayIpc
{
    /// <summary>
    /// Enum value for the MonitorConfigMessage.MonitorConfigMessageType
    /// </summary>
    public enum MonitorConfigMessageType
    {
        /// <summary>
        /// The message indicates a "command" that asks the receiver to provide the information
        /// </summary>
        Get,

        /// <summary>
        /// The message indicates a "response"
        /// </summary>
        Set,

        /// <summary>
        /// The message indicates an "error"
        /// </summary>
        Error,
    }
}
