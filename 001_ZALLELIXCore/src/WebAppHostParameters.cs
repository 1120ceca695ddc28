/*
 * Holds an active flag and two scheme names, app_scheme and fs_scheme, all read from JSON.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class WebAppHostParameters
    {
        [JsonProperty("active")]
        public Boolean IsActive { get; set; }

        [JsonProperty("app_scheme")]
        public String AppScheme { get; set; }

        [JsonProperty("fs_scheme")]
        public String FsScheme { get; set; }
    }
}
