/*
 * Stores and returns a monitor handler typed as object, so callers must cast it.
 */
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface IAirVisionVCPProtocolHandler
    {
        Task SetMonitorHandlerAsync(object handler);

        object GetMonitorHandler();
    }
}
