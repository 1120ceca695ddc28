using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    /// <summary>
    /// Message from the page, or an event sent to it; Arguments stay loose JSON, a plain string or
    /// an argument object.
    /// </summary>
    public class JSRequest
    {
        [JsonProperty("id")]
        public Int32 TransactionId { get; set; }

        [JsonProperty("type")]
        public String Type { get; set; }

        [JsonProperty("action")]
        public String Action { get; set; }

        [JsonProperty("arguments")]
        public object Arguments { get; set; }
    }
}
