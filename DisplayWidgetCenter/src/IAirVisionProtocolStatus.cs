/*
 * A protocol's readiness flag, plus an asynchronous device-connection check.
 */
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface IAirVisionProtocolStatus
    {
        bool IsReady { get; }

        Task<bool> CheckDeviceConnectedAsync();
    }
}
