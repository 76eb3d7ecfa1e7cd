/*
 * Decides whether the machine is a laptop by querying WMI for each system enclosure's chassis
 * codes and matching the first code against a fixed set. Query errors are printed to the console
 * and treated as not a laptop.
 */
using System;
using System.Management;
using System.Linq;

namespace DisplayWidgetCenter {
  /// <summary>
  /// 用於檢測硬體配置的類別。
  /// </summary>
  public static class HardwareDetector {
    /// <summary>
    /// 判斷是否為筆記型電腦。
    /// </summary>
    /// <returns>如果是筆記型電腦則回傳 true，否則回傳 false。</returns>
    public static bool IsLaptop() {
      try {
        using (var searcher = new ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure")) {
          foreach (var obj in searcher.Get().OfType<ManagementObject>()) {
            // A null value passes the cast and is skipped by the check below; a value of another
            // type makes the cast throw, so the method returns false.
            var chassisTypes = (ushort[])obj["ChassisTypes"];
            if (chassisTypes != null && chassisTypes.Length != 0) {
              ushort chassisType = chassisTypes[0];
              // 視為筆記型電腦的 ChassisTypes (8, 9, 10, 14, 21, 30, 31, 32)
              if (chassisType == 8 || chassisType == 9 || chassisType == 10 || chassisType == 14 || chassisType == 21 || chassisType == 30 || chassisType == 31 || chassisType == 32) {
                return true;
              }
            }
          }
        }
      } catch (Exception ex) {
        Console.WriteLine("WMI 查詢錯誤: " + ex.Message);
        return false;
      }
      return false;
    }
  }
}
