using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// VirtualScreen.exe is an x64 build: the Virtual Screen tab and page exist only on an x64
    /// Windows host.
    /// </summary>
    public static class VirtualScreenHostSupport
    {
        public static bool IsSupported => RuntimeInformation.OSArchitecture == Architecture.X64;
    }
}
