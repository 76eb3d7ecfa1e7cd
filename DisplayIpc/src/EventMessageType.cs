namespace DisplayIpc
{
    /// <summary>
    /// Enum value for the EventMessageType.MessageType
    /// </summary>
    public enum EventMessageType
    {
        /// <summary>
        /// General Event
        /// </summary>
        GeneralEvent,

        /// <summary>
        /// Error Event
        /// </summary>
        ErrorEvent,

        /// <summary>
        /// HealthCheck Event
        /// </summary>
        HealthCheck,

        /// <summary>
        /// Response
        /// </summary>
        Response,
    }
}
