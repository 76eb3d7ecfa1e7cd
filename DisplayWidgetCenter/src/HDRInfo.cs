/*
 * Reports and changes HDR (advanced color) state for a monitor, and tells whether a GDI display is
 * a built-in panel, through the Windows display-configuration functions in user32. Each public
 * method follows the same order. GetDisplayConfigBufferSizes sizes the path and mode arrays, and
 * QueryDisplayConfig fills them with the active paths. Then, for each path, its adapter LUID and
 * its source or target id are copied into the header of a request packet for
 * DisplayConfigGetDeviceInfo or DisplayConfigSetDeviceInfo. The HDR methods find the monitor by
 * substring-matching its friendly name; IsInternalDisplay matches the source's GDI name and reads
 * the target's output technology. No state is kept between calls, so every method re-queries the
 * current topology.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace DisplayWidgetCenter
{
    // https://techcommunity.microsoft.com/t5/windows-blog-archive/advanced-color-display-configuration-in-the-windows-10-may-2019/ba-p/339071#
    public class HDRInfo
    {

        //GetDisplayConfigBufferSizes
        //Retrieves the size of the buffers that are required to call the QueryDisplayConfig function.
        //若成功，回傳0
        [DllImport("user32", EntryPoint = "GetDisplayConfigBufferSizes")]
        private static extern Int32 GetDisplayConfigBufferSizes(QDC flags, out Int32 numPathArrayElements, out Int32 numModeInfoArrayElements);

        //QueryDisplayConfig
        //Retrieves information about all possible display paths for all display devices, or views, in the current setting.
        //若成功，回傳0
        //only「current」paths
        [DllImport("user32", EntryPoint = "QueryDisplayConfig")]
        private static extern Int32 QueryDisplayConfig(
            QDC flags,
            ref Int32 numPathArrayElements,
            [In, Out] DISPLAYCONFIG_PATH_INFO[] pathArray,
            ref Int32 numModeInfoArrayElements,
            [In, Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray,
            out DISPLAYCONFIG_TOPOLOGY_ID currentTopologyId);

        //QueryDisplayConfig
        //Retrieves information about all possible display paths for all display devices, or views, in the current setting.
        //若成功，回傳0
        [DllImport("user32", EntryPoint = "QueryDisplayConfig")]
        private static extern Int32 QueryDisplayConfig(
            QDC flags,
            ref Int32 numPathArrayElements,
            [In, Out] DISPLAYCONFIG_PATH_INFO[] pathArray,
            ref Int32 numModeInfoArrayElements,
            [In, Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray,
            IntPtr currentTopologyId);

        //DisplayConfigGetDeviceInfo
        //The DisplayConfigGetDeviceInfo function retrieves display configuration information about the device.
        //若成功，回傳0
        [DllImport("user32", EntryPoint = "DisplayConfigGetDeviceInfo")]
        private static extern Int32 DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO requestPacket);

        //DisplayConfigGetDeviceInfo
        //The DisplayConfigGetDeviceInfo function retrieves display configuration information about the device.
        //若成功，回傳0
        [DllImport("user32", EntryPoint = "DisplayConfigGetDeviceInfo")]
        private static extern Int32 DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME requestPacket);

        //DisplayConfigGetDeviceInfo
        //The DisplayConfigGetDeviceInfo function retrieves display configuration information about the device.
        //若成功，回傳0
        [DllImport("user32", EntryPoint = "DisplayConfigGetDeviceInfo")]
        private static extern Int32 DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_TARGET_DEVICE_NAME requestPacket);

        //DisplayConfigSetDeviceInfo
        //The DisplayConfigSetDeviceInfo function sets the configuration of the display device.
        [DllImport("User32.dll")]
        private static extern Int32 DisplayConfigSetDeviceInfo(ref DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE requestPacket);

        #region Structures

        /// <summary>
        /// Contains advanced color information for a target.
        /// </summary>
        private struct DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO
        {
            /// <summary>
            /// The methods below fill this header with type GET_ADVANCED_COLOR_INFO, the whole
            /// struct's byte size, and the target's adapter and id before the call, so the native
            /// side knows which target to describe and how large a packet it was given.
            /// </summary>
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            /// <summary>
            /// Bit field written by the OS; each property below masks one bit, so several can be
            /// true at once.
            /// </summary>
            public uint value;
            public DISPLAYCONFIG_COLOR_ENCODING colorEncoding;
            public int bitsPerColorChannel;

            /// <summary>
            /// Bit 0. Example: value 0x3 makes this and advancedColorEnabled true, while
            /// wideColorEnforced and advancedColorForceDisabled stay false.
            /// </summary>
            public bool advancedColorSupported { get { return (value & 0x1u) == 1; }}

            /// <summary>
            /// Bit 1; the mask leaves only 0 or 2, so comparing with 2 is the same as testing for
            /// nonzero.
            /// </summary>
            public bool advancedColorEnabled { get { return (value & 0x2u) == 2; } }

            /// <summary>
            /// Bit 2; CheckDeviceHDRStatus treats this bit being set as HDR not being on, even when
            /// bit 1 is set.
            /// </summary>
            public bool wideColorEnforced { get { return (value & 0x4u) == 4;} }

            /// <summary>
            /// Bit 3, mask 0x8.
            /// </summary>
            public bool advancedColorForceDisabled { get { return (value & 0x8u) == 8; } }
        }


        /// <summary>
        /// With the Unicode charset, each ByValTStr field below marshals as a fixed inline array of
        /// UTF-16 characters, which is how the native packet holds names, so Marshal.SizeOf gives
        /// the size the OS expects.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            /// <summary>
            /// 32 characters inline (64 bytes); IsInternalDisplay compares this GDI view name,
            /// ignoring case, with its argument.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string viewGdiDeviceName;
        }

        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_TARGET_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            /// <summary>
            /// A one-field struct so it takes the same 4 bytes as the native flags union and keeps
            /// the later fields at their native offsets.
            /// </summary>
            public DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS flags;
            /// <summary>
            /// The same technology values as the path target info, here reported per target name
            /// request.
            /// </summary>
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
            public UInt16 edidManufactureId;
            public UInt16 edidProductCodeId;
            public UInt32 connectorInstance;
            /// <summary>
            /// The friendly name that all three HDR methods match against the caller's name; 64
            /// UTF-16 characters inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string monitorFriendlyDeviceName;
            /// <summary>
            /// 128 characters inline; shrinking any of these fixed sizes would change
            /// Marshal.SizeOf and the header size sent to the OS.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string monitorDevicePath;
        }

        /// <summary>
        /// Packet for DisplayConfigSetDeviceInfo; SetDeviceHDRStatus copies its enable argument
        /// straight into value.
        /// </summary>
        private struct DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            /// <summary>
            /// Bit 0 asks for advanced color on (1) or off (0).
            /// </summary>
            public uint value;
        }

        /// <summary>
        /// A frequency as a fraction. Example: 60000 over 1001 is about 59.94 Hz, and ToString
        /// gives "60000 / 1001".
        /// </summary>
        private struct DISPLAYCONFIG_RATIONAL
        {
            public uint Numerator;
            public uint Denominator;

            public override string ToString()
            {
                return Numerator + " / " + Denominator;
            }
        }

        /// <summary>
        /// Width and height in pixels, used for the active and total sizes of a video signal.
        /// </summary>
        private struct DISPLAYCONFIG_2DREGION
        {
            public uint cx;
            public uint cy;
        };

        /// <summary>
        /// Values match the native enumeration, which starts at 1, so a zeroed struct holds no
        /// named member.
        /// </summary>
        private enum DISPLAYCONFIG_ROTATION
        {
            DISPLAYCONFIG_ROTATION_IDENTITY = 1,
            DISPLAYCONFIG_ROTATION_ROTATE90 = 2,
            DISPLAYCONFIG_ROTATION_ROTATE180 = 3
        }

        private enum DISPLAYCONFIG_SCANLINE_ORDERING
        {
            DISPLAYCONFIG_SCANLINE_ORDERING_UNSPECIFIED = 0,
            DISPLAYCONFIG_SCANLINE_ORDERING_PROGRESSIVE = 1,
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED = 2,
            /// <summary>
            /// Shares the value 2 with INTERLACED, so converting 2 back to a name yields one name
            /// for both.
            /// </summary>
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED_UPPERFIELDFIRST = 2,
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED_LOWERFIELDFIRST = 3
        }

        private enum DISPLAYCONFIG_SCALING
        {
            DISPLAYCONFIG_SCALING_IDENTITY = 1,
            DISPLAYCONFIG_SCALING_CENTERED = 2,
            DISPLAYCONFIG_SCALING_STRETCHED = 3,
            DISPLAYCONFIG_SCALING_ASPECTRATIOCENTEREDMAX = 4,
            DISPLAYCONFIG_SCALING_CUSTOM = 5,
            /// <summary>
            /// 128 sits apart from the 1 to 5 range and is not one of the sequential scaling kinds.
            /// </summary>
            DISPLAYCONFIG_SCALING_PREFERRED = 128
        }

        //defines the output connection technology used by display.
        //https://docs.microsoft.com/en-us/windows-hardware/drivers/ddi/d3dkmdt/ne-d3dkmdt-d3dkmdt_video_output_technology
        //https://docs.microsoft.com/zh-tw/windows/win32/api/d3dkmdt/ne-d3dkmdt-d3dkmdt_video_output_technology
        private enum DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY
        {
            /// <summary>
            /// OTHER is -1 and INTERNAL is the top bit, so the underlying type must stay a signed
            /// 32-bit int to hold both and to match the native field size.
            /// </summary>
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_OTHER = -1,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HD15 = 0,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SVIDEO = 1,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_COMPOSITE_VIDEO = 2,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_COMPONENT_VIDEO = 3,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DVI = 4,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HDMI = 5,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_LVDS = 6,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_D_JPN = 8,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SDI = 9,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EXTERNAL = 10,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED = 11,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EXTERNAL = 12,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED = 13,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SDTVDONGLE = 14,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_MIRACAST = 15,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INDIRECT_WIRED = 16,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INDIRECT_VIRTUAL = 17,
            /// <summary>
            /// unchecked is needed because 0x80000000 is larger than int.MaxValue; the value
            /// becomes int.MinValue. IsInternalDisplay tests for it.
            /// </summary>
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL = unchecked((int)0x80000000)
        }

        /// <summary>
        /// Held inside the target member of the mode union; its layout decides the union's size
        /// together with the other members.
        /// </summary>
        private struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
        {
            public ulong pixelRate;  // in Hz
            public DISPLAYCONFIG_RATIONAL hSyncFreq;
            public DISPLAYCONFIG_RATIONAL vSyncFreq;
            public DISPLAYCONFIG_2DREGION activeSize;
            public DISPLAYCONFIG_2DREGION totalSize;
            public uint videoStandard;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
        }

        #endregion

        #region Enumerations

        /// <summary>
        /// Chooses which packet layout DisplayConfigGetDeviceInfo or DisplayConfigSetDeviceInfo
        /// expects. The methods here send 1, 2, 9 and 10, each paired with its own struct.
        /// </summary>
        private enum DISPLAYCONFIG_DEVICE_INFO_TYPE
        {
            DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1,
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME = 2,
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE = 3,
            DISPLAYCONFIG_DEVICE_INFO_GET_ADAPTER_NAME = 4,
            DISPLAYCONFIG_DEVICE_INFO_SET_TARGET_PERSISTENCE = 5,
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_BASE_TYPE = 6,
            DISPLAYCONFIG_DEVICE_INFO_GET_SUPPORT_VIRTUAL_RESOLUTION = 7,
            DISPLAYCONFIG_DEVICE_INFO_SET_SUPPORT_VIRTUAL_RESOLUTION = 8,
            DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO = 9,
            DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE = 10,
            DISPLAYCONFIG_DEVICE_INFO_GET_SDR_WHITE_LEVEL = 11
        }

        /// <summary>
        /// Bit flags for both query calls. Every method here passes QDC_ONLY_ACTIVE_PATHS, and with
        /// that flag the topology argument must be null, which is why the IntPtr overload is called
        /// with IntPtr.Zero.
        /// </summary>
        private enum QDC
        {
            QDC_ALL_PATHS = 0x00000001,
            QDC_ONLY_ACTIVE_PATHS = 0x00000002,
            QDC_DATABASE_CURRENT = 0x00000004,
            QDC_VIRTUAL_MODE_AWARE = 0x00000010,
            QDC_INCLUDE_HMD = 0x00000020
        }

        /// <summary>
        /// Bit flags on each path; QueryDisplayConfig sets them and the methods here do not read
        /// them.
        /// </summary>
        private enum DISPLAYCONFIG_PATH
        {
            DISPLAYCONFIG_PATH_ACTIVE = 0x00000001,
            DISPLAYCONFIG_PATH_PREFERRED_UNSCALED = 0x00000004,
            DISPLAYCONFIG_PATH_SUPPORT_VIRTUAL_MODE = 0x00000008,
        }

        private enum DISPLAYCONFIG_TOPOLOGY_ID
        {
            DISPLAYCONFIG_TOPOLOGY_INTERNAL = 0x00000001,
            DISPLAYCONFIG_TOPOLOGY_CLONE = 0x00000002,
            DISPLAYCONFIG_TOPOLOGY_EXTEND = 0x00000004,
            DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x00000008,
        }

        /// <summary>
        /// IsInternalDisplay skips any path whose source lacks bit 0x1.
        /// </summary>
        private enum DISPLAYCONFIG_SOURCE_FLAGS
        {
            DISPLAYCONFIG_SOURCE_IN_USE = 0x00000001
        }

        private enum DISPLAYCONFIG_TARGET_FLAGS
        {
            DISPLAYCONFIG_TARGET_IN_USE = 0x00000001,
            DISPLAYCONFIG_TARGET_FORCIBLE = 0x00000002,
            DISPLAYCONFIG_TARGET_FORCED_AVAILABILITY_BOOT = 0x00000004,
            DISPLAYCONFIG_TARGET_FORCED_AVAILABILITY_PATH = 0x00000008,
            DISPLAYCONFIG_TARGET_FORCED_AVAILABILITY_SYSTEM = 0x00000010,
            DISPLAYCONFIG_TARGET_IS_HMD = 0x00000020
        }

        private enum DISPLAYCONFIG_PIXELFORMAT
        {
            DISPLAYCONFIG_PIXELFORMAT_8BPP = 1,
            DISPLAYCONFIG_PIXELFORMAT_16BPP = 2,
            DISPLAYCONFIG_PIXELFORMAT_24BPP = 3,
            DISPLAYCONFIG_PIXELFORMAT_32BPP = 4,
            DISPLAYCONFIG_PIXELFORMAT_NONGDI = 5,
        }

        private enum DISPLAYCONFIG_MODE_INFO_TYPE
        {
            DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE = 1,
            DISPLAYCONFIG_MODE_INFO_TYPE_TARGET = 2,
            DISPLAYCONFIG_MODE_INFO_TYPE_DESKTOP_IMAGE = 3
        }

        /// <summary>
        /// Filled into colorEncoding by the advanced color request; RGB is 0, so a zeroed packet
        /// reads as RGB.
        /// </summary>
        private enum DISPLAYCONFIG_COLOR_ENCODING
        {
            DISPLAYCONFIG_COLOR_ENCODING_RGB = 0,
            DISPLAYCONFIG_COLOR_ENCODING_YCBCR444 = 1,
            DISPLAYCONFIG_COLOR_ENCODING_YCBCR422 = 2,
            DISPLAYCONFIG_COLOR_ENCODING_YCBCR420 = 3,
            DISPLAYCONFIG_COLOR_ENCODING_INTENSITY = 4
        }

        #endregion

        #region Structures

        /// <summary>
        /// Four signed edges in the native field order, used for the desktop image region and clip.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Common prefix of every device-info packet. type picks the request, size is the full
        /// packet size from Marshal.SizeOf, and adapterId with id name the source or target being
        /// asked about.
        /// </summary>
        private struct DISPLAYCONFIG_DEVICE_INFO_HEADER
        {
            public DISPLAYCONFIG_DEVICE_INFO_TYPE type;
            public int size;
            /// <summary>
            /// Always copied from the same path's sourceInfo or targetInfo, together with the
            /// matching id, so the request refers to a device the query returned.
            /// </summary>
            public LUID adapterId;
            public uint id;
        }

        /// <summary>
        /// 64-bit adapter identifier split into two halves with the native field order: low part
        /// first.
        /// </summary>
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;

            public long Value
            {
                get
                {
                    // LowPart is unsigned, so it widens without sign extension before the OR.
                    // Example: HighPart 1 and LowPart 5 give 4294967296 + 5 = 4294967301.
                    return ((long)HighPart << 32) | LowPart;
                }
            }

            public override string ToString()
            {
                return Value.ToString();
            }
        }

        //用來控制畫面輸出，包含輸出方向(旋轉)與解析度...等等
        //http://msdn.microsoft.com/en-us/library/windows/hardware/ff567578%28v=vs.85%29.aspx
        private struct DISPLAYCONFIG_PATH_INFO
        {
            /// <summary>
            /// Source side of the path; IsInternalDisplay uses its adapter and id to fetch the GDI
            /// view name.
            /// </summary>
            public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
            /// <summary>
            /// Target side of the path; its adapter and id drive the friendly-name, HDR and
            /// output-technology lookups.
            /// </summary>
            public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
            public DISPLAYCONFIG_PATH flags;
        }

        private struct DISPLAYCONFIG_PATH_SOURCE_INFO
        {
            public LUID adapterId;
            public uint id;
            /// <summary>
            /// Index into the mode array filled by the same query; no method here reads it.
            /// </summary>
            public uint modeInfoIdx;
            public DISPLAYCONFIG_SOURCE_FLAGS statusFlags;
        }

        private struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            /// <summary>
            /// The connector kind that IsInternalDisplay tests against INTERNAL, embedded
            /// DisplayPort and LVDS.
            /// </summary>
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
            public DISPLAYCONFIG_ROTATION rotation;
            public DISPLAYCONFIG_SCALING scaling;
            public DISPLAYCONFIG_RATIONAL refreshRate;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
            /// <summary>
            /// A bool field inside a struct marshals as a 4-byte Win32 BOOL by default, which keeps
            /// the following flags at their native offset.
            /// </summary>
            public bool targetAvailable;
            public DISPLAYCONFIG_TARGET_FLAGS statusFlags;
        }

        //此結構在 wingdi.h 標頭中定義
        //DISPLAYCONFIG_MODE_INFO 結構裡的 info 區塊為 union，實際會依 infoType 決定被解讀為哪一種內容，常見情境如下：
        //若 infoType == DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE：
        //sourceMode（屬於 DISPLAYCONFIG_SOURCE_MODE）記錄來源端的設定資訊，包括視訊模式、像素格式，以及座標定位等。
        //若 infoType == DISPLAYCONFIG_MODE_INFO_TYPE_TARGET：
        //targetMode（屬於DISPLAYCONFIG_TARGET_MODE）則保存連線目標端(輸出裝置)的設定資料，像是視訊模式等。
        //若 infoType == DISPLAYCONFIG_MODE_INFO_TYPE_DESKTOP_IMAGE：
        //desktopImageInfo 保存桌面映像本身的尺寸與區位資訊，包括實際可視範圍與裁剪區等。
        [StructLayout(LayoutKind.Explicit)]
        private struct DISPLAYCONFIG_MODE_INFO_union
        {
            /// <summary>
            /// All three members start at offset 0 and overlap. The union's size is that of its
            /// largest member, and the owner's infoType tells which member holds valid data.
            /// </summary>
            [FieldOffset(0)]
            public DISPLAYCONFIG_TARGET_MODE targetMode;

            [FieldOffset(0)]
            public DISPLAYCONFIG_SOURCE_MODE sourceMode;

            [FieldOffset(0)]
            public DISPLAYCONFIG_DESKTOP_IMAGE_INFO desktopImageInfo;
        }

        //DISPLAYCONFIG_MODE_INFO
        private struct DISPLAYCONFIG_MODE_INFO
        {
            /// <summary>
            /// Selects which member of info is valid; the other two read the same bytes with a
            /// different meaning.
            /// </summary>
            public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
            public uint id;
            public LUID adapterId;
            public DISPLAYCONFIG_MODE_INFO_union info;
        }

        private struct DISPLAYCONFIG_TARGET_MODE
        {
            /// <summary>
            /// Wrapped in its own struct so the union member has the same shape as the native
            /// target mode.
            /// </summary>
            public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetVideoSignalInfo;
        }

        private struct POINTL
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Source mode size in pixels, its pixel format, and its position on the desktop.
        /// </summary>
        private struct DISPLAYCONFIG_SOURCE_MODE
        {
            public uint width;
            public uint height;
            public DISPLAYCONFIG_PIXELFORMAT pixelFormat;
            public POINTL position;
        }

        /// <summary>
        /// Sizes and rectangles of the desktop image, valid only when infoType is DESKTOP_IMAGE.
        /// </summary>
        private struct DISPLAYCONFIG_DESKTOP_IMAGE_INFO
        {
            public POINTL PathSourceSize;
            public RECT DesktopImageRegion;
            public RECT DesktopImageClip;
        }

        // The DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS structure is defined by Windows.  We just define it as a uint.
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS
        {
            /// <summary>
            /// Raw 32-bit flags; not read by the methods here.
            /// </summary>
            public uint value;
        }

        #endregion

        /// <summary>
        /// Reports advanced-color support for the first active path whose monitor friendly name and
        /// name contain one another. The method fetches each target's name, and on a match asks for
        /// the advanced color packet of that same target. It returns false when no path matches.
        /// </summary>
        public bool IsDeviceHDRSupport(string name)
        {
            int result;
            int bufferSize, modeSize;

            // Reports how many path and mode entries QueryDisplayConfig will need for the same
            // flags.
            result = GetDisplayConfigBufferSizes(QDC.QDC_ONLY_ACTIVE_PATHS, out bufferSize, out modeSize);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsDeviceHDRSupport] GetDisplayConfigBufferSizes Error =  " + result.ToString());
            }

            // The arrays must exist at these lengths before the query; the counts passed by ref
            // next tell the API how many entries each can hold.
            DISPLAYCONFIG_PATH_INFO[] pathInfoArray = new DISPLAYCONFIG_PATH_INFO[bufferSize];
            DISPLAYCONFIG_MODE_INFO[] modeInfoArray = new DISPLAYCONFIG_MODE_INFO[modeSize];
            // IntPtr.Zero fills the topology argument, since it must be null when only active
            // paths are asked for.
            result = QueryDisplayConfig(QDC.QDC_ONLY_ACTIVE_PATHS, ref bufferSize, pathInfoArray, ref modeSize, modeInfoArray, IntPtr.Zero);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsDeviceHDRSupport] QueryDisplayConfig Error =  " + result.ToString());
            }

            foreach (var pathInfo in pathInfoArray)
            {
                // Get the monitor name
                DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName = default;
                // Target name request. The size lets the OS check that it was handed a whole
                // DISPLAYCONFIG_TARGET_DEVICE_NAME, and the adapter and id pick the monitor on
                // this path.
                deviceName.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                deviceName.header.size = Marshal.SizeOf<DISPLAYCONFIG_TARGET_DEVICE_NAME>();
                deviceName.header.adapterId = pathInfo.targetInfo.adapterId;
                deviceName.header.id = pathInfo.targetInfo.id;
                //每個 DISPLAYCONFIG_PATH_TARGET_INFO 都有自己的 adapterId 和 id
                //只要帶入相同的 adapterId 和 id，呼叫 DisplayConfigGetDeviceInfo，就會獲取到對應的附屬資訊
                result = DisplayConfigGetDeviceInfo(ref deviceName);
                if (result != 0)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::IsDeviceHDRSupport] DisplayConfigGetDeviceInfo Error =  " + result.ToString());
                }
                // Ordinal, case-sensitive substring test in both directions. Example: a name of
                // "Monitor A (2)" matches a friendly name of "Monitor A", and so does a name of
                // "Monitor". The first active path that matches decides the result.
                if (name.Contains(deviceName.monitorFriendlyDeviceName) || deviceName.monitorFriendlyDeviceName.Contains(name))
                {
                    // Every string contains the empty string, so a target with an empty friendly
                    // name would pass the test above for any name; this check keeps such a target
                    // from being chosen.
                    if (deviceName.monitorFriendlyDeviceName != "")
                    {
                        DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO colorInfo = default;
                        // Same target adapter and id as the name request, now asking for the
                        // advanced color packet.
                        colorInfo.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO;
                        colorInfo.header.size = Marshal.SizeOf<DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO>();
                        colorInfo.header.adapterId = pathInfo.targetInfo.adapterId;
                        colorInfo.header.id = pathInfo.targetInfo.id;

                        result = DisplayConfigGetDeviceInfo(ref colorInfo);
                        if (result != 0)
                        {
                            Serilog.Log.Error("[DisplayWidgetCenter::IsDeviceHDRSupport] DisplayConfigGetDeviceInfo Error =  " + result.ToString());
                        }
                        Serilog.Log.Information("[DisplayWidgetCenter::IsDeviceHDRSupport] HDR Supported: " + colorInfo.advancedColorSupported);
                        // Bit 0 of the returned value.
                        return colorInfo.advancedColorSupported;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same monitor lookup as IsDeviceHDRSupport, but reports whether HDR is currently on for
        /// the first matching target, or false when none matches.
        /// </summary>
        public bool CheckDeviceHDRStatus(string name)
        {
            int result;
            int bufferSize, modeSize;

            result = GetDisplayConfigBufferSizes(QDC.QDC_ONLY_ACTIVE_PATHS, out bufferSize, out modeSize);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckDeviceHDRStatus] GetDisplayConfigBufferSizes Error =  " + result.ToString());
            }

            DISPLAYCONFIG_PATH_INFO[] pathInfoArray = new DISPLAYCONFIG_PATH_INFO[bufferSize];
            DISPLAYCONFIG_MODE_INFO[] modeInfoArray = new DISPLAYCONFIG_MODE_INFO[modeSize];
            result = QueryDisplayConfig(QDC.QDC_ONLY_ACTIVE_PATHS, ref bufferSize, pathInfoArray, ref modeSize, modeInfoArray, IntPtr.Zero);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckDeviceHDRStatus] QueryDisplayConfig Error =  " + result.ToString());
            }

            foreach (var pathInfo in pathInfoArray)
            {
                // Get the monitor name
                DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName = default;
                deviceName.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                deviceName.header.size = Marshal.SizeOf<DISPLAYCONFIG_TARGET_DEVICE_NAME>();
                deviceName.header.adapterId = pathInfo.targetInfo.adapterId;
                deviceName.header.id = pathInfo.targetInfo.id;
                //每個 DISPLAYCONFIG_PATH_TARGET_INFO 都有自己的 adapterId 和 id
                //只要帶入相同的 adapterId 和 id，呼叫 DisplayConfigGetDeviceInfo，就會獲取到對應的附屬資訊
                result = DisplayConfigGetDeviceInfo(ref deviceName);
                if (result != 0)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::CheckDeviceHDRStatus] DisplayConfigGetDeviceInfo Error =  " + result.ToString());
                }
                if (name.Contains(deviceName.monitorFriendlyDeviceName) || deviceName.monitorFriendlyDeviceName.Contains(name))
                {
                    if (deviceName.monitorFriendlyDeviceName != "")
                    {
                        DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO colorInfo = default;
                        colorInfo.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO;
                        colorInfo.header.size = Marshal.SizeOf<DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO>();
                        colorInfo.header.adapterId = pathInfo.targetInfo.adapterId;
                        colorInfo.header.id = pathInfo.targetInfo.id;

                        result = DisplayConfigGetDeviceInfo(ref colorInfo);
                        if (result != 0)
                        {
                            Serilog.Log.Error("[DisplayWidgetCenter::CheckDeviceHDRStatus] DisplayConfigGetDeviceInfo Error =  " + result.ToString());
                        }
                        Serilog.Log.Information("[DisplayWidgetCenter::CheckDeviceHDRStatus] advancedColorEnabled={0} wideColorEnforced={1}", colorInfo.advancedColorEnabled, colorInfo.wideColorEnforced);
                        // HDR counts as on only when advanced color is enabled and wide color is
                        // not enforced. Example: value 0x3 returns true, 0x7 returns false, and
                        // 0x1 returns false.
                        return (colorInfo.advancedColorEnabled && !colorInfo.wideColorEnforced);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same monitor lookup, then sends a set-advanced-color-state packet for the first matching
        /// target only. It returns true when the OS accepts the change, and false when it rejects
        /// it or when no path matches.
        /// </summary>
        public bool SetDeviceHDRStatus(uint enable, string name)
        {
            int result;
            int bufferSize, modeSize;

            result = GetDisplayConfigBufferSizes(QDC.QDC_ONLY_ACTIVE_PATHS, out bufferSize, out modeSize);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SetDeviceHDRStatus] GetDisplayConfigBufferSizes Error =  " + result.ToString());
            }

            DISPLAYCONFIG_PATH_INFO[] pathInfoArray = new DISPLAYCONFIG_PATH_INFO[bufferSize];
            DISPLAYCONFIG_MODE_INFO[] modeInfoArray = new DISPLAYCONFIG_MODE_INFO[modeSize];
            result = QueryDisplayConfig(QDC.QDC_ONLY_ACTIVE_PATHS, ref bufferSize, pathInfoArray, ref modeSize, modeInfoArray, IntPtr.Zero);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SetDeviceHDRStatus] QueryDisplayConfig Error =  " + result.ToString());
            }

            foreach (var pathInfo in pathInfoArray)
            {
                // Get the monitor name
                DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName = default;
                deviceName.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                deviceName.header.size = Marshal.SizeOf<DISPLAYCONFIG_TARGET_DEVICE_NAME>();
                deviceName.header.adapterId = pathInfo.targetInfo.adapterId;
                deviceName.header.id = pathInfo.targetInfo.id;
                //每個 DISPLAYCONFIG_PATH_TARGET_INFO 都有自己的 adapterId 和 id
                //只要帶入相同的 adapterId 和 id，呼叫 DisplayConfigGetDeviceInfo，就會獲取到對應的附屬資訊
                result = DisplayConfigGetDeviceInfo(ref deviceName);
                if (result != 0)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::SetDeviceHDRStatus] DisplayConfigGetDeviceInfo Error =  " + result.ToString());
                }
                if (name.Contains(deviceName.monitorFriendlyDeviceName) || deviceName.monitorFriendlyDeviceName.Contains(name))
                {
                    if (deviceName.monitorFriendlyDeviceName != "")
                    {
                        // Built from the matched path's target adapter and id, so the change
                        // applies to the monitor whose name matched.
                        DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE enableChange = default;
                        enableChange.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE;
                        enableChange.header.size = Marshal.SizeOf<DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE>();
                        enableChange.header.adapterId = pathInfo.targetInfo.adapterId;
                        enableChange.header.id = pathInfo.targetInfo.id;
                        // Sent unchanged; 1 asks for advanced color on and 0 for off.
                        enableChange.value = enable;

                        result = DisplayConfigSetDeviceInfo(ref enableChange);
                        if (result != 0)
                        {
                            result = DisplayConfigSetDeviceInfo(ref enableChange);
                            Serilog.Log.Error("[DisplayWidgetCenter::SetDeviceHDRStatus] DisplayConfigGetDeviceInfo Error =  " + result.ToString());
                            return false;
                        }
                        // Returns right after the first accepted change, so other targets with
                        // matching names are left as they are.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if a monitor corresponds to the internal laptop display.
        /// </summary>
        /// <param name="gdiDeviceName">The GDI device name of the monitor (e.g., "\\\\.\\DISPLAY1").</param>
        /// <returns>True if it is the internal panel; otherwise, false.</returns>
        public bool IsInternalDisplay(string gdiDeviceName)
        {
            // A null, empty or whitespace name can match no source, so the method returns false
            // without querying.
            if (string.IsNullOrWhiteSpace(gdiDeviceName))
            {
                return false;
            }

            int result;
            int bufferSize, modeSize;

            // Retrieves the size of the buffers required to call the QueryDisplayConfig function.
            result = GetDisplayConfigBufferSizes(QDC.QDC_ONLY_ACTIVE_PATHS, out bufferSize, out modeSize);
            // The arrays cannot be sized without this count, so a failure ends the lookup with
            // false.
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsInternalDisplay] GetDisplayConfigBufferSizes Error =  " + result.ToString());
                return false;
            }

            // Retrieves information about all possible display paths for all display devices, or views, in the current setting.
            // Only "current" paths
            DISPLAYCONFIG_PATH_INFO[] pathInfoArray = new DISPLAYCONFIG_PATH_INFO[bufferSize];
            DISPLAYCONFIG_MODE_INFO[] modeInfoArray = new DISPLAYCONFIG_MODE_INFO[modeSize];
            result = QueryDisplayConfig(QDC.QDC_ONLY_ACTIVE_PATHS, ref bufferSize, pathInfoArray, ref modeSize, modeInfoArray, IntPtr.Zero);
            if (result != 0)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsInternalDisplay] QueryDisplayConfig Error =  " + result.ToString());
                // A failed query leaves the path array unusable, so the method gives up with
                // false.
                return false;
            }

            foreach (var pathInfo in pathInfoArray)
            {
                // Skip paths that are not in use
                if ((pathInfo.sourceInfo.statusFlags & DISPLAYCONFIG_SOURCE_FLAGS.DISPLAYCONFIG_SOURCE_IN_USE) == 0)
                {
                    continue;
                }

                // Get the GDI device name from the source info
                DISPLAYCONFIG_SOURCE_DEVICE_NAME sourceName = default;
                // The GDI view name belongs to the source, so this request takes its adapter and
                // id from sourceInfo rather than targetInfo.
                sourceName.header.type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
                sourceName.header.size = Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>();
                sourceName.header.adapterId = pathInfo.sourceInfo.adapterId;
                sourceName.header.id = pathInfo.sourceInfo.id;

                result = DisplayConfigGetDeviceInfo(ref sourceName);
                if (result != 0)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::IsInternalDisplay] DisplayConfigGetDeviceInfo(Source) Error =  " + result.ToString());
                    // A failed name lookup skips only this path; later paths can still match.
                    continue;
                }

                // Match found
                if (string.Equals(sourceName.viewGdiDeviceName, gdiDeviceName, StringComparison.OrdinalIgnoreCase))
                {
                    // Check if the output technology is Internal or LVDS (Low Voltage Differential Signaling)
                    // We also check for embedded DisplayPort which is commonly used in laptops
                    bool isInternal =
                        pathInfo.targetInfo.outputTechnology == DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL ||
                        pathInfo.targetInfo.outputTechnology == DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED ||
                        pathInfo.targetInfo.outputTechnology == DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_LVDS;

                    Serilog.Log.Debug("[DisplayWidgetCenter::IsInternalDisplay] GdiDeviceName: {0}, OutputTechnology: {1}, IsInternal: {2}",
                        gdiDeviceName, pathInfo.targetInfo.outputTechnology, isInternal);

                    // Example: embedded DisplayPort (11) or LVDS (6) gives true, while HDMI (5)
                    // gives false.
                    return isInternal;
                }
            }

            // Reached when no in-use source has the given GDI name.
            return false;
        }
    }
}
