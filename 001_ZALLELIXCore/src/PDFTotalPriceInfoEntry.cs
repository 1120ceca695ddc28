using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    /// <summary>
    /// One label/value line of a price summary; TopBorder starts a new group.
    /// </summary>
    public class PDFTotalPriceInfoEntry
    {
        [JsonProperty("label")]
        public String Label { get; set; }

        [JsonProperty("value")]
        public String Value { get; set; }

        [JsonProperty("top_border")]
        public Boolean TopBorder { get; set; }
    }
}
