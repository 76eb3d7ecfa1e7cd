/*
 * Declares the status codes, monitor-lookup flags and registration callback interface shared
 * across the display code.
 */
namespace DisplayWidgetCenter
{
    #region APIMessage
    /// <summary>
    /// Success is 0 and every other member is negative. Native and glasses failures use the -1000
    /// block, and VCP and report failures use the -2000 block.
    /// </summary>
    public enum APIError
    {
        Success = 0x0,
        NativeInitFailed = -1000,
        NativeGlassesNotConnected = -1001,
        NativeOTARequired = -1002,
        NativeConnectFailed = -1003,
        NativeDisconnectFailed = -1004,
        NativeGetCapabilityFailed = -1005,
        NativeLicenseFileNotExists = -1006,
        NativeLicenseDataInvalid = -1007,
        NativeEnableMTPFailed = -1008,
        GetCapabilityFailed = -1009,
        NativeStartPerceptionFailed = -1010,
        NativeStopPerceptionFailed = -1011,
        NativeGetHeadPoseFailed = -1012,
        NativeHeadTrackingAlreadyRunning = -1013,
        NativeHeadTrackingNotRunning = -1014,

        VCPError = -2000,
        VCPNotSupport = -2001,
        GetVCPFailed = -2002,
        SetVCPFailed = -2003,
        SetValueOutOfRange = -2004,
        CurrentModeNotSupport = -2005,
        SendReportFailed = -2006,
        SendReportOverMaximumLength = -2007,

        GetVCPNullPtr = -2008,
    }
    #endregion

    internal static class DDCConstants
    {
        /// <summary>
        /// These equal the Win32 MONITOR_DEFAULTTO* flags used by MonitorFromWindow and related
        /// calls: 0 yields null when no monitor matches, 1 yields the primary monitor, and 2 yields
        /// the nearest one.
        /// </summary>
        public const int MONITOR_DEFAULTTONULL = 0;
        public const int MONITOR_DEFAULTTOPRIMARY = 1;
        public const int MONITOR_DEFAULTTONEAREST = 2;
    }

    public interface IProductRegister
    {
        void RegisterProductResult(int statusCode);
    }
}
