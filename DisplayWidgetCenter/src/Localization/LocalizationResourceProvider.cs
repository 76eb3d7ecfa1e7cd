/*
 * Builds a WPF ResourceDictionary for one culture from the assembly's embedded string resources.
 * The key set is the union of the en-US keys and the requested culture's keys, sorted. Each value
 * is taken from the requested culture, then from en-US, and finally falls back to the key itself.
 * The culture name is added under a reserved key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;

namespace DisplayWidgetCenter.Localization
{
    internal sealed class LocalizationResourceProvider
    {
        private const string ResourceBaseName = "DisplayWidgetCenter.Localization.AppStrings";

        private static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en-US");

        private readonly ResourceManager _resourceManager =
            new ResourceManager(ResourceBaseName, typeof(LocalizationResourceProvider).Assembly);

        public ResourceDictionary BuildResourceDictionary(CultureInfo culture)
        {
            // A null culture is treated as en-US throughout, including for the reserved
            // culture-name entry.
            if (culture == null)
            {
                culture = DefaultCulture;
            }

            var resourceDictionary = new ResourceDictionary();
            foreach (var key in GetMergedKeys(culture))
            {
                // If neither culture has the string, the key text itself is stored. A missing
                // translation then shows its key rather than leaving the entry absent.
                var value = _resourceManager.GetString(key, culture)
                    ?? _resourceManager.GetString(key, DefaultCulture)
                    ?? key;
                resourceDictionary[key] = value;
            }

            // Written after the loop, so it overwrites any resource string with this same key.
            resourceDictionary["__CultureName"] = culture.Name;
            return resourceDictionary;
        }

        private IReadOnlyCollection<string> GetMergedKeys(CultureInfo culture)
        {
            var keys = new HashSet<string>(StringComparer.Ordinal);

            // The union means a key present only in en-US still gets an entry for other cultures.
            // With tryParents true, a culture lacking its own set yields its parent's set. A null
            // set is skipped.
            AddResourceSetKeys(keys, _resourceManager.GetResourceSet(DefaultCulture, true, true));
            AddResourceSetKeys(keys, _resourceManager.GetResourceSet(culture, true, true));

            // Ordinal sorting gives the same key order on every run, whatever order the resource
            // sets enumerate in.
            return keys.OrderBy(x => x, StringComparer.Ordinal).ToArray();
        }

        private static void AddResourceSetKeys(ISet<string> target, ResourceSet resourceSet)
        {
            if (resourceSet == null)
            {
                return;
            }

            foreach (System.Collections.DictionaryEntry entry in resourceSet)
            {
                // Keys that are not strings, or are blank, are dropped.
                if (entry.Key is string key && !string.IsNullOrWhiteSpace(key))
                {
                    target.Add(key);
                }
            }
        }
    }
}
