/*
 * Describes one monitor for JSON: its model name, SN and AppSyncHelper app list, with property
 * names fixed to the C# names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DisplayWidgetCenter
{
    public class MonitorProfile
    {
        [JsonPropertyName("ModelName")]
        public string ModelName { get; set; }

        [JsonPropertyName("SN")]
        public string SN { get; set; }

        [JsonPropertyName("AppList")]
        public List<AppSyncHelper> AppList { get; set; }
    }
}
