/*
 * Shared enumerations for the glasses and dock control code: result codes, device kinds, lifecycle
 * and gating states, SDK message types, SDK owner, head-pose transport, and VCP feature codes with
 * the value sets some of those features take. Most members carry explicit numbers, so the number,
 * not the declaration order, is what a value means.
 */
namespace DisplayWidgetCenter
{
    /// <summary>
    /// Result codes come in blocks: Success is 0, native-layer failures run from -1000 down to
    /// -1014, and VCP failures from -2000 down to -2008. A new code belongs in the block of the
    /// layer that reports it.
    /// </summary>
    public enum APIError
    {
        #region Native

        Success = 0,
        NativeInitFailed = -1000,
        NativeGlassesNotConnected = -1001,
        NativeOTARequired = -1002,
        NativeConnectFailed = -1003,
        NativeDisconnectFailed = -1004,
        NativeGetCapabilityFailed = -1005,
        NativeLicenseFileNotExists = -1006,
        NativeLicenseDataInvalid = -1007,
        NativeEnableMTPFailed = -1008,
        /// <summary>
        /// This member has no Native prefix, yet its number puts it in the native block.
        /// </summary>
        GetCapabilityFailed = -1009,
        NativeStartPerceptionFailed = -1010,
        NativeStopPerceptionFailed = -1011,
        NativeGetHeadPoseFailed = -1012,
        NativeHeadTrackingAlreadyRunning = -1013,
        NativeHeadTrackingNotRunning = -1014,

        #endregion

        #region VCP

        /// <summary>
        /// Base of the VCP block. The specific VCP failures count down from here.
        /// </summary>
        VCPError = -2000,
        VCPNotSupport = -2001,
        GetVCPFailed = -2002,
        SetVCPFailed = -2003,
        SetValueOutOfRange = -2004,
        CurrentModeNotSupport = -2005,
        SendReportFailed = -2006,
        SendReportOverMaximumLength = -2007,
        GetVCPNullPtr = -2008,

        #endregion
    }


    /// <summary>
    /// The numbers act as bits: DockWithR1 (0x03) equals Dock (0x02) OR R1 (0x01). The enum has no
    /// Flags attribute, so that combination exists only as its own named member.
    /// </summary>
    public enum AirVisionDeviceType
    {
        None = 0x00,

        AirVision_R1 = 0x01,

        AirVision_Dock = 0x02,

        AirVision_DockWithR1 = 0x03,
    }

    /// <summary>
    /// The three gates are numbered from most closed (0) to fully open (2).
    /// </summary>
    public enum CommandGate
    {
        Closed = 0,
        LifecycleOnly = 1,
        Open = 2,
    }

    public enum R1LifecyclePhase
    {
        Absent = 0,
        Connecting = 1,
        Ready = 2,
        Disconnecting = 3,
        UnityOwned = 4,
        Unavailable = 5,
    }

    /// <summary>
    /// For the first six requests, each reply is the request number plus 6. For example,
    /// GetCapabilities 4 pairs with GetCapabilitiesReply 10. The head-tracking messages (13 to 17)
    /// break that pattern: StartHeadTracking 13 replies with 15, StopHeadTracking 14 replies with
    /// 17, and HeadPoseUpdate 16 sits between them.
    /// </summary>
    public enum R1SDKMessageType
    {
        Unknown = 0,
        GetGlassesConnection = 1,
        StartSDKConnection = 2,
        StopSDKConnection = 3,
        GetCapabilities = 4,
        SetVCPFeature = 5,
        GetVCPFeature = 6,
        GetGlassesConnectionReply = 7,
        StartSDKConnectionReply = 8,
        StopSDKConnectionReply = 9,
        GetCapabilitiesReply = 10,
        SetVCPFeatureReply = 11,
        GetVCPFeatureReply = 12,
        StartHeadTracking = 13,
        StopHeadTracking = 14,
        StartHeadTrackingReply = 15,
        HeadPoseUpdate = 16,
        StopHeadTrackingReply = 17,
    }

