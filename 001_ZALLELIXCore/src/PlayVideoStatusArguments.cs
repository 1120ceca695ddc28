/*
 * Reports a state string for a context, with an error message under the JSON key "error_msg".
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class PlayVideoStatusArguments
    {
        [JsonProperty("context")]
        public String Context { get; set; }

        [JsonProperty("state")]
        public String State { get; set; }

        [JsonProperty("error_msg")]
        public String ErrorMsg { get; set; }
    }
}
