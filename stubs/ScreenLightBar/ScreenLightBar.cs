// Stand-in for the maker's ScreenLightBar library (a monitor light bar driven over USB HID: an RGB
// "aura" effect plus two white channels for colour temperature). No USB device is opened: each
// device is in memory, keeps the last effect, colour and white levels sent to it so a test can read
// them back, and EnumDevices lists only the devices a test has added with ScreenLightBarHid.AddDevice.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScreenLightBar
{
    public enum LightBarEffect
    {
        Static,
        Breath,
        Strobe,
        Cycle
    }

    public class ScreenLightBarDevice
    {
        public ScreenLightBarDevice(int vendorId, int productId, string modelName, string serialNumber)
        {
            VendorId = vendorId;
            ProductId = productId;
            ModelName = modelName;
            SerialNumber = serialNumber;
        }

        public int VendorId { get; }

        public int ProductId { get; }

        public string ModelName { get; }

        public string SerialNumber { get; }

        /// <summary>Last effect sent.</summary>
        public LightBarEffect Effect { get; internal set; }

        /// <summary>Last effect colour sent.</summary>
        public byte Red { get; internal set; }

        public byte Green { get; internal set; }

        public byte Blue { get; internal set; }

        /// <summary>Last levels sent to the two colour-temperature (white) channels.</summary>
        public byte CtChannel1 { get; internal set; }

        public byte CtChannel2 { get; internal set; }

        /// <summary>Over-power flag the device reports (nonzero when its supply is overloaded); set by a test.</summary>
        public byte OverPowerState { get; set; }
    }

    public static class ScreenLightBarHid
    {
        private const float WarmestKelvin = 2700f;
        private const float CoolestKelvin = 6500f;

        private static readonly List<ScreenLightBarDevice> devices = new List<ScreenLightBarDevice>();

        /// <summary>Test hook: plugs a light bar in.</summary>
        public static void AddDevice(ScreenLightBarDevice device)
        {
            lock (devices)
            {
                devices.Add(device);
            }
        }

        /// <summary>Test hook: unplugs a light bar added with AddDevice.</summary>
        public static void RemoveDevice(ScreenLightBarDevice device)
        {
            lock (devices)
            {
                devices.Remove(device);
            }
        }

        public static ScreenLightBarDevice[] EnumDevices(int vendorId, int productId)
        {
            lock (devices)
            {
                return devices.Where(d => d.VendorId == vendorId && d.ProductId == productId).ToArray();
            }
        }

        private static ScreenLightBarDevice Find(string serialNumber)
        {
            lock (devices)
            {
                return devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
            }
        }

        private static bool SetEffect(string serialNumber, LightBarEffect effect, byte red, byte green, byte blue)
        {
            ScreenLightBarDevice device = Find(serialNumber);
            if (device == null)
            {
                return false;
            }

            device.Effect = effect;
            device.Red = red;
            device.Green = green;
            device.Blue = blue;
            return true;
        }

        public static bool SetEffectStatic(string serialNumber, byte red, byte green, byte blue)
        {
            return SetEffect(serialNumber, LightBarEffect.Static, red, green, blue);
        }

        public static bool SetEffectBreath(string serialNumber, byte red, byte green, byte blue)
        {
            return SetEffect(serialNumber, LightBarEffect.Breath, red, green, blue);
        }

        public static bool SetEffectStrobe(string serialNumber, byte red, byte green, byte blue)
        {
            return SetEffect(serialNumber, LightBarEffect.Strobe, red, green, blue);
        }

        /// <summary>The colour cycle runs through all hues by itself, so no colour is given.</summary>
        public static bool SetEffectCycle(string serialNumber)
        {
            ScreenLightBarDevice device = Find(serialNumber);
            if (device == null)
            {
                return false;
            }

            device.Effect = LightBarEffect.Cycle;
            return true;
        }

        /// <summary>Sets the two white channels (the warm and the cool LEDs).</summary>
        public static bool SetCtLight(string serialNumber, byte channel1, byte channel2)
        {
            ScreenLightBarDevice device = Find(serialNumber);
            if (device == null)
            {
                return false;
            }

            device.CtChannel1 = channel1;
            device.CtChannel2 = channel2;
            return true;
        }

        public static bool GetCtLight(string serialNumber, out byte channel1, out byte channel2)
        {
            ScreenLightBarDevice device = Find(serialNumber);
            channel1 = device?.CtChannel1 ?? 0;
            channel2 = device?.CtChannel2 ?? 0;
            return device != null;
        }

        public static bool GetRgbLight(string serialNumber, out byte red, out byte green, out byte blue)
        {
            ScreenLightBarDevice device = Find(serialNumber);
            red = device?.Red ?? 0;
            green = device?.Green ?? 0;
            blue = device?.Blue ?? 0;
            return device != null;
        }

        public static bool GetOverPowerState(string serialNumber, out byte overPower)
        {
            ScreenLightBarDevice device = Find(serialNumber);
            overPower = device?.OverPowerState ?? 0;
            return device != null;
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