    public enum R1SdkOwner
    {
        Dwc = 0,
        Unity = 1,
    }

    /// <summary>
    /// NoReply is kept apart from ConnectFailed, so a missing answer can be told from an answer
    /// that reports failure.
    /// </summary>
    public enum StartSdkConnectionResult
    {
        Connected = 0,
        ConnectFailed = 1,
        NoReply = 2,
    }

    public enum TransportType
    {
        Udp = 0,
        SharedMemory = 1,
    }

    
    /// <summary>
    /// The underlying type is byte, so every code lies in 0x00 to 0xFF. Several names share a
    /// value. Enum.GetName and ToString on a shared value return one of its names, and a switch
    /// cannot hold two case labels with the same value.
    /// </summary>
    public enum AirVisionVCPCode : byte
    {
        None = 0x00,
        /// <summary>
        /// Same value as None (0x00), so a switch or a name lookup cannot tell the two apart.
        /// </summary>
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
        AspectRatio = 0xD3,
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
        /// <summary>
        /// Shares 0xFF with GetFWVersion, and is declared out of numeric order ahead of 0xF2.
        /// </summary>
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
        /// <summary>
        /// Same value as GetVCPVersion, so both names denote one code.
        /// </summary>
        GetFWVersion = 0xFF,
        // Names the dock (DDC) protocol uses. VCPCode_0xNN is code NN; the MCCS ones take their
        // standard code (version, usage time, sharpness, luminance, video gains).
        VCPCode_None = None,
        /// <summary>
        /// The 0xNN aliases repeat codes already named above. For example, VCPCode_0x79 equals
        /// SideView and VCPCode_0x7B equals IPDAdjustment.
        /// </summary>
        VCPCode_0x79 = 0x79,
        VCPCode_0x7A = 0x7A,
        VCPCode_0x7B = 0x7B,
        VCPCode_0x7C = 0x7C,
        VCPCode_0x7D = 0x7D,
        VCPCode_0x7E = 0x7E,
        VCPCode_0x81 = 0x81,
        VCPCode_0x83 = 0x83,
        VCPCode_0x85 = 0x85,
        VCPCode_0x89 = 0x89,
        /// <summary>
        /// 0xDF and 0xC0 are used by no other member, so these two names are unique.
        /// </summary>
        VCPCode_Ver = 0xDF,
        VCPCode_DisplayAge = 0xC0,
        /// <summary>
        /// Equals Sharpness (0x87). VCPCode_Brightness_9353 and the three Lum8Bit gains below
        /// likewise equal Brightness and the Red, Green and Blue gains.
        /// </summary>
        VCPCode_Sharpness = 0x87,
        VCPCode_Brightness_9353 = 0x10,
        VCPCode_Lum8BitRedGain = 0x16,
        VCPCode_Lum8BitGreenGain = 0x18,
        VCPCode_Lum8BitBlueGain = 0x1A,
        // The maker's own dock codes: placeholders until the real ones are known, each a code that
        // no other member of this enum uses (0xA0-0xBB).
        VCPCode_UserDefinedMultiJoyset = 0xA0,
        VCPCode_LuminanceRed = 0xA1,
        VCPCode_LuminanceBlue = 0xA2,
        VCPCode_LowBlueMode = 0xA3,
        VCPCode_Gametint_Tintmode = 0xA4,
        VCPCode_Gametint_G_Gain = 0xA5,
        VCPCode_Gametint_B_Gain = 0xA6,
        VCPCode_Gametint_Shift_R = 0xA7,
        VCPCode_Gametint_Shift_G = 0xA8,
        VCPCode_Gametint_Shift_B = 0xA9,
        VCPCode_VideoCameraMode = 0xAA,
        VCPCode_TriggerCalibration = 0xAB,
        VCPCode_Pixel_Pattern = 0xAC,
        VCPCode_Pixel_R = 0xAD,
        VCPCode_Pixel_G = 0xAE,
        VCPCode_Pixel_B = 0xAF,
        VCPCode_Gamma_Slope = 0xB0,
        VCPCode_Gamma_Offset = 0xB1,
        VCPCode_Gamma_DeltaMaxLevel = 0xB2,
        VCPCode_Gamma_MinLevel = 0xB3,
        VCPCode_Gamma_MaxLevel = 0xB4,
        VCPCode_Resolution = 0xB5,
        VCPCode_LumMaximum = 0xB6,
        VCPCode_SpeedMaximum = 0xB7,
        VCPCode_SpeedMaximum_Valid = 0xB8,
        VCPCode_Raw_extention = 0xB9,
        VCPCode_Extension = 0xBA,
        VCPCode_VRRControl = 0xBB,
    }

