/*
 * Keeps two shared model strings and decides whether the machine is portable. It does this by
 * reading the chassis types that WMI reports for each Win32_SystemEnclosure object.
 */
using System;
using System.Linq;

namespace DisplayWidgetCenter
{
    static class CloudEventName
    {
        /// <summary>
        /// Both strings start empty and are plain mutable statics; nothing here sets them.
        /// </summary>
        public static string CloudEventModelName = "";
        public static string CloudEventSeries = "";
    }

    public static class HardwareDetctor
    {
        /// <summary>
        /// Returns true as soon as any enclosure's first chassis type is in the portable set; no
        /// enclosures, an empty or null array, or an unlisted type all yield false.
        /// </summary>
        public static bool IsLaptop()
        {
            try
            {
                using (var searcher = new System.Management.ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure"))
                {
                    // 檢查所有的 ChassisTypes 是否為筆電類型
                    foreach (var obj in searcher.Get().OfType<System.Management.ManagementObject>())
                    {
                        // A null property gives a null array, which the next check skips; a value
                        // of another type throws InvalidCastException, which the catch turns into
                        // false.
                        var chassisTypes = (ushort[])obj["ChassisTypes"];

                        if (chassisTypes != null && chassisTypes.Length > 0)
                        {
                            // 筆電類型: 8 (Portable), 9 (Laptop), 10 (Notebook), 14 (Sub Notebook), 21 (Convertible), 30 (Tablet), 31 (2-in-1 Device), 32 (Detachable)
                            ushort chassisType = chassisTypes[0]; // 第一個設備的類型

                            // Only index 0 is tested, so an enclosure reporting {3, 9} does not
                            // count as portable.
                            switch (chassisType)
                            {
                                case 8:  // Portable
                                case 9:  // Laptop
                                case 10: // Notebook
                                case 14: // Sub Notebook
                                case 21: // Convertible
                                case 30: // Tablet
                                case 31: // 2-in-1 Device
                                case 32: // Detachable
                                    return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the query itself, is written to the console rather than
                // thrown, and the method reports false.
                Console.WriteLine("WMI 查詢錯誤: " + ex.Message);
                return false;
            }
            return false;
        }
    }
}
