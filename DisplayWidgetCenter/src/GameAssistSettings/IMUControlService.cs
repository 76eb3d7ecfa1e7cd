/*
 * Runs the native ADT head-tracking pipeline through AdtNativeMethods from a lazily created
 * singleton. Construction initialises the native library, pushes configuration, and registers a
 * filter, a managed pose source and three outputs. EnableAsync negotiates a transport whose
 * PoseReceived handler caches the latest pose, and native code pulls that pose through StaticData.
 * StartAdtPipelineAsync re-registers anything missing, starts the pipeline and applies output
 * states. StopAdtPipelineAsync stops it, unregisters outputs and filter, and releases the
 * transport.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter.GameAssistSettings
{
    internal sealed class IMUControlService : IDisposable
    {
        private const string FreeTrackOutputId = "freetrack";
        private const string ViGEmOutputId = "vigem";
        private const string AdtUdpOutputId = "adt_udp";
        private const string PreviewOutputId = "preview";

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode builds the instance, and so runs
        /// InitPipeline, once, on the first access to Instance.
        /// </summary>
        private static readonly Lazy<IMUControlService> _instance =
            new Lazy<IMUControlService>(() => new IMUControlService());

        public static IMUControlService Instance => _instance.Value;

        /// <summary>
        /// Lets callers test for an instance without reading Instance, which would create one and
        /// initialise the native library.
        /// </summary>
        internal static bool HasInstance => _instance.IsValueCreated;

        private IHeadPoseTransport _transport;
        private bool _pipelineRunning;
        private bool _initFailed;
        private bool _disposed;
        private AdtPoseData _poseCache;
        /// <summary>
        /// Together with _poseCache this is a one-slot handoff: OnPoseReceived stores the pose and
        /// then sets the flag to 1, and StaticData swaps the flag back to 0.
        /// </summary>
        private int _hasNewPose;

        private GCHandle _selfHandle;
        /// <summary>
        /// These delegates are kept in fields because native code holds only function pointers made
        /// from them; without these references the garbage collector could reclaim them while they
        /// are registered.
        /// </summary>
        private AdtDataDelegate _dataDelegate;
        private AdtVoidDelegate _startDelegate;
        private AdtVoidDelegate _stopDelegate;
        private AdtIsRunningDelegate _isRunningDelegate;
        private int _sourceRunning;
        private FreeTrackOutputPlugin _freeTrack;
        private AdtUdpOutputPlugin _adtUdp;
        private PreviewOutputPlugin _preview;
        private AdtOutputVTable _freeTrackVTable;
        private AdtOutputVTable _viGEmVTable;
        private AdtOutputVTable _adtUdpVTable;
        private AdtOutputVTable _previewVTable;
        private GameAssistAdtConfig _adtConfig;
        private AccelaFilterPlugin _accelaFilter;
        private AdtFilterVTable _accelaFilterVTable;

        private IMUControlService()
        {
            InitPipeline();
        }

        public bool IsEnabled => _pipelineRunning;

        /// <summary>
        /// Falls back to 120 when the config was never loaded, for example when ADT_Initialize
        /// failed.
        /// </summary>
        public int HeadTrackingFrequencyHz =>
            _adtConfig == null ? 120 : _adtConfig.HeadTrackingFrequencyHz;

        internal PreviewPoseSnapshot LatestPreviewPose
        {
            get
            {
                if (!_pipelineRunning)
                    return null;
                return _preview?.LatestPose;
            }
        }

        /// <summary>
        /// When neither transport starts, the factory's exception propagates and _transport is left
        /// unchanged. The port is 0 for shared memory.
        /// </summary>
        public async Task<(TransportType Type, int Port)> NegotiateTransportAsync()
        {
            _transport = await HeadPoseTransportFactory.NegotiateAsync();
            _transport.PoseReceived += OnPoseReceived;
            var port = _transport is UdpHeadPoseTransport udp ? udp.Port : 0;
            return (_transport.Type, port);
        }

        /// <summary>
        /// Outputs and filter are re-registered first because StopAdtPipelineAsync removes them.
        /// Return codes 0 and -3 count as success; only then is _pipelineRunning set, FreeTrack and
        /// UDP outputs follow their plugins' IsOutputEnabled, and preview is always enabled.
        /// </summary>
        public Task StartAdtPipelineAsync()
        {
            if (_initFailed)
                return Task.CompletedTask;

            EnsureOutputsRegistered();

            var rc = AdtNativeMethods.ADT_StartPipeline();
            if (rc != 0 && rc != -3)
            {
                Log.Error($"[IMUControlService] ADT_StartPipeline failed: {rc}");
            }
            else
            {
                _pipelineRunning = true;
                ApplyFreeTrackAdtOutputEnabled();
                ApplyAdtUdpAdtOutputEnabled();
                if (_preview != null)
                    SetAdtOutputEnabled(PreviewOutputId, true);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The native pipeline stops before its outputs and filter are removed, and the transport
        /// feeding the source is released last.
        /// </summary>
        public async Task StopAdtPipelineAsync()
        {
            AdtNativeMethods.ADT_StopPipeline();
            UnregisterOutputsAndFilter();
            await DisposeTransportAsync();
            _pipelineRunning = false;
            Log.Information("[IMUControlService] ADT pipeline stopped and outputs unregistered.");
        }

        /// <summary>
        /// Releases only the transport; native outputs, the filter and the pipeline are left as
        /// they are.
        /// </summary>
        public async Task RollbackTransportAsync()
        {
            await DisposeTransportAsync();
            _pipelineRunning = false;
            Log.Information("[IMUControlService] Head-pose transport rolled back.");
        }

        /// <summary>
        /// ADT_Initialize codes other than 0 and -2 mark the service failed and skip the rest.
        /// Config is loaded first because each Apply* call reads it. Each Register* method catches
        /// its own errors, so a failed output leaves only that plugin null rather than setting
        /// _initFailed.
        /// </summary>
        private void InitPipeline()
        {
            try
            {
                var rc = AdtNativeMethods.ADT_Initialize();
                if (rc != 0 && rc != -2)
                {
                    Log.Error($"[IMUControlService] ADT_Initialize failed: {rc}");
                    _initFailed = true;
                    return;
                }

                _adtConfig = GameAssistAdtConfig.Load();
                ApplyPollIntervalConfig();
                ApplyPredictionConfig();
                ApplyAxisRemapConfig();

                RegisterAccelaFilter();
                ResetAdtCorrectionToIdentity();
                RegisterSourcePlugin();
                RegisterFreeTrackOutput();
                RegisterAdtUdpOutput();
                RegisterPreviewOutput();
                Log.Information("[IMUControlService] Pipeline initialised successfully.");
            }
            catch (Exception ex)
            {
                Log.Error("[IMUControlService::InitPipeline] " + ex);
                _initFailed = true;
            }
        }

        /// <summary>
        /// When not yet running, this only negotiates a transport; it does not set
        /// _pipelineRunning, which only StartAdtPipelineAsync does. On failure, whatever transport
        /// is held is released and false is returned.
        /// </summary>
        public async Task<bool> EnableAsync()
        {
            if (_pipelineRunning)
                return true;
            if (_initFailed)
            {
                Log.Warning("[IMUControlService] EnableAsync skipped — InitPipeline failed at startup.");
                return false;
            }

            try
            {
                await NegotiateTransportAsync();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("[IMUControlService::EnableAsync] " + ex);
                await DisposeTransportAsync();
                return false;
            }
        }

        public async Task DisableAsync()
        {
            if (!_pipelineRunning)
                return;
            await StopAdtPipelineAsync();
        }

        /// <summary>
        /// Unsubscribing first stops the loop from calling the handler. The Dispose that follows
        /// calls StopAsync again, which finds its fields already null.
        /// </summary>
        private async Task DisposeTransportAsync()
        {
            if (_transport != null)
            {
                _transport.PoseReceived -= OnPoseReceived;
                await _transport.StopAsync();
                _transport.Dispose();
                _transport = null;
            }
        }

        /// <summary>
        /// Native correction is left at identity; these arrays go to the FreeTrack plugin instead.
        /// The first three slots are neutral (sensitivity 1, no invert) and the last three come
        /// from the caller, so each argument needs at least three elements.
        /// </summary>
        public void SetFreeTrackCorrection(float[] sensitivity, bool[] invert)
        {
            var s = new[] { 1f, 1f, 1f, sensitivity[0], sensitivity[1], sensitivity[2] };
            var i = new[] { 0, 0, 0, invert[0] ? 1 : 0, invert[1] ? 1 : 0, invert[2] ? 1 : 0 };
            _freeTrack?.UpdateCorrectionConfig(s, i);
        }

        /// <summary>
        /// The plugin records the state even while the pipeline is stopped, and
        /// ApplyFreeTrackAdtOutputEnabled re-reads it at the next start.
        /// </summary>
        public void SetFreeTrackEnabled(bool enabled)
        {
            _freeTrack?.SetOutputEnabled(enabled);
            if (_freeTrack != null)
                SetAdtOutputEnabled(FreeTrackOutputId, enabled);
        }

        public void SetAdtUdpOutputEnabled(bool enabled)
        {
            _adtUdp?.SetOutputEnabled(enabled);
            if (_adtUdp != null)
                SetAdtOutputEnabled(AdtUdpOutputId, enabled);
        }

        public void SetAdtUdpOutputPort(int port)
        {
            _adtUdp?.SetPort(port);
        }

        /// <summary>
        /// Returns -1 when disposed, uninitialised or on an exception, and -4 when the pipeline is
        /// not running. Otherwise it returns the first non-zero native code, or 0 when both the
        /// recenter and the zero-pose emit succeed.
        /// </summary>
        public int RecenterPose()
        {
            if (_disposed || _initFailed)
            {
                Log.Warning("[IMUControlService] RecenterPose skipped because ADT is not initialised.");
                return -1;
            }

            if (!_pipelineRunning)
            {
                Log.Warning("[IMUControlService] RecenterPose skipped because ADT pipeline is not running.");
                return -4;
            }

            try
            {
                var rc = AdtNativeMethods.ADT_RecenterPose();
                if (rc != 0)
                {
                    Log.Warning("[IMUControlService] ADT_RecenterPose returned {rc}", rc);
                    return rc;
                }

                var emitRc = AdtNativeMethods.ADT_EmitZeroPose();
                if (emitRc != 0)
                {
                    Log.Warning("[IMUControlService] ADT_EmitZeroPose returned {rc}", emitRc);
                    return emitRc;
                }

                Log.Information("[IMUControlService] ADT pose recentered and zero pose emitted.");
                return 0;
            }
            catch (Exception ex)
            {
                Log.Error("[IMUControlService::RecenterPose] " + ex);
                return -1;
            }
        }

        /// <summary>
        /// Unregistering again covers outputs registered at construction when the pipeline never
        /// ran. The GCHandle is freed after ADT_Shutdown because the native source's context is
        /// that handle.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                DisableAsync().GetAwaiter().GetResult();
                UnregisterOutputsAndFilter();
                if (!_initFailed)
                    AdtNativeMethods.ADT_Shutdown();
                if (_selfHandle.IsAllocated)
                    _selfHandle.Free();
                _disposed = true;
            }
        }

        /// <summary>
        /// Runs on the transport's loop thread. The pose is written before the flag, so StaticData
        /// finds the cache filled once it sees 1.
        /// </summary>
        private void OnPoseReceived(object sender, HeadPoseData pose)
        {
            _poseCache = new AdtPoseData
            {
                X = pose.X,
                Y = pose.Y,
                Z = pose.Z,
                Pitch = pose.Pitch,
                Roll = pose.Roll,
                Yaw = pose.Yaw,
                Timestamp = (ulong)pose.TimestampNs
            };
            Interlocked.Exchange(ref _hasNewPose, 1);
        }

        /// <summary>
        /// Ctx carries the handle as a pointer, which the static callbacks turn back into this
        /// instance.
        /// </summary>
        private void RegisterSourcePlugin()
        {
            if (_selfHandle.IsAllocated)
                return;

            _selfHandle = GCHandle.Alloc(this);
            _dataDelegate = StaticData;
            _startDelegate = StaticStart;
            _stopDelegate = StaticStop;
            _isRunningDelegate = StaticIsRunning;

            var vtable = new AdtSourceVTable
            {
                Size = Marshal.SizeOf(typeof(AdtSourceVTable)),
                Ctx = GCHandle.ToIntPtr(_selfHandle),
                Data = Marshal.GetFunctionPointerForDelegate(_dataDelegate),
                Start = Marshal.GetFunctionPointerForDelegate(_startDelegate),
                Stop = Marshal.GetFunctionPointerForDelegate(_stopDelegate),
                IsRunning = Marshal.GetFunctionPointerForDelegate(_isRunningDelegate)
            };

            var rc = AdtNativeMethods.ADT_SetSource(ref vtable);
            if (rc != 0)
                Log.Warning("[IMUControlService] ADT_SetSource returned {rc}", rc);
        }

        /// <summary>
        /// Called from native code. With a pose pending it copies _poseCache and returns 1;
        /// otherwise it returns 0 and leaves outPose unassigned. So two calls with no new pose
        /// between them return 1 and then 0.
        /// </summary>
        private static byte StaticData(IntPtr ctx, ref AdtPoseData outPose)
        {
            var inst = (IMUControlService)GCHandle.FromIntPtr(ctx).Target;
            if (Interlocked.Exchange(ref inst._hasNewPose, 0) == 0)
                return 0;
            outPose = inst._poseCache;
            return 1;
        }

        private static void StaticStart(IntPtr ctx)
            => Interlocked.Exchange(ref ((IMUControlService)GCHandle.FromIntPtr(ctx).Target)._sourceRunning, 1);

        private static void StaticStop(IntPtr ctx)
            => Interlocked.Exchange(ref ((IMUControlService)GCHandle.FromIntPtr(ctx).Target)._sourceRunning, 0);

        private static byte StaticIsRunning(IntPtr ctx)
            => (byte)(Volatile.Read(ref ((IMUControlService)GCHandle.FromIntPtr(ctx).Target)._sourceRunning) != 0 ? 1 : 0);

        /// <summary>
        /// Skipped when the current config cannot be read. Otherwise every sensitivity becomes 1.0
        /// and every invert 0, whatever the array lengths.
        /// </summary>
        private void ResetAdtCorrectionToIdentity()
        {
            if (AdtNativeMethods.ADT_GetCorrectionConfig(out var cfg) != 0)
                return;

            for (var i = 0; i < cfg.Sensitivity.Length; i++)
                cfg.Sensitivity[i] = 1.0f;
            for (var i = 0; i < cfg.Invert.Length; i++)
                cfg.Invert[i] = 0;

            AdtNativeMethods.ADT_SetCorrectionConfig(ref cfg);
        }

        /// <summary>
        /// Defaults are 19 ms and 4 samples. A negative horizon clamps to 0 and is scaled to
        /// nanoseconds, so 19 ms becomes 19,000,000 ns; the sample count clamps to 2..8, so 1
        /// becomes 2 and 10 becomes 8.
        /// </summary>
        private void ApplyPredictionConfig()
        {
            try
            {
                var predMs = _adtConfig?.PredictionMs ?? 19.0;
                var samples = _adtConfig?.PredictorSampleCount ?? 4;
                var predNs = (ulong)(Math.Max(0.0, predMs) * 1_000_000.0);
                var rc = AdtNativeMethods.ADT_SetPredictionHorizon(predNs);
                if (rc != 0)
                    Log.Warning("[IMUControlService] ADT_SetPredictionHorizon returned {rc}", rc);

                var rc2 = AdtNativeMethods.ADT_SetPredictorSampleCount((uint)Math.Max(2, Math.Min(8, samples)));
                if (rc2 != 0)
                    Log.Warning("[IMUControlService] ADT_SetPredictorSampleCount returned {rc}", rc2);
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] ApplyPredictionConfig failed: {msg}", ex.Message);
            }
        }

        /// <summary>
        /// The default is 8333 µs, clamped to 1000..50000 µs, so 500 becomes 1000 and 60000 becomes
        /// 50000.
        /// </summary>
        private void ApplyPollIntervalConfig()
        {
            try
            {
                var intervalUs = _adtConfig?.PollIntervalUs ?? 8333;
                var rc = AdtNativeMethods.ADT_SetPollInterval((uint)Math.Max(1000, Math.Min(50000, intervalUs)));
                if (rc != 0)
                    Log.Warning("[IMUControlService] ADT_SetPollInterval returned {rc}", rc);
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] ApplyPollIntervalConfig failed: {msg}", ex.Message);
            }
        }

        /// <summary>
        /// Normalize runs before copying, and SourceAxis is cloned so the native config gets its
        /// own array.
        /// </summary>
        private void ApplyAxisRemapConfig()
        {
            try
            {
                var remap = _adtConfig?.AxisRemap ?? new GameAssistAxisRemapSettings();
                remap.Normalize();

                var cfg = new AdtAxisRemapConfig
                {
                    SourceAxis = (int[])remap.SourceAxis.Clone(),
                    Enabled = Array.ConvertAll(remap.Enabled, enabled => enabled ? 1 : 0)
                };
                var rc = AdtNativeMethods.ADT_SetAxisRemapConfig(ref cfg);
                if (rc != 0)
                    Log.Warning("[IMUControlService] ADT_SetAxisRemapConfig returned {rc}", rc);
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] ApplyAxisRemapConfig failed: {msg}", ex.Message);
            }
        }

        /// <summary>
        /// After a native rejection or an exception the plugin is disposed and left null, so
        /// EnsureOutputsRegistered retries on the next start.
        /// </summary>
        private void RegisterAccelaFilter()
        {
            if (_accelaFilter != null)
                return;

            try
            {
                _accelaFilter = new AccelaFilterPlugin();
                _accelaFilter.UpdateConfig(_adtConfig?.Accela);
                _accelaFilterVTable = _accelaFilter.FillVTable();
                var rc = AdtNativeMethods.ADT_SetFilter(ref _accelaFilterVTable);
                if (rc != 0)
                {
                    Log.Warning("[IMUControlService] ADT_SetFilter (Accela) returned {rc}", rc);
                    _accelaFilter.Dispose();
                    _accelaFilter = null;
                    return;
                }

                Log.Information("[IMUControlService] Accela filter registered.");
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] Accela filter registration failed: {msg}", ex.Message);
                _accelaFilter?.Dispose();
                _accelaFilter = null;
            }
        }

        /// <summary>
        /// Each output follows the same steps: create the plugin, fill its vtable, add it under its
        /// id, and dispose and null it if the add fails.
        /// </summary>
        private void RegisterFreeTrackOutput()
        {
            if (_freeTrack != null)
                return;

            try
            {
                _freeTrack = new FreeTrackOutputPlugin();
                _freeTrackVTable = _freeTrack.FillVTable();
                var rc = AdtNativeMethods.ADT_AddOutput(FreeTrackOutputId, ref _freeTrackVTable);
                if (rc != 0)
                {
                    Log.Warning("[IMUControlService] ADT_AddOutput (FreeTrack) returned {rc}", rc);
                    _freeTrack.Dispose();
                    _freeTrack = null;
                }
                else
                {
                    Log.Information("[IMUControlService] FreeTrack output registered.");
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] FreeTrack registration failed: {msg}", ex.Message);
                _freeTrack?.Dispose();
                _freeTrack = null;
            }
        }

        private void ApplyFreeTrackAdtOutputEnabled()
        {
            if (_freeTrack == null)
                return;
            SetAdtOutputEnabled(FreeTrackOutputId, _freeTrack.IsOutputEnabled);
        }

        private void ApplyAdtUdpAdtOutputEnabled()
        {
            if (_adtUdp == null)
                return;
            SetAdtOutputEnabled(AdtUdpOutputId, _adtUdp.IsOutputEnabled);
        }

        /// <summary>
        /// The output starts on port 4242, which SetAdtUdpOutputPort can change.
        /// </summary>
        private void RegisterAdtUdpOutput()
        {
            if (_adtUdp != null)
                return;

            try
            {
                _adtUdp = new AdtUdpOutputPlugin(4242);
                _adtUdpVTable = _adtUdp.FillVTable();
                var rc = AdtNativeMethods.ADT_AddOutput(AdtUdpOutputId, ref _adtUdpVTable);
                if (rc != 0)
                {
                    Log.Warning("[IMUControlService] ADT_AddOutput (AdtUdp) returned {rc}", rc);
                    _adtUdp.Dispose();
                    _adtUdp = null;
                }
                else
                {
                    Log.Information("[IMUControlService] ADT UDP output registered.");
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] ADT UDP output registration failed: {msg}", ex.Message);
                _adtUdp?.Dispose();
                _adtUdp = null;
            }
        }

        private void RegisterPreviewOutput()
        {
            if (_preview != null)
                return;

            try
            {
                _preview = new PreviewOutputPlugin();
                _previewVTable = _preview.FillVTable();
                var rc = AdtNativeMethods.ADT_AddOutput(PreviewOutputId, ref _previewVTable);
                if (rc != 0)
                {
                    Log.Warning("[IMUControlService] ADT_AddOutput (Preview) returned {rc}", rc);
                    _preview.Dispose();
                    _preview = null;
                }
                else
                {
                    Log.Information("[IMUControlService] Preview output registered.");
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] Preview output registration failed: {msg}", ex.Message);
                _preview?.Dispose();
                _preview = null;
            }
        }

        /// <summary>
        /// Each output is removed natively before its plugin is disposed, and the filter is cleared
        /// before the Accela plugin is disposed. Repeated calls skip fields that are already null.
        /// </summary>
        private void UnregisterOutputsAndFilter()
        {
            if (_freeTrack != null)
            {
                AdtNativeMethods.ADT_RemoveOutput(FreeTrackOutputId);
                _freeTrack.Dispose();
                _freeTrack = null;
            }
            if (_adtUdp != null)
            {
                AdtNativeMethods.ADT_RemoveOutput(AdtUdpOutputId);
                _adtUdp.Dispose();
                _adtUdp = null;
            }
            if (_preview != null)
            {
                AdtNativeMethods.ADT_RemoveOutput(PreviewOutputId);
                _preview.Dispose();
                _preview = null;
            }

            try
            {
                AdtNativeMethods.ADT_SetFilter(IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Log.Warning("[IMUControlService] ADT clear filter failed: {msg}", ex.Message);
            }

            _accelaFilter?.Dispose();
            _accelaFilter = null;
        }

        /// <summary>
        /// Missing plugins are noted before registering, because only a freshly created FreeTrack
        /// or UDP plugin needs its saved settings re-applied from GameAssistSettingsModel.
        /// </summary>
        private void EnsureOutputsRegistered()
        {
            var needFreeTrackSettings = _freeTrack == null;
            var needAdtUdpSettings = _adtUdp == null;
            if (_accelaFilter == null)
                RegisterAccelaFilter();
            if (needFreeTrackSettings)
                RegisterFreeTrackOutput();
            if (needAdtUdpSettings)
                RegisterAdtUdpOutput();
            if (_preview == null)
                RegisterPreviewOutput();

            if (needFreeTrackSettings || needAdtUdpSettings)
            {
                var model = GameAssistSettingsModel.Load();
                if (needFreeTrackSettings)
                    GameAssistRuntimeSettingsApplier.ApplyFreeTrackSettings(model, this);
                if (needAdtUdpSettings)
                    GameAssistRuntimeSettingsApplier.ApplyAdtUdpOutputSettings(model, this);
            }
        }

        private void SetAdtOutputEnabled(string outputId, bool enabled)
        {
            var rc = AdtNativeMethods.ADT_SetOutputEnabled(outputId, enabled ? 1 : 0);
            if (rc != 0)
                Log.Warning("[IMUControlService] ADT_SetOutputEnabled ({OutputId}) returned {rc}", outputId, rc);
        }
    }
}
