/*
 * Carries a type, a path, a context string and an error flag, each read from its own JSON key.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class OpenFileArguments
    {
        [JsonProperty("type")]
        public String Type { get; set; }

        [JsonProperty("path")]
        public String Path { get; set; }

        [JsonProperty("error")]
        public Boolean Error { get; set; }

        [JsonProperty("context")]
        public String Context { get; set; }
    }
}
