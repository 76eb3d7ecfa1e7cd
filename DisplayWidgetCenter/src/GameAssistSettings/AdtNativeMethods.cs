/*
 * Declares the sequential structs, cdecl callback delegates and P/Invoke entry points that managed
 * code uses to drive the native head-tracking pipeline. A managed output, such as the FreeTrack
 * plugin, builds an AdtOutputVTable through Create and passes a GCHandle to itself as Ctx. The
 * native side hands that Ctx back into each callback, where it is turned back into the object.
 * Tables go in by ref to ADT_AddOutput under a string id, and that same id later disables or
 * removes the output. Field order in each struct must match the native layout, because Sequential
 * layout maps the fields in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// One head pose as the ADT pipeline carries it: position, then rotation in degrees, then a
    /// timestamp in nanoseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AdtPoseData
    {
        public float X;
        public float Y;
        public float Z;
        public float Pitch;
        public float Roll;
        public float Yaw;
        /// <summary>
        /// The six floats fill 24 bytes, so Timestamp falls at offset 24, which is already
        /// 8-aligned, and the struct is 32 bytes with no padding.
        /// </summary>
        public ulong Timestamp;
    }

    /// <summary>
    /// Cdecl has to match the convention of the DllImports, since native code calls these delegates
    /// through raw function pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AdtVoidDelegate(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AdtOutputUpdateDelegate(IntPtr ctx, IntPtr rawPose, IntPtr processedPose);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AdtOutputVoidDelegate(IntPtr ctx);

    /// <summary>
    /// Returns a byte, so the native side reads a single 0 or 1. FreeTrackOutputPlugin returns 1
    /// while its running flag is nonzero.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate byte AdtOutputIsRunningDelegate(IntPtr ctx);

    /// <summary>
    /// The pose source the pipeline polls (Data returns 1 with a new pose, 0 without).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AdtSourceVTable
    {
        public int Size;
        public IntPtr Ctx;
        public IntPtr Data;
        public IntPtr Start;
        public IntPtr Stop;
        public IntPtr IsRunning;
    }

    /// <summary>
    /// An output the pipeline hands each pose to, raw and processed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AdtOutputVTable
    {
        /// <summary>
        /// Create sets this to Marshal.SizeOf of the struct. On 64-bit that is the 4-byte int plus
        /// 4 bytes of padding plus five 8-byte pointers, 48 bytes; on 32-bit it is 4 + 5 × 4 = 24.
        /// </summary>
        public int Size;
        public IntPtr Ctx;
        public IntPtr Update;
        public IntPtr IsRunning;
        public IntPtr Start;
        public IntPtr Stop;

        /// <summary>
        /// The table for one output: ctx is its GCHandle, and the delegates stay referenced by
        /// the output while the pipeline holds the table.
        /// </summary>
        public static AdtOutputVTable Create(GCHandle handle, AdtOutputUpdateDelegate update, AdtOutputIsRunningDelegate isRunning,
            AdtOutputVoidDelegate start, AdtOutputVoidDelegate stop)
        {
            // Ctx is only the IntPtr form of the handle. If the handle is freed while the pipeline
            // still holds this table, the callbacks' GCHandle.FromIntPtr(ctx) no longer resolves
            // to the output.
            return new AdtOutputVTable
            {
                Size = Marshal.SizeOf(typeof(AdtOutputVTable)),
                Ctx = GCHandle.ToIntPtr(handle),
                Update = Marshal.GetFunctionPointerForDelegate(update),
                IsRunning = Marshal.GetFunctionPointerForDelegate(isRunning),
                Start = Marshal.GetFunctionPointerForDelegate(start),
                Stop = Marshal.GetFunctionPointerForDelegate(stop)
            };
        }
    }

    /// <summary>
    /// The native head-tracking pipeline (source → remap → recenter → correction → filter →
    /// outputs). The library is named here AdtPipeline (AdtPipeline.dll); every call returns an
    /// AdtError code.
    /// </summary>
    internal static class AdtNativeMethods
    {
        /// <summary>
        /// Every entry point below names this constant, so the DLL name is set in one place.
        /// </summary>
        private const string Library = "AdtPipeline.dll";

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_Initialize();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_Shutdown();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetSource(ref AdtSourceVTable source);

        /// <summary>
        /// CharSet.Ansi passes the id as a null-terminated narrow string. ADT_RemoveOutput and
        /// ADT_SetOutputEnabled find the output by that same id.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ADT_AddOutput(string id, ref AdtOutputVTable output);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ADT_RemoveOutput(string id);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ADT_SetOutputEnabled(string id, int enabled);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetFilter(ref AdtFilterVTable filter);

        /// <summary>IntPtr.Zero clears the filter.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetFilter(IntPtr filter);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_StartPipeline();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_StopPipeline();

        /// <summary>
        /// The units are in the parameter names: microseconds here, nanoseconds for the horizon,
        /// the same unit as AdtPoseData.Timestamp. For example, 1000 µs is one poll per
        /// millisecond.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetPollInterval(uint intervalUs);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetPredictionHorizon(ulong horizonNs);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetPredictorSampleCount(uint sampleCount);

        /// <summary>
        /// Reading with this out call and writing back through ADT_SetCorrectionConfig by ref keeps
        /// any fields left untouched at the values the pipeline already holds.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_GetCorrectionConfig(out AdtCorrectionConfig config);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetCorrectionConfig(ref AdtCorrectionConfig config);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_SetAxisRemapConfig(ref AdtAxisRemapConfig config);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_RecenterPose();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADT_EmitZeroPose();
    }
}
