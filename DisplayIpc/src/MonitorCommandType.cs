namespace DisplayIpc
{
    /// <summary>
    /// Enum value for the MonitorCommandMessage.MonitorCommandType
    /// </summary>
    public enum MonitorCommandType
    {
        /// <summary>
        /// The message indicates a "command" that asks the receiver to act. Another MonitorCommandMessage.MonitorCommandType must be specified to define the type of action needed.
        /// </summary>
        Get,

        /// <summary>
        /// The message indicates a "command" that asks the receiver to act. Another MonitorCommandMessage.MonitorCommandType must be specified to define the type of action needed.
        /// </summary>
        Set,

        /// <summary>
        /// The message indicates a "response"
        /// </summary>
        Response,

        /// <summary>
        /// The message indicates an "error"
        /// </summary>
        Error,
    }
}
