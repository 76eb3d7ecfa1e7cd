/*
 * Defines the data types and static lookup tables nested in GameVisualPage. UserSettings is a
 * plain holder for monitor picture values, and the enums give fixed numeric codes to visual modes
 * and color presets. Read-only dictionaries map uint codes for aspect scaling methods and aspect
 * ratios to display text. Two hash sets group those scaling codes, and two arrays fix the order of
 * the default modes for each AI mode list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Holds only public fields and has no logic, so a new instance starts with every flag
        /// false and every number zero.
        /// </summary>
        public class UserSettings
        {
            public bool InitialFlag, ResetFlag, NotRestoreFlag;
            public bool ASCR,FrameRateBoost;
            public double Brightness, Contrast, Saturation, Sharpness, OD;
            public double Hue,BlueFilter,RedGain,BlueGain,GreenGain,RedOffset, BlueOffset, GreenOffset;
            public double Signal;
            public uint Gamma,ColorTemp, ShadowBoost,ELMB;
            public uint InputRange;
            public uint Backlight,Orient,PresentMode;
            public uint ColorRichness;
            public uint AceGamma;
            public double AceSatR, AceSatG, AceSatB, AceSatC, AceSatM, AceSatY;
            public double AceHueR, AceHueG, AceHueB, AceHueC, AceHueM, AceHueY;
        }

        public enum ReturnStatus
        {
            /// <summary>
            /// Has the implicit value 0, so default(ReturnStatus) is NoError.
            /// </summary>
            NoError,
            NotSupport = 1,
            CommandError = 2
        }

        public enum GameVisual
        {
            /// <summary>
            /// The explicit 1 makes the members that follow count up from it, so Scenery is 2 and
            /// sRGBCalibration is 10, and no member has the value 0.
            /// </summary>
            Cinema = 1,
            Scenery,
            sRGB,
            User,
            Racing,
            RTS,
            FPS,
            MOBA,
            NightVisionGoggles,
            sRGBCalibration,
        }

        public enum Splendid_MS
        {
            /// <summary>
            /// Shares values 1 to 8 with Splendid_PT, but value 9 is NightVisionGoggles here and
            /// User there.
            /// </summary>
            Theater = 1,
            Scenery,
            sRGB,
            Standard,
            Game,
            NightView,
            Reading,
            Darkroom,
            NightVisionGoggles
        }

        public enum Splendid_PT
        {
            Theater = 1,
            Scenery,
            sRGB,
            Standard,
            Game,
            NightView,
            Reading,
            Darkroom,
            User,
        }

        public enum Preset
        {
            /// <summary>
            /// The values are explicit and have gaps, so casting an unlisted number such as 2 gives
            /// a value with no name.
            /// </summary>
            Native = 1,
            sRGB = 5,
            AdobeRGB = 6,
            Rec2020 = 9,
            DCIP3 = 10,
            DICOM = 11,
            Rec709 = 14,
            HDRPQDCI = 15,
            HDRPQRec2020 = 16,
            HDRHLGBT2100 = 17,
            HDRHLGDCI = 18,
            HDRDolbyVision = 19,
            HDR = 20,
            UserMode1 = 22,
            UserMode2 = 23,
            HDRPQOptimized = 5120,
            HDRPQClip = 5121,
            HDRPQBasic = 5122,
        }

        /// <summary>
        /// True,使用新格式比較DC2參數集(20221105)
        /// </summary>
        public static readonly bool isNewCompare = true;
        /// <summary>
        /// Static and mutable, so all instances of the page share one value, which starts at false.
        /// </summary>
        public static bool IsGetAllMonitorInputStatus = false;

        /// <summary>
        /// Pairs each scaling code with a resource key and an English description; the indexer
        /// throws KeyNotFoundException for codes not listed, such as 3.
        /// </summary>
        private static readonly Dictionary<uint, (string ResourceKey, string Description)> AspectScalingMethodNames = new()
        {
            { 0, ("FillUp_string", "Fill up") },
            { 1, ("PixelByPixel_String", "Pixel by Pixel") },
            { 2, ("Equivalent_String", "Equivalent") },
            { 33, ("Simulation27_String", "27\" Simulation") },
            { 34, ("Simulation245_String", "24.5\" Simulation") }
        };

        private static readonly Dictionary<uint, string> AspectRatioNames = new()
        {
            { 1, "1:1" },
            { 2, "3:2" },
            { 3, "4:3" },
            { 4, "5:4" },
            { 5, "16:9" },
            { 6, "16:10" },
            { 7, "21:9" },
            { 8, "32:9" },
            { 18, "2:3" },
            { 19, "3:4" },
            { 20, "4:5" },
            { 21, "9:16" },
            { 22, "10:16" },
            { 23, "9:21" },
            { 24, "9:32" },
            { 25, "16:18" },
            { 32, "Square" }
        };

        /// <summary>
        /// Overlaps the next set on 0 and 1; 33 and 34 appear only here, and 2 only there. Every
        /// code in both sets is a key of AspectScalingMethodNames.
        /// </summary>
        private static readonly HashSet<uint> AspectSimulationMethods = new() { 0, 1, 33, 34 };
        private static readonly HashSet<uint> AspectStandardMethods = new() { 0, 1, 2 };

        /// <summary>
        /// Eight entries in a fixed order; sRGB, MOBA and User also appear in
        /// AceAiDefaultModeOrder.
        /// </summary>
        private static readonly SplendidGroup[] GamingAiDefaultModeOrder = new[]
        {
            SplendidGroup.RTS, SplendidGroup.FPS, SplendidGroup.Cinema,
            SplendidGroup.Scenery, SplendidGroup.Racing, SplendidGroup.sRGB,
            SplendidGroup.MOBA, SplendidGroup.User
        };

        private static readonly SplendidGroup[] AceAiDefaultModeOrder = new[]
        {
            SplendidGroup.AceFPS1, SplendidGroup.AceFPS2, SplendidGroup.AceFPS3,
            SplendidGroup.sRGB, SplendidGroup.MOBA, SplendidGroup.User,
            SplendidGroup.AceUser2, SplendidGroup.AceUser3
        };

    }
}
