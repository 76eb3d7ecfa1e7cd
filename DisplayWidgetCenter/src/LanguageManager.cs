/*
 * Chooses the UI language dictionary and keeps it in step with the monitor. One path reads the
 * monitor's language code over VCP into DeviceStatus.DeviceLanguageCode and maps it to a MutiLang
 * XAML dictionary. The other takes a combo box index, maps it to a code, writes that code to the
 * monitor and loads the matching dictionary. Both store the result in
 * DeviceStatus.DeviceLanguageDictionary. The static ApplyLanguageDictionary then swaps a chosen
 * dictionary into a merged-dictionary collection and sets the LocalizeDictionary culture,
 * normalized to a supported culture name.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter
{
    public class LanguageManager
    {

        /// <summary>
        /// Each LanguageManager creates its own VCPAPI; every read and write through it targets the
        /// handle in MainWindow.PresentMonitor.ptr.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();

        /// <summary>
        /// Fills DeviceStatus.DeviceLanguageCode in place through the ref argument; the flags the
        /// call returns are not used.
        /// </summary>
        public void GetDisplayLanguageCode()
        {
            uint Flags = 0;
            vcpAPI.GetLanguage(MainWindow.PresentMonitor.ptr, ref DeviceStatus.DeviceLanguageCode, ref Flags);

            if (DeviceStatus.DeviceLanguageCode == 0)
                DeviceStatus.DeviceLanguageCode = 2; //If DsiplayLanguageCode can't get from VCP60 , set default as EN
        }

        /// <summary>
        /// Maps DeviceStatus.DeviceLanguageCode to its dictionary, so it must follow
        /// GetDisplayLanguageCode or a combo box change to see a current code. Only the listed
        /// codes have their own file; any other, such as 11 or 40, gets the English dictionary, the
        /// same as code 2.
        /// </summary>
        public void GetResourceDictionary()
        {
            // Built fresh on each call, so a dictionary handed out by an earlier call is never
            // changed.
            ResourceDictionary tempLanguageDictionary = new ResourceDictionary();

            switch (DeviceStatus.DeviceLanguageCode)
            {
                case 1:
                    // Setting Source loads the XAML at once, so a missing or broken file throws
                    // here, and nothing in this class catches it.
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_ZHTW.xaml", UriKind.Relative);
                    break;
                case 2:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_EN.xaml", UriKind.Relative);
                    break;
                case 3:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_FR.xaml", UriKind.Relative);
                    break;
                case 4:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_GE.xaml", UriKind.Relative);
                    break;
                case 5:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_IT.xaml", UriKind.Relative);
                    break;
                case 6:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_JP.xaml", UriKind.Relative);
                    break;
                case 7:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_KO.xaml", UriKind.Relative);
                    break;
                case 8:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_POT.xaml", UriKind.Relative);
                    break;
                case 9:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_RU.xaml", UriKind.Relative);
                    break;
                case 10:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_SP.xaml", UriKind.Relative);
                    break;
                case 12:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_TU.xaml", UriKind.Relative);
                    break;
                case 13:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_ZHCN.xaml", UriKind.Relative);
                    break;
                case 17:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_CR.xaml", UriKind.Relative);
                    break;
                case 18:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_CZ.xaml", UriKind.Relative);
                    break;
                case 20:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_NE.xaml", UriKind.Relative);
                    break;
                case 26:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_HU.xaml", UriKind.Relative);
                    break;
                case 30:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_POL.xaml", UriKind.Relative);
                    break;
                case 31:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_RO.xaml", UriKind.Relative);
                    break;
                case 35:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_TH.xaml", UriKind.Relative);
                    break;
                case 36:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_UA.xaml", UriKind.Relative);
                    break;
                case 37:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_VN.xaml", UriKind.Relative);
                    break;
                case 38:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_PE.xaml", UriKind.Relative);
                    break;
                case 39:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_INDO.xaml", UriKind.Relative);
                    break;
                default:
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_EN.xaml", UriKind.Relative);
                    break;
            }

            // The shared dictionary is replaced only after Source has loaded. This method merges
            // it into no resources; ApplyLanguageDictionary does that.
            DeviceStatus.DeviceLanguageDictionary = tempLanguageDictionary;
        }

        /// <summary>
        /// Turns a combo box position into a device code, writes that code to the monitor, then
        /// loads the dictionary. The combo order differs from the code order: index 3 gives code 10
        /// and Dictionary_SP.
        /// </summary>
        public ResourceDictionary GetResourceDictionaryByComBoBoxIndex(int index)
        {
            ResourceDictionary tempLanguageDictionary = new ResourceDictionary();

            switch (index)
            {
                case 0: // EN
                    // The code is stored before the write, so DeviceStatus holds the choice
                    // whatever the monitor does; SetLanguage's result is not checked.
                    DeviceStatus.DeviceLanguageCode = 2;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_EN.xaml", UriKind.Relative);
                    break;
                case 1: // FR
                    DeviceStatus.DeviceLanguageCode = 3;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_FR.xaml", UriKind.Relative);
                    break;
                case 2: // DE
                    DeviceStatus.DeviceLanguageCode = 4;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_GE.xaml", UriKind.Relative);
                    break;
                case 3: // ES
                    DeviceStatus.DeviceLanguageCode = 10;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_SP.xaml", UriKind.Relative);
                    break;
                case 4: // IT
                    DeviceStatus.DeviceLanguageCode = 5;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_IT.xaml", UriKind.Relative);
                    break;
                case 5: // NL
                    DeviceStatus.DeviceLanguageCode = 20;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_NE.xaml", UriKind.Relative);
                    break;
                case 6: // RU
                    DeviceStatus.DeviceLanguageCode = 9;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_RU.xaml", UriKind.Relative);
                    break;
                case 7: // PL
                    DeviceStatus.DeviceLanguageCode = 30;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_POL.xaml", UriKind.Relative);
                    break;
                case 8: // CS
                    DeviceStatus.DeviceLanguageCode = 18;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_CZ.xaml", UriKind.Relative);
                    break;
                case 9: // HR
                    DeviceStatus.DeviceLanguageCode = 17;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_CR.xaml", UriKind.Relative);
                    break;
                case 10: // HU
                    DeviceStatus.DeviceLanguageCode = 26;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_HU.xaml", UriKind.Relative);
                    break;
                case 11: // RO
                    DeviceStatus.DeviceLanguageCode = 31;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_RO.xaml", UriKind.Relative);
                    break;
                case 12: // PT
                    DeviceStatus.DeviceLanguageCode = 8;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_POT.xaml", UriKind.Relative);
                    break;
                case 13: // TR
                    DeviceStatus.DeviceLanguageCode = 12;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_TU.xaml", UriKind.Relative);
                    break;
                case 14: // ZH-CN
                    DeviceStatus.DeviceLanguageCode = 13;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_ZHCN.xaml", UriKind.Relative);
                    break;
                case 15: // ZH-TW
                    DeviceStatus.DeviceLanguageCode = 1;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_ZHTW.xaml", UriKind.Relative);
                    break;
                case 16: // JA
                    DeviceStatus.DeviceLanguageCode = 6;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_JP.xaml", UriKind.Relative);
                    break;
                case 17: // KO
                    DeviceStatus.DeviceLanguageCode = 7;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_KO.xaml", UriKind.Relative);
                    break;
                case 18: // PE
                    DeviceStatus.DeviceLanguageCode = 38;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_PE.xaml", UriKind.Relative);
                    break;
                case 19: // TH
                    DeviceStatus.DeviceLanguageCode = 35;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_TH.xaml", UriKind.Relative);
                    break;
                case 20: // UK
                    DeviceStatus.DeviceLanguageCode = 36;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_UA.xaml", UriKind.Relative);
                    break;
                case 21: // INDO
                    DeviceStatus.DeviceLanguageCode = 39;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_INDO.xaml", UriKind.Relative);
                    break;
                case 22: // VI
                    DeviceStatus.DeviceLanguageCode = 37;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_VN.xaml", UriKind.Relative);
                    break;
                // Indexes outside 0 to 22 also write code 2 to the monitor, so they change the
                // monitor's language to the one mapped to English.
                default:
                    DeviceStatus.DeviceLanguageCode = 2;
                    vcpAPI.SetLanguage(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceLanguageCode);
                    tempLanguageDictionary.Source = new Uri(@"..\MutiLang\Dictionary_EN.xaml", UriKind.Relative);
                    break;
            }

            // The returned dictionary and the shared one are the same object.
            DeviceStatus.DeviceLanguageDictionary = tempLanguageDictionary;

            return tempLanguageDictionary;
        }

        /// <summary>
        /// Reads the code from the monitor first, then maps it. The two steps share state only
        /// through DeviceStatus, so their order matters.
        /// </summary>
        public ResourceDictionary GetResourceDictionaryByDisplay()
        {
            GetDisplayLanguageCode();
            GetResourceDictionary();

            return DeviceStatus.DeviceLanguageDictionary;
        }

        /// <summary>
        /// The culture each MutiLang dictionary holds under "__CultureName", English first: it is
        /// the fallback for a name that matches none.
        /// </summary>
        private static readonly string[] SupportedCultureNames =
        {
            "en-US", "zh-TW", "fr-FR", "de-DE", "it-IT", "ja-JP", "ko-KR", "pt-PT", "ru-RU", "es-ES",
            "tr-TR", "zh-CN", "hr-HR", "cs-CZ", "nl-NL", "hu-HU", "pl-PL", "ro-RO", "th-TH", "uk-UA",
            "vi-VN", "fa-IR", "id-ID",
        };

        /// <summary>
        /// Puts dictionary in place of the language dictionary merged before (any dictionary loaded
        /// from the MutiLang folder), so switching language does not pile dictionaries up, and hands
        /// its culture on to LocalizeDictionary, which the views that read the .resx tables follow.
        /// A null dictionary leaves both as they are.
        /// </summary>
        public static void ApplyLanguageDictionary(Collection<ResourceDictionary> mergedDictionaries, ResourceDictionary dictionary)
        {
            if (mergedDictionaries == null || dictionary == null)
                return;
            // ToList takes a snapshot first, because removing items while enumerating a Where over
            // the live collection would throw InvalidOperationException. Dictionaries without a
            // Source, or from outside MutiLang, stay.
            foreach (ResourceDictionary old in mergedDictionaries.Where(IsLanguageDictionary).ToList())
                mergedDictionaries.Remove(old);
            // Added last, so among the merged dictionaries its keys take precedence over earlier
            // ones with the same key.
            mergedDictionaries.Add(dictionary);
            // A missing key or a non-string value yields null, which normalizes to en-US.
            string cultureName = dictionary.Contains("__CultureName") ? dictionary["__CultureName"] as string : null;
            // The normalized name is always one of SupportedCultureNames, so GetCultureInfo only
            // ever gets a name from that fixed list.
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(NormalizeSupportedCultureName(cultureName));
        }

        /// <summary>
        /// Matches MutiLang anywhere in the source text, ignoring case, as it appears in every URI
        /// this class builds.
        /// </summary>
        private static bool IsLanguageDictionary(ResourceDictionary dictionary)
            => dictionary.Source != null && dictionary.Source.OriginalString.IndexOf("MutiLang", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Maps a culture name to one a MutiLang dictionary holds: the same name in any case, else
        /// the first supported culture of the same language ("fr" or "fr-CA" gives "fr-FR"), else
        /// English. Chinese picks by script or region: Hant, TW, HK and MO give zh-TW.
        /// </summary>
        public static string NormalizeSupportedCultureName(string cultureName)
        {
            // Null becomes empty, surrounding spaces are removed and underscores become hyphens,
            // so pt_BR is handled as pt-BR.
            string name = (cultureName ?? "").Trim().Replace('_', '-');
            // An empty or blank name goes straight to the first entry, en-US.
            if (name.Length == 0)
                return SupportedCultureNames[0];
            // Returns the list's own casing, so EN-us gives en-US.
            string exact = SupportedCultureNames.FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
                return exact;
            // For fr-CA, parts is [fr, CA] and language is fr; a name with no hyphen gives a
            // single part.
            string[] parts = name.Split('-');
            string language = parts[0].ToLowerInvariant();
            // Chinese is handled apart because the list has two Chinese cultures, and a prefix
            // match would always return zh-TW, the earlier of them.
            if (language == "zh")
            {
                // Only tags after the language count: zh-Hant-HK and zh-MO give zh-TW, while zh,
                // zh-Hans or zh-SG give zh-CN.
                bool traditional = parts.Skip(1).Any(p => p.Equals("Hant", StringComparison.OrdinalIgnoreCase)
                    || p.Equals("TW", StringComparison.OrdinalIgnoreCase) || p.Equals("HK", StringComparison.OrdinalIgnoreCase)
                    || p.Equals("MO", StringComparison.OrdinalIgnoreCase));
                return traditional ? "zh-TW" : "zh-CN";
            }
            // The language parts in the list are lower-case, matching the lowered language. So
            // pt-BR gives pt-PT, en gives en-US, and an unknown language such as xx-YY falls back
            // to en-US.
            return SupportedCultureNames.FirstOrDefault(c => c.StartsWith(language + "-", StringComparison.Ordinal)) ?? SupportedCultureNames[0];
        }

    }
}
