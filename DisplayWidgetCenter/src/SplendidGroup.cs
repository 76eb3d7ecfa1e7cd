/*
 * Enumerates color and scene modes. Values run sequentially from zero, except AutoDetect, which is
 * fixed at 21.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DisplayWidgetCenter
{
    public enum SplendidGroup
    {
        sRGB, AdobeRGB, DCIP3, DisplayP3, NativePlus, DarkScreen, Custom, Standard, Vivid, Movie, Professional, ColorBlind, FPS, RTS, RPG, Racing, SPORTS, Cinema, AutoDetect=21
    }
}
