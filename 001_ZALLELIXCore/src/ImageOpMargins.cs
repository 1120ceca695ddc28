/*
 * Holds four integer margins, one for each side, each read from its own JSON key.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ImageOpMargins
    {
        [JsonProperty("top")]
        public Int32 Top { get; set; }

        [JsonProperty("bottom")]
        public Int32 Bottom { get; set; }

        [JsonProperty("left")]
        public Int32 Left { get; set; }

        [JsonProperty("Right")]
        public Int32 Right { get; set; }
    }
}
