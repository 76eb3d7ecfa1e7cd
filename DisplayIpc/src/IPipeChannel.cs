namespace DisplayIpc
{
    /// <summary>Common properties and events for a PipeClient and PipeServer.</summary>
    public interface IPipeChannel
    {
        /// <summary>Starts a PipeClient/PipeServer.</summary>
        void Start();

        /// <summary>Stops a PipeClient/PipeServer.</summary>
        void Stop();
    }
}
