// Stand-in for the maker's ScreenLightBar library (a monitor light bar driven over USB HID: an RGB
// "aura" effect plus two white channels for colour temperature). No USB device is opened: EnumDevices
// lists no light bar, and every call for a serial number finds none and returns false.
using System;

namespace ScreenLightBar
{
    public class ScreenLightBarDevice
    {
        public string ModelName { get; }

        public string SerialNumber { get; }
    }

    public static class ScreenLightBarHid
    {
        private const float WarmestKelvin = 2700f;
        private const float CoolestKelvin = 6500f;

        public static ScreenLightBarDevice[] EnumDevices(int vendorId, int productId)
        {
            return new ScreenLightBarDevice[0];
        }

        public static bool SetEffectStatic(string serialNumber, byte red, byte green, byte blue)
        {
            return false;
        }

        public static bool SetEffectBreath(string serialNumber, byte red, byte green, byte blue)
        {
            return false;
        }

        public static bool SetEffectStrobe(string serialNumber, byte red, byte green, byte blue)
        {
            return false;
        }

        public static bool SetEffectCycle(string serialNumber)
        {
            return false;
        }

        /// <summary>Sets the two white channels (the warm and the cool LEDs).</summary>
        public static bool SetCtLight(string serialNumber, byte channel1, byte channel2)
        {
            return false;
        }

        public static bool GetCtLight(string serialNumber, out byte channel1, out byte channel2)
        {
            channel1 = 0;
            channel2 = 0;
            return false;
        }

        public static bool GetRgbLight(string serialNumber, out byte red, out byte green, out byte blue)
        {
            red = 0;
            green = 0;
            blue = 0;
            return false;
        }

        public static bool GetOverPowerState(string serialNumber, out byte overPower)
        {
            overPower = 0;
            return false;
        }

        /// <summary>
        /// Drive levels (0..255) for a white light of the given brightness (percent) and colour
        /// temperature (2700..6500 K, clamped): red is the total level, green the warm LED and blue
        /// the cool LED, mixed linearly across the range. hue and strength scale the level.
        /// </summary>
        public static void ComputeCtValues(float brightness, float colorTemperature, float hue, float strength,
            ref float red, ref float green, ref float blue)
        {
            float level = Clamp(brightness / 100f * hue * strength, 0f, 1f) * 255f;
            float coolShare = Clamp((colorTemperature - WarmestKelvin) / (CoolestKelvin - WarmestKelvin), 0f, 1f);
            red = level;
            green = level * (1f - coolShare);
            blue = level * coolShare;
        }

        private static float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
