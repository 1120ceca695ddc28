/*
 * Pairs a source, from the JSON key "src", with a target, from the JSON key "target".
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class FileZipArguments
    {
        [JsonProperty("src")]
        public String Source { get; set; }

        [JsonProperty("target")]
        public String Target { get; set; }
    }
}
