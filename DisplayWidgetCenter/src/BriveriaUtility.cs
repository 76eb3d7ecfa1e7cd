namespace DisplayWidgetCenter
{
    /// <summary>
    /// Values don't follow degree order: 90° clockwise is 3 and 270° is 1, so degrees / 90 does not
    /// give the value.
    /// </summary>
    public enum Orientations : int
    {
        DEGREES_CW_0 = 0,
        DEGREES_CW_90 = 3,
        DEGREES_CW_180 = 2,
        DEGREES_CW_270 = 1,
    };

    /// <summary>
    /// Only Gaming has an explicit value. The rest count up from it (MainStream 1 through Ace 8),
    /// so inserting a member shifts every later value.
    /// </summary>
    public enum ProductLine : int
    {
        // Invalid
        NONE = -1,

        // ROG Products
        Gaming = 0, //! < ROG_Gaming
        MainStream, //!< MainStream
        Portable, //!< Portable

        // Proart Products
        ProArt,

        // ROG Light bar products
        LightBar,

        // Glasses device
        Glasses,
        Dock,

        // Peripheral
        Peripheral, //!< Gaming peripheral
        Ace, //!< ROG Ace

        // Series that callers test and that GetProductLine never returns. Each has its own value:
        // productLine.ToString() is sent as telemetry, so no name may share a value.
        STD, Stand, Entry, NonB, TUF_Xtreme, CoreShader,
        // An all-in-one model ("alb" in the name).
        AllInOne,
    }

    // 設備種類
    public enum DeviseType
    {
        /// <summary>
        /// Implicit values run from 0 to 4, and None is also the default.
        /// </summary>
        None,
        Display,
        USB,
        Dock,
        Glasses,
    }

    public enum SplendidGroup
    {
        //--- Normal Area ---
        Cinema = 0,
        Scenery = 1,
        sRGB = 2,
        User = 3,
        Racing = 4,
        RTS = 5,
        FPS = 6,
        MOBA = 7,
        Standard = 8,

        //--- Game Area ---
        Game = 9,
        NightView = 10,
        Reading = 11,
        Darkroom = 12,
        Native = 13,

        // --- Primary Area ---
        AdobeRGB = 14,
        Rec2020 = 15,
        DCIP3 = 16,
        DICOM = 17,
        Rec709 = 18,
        User1 = 19,
        User2 = 20,
        User3 = 21,
        DisplayP3 = 22, // new for AE display
        MModelP3 = 23, // new for M Model P3

        HDRHLGBT2100 = 24,
        HDRHLGDCI = 25,

        HDRPQOptimized = 26,
        HDRPQClip = 27,
        HDRPQBasic = 28,

        HDRPQDCIOptimized = 29,
        HDRPQDCIClip = 30,
        HDRPQDCIBasic = 31,

        HDRPQBT2020Optimized = 32,
        HDRPQBT2020Clip = 33,
        HDRPQBT2020Basic = 34,

        HDRDolbyVisionDark = 35,
        HDRDolbyVisionBright = 36,

        //--- Light Bar Area ---
        LBReading = 37,
        LBGaming = 38,
        LBNightView = 39,
        LBMovie = 40,
        LBMusic = 41,
        LBUser1 = 42,
        LBUser2 = 43,
        LBON = 44,
        LBOFF = 45,

        //--- ROG Ace Area ---
        AceFPS1 = 46,
        AceFPS2 = 47,
        AceFPS3 = 48,
        AceUser2 = 49,
        AceUser3 = 50,

        /// <summary>The FPS choice of the AI mode list on Ace: the first Ace FPS mode.</summary>
        FPSEsports = AceFPS1,

        /// <summary>
        /// None is 99, well past the last group (50), so new groups can take 51 to 98 without
        /// touching it.
        /// </summary>
        None = 99,
    }

    public enum DateType
    {
        Year = 0,
        Month = 1,
        Week = 2,
        Day = 3,
    }

    public enum ChassisType
    {
        Desktop = 0x03,
        Portable = 0x04,
        Laptop = 0x09,
        Notebook = 0x0a,
        HandHeld = 0x15,
        Convertible = 0x1F,

        Other = 0x01,
        Unknown = 0x02,
    }

    public enum ThemeStyle
    {
        NONE = -1,
        ROG = 0,
        Standard = 1,
        ProArt = 2,
        // Names callers use for the dark (ROG) and light (Standard) looks.
        Default = ROG,
        Gaming = ROG,
        Dark = ROG,
        RogDark = ROG,
        Antigua = ROG,
        Light = Standard,
        ValtaTro = Standard,
        // Looks that are tested for but that nothing sets.
        AORUS = 3,
        Async = 4,
    }

    public enum TooltipPlacement
    {
        Default = 0,
        Top = 1,
        Bottom = 2,
        Left = 3,
        Right = 4,
    }

    /// <summary>
    /// default(VirtualScreenRouteWaitOutcome) is Ready.
    /// </summary>
    internal enum VirtualScreenRouteWaitOutcome
    {
        Ready, // 0
        Reset, // 1
        Canceled, // 2
    }
}
