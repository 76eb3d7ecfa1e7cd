/*
 * Tags log lines with the name of the calling method, read from the stack, and classifies monitor
 * model-name strings. Model names can arrive with a numeric prefix such as "10.PG27AQDM". Several
 * helpers strip that prefix with the same regex, lowercase the rest, and then match substrings or
 * fixed character positions. IsOledDevice, GetProductLine and ExtractAndCleanString catch
 * exceptions, log them through Serilog and return false, ProductLine.NONE or the input. The other
 * classifiers have no catch, so their exceptions reach the caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DisplayWidgetCenter
{
    static class Debug
    {
        public static void Log(string log)
        {
            // Frame 0 is Log itself and frame 1 is its caller, so the prefix names the method that
            // asked to log.
            String methodName = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine(String.Format("[DisplayWidgetCenter::{0}] {1}", methodName, log));
        }
    }

    static class Utils
    {
        /// <summary>
        /// Inlining would remove this method's own frame, and frame 1 would then be the caller's
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMethod()
        {
            return new StackTrace().GetFrame(1).GetMethod().Name;
        }

        public static string GetNowDateString()
        {
            DateTime dt = DateTime.Now.Date; //只取得日期
            // The invariant culture keeps the digits and separators the same whatever the current
            // culture is.
            return dt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }

        static public Boolean IsOledDevice(string modelName)
        {
            try
            {
                // 移除開頭的數字和點 + 空格
                string transModelName = System.Text.RegularExpressions.Regex.Replace(modelName, @"^\d+\.\s*", "");
                transModelName = transModelName.ToLower();

                if (transModelName.Contains("mq"))
                {
                    return true;
                }

                // Position 6 is counted after the prefix is removed. For example, "10.PG27AQDM"
                // becomes "pg27aqdm", whose index 6 is 'd', so it returns true.
                if(transModelName.Contains("vg") || transModelName.Contains("pg") || transModelName.Contains("xg"))
                {
                    if(transModelName.Length>6)
                    {
                        if(transModelName[6] == 'd' || transModelName[6] == 'w')
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch(Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsOledDevice] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 檢查型號是否為自校正型號
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns></returns>
        static public Boolean IsSelfCalibrationDevice(string modelName)
        {
            bool isSelfCalibration = false;
            string transModelName = modelName.ToLower();
            // This is an exact match after lowercasing, with no prefix stripping, so "10.PA32DC"
            // returns false.
            if (transModelName == "pa32dc" || transModelName == "pa24us" || transModelName == "pa32ucxr" || transModelName == "pa32uce" || transModelName == "pa27ucge")
            {
                isSelfCalibration = true;
            }
            else
            {
                isSelfCalibration = false;
            }

            return isSelfCalibration;
        }

        static public ProductLine GetProductLine(string modelName)
        {
            try
            {
                ProductLine productLine = ProductLine.NONE;

                // These checks run on the raw name. A stripped name can still be shorter than two
                // characters, and then Substring throws and the catch returns NONE.
                if (modelName.ToLower().Contains("benq")|| modelName.ToLower().Contains("generic") || modelName.Length < 5)
                {
                    return productLine;
                }

                // "alb" anywhere in the name wins before any prefix-based rule.
                if (modelName.ToLower().Contains("alb"))
                {
                    productLine = ProductLine.ProArt;
                    return productLine;
                }

                //移除開頭的數字和點 + 空格
                string transModelName = System.Text.RegularExpressions.Regex.Replace(modelName, @"^\d+\.\s*", "");
                // Only the first two letters decide the line. For example, "10.VG27A" gives "vg"
                // and so Gaming, and an unmatched pair stays NONE.
                transModelName = transModelName.Substring(0, 2).ToLower();

                if (transModelName.Contains("mb") || transModelName.Contains("mq"))
                {
                    productLine = ProductLine.Portable;
                }
                else if (transModelName.Contains("vx") || transModelName.Contains("vp") || transModelName.Contains("vy") || transModelName.Contains("vz") || transModelName.Contains("vu") || transModelName.Contains("va") || transModelName.Contains("vt") || transModelName.Contains("be"))
                {
                    productLine = ProductLine.MainStream;
                }
                else if (transModelName.Contains("pa"))
                {
                    productLine = ProductLine.ProArt;
                }
                else if (transModelName.Contains("vg") || transModelName.Contains("pg") || transModelName.Contains("xg"))
                {
                    productLine = ProductLine.Gaming;
                }

                // Debug.Log reads its caller from the stack, so this line is tagged with
                // GetProductLine.
                Debug.Log(String.Format("Device is {0}", productLine.ToString()));
                return productLine;
            }
            catch(Exception err)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetProductLine] Error: "+ err.ToString());
                return ProductLine.NONE;
            }
        }


        static public bool CheckModelWhiteList(string modelName)
        {
            // This is a case-insensitive substring test, so a prefixed or suffixed name also
            // matches.
            if (modelName.ToUpper().Contains("PG27AQDM"))
            {
                return true;
            }

            return false;
        }

        static public bool IsMainPASeries(string modelName)
        {
            // Any 'V' anywhere in the name gives false. For example, "PA32UCXR" gives true and
            // "VA24" gives false.
            if ( !modelName.ToUpper().Contains("V"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 執行檔名 嘗試從字串中提取點後的部分，並移除所有[.](為解決OSD 的 OLED monitor name 無法傳遞到json)
        /// </summary>
        /// <param name="input">範例:10.PG27AQDM -> 傳出PG27AQDM</param>
        /// <returns></returns>
        public static string ExtractAndCleanString(string input)
        {
            try
            {
                //若是ALB01的產品傳出的機種名稱異常，則固定回傳ALB01
                if (input.ToUpper().Contains("ALB01"))
                {
                    return "ALB01";
                }

                int dotIndex = input.IndexOf('.');
                // Only the first dot counts, and at least one character must follow it. "PG27."
                // comes back unchanged, and later dots stay in the result.
                if (dotIndex >= 0 && dotIndex < input.Length - 1)
                {
                    return input.Substring(dotIndex + 1);
                }

                return input;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ExtractAndCleanString] Error: " + e.ToString());
                return input;
            }
        }

    }
}
