/*
 * Carries a url and a path from JSON, and ToPrettyString renders them as one line, e.g.
 * "Arguments: Url: u, Path: p".
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    class BackgroundContentSyncArguments
    {
        [JsonProperty("url")]
        public String Url { get; set; }

        [JsonProperty("path")]
        public String Path { get; set; }

        public String ToPrettyString()
        {
            return $"Arguments: Url: {Url}, Path: {Path}";
        }
    }
}
