/*
 * Carries a major and minor version pair, read from the JSON keys "major" and "minor".
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ApiVersionArguments
    {
        [JsonProperty("major")]
        public Int32 Major { get; set; }

        [JsonProperty("minor")]
        public Int32 Minor { get; set; }
    }
}
