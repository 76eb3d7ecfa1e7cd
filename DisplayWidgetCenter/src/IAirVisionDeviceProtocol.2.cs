using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Management;
using System.Net.Sockets;
using System.Threading.Tasks;
using Serilog; // For Debug Logging

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Abstract interface for AirVision devices communication protocols
    /// </summary>
    public interface IAirVisionDeviceProtocol
    {
        /// <summary>
        /// Gets the capability string from the device
        /// </summary>
        /// <returns>Device capability text</returns>
        Task<string> GetCapabilityString();

        /// <summary>
        /// Sets VCP (Virtual Control Panel) feature value
        /// </summary>
        /// <param name="parameter">VCP feature code</param>
        /// <param name="value">Value to set (int or bool)</param>
        Task SetValueAsync(AirVisionVCPCode parameter, object value);

        /// <summary>
        /// Retrieves VCP (Virtual Control Panel) feature value
        /// </summary>
        /// <param name="parameter">VCP feature code</param>
        /// <returns>DeviceValueInfo containing current value, maximum, and minimum</returns>
        Task<DeviceValueInfo?> GetValueAsync(AirVisionVCPCode parameter);

        /// <summary>
        /// Retrieves VCP (Virtual Control Panel) feature value as a toggle
        /// </summary>
        /// <param name="parameter">VCP feature code</param>
        /// <param name="item">The toggleable setting configuration</param>
        /// <returns>Current value</returns>
        Task<bool> GetToggleValue(AirVisionVCPCode parameter,VCPAPI.ToggleSettings2 item);

        /// <summary>
        /// Sets VCP (Virtual Control Panel) feature value as a toggle
        /// </summary>
        /// <param name="parameter">VCP feature code</param>
        /// <param name="item">The toggleable setting configuration</param>
        /// <param name="value">Value to set (int or bool)</param>
        Task SetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item, object value);

        /// <summary>
        /// Retrieves device-specific information and values
        /// </summary>
        Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllValuesAsync();
    }

    /// <summary>
    /// Extended interface for protocols requiring VCP monitor handler management
    /// </summary>
    public interface IAirVisionVCPProtocolHandler : IAirVisionDeviceProtocol
    {
        /// <summary>
        /// Sets the VCP monitor handler for DDC/CI communication
        /// </summary>
        /// <param name="monitorHandle">Monitor handle to be used for VCP communications</param>
        Task SetMonitorHandlerAsync(object? monitorHandle);

        /// <summary>
        /// Gets the current VCP monitor handler
        /// </summary>
        /// <returns>Current VCP monitor handle or null if not set</returns>
        object? GetMonitorHandler();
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
