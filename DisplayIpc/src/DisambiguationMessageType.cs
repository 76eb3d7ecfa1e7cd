namespace DisplayIpc
{
    /// <summary>
    /// Enum value for the DisambiguationMessage.DisambiguationMessageType
    /// </summary>
    public enum DisambiguationMessageType
    {
        /// <summary>
        /// GET disambiguation
        /// </summary>
        Get,

        /// <summary>
        /// SET disambiguation
        /// </summary>
        Set,

        /// <summary>
        /// Error occurred during disambiguation
        /// </summary>
        Error,
    }
}
