/*
 * Interop declarations for a native library called with the cdecl convention: error constants,
 * callback delegate shapes, and a table of raw function pointers with its context.
 */
using System;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// The delegate returns a byte rather than a bool, so marshalling does not assume the four-byte
    /// Win32 BOOL.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate byte AdtDataDelegate(IntPtr ctx, ref AdtPoseData outPose);

    /// <summary>
    /// 0 means success, and every failure is a distinct negative number.
    /// </summary>
    internal static class AdtError
    {
        public const int OK = 0;
        public const int ERR_NOT_INITIALIZED = -1;
        public const int ERR_ALREADY_INITIALIZED = -2;
        public const int ERR_ALREADY_RUNNING = -3;
        public const int ERR_NOT_RUNNING = -4;
        public const int ERR_INVALID_PARAM = -5;
        public const int ERR_INVALID_CONFIG = -6;
        public const int ERR_VIGEM_FAILED = -7;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AdtFilterProcessDelegate(IntPtr ctx, IntPtr input, IntPtr output);

    /// <summary>
    /// Process, Reset and WarmStart are raw pointers. Their shapes match the delegates in this
    /// file: (ctx, input, output), (ctx) and (ctx, pose). Size comes first, so the table's length
    /// travels with it.
    /// </summary>
    internal struct AdtFilterVTable
    {
        public int Size;
        public IntPtr Ctx;
        public IntPtr Process;
        public IntPtr Reset;
        public IntPtr WarmStart;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AdtFilterVoidDelegate(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AdtFilterWarmStartDelegate(IntPtr ctx, IntPtr pose);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate byte AdtIsRunningDelegate(IntPtr ctx);
}
