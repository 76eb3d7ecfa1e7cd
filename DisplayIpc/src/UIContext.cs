namespace DisplayIpc
{
    /// <summary>
    /// Enum value for UIOperationMessage.UIContext
    /// </summary>
    public enum UIContext
    {
        /// <summary>
        /// UI context for command recognition
        /// </summary>
        Command,

        /// <summary>
        /// Question Answering scenario for QA context
        /// </summary>
        QA,
    }
}
