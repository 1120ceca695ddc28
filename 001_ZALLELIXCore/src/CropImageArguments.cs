/*
 * Describes a crop from a source image to the target, read from the JSON key "destination", with
 * per-side margins, an integer quality and a reference size.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class CropImageArguments
    {
        [JsonProperty("source")]
        public String Source { get; set; }

        [JsonProperty("destination")]
        public String Target { get; set; }

        [JsonProperty("margins")]
        public ImageOpMargins Margins { get; set; }

        [JsonProperty("quality")]
        public Int32 Quality { get; set; }

        [JsonProperty("reference_size")]
        public ImageOpSize Reference { get; set; }
    };
}
