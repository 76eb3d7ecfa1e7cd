using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Serilog;

namespace DisplayWidgetCenter;

/// <summary>
/// AirVision R1 設備 IPC 控制器實作 / AirVision R1 device IPC controller implementation.
///
/// 將 SDK 原生 API 包裝為 IAirVisionController 介面，MainWindow 透過此類別操作設備，
/// 不直接持有 SDK 引用 / Wraps SDK native APIs into the IAirVisionController interface.
/// </summary>
public sealed class AirVisionR1IpcController : IAirVisionController
{
    private readonly AirVisionR1IPCClientHelper _helper;

    public AirVisionR1IpcController(AirVisionR1IPCClientHelper helper)
    {
        // A null helper fails here at construction rather than on the first device command.
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        // The helper's events are re-raised through this controller, so callers subscribe here and
        // never touch the helper. The helper keeps a reference to this instance through these
        // handlers.
        _helper.ClientConnectEvent += OnClientConnected;
        _helper.ClientDisconnectedEvent += OnClientDisconnected;
    }

    /// <summary>IPC 與 SDK 兩層是否同時連線 / Whether both IPC and SDK layers are connected.</summary>
    public bool IsConnected => AirVisionR1IPCClientHelper.IsConnected;

    /// <summary>AVIOSrv IPC pipe 是否已連線 / Whether the AVIOSrv IPC pipe is connected.</summary>
    public bool IsPipeConnected => _helper.IsPipeConnected;

    /// <summary>AVIOSrv 上報 SDKStatus=DXR 後才為 true；pipe alive 不代表可以下指令
    /// （AIR 版 GetMoniterInfoCLR 舊 build 會永遠 NotFoundDevice）
    /// / True after AVIOSrv reports SDKStatus=DXR; pipe alive doesn't mean ready to
    /// accept commands (legacy AIR GetMoniterInfoCLR builds return NotFoundDevice).</summary>
    public bool IsSdkReady => _helper.IsSdkReady;

    /// <summary>設備已建立 IPC 連線時觸發 / Raised when device IPC connection is established.</summary>
    public event Action? ClientConnected;

    /// <summary>設備 IPC 連線斷開時觸發 / Raised when device IPC connection is lost.</summary>
    public event Action? ClientDisconnected;

    // ====== 事件轉發 / Event forwarding ======

    private void OnClientConnected() => ClientConnected?.Invoke();
    /// <summary>
    /// With no subscribers the ?. drops the notification without error.
    /// </summary>
    private void OnClientDisconnected() => ClientDisconnected?.Invoke();

    // ====== 服務與連線 / Service & connection ======

    /// <summary>
    /// 確保 IPC 服務已啟動且 Named Pipe 連線建立（見 AirVisionR1IPCClientHelper.EnsureServiceAndPipeAsync）
    /// / Ensures IPC service is running and Named Pipe connection is established.
    /// </summary>
    public Task<bool> EnsureServiceAndPipeAsync() =>
        _helper.EnsureServiceAndPipeAsync();

    /// <summary>
    /// 嘗試啟動 SDK 連線（單次）/ Attempts to start SDK connection (single attempt).
    /// </summary>
    /// <param name="attempt">重試次數索引 / Retry index</param>
    public Task<StartSdkConnectionResult> StartSdkConnectionAsync(int attempt) =>
        _helper.StartSdkConnectionOnceAsync(attempt);

    /// <summary>
    /// 中斷與 SDK 的連線並釋放資源（登出時呼叫）/ Disconnects from SDK and releases resources (called on logout).
    /// </summary>
    public Task DisconnectAsync() => _helper.DisconnectSDKAsync();

    public void SetLifecycleCommandGate(CommandGate gate, string reason) =>
        _helper.SetLifecycleCommandGate(gate, reason);

    // ====== 服務生命週期 / Service lifecycle ======

    /// <summary>此實作不執行任何動作 / No-op in this implementation.</summary>
    public void LaunchService() { }

    /// <summary>
    /// 終止 SDK 後端服務程序 / Terminates the SDK backend service process.
    /// </summary>
    /// <returns>成功送出終止訊號時回傳 true / True if termination signal was sent successfully</returns>
    public bool TerminateService() => _helper.TerminateR1SDKService();

    // ====== Head Tracking ======

    public Task<APIError> StartHeadTrackingAsync(TransportType preferredTransport, int udpPort, int frequencyHz) =>
        _helper.StartHeadTrackingAsync(preferredTransport, udpPort, frequencyHz);

    public Task<bool> StopHeadTrackingAsync() =>
        _helper.StopHeadTrackingAsync();

    // ====== 顯示參數 / Display parameter ======

    /// <summary>
    /// 透過 DDC/CI 設定顯示器 VCP 參數（亮度/對比/色彩等）/ Sets display VCP parameter via DDC/CI.
    /// </summary>
    /// <param name="vcpCode">VCP 碼（如 0x10=亮度/ 0x12=對比/ 0x16=紅/ 0x18=綠/ 0x1A=藍）/ VCP code (e.g. 0x10=brightness)</param>
    /// <param name="value">設定值 / Value to set</param>
    public async Task SDKSetVCPCommandAsync(byte vcpCode, int value)
    {
        // X2 prints the code as two hex digits, so brightness (16) logs as 0x10, matching the
        // codes listed above.
        Log.Debug("[VCP] SET vcpCode=0x{VcpCode:X2} value={Value}", vcpCode, value);
        var sw = Stopwatch.StartNew();
        try
        {
            await _helper.SDKSetVCPCommand(vcpCode, value);
        }
        finally
        {
            sw.Stop();
            Log.Debug("[VCP] SET done vcpCode=0x{VcpCode:X2} elapsed={ElapsedMs}ms",
                vcpCode, sw.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// 取得顯示器 VCP 參數目前值 / Gets the current value of a display VCP parameter.
    /// </summary>
    /// <param name="vcpCode">VCP 碼 / VCP code</param>
    /// <param name="value">目前值 / Current value</param>
    /// <param name="maximum">最大值 / Maximum value</param>
    /// <returns>成功時回傳 true / True on success</returns>
    public bool SDKGetVCPCommand(byte vcpCode, ref int value, ref int maximum)
    {
        Log.Debug("[VCP] GET vcpCode=0x{VcpCode:X2}", vcpCode);
        var sw = Stopwatch.StartNew();
        // Starts false so that if the helper throws, the finally block still logs ok=False before
        // the exception propagates to the caller.
        bool result = false;
        try
        {
            result = _helper.SDKGetVCPCommand(vcpCode, ref value, ref maximum);
        }
        finally
        {
            sw.Stop();
            // Logged after the call, so value and max show the helper's output on success; if the
            // call throws, they show whatever the caller passed in.
            Log.Debug("[VCP] GET done vcpCode=0x{VcpCode:X2} value={Value} max={Max} ok={Ok} elapsed={ElapsedMs}ms",
                vcpCode, value, maximum, result, sw.ElapsedMilliseconds);
        }
        // Reached only when the helper returned normally; it carries the helper's own success
        // flag.
        return result;
    }

    /// <summary>
    /// 取得設備能力字串 / Gets the device capability string.
    /// </summary>
    public Task<string> SDKGetCapabilityStringAsync() =>
        _helper.SDKGetCapabilityString();

    // ====== 設備狀態 / Device status ======

    /// <summary>查詢眼鏡是否已物理連線 / Queries whether the glasses are physically connected.</summary>
    public Task<bool> GetGlassesConnectionAsync() =>
        _helper.GetGlassesConnectionAsync();
}
