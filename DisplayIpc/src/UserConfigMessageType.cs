namespace DisplayIpc
{
    /// <summary>
    /// Enum value for the UserConfigMessage.UserConfigMessageType
    /// </summary>
    public enum UserConfigMessageType
    {
        /// <summary>
        /// GET UserConfig message - The message indicates a "command" that asks the receiver to provide the information
        /// </summary>
        Get,

        /// <summary>
        /// SET UserConfig message
        /// </summary>
        Set,

        /// <summary>
        /// Error occurred during UserConfig operation
        /// </summary>
        Error,
    }
}
