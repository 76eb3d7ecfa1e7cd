/*
 * Keeps a single process-wide AirVision device connection. A lazily created singleton holds the
 * current protocol object and the connection type it was built for, and passes every device query
 * or write to that protocol. ConfigureAsync builds or reuses the protocol under a one-slot
 * semaphore, and DisconnectAsync drops it. Readiness for the R1 type comes from the
 * R1DeviceManager snapshot, not from the protocol. The command methods throw
 * InvalidOperationException when no protocol exists, or when a protocol that reports status says
 * it is not ready. SetVcpMonitorHandlerAsync attaches an externally found monitor handler and then
 * connects the protocol; configure and disconnect detach it again by passing null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Serilog;

namespace DisplayWidgetCenter
{
    public class AirVisionDeviceManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the factory once, so concurrent first
        /// calls to Instance all get the same manager.
        /// </summary>
        static readonly Lazy<AirVisionDeviceManager> _lazyInstance = new Lazy<AirVisionDeviceManager>(() => new AirVisionDeviceManager());
        public static AirVisionDeviceManager Instance => _lazyInstance.Value;

        /// <summary>
        /// These two fields are set and cleared together. A null protocol with type None is the
        /// unconfigured state that the command methods reject.
        /// </summary>
        private IAirVisionDeviceProtocol _currentProtocol;
        private AirVisionDeviceType _currentConfigType = AirVisionDeviceType.None;
        /// <summary>
        /// This is a single-count semaphore and it is not reentrant. Code that already holds it
        /// must never await another method here that also waits on it, or the call deadlocks.
        /// </summary>
        private static readonly SemaphoreSlim _deviceAccessSemaphore = new SemaphoreSlim(1, 1);

        private AirVisionDeviceManager() { }

        /// <summary>
        /// Only AirVision_R1 counts here. AirVision_DockWithR1 returns false, so its readiness is
        /// taken from its protocol instead of the R1 snapshot.
        /// </summary>
        private static bool IsR1IpcConfig(AirVisionDeviceType configType)
        {
            if (configType == AirVisionDeviceType.AirVision_R1)
                return true;
            return false;
        }

        /// <summary>
        /// The result is false for None. For R1 it is the snapshot's IsCommandReady. For a reused
        /// protocol it is the protocol's IsReady, or true if the protocol has no status. For a
        /// newly built non-R1 protocol it is true. Exceptions from building are rethrown after the
        /// state is reset.
        /// </summary>
        public async Task<bool> ConfigureAsync(AirVisionDeviceType configType)
        {
            // 特例：當配置類型為 None 時，直接斷開連線
            if (configType == AirVisionDeviceType.None)
            {
                // This call sits before the semaphore is taken because DisconnectAsync acquires
                // the semaphore itself. Moving it inside the try block would deadlock.
                await DisconnectAsync(); // 調用斷開連線的方法
                return false; // 直接結束方法，避免重新創建協議
            }

            await _deviceAccessSemaphore.WaitAsync();
            try
            {
                // 如果已經是相同的，可以不用重新建立，直接返回
                if (_currentConfigType == configType && _currentProtocol != null)
                {
                    // With the same type and an existing protocol, the protocol is reused. A dock
                    // VCP protocol that is not ready is not reused: it falls through to the
                    // rebuild below.
                    var dockProtocol = _currentProtocol as AirVisionDockVCPProtocol;
                    if (dockProtocol == null || dockProtocol.IsReady)
                    {
                        // When the protocol is reused, R1 readiness is read from the
                        // R1DeviceManager snapshot, not from the protocol object.
                        if (IsR1IpcConfig(configType))
                        {
                            return R1DeviceManager.Instance.GetSnapshot().IsCommandReady;
                        }
                        var statusProtocol = _currentProtocol as IAirVisionProtocolStatus;
                        if (statusProtocol != null)
                        {
                            return statusProtocol.IsReady;
                        }
                        return true; // 不需要重新創建
                    }
                }

                // The old protocol is detached from the monitor handler before it is dropped, so
                // only the new protocol can get the handler later.
                if (_currentProtocol is IAirVisionVCPProtocolHandler oldHandler)
                {
                    await oldHandler.SetMonitorHandlerAsync(null);
                }
                
                // The state is cleared before the factory runs. If CreateProtocol throws, the
                // manager is already unconfigured and is not left on the old protocol.
                _currentProtocol = null;
                _currentConfigType = AirVisionDeviceType.None;

                _currentProtocol = DeviceProtocolFactory.CreateProtocol(configType);
                _currentConfigType = configType;
                if (IsR1IpcConfig(configType))
                {
                    return R1DeviceManager.Instance.GetSnapshot().IsCommandReady;
                }
                // A newly built non-R1 protocol reports success here without its IsReady being
                // consulted.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[AirVisionDeviceManager::ConfigureAsync] Failed to configure device protocol for config type {ConfigType}. Exception: {ExceptionMessage}", configType, ex.ToString());

                // 確保失敗時清理資源
                if (_currentProtocol is IAirVisionVCPProtocolHandler handler)
                {
                    await handler.SetMonitorHandlerAsync(null);
                }
                
                _currentProtocol = null;
                _currentConfigType = AirVisionDeviceType.None;

                throw; // 讓呼叫端知道失敗原因
            }
            finally
            {
                _deviceAccessSemaphore.Release();
            }
        }

        /// <summary>
        /// Detaches any monitor handler and returns to the unconfigured state. Calling it when
        /// nothing is configured just leaves the state as None.
        /// </summary>
        public async Task DisconnectAsync()
        {
            await _deviceAccessSemaphore.WaitAsync();
            try
            {
                if (_currentProtocol is IAirVisionVCPProtocolHandler handler)
                {
                    await handler.SetMonitorHandlerAsync(null);
                }

                _currentProtocol = null;
                _currentConfigType = AirVisionDeviceType.None;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _deviceAccessSemaphore.Release();
            }
        }

        /// <summary>
        /// For R1, a snapshot that is not command-ready is logged with its phase details and gives
        /// false without touching the protocol. Otherwise the protocol's own connection check
        /// decides. A protocol without a status interface, a missing protocol, or any exception all
        /// give false.
        /// </summary>
        public async Task<bool> UpdateGlassesConnectionStatus()
        {
            try
            {
                if (IsR1IpcConfig(_currentConfigType))
                {
                    var snapshot = R1DeviceManager.Instance.GetSnapshot();
                    if (!snapshot.IsCommandReady)
                    {
                        Log.Information("[AirVisionDeviceManager::UpdateGlassesConnectionStatus] R1 skipped. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                            snapshot.Phase,
                            snapshot.Owner,
                            snapshot.PipeConnected,
                            snapshot.SdkReady,
                            snapshot.BlockedReason);
                        return false;
                    }
                }

                var statusProtocol = _currentProtocol as IAirVisionProtocolStatus;
                if (statusProtocol != null)
                {
                    try
                    {
                        // This runs without the semaphore, so it uses whatever protocol is current
                        // at the moment of the call.
                        var check = await statusProtocol.CheckDeviceConnectedAsync();
                        return check;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::UpdateGlassesConnectionStatus] Error: " + ex.ToString());
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::UpdateGlassesConnectionStatus] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 檢查目前設備連線是否就緒。
        /// - AirVision_DockWithR1：直接回傳 true。
        /// - AirVision_R1：以 R1DeviceManager 的 snapshot（IsCommandReady）作為判斷基礎。
        /// - 其他：回傳 _currentProtocol 的 IsReady。
        /// </summary>
        public async Task<bool> CheckAndReConnectIfNeed()
        {
            // DockWithR1 is treated as always ready, whatever its protocol reports.
            if (_currentConfigType == AirVisionDeviceType.AirVision_DockWithR1)
            {
                return true;
            }

            if (IsR1IpcConfig(_currentConfigType))
            {
                var snapshot = R1DeviceManager.Instance.GetSnapshot();
                return snapshot.IsCommandReady;
            }

            // A protocol that has no status interface counts as not ready here, while the command
            // methods below let such a protocol through.
            var handler2 = _currentProtocol as IAirVisionProtocolStatus;
            return handler2 != null && handler2.IsReady;
        }

        /// <summary>
        /// This method is not async, so both guard exceptions are thrown at the moment of the call
        /// and not inside the returned Task. Faults raised by the protocol only appear when the
        /// caller awaits.
        /// </summary>
        public Task<string> GetCapabilityString()
        {
            if (_currentProtocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，提前拋出異常
            var handler = _currentProtocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            return _currentProtocol.GetCapabilityString();
        }

        /// <summary>
        /// The protocol is configured on demand, and re-configured once if it is not ready, before
        /// the version is read. configType is used only for those configure calls, and a false
        /// result from them only logs a warning.
        /// </summary>
        public async Task<DeviceValueInfo> GetFWVersion(AirVisionDeviceType configType)
        {
            if (_currentProtocol == null)
            {
                if (!await Instance.ConfigureAsync(configType))
                {
                    Log.Warning("[DisplayWidgetCenter::GetFWVersion] AirVision device is not ready after configuration.");
                }
            }

            // A local copy is used so the null and ready checks and the final call all act on the
            // same protocol object.
            var protocol = _currentProtocol;
            if (protocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，先嘗試重新配置
            var handler = protocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                // Re-configuring only rebuilds a dock VCP protocol of the same type, or a protocol
                // of a different type. A same-type non-dock protocol that is not ready is reused
                // as it is, so the check below still throws.
                await Instance.ConfigureAsync(configType);
                protocol = _currentProtocol;
            }

            if (protocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議仍沒有就緒，提前拋出異常
            var handler2 = protocol as IAirVisionProtocolStatus;
            if (handler2 != null && !handler2.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            return await protocol.GetValueAsync(AirVisionVCPCode.GetVCPVersion);
        }

        /// <summary>
        /// Like the other command methods, this one rejects a missing or not-ready protocol and
        /// then calls the protocol directly without taking the semaphore.
        /// </summary>
        public async Task<bool> GetToggleValueCMD(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item)
        {
            if (_currentProtocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，提前拋出異常
            var handler = _currentProtocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            return await _currentProtocol.GetToggleValue(parameter, item);
        }

        public async Task SetToggleValueCMD(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item, object value)
        {
            if (_currentProtocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，提前拋出異常
            var handler = _currentProtocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            await _currentProtocol.SetToggleValue(parameter, item, value);
            return;
        }
        public async Task<DeviceValueInfo> GetValueCMD(AirVisionVCPCode parameter)
        {
            if (_currentProtocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，提前拋出異常
            var handler = _currentProtocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            return await _currentProtocol.GetValueAsync(parameter);
        }

        public async Task SetValueCMD(AirVisionVCPCode parameter, object value)
        {
            if (_currentProtocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，提前拋出異常
            var handler = _currentProtocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            await _currentProtocol.SetValueAsync(parameter, value);
            return;
        }

        /// <summary>
        /// Readiness is checked first. The full read then runs inside the semaphore, so it cannot
        /// overlap a configure, a disconnect or a handler attach.
        /// </summary>
        public async Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllDeviceValuesAsync()
        {
            if (_currentProtocol == null)
                throw new InvalidOperationException("DeviceManager is not configured.");

            // 如果裝置或協議沒有就緒，提前拋出異常
            var handler = _currentProtocol as IAirVisionProtocolStatus;
            if (handler != null && !handler.IsReady)
            {
                throw new InvalidOperationException("Device is not connected or protocol not active.");
            }

            await _deviceAccessSemaphore.WaitAsync();
            try
            {
                return await _currentProtocol.ReadAllValuesAsync();
            }
            finally
            {
                _deviceAccessSemaphore.Release();
            }
        }

        /// <summary>
        /// 查詢當前 AirVision 設備協議是否需要掛載 VCP monitor handler。
        /// </summary>
        /// <returns>協議實作 IAirVisionVCPProtocolHandler 時為 true。</returns>
        public bool IsVcpHandlerRequired => _currentProtocol is IAirVisionVCPProtocolHandler;

        /// <summary>
        /// 當前協議實作 <see cref="IAirVisionProtocolStatus"/> 且 IsReady 為 true 時回傳 true，否則為 false。
        /// </summary>
        public bool IsVcpProtocolActive =>
            (_currentProtocol as IAirVisionProtocolStatus)?.IsReady ?? false;

        /// <summary>
        /// 將外部掃描到的 VCP monitor handler 設定到當前的設備協議上。
        /// </summary>
        /// <param name="handler">已初始化過的 VCP monitor handler。</param>
        /// <exception cref="InvalidOperationException">
        /// 若當前設備協議不支援掛載 VCP monitor handler。
        /// 呼叫端應先確認 IsVcpHandlerRequired 為 true 再呼叫本方法。
        /// </exception>
        public async Task SetVcpMonitorHandlerAsync(object handler)
        {
            // This check runs before the semaphore is taken, so the cast below assumes the
            // protocol was not swapped in between.
            if (!IsVcpHandlerRequired)
            {
                throw new InvalidOperationException("Current device protocol does not require a VCP monitor handler.");
            }

            await _deviceAccessSemaphore.WaitAsync();
            try
            {
                // The handler is set first. It is what a connectable protocol needs in place
                // before ConnectAsync can activate it.
                var vcpProtocol = (IAirVisionVCPProtocolHandler)_currentProtocol;
                await vcpProtocol.SetMonitorHandlerAsync(handler);

                // The handle is what the dock protocol waits for: connecting it here activates
                // its VCP reads and writes.
                if (_currentProtocol is IAirVisionConnectableProtocol connectable)
                    await connectable.ConnectAsync();
            }
            finally
            {
                _deviceAccessSemaphore.Release();
            }
        }

        /// <summary>
        /// 取得目前設定在當前協議上的 VCP monitor handler。
        /// 若當前協議不支援 VCP monitor，回傳 null。
        /// </summary>
        public object GetVcpMonitorHandler()
        {
            // Returns null when there is no protocol or when the current protocol is not a VCP
            // handler type.
            if (IsVcpHandlerRequired)
            {
                var vcpProtocol = (IAirVisionVCPProtocolHandler)_currentProtocol;
                return vcpProtocol.GetMonitorHandler();
            }
            return null;
        }

    }
}
