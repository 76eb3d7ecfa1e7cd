/*
 * Contract for the object that runs the helper service, its pipe, and the glasses SDK session. It
 * exposes connection state, connect and disconnect events, gated lifecycle commands, head
 * tracking, and VCP access.
 */
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface IAirVisionController
    {
        bool IsConnected { get; }

        bool IsPipeConnected { get; }

        bool IsSdkReady { get; }

        event System.Action ClientConnected;

        event System.Action ClientDisconnected;

        Task<bool> EnsureServiceAndPipeAsync();

        Task<StartSdkConnectionResult> StartSdkConnectionAsync(int attempt);

        Task DisconnectAsync();

        void SetLifecycleCommandGate(CommandGate gate, string reason);

        void LaunchService();

        bool TerminateService();

        Task<APIError> StartHeadTrackingAsync(TransportType preferredTransport, int udpPort, int frequencyHz);

        Task<bool> StopHeadTrackingAsync();

        Task SDKSetVCPCommandAsync(byte vcpCode, int value);

        /// <summary>
        /// The only synchronous VCP call. It reports success as a bool and fills value and maximum
        /// through ref.
        /// </summary>
        bool SDKGetVCPCommand(byte vcpCode, ref int value, ref int maximum);

        Task<string> SDKGetCapabilityStringAsync();

        Task<bool> GetGlassesConnectionAsync();
    }
}
