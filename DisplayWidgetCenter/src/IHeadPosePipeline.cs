/*
 * Negotiates the head-pose transport, yielding a transport and UDP port, can roll it back, and
 * starts or stops the ADT pipeline.
 */
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface IHeadPosePipeline
    {
        bool IsEnabled { get; }

        int HeadTrackingFrequencyHz { get; }

        /// <summary>
        /// The port matters only when the transport is Udp.
        /// </summary>
        Task<(TransportType transport, int udpPort)> NegotiateTransportAsync();

        Task RollbackTransportAsync();

        Task StartAdtPipelineAsync();

        Task StopAdtPipelineAsync();
    }
}
