namespace DisplayIpc
{
    /// <summary>
    /// Enum value for UserConfigMessage.UserConfigName
    /// </summary>
    public enum UserConfigName
    {
        /// <summary>
        /// Amazon Ticket
        /// </summary>
        ATicket,

        /// <summary>
        /// Device locale
        /// </summary>
        Locale,

        /// <summary>
        /// Wake Word setting Enabled value (true/false)
        /// </summary>
        EnableWakeWord,

        /// <summary>
        /// The signed-in user's token (kept out of the log)
        /// </summary>
        UserToken,
    }
}
