/*
 * Defines the shared data types of the partial GameVisualPage class: a plain holder for picture
 * settings and integer-backed enums for visual modes, presets and return status, plus two static
 * flags that every page instance shares.
 */
using System;


#pragma warning disable CA1416

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for GameVisualPage.xaml
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        public static readonly Boolean isNewCompare = true;
        /// <summary>
        /// Static and writable, so one value is shared by all instances.
        /// </summary>
        public static Boolean IsGetAllMonitorInputStatus = false;

        /// <summary>
        /// Fields hold their defaults (false and 0) until assigned.
        /// </summary>
        public class UserSettings
        {
            public Boolean InitialFlag, ResetFlag, NotRestoreFlag;
            public Boolean ASCR;
            public Double Brightness, Contrast, Saturation, Sharpness, OD, Hue, BlueFilter;
            public Double RedGain, BlueGain, GreenGain, RedOffset, BlueOffset, GreenOffset, Signal;
            public UInt32 Gamma, ColorTemp, ShadowBoost, InputRange, Backlight, Orient, PresentMode;
        }
        public enum GameVisual : int
        {
            /// <summary>
            /// Members after Cinema count up by one, so sRGBCalibration is 10.
            /// </summary>
            Cinema = 1, Scenery, sRGB, User, Racing, RTS, FPS, MOBA, NightVisionGoggles, sRGBCalibration
        }
        public enum Preset : int
        {
            Native = 1,
            sRGB = 5,
            AdobeRGB = 6,
            Rec2020 = 9,
            DCIP3 = 10,
            DICOM = 11,
            Rec709 = 14,
            HDRPQDCI = 15,
            /// <summary>
            /// Unassigned members follow the previous value: HDRPQRec2020 is 16 through HDR at 20,
            /// UserMode2 is 23, HDRPQClip 0x1401 and HDRPQBasic 0x1402.
            /// </summary>
            HDRPQRec2020,
            HDRHLGBT2100,
            HDRHLGDCI,
            HDRDolbyVision,
            HDR,
            UserMode1 = 22,
            UserMode2,
            HDRPQOptimized = 0x1400,
            HDRPQClip,
            HDRPQBasic
        }

        /// <summary>
        /// Values run 0, 1, 2.
        /// </summary>
        public enum ReturnStatus : int
        {
            NoError = 0,
            NotSupport,
            CommandError
        }

        public enum Splendid_MS : int
        {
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
        /// <summary>
        /// Same values 1 to 9 as Splendid_MS; only the ninth member differs.
        /// </summary>
        public enum Splendid_PT : int
        {
            Theater = 1,
            Scenery,
            sRGB,
            Standard,
            Game,
            NightView,
            Reading,
            Darkroom,
            User
        }

    }
}
