using System.Runtime.InteropServices;
using CydaVia;
using System;
using DisplayWidgetCenter.Pages;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Union for size_t and void* in c++
    /// void* is 8 bytes
    /// size_t is 4 bytes
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public class IntPtrOverUint
    {
        /// <summary>
        /// Union for size_t and void* in c++
        /// </summary>
        [FieldOffset(0)]
        public IntPtr IPtr;
        /// <summary>
        /// Union for size_t and void* in c++
        /// </summary>
        [FieldOffset(0)]
        public uint Value;
    }
}

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 快捷方式獲取工具
    /// </summary>
    [ComImport]
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
    public interface IWshShell
    {
        /// <summary>
        /// Method
        /// </summary>
        /// <param name="PathLink"></param>
        /// <returns>快捷方式IWshShortcut</returns>
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([MarshalAs(UnmanagedType.BStr), In] string PathLink);
    }

    /// <summary>
    /// WshShell object (CLSID 72C24DD5-D70A-438B-8A42-98424B88AFB8), seen through IWshShell
    /// </summary>
    [ComImport]
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface WshShell : IWshShell
    {
    }

    /// <summary>
    /// Shortcut (.lnk) returned by IWshShell.CreateShortcut
    /// </summary>
    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        /// <summary>
        /// Property
        /// </summary>
        [DispId(1004)]
        string TargetPath { get; set; }
    }
}
