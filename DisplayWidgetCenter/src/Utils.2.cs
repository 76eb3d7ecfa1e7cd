/*
 * Classifies monitor model strings into product lines and device flags using case-insensitive
 * substring and prefix tests, and also provides helpers for the caller's method name and today's
 * date. Several checks first strip a leading list number such as "2. " so that only the model text
 * is matched. GetProductLine tests its cases in a fixed order: dock, glasses, excluded names,
 * controller, then the two-letter prefix. The narrower helpers repeat some of those single tests.
 * Methods with a try block log any exception through Serilog and return false, NONE or the
 * unchanged input.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DisplayWidgetCenter
{
    static class Utils
    {
        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 1 is the direct caller and
        /// not the caller's caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMethod()
        {
            string methodName = new StackTrace().GetFrame(1).GetMethod().Name;
            return methodName;
        }

        public static string GetNowDateString()
        {
            DateTime validSmartHDRGameDetectedDate = DateTime.Now;
            // Dropping the time part and formatting with the invariant culture gives a zero-padded
            // year-month-day string whatever the machine's culture settings.
            validSmartHDRGameDetectedDate = validSmartHDRGameDetectedDate.Date;
            return validSmartHDRGameDetectedDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static bool IsOledDevice(string modelName)
        {
            try
            {
                // A name such as "2. vg249" is matched as "vg249".
                var afterName = Regex.Replace(modelName, @"^\d+\.\s*", "");
                string lower = afterName.ToLower();

                // "mq" anywhere in the remaining text is enough, not only at the start.
                if (lower.Contains("mq"))
                {
                    return true;
                }

                if (lower.Contains("vg") || lower.Contains("pg") || lower.Contains("xg"))
                {
                    // For these names the seventh character (index 6) decides. For example,
                    // "xg27acd" has 'd' at index 6 and returns true, while names of six or fewer
                    // characters return false.
                    if (lower.Length > 6)
                    {
                        char c = lower[6];
                        if (c == 'd' || c == 'w')
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // Any exception, including one thrown for a null name, is logged and reported as
                // not OLED.
                Log.Error($"[DisplayWidgetCenter::IsOledDevice] Error: " + e.ToString());
                return false;
            }
        }

        public static bool IsSelfCalibrationDevice(string modelName)
        {
            bool isSelfCalibration = false;

            // There is no try block here, so a null name throws to the caller.
            string modelNameLower = modelName.ToLower();

            // Only exact, case-insensitive matches count, so any extra prefix or suffix, such as a
            // list number, gives false.
            if (
                   (modelNameLower == "pa32dc") 
                || (modelNameLower == "pa24us")
                || (modelNameLower == "pa32ucxr")
                || (modelNameLower == "pa32uce")
                || (modelNameLower == "pa27ucge")
                )
            {
                isSelfCalibration = true;
            }
            else
            {
                isSelfCalibration = false;
            }

            return isSelfCalibration;
        }

        public static ProductLine GetProductLine(string modelName)
        {
            try
            {
                ProductLine productLine = ProductLine.NONE;

                // "_d" is tested first, so a name like "vg27_d" is classed as Dock before any
                // prefix test can make it Gaming.
                if (modelName.ToLower().Contains("_d"))
                {
                    return productLine = ProductLine.Dock;
                }

                if (modelName.ToLower().Contains("r1"))
                {
                    return productLine = ProductLine.Glasses;
                }

                // These names, and any name shorter than five characters, return NONE before any
                // prefix parsing.
                if (modelName.ToLower().Contains("benq") || modelName.ToLower().Contains("generic") || modelName.Length < 5)
                {
                    return productLine;
                }

                if (modelName.ToLower().Contains("alb"))
                {
                    return productLine = ProductLine.Controller;
                }

                var afterName = Regex.Replace(modelName, @"^\d+\.\s*", "");
                // Only the first two characters after stripping decide the line. If fewer than two
                // remain, Substring throws and the catch returns NONE.
                var macthName = afterName.Substring(0, 2).ToLower();

                if (macthName.Contains("mb") || macthName.Contains("mq"))
                {
                    productLine = ProductLine.Portable;
                }
                else if (
                            macthName.Contains("vx")
                            || macthName.Contains("vp")
                            || macthName.Contains("vy")
                            || macthName.Contains("vz")
                            || macthName.Contains("vu")
                            || macthName.Contains("va")
                            || macthName.Contains("vt")
                            || macthName.Contains("be")
                        )
                {
                    productLine = ProductLine.MainStream;
                }
                else if (
                            macthName.Contains("pa")
                            || macthName.Contains("pq")
                        )
                {
                    productLine = ProductLine.ProArt;
                }
                else if (
                            macthName.Contains("vg")
                            || macthName.Contains("pg")
                            || macthName.Contains("xg")
                            || afterName.Contains("_D") // for Dock device.
                        )
                {
                    productLine = ProductLine.Gaming;
                }

                // A name with no matching prefix stays NONE and is still logged.
                Debug.Log($"Device is {productLine.ToString()}");

                return productLine;
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::GetProductLine] Error: " + e.ToString());
                return ProductLine.NONE;
            }
        }

        public static bool CheckModelWhiteList(string modelName)
        {
            // This is a case-insensitive substring test, so any longer name containing this text
            // also passes.
            if (modelName.ToUpper().Contains("PG27AQDM"))
            {
                return true;
            }

            return false;
        }

        public static bool IsPAWithoutVSeries(string modelName)
        {
            // Returns true only when the name contains no letter V anywhere, in either case.
            if (!modelName.ToUpper().Contains("V"))
            {
                return true;
            }

            return false;
        }


        public static bool IsDockDevice(string modelName)
        {
            // This matches the first test in GetProductLine, except that here it is done in upper
            // case.
            if (modelName.ToUpper().Contains("_D"))
            {
                return true;
            }

            return false;
        }

        public static bool IsGlassesDevice(string modelName)
        {
            // This matches the "r1" test in GetProductLine.
            if (modelName.ToUpper().Contains("R1"))
            {
                return true;
            }

            return false;
        }

        public static string ExtractAndCleanString(string input)
        {
            try
            {
                // Any name containing ALB01 returns that exact canonical text, whatever its case
                // or surroundings.
                if (input.ToUpper().Contains("ALB01"))
                {
                    return "ALB01";
                }

                int index = input.IndexOf('.');
                // Returns the text after the first dot, so "2. PA32" gives " PA32" with its space
                // kept. The input is returned unchanged when there is no dot or the dot is the
                // last character.
                if (index >= 0 && index < input.Length - 1)
                {
                    return input.Substring(index + 1);
                }
                return input;
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::ExtractAndCleanString] Error: " + e.ToString());
                return input;
            }
        }
    }
}
