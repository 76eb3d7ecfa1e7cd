// Stand-in for SharpDX's SharpDXException: the error a DirectX input call reports.
using System;

namespace SharpDX
{
    public class SharpDXException : Exception
    {
        public SharpDXException(string message)
            : base(message)
        {
        }
    }
}
