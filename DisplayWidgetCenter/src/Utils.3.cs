/*
 * Static helpers that classify monitor model names by substring: whether the model counts as OLED,
 * which ProductLine it belongs to, and a whitelist check that sets a DeviceWhiteList flag, plus a
 * helper that returns the calling method's name.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Serilog;

namespace DisplayWidgetCenter
{
    static class Utils
    {
        /// <summary>
        /// NoInlining keeps this method in its own stack frame so that frame 1 is the real caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMethod()
        {
            StackTrace stackTrace = new StackTrace();
            StackFrame frame = stackTrace.GetFrame(1);
            return frame.GetMethod().Name;
        }

        public static bool IsOledDevice(string modelName)
        {
            bool ret = false;


            // Only the all-lowercase and all-uppercase spellings match, so a mixed-case name such
            // as "Mq" does not.
            if (modelName.Contains("mq") || modelName.Contains("MQ"))
                return true;
            if (modelName.Contains("vg") || modelName.Contains("VG") ||
                modelName.Contains("pg") || modelName.Contains("PG") ||
                modelName.Contains("xg") || modelName.Contains("XG"))
            {
                // Names in the gaming families count as OLED whenever a d or D appears anywhere in
                // the name.
                if (modelName.IndexOf("d") > -1 || modelName.IndexOf("D") > -1)
                    return true;
            }
            return ret;
        }
        public static ProductLine GetProductLine(string modelName)
        {
            ProductLine ret = ProductLine.NONE;
            // The first matching branch wins, so a name containing both "mb" and "pa" is classed
            // as Portable.
            if (modelName.Contains("mb") || modelName.Contains("MB") ||
                modelName.Contains("mq") || modelName.Contains("MQ"))
            {
                ret = ProductLine.Portable;
            }
            else if (modelName.Contains("vx") || modelName.Contains("VX") ||
                    modelName.Contains("vp") || modelName.Contains("VP") ||
                    modelName.Contains("vy") || modelName.Contains("VY") ||
                    modelName.Contains("vz") || modelName.Contains("VZ") ||
                    modelName.Contains("vu") || modelName.Contains("VU") ||
                    modelName.Contains("va") || modelName.Contains("VA") ||
                    modelName.Contains("vt") || modelName.Contains("VT"))
            {
                ret = ProductLine.MainStream;
            }
            else if (modelName.Contains("pa") || modelName.Contains("PA"))
            {
                ret = ProductLine.ProArt;
            }
            else if (modelName.Contains("vg") || modelName.Contains("VG") ||
                     modelName.Contains("pg") || modelName.Contains("PG") ||
                     modelName.Contains("xg") || modelName.Contains("XG"))
                ret = ProductLine.Gaming;
            else if (modelName.Contains("alb") || modelName.Contains("ALB"))
            {
                ret = ProductLine.LightBar;
            }
            else if (modelName.Contains("No Support Device") || modelName.Contains("NO SUPPORT DEVICE"))
                ret = ProductLine.NONE;
            Debug.Log(string.Format("Device is {0}", ret.ToString()));
            return ret;
        }

        /// <summary>
        /// 檢查是否在白名單中
        /// </summary>
        public static bool CheckModelWhiteList(string modelName)
        {
          
            // The flag is reset on every call and set only by a case-insensitive substring match;
            // the method returns true in every case.
            DeviceWhiteList.IsPG27AQDM = false;
            if (modelName.ToUpper().Contains("PG27AQDM"))
                DeviceWhiteList.IsPG27AQDM = true;
                
            return true;
        }
    }
}
