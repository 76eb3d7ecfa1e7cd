using System;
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

    /// <summary>
    /// Enhanced interface for protocols supporting explicit connection management
    /// </summary>
    public interface IAirVisionConnectableProtocol : IAirVisionDeviceProtocol
    {
        /// <summary>
        /// Establishes communication link with the device
        /// </summary>
        Task ConnectAsync();

        /// <summary>
        /// Terminates the communication link with the device
        /// </summary>
        Task DisconnectAsync();

        /// <summary>
        /// Checks whether the device is currently connected
        /// </summary>
        Task<bool> CheckDeviceConnectedAsync();


        /// <summary>
        /// Property to check the current connection status
        /// </summary>
        bool IsConnected { get; }
    }

    /// <summary>
    /// Factory for creating AirVisionDeviceProtocol instances
    /// </summary>
    public static class DeviceProtocolFactory
    {
        /// <summary>
        /// Instantiates a AirVisionDeviceProtocol
        /// </summary>
        /// <param name="configType">Device configuration type</param>
        /// <returns>Configured AirVisionDeviceProtocol instance</returns>
        /// <exception cref="ArgumentException">Thrown when receiving unregistered configuration type</exception>
        public static IAirVisionDeviceProtocol CreateProtocol(AirVisionDeviceType configType)
        {
            // Returns a new, unconnected instance on every call. ConfigureAsync then chooses
            // between connecting and waiting for a monitor handler based on which interfaces the
            // object implements, not on configType.
            switch (configType)
            {
                // For Dock, the device is a monitor, using DDC/CI method
                case AirVisionDeviceType.AirVision_DockWithR1:
                    // The dock protocol needs a monitor handle. If its connect throws "monitor
                    // handler not set", ConfigureAsync tolerates that until
                    // SetVcpMonitorHandlerAsync supplies a handle and connects it.
                    return new AirVisionDockVCPProtocol();
                // For R1, the device is a glasses product, connecting over TCP/IP
                case AirVisionDeviceType.AirVision_R1:
                    // CheckAndReConnectIfNeed reconnects this protocol on demand, whereas the dock
                    // type is always reported as connected there.
                    return new AirVisionTCPIPProtocol();
                default:
                    // Reached by None and any other unlisted value. ConfigureAsync handles None
                    // before calling here, so only unknown values arrive. The exception propagates
                    // out of ConfigureAsync after the manager has been reset to unconfigured.
                    throw new ArgumentException($"Unsupported device configuration type: {configType}");
            }
        }
    }
}
