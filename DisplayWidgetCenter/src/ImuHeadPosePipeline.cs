using System.Threading.Tasks;
using DisplayWidgetCenter.GameAssistSettings;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The head-pose side of the R1 lifecycle: the game-assist IMU service, which receives the
    /// poses the SDK service sends and runs them through the ADT pipeline.
    /// </summary>
    public sealed class ImuHeadPosePipeline : IHeadPosePipeline
    {
        public static ImuHeadPosePipeline Instance { get; } = new ImuHeadPosePipeline();

        private ImuHeadPosePipeline() { }

        public bool IsEnabled => IMUControlService.Instance.IsEnabled;

        public int HeadTrackingFrequencyHz => IMUControlService.Instance.HeadTrackingFrequencyHz;

        public async Task<(TransportType transport, int udpPort)> NegotiateTransportAsync()
            => await IMUControlService.Instance.NegotiateTransportAsync();

        public Task RollbackTransportAsync() => IMUControlService.Instance.RollbackTransportAsync();

        public Task StartAdtPipelineAsync() => IMUControlService.Instance.StartAdtPipelineAsync();

        public Task StopAdtPipelineAsync() => IMUControlService.Instance.StopAdtPipelineAsync();
    }
}
