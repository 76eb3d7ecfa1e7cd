/*
 * A serializable message record holding a command type, a VCP code with its value and maximum,
 * capability text and an error code; each new instance gets its own Guid.
 */
using System;

namespace DisplayWidgetCenter
{
    [Serializable]
    public class R1SDKMessage
    {
        public Guid MessageId = Guid.NewGuid();
        public R1SDKMessageType CommandType;

        public int VCPCode;
        public ushort MaximumValue;
        public ushort Value;

        public string Capabilities = string.Empty;

        public APIError ErrorCode;

    }
}
