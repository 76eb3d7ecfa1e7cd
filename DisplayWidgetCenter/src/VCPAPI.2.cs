/*
 * Declares the shared vocabulary for talking to displays, glasses and docks. Byte-backed enums
 * hold raw VCP feature codes and setting values sent to or read from a device. Other enums cover
 * product lines, themes, color modes, hotkeys and dates. The AirVision interfaces split a device
 * link into connecting, reading and writing feature values, and holding a monitor handler.
 * HIDDeviceVariables keeps device details in static fields shared by the whole process. No member
 * here has a method body, so all behavior lives in the types that implement or consume these
 * declarations.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

namespace DisplayWidgetCenter
{
    #region VCPAPI

    // Summary:
    //     Video Frame Rate
    public enum VCPVideoFrameRate : byte
    {
        /// <summary>
        /// Rates run from 0x01 to 0x06 in rising order after Off, and NotSupport sits at 0xFE,
        /// outside that run. The same 0xFE marker appears in the 3D mode, 3D effect and side view
        /// enums.
        /// </summary>
        Off = 0x00,
        FPS24 = 0x01,
        FPS25 = 0x02,
        FPS30 = 0x03,
        FPS60 = 0x04,
        FPS120 = 0x05,
        FPS240 = 0x06,

        NotSupport = 0xFE
    }

    // Summary:
    //     Three-Dimension Mode
    // VCP Code: 7AH (122)
    // 
    //     Type: Table
    //     Values:
    //     00H: Off
    //     01H: Half SBS
    //     02H: Full SBS
    //     Format: XXH
    //     Access: RW
    public enum VCP3DMode : byte
    {
        Off = 0x00,
        HalfSBS = 0x01,
        FullSBS = 0x02,

        NotSupport = 0xFE
    }


    // 
    // Summary:
    //     Three-Dimension Effect
    // VCP Code: 85H (133)
    // 
    //     Type: Table
    //     Values:
    //     00H: Off
    //     01H: Soft
    //     02H: Natural
    //     03H: Enhanced
    //     04H: Extreme
    //     Format: XXH
    //     Access: RW
    public enum VCP3DEffect : byte
    {
        Off = 0x00,
        Soft = 0x01,
        Natural = 0x02,
        Enhanced = 0x03,
        Extreme = 0x04,

        NotSupport = 0xFE
    }

    // Summary:
    //     Audio Protocol
    // 
    //     Type: Table
    //     Values:
    //     01H: UAC
    //     02H: DP
    //     Format: XXH
    //     Access: RW
    public enum VCPAudioType : byte
    {
        /// <summary>
        /// There is no 0x00 member, so default(VCPAudioType) holds 0, which matches no named
        /// protocol.
        /// </summary>
        UAC = 0x01,
        DP = 0x02,
    }

    // Summary:
    //     Side View
    // VCP Code: 79H (121)
    // 
    //     Values:
    //     00H: Off
    //     01H: R
    //     02H: L
    //     Format: XXH
    public enum VCPSideView : byte
    {
        Off = 0x00,
        RightSide = 0x01,
        LeftSide = 0x02,

        NotSupport = 0xFE
    }

    #endregion VCPAPI

    #region Extend
    /// <summary>
    /// Values are sparse and there is no 0 member, so a raw byte read back from a device may have
    /// no matching name. Enum.IsDefined tells whether it does.
    /// </summary>
    public enum VCPColorTemperature : byte
    {
        CT_4000K = 0x03,
        CT_5000K = 0x04,
        CT_6500K = 0x05,
        CT_7500K = 0x06,
        CT_8200K = 0x07,
        CT_9300K = 0x08,
        CT_10000K = 0x09,
        USER = 0x0B, //11

        CT_5500 = 0x0E, //14
        CT_6000 = 0x0F, //15
        CT_7000 = 0x10, //16
        CT_8000 = 0x11 //17


    }


    /// <summary>
    /// Each portrait member except RT_16v18 equals its landscape counterpart plus 0x10. For
    /// example, 16:9 is 0x05 and 9:16 is 0x15.
    /// </summary>
    public enum VCPAspectRatio : byte
    {
        RT_1v1 = 0x01,
        RT_3v2 = 0x02,
        RT_4v3 = 0x03,
        RT_5v4 = 0x04,
        RT_16v9 = 0x05,
        RT_16v10 = 0x06,
        RT_21v9 = 0x07,
        RT_32v9 = 0x08,
        RT_2v3 = 0x12,
        RT_3v4 = 0x13,
        RT_4v5 = 0x14,
        RT_9v16 = 0x15,
        RT_10v16 = 0x16,
        RT_9v21 = 0x17,
        RT_9v32 = 0x18,
        RT_16v18 = 0x19
    }

    /// <summary>
    /// Codes are explicit and non-contiguous, with 0x0B and 0x0E to 0x10 among those absent, so a
    /// language cannot be derived by counting up from zht.
    /// </summary>
    public enum VCPLanguage : byte
    {
        zht = 0x01,
        en = 0x02,
        fr = 0x03,
        de = 0x04,
        it = 0x05,
        jp = 0x06,
        ko = 0x07,
        pt = 0x08,
        ru = 0x09,
        es = 0x0A,
        tr = 0x0C,
        zhs = 0x0D,
        hr = 0x11,
        cs = 0x12,
        nl = 0x14,
        hu = 0x1A,
        pl = 0x1E,
        ro = 0x1F,
        th = 0x23,
        uk = 0x24,
        vi = 0x25,
        fa = 0x26,
        id = 0x27
    }

    /// <summary>
    /// product line
    /// </summary>
    public enum ProductLine
    {
        /// <summary>
        /// NONE is -1, so the named lines start at 0 and default(ProductLine) is Gaming, not NONE.
        /// </summary>
        NONE = -1,
        Gaming,
        MainStream,
        Portable,
        ProArt,
        LightBar,
        Glasses,
        Dock,
        Peripheral
    }

    public enum ThemeStyle
    {
        /// <summary>
        /// Uses the same layout as ProductLine: NONE is -1, and default(ThemeStyle) is the first
        /// listed style, with value 0.
        /// </summary>
        NONE = -1,
        ROG,
        Standard,
        ProArt
    }

    public enum VCPIPDAdjustState : byte
    {
        NormalMode = 0x00,
        IPDAdjustMode = 0x01,
        ExitIPDAdjust = 0x02,
        EnterIPDAdjust = 0x03
    }

    #endregion Extend

    #region HID_Device
    /// <summary>
    /// Handler signature for HID connection events. Subscribers receive the raising object and an
    /// HIDConnectEventArgs.
    /// </summary>
    public delegate void HIDConnectEventHandler(object sender, HIDConnectEventArgs e);
    /// <summary>
    /// Static, so one set of device details is shared by all callers. Every string starts empty and
    /// IsNewFW starts false until something assigns them.
    /// </summary>
    internal static class HIDDeviceVariables
    {
        public static string ModelName = "";
        public static string SerialNumber = "";
        public static string FWVersion = "";
        public static string Mode = "";
        public static string Url = "";
        public static string NewFWVersion = "";
        public static bool IsNewFW = false;
    }

    #endregion HID_Device

    #region AirVision
    /// <summary>
    /// ConnectAsync and DisconnectAsync return plain Tasks. CheckDeviceConnectedAsync returns a
    /// bool result, and IsConnected is a synchronous read.
    /// </summary>
    public interface IAirVisionConnectableProtocol
    {
        Task ConnectAsync();
        Task DisconnectAsync();
        Task<bool> CheckDeviceConnectedAsync();
        bool IsConnected { get; }

    }

    public enum AirVisionVCPCode : byte
    {
        /// <summary>
        /// None and DeviceStatus both equal 0, and GetVCPVersion and GetFWVersion both equal 0xFF,
        /// so each pair is a single value. A switch cannot have case labels for both names in a
        /// pair, and ToString on such a value returns only one of the two.
        /// </summary>
        None = 0,
        DeviceStatus = 0x00,
        FactoryReset = 0x04,
        Brightness = 0x10,
        Contrast = 0x12,
        ColorPreset = 0x14,
        RedGain = 0x16,
        GreenGain = 0x18,
        BlueGain = 0x1A,
        SixAxisRedSaturation = 0x59,
        SixAxisYellowSaturation = 0x5A,
        SixAxisGreenSaturation = 0x5B,
        SixAxisCyanSaturation = 0x5C,
        SixAxisBlueSaturation = 0x5D,
        SixAxisMagentaSaturation = 0x5E,
        HDRAdjustment = 0x5F,
        InputSelect = 0x60,
        DisplayPortStream = 0x61,
        AudioVolume = 0x62,
        ScreenLevelingRoll = 0x67,
        ScreenLevelingYaw = 0x68,
        ScreenLevelingPitch = 0x69,
        Gamma = 0x72,
        AutoShutdown = 0x77,
        SideView = 0x79,
        ThreeDMode = 0x7A,
        IPDAdjustment = 0x7B,
        ScreenSize = 0x7C,
        ScreenDistance = 0x7D,
        VideoFrameRate = 0x7E,
        RecordingDuration = 0x7F,
        Storage = 0x80,
        TextOptimization = 0x81,
        HorizontalMirror = 0x82,
        ElectrochromicDimming = 0x83,
        VerticalMirror = 0x84,
        ThreeDEffect = 0x85,
        Sharpness = 0x87,
        SimulatedScreenSize = 0x89,
        Saturation = 0x8A,
        Hue = 0x90,
        LanguageSelect = 0xCC,
        AspectRatio= 0xD3,
        PowerMode = 0xD6,
        DisplayApplication = 0xDC,
        TraceFree = 0xE0,
        PowerSaving = 0xE1,
        HDRSettings = 0xE2,
        Crosshair = 0xE3,
        GamePlusTimer = 0xE4,
        ShadowBoost = 0xE5,
        BlueLightFilter = 0xE6,
        QuickFit = 0xE7,
        GamePlusIconPositionControl = 0xE8,
        OSDSettings = 0xE9,
        FPSCounter = 0xEA,
        OSDInstruction = 0xEB,
        RestoreModeDefaults = 0xEC,
        NeoProximitySensor = 0xED,
        ELMB = 0xEE,
        BRIVERIAMonitorSupport = 0xEF,
        GetVCPVersion = 0xFF,
        AuraSync = 0xF2,
        KVM = 0xF3,
        VPIPPBPMode = 0xF4,
        OLEDWarningTimer = 0xF8,
        OLEDScreenMove = 0xF9,
        CustomizedSetting = 0xFA,
        Shortcuts = 0xFB,
        ToggleSettings1 = 0xFC,
        ToggleSettings2 = 0xFD,
        GetFWVersion = 0xff
    }

    /// <summary>
    /// Values are written as object and read back as DeviceValueInfo. ReadAllValuesAsync returns a
    /// dictionary keyed by AirVisionVCPCode, so each code appears in it at most once.
    /// </summary>
    public interface IAirVisionDeviceProtocol
    {
        Task<string> GetCapabilityString();
        Task<bool> GetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item);
        Task SetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item, object value);
        Task<DeviceValueInfo> GetValueAsync(AirVisionVCPCode parameter);
        Task SetValueAsync(AirVisionVCPCode parameter, object value);
        Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllValuesAsync();
    }

    /// <summary>
    /// The monitor handler is typed object, so implementers must cast it to whatever handle type
    /// they use.
    /// </summary>
    public interface IAirVisionVCPProtocolHandler
    {
        Task SetMonitorHandlerAsync(object handler);
        object GetMonitorHandler();

    }
    public enum AirVisionDeviceType
    { 
        None,
        AirVision_R1,
        AirVision_Dock,
        AirVision_DockWithR1
    }
    #endregion AirVision

    #region SpatialScreen
    /// <summary>
    /// Values do not follow the angle: 90 and 270 degrees are 3 and 1. Multiplying a value by 90
    /// therefore gives the wrong angle for those two; for DEGREES_CW_90, 3 × 90 = 270.
    /// </summary>
    public enum Orientations
    {
        DEGREES_CW_0 = 0,
        DEGREES_CW_90 = 3,
        DEGREES_CW_180 = 2,
        DEGREES_CW_270 = 1
    }

    /// <summary>
    /// Unknown is 0, and requests and their replies are listed in the same order, so each reply is
    /// 6 higher than its request. For example, GetGlassesConnection is 1 and
    /// GetGlassesConnectionReply is 7.
    /// </summary>
    public enum R1SDKMessageType
    {
        Unknown,
        GetGlassesConnection,
        StartSDKConnection,
        StopSDKConnection,
        GetCapabilities,
        SetVCPFeature,
        GetVCPFeature,
        GetGlassesConnectionReply,
        StartSDKConnectionReply,
        StopSDKConnectionReply,
        GetCapabilitiesReply,
        SetVCPFeatureReply,
        GetVCPFeatureReply
    }
    /// <summary>
    /// As a struct, this type is copied on assignment, so a copy is independent of the original.
    /// The string fields are null in a default instance.
    /// </summary>
    public struct DeviceRotateInfo
    {
        public string DeviceFriendName;

        public string SeriesNumber;
        public int DeviceIndex;
    }

    /// <summary>
    /// Members before None take implicit values counting up from 0, so inserting a member shifts
    /// every later value. LBReading is 37 and LBOFF is 45, while None is fixed at 99.
    /// </summary>
    public enum SplendidGroup
    {
        Cinema,
        Scenery,
        sRGB,
        User,
        Racing,
        RTS,
        FPS,
        MOBA,
        Standard,

        Game,
        NightView,
        Reading,
        Darkroom,
        Native,

        AdobeRGB,
        Rec2020,
        DCIP3,
        DICOM,
        Rec709,
        User1,
        User2,
        User3,
        DisplayP3,
        MModelP3,
        HDRHLGBT2100,
        HDRHLGDCI,
        HDRPQOptimized,
        HDRPQClip,
        HDRPQBasic,
        HDRPQDCIOptimized,
        HDRPQDCIClip,
        HDRPQDCIBasic,
        HDRPQBT2020Optimized,
        HDRPQBT2020Clip,
        HDRPQBT2020Basic,
        HDRDolbyVisionDark,
        HDRDolbyVisionBright,

        // LBMode
        LBReading,
        LBGaming,
        LBNightView,
        LBMovie,
        LBMusic,
        LBUser1,
        LBUser2,
        LBON,
        LBOFF,

        None = 99,
    }
    #endregion SpatialScreen

    #region Helpers

    public enum ChassisType
    {
        Other = 0x01,
        Unknown = 0x02,
        Desktop = 0x03,
        Portable = 0x04,
        Laptop = 0x09,
        Notebook = 0x0A,
        HandHeld = 0x15,
        Convertible = 0x1F,
    }

    public enum DeviseType
    {
        None, /* 0*/
        Display, /* 1*/
        USB, /* 2*/
        Dock, /* 3*/
        Glasses /* 4*/
    }

    /// <summary>
    /// None comes last with the implicit value 12, so default(HotKeyGroup) is EZOSD (0), not None.
    /// </summary>
    public enum HotKeyGroup
    {
        EZOSD,
        Brightness,
        Contrast,
        OD,
        BlueLightFilter,
        ShadowBoost,
        ASCR,
        Saturation,
        Hue,
        PIPPBP,
        KVM,
        PowerSaving,
        None,
    }
    #endregion Helpers

    #region Device_Hook
    /// <summary>
    /// These are index constants for the Win32 GetDeviceCaps call, so the numbers must stay exactly
    /// as they are.
    /// </summary>
    internal enum DeviceCap
    {
        DESKTOPVERTRES = 117,
        PHYSICALWIDTH = 110,
        SCALINGFACTORX = 114,
        VERTRES = 10,
    }
    #endregion Device_Hook

    #region Calendar
    public enum DateType
    {
        Year,
        Month,
        Week,
        Day
    }
    #endregion Calendar
}
