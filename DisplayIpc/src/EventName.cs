namespace DisplayIpc
{
    /// <summary>
    /// Enum value for the EventMessage.EventName
    /// </summary>
    public enum EventName
    {
        /// <summary>
        /// A client is registering itself
        /// </summary>
        RegisterClient,

        /// <summary>
        /// A device setting has changed
        /// </summary>
        DeviceChanged,

        /// <summary>
        /// Recording has started
        /// </summary>
        StartRecording,

        /// <summary>
        /// Recording has stopped
        /// </summary>
        StopRecording,

        /// <summary>
        /// An internal error has occurred
        /// </summary>
        InternalError,

        /// <summary>
        /// A Health check event
        /// </summary>
        HealthCheck,

        /// <summary>
        /// Stop the AI agent
        /// </summary>
        StopAIAgent,

        /// <summary>
        /// The AI agent's own setting state (health-check "Ready" and "OK" replies)
        /// </summary>
        AIAgentSetting,
    }
}
