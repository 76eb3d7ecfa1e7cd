/*
 * System.Text.Json shapes that tie a monitor's model name and SN to its app-sync entries or to its
 * saved profile names.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayWidgetCenter
{
    public class MonitorProfile
    {
        /// <summary>
        /// The attributes fix each JSON key, so renaming a property leaves the stored format
        /// unchanged.
        /// </summary>
        [JsonPropertyName("ModelName")]
        public string ModelName { get; set; }
        [JsonPropertyName("SN")]
        public string SN { get; set; }
        [JsonPropertyName("AppList")]
        public List<AppSyncHelper> AppList { get; set; }
    }

    public class MonitorSavedProfiles
    {
        [JsonPropertyName("ModelName")]
        public string ModelName { get; set; }
        [JsonPropertyName("SN")]
        public string SN { get; set; }
        [JsonPropertyName("ProfileNames")]
        public List<string> ProfileNames { get; set; }
    }
}
