namespace DisplayWidgetCenter
{
    /// <summary>
    /// The pipe name, timeouts and service seam that AirVisionR1IPCClientHelper reads.
    /// </summary>
    public sealed class R1IpcClientOptions
    {
        /// <summary>
        /// The settings AirVisionR1IPCClientHelper.Instance is built with: the SDK service's
        /// "R1SDKPipe", an installed AirVisionService.exe, and 5 s waits for the pipe and each
        /// reply. Read once, when the instance is first used.
        /// </summary>
        public static R1IpcClientOptions Default { get; set; } = new R1IpcClientOptions();

        public string PipeName { get; set; } = "R1SDKPipe";

        /// <summary>
        /// When true the helper checks for AirVisionService.exe and starts it; when false it only
        /// waits for a pipe server that someone else runs.
        /// </summary>
        public bool RequireInstalledService { get; set; } = true;

        /// <summary>
        /// Null means the helper describes the real AirVisionService process.
        /// </summary>
        public IServiceProcess ServiceProcess { get; set; }

        public int PipeServerWaitMs { get; set; } = 5000;

        public int ReplyTimeoutMs { get; set; } = 5000;

        public int StartSdkReplyTimeoutMs { get; set; } = 5000;

        public int WriteTimeoutMs { get; set; } = 5000;

        public int ServiceExitWaitMs { get; set; } = 10000;
    }
}
