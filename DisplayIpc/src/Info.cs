/*
 * Per-read state: a fixed 2048-byte chunk buffer, plus a builder that accumulates decoded text
 * until a whole pipe message has arrived.
 */
using System.Text;

namespace DisplayIpc
{
    public sealed class Info
    {
        public const int BufferSize = 2048;
        public readonly byte[] Buffer;
        public readonly StringBuilder StringBuilder;

        public Info()
        {
            Buffer = new byte[BufferSize]; // Initialize the buffer
            StringBuilder = new StringBuilder(); // Initialize the StringBuilder
        }
    }

}
