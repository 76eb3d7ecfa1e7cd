/*
 * Global registry of connected monitors, made of several public lists of per-device data and a
 * dictionary grouping physical monitor handles by model name, filled through AddDevice and read
 * through GetIntPtrsByModelName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    public static class DeviceInfo
    {
        public static IList<DeviseType> DeviseType = new List<DeviseType>();
        public static IList<string> ModelName = new List<string>();
        public static IList<string> SerialNumber = new List<string>();
        public static IList<IntPtr> PhysicalMonitorHandles = new List<IntPtr>();
        public static IList<Screen> ScreenData = new List<Screen>();
        public static IList<bool> HasNewFWVersion = new List<bool>();
        public static IList<string> UpgradeUrl = new List<string>();
        public static IList<string> NewFWVersion = new List<string>();
        public static IList<string> NewMCUVersion = new List<string>();
        /// <summary>
        /// Keys use the default ordinal, case-sensitive string comparison, so model names that
        /// differ only in case form separate groups; within a group, handles keep their insertion
        /// order.
        /// </summary>
        public static Dictionary<string, List<IntPtr>> ModelNameToMonitorHandles = new Dictionary<string, List<IntPtr>>();

        /// <summary>
        /// Only ModelNameToMonitorHandles is filled; the indexed lists above are left untouched. A
        /// repeated handle is stored again. A null modelName throws.
        /// </summary>
        public static void AddDevice(string modelName, string serialNumber, IntPtr displayPtr)
        {
            if (!ModelNameToMonitorHandles.ContainsKey(modelName))
            {
                ModelNameToMonitorHandles[modelName] = new List<IntPtr>();
            }

            ModelNameToMonitorHandles[modelName].Add(displayPtr);
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter the registry; a missing name
        /// gives a fresh empty list that is not stored, and a null name throws
        /// ArgumentNullException from ContainsKey.
        /// </summary>
        public static IList<IntPtr> GetIntPtrsByModelName(string modelName)
        {
            if (ModelNameToMonitorHandles.ContainsKey(modelName))
            {
                return ModelNameToMonitorHandles[modelName];
            }
            return new List<IntPtr>(); // Return empty list if not found
        }
    }
}
