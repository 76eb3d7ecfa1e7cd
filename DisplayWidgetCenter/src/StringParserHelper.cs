/*
 * Provides stateless helpers: lookups in a dictionary of keys to string lists, joining a list,
 * pulling two-character hex codes out of text, and removing a fixed prefix from a model name.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DisplayWidgetCenter
{
    public class StringParserHelper
    {
        public static bool ContainsKey(Dictionary<string, List<string>> data, string key)
        {
            Serilog.Log.Debug($"[DisplayWidgetCenter::ContainsKey] Check Address: {key}");
            return data.ContainsKey(key);
        }

        public static bool ContainsSubKey(Dictionary<string, List<string>> data, string key, string subKey)
        {
            Serilog.Log.Debug($"[DisplayWidgetCenter::ContainsSubKey] Check Address: {key} ,SubKey: {subKey}");
            // The key is checked first, so a missing key gives false instead of the
            // KeyNotFoundException the indexer would throw.
            return data.ContainsKey(key) && data[key].Contains(subKey);
        }

        public static List<string> GetSubKeys(Dictionary<string, List<string>> data, string key)
        {
            // Returns the dictionary's own list rather than a copy, and null when the key is
            // missing; ConvertListToString accepts that null.
            return data.ContainsKey(key) ? data[key] : null;
        }

        public static string ConvertListToString(List<string> stringList, string separator = ", ")
        {
            if (stringList == null || !stringList.Any())
            {
                return string.Empty;
            }

            return string.Join(separator, stringList);
        }

        /// <summary>
        /// Returns lower-cased codes separated by single spaces, with one space at each end, so
        /// each code searched with spaces around it matches only as a whole token. For example,
        /// "caps(02, 01, 0C)" narrows to "02, 01, 0C", splits into three codes and gives " 02 01 0c
        /// ".
        /// </summary>
        public static string ExtractTwoCharHexCodes(string rawInputString)
        {
            List<string> twoCharCodes = new List<string>();

            if (string.IsNullOrEmpty(rawInputString))
            {
                // Null or empty input gives a single space, while input with no valid codes gives
                // two spaces.
                return " ";
            }

            int start = rawInputString.IndexOf('(');
            int end = rawInputString.LastIndexOf(')');
            // A string without parentheses (the stored "02, 01, 0c" or this method's own " 02 01 0c ")
            // is read whole.
            string content = rawInputString;

            // The text is narrowed only when a '(' comes before a later ')'; if either is missing
            // or they are out of order, the whole string is scanned.
            if (start != -1 && end != -1 && end > start)
            {
                content = rawInputString.Substring(start + 1, end - start - 1);
            }

            string[] codes = content.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var code in codes)
            {
                // Tokens of any other length, or with non-hex characters such as "0g", are dropped
                // without notice.
                if (code.Length == 2 && Regex.IsMatch(code, "^[0-9a-fA-F]{2}$", RegexOptions.IgnoreCase))
                {
                    twoCharCodes.Add(code.ToLower());
                }
            }

            return " " + string.Join(" ", twoCharCodes) + " ";
        }

        public static string RemovePrefixFromModelName(string fullString)
        {
            try
            {
                if (string.IsNullOrEmpty(fullString))
                {
                    return fullString;
                }

                string prefix = "BRIVERIA";
                string trimmedString = fullString.TrimStart();

                // The prefix is matched in any letter case with no word-boundary check, so text
                // joined directly onto the prefix is shortened too; a name without the prefix only
                // loses its leading whitespace.
                if (trimmedString.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return trimmedString.Substring(prefix.Length).TrimStart();
                }

                return trimmedString;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::RemovePrefixFromModelName] Exception: {ex}");
                return fullString;
            }
        }
    }
}
