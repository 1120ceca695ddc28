using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    /// <summary>
    /// Reply to a page message, matched by its id.
    /// </summary>
    public class JSResponse
    {
        [JsonProperty("id")]
        public Int32 TransactionId { get; set; }

        [JsonProperty("type")]
        public String Type { get; set; }

        [JsonProperty("action")]
        public String Action { get; set; }

        [JsonProperty("error")]
        public Boolean Error { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }
    }
}
