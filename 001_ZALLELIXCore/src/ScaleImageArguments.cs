/*
 * Describes scaling a source image to the given dimensions, with an upscale flag and an integer
 * quality; Target reads the JSON key "destination".
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ScaleImageArguments
    {
        [JsonProperty("source")]
        public String Source { get; set; }

        [JsonProperty("destination")]
        public String Target { get; set; }

        [JsonProperty("allow_upscale")]
        public Boolean AllowUpscale { get; set; }

        [JsonProperty("quality")]
        public Int32 Quality { get; set; }

        [JsonProperty("dimensions")]
        public ImageOpSize Dimensions { get; set; }
    }
}
