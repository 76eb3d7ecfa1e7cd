/*
 * Static helpers that sort monitor model strings into product lines and feature groups, plus small
 * runtime utilities. The classifiers change the name's case and test substrings or a fixed
 * character position, some after stripping a leading numeric prefix such as "1. ". IsOledDevice,
 * GetProductLine and ExtractAndCleanString catch exceptions and return a neutral result, while the
 * other model checks throw on a null name. The rest read the caller's method name from the stack,
 * format today's date, and test whether the main WPF window's center lies on a screen.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using Serilog;

namespace DisplayWidgetCenter
{
    static class Utils
    {
        /// <summary>
        /// NoInlining keeps GetMethod as its own stack frame, so frame 1 is the direct caller. If
        /// it were inlined, frame 1 would be the caller's caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetMethod()
        {

            return new StackTrace().GetFrame(1).GetMethod().Name;
        }

        public static string GetNowDateString()
        {
            // Uses the local date with InvariantCulture, so the digits and separators do not
            // follow the user's regional settings.
            return DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static bool IsOledDevice(string modelName)
        {
            try
            {
                // Removes a prefix such as "2. " before matching. "mq" anywhere in the name
                // returns true at once.
                string model = Regex.Replace(modelName, @"^\d+\.\s*", "").ToLower();

                if (model.Contains("mq"))
                    return true;

                if (model.Contains("vg") || model.Contains("pg") || model.Contains("xg"))
                {
                    // The test reads a fixed index, not a position relative to the series letters.
                    // For "xg12abw", index 6 is 'w', so the result is true.
                    if (model.Length > 6)
                    {
                        switch (model[6])
                        {
                            case 'd':
                            case 'w':
                                return true;

                            default:
                                break;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::IsOledDevice] Error: " + ex.ToString());
                return false;
            }
        }

        public static bool IsSelfCalibrationDevice(string modelName)
        {
            bool isSelfCalibrationDevice = false;

            // Exact, case-insensitive match against five names. No prefix is stripped, so a name
            // such as "1. " followed by a model never matches.
            string model = modelName.ToLower();

            if (model == "pa32dc" ||
                model == "pa24us" ||
                model == "pa32ucxr" ||
                model == "pa32uce" ||
                model == "pa27ucge")
            {
                isSelfCalibrationDevice = true;
            }
            else
            {
                isSelfCalibrationDevice = false;
            }

            return isSelfCalibrationDevice;
        }

        public static ProductLine GetProductLine(string modelName)
        {
            try
            {
                ProductLine productLine = ProductLine.NONE;

                // Check order matters because the first match returns. A missing dictionary key or
                // a null name throws, and the catch returns NONE.
                if (modelName.ToLower() == (DeviceStatus.DeviceLanguageDictionary["Searching_String"] as string).ToLower())
                    return productLine;

                if (modelName.ToLower().Contains("_d") || modelName.ToLower().Contains("gcd01"))
                {
                    productLine = ProductLine.Dock;
                    return productLine;
                }

                if (modelName.ToLower().Contains("r1"))
                {
                    productLine = ProductLine.Glasses;
                    return productLine;
                }

                // Names shorter than 5 characters stop here. Stripping can still shorten a name:
                // "12. a" becomes "a", Substring(0, 2) throws, and the result is NONE.
                if (modelName.ToLower().Contains("benq") || modelName.ToLower().Contains("generic") || modelName.Length < 5)
                    return productLine;

                if (modelName.ToLower().Contains("alb"))
                {
                    productLine = ProductLine.AllInOne;
                    return productLine;
                }

                // Unlike the other tests, these substring checks are case-sensitive.
                if (modelName.Contains("XG259QNSR") || modelName.Contains("PG259QWS") || modelName.Contains("XG259QWPG") || modelName.Contains("XG259QDPG") || modelName.Contains("XG259QDNS") || modelName.Contains("XG248QSG") || modelName.Contains("XG259QNGR") || modelName.Contains("XG259QWS") || modelName.Contains("XG259QWPGE"))
                {
                    return ProductLine.Ace;
                }

                string model = Regex.Replace(modelName, @"^\d+\.\s*", "");
                // Only the first two characters pick the line. A two-letter start that appears in
                // no list leaves NONE.
                string deviceLine = model.Substring(0, 2).ToLower();

                if (deviceLine.Contains("mb") || deviceLine.Contains("mq") || deviceLine.Contains("mp"))
                {
                    productLine = ProductLine.Portable;
                }
                else if (deviceLine.Contains("vx") ||
                    deviceLine.Contains("vp") ||
                    deviceLine.Contains("vy") ||
                    deviceLine.Contains("vz") ||
                    deviceLine.Contains("vu") ||
                    deviceLine.Contains("va") ||
                    deviceLine.Contains("vt") ||
                    deviceLine.Contains("be") ||
                    deviceLine.Contains("c1") ||
                    deviceLine.Contains("c2"))
                {
                    productLine = ProductLine.MainStream;
                }
                else if (deviceLine.Contains("pa") ||
                    deviceLine.Contains("pq"))
                {
                    productLine = ProductLine.ProArt;
                }
                else if (deviceLine.Contains("vg") ||
                    deviceLine.Contains("pg") ||
                    deviceLine.Contains("xg") ||
                    model.Contains("_D"))
                {
                    productLine = ProductLine.Gaming;
                }

                Debug.Log($"Device is {productLine.ToString()}");
                return productLine;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetProductLine] Error: " + ex.ToString());
                return ProductLine.NONE;
            }
        }

        public static bool CheckModelWhiteList(string modelName)
        {
            // Case-insensitive substring match, so extra prefixes or suffixes around the model
            // string still pass.
            if (modelName.ToUpper().Contains("PG27AQDM"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsPAWithoutVSeries(string modelName)
        {
            // Any 'v' or 'V' anywhere in the name makes this false. "ab12" returns true.
            if (!modelName.ToUpper().Contains("V"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsDockDevice(string modelName)
        {
            // Plain substring test. Unlike GetProductLine, it does not treat "gcd01" as a dock.
            if (modelName.ToUpper().Contains("_D"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsGlassesDevice(string modelName)
        {
            if (modelName.ToUpper().Contains("R1"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string ExtractAndCleanString(string input)
        {
            try
            {
                if (input.ToUpper().Contains("ALB01"))
                    return "ALB01";

                int dotIndex = input.IndexOf('.');

                // Returns the text after the first dot: "2.AB12" gives "AB12" and "2. AB12" gives
                // " AB12" with the space kept. A dot as the last character, or no dot, returns the
                // input unchanged.
                if (dotIndex >= 0 && dotIndex < input.Length - 1)
                {
                    return input.Substring(dotIndex + 1);
                }

                return input;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExtractAndCleanString] Error: " + ex.ToString());
                return input;
            }
        }

        /// <summary>
        /// Returns true if the main window center point lands on visible screen.
        /// </summary>
        public static bool IsMainWindowPositionValid()
        {
            var window = System.Windows.Application.Current.MainWindow;
            if (window == null) return false;
            // Tests the window's center, so a window partly off screen still counts as valid.
            // Screen edges count as inside because the comparisons are inclusive.
            double wx = window.Left + (window.Width / 2);
            double wy = window.Top + (window.Height / 2);
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var bounds = screen.Bounds;
                if (wx >= bounds.Left && wx <= bounds.Right && wy >= bounds.Top && wy <= bounds.Bottom)
                    return true;
            }
            Serilog.Log.Information($"[DisplayWidgetCenter::IsMainWindowPositionValid] MainWindow position out of screen bounds (Left={window.Left:F0}, Top={window.Top:F0}), fallback to CenterScreen.");
            return false;
        }
    }
}
