/*
 * Message exchanged with the R1 SDK side, carrying one VCP command, its values, capabilities,
 * error code and transport details.
 */
using System;

namespace DisplayWidgetCenter
{
    [Serializable]
    public class R1SDKMessage
    {
        /// <summary>
        /// Each new instance gets a fresh identifier at construction.
        /// </summary>
        public Guid MessageId = Guid.NewGuid();
        public R1SDKMessageType CommandType;
        public int VCPCode;
        public ushort MaximumValue;
        public ushort Value;
        public string Capabilities = string.Empty;
        public APIError ErrorCode;
        public TransportType PreferredTransport;
        public TransportType ActualTransport;
        public int UdpPort;
        public int HeadTrackingFrequencyHz = 120;
    }
}
