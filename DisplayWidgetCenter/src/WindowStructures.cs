using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Structures passed to the user32 calls in WindowController and EnumDisplay.
    /// </summary>
    public class WindowStructures
    {
        /// <summary>
        /// Window or monitor rectangle in screen pixels; Right and Bottom are exclusive.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
