/*
 * Carries the accepted file types as a string array, along with source and context strings, all
 * read from JSON.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ImportFileArguments
    {
        [JsonProperty("file_types")]
        public String[] FileTypes { get; set; }

        [JsonProperty("source")]
        public String Source { get; set; }

        [JsonProperty("context")]
        public String Context { get; set; }
    }
}