    public enum VCPSideView : byte
    {
        Off = 0x00,
        RightSide = 0x01,
        LeftSide = 0x02,
        /// <summary>
        /// 0xFE is the not-supported value here and in VCP3DMode, VCP3DEffect and
        /// VCPVideoFrameRate.
        /// </summary>
        NotSupport = 0XFE,
    }

    public enum VCP3DMode : byte
    {
        Off = 0x00,
        HalfSBS = 0x01,
        FullSBS = 0x02,
        NotSupport = 0XFE,
    }

    public enum VCP3DEffect : byte
    {
        Off = 0x00,
        Soft = 0x01,
        Natural = 0x02,
        Enhanced = 0x03,
        Extreme = 0x04,
        NotSupport = 0XFE,
    }

    /// <summary>
    /// Four states numbered 0 to 3. Exit and Enter are separate values from the two resting modes.
    /// </summary>
    public enum VCPIPDAdjustState : byte
    {
        NormalMode = 0x00,
        IPDAdjustMode = 0x01,
        ExitIPDAdjust = 0x02,
        EnterIPDAdjust = 0x03,
    }

    /// <summary>
    /// The values are selectors, not rates. For example, 60 fps is sent as 0x04, not 60.
    /// </summary>
    public enum VCPVideoFrameRate : byte
    {
        Off = 0x00,
        FPS24 = 0x01,
        FPS25 = 0x02,
        FPS30 = 0x03,
        FPS60 = 0x04,
        FPS120 = 0x05,
        FPS240 = 0x06,
        NotSupport = 0XFE,
    }

    /// <summary>
    /// No member is 0, so default(VCPAudioType) is a value with no name.
    /// </summary>
    public enum VCPAudioType : byte
    { 
        UAC = 0x01,
        DP = 0x02,
    }




    /// <summary>
    /// The codes have gaps (0x0A, 0x0C and 0x0D are unnamed) and no member is 0. A list index must
    /// be mapped to a code, not cast.
    /// </summary>
    public enum VCPColorTemperature: byte
    {
        CT_4000K =   0x03,
        CT_5000K =   0x04,
        CT_6500K =   0x05,
        CT_7500K =   0x06,
        CT_8200K =   0x07,
        CT_9300K =   0x08,
        CT_10000K =  0x09,
        USER =       0x0B,
        CT_5500 =    0x0E,
        CT_6000 =    0x0F,
        CT_7000 =    0x10,
        CT_8000 =    0x11
    }


    /// <summary>
    /// The codes are sparse (for example, 0x0B and 0x0E to 0x10 are absent), so the position of a
    /// language in a list differs from its code.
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
        es = 0x0a, 
        tr = 0x0c, 
        zhs = 0x0d, 
        hr = 0x11, 
        cs = 0x12, 
        nl = 0x14, 
        hu = 0x1a, 
        pl = 0x1e, 
        ro = 0x1f, 
        th = 0x23, 
        uk = 0x24, 
        vi = 0x25, 
        fa = 0x26, 
        id = 0x27,
    }

    /// <summary>
    /// Landscape ratios use 0x01 to 0x08. Each portrait form is its landscape code plus 0x10, as in
    /// 3:2 0x02 becoming 2:3 0x12 and 16:9 0x05 becoming 9:16 0x15. RT_16v18 (0x19) has no
    /// landscape partner.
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
        RT_16v18 = 0x19,
    }
}
