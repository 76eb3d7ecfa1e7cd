namespace DisplayIpc
{
    /// <summary>
    /// Enum value for BaseMessage.CommandVerb
    /// </summary>
    public enum CommandVerb
    {
        /// <summary>
        /// Use when the agent is asking to check or display something.
        /// </summary>
        Get,

        /// <summary>
        /// Use when the agent wants to change something to a specific value or a simple toggle.
        /// </summary>
        Set,

        /// <summary>
        /// Use only if the user explicitly asks for a relative adjustment, such as an increase or a numeric increment.
        /// </summary>
        Increase,

        /// <summary>
        /// Use only if the user explicitly asks for a relative adjustment, such as a decrease or a numeric decrement.
        /// </summary>
        Decrease,
    }
}
