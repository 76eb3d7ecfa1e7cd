using System.Collections.Generic;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Provides VCP access keyed by AirVisionVCPCode. Written values are passed as object, so the
    /// accepted runtime type is decided by the implementation.
    /// </summary>
    public interface IAirVisionDeviceProtocol
    {
        Task<string> GetCapabilityString();

        Task<bool> GetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item);

        Task SetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item, object value);

        Task<DeviceValueInfo> GetValueAsync(AirVisionVCPCode parameter);

        Task SetValueAsync(AirVisionVCPCode parameter, object value);

        Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllValuesAsync();
    }
}
