using System;
using System.Management;
using System.Linq;

namespace DisplayWidgetCenter {
  /// <summary>
  /// 用於檢測硬體配置的類別。
  /// </summary>
  public static class HardwareDetctor {
    /// <summary>
    /// 判斷是否為筆記型電腦。
    /// </summary>
    /// <returns>如果是筆記型電腦則回傳 true，否則回傳 false。</returns>
    public static bool IsLaptop() {
      try {
        using (var searcher = new ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure")) {
          foreach (var obj in searcher.Get().OfType<ManagementObject>()) {
            var chassisTypes = (ushort[])obj["ChassisTypes"];
            if (chassisTypes != null && chassisTypes.Length != 0) {
              // Only the first chassis type of each enclosure is checked; later entries are
              // ignored.
              ushort chassisType = chassisTypes[0];
              // 視為筆記型電腦的 ChassisTypes (4, 9, 10, 21, 31)
              if (chassisType == 4 || chassisType == 9 || chassisType == 10 || chassisType == 21 || chassisType == 31) {
                return true;
              }
            }
          }
        }
      } catch (Exception ex) {
        // Any WMI failure is logged and reported as not a laptop.
        Console.WriteLine("WMI 查詢錯誤: " + ex.Message);
        return false;
      }
      // No enclosure, or none whose first type matches, also gives false.
      return false;
    }
  }
}
