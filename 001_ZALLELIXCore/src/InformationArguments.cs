/*
 * Collects host and app information into one JSON object: platform, protocol and endpoint strings,
 * several URLs, a project count, API and app versions, status bar height, device and theme flags,
 * localization settings and caching parameters.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class InformationArguments
    {
        /// <summary>
        /// AppPlatform and WSEndpoint are public fields, not properties; Newtonsoft still reads and
        /// writes them through their JsonProperty names.
        /// </summary>
        [JsonProperty("app_platform")]
        public String AppPlatform;

        [JsonProperty("ws_endpoint")]
        public String WSEndpoint;

        [JsonProperty("app_protocol")]
        public String AppProtocol { get; set; }

        [JsonProperty("production_url")]
        public String ProductionUrl { get; set; }

        [JsonProperty("initialization_url")]
        public String InitializationUrl { get; set; }

        [JsonProperty("initialization_argument")]
        public String InitializationArguments { get; set; }

        [JsonProperty("project_count")]
        public Int32 ProjectCount { get; set; }

        [JsonProperty("api_version")]
        public ApiVersionArguments ApiVersion { get; set; }

        [JsonProperty("status_bar_height")]
        public float StatusBarHeight { get; set; }

        [JsonProperty("ar_device")]
        public bool IsARDevice { get; set; }

        [JsonProperty("app_version")]
        public AppVersionArguments AppVersion { get; set; }

        [JsonProperty("localization_settings")]
        public LocalizationSettingsArguments LocalizationSettings { get; set; }

        /// <summary>
        /// This stays null unless a value is assigned, so JSON written from a fresh instance
        /// contains "app_caching": null.
        /// </summary>
        [JsonProperty("app_caching")]
        public WebAppHostParameters AppCache { get; set; } = null;

        [JsonProperty("supports_themes")]
        public Boolean SupportsThemes { get; set; }

        [JsonProperty("debug_timestamp")]
        public string DebugTimestamp { get; set; }
    }
}
