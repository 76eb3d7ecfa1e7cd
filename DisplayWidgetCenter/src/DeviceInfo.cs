/*
 * Keeps static, process-wide lists of per-monitor data and a map from model name to physical
 * monitor handles. AddDevice fills the map and GetIntPtrsByModelName reads it. Neither method
 * touches the parallel IList fields above the map.
 */
using System;
using System.Collections.Generic;

namespace DisplayWidgetCenter
{
    public static class DeviceInfo
    {
        public static IList<DeviseType> DeviseType = new List<DeviseType>();
        public static IList<string> ModelName = new List<string>();
        public static IList<string> SerialNumber = new List<string>();
        public static IList<IntPtr> PhysicalMonitorHandles = new List<IntPtr>();
        public static IList<System.Windows.Forms.Screen> ScreenData = new List<System.Windows.Forms.Screen>();
        
        public static IList<bool> HasNewFWVersion = new List<bool>();
        public static IList<string> UpgradeUrl = new List<string>();
        public static IList<string> NewFWVersion = new List<string>();
        public static IList<string> NewMCUVersion = new List<string>();

        public static Dictionary<string, List<IntPtr>> ModelNameToMonitorHandles = new Dictionary<string, List<IntPtr>>();
        /// <summary>
        /// Creates the handle list the first time a model name is seen, then appends to it. A
        /// handle added twice is stored twice, and a null model name makes the dictionary throw.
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
        /// Returns the stored list itself, so a caller's changes show up in the map. An unknown
        /// model gets a new empty list that is not stored.
        /// </summary>
        public static IList<IntPtr> GetIntPtrsByModelName(string modelName)
        {
            if (ModelNameToMonitorHandles.ContainsKey(modelName))
            {
                return ModelNameToMonitorHandles[modelName];
            }
            return new List<IntPtr>();
        }
    }
}
