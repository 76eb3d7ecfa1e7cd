using System;
using Windows.UI.Popups;
using DisplayWidgetCenter.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Serilog;
using static DisplayWidgetCenter.VCPAPI;
using System.Threading;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Process-wide singleton that holds at most one protocol at a time. Configure, disconnect,
    /// reconnect, full reads and handler changes are serialised by one semaphore. The single-value
    /// calls only check state and then delegate, without taking it.
    /// </summary>
    public class AirVisionDeviceManager
    {

        // Thread-safe singleton implementation
        private static readonly Lazy<AirVisionDeviceManager> _lazyInstance =
        new Lazy<AirVisionDeviceManager>(() => new AirVisionDeviceManager());
        public static AirVisionDeviceManager Instance => _lazyInstance.Value;

        // Semaphore for device access synchronization
        private static readonly SemaphoreSlim _deviceAccessSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null means not configured. It changes only together with _currentConfigType, which is
        /// None whenever this is null.
        /// </summary>
        private IAirVisionDeviceProtocol? _currentProtocol;
        private AirVisionDeviceType _currentConfigType; // Stores the AirVisionDeviceType enum
        // --- Configuration, Connection, and Core Operations ---
        private AirVisionDeviceManager()
        {
            // Private constructor
        }
        /// <summary>
        /// Configures the device manager by selecting the appropriate communication protocol.
        /// Connectable protocols are connected right away; the dock protocol connects once its
        /// VCP monitor handler is set.
        /// </summary>
        /// <param name="configType">The desired device configuration type.</param>
        /// <exception cref="ArgumentException">Thrown for an unsupported configuration type.</exception>

        public async Task ConfigureAsync(AirVisionDeviceType configType)
        {
            // None is handled before taking the semaphore because DisconnectAsync takes it itself.
            // SemaphoreSlim(1,1) is not reentrant, so waiting here first would deadlock.
            if (configType == AirVisionDeviceType.None)
            {
                await DisconnectAsync(); // Disconnect if configuring to None
                return;
            }

            await _deviceAccessSemaphore.WaitAsync(); // Acquire lock
            try
            {
                // A different type, or no protocol yet, always goes through the full teardown and
                // rebuild below.
                if (_currentConfigType == configType && _currentProtocol != null)
                {
                    // Already configured for the same type: only a dock protocol that is neither connected nor has a monitor handler is set up again
                    if (!(_currentProtocol is AirVisionDockVCPProtocol dockProto) || dockProto.IsConnected || dockProto.GetMonitorHandler() != null)
                    {
                        return;
                    }
                }

                // Disconnect/dispose current protocol if it's connectable
                if (_currentProtocol is IAirVisionConnectableProtocol currentConnectable && currentConnectable.IsConnected)
                {
                    // A connectable protocol that is not connected skips this. If it also takes a
                    // monitor handler, its handler is cleared instead.
                    await currentConnectable.DisconnectAsync();
                }
                else if (_currentProtocol is IAirVisionVCPProtocolHandler currentVcp)
                {
                    await currentVcp.SetMonitorHandlerAsync(null); // Clear handler
                }
                // Cleared before the factory call so that, if the factory throws, the manager
                // reads as unconfigured rather than holding the torn-down instance.
                _currentProtocol = null; // Clear old protocol instance
                _currentConfigType = AirVisionDeviceType.None;


                // A fresh instance every time; the previous one is never reused, even for the same
                // type.
                _currentProtocol = DeviceProtocolFactory.CreateProtocol(configType);
                _currentConfigType = configType;


                // If the new protocol is connectable (like TCP/IP), connect it immediately.
                // For AirVisionDockVCPProtocol, it gets connected in SetVcpMonitorHandlerAsync when handler is available.
                if (_currentProtocol is IAirVisionConnectableProtocol connectProto)
                {
                    // The filter relies on the exact text "monitor handler not set" in the
                    // protocol's exception. If that text changes, configuring a dock before its
                    // handler is set fails and clears the protocol.
                    try
                    {
                        await connectProto.ConnectAsync();
                    }
                    catch (System.InvalidOperationException ex) when (configType == AirVisionDeviceType.AirVision_DockWithR1 && ex.Message.Contains("monitor handler not set"))
                    {
                        // This specific situation is expected if ConfigureAsync is called for DockWithR1 
                        // before its VCP monitor handler is provided. 
                        // So, we don't treat this specific exception as a failure for ConfigureAsync itself.
                        // The protocol instance is created, ready for the handler.
                    }
                }
            }
            catch (Exception)
            {
                // Ensure partial setup is cleaned up
                if (_currentProtocol is IAirVisionConnectableProtocol currentConnErr) await currentConnErr.DisconnectAsync();
                else if (_currentProtocol is IAirVisionVCPProtocolHandler currentVcpHandlerErr) await currentVcpHandlerErr.SetMonitorHandlerAsync(null);
                // If a cleanup call above throws, that exception replaces the original one and
                // these two fields are not reset.
                _currentProtocol = null;
                _currentConfigType = AirVisionDeviceType.None;
                throw; // Rethrow so caller knows configuration failed
            }
            finally
            {
                _deviceAccessSemaphore.Release(); // Release lock
            }
        }


        /// <summary>
        /// Disconnects the device if the current protocol supports connection.
        /// </summary>
        public async Task DisconnectAsync()
        {
            // Leaves the manager unconfigured when the protocol calls succeed. If one throws, both
            // fields keep their values and the exception reaches the caller.
            await _deviceAccessSemaphore.WaitAsync(); // Acquire lock
            try
            {
                if (_currentProtocol is IAirVisionConnectableProtocol connectable && connectable.IsConnected)
                {
                    await connectable.DisconnectAsync();
                }
                else if (_currentProtocol is IAirVisionVCPProtocolHandler vcpHandler)
                {
                    // For VCP protocols, disconnection might mean clearing the handler
                    await vcpHandler.SetMonitorHandlerAsync(null);
                }
                _currentProtocol = null; // Release the protocol instance
                _currentConfigType = AirVisionDeviceType.None; // Reset configuration status
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _deviceAccessSemaphore.Release(); // Release lock
            }
        }

        /// <summary>
        /// Returns false rather than throwing when nothing is configured, when the protocol cannot
        /// connect, or when the check fails. It takes no lock, so it can run alongside a configure.
        /// </summary>
        public async Task<bool> UpdateGlassesConnectionStatus()
        {
            try
            {
                // Ask the currently configured connection whether the device is connected.
                if (_currentProtocol is IAirVisionConnectableProtocol currentConnectable)
                {
                    try
                    {
                        bool _devicegConnectionStatus = await currentConnectable.CheckDeviceConnectedAsync();
                        return _devicegConnectionStatus;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::UpdateGlassesConnectionStatus] Error: " + ex.ToString());
                    }
                }
                // If we reach here, it means:
                // 1. No connectable protocol was configured.
                // 2. The check failed with the current protocol.
                return false;


            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::UpdateGlassesConnectionStatus] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The dock type always reports true here without any check. No protocol, or a
        /// non-connectable one, reports false. Only a disconnected connectable protocol is
        /// reconnected, and that happens under the semaphore.
        /// </summary>
        public async Task<bool> CheckAndReConnectIfNeed()
        {

            if(_currentConfigType == AirVisionDeviceType.AirVision_DockWithR1)
            {
                return true;
            }
            // Read once so the type checks and ConnectAsync all use the same instance, even if
            // ConfigureAsync swaps the field meanwhile.
            IAirVisionDeviceProtocol currentProtocol = _currentProtocol;
            if (currentProtocol is IAirVisionConnectableProtocol connectableProtocol)
            {
                if (!connectableProtocol.IsConnected)
                {
                    await _deviceAccessSemaphore.WaitAsync(); // Acquire lock
                    try
                    {


                        // Any connect failure is swallowed and reported as false.
                        await connectableProtocol.ConnectAsync();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // If any exception occurs, the device is considered disconnected.
                        return false;
                    }
                    finally
                    {
                        _deviceAccessSemaphore.Release(); // Release semaphore
                    }

                }
                else
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Gets the capability string from the device.
        /// </summary>
        /// <returns>The capability string.</returns>
        /// <exception cref="InvalidOperationException">If not configured or not connected (for applicable protocols).</exception>
        public Task<string> GetCapabilityString()
        {
            // Not async, so these checks throw directly to the caller instead of through the
            // returned task.
            if (_currentProtocol == null) throw new InvalidOperationException("DeviceManager is not configured.");
            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");

            return _currentProtocol.GetCapabilityString();
        }

        /// <summary>
        /// Gets version information from the device, configuring it first if needed.
        /// </summary>
        /// <returns>DeviceValueInfo for AirVisionVCPCode.GetVCPVersion.</returns>
        /// <exception cref="InvalidOperationException">If the device is not connected.</exception>
        public async Task<DeviceValueInfo> GetFWVersion( AirVisionDeviceType configType)
        {

            // configType is used only when nothing is configured; an existing protocol of another
            // type is queried as it is.
            if (_currentProtocol == null)
                await Instance.ConfigureAsync(configType);


            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");

            return await _currentProtocol.GetValueAsync(AirVisionVCPCode.GetVCPVersion);

        }


        /// <summary>
        /// Gets a toggle value from the device.
        /// </summary>
        /// <param name="parameter">The VCP code to get.</param>
        /// <param name="item">The toggleable setting configuration.</param>
        /// <returns>The current toggle state.</returns>
        /// <exception cref="InvalidOperationException">If not configured or not connected.</exception>
        public async Task<bool> GetToggleValueCMD(AirVisionVCPCode parameter, ToggleSettings2 item)
        {
            // No semaphore here or in the other single-value calls, so they can overlap a
            // configure or a full read.
            if (_currentProtocol == null) throw new InvalidOperationException("DeviceManager is not configured.");
            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");

            return await _currentProtocol.GetToggleValue(parameter,item);


        }

        /// <summary>
        /// Sets a toggle value on the device in the background.
        /// </summary>
        /// <param name="parameter">The VCP code to set.</param>
        /// <param name="item">The toggleable setting configuration.</param>
        /// <param name="value">The value to set.</param>
        /// <exception cref="InvalidOperationException">If not configured or not connected.</exception>
        public async Task SetToggleValueCMD(AirVisionVCPCode parameter, ToggleSettings2 item, object value)
        {
            if (_currentProtocol == null) throw new InvalidOperationException("DeviceManager is not configured.");
            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");

            // The write runs on a pool thread against the protocol read above, and its failures
            // reach this caller through the awaited task.
            IAirVisionDeviceProtocol protocol = _currentProtocol;
            await Task.Run(() =>
            {
                return protocol.SetToggleValue(parameter, item, value);
            });
        }

        /// <summary>
        /// Gets a specific VCP value from the device.
        /// </summary>
        /// <param name="parameter">The VCP code to get.</param>
        /// <returns>The DeviceValueInfo for the code.</returns>
        /// <exception cref="InvalidOperationException">If not configured or not connected.</exception>
        public async Task<DeviceValueInfo> GetValueCMD(AirVisionVCPCode parameter)
        {
            if (_currentProtocol == null) throw new InvalidOperationException("DeviceManager is not configured.");
            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");

            return await _currentProtocol.GetValueAsync(parameter);
			

        }

        /// <summary>
        /// Sets a specific VCP value on the device.
        /// </summary>
        /// <param name="parameter">The VCP code to set.</param>
        /// <param name="value">The value to set.</param>
        /// <exception cref="InvalidOperationException">If not configured, not connected, or error.</exception>
        public async Task SetValueCMD(AirVisionVCPCode parameter, object value)
        {
            if (_currentProtocol == null) throw new InvalidOperationException("DeviceManager is not configured.");
            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");

            await _currentProtocol.SetValueAsync(parameter, value);
        }

        /// <summary>
        /// Reads all values from the device.
        /// </summary>
        /// <exception cref="InvalidOperationException">If not configured or not connected.</exception>
        public async Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllDeviceValuesAsync()
        {
            if (_currentProtocol == null) throw new InvalidOperationException("DeviceManager is not configured.");
            if (_currentProtocol is IAirVisionConnectableProtocol connectable && !connectable.IsConnected)
                throw new InvalidOperationException("Device is not connected or protocol not active.");


            // The state checks above run before the lock. The full read itself is serialised with
            // configure, disconnect and reconnect.
            await _deviceAccessSemaphore.WaitAsync(); // Acquire lock
            try
            {
                return await _currentProtocol.ReadAllValuesAsync();
            }
            finally
            {
                _deviceAccessSemaphore.Release(); // Release semaphore

            }
        }

        /// <summary>
        /// Property to check if a VCP monitor handler needs to be set by UI for the current protocol.
        /// </summary>
        public bool IsVcpHandlerRequired => _currentProtocol is IAirVisionVCPProtocolHandler;

        /// <summary>
        /// Indicates if the current protocol is connectable and connected.
        /// </summary>
        public bool IsVcpProtocolActive
        {
            get
            {
                // A protocol that only takes a monitor handler always reads as inactive.
                if (_currentProtocol is IAirVisionConnectableProtocol connectVCP) return connectVCP.IsConnected;
                return false;
            }
        }

        /// <summary>
        /// Provides VCP monitor handle to the manager if the current protocol requires it.
        /// </summary>
        public async Task SetVcpMonitorHandlerAsync(object handler)
        {
            // Also throws when nothing is configured, since null matches no interface.
            if (!IsVcpHandlerRequired)
            {
                throw new InvalidOperationException("Current device protocol does not require a VCP monitor handler.");
            }

            await _deviceAccessSemaphore.WaitAsync(); // Acquire lock

            try
            {
                // The handler stays set even if the connect below throws; that exception
                // propagates after the lock is released.
                await ((IAirVisionVCPProtocolHandler)_currentProtocol).SetMonitorHandlerAsync(handler);

                if (_currentProtocol is IAirVisionConnectableProtocol connectable)
                    await connectable.ConnectAsync();

            }
            finally
            {
                _deviceAccessSemaphore.Release();
            }
        }

        /// <summary>
        /// Gets the currently assigned VCP monitor handler from the protocol, if applicable.
        /// </summary>
        public object? GetVcpMonitorHandler()
        {
            // Null both when nothing is configured and when the protocol takes no handler.
            if (IsVcpHandlerRequired)
            {
                return ((IAirVisionVCPProtocolHandler)_currentProtocol!).GetMonitorHandler();
            }
            return null;
        }
    }
}
